/*
 * Gives one prefab instance its own terrain meshes and materials and tints them with a Theme,
 * running in the editor as well as in play mode. Init must be called before ColorWithTheme. Init
 * copies the first five meshes under child 0 and one material per renderer group, and
 * ColorWithTheme writes the palette into exactly those copies.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ThemePrefabController : MonoBehaviour
{
    /// <summary>
    /// Copies of the five hill meshes in child order. Indexes 0 to 4 match the First to Fifth
    /// terrain colors.
    /// </summary>
    private List<Mesh> meshes;

    [SerializeField]
    private MeshRenderer[] skyMeshRenderers;

    [SerializeField]
    private SpriteRenderer[] farMountainSpriteRenderers;

    [SerializeField]
    private SpriteRenderer[] nearMountainSpriteRenderers;

    [SerializeField]
    private SpriteRenderer[] nearMountainFillSpriteRenderers;

    private Material skyMaterial;
    private Material farMountainMaterial;
    private Material nearMountainMaterial;
    private Material nearMountainFillMaterial;

    public void Init()
    {
        meshes = new List<Mesh>();

        // Child 0 must hold at least five hill children, and each needs a MeshFilter.
        Transform hillsTransform = transform.GetChild(0);

        for (int i = 0; i < 5; i++)
        {
            GameObject hillObject = hillsTransform.GetChild(i).gameObject;
            MeshFilter meshFilter = hillObject.GetComponent<MeshFilter>();
            // Instantiate copies the shared mesh and the copy is assigned to the filter, so vertex
            // color edits stay on this instance and leave the mesh asset unchanged.
            Mesh newMesh = Instantiate(meshFilter.sharedMesh);
            meshFilter.mesh = newMesh;
            meshes.Add(newMesh);
        }

        // Each group's material is copied from its first renderer's shared material and then given
        // to every renderer in the group. The arrays must therefore be non-empty, and one SetColor
        // call recolors a whole group.
        skyMaterial = new Material(skyMeshRenderers[0].sharedMaterial);

        foreach(MeshRenderer meshRenderer in skyMeshRenderers)
        {
            meshRenderer.material = skyMaterial;
        }

        farMountainMaterial = new Material(farMountainSpriteRenderers[0].sharedMaterial);

        foreach (SpriteRenderer spriteRenderer in farMountainSpriteRenderers)
        {
            spriteRenderer.material = farMountainMaterial;
        }

        nearMountainMaterial = new Material(nearMountainSpriteRenderers[0].sharedMaterial);

        foreach (SpriteRenderer spriteRenderer in nearMountainSpriteRenderers)
        {
            spriteRenderer.material = nearMountainMaterial;
        }

        nearMountainFillMaterial = new Material(nearMountainFillSpriteRenderers[0].sharedMaterial);

        foreach (SpriteRenderer spriteRenderer in nearMountainFillSpriteRenderers)
        {
            spriteRenderer.material = nearMountainFillMaterial;
        }
    }

    /// <summary>
    /// Each of the five meshes is filled with one solid terrain color. The colors are read,
    /// overwritten and assigned back because Mesh.colors returns a copy, and a mesh without vertex
    /// colors gives an empty array and is left as it is.
    /// </summary>
    public void ColorWithTheme(Theme theme)
    {
        Color[] colors = meshes[0].colors;

        for(int i = 0; i < colors.Length; i++)
        {
            colors[i] = theme.FirstTerrainColor;
        }

        meshes[0].colors = colors;

        colors = meshes[1].colors;

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = theme.SecondTerrainColor;
        }

        meshes[1].colors = colors;

        colors = meshes[2].colors;

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = theme.ThirdTerrainColor;
        }

        meshes[2].colors = colors;

        colors = meshes[3].colors;

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = theme.FourthTerrainColor;
        }

        meshes[3].colors = colors;

        colors = meshes[4].colors;

        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = theme.FifthTerrainColor;
        }

        meshes[4].colors = colors;

        // Material colors use the same _PrimaryColor and _SecondaryColor properties that
        // ThemeManager sets.
        skyMaterial.SetColor("_PrimaryColor", theme.PrimarySkyColor);
        skyMaterial.SetColor("_SecondaryColor", theme.SecondarySkyColor);

        farMountainMaterial.SetColor("_PrimaryColor", theme.PrimaryFarMountainColor);
        farMountainMaterial.SetColor("_SecondaryColor", theme.SecondaryFarMountainColor);

        nearMountainMaterial.SetColor("_PrimaryColor", theme.PrimaryNearMountainColor);
        nearMountainMaterial.SetColor("_SecondaryColor", theme.SecondaryNearMountainColor);

        nearMountainFillMaterial.SetColor("_PrimaryColor", theme.PrimaryNearMountainFillColor);
        nearMountainFillMaterial.SetColor("_SecondaryColor", theme.SecondaryNearMountainFillColor);
    }
}
