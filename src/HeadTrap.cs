/*
 * A falling-block trap: the Player entering its trigger drops the connected block, enables a
 * collider, plays a sound and removes the trap.
 */
using UnityEngine;

public class HeadTrap : MonoBehaviour
{

    public AudioClip fallSound;
    public GameObject connectedBloc;
    public Collider2D colliderToActivate;

    void Start()
    {
        // Removes the sprite so the trigger area is invisible.
        Destroy(gameObject.GetComponent<SpriteRenderer>());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {

            connectedBloc.AddComponent<Rigidbody2D>();
            colliderToActivate.enabled = true;

                AudioSource source = GetComponent<AudioSource>();
                if (source != null)
                {
                    source.PlayOneShot(fallSound);
                }
            // Destroying the trap also destroys its AudioSource, so this delay gives the fall
            // sound 0.8 seconds to play.
            Invoke("Die", 0.8f);
        }
    }

    void Die()
    {
        Destroy(gameObject);
    }
}
