/*
 * Each frame, moves the camera to the x and y of the first Player-tagged object whose PhotonView
 * this client owns, keeping the camera's own z, and leaves the camera still if none is found.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

public class mp_CameraController : MonoBehaviour
{

private PhotonView view;

    private void Update() {

        foreach (GameObject singlePlayer in GameObject.FindGameObjectsWithTag("Player")) {
            if (PhotonView.Get(singlePlayer).IsMine) {
                gameObject.transform.position = new Vector3(singlePlayer.transform.position.x, singlePlayer.transform.position.y, transform.position.z);
                break;
            }
        }
    }
}
