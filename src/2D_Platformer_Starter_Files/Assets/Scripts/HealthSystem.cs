/*
 * Keeps an object's health between zero and maxHealth, shows it on an optional mp_HealthBar, and
 * plays hurt or death feedback. Damage comes from touching a Trap-tagged collider or from
 * TakeDamage, which is also a Photon RPC so attack scripts can run it on every client. A hit that
 * leaves health above zero plays the hurt animation and starts a timed flashing window in which
 * layers 10 and 11 ignore each other. The first hit that reaches zero runs Die, and the dead flag
 * keeps it from running again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Photon.Pun;


public class HealthSystem : MonoBehaviour
{
    [Header ("Health")]
    [SerializeField] private int maxHealth = 100;
    [SerializeField] private int trapDamage = 20;

    [Header ("Sound Effects")]
    [SerializeField] private AudioSource deathSoundEffect;
    [SerializeField] private AudioSource hurtSoundEffect;
    [SerializeField] private mp_HealthBar healthBar;



    [Header ("iFrames")]
    [SerializeField] private float iFramesDuration;
    [SerializeField]private float numberOfFlashes; //higher multiple of 2
    private Animator anim;
    private Rigidbody2D rb;
    int currentHealth;
    bool dead;
    SpriteRenderer spriteRender;

    PlayerAttack p;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();
        spriteRender = GetComponent<SpriteRenderer>();

        currentHealth = maxHealth;
        if (healthBar != null)
        {
            healthBar.SetMaxHealth(maxHealth);
        }

        anim.SetBool("dead",false);

    }

    private void OnCollisionEnter2D(Collision2D collision) {

        //Obstacles

        if (collision.gameObject.CompareTag("Trap")) {
            TakeDamage(trapDamage);
        }
    }


    //Call this function to restart the level when the player dies
    private void RestartLevel() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    //Take damage function
    [PunRPC]
    public void TakeDamage(int damage) {

        // Clamping keeps health in range both ways. At 100 health a damage of 20 leaves 80, at 10
        // health it leaves 0 rather than -10, and a negative damage cannot raise it above
        // maxHealth.
        currentHealth = Mathf.Clamp(currentHealth - damage, 0, maxHealth);
        if (healthBar != null)
        {
            healthBar.SetHealth(currentHealth);
        }

        if (currentHealth > 0)
        {
            hurt();
            StartCoroutine(Invulnerability());
        }

        else if (currentHealth < 1 && !dead)
        {
            // Health stops at 0, so later lethal hits also land here; only the dead flag keeps
            // them from replaying the death.
            Die();
            dead = true;
        }

    }

    //Gain Health function
    public void GainHealth(int healthGained)
    {
        currentHealth = Mathf.Clamp(currentHealth + healthGained, 0, maxHealth);
        if (healthBar != null)
        {
            healthBar.SetHealth(currentHealth);
        }
    }

    //Define Hurt state
    private void hurt() {
        if (hurtSoundEffect != null)
        {
        hurtSoundEffect.Play();
        }
        anim.SetTrigger("hurt");
    }

    //Define Death State
    public void Die() {

        deathSoundEffect.Play();
        anim.SetBool("dead", true);
        anim.SetTrigger("death");
        // A static body no longer moves under physics, so the dead object stays where it fell.
        rb.bodyType = RigidbodyType2D.Static;
    }

    private IEnumerator Invulnerability() {
        // IgnoreLayerCollision is a global setting, so it applies to every object on layers 10 and
        // 11 until the loop ends.
        Physics2D.IgnoreLayerCollision(10, 11, true);

        //Use a for loop to turn the player sprite red & transparent repeatdly
        for (int i = 0; i < numberOfFlashes; i++)
        {
            spriteRender.color = new Color(1, 0,0, 0.5f);
            // Each flash waits twice, so the window lasts iFramesDuration in total. With a
            // duration of 1 and 3 flashes, every wait is 1/6 second.
            yield return new WaitForSeconds(iFramesDuration / (numberOfFlashes * 2));
            spriteRender.color = Color.white;
            yield return new WaitForSeconds(iFramesDuration / (numberOfFlashes * 2));
        }

        Physics2D.IgnoreLayerCollision(10, 11, false);
    }
}
