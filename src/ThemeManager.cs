/*
 * Applies a color palette and matching decoration sprites to the running scene whenever the
 * selected bunny changes. Awake replaces four assigned materials with copies shared by the sky and
 * mountain renderers, then loads the Theme array from the ThemeDatabase resource.
 * OnNewBunnySelected finds the palette whose id equals the bunny's ThemeId, writes its colors into
 * those copies and the starting platform, and sets the background and starting props. It finishes
 * with ModifyExistingObjectsInScene, which recolors and re-skins every landform that WorldManager
 * already holds. Awake must run first, because the selection path relies on the copied materials
 * and the loaded array.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeManager : MonoBehaviour
{
    [Header("References")]

    public MeshRenderer[] skyMeshRenderers;
    public SpriteRenderer[] farMountainSpriteRenderers;
    public SpriteRenderer[] nearMountainASpriteRenderers;
    public SpriteRenderer[] nearMountainAFillSpriteRenderers;
    public SpriteRenderer[] nearMountainBSpriteRenderers;
    public SpriteRenderer[] nearMountainBFillSpriteRenderers;
    public SpriteRenderer[] nearMountainCSpriteRenderers;
    public SpriteRenderer[] nearMountainCFillSpriteRenderers;
    public SpriteRenderer[] farMountainPropSpriteRenderers;
    public SpriteRenderer[] nearMountainPropSpriteRenderers;

    public SpriteRenderer leftStartingProp;
    public SpriteRenderer leftStartingPropForeground;
    public SpriteRenderer rightStartingProp;
    public SpriteRenderer rightStartingPropForeground;

    public Material skyMaterial;
    public Material farMountainMaterial;
    public Material nearMountainMaterial;
    public Material nearMountainFillMaterial;

    public SpriteRenderer startingPlatformBaseRenderer;
    public SpriteRenderer startingPlatformFillRenderer;

    [Header("Foreground Resources")]

    public Sprite lamp01;
    public Sprite safe;
    public Sprite candy;
    public Sprite post;
    public Sprite bones;

    public Sprite cherryblossom;
    public Sprite clown;
    public Sprite dummy;
    public Sprite pillar;
    public Sprite snowman;
    public Sprite stonebunny;
    public Sprite washmachine;
    public Sprite baguette;
    public Sprite toilet;
    public Sprite wheat;
    public Sprite doghouse;
    public Sprite table;
    public Sprite crater;
    public Sprite tomb;
    public Sprite column;
    public Sprite chinese_couplet_simplified_1;
    public Sprite chinese_couplet_simplified_2;
    public Sprite chinese_couplet_traditional_1;
    public Sprite chinese_couplet_traditional_2;

    [Header("Landscape Resources")]

    public Sprite bigGem;
    public Sprite smallGem;

    public Sprite bigDirtPatchSprite;
    public Sprite smallDirtPatchSprite;
    public Sprite treeSprite;

    [Header("Currency Prop Resources")]

    public Sprite carrotCurrencyIcon;
    public Sprite bellSprite;
    public Sprite peachSprite;
    public Sprite ingotSprite;
    public Sprite coinSprite;
    public Sprite carrotSprite;

    [Header("Background Prop Resources")]

    public Sprite corplarge;
    public Sprite corpsmall;
    public Sprite castlesmall;
    public Sprite castlebig;
    public Sprite palm;
    public Sprite smalltent;
    public Sprite bigtent;
    public Sprite pole;
    public Sprite emperor_palace;
    public Sprite satellite;
    public Sprite eiffel;
    public Sprite monkeytowerbig;
    public Sprite monkeytowersmall;
    public Sprite smallpoo;
    public Sprite bigpoo;
    public Sprite temple;

    /// <summary>
    /// The palette last applied. It is null until the first OnNewBunnySelected call, and that is
    /// what lets the first call past the early return.
    /// </summary>
    private Theme currentTheme;
    /// <summary>
    /// The sprite placed on the left starting prop and on every landform prop. A null value means
    /// the bunny has no foreground prop.
    /// </summary>
    private Sprite currentForegroundProp;
    private bool canPropsBeFlipped;

    /// <summary>
    /// The bunny whose palette is currently applied, compared on each selection to skip repeated
    /// work.
    /// </summary>
    private BunniesManager.BunnyId activeBunnyId;
    private Theme[] themes;

    /// <summary>
    /// The cached singleton, which is resolved through Instance.
    /// </summary>
    private static ThemeManager _instance;

    public Theme CurrentTheme { get { return currentTheme; } }

    public Sprite CurrentForegroundProp { get { return currentForegroundProp; } }

    public bool CanPropsBeFlipped { get { return canPropsBeFlipped; } }

    /// <summary>
    /// Returns the cached manager. While none is cached, it searches for a GameObject named exactly
    /// ThemeManager and takes its component. GameObject.Find sees only active objects, so with no
    /// such active object the getter returns null and searches again on the next access.
    /// </summary>
    public static ThemeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject singleton = GameObject.Find(typeof(ThemeManager).Name);
                if (singleton != null)
                {
                    _instance = singleton.GetComponent<ThemeManager>();
                }
            }

            return _instance;
        }

        private set
        {
            _instance = value;
        }
    }

    void Awake()
    {
        // This component claims the singleton slot only when the lookup finds nothing, because an
        // existing object with the matching name resolves first. Either way, the setup below runs
        // for this component.
        if (Instance == null)
        {
            Instance = this;
        }

        // Materials are copied before the themes are loaded, and both must be ready before
        // OnNewBunnySelected is called.
        CreateAndLinkRuntimeMaterials();
        ReadThemesFromDatabase();
    }

    /// <summary>
    /// new Material(source) makes a copy, and the fields are overwritten with the copies, so
    /// SetColor later changes only these renderers and not the material assets assigned in the
    /// Inspector. The A, B and C near mountain groups all receive one nearMountainMaterial copy and
    /// the three fill groups share nearMountainFillMaterial, so one SetColor call recolors all
    /// three groups.
    /// </summary>
    private void CreateAndLinkRuntimeMaterials()
    {
        skyMaterial = new Material(skyMaterial);
        farMountainMaterial = new Material(farMountainMaterial);
        nearMountainMaterial = new Material(nearMountainMaterial);
        nearMountainFillMaterial = new Material(nearMountainFillMaterial);

        foreach(MeshRenderer meshRenderer in skyMeshRenderers)
        {
            meshRenderer.material = skyMaterial;
        }

        foreach(SpriteRenderer spriteRenderer in farMountainSpriteRenderers)
        {
            spriteRenderer.material = farMountainMaterial;
        }

        foreach (SpriteRenderer spriteRenderer in nearMountainASpriteRenderers)
        {
            spriteRenderer.material = nearMountainMaterial;
        }

        foreach (SpriteRenderer spriteRenderer in nearMountainBSpriteRenderers)
        {
            spriteRenderer.material = nearMountainMaterial;
        }

        foreach (SpriteRenderer spriteRenderer in nearMountainCSpriteRenderers)
        {
            spriteRenderer.material = nearMountainMaterial;
        }

        foreach (SpriteRenderer spriteRenderer in nearMountainAFillSpriteRenderers)
        {
            spriteRenderer.material = nearMountainFillMaterial;
        }

        foreach (SpriteRenderer spriteRenderer in nearMountainBFillSpriteRenderers)
        {
            spriteRenderer.material = nearMountainFillMaterial;
        }

        foreach (SpriteRenderer spriteRenderer in nearMountainCFillSpriteRenderers)
        {
            spriteRenderer.material = nearMountainFillMaterial;
        }
    }

    private void ReadThemesFromDatabase()
    {
        // Loads from a path under a Resources folder, so the asset must exist there.
        ThemeDatabase db = Resources.Load<ThemeDatabase>("Databases/ThemeDatabase");

        // ToArray copies the list into an array whose elements reference the same Theme objects.
        themes = db.Themes.ToArray();

        Resources.UnloadAsset(db);
    }

    /// <summary>
    /// Applies the selected bunny's palette and props. Selecting the same bunny again after a
    /// palette is applied returns at once, but the first call never does, since currentTheme starts
    /// as null.
    /// </summary>
    public void OnNewBunnySelected()
    {
        Bunny bunny = BunniesManager.Instance.SelectedBunny;

        if (currentTheme != null && bunny.bunnyId == activeBunnyId)
        {
            return;
        }

        activeBunnyId = bunny.bunnyId;

        // This is the fallback when no palette id matches. For example, with ids [A, B, C] and a
        // bunny asking for C, the loop stops at index 2, while an id absent from the array leaves
        // themes[0]. The array must hold at least one theme.
        currentTheme = themes[0];

        ThemeId bunnyThemeId = bunny.ThemeId;

        for (int i = 0; i < themes.Length; i++)
        {
            if (themes[i].Id == bunnyThemeId)
            {
                currentTheme = themes[i];
                break;
            }
        }

        currentForegroundProp = bunny.ForegroundProp;
        canPropsBeFlipped = bunny.CanPropsBeFlipped;

        Sprite nearBackgroundProp = bunny.NearBackgroundProp;
        Sprite farBackgroundProp = bunny.FarBackgroundProp;

        // The copies made in CreateAndLinkRuntimeMaterials are updated in place, so every renderer
        // linked to them changes at once without any material being reassigned.
        skyMaterial.SetColor("_PrimaryColor", currentTheme.PrimarySkyColor);
        skyMaterial.SetColor("_SecondaryColor", currentTheme.SecondarySkyColor);

        farMountainMaterial.SetColor("_PrimaryColor", currentTheme.PrimaryFarMountainColor);
        farMountainMaterial.SetColor("_SecondaryColor", currentTheme.SecondaryFarMountainColor);

        nearMountainMaterial.SetColor("_PrimaryColor", currentTheme.PrimaryNearMountainColor);
        nearMountainMaterial.SetColor("_SecondaryColor", currentTheme.SecondaryNearMountainColor);

        nearMountainFillMaterial.SetColor("_PrimaryColor", currentTheme.PrimaryNearMountainFillColor);
        nearMountainFillMaterial.SetColor("_SecondaryColor", currentTheme.SecondaryNearMountainFillColor);

        startingPlatformBaseRenderer.color = currentTheme.SecondTerrainColor;
        startingPlatformFillRenderer.color = currentTheme.ThirdTerrainColor;

        BackgroundMountainsManager.Instance.OnThemeChanged(currentTheme);

        // A null far prop hides every renderer in the group but leaves the old sprites assigned,
        // while a non-null prop is assigned to all of them and enables them. The near group below
        // follows the same rule.
        if (farBackgroundProp != null)
        {
            foreach (SpriteRenderer spriteRenderer in farMountainPropSpriteRenderers)
            {
                spriteRenderer.sprite = farBackgroundProp;
                spriteRenderer.enabled = true;
            }
        }
        else
        {
            foreach (SpriteRenderer spriteRenderer in farMountainPropSpriteRenderers)
            {
                spriteRenderer.enabled = false;
            }
        }

        if (nearBackgroundProp != null)
        {
            foreach (SpriteRenderer spriteRenderer in nearMountainPropSpriteRenderers)
            {
                spriteRenderer.sprite = nearBackgroundProp;
                spriteRenderer.enabled = true;
            }
        }
        else
        {
            foreach (SpriteRenderer spriteRenderer in nearMountainPropSpriteRenderers)
            {
                spriteRenderer.enabled = false;
            }
        }

        // With a foreground prop, the left starting prop is always shown, while the right prop and
        // both couplet overlays appear only for the MoneyGod palette.
        if (currentForegroundProp != null)
        {
            leftStartingProp.sprite = currentForegroundProp;
            leftStartingProp.gameObject.SetActive(true);
                      
            if (currentTheme.Id == ThemeId.MoneyGod) 
            {
                rightStartingProp.sprite = currentForegroundProp;
                rightStartingProp.gameObject.SetActive(true);

                leftStartingPropForeground.gameObject.SetActive(true);
                rightStartingPropForeground.gameObject.SetActive(true);

                // The simplified couplet sprites are used for a ChineseSimplified system language,
                // and the traditional ones for any other language.
                if (LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified)
                {
                    leftStartingPropForeground.sprite = chinese_couplet_simplified_1;
                    rightStartingPropForeground.sprite = chinese_couplet_simplified_2;
                    
                }
                else
                {
                    leftStartingPropForeground.sprite = chinese_couplet_traditional_1;
                    rightStartingPropForeground.sprite = chinese_couplet_traditional_2;
                }
                
                // During a tutorial, the first mountain sign is left in whatever state it already
                // had.
                if (!GameManager.Instance.IsTutorialActive)
                {
                    WorldManager.Instance.HideFirstMountainSign();
                }
            }
            else
            {
                leftStartingPropForeground.gameObject.SetActive(false);
                rightStartingProp.gameObject.SetActive(false);
                rightStartingPropForeground.gameObject.SetActive(false);

                WorldManager.Instance.ShowFirstMountainSign();
            }

            // Child index 1 of the left starting prop is an extra renderer enabled only for
            // SUPERBUNNY and IDOLBUNNY, so the prop needs at least two children.
            if (activeBunnyId == BunniesManager.BunnyId.SUPERBUNNY || activeBunnyId == BunniesManager.BunnyId.IDOLBUNNY)
            {
                leftStartingProp.gameObject.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
            }
            else
            {
                leftStartingProp.gameObject.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
            }
        }
        else
        {
            // With no foreground prop, all four starting prop objects are hidden and the first
            // mountain sign is shown.
            rightStartingProp.gameObject.SetActive(false);
            rightStartingPropForeground.gameObject.SetActive(false);
            leftStartingProp.gameObject.SetActive(false);
            leftStartingPropForeground.gameObject.SetActive(false);
            currentForegroundProp = null;

            WorldManager.Instance.ShowFirstMountainSign();
        }

        // This runs last, so landforms pick up the palette and foreground prop that were just
        // stored in the fields.
        ModifyExistingObjectsInScene();
    }

    /// <summary>
    /// Re-skins objects already spawned by WorldManager using currentTheme, currentForegroundProp
    /// and activeBunnyId, so currentTheme must already be set. WorldManager and TerrainIllustrator
    /// are notified before the per-landform loops.
    /// </summary>
    public void ModifyExistingObjectsInScene()
    {
        List<Landform> landforms = WorldManager.Instance.Mountains;

        WorldManager.Instance.OnThemeChanged();
        TerrainIllustrator.Instance.ConfigureColors();

        foreach (Landform landform in landforms)
        {
            foreach (GameObject bush in landform.Bushes)
            {
                bush.GetComponent<SpriteRenderer>().color = currentTheme.SecondTerrainColor;

                Transform bushChildrenParent = bush.transform;

                // Child 0 of each bush is not touched. Children 1 and 2 each show a random egg
                // sprite under the Easter palette and are hidden otherwise, so every bush needs at
                // least three children.
                if (currentTheme.Id == ThemeId.Easter)
                {
                    GameObject child1 = bushChildrenParent.GetChild(1).gameObject;
                    GameObject child2 = bushChildrenParent.GetChild(2).gameObject;

                    child1.GetComponent<SpriteRenderer>().sprite = WorldManager.Instance.GetRandomEggSprite();
                    child2.GetComponent<SpriteRenderer>().sprite = WorldManager.Instance.GetRandomEggSprite();

                    child1.SetActive(true);
                    child2.SetActive(true);
                }
                else
                {
                    bushChildrenParent.GetChild(1).gameObject.SetActive(false);
                    bushChildrenParent.GetChild(2).gameObject.SetActive(false);
                }
            }

            foreach (GameObject grass in landform.Grass1s)
            {
                grass.GetComponent<SpriteRenderer>().color = currentTheme.SecondTerrainColor;
            }

            foreach (GameObject grass in landform.Grass2s)
            {
                grass.GetComponent<SpriteRenderer>().color = currentTheme.SecondTerrainColor;
            }

            // Only landforms that hold a big carrot have a CarrotBase child to tint.
            if (landform.BigCarrot != null)
            {
                SpriteRenderer baseSpriteRenderer = landform.BigCarrot.transform.Find("CarrotBase").GetComponent<SpriteRenderer>();
                baseSpriteRenderer.color = currentTheme.SecondTerrainColor;  
            }

            foreach(GameObject prop in landform.Props)
            {
                SpriteRenderer mainRenderer = prop.GetComponent<SpriteRenderer>();
                SpriteRenderer foregroundRenderer = prop.transform.GetChild(0).GetComponent<SpriteRenderer>();
                SpriteRenderer superbunnyRenderer = prop.transform.GetChild(1).GetComponent<SpriteRenderer>();

                // The sprite is assigned even when it is null, which clears the sprite on every
                // prop.
                mainRenderer.sprite = currentForegroundProp;

                // Each prop picks its couplet independently. Random.value lies in [0, 1], so a
                // value of 0.5 or below picks the _1 sprite and anything higher picks the _2
                // sprite, giving about half of each.
                if (currentTheme.Id == ThemeId.MoneyGod)
                {
                    if (LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified)
                    {
                        foregroundRenderer.sprite = (Random.value <= 0.5f) ? chinese_couplet_simplified_1 : chinese_couplet_simplified_2;
                    }
                    else
                    {
                        foregroundRenderer.sprite = (Random.value <= 0.5f) ? chinese_couplet_traditional_1 : chinese_couplet_traditional_2;
                    }
                    foregroundRenderer.enabled = true;
                }
                else
                {
                    foregroundRenderer.enabled = false;
                }

                if (activeBunnyId == BunniesManager.BunnyId.SUPERBUNNY || activeBunnyId == BunniesManager.BunnyId.IDOLBUNNY)
                {
                    superbunnyRenderer.enabled = true;
                }
                else
                {
                    superbunnyRenderer.enabled = false;
                }
                
                landform.OrientProp(mainRenderer);
            }
        }

        // Index order matters here, because colors[i] is written to every mesh in
        // landform.Meshes[i]. Layer 0 gets FirstTerrainColor and layer 4 gets FifthTerrainColor,
        // so each Meshes must have at least five entries.
        List<Color> colors = new List<Color>();
        colors.Add(currentTheme.FirstTerrainColor);
        colors.Add(currentTheme.SecondTerrainColor);
        colors.Add(currentTheme.ThirdTerrainColor);
        colors.Add(currentTheme.FourthTerrainColor);
        colors.Add(currentTheme.FifthTerrainColor);

        foreach (Landform landform in landforms)
        {
            for(int i = 0; i < colors.Count; i++)
            {
                List<Mesh> meshes = landform.Meshes[i];

                for(int j = 0; j < meshes.Count; j++)
                {
                    // Mesh.colors returns a copy, so the edited array is assigned back below. A
                    // mesh without vertex colors yields an empty array and stays unchanged.
                    Color[] existingColors = meshes[j].colors;

                    for (int k = 0; k < existingColors.Length; k++)
                    {
                        existingColors[k] = colors[i];
                    }

                    meshes[j].colors = existingColors;
                }
            }
        }
    }
}
