/*
 * On touching a Collectible-tagged trigger, adds 20 health through the HealthSystem cached in
 * Start, plays the pickup sound and destroys the item.
 */
using UnityEngine;

public class ItemCollector : MonoBehaviour
{
    [SerializeField] private AudioSource collectionSoundEffect;
    private HealthSystem hp;

    private void Start() {
        hp =GetComponent<HealthSystem>();
    }

    private void OnTriggerEnter2D(Collider2D collision) {

        if (collision.gameObject.CompareTag("Collectible")) {
            hp.GainHealth(20);
            collectionSoundEffect.Play();
            Destroy(collision.gameObject);
        }

    }
}
