/*
 * Drives a 2D platformer character from Input System callbacks: Move and Jump only store input,
 * and FixedUpdate applies it to the Rigidbody2D, animator, sprite flip and run sound. A jump needs
 * a ground check to pass both when the button is performed and again at the next physics step.
 * isRunning tracks the looping run sound so it is started and stopped only on changes of state.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class Player : MonoBehaviour
{
    public float speed = 5f;
    public float jumpingPower = 10f;
    public AudioClip JumpSound;
    public AudioClip RunSound;
    public Rigidbody2D rb;
    
    public LayerMask groundLayer;
    public Transform GroundCheck;
    
    private float horizontal;
    private bool jumpRequest;
    private bool isRunning;
    private Animator animator;
    private SpriteRenderer sr;
    private AudioSource audioSource;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        // This is a global physics setting, so it affects every collider in the scene.
        Physics2D.defaultContactOffset = 0f;
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
    }
    
    void FixedUpdate()
    {
        // Sets only horizontal velocity, so gravity keeps controlling the vertical part.
        rb.linearVelocity = new Vector2(horizontal * speed, rb.linearVelocity.y);
        
        animator.SetFloat("Speed", Mathf.Abs(horizontal));
        // With no input flipX is false, so the sprite faces right whenever the player stops.
        sr.flipX = horizontal < 0;

        if (jumpRequest && IsGrounded())
        {
            rb.linearVelocity = new Vector2(rb.linearVelocity.x, jumpingPower);
        }
        // Cleared every step, so a jump request is dropped if the player is not grounded at that
        // step.
        jumpRequest = false;
        
        if (horizontal != 0 && !isRunning && IsGrounded())
        {
            isRunning = true;

            if (!audioSource.isPlaying)
            {
                audioSource.clip = RunSound;
                audioSource.loop = true;
                audioSource.Play();
            }
        }
        else if (horizontal == 0 && isRunning)
        {
            isRunning = false;
            audioSource.Stop();
        }
    }

    public void Move(InputAction.CallbackContext context)
    {
        // Only x is used; for example, input (-1, 0.7) gives horizontal -1.
        horizontal = context.ReadValue<Vector2>().x;
    }

    public void Jump(InputAction.CallbackContext context)
    {
        if (context.performed && IsGrounded())
        {
            jumpRequest = true;

            if (audioSource != null && JumpSound != null)
            {
                audioSource.Stop();
                isRunning = false;

                // Stopping the source first ends the run loop, and the jump sound then plays at
                // 30% volume.
                audioSource.PlayOneShot(JumpSound,0.3f);
            }
        }
    }

    private bool IsGrounded()
    {
        // Any groundLayer collider overlapping a 0.15 by 0.1 capsule at GroundCheck counts as
        // ground.
        return Physics2D.OverlapCapsule(
            GroundCheck.position,
            new Vector2(0.15f, 0.1f),
            CapsuleDirection2D.Horizontal, 
            0,
            groundLayer
        );
    }
}
