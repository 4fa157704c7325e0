/*
 * Logs a message and quits the application when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class EndTheGame: MonoBehaviour
{
    public GameObject finishPanel;
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            EndGame();
        }
    }

    private void EndGame()
    {
        Debug.Log("🎉 Le joueur a fini le niveau !");

        // Quitting has no effect inside the Unity editor.
        Application.Quit();
    }
}
