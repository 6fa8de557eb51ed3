/*
 * Moves a networked platformer player. Only the client that owns the PhotonView reads input:
 * Update sets horizontal velocity, runs a timed dash followed by a cooldown, jumps when the
 * IsGrounded box cast hits ground, plays footstep and jump sounds, then sets animator flags. Start
 * adds this component to the PhotonView's observed list, so OnPhotonSerializeView sends the
 * sprite's facing from the owner to remote copies. Most movement, sound and animation changes are
 * skipped while PauseMenu.GameIsPaused is true.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

public class mp_PlayerMovement : MonoBehaviour, IPunObservable
{
    private Rigidbody2D rb;
    private Animator anim;
    private BoxCollider2D coll;
    private SpriteRenderer sprite;
    private PlayerAttack pAttack;
    /// <summary>
    /// The horizontal axis read each frame; its sign chooses the running direction and which way
    /// the sprite faces.
    /// </summary>
    private float dirX = 0f;


    [Header ("Movement")]
    [SerializeField] private float moveSpeed = 7f;
    [SerializeField] private float jumpForce = 14f;
    [SerializeField] private LayerMask jumpableGround;

    [Header ("Dash")]
    [SerializeField] private float dashSpeed = 1f;
    [SerializeField] private float dashlength = 0.5f;
    [SerializeField] private float dashCooldown = 1f;


    [Header ("Sound Effects")]
    [SerializeField] private AudioSource[] SoundEffect;
    /// <summary>
    /// Index of the footstep sound now in use. Slot 0 holds the jump sound, so footsteps are picked
    /// from index 1 upward.
    /// </summary>
    private int random = 0;

    /// <summary>
    /// The speed that dirX is multiplied by. It equals moveSpeed normally and dashSpeed while a
    /// dash lasts.
    /// </summary>
    private float activeMoveSpeed;
    /// <summary>
    /// Seconds of dash left; the dash is active while this is above zero.
    /// </summary>
    private float dashcounter;
    /// <summary>
    /// Seconds until another dash is allowed; this starts only after a dash ends.
    /// </summary>
    private float dashCoolCounter;


    PhotonView view;

    void Start() {

        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        sprite = GetComponent<SpriteRenderer>();
        coll = GetComponent<BoxCollider2D>();
        // random is still 0 here, so this puts the object's own AudioSource in slot 0, which
        // Update plays as the jump sound. The serialized array needs at least one slot.
        SoundEffect[random] = GetComponent<AudioSource>();
        view = GetComponent<PhotonView>();


        activeMoveSpeed = moveSpeed;

        // Without this, Photon would not call OnPhotonSerializeView, and remote copies would never
        // see the sprite flip.
        AddObservable();
    }

    void AddObservable() {
        // The Contains check keeps the component from being added twice.
        if (!view.ObservedComponents.Contains(this)) {
            view.ObservedComponents.Add(this);
        }
    }

    void Update() {

        if (view.IsMine) {
            // A dash can start only when no dash and no cooldown is running. With the defaults of
            // 0.5 s and 1 s, a new dash is possible at most about every 1.5 s.
            if (Input.GetKeyDown(KeyCode.LeftControl) && dashCoolCounter <=0 && dashcounter <=0)
            {
                activeMoveSpeed = dashSpeed;
                dashcounter = dashlength;
            }

            if (dashcounter >0)
            {
                dashcounter -= Time.deltaTime;
                // This is the only place the cooldown begins, on the frame the dash time runs out;
                // speed goes back to moveSpeed at the same time.
                if (dashcounter <= 0)
                {
                    activeMoveSpeed = moveSpeed;
                    dashCoolCounter = dashCooldown;
                }
            }
            if (dashCoolCounter >0)
            {
                dashCoolCounter -= Time.deltaTime;
            }

            dirX = Input.GetAxisRaw("Horizontal");

            if (PauseMenu.GameIsPaused == false)
            {
                // While paused, velocity is not set from input at all.
                rb.velocity = new Vector2(dirX * activeMoveSpeed, rb.velocity.y);
            }


            // Footsteps play only when moving, grounded and not paused. A new random clip is
            // chosen only after the last one has finished. Random.Range with integers excludes its
            // upper bound, so the index runs from 1 to Length - 1.
            if ((dirX != 0f) && IsGrounded() && PauseMenu.GameIsPaused == false) //Footstep audio
            {
                if(!SoundEffect[random].isPlaying)
                {
                    random = Random.Range(1, SoundEffect.Length);
                    SoundEffect[random].Play();
                }
                sprite.flipX = false;
            }

            else if(SoundEffect[random].isPlaying)
            {
                SoundEffect[random].Stop();
            }

            if (Input.GetButtonDown("Jump") && IsGrounded() && PauseMenu.GameIsPaused == false) { //Jump audio
                SoundEffect[0].Play();
                rb.velocity = new Vector2(rb.velocity.x, jumpForce);
            }
            UpdateAnimationState();
        }

    }
    private void UpdateAnimationState() {

        // Dashing takes priority over running. When dirX is 0, the else branch sets flipX to true,
        // so the sprite faces left.
        if (activeMoveSpeed >= dashSpeed  && PauseMenu.GameIsPaused == false) {
                anim.SetBool("idle", false);
                anim.SetBool("falling", false);
                anim.SetBool("jumping", false);
                anim.SetBool("running", false);
                anim.SetBool("dashing", true);
                if (dirX > 0f)
                {
                    sprite.flipX = false;
                }
                else
                {
                    sprite.flipX = true;
                }
        }
        else if (dirX > 0f  && PauseMenu.GameIsPaused == false) {
                anim.SetBool("dashing", false);
                anim.SetBool("idle", false);
                anim.SetBool("falling", false);
                anim.SetBool("jumping", false);
                anim.SetBool("running", true);
                sprite.flipX = false;
        }
        else if (dirX < 0f  && PauseMenu.GameIsPaused == false) {
                anim.SetBool("dashing", false);
                anim.SetBool("idle", false);
                anim.SetBool("falling", false);
                anim.SetBool("jumping", false);
                anim.SetBool("running", true);
                sprite.flipX = true;
        }

        else {
                anim.SetBool("dashing", false);
                anim.SetBool("falling", false);
                anim.SetBool("jumping", false);
                anim.SetBool("running", false);
                anim.SetBool("idle", true);
        }


        // These checks run after the ground states and override them. The ±0.01 threshold keeps
        // tiny vertical drift from counting as jumping or falling.
        if (rb.velocity.y > 0.01f  && PauseMenu.GameIsPaused == false) {
            anim.SetBool("dashing", false);
            anim.SetBool("falling", false);
            anim.SetBool("running", false);
            anim.SetBool("idle", false);
            anim.SetBool("jumping", true);
        }
        else if (rb.velocity.y < -0.01f  && PauseMenu.GameIsPaused == false) {
            anim.SetBool("dashing", false);
            anim.SetBool("running", false);
            anim.SetBool("idle", false);
            anim.SetBool("jumping", false);
            anim.SetBool("falling", true);
        }

    }

    public bool IsGrounded() {
        // Casts the collider's own box 0.1 units downward against the jumpableGround layers; any
        // hit counts as grounded.
        return Physics2D.BoxCast(coll.bounds.center, coll.bounds.size, 0f, Vector2.down, 0.1f, jumpableGround);
    }

    /// <summary>
    /// The owner writes one bool and remote copies read it back in the same order, so only the
    /// sprite's facing is sent by this component.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.IsWriting) {
            stream.SendNext(sprite.flipX);
        }
        else {
            sprite.flipX = (bool)stream.ReceiveNext();
        }
    }
}
