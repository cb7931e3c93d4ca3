using System;
using UnityEngine;

/// <summary>
/// Builds the terrain meshes under each landform's outline.
/// </summary>
public class TerrainIllustrator : MonoBehaviour
{
    #region Singleton
    private static TerrainIllustrator _instance;
    public static TerrainIllustrator Instance
    {
        get
        {
            // Lazily finds a GameObject named exactly "TerrainIllustrator". Returns null if there is none.
            if (_instance == null)
            {
                var go = GameObject.Find(typeof(TerrainIllustrator).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<TerrainIllustrator>();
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

    #region Public variables
    public GameObject terrainContainer;
    #endregion

    #region Custom getter
    public float CAMERA_BOTTOM_LIMIT { get { throw new NotImplementedException("saved data"); } }
    #endregion

    #region Public functions
    public void InitializeIllustration()
    {
        throw new NotImplementedException("saved data");
    }

    public void ConfigureColors()
    {
        throw new NotImplementedException("saved data");
    }

    public void IllustrateLandform(Landform landform, float[] terrainPointsX, float[] terrainPointsY, float peakPlatformHeight, bool synchronous)
    {
        throw new NotImplementedException("saved data");
    }
    #endregion
}
