/*
 * Reads attack input only on the client that owns this player's PhotonView, so each player drives
 * only their own character. Fire1 and Fire2 start ground attacks, and either button starts an air
 * attack; each has its own cooldown timer and animator trigger. Movement pauses while a ground
 * attack animation plays. A box overlap in front of the player looks for a HealthSystem on the
 * enemy layer. Damage is then sent as a TakeDamage RPC to every client, so each copy of the target
 * loses the same health.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

public class mp_PlayerAttack : MonoBehaviour
{
    [Header("Attack Settings")]
    [SerializeField] private float attackCooldown;
    [SerializeField] private float range;
    [SerializeField] private int attack1Damage;
    [SerializeField] private int attack2Damage;
    [SerializeField] private int attack3Damage;

    [Header("Collider Settings")]
    [SerializeField] private float colliderDistance;
    [SerializeField] private LayerMask enemyLayer;

    [Header ("Attack Sounds")]
    [SerializeField] private AudioSource attack1;
    [SerializeField] private AudioSource attack2;
    [SerializeField] private AudioSource attack3;
    [SerializeField] private AudioSource hitSound;

    private BoxCollider2D boxCollider;
    private SpriteRenderer sprite;
    private Animator anim;
    private mp_PlayerMovement pMovement;
    private HealthSystem enemyHealth;
    private int dir;

    private PhotonView view;

    /// <summary>
    /// Infinity lets the first press of each attack go through at once.
    /// </summary>
    private float cooldownTimer1 = Mathf.Infinity;
    private float cooldownTimer2 = Mathf.Infinity;
    private float cooldownTimer3 = Mathf.Infinity;



    private void Start() {
        boxCollider = GetComponent<BoxCollider2D>();
        anim = GetComponent<Animator>();
        pMovement = GetComponent<mp_PlayerMovement>();
        sprite = GetComponent<SpriteRenderer>();

        view = GetComponent<PhotonView>();

    }

    private void Update() {

        // Everything here, the cooldown timers included, runs only for the owned player. Remote
        // copies of this object never read input or advance their timers.
        if (view.IsMine) {
            if (sprite.flipX) {
            dir = -1;
            }

            else {
                dir=1;
            }

            // Triggers that do not fit the grounded state are cleared so a queued attack does not
            // play after a jump or a landing.
            if (pMovement.IsGrounded())
            {
                anim.ResetTrigger("jumpattack");
            }

            else if (!pMovement.IsGrounded())
            {
                anim.ResetTrigger("attack1");
                anim.ResetTrigger("attack2");
            }

            // While layer 0 plays either ground attack state, mp_PlayerMovement is disabled; it is
            // enabled again once the state ends.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("player_attack 0") ||
            anim.GetCurrentAnimatorStateInfo(0).IsName("player_attack 1"))
            {
                pMovement.enabled = false;
            }
            else if (pMovement.enabled == false)
            {
                pMovement.enabled = true;
            }

            if (Input.GetButtonDown("Fire1") && cooldownTimer1 > attackCooldown && pMovement.IsGrounded()
            && !PauseMenu.GameIsPaused)   //Attack 1 on the ground only
            {
                Attack1();
                if (EnemyInSight())
                {
                    DamageEnemy(attack1Damage);
                }
            }
            // With attackCooldown 0.5, attack 2 needs more than 1 second since its last use, and
            // attack 1 more than 0.5.
            if (Input.GetButtonDown("Fire2") && cooldownTimer2 > attackCooldown*2 &&  pMovement.IsGrounded()
            && !PauseMenu.GameIsPaused)    //Attack 2 on the ground only
            {
                Attack2();
                if (EnemyInSight())
                {
                    DamageEnemy(attack2Damage);
                }
            }
            if (Input.GetButtonDown("Fire1") || Input.GetButtonDown("Fire2"))
            {
                // The air attack needs 1.5 × attackCooldown, for example 0.75 seconds, on a timer
                // separate from both ground attacks.
                if (cooldownTimer3 > attackCooldown*1.5  && !pMovement.IsGrounded()
                && !PauseMenu.GameIsPaused) //In the air
                {
                    AttackJumping();
                    if (EnemyInSight())
                    {
                        DamageEnemy(attack3Damage);
                    }
                }
            }
            cooldownTimer1 += Time.deltaTime;
            cooldownTimer2 += Time.deltaTime;
            cooldownTimer3 += Time.deltaTime;
        }

    }

    private void Attack1() {
        anim.SetTrigger("attack1");
        anim.ResetTrigger("attack2");
        anim.ResetTrigger("jumpattack");
        cooldownTimer1 = 0;

    }

    private void Attack2() {
        anim.SetTrigger("attack2");
        anim.ResetTrigger("attack1");
        anim.ResetTrigger("jumpattack");
        cooldownTimer2 = 0;

    }

    private void AttackJumping() {
        anim.SetTrigger("jumpattack");
        anim.ResetTrigger("attack1");
        anim.ResetTrigger("attack2");
        cooldownTimer3 = 0;

    }

    private bool EnemyInSight() {
        // A distance of 0 makes this an overlap test of one box. The box is moved from the
        // collider centre by range × localScale.x × colliderDistance toward the side given by dir,
        // and is range times the collider's width. With range 2, colliderDistance 0.5 and scale 1,
        // it sits 1 unit out and is twice as wide.
        RaycastHit2D hit = Physics2D.BoxCast(boxCollider.bounds.center + transform.right * range * transform.localScale.x
        * colliderDistance * dir,
        new Vector2(boxCollider.bounds.size.x * range, boxCollider.bounds.size.y),0f, Vector2.left, 0,
        enemyLayer); //Vector2.left imposto a default con 0,

        if (hit.collider != null)
        {
            // On a miss, enemyHealth keeps the last target found.
            enemyHealth = hit.transform.GetComponent<HealthSystem>();
        }

        return hit.collider != null;

    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(boxCollider.bounds.center + transform.right * range * transform.localScale.x * colliderDistance * dir,
        new Vector3(boxCollider.bounds.size.x * range,boxCollider.bounds.size.y));
    }

    private void DamageEnemy(int damage) {
        if (EnemyInSight())
        {
            hitSound.Play();
            // The RPC goes through the target's own PhotonView to RpcTarget.All, so every client,
            // this one included, runs TakeDamage on its copy. The target therefore needs a
            // PhotonView.
            PhotonView.Get(enemyHealth.gameObject).RPC("TakeDamage", RpcTarget.All, damage);
        }
    }

    /// <summary>
    /// Numbers outside 1 to 3 play no sound.
    /// </summary>
    private void playSound(int attackNumber) {
        if (attackNumber == 1)
        {
            attack1.Play();
        }
        else if (attackNumber == 2)
        {
            attack2.Play();
        }
        else if (attackNumber == 3)
        {
            attack3.Play();
        }

    }

}
