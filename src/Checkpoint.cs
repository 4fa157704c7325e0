/*
 * Stores its own position as the player's respawn checkpoint when a Player-tagged collider enters
 * its trigger.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            PlayerCollisions playerCollisions = collision.GetComponent<PlayerCollisions>();
            playerCollisions.SetCheckpoint(this.transform.position);
        }
    }
}
