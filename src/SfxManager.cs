using System;
using UnityEngine;

/// <summary>
/// Sound-effects channel: its saved mute state, the twin of MusicManager.
/// </summary>
public class SfxManager : MonoBehaviour
{
    #region Singleton
    private static SfxManager _instance;
    public static SfxManager Instance
    {
        get
        {
            // Lazily finds a GameObject named exactly "SfxManager". Returns null if there is none.
            if (_instance == null)
            {
                var go = GameObject.Find(typeof(SfxManager).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<SfxManager>();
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
        // Created from a prefab by GameManager, so the clone is named "SfxManager(Clone)" and is
        // registered here rather than found by name.
        DontDestroyOnLoad(this);
    }
    #endregion

    #region Custom getter
    public bool IsMuted { get { throw new NotImplementedException("saved data"); } }
    #endregion

    #region Public functions
    public void MuteSfx()
    {
        throw new NotImplementedException("saved data");
    }

    public void UnMuteSfx()
    {
        throw new NotImplementedException("saved data");
    }
    #endregion
}
