/*
 * Handles the player's apple pickups, damage, death and respawn. A spike trigger calls
 * TakeDamages, which calls Die once life reaches zero. Die freezes the player and disables
 * movement, and Respawn runs half a second later, moves the player, restores its state and reloads
 * the active scene. The checkpoint is static, so it survives the reload and Start places the new
 * player there.
 */
using UnityEngine;
using TMPro;

public class PlayerCollisions : MonoBehaviour
{

    public AudioClip collectSound;
    public AudioClip DeathSound;
    public int apples = 0;
    public TextMeshProUGUI countApples;
    public int life = 1;
    public Transform respawnPoint;

    private bool isDead = false;

    /// <summary>
    /// Vector3.zero means no checkpoint is set, so a checkpoint at exactly the origin falls back to
    /// respawnPoint.
    /// </summary>
    private static Vector3 currentCheckpoint;

    private Player playerMovement;
    void Start()
    {
        playerMovement = GetComponent<Player>();
        if (currentCheckpoint != Vector3.zero)
        {
            transform.position = currentCheckpoint;
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!isDead && collision.CompareTag("Spike"))
        {
            // isDead blocks further spike hits during the half second before respawn.
            TakeDamages(1);
        }
        
        if (collision.CompareTag("Apple"))
        {
            AudioSource source = GetComponent<AudioSource>();
            if (source != null)
            {
                source.PlayOneShot(collectSound);
            }
            apples++;
            UpdateAppleCount();
            // Destroying the apple keeps the same apple from being counted twice.
            Destroy(collision.gameObject);
        }

    }

    void UpdateAppleCount()
    {
        countApples.text = apples.ToString();
    }

    public void TakeDamages(int damage)
    {
        life -= damage;
        if (life <= 0)
        {
            Die();
        }
    }

    public void Die()
    {
        isDead = true;
        playerMovement.enabled = false;

        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            source.PlayOneShot(DeathSound);
        }

        GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;
        // As a trigger the collider no longer blocks or is pushed while dead.
        GetComponent<Collider2D>().isTrigger = true;

        Invoke("Respawn", 0.5f);
    }
    
    public void SetCheckpoint(Vector3 newCheckpoint)
    {
        currentCheckpoint = newCheckpoint;
    }

    void Respawn()
    {
        if (currentCheckpoint != Vector3.zero)
        {
            transform.position = currentCheckpoint;
        }
        else
        {
            transform.position = respawnPoint.position;
        }
        // Resets life to 1, so a single spike hit kills again.
        life = 1;

        isDead = false;
        GetComponent<Player>().enabled = true;

        GetComponent<Rigidbody2D>().linearVelocity = Vector2.zero;
        GetComponent<Collider2D>().isTrigger = false;

        // Reloading the active scene resets traps, apples and this component, not the checkpoint.
        UnityEngine.SceneManagement.SceneManager.LoadScene(
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex
        );
    }
}
