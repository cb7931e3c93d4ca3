using UnityEngine;

/// <summary>
/// The background mountain layers, recoloured with each theme: the far layers with the theme's far
/// mountain colours, the near layers with its near mountain colours.
/// </summary>
public class BackgroundMountainsManager : MonoBehaviour
{
    #region Public variables
    [Header("References")]
    public SpriteRenderer[] farMountainLayers;
    public SpriteRenderer[] nearMountainLayers;
    #endregion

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
    /// <summary>
    /// Layers alternate between the primary and the secondary colour, back to front.
    /// </summary>
    public void OnThemeChanged(Theme theme)
    {
        for (int i = 0; i < farMountainLayers.Length; i++)
        {
            farMountainLayers[i].color = i % 2 == 0 ? theme.PrimaryFarMountainColor : theme.SecondaryFarMountainColor;
        }

        for (int i = 0; i < nearMountainLayers.Length; i++)
        {
            nearMountainLayers[i].color = i % 2 == 0 ? theme.PrimaryNearMountainColor : theme.SecondaryNearMountainColor;
        }
    }
    #endregion
}
