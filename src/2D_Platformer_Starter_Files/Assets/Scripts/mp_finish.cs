/*
 * On first contact with an object named Player, plays the finish sound and, two seconds later,
 * loads the next scene in build index order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class mp_finish : MonoBehaviour
{
    private AudioSource finishSound;
    private bool finished = false;

    private void Start() {
        finishSound = GetComponent<AudioSource>();
    }

   private void OnTriggerEnter2D(Collider2D collision)
   {
       if (collision.gameObject.name == "Player" && !finished)
       {
           // Setting the flag stops later contacts from scheduling another scene load during the
           // delay.
           finished = true;
           finishSound.Play();
           Invoke("CompleteLevel", 2f);
       }
   }

    private void CompleteLevel ()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
