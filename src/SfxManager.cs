using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Sound-effects channel, the twin of MusicManager: its mute state is saved, and it mutes the
/// bunnies' jump sounds and the waterfall sound.
/// </summary>
public class SfxManager : MonoBehaviour
{
    #region Custom getter
    /// <summary>
    /// A missing key reads as 0, so sound effects start unmuted on first launch.
    /// </summary>
    public bool IsMuted { get { return PlayerPrefs.GetInt("SfxMuted") > 0; } }
    #endregion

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

        // The sounds belong to the scene, so the saved mute state is applied now and again to the
        // new bunnies and waterfall of every scene loaded later.
        ApplySavedMute();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    #endregion

    #region Public functions
    public void MuteSfx()
    {
        SetMute(true);

        // Saved at once, so the mute choice persists even if the app is killed.
        PlayerPrefs.SetInt("SfxMuted", 1);
        PlayerPrefs.Save();
    }

    public void UnMuteSfx()
    {
        SetMute(false);

        PlayerPrefs.SetInt("SfxMuted", 0);
        PlayerPrefs.Save();
    }
    #endregion

    #region Private functions
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // A duplicate that did not become Instance leaves the scene's sounds to the first one.
        if (Instance == this)
        {
            ApplySavedMute();
        }
    }

    private void ApplySavedMute()
    {
        if (IsMuted)
        {
            SetMute(true);
        }
    }

    private void SetMute(bool mute)
    {
        if (BunniesManager.Instance != null)
        {
            if (mute)
            {
                BunniesManager.Instance.MuteBunnies();
            }
            else
            {
                BunniesManager.Instance.UnMuteBunnies();
            }
        }
        if (WaterfallSFXController.instance != null)
        {
            WaterfallSFXController.instance.audioSource.mute = mute;
        }
    }
    #endregion
}
