/*
 * Up or Down arrow presses, and any direct ToggleBunny call, are forwarded to the bunnies
 * manager's toggle.
 */
using UnityEngine;

public class BunnyChanger : MonoBehaviour
{
   private void Update()
   {
      if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
         ToggleBunny();
   }

   public void ToggleBunny()
   {
      BunniesManager.Instance.ToggleBunny();
   }
}
