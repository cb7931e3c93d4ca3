using System;
using UnityEngine;

/// <summary>
/// The background mountain layers, recoloured with each theme.
/// </summary>
public class BackgroundMountainsManager : MonoBehaviour
{
    #region Singleton
    private static BackgroundMountainsManager _instance;
    public static BackgroundMountainsManager Instance
    {
        get
        {
            // Lazily finds a GameObject named exactly "BackgroundMountainsManager". Returns null if there is none.
            if (_instance == null)
            {
                var go = GameObject.Find(typeof(BackgroundMountainsManager).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<BackgroundMountainsManager>();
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
    }
    #endregion

    #region Public functions
    public void OnThemeChanged(Theme theme)
    {
        throw new NotImplementedException("saved data");
    }
    #endregion
}
