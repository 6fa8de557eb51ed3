/*
 * An object named exactly Player that enters this trigger becomes a child of the platform and
 * moves with it. Leaving the trigger returns it to the scene root.
 */
using UnityEngine;

public class mp_StickyPlatform : MonoBehaviour
{
   private void OnTriggerEnter2D(Collider2D collision)
   {
       if (collision.gameObject.name =="Player")
       {
           collision.gameObject.transform.SetParent(transform);
       }
   }

   private void OnTriggerExit2D(Collider2D collision)
   {
       if (collision.gameObject.name == "Player")
       {
           collision.gameObject.transform.SetParent(null);
       }
   }
}
