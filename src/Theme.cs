/*
 * Holds one named color palette: five terrain layer colors plus primary and secondary pairs for
 * the sky, far mountains, near mountains and near mountain fill. A new palette starts from the
 * built-in default colors, while the copy constructor and CopyFromTheme duplicate another
 * palette's name and colors field by field. The serialized fields let palettes be stored in and
 * edited through a ThemeDatabase asset, and ThemeManager and ThemePrefabController read the colors
 * through the properties to tint meshes and materials.
 */
using UnityEngine;

[System.Serializable]
public class Theme
{
    /// <summary>
    /// Identifies the palette for lookup, since ThemeManager matches it against the selected
    /// bunny's ThemeId. It has only a getter, and no member except the name-and-number constructor
    /// assigns it.
    /// </summary>
    [SerializeField]
    private ThemeId id;

    [SerializeField]
    private string name;

    /// <summary>
    /// The five terrain colors are applied by index order: ThemeManager and ThemePrefabController
    /// pair them with terrain mesh layers 0 through 4. ThemeManager also uses the second for the
    /// starting platform base, bushes, grass and carrot bases, and the third for the platform fill.
    /// </summary>
    [SerializeField]
    private Color firstTerrainColor;

    [SerializeField]
    private Color secondTerrainColor;

    [SerializeField]
    private Color thirdTerrainColor;

    [SerializeField]
    private Color fourthTerrainColor;

    [SerializeField]
    private Color fifthTerrainColor;

    /// <summary>
    /// Each primary and secondary pair below is written to one material's _PrimaryColor and
    /// _SecondaryColor properties, so the two members of a pair are always applied together.
    /// </summary>
    [SerializeField]
    private Color primarySkyColor;

    [SerializeField]
    private Color secondarySkyColor;

    [SerializeField]
    private Color primaryFarMountainColor;

    [SerializeField]
    private Color secondaryFarMountainColor;

    [SerializeField]
    private Color primaryNearMountainColor;

    [SerializeField]
    private Color secondaryNearMountainColor;

    [SerializeField]
    private Color primaryNearMountainFillColor;

    [SerializeField]
    private Color secondaryNearMountainFillColor;

    /// <summary>
    /// Fallback values for SetDefaultColors. Being readonly and lacking SerializeField, they are
    /// not stored by Unity serialization, so editing them affects only palettes created afterwards
    /// through the name-and-number constructor.
    /// </summary>
    private readonly Color DEFAULT_FIRST_TERRAIN_COLOR = new Color(0.345f, 0.122f, 0.349f);
    private readonly Color DEFAULT_SECOND_TERRAIN_COLOR = new Color(1f, 0.843f, 0.165f);
    private readonly Color DEFAULT_THIRD_TERRAIN_COLOR = new Color(1f, 0.937f, 0.741f);
    private readonly Color DEFAULT_FOURTH_TERRAIN_COLOR = new Color(0.894f, 0.659f, 0.4745f);
    private readonly Color DEFAULT_FIFTH_TERRAIN_COLOR = new Color(0.29f, 0.188f, 0.2f);

    private readonly Color DEFAULT_PRIMARY_SKY_COLOR = new Color(0.5098f, 0.9019f, 0.9098f);
    private readonly Color DEFAULT_SECONDARY_SKY_COLOR = new Color(0.8196f, 1f, 0.8667f);
    private readonly Color DEFAULT_PRIMARY_FAR_MOUNTAIN_COLOR = new Color(0.5294f, 0.898f, 0.8549f);
    private readonly Color DEFAULT_SECONDARY_FAR_MOUNTAIN_COLOR = new Color(0.251f, 0.5255f, 0.6784f);
    private readonly Color DEFAULT_PRIMARY_NEAR_MOUNTAIN_COLOR = new Color(0.5843f, 0.9098f, 0.851f);
    private readonly Color DEFAULT_SECONDARY_NEAR_MOUNTAIN_COLOR = new Color(0.2745f, 0.5922f, 0.7294f);
    private readonly Color DEFAULT_PRIMARY_NEAR_MOUNTAIN_FILL_COLOR = new Color(0.4f, 0.8235f, 0.8314f);
    private readonly Color DEFAULT_SECONDARY_NEAR_MOUNTAIN_FILL_COLOR = new Color(0.2824f, 0.5255f, 0.6745f);

    /// <summary>
    /// Builds a fresh palette with the default colors, and the caller supplies the id as an int.
    /// </summary>
    public Theme(string name, int number)
    {
        this.name = name;
        // The enum cast does not check that number names a defined ThemeId member, so any int is
        // accepted.
        id = (ThemeId)number;

        SetDefaultColors();
    }

    /// <summary>
    /// The new palette takes the source's name and colors through CopyFromTheme, while its id is
    /// never assigned and keeps the enum's default value.
    /// </summary>
    public Theme(Theme theme)
    {
        CopyFromTheme(theme);
    }

    public ThemeId Id { get { return id; } }

    public string Name { get { return name; } set { name = value; } }
    public Color FirstTerrainColor { get { return firstTerrainColor; } set{ firstTerrainColor = value; } }
    public Color SecondTerrainColor { get { return secondTerrainColor; } set { secondTerrainColor = value; } }
    public Color ThirdTerrainColor { get { return thirdTerrainColor; } set { thirdTerrainColor = value; } }
    public Color FourthTerrainColor { get { return fourthTerrainColor; } set { fourthTerrainColor = value; } }
    public Color FifthTerrainColor { get { return fifthTerrainColor; } set { fifthTerrainColor = value; } }
    public Color PrimarySkyColor { get { return primarySkyColor; } set { primarySkyColor = value; } }
    public Color SecondarySkyColor { get { return secondarySkyColor; } set { secondarySkyColor = value; } }
    public Color PrimaryFarMountainColor { get { return primaryFarMountainColor; } set { primaryFarMountainColor = value; } }
    public Color SecondaryFarMountainColor { get { return secondaryFarMountainColor; } set { secondaryFarMountainColor = value; } }
    public Color PrimaryNearMountainColor { get { return primaryNearMountainColor; } set { primaryNearMountainColor = value; } }
    public Color SecondaryNearMountainColor { get { return secondaryNearMountainColor; } set { secondaryNearMountainColor = value; } }
    public Color PrimaryNearMountainFillColor { get { return primaryNearMountainFillColor; } set { primaryNearMountainFillColor = value; } }
    public Color SecondaryNearMountainFillColor { get { return secondaryNearMountainFillColor; } set { secondaryNearMountainFillColor = value; } }

    /// <summary>
    /// Overwrites this palette's name and all thirteen colors with the source's values, and the id
    /// is left untouched. Color is a struct, so later edits to one palette's colors do not reach
    /// the other. A null source throws a NullReferenceException on the first field read.
    /// </summary>
    public void CopyFromTheme(Theme theme)
    {
        name = theme.name;

        firstTerrainColor = theme.firstTerrainColor;
        secondTerrainColor = theme.secondTerrainColor;
        thirdTerrainColor = theme.thirdTerrainColor;
        fourthTerrainColor = theme.fourthTerrainColor;
        fifthTerrainColor = theme.fifthTerrainColor;

        primarySkyColor = theme.primarySkyColor;
        secondarySkyColor = theme.secondarySkyColor;
        primaryFarMountainColor = theme.primaryFarMountainColor;
        secondaryFarMountainColor = theme.secondaryFarMountainColor;
        primaryNearMountainColor = theme.primaryNearMountainColor;
        secondaryNearMountainColor = theme.secondaryNearMountainColor;
        primaryNearMountainFillColor = theme.primaryNearMountainFillColor;
        secondaryNearMountainFillColor = theme.secondaryNearMountainFillColor;
    }

    /// <summary>
    /// Copies every DEFAULT_ value into its matching serialized field, and it is called only from
    /// the name-and-number constructor.
    /// </summary>
    private void SetDefaultColors()
    {
        firstTerrainColor = DEFAULT_FIRST_TERRAIN_COLOR;
        secondTerrainColor = DEFAULT_SECOND_TERRAIN_COLOR;
        thirdTerrainColor = DEFAULT_THIRD_TERRAIN_COLOR;
        fourthTerrainColor = DEFAULT_FOURTH_TERRAIN_COLOR;
        fifthTerrainColor = DEFAULT_FIFTH_TERRAIN_COLOR;

        primarySkyColor = DEFAULT_PRIMARY_SKY_COLOR;
        secondarySkyColor = DEFAULT_SECONDARY_SKY_COLOR;
        primaryFarMountainColor = DEFAULT_PRIMARY_FAR_MOUNTAIN_COLOR;
        secondaryFarMountainColor = DEFAULT_SECONDARY_FAR_MOUNTAIN_COLOR;
        primaryNearMountainColor = DEFAULT_PRIMARY_NEAR_MOUNTAIN_COLOR;
        secondaryNearMountainColor = DEFAULT_SECONDARY_NEAR_MOUNTAIN_COLOR;
        primaryNearMountainFillColor = DEFAULT_PRIMARY_NEAR_MOUNTAIN_FILL_COLOR;
        secondaryNearMountainFillColor = DEFAULT_SECONDARY_NEAR_MOUNTAIN_FILL_COLOR;
    }
}
