using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the terrain meshes under each landform's outline: five layers, from the outline down to
/// the camera's bottom limit, vertex-coloured with the current theme's five terrain colours.
/// </summary>
public class TerrainIllustrator : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Depth below the outline at which each layer starts: the outline, the grass band, the body, a
    /// deeper band, and the base, which runs down to CAMERA_BOTTOM_LIMIT.
    /// </summary>
    private static readonly float[] LAYER_DEPTHS = { 0f, 0.12f, 0.5f, 6f, 12f };
    private const int NUMBER_OF_LAYERS = 5;
    #endregion

    #region Public variables
    public GameObject terrainContainer;

    /// <summary>
    /// The lowest point the terrain and the camera reach: below the lowest dirt the landforms plant
    /// (about -31), and sinking with every landform illustrated lower, as the world drifts down.
    /// </summary>
    public float CAMERA_BOTTOM_LIMIT = -32f;
    #endregion

    #region Private variables
    private Color[] layerColors = new Color[NUMBER_OF_LAYERS];
    #endregion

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

    #region Public functions
    /// <summary>
    /// Prepares the colours for the first landforms; ThemeManager has applied the selected bunny's
    /// theme before this runs.
    /// </summary>
    public void InitializeIllustration()
    {
        ConfigureColors();
    }

    /// <summary>
    /// Re-reads the current theme for the meshes still to come; ThemeManager recolours the existing
    /// ones itself.
    /// </summary>
    public void ConfigureColors()
    {
        Theme theme = ThemeManager.Instance.CurrentTheme;
        layerColors[0] = theme.FirstTerrainColor;
        layerColors[1] = theme.SecondTerrainColor;
        layerColors[2] = theme.ThirdTerrainColor;
        layerColors[3] = theme.FourthTerrainColor;
        layerColors[4] = theme.FifthTerrainColor;
    }

    /// <summary>
    /// Stores one mesh per layer in landform.Meshes, group i coloured with terrain colour i + 1. The
    /// meshes are built at once whether or not the landform generates synchronously.
    /// </summary>
    public void IllustrateLandform(Landform landform, float[] terrainPointsX, float[] terrainPointsY, float peakPlatformHeight, bool synchronous)
    {
        // The limit sinks to the base layer's top under the outline's lowest point, so every layer
        // is drawn to its full depth and the base runs down to it.
        CAMERA_BOTTOM_LIMIT = Mathf.Min(CAMERA_BOTTOM_LIMIT, terrainPointsY.Min() - LAYER_DEPTHS[NUMBER_OF_LAYERS - 1]);
        List<List<Mesh>> meshes = new List<List<Mesh>>();
        for (int layer = 0; layer < NUMBER_OF_LAYERS; layer++)
        {
            Mesh mesh = BuildLayer(layer, terrainPointsX, terrainPointsY);

            GameObject layerObject = new GameObject("TerrainLayer" + (layer + 1), typeof(MeshFilter), typeof(MeshRenderer));
            layerObject.transform.SetParent(terrainContainer.transform, false);
            layerObject.GetComponent<MeshFilter>().mesh = mesh;

            meshes.Add(new List<Mesh> { mesh });
        }
        landform.Meshes = meshes;
    }
    #endregion

    #region Private functions
    /// <summary>
    /// A strip of quads following the outline, from the layer's depth down to the next layer's, or
    /// to the bottom limit for the last layer. Two vertices per outline point: top, then bottom.
    /// </summary>
    private Mesh BuildLayer(int layer, float[] terrainPointsX, float[] terrainPointsY)
    {
        int numberOfPoints = terrainPointsX.Length;
        Vector3[] vertices = new Vector3[numberOfPoints * 2];
        Color[] colors = new Color[numberOfPoints * 2];
        int[] triangles = new int[Math.Max(0, numberOfPoints - 1) * 6];

        for (int i = 0; i < numberOfPoints; i++)
        {
            float top = terrainPointsY[i] - LAYER_DEPTHS[layer];
            float bottom = layer == NUMBER_OF_LAYERS - 1 ? CAMERA_BOTTOM_LIMIT : terrainPointsY[i] - LAYER_DEPTHS[layer + 1];
            vertices[i * 2] = new Vector3(terrainPointsX[i], top, 0f);
            vertices[i * 2 + 1] = new Vector3(terrainPointsX[i], bottom, 0f);
            colors[i * 2] = layerColors[layer];
            colors[i * 2 + 1] = layerColors[layer];
        }

        for (int i = 0; i < numberOfPoints - 1; i++)
        {
            int t = i * 6;
            int v = i * 2;
            triangles[t] = v;
            triangles[t + 1] = v + 2;
            triangles[t + 2] = v + 1;
            triangles[t + 3] = v + 1;
            triangles[t + 4] = v + 2;
            triangles[t + 5] = v + 3;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.colors = colors;
        return mesh;
    }
    #endregion
}
