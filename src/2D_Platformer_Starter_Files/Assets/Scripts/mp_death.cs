/*
 * When a Player-tagged object enters this trigger, calls Die on that object's HealthSystem. This
 * happens only on the client that owns this object's PhotonView.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

public class mp_death : MonoBehaviour
{
    private HealthSystem hp;
    private Collider2D coll;

    private PhotonView view;

    private void Start() {
        coll = GetComponent<Collider2D>();
        view = GetComponent<PhotonView>();
    }

    private void OnTriggerEnter2D(Collider2D collision) {

        if (view.IsMine) {
            if (collision.gameObject.tag == "Player") {
                hp = collision.transform.GetComponent<HealthSystem>();
                hp.Die();
            }
        }
    }
}
