/*
 * Every spawnCooldown seconds, the master client spawns a networked copy of a prefab at a random
 * offset inside an x by y area around this object. It only does so while at most 5
 * Collectible-tagged objects exist. The timer runs and resets on every client, but only the master
 * client spawns.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

public class mp_RandomSpawner : MonoBehaviour
{
    [Header ("Cooldown")]
    [SerializeField] private float spawnCooldown = 5f;
    [SerializeField] private  GameObject krokkete;
    [SerializeField] private float cooldown;
    [Header ("Position")]
    [SerializeField] private int x = 10;
    [SerializeField] private int y = 5;
    float sX = 0;
    float sY = 0;

    void Update() {

        if (cooldown > spawnCooldown) {
            if (PhotonNetwork.IsMasterClient && GameObject.FindGameObjectsWithTag("Collectible").Length <= 5) {
                Spawn();
            }
            cooldown =0;
        }
        cooldown +=Time.deltaTime;
    }

    private void Spawn() {

        // Random.Range with ints returns an integer that excludes the maximum, and x/2 uses
        // integer division. So x = 10 gives offsets -5 to 4, and y = 5 gives -2 to 1.
        sX = Random.Range(-x/2, x/2);
        sY = Random.Range(-y/2, y/2);

        Vector2 spawnPos = new Vector2(transform.position.x + sX, transform.position.y + sY);
        // Photon instantiates by prefab name, and the object appears on every client.
        PhotonNetwork.Instantiate(krokkete.name, spawnPos, krokkete.transform.rotation);

    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(transform.position,new Vector2(x,y));
    }
}
