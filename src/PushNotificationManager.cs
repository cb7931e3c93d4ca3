using UnityEngine;

/// <summary>
/// Push notifications; the game only creates it from its prefab.
/// </summary>
public class PushNotificationManager : MonoBehaviour
{
    #region Singleton
    private static PushNotificationManager _instance;
    public static PushNotificationManager Instance
    {
        get
        {
            // Lazily finds a GameObject named exactly "PushNotificationManager". Returns null if there is none.
            if (_instance == null)
            {
                var go = GameObject.Find(typeof(PushNotificationManager).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<PushNotificationManager>();
                }
            }
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }
    #endregion

    #region Unity callbacks
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // Created from a prefab by GameManager, so the clone is named "PushNotificationManager(Clone)" and is
        // registered here rather than found by name.
        DontDestroyOnLoad(this);
    }
    #endregion
}
