/*
 * Keeps a DevTools object alive across scene loads, found lazily by GameObject name or set in
 * Awake.
 */
using UnityEngine;

public class DevTools : MonoBehaviour
{
   private static DevTools _instance;
   public static DevTools Instance
   {
      get
      {
         if (_instance == null)
         {
            GameObject gameObject = GameObject.Find(typeof(DevTools).Name);
            if (gameObject != null)
            {
               _instance = gameObject.GetComponent<DevTools>();
            }
         }

         return _instance;
      }

      private set { _instance = value; }
   }

   private void Awake()
   {
      if (Instance == null)
      {
         Instance = this;
      }

      // The object persists across scene loads even when Instance already points elsewhere.
      DontDestroyOnLoad(gameObject);
   }
}
