/*
 * Builds the chain of landforms the bunny hops across and tracks which one is in play. An optional
 * tutorial cliff and hill come first, followed by mountains placed left to right, and FixedUpdate
 * appends a new mountain whenever the player passes the last peak. The landforms list and the
 * index into it are the shared state: landing, revival and head-start calls move that index, and
 * OnNewLandformInPlay then updates the camera, currentMountainInPlay, the multiplier text and
 * analytics. Scoring, checkpoints and carrot planting work from platform positions in each
 * landform's Platforms list, crossing into the previous or next landform when a platform is not on
 * the current one. Theme changes restyle prefabs and scene effects, then recycle and rebuild dirt
 * patches on existing mountains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;

public class WorldManager : MonoBehaviour
{
    /// <summary>
    /// Fixed gap added after a cliff or hill, and the base of every gap after a mountain, in
    /// CalculateNextLandformAnchor.
    /// </summary>
    private const float MIN_OFFSET_BETWEEN_MOUNTAINS = 3;

    public GameObject platformPrefab;
    public GameObject terrainContainer;
    public GameObject terrainContainerPrefab;
    public Camera camera;

    /// <summary>
    /// Every generated landform in left-to-right order. FixedUpdate appends to the end and recycles
    /// older entries without removing them from the list. Only Reset clears it.
    /// </summary>
    List<Landform> landforms;
    /// <summary>
    /// Last Mountain that became the landform in play, set in OnNewLandformInPlay and nulled by
    /// Reset; GenerateMountain reads null as the first mountain of the session.
    /// </summary>
    Mountain currentMountainInPlay;

    // PREFABS
    public GameObject smallCarrotPrefab;
    public GameObject bigCarrotPrefab;
    public GameObject bigCarrotBase;
    public GameObject waterfallPrefab;
    public GameObject bushPrefab;
    public GameObject grass1Prefab;
    public GameObject grass2Prefab;
    public GameObject springPrefab;
    public GameObject bigDirtPatchPrefab;
    public GameObject smallDirtPatchPrefab;
    public GameObject propPrefab;
    public GameObject mountainSignPrefab;
    public GameObject flagPolePrefab;

    [Header("Clouds")]
    public ParticleSystem clouds1;
    public ParticleSystem clouds2;
    public Material normalCloudMaterial;
    public Material chineseCloudMaterial;
    /// <summary>
    /// Built in Awake as a tinted copy of chineseCloudMaterial, so the tint leaves the shared
    /// material untouched, and clouds2 can still use that shared material.
    /// </summary>
    private Material goldenChineseCloudMaterial;

    [Header("Egg Skins")]
    [SerializeField]
    private Sprite[] eggSprites;

    [Header("Theme Visuals")]
    [SerializeField]
    private GameObject snowFX;

    [SerializeField]
    private GameObject discoBallFX;

    [SerializeField]
    private GameObject whiteOverlay;

    [SerializeField]
    private GameObject idolDiscoBallFX;

    [SerializeField]
    private GameObject idolBeamsLeft;

    [SerializeField]
    private GameObject idolBeamsRight;



    [Header("Fireworks")]
    [SerializeField]
    public GameObject fireworks1;

    [SerializeField]
    public GameObject fireworks2;

    [SerializeField]
    public GameObject fireworks3;
     
    [Header("Platform Promo Visuals")]
    public GameObject chineseNewYearVisuals;
    public GameObject easterVisuals;

    /// <summary>
    /// Currency sprite picked in OnThemeChanged_Coroutine to match the selected bunny or theme.
    /// </summary>
    public Sprite currencyIcon;


    // PRIVATE VARIABLES
    bool isHeadStartActivated;
    /// <summary>
    /// Set by ActivateHeadStart to the checkpoint mountain minus one, and zeroed by Reset.
    /// </summary>
    int multiplierOffset;
    /// <summary>
    /// Position of the landform in play within landforms. Write it through the property so the
    /// multiplier text stays in step.
    /// </summary>
    int _arrayIndexOfCurrentLandformInPlay;
    public int ArrayIndexOfCurrentLandformInPlay
    {
        get
        {
            return _arrayIndexOfCurrentLandformInPlay;
        }
        set
        {
            _arrayIndexOfCurrentLandformInPlay = value;
            // Only mountains touch the multiplier text, which shows Index + 1, so mountain 2 reads
            // "x 3". With an empty list CurrentLandformInPlay is null and nothing changes, as
            // happens when Reset sets this after clearing.
            if (CurrentLandformInPlay is Mountain)
                UIManager.Instance.inGameUI.multiplierText.text = "x " + ((CurrentLandformInPlay as Mountain).Index + 1);
        }
    }
    public List<Landform> Landforms
    {
        get { return landforms; }
    }
    public Landform CurrentLandformInPlay
    {
        // Null for an empty list. Otherwise it indexes with no range check, so the stored index
        // must stay within the list.
        get { return landforms.Count == 0 ? null : landforms[ArrayIndexOfCurrentLandformInPlay]; }
    }
    public Mountain CurrentMountainInPlay
    {
        get { return currentMountainInPlay; }
    }
    /// <summary>
    /// Peak platform position of the landform in play, captured in OnNewLandformInPlay rather than
    /// read live.
    /// </summary>
    Vector3 positionOfCurrentPeak;
    public Vector3 PositionOfCurrentPeak
    {
        get
        {
            return positionOfCurrentPeak;
        }
    }

    // Useful Getters
    public List<Landform> Mountains
    {
        // Returns the same list as Landforms, cliffs and hills included, not a filtered list of
        // mountains.
        get { return landforms; }
    }
    /// <summary>
    /// The one shared waterfall, moved from gap to gap by InsertWaterfall.
    /// </summary>
    GameObject waterfall;
    public GameObject Waterfall
    {
        get
        {
            // Unity's overloaded == also treats a destroyed object as null. Reset destroys the
            // terrain container this waterfall is parented to, so the next read creates a fresh
            // one under the new container.
            if (waterfall == null)
            {
                waterfall = Instantiate(waterfallPrefab, terrainContainer.transform);
            }
            return waterfall;
        }
    }
    #region Singleton Management
    static WorldManager _instance;
    public static WorldManager Instance
    {
        get
        {
            // Lazily looks up a scene object named exactly "WorldManager" and caches its
            // component. It returns null while no such object exists.
            if (_instance == null)
            {
                // Find the singleton instance of this object in the scene
                var foundObject = GameObject.Find(typeof(WorldManager).Name);
                Debug.Log("Finding: " + typeof(WorldManager).Name);
                if (foundObject != null)
                {
                    _instance = foundObject.GetComponent<WorldManager>();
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

    void Awake()
    {
        // Perform Singleton Management
        if (Instance == null)
        {
            // Claims the slot only when the lookup by name found nothing. If another object named
            // WorldManager already holds it, that one stays the instance.
            Instance = this;
        }

        // Created here, before any Reset or generation call, because nearly every other member
        // reads landforms.
        landforms = new List<Landform>();

        goldenChineseCloudMaterial = new Material(chineseCloudMaterial);
        // The tint is given as 0–255 channel values divided into Unity's 0–1 range. Only the copy
        // is recoloured.
        goldenChineseCloudMaterial.color = new Color(242/255f, 195/255f, 57/255f);

        // toggle visuals
        chineseNewYearVisuals.SetActive(MonetizationManager.isChineseNewYearPromo);
        // Promo visuals follow MonetizationManager's static flags, read once at startup.
        easterVisuals.SetActive(MonetizationManager.isEasterPromo);

        // The left and right beam animators run at different speeds, 0.5 and 0.6, so the two sides
        // do not stay in step.
        idolBeamsLeft.GetComponent<Animator>().speed = 0.5f;
        idolBeamsRight.GetComponent<Animator>().speed = 0.6f;

    }

    // Cleans up the world
    public void Reset()
    {
        // Coroutines are stopped first so that a running OnThemeChanged_Coroutine no longer walks
        // landforms or regenerates dirt patches once the list is cleared.
        StopAllCoroutines();
        // Recycle existing landforms
        PoolManager.Instance.Reset();
        landforms.Clear();
        // Goes through the property setter, which finds the list empty and leaves the multiplier
        // text alone.
        ArrayIndexOfCurrentLandformInPlay = 0;
        multiplierOffset = 0;
        // Null here makes the next GenerateMountain use index 0 and put that mountain in play.
        currentMountainInPlay = null;

        isHeadStartActivated = false;

        // DestroyImmediate removes the old container and its children within this frame, before
        // the replacement exists. The new container is then handed to TerrainIllustrator so both
        // refer to the same object.
        DestroyImmediate(terrainContainer);
        terrainContainer = Instantiate(terrainContainerPrefab);
        terrainContainer.name = "TerrainContainer";
        TerrainIllustrator.Instance.terrainContainer = terrainContainer;
    }

    /// <summary>
    /// Only clears the world through Reset. Generating landforms is left to later calls.
    /// </summary>
    public void InitializeWorld()
    {
        Reset();
    }

    /**
     *  Generates a tutorial level consisting of a cliff, a hill and a mountain
     */
    public void GenerateTutorialLandforms()
    {
        // Cliff at the origin, then a hill and mountain 0, each anchored off the previous
        // landform's right edge and generated synchronously. The landform in play and
        // currentMountainInPlay are not changed here.
        Cliff cliff = new Cliff(Vector3.zero);
        cliff.Generate(false);
        landforms.Add(cliff);

        Hill hill = new Hill(CalculateNextLandformAnchor());
        hill.Generate(false);
        landforms.Add(hill);

        Mountain mountain = new Mountain(0, CalculateNextLandformAnchor());
        mountain.Generate(false);
        landforms.Add(mountain);

        // Each gap gets its own new waterfall object, and the waterfall field ends up holding the
        // second one.
        InsertWaterfall(cliff, hill, true);
        InsertWaterfall(hill, mountain, true);
    }

    public void OnThemeChanged()
    {
        StartCoroutine(OnThemeChanged_Coroutine());
    }

    IEnumerator OnThemeChanged_Coroutine()
    {
        // Prefab assets and shared scene effects are edited, not only live objects, so instances
        // created afterwards take on the new look.
        Theme currentTheme = ThemeManager.Instance.CurrentTheme;
        // Update the bush color
        bushPrefab.GetComponent<SpriteRenderer>().color = currentTheme.SecondTerrainColor;
        Transform bushTransform = bushPrefab.transform;
        // Children 1 and 2 of the bush prefab are shown only for the Easter theme.
        if (currentTheme.Id == ThemeId.Easter)
        {
            bushTransform.GetChild(1).gameObject.SetActive(true);
            bushTransform.GetChild(2).gameObject.SetActive(true);
        }
        else
        {
            bushTransform.GetChild(1).gameObject.SetActive(false);
            bushTransform.GetChild(2).gameObject.SetActive(false);
        }

        // Snow shows for Frosty, Ruski and Viking, while the white overlay further down shows only
        // for Ruski and Viking.
        if (currentTheme.Id == ThemeId.Frosty || currentTheme.Id == ThemeId.Ruski || currentTheme.Id == ThemeId.Viking)
        {
            snowFX.SetActive(true);
        }
        else
        {
            snowFX.SetActive(false);
        }

        if (currentTheme.Id == ThemeId.Disco)
        {
            discoBallFX.SetActive(true);
        }
        else
        {
            discoBallFX.SetActive(false);
        }

        if (currentTheme.Id == ThemeId.Idol)
        {
            idolDiscoBallFX.SetActive(true);
            idolBeamsLeft.SetActive(true);
            idolBeamsRight.SetActive(true);
        }
        else
        {
            idolDiscoBallFX.SetActive(false);
            idolBeamsLeft.SetActive(false);
            idolBeamsRight.SetActive(false);
        }

        if (currentTheme.Id == ThemeId.Ruski || currentTheme.Id == ThemeId.Viking)
        {
            whiteOverlay.SetActive(true);
        }
        else
        {
            whiteOverlay.SetActive(false);
        }

        grass1Prefab.GetComponent<SpriteRenderer>().color = currentTheme.SecondTerrainColor;
        grass2Prefab.GetComponent<SpriteRenderer>().color = currentTheme.SecondTerrainColor;
        bigCarrotBase.GetComponent<SpriteRenderer>().color = currentTheme.SecondTerrainColor;

        SpriteRenderer bigDirtPatchRenderer = bigDirtPatchPrefab.GetComponent<SpriteRenderer>();
        SpriteRenderer smallDirtPatchRenderer = smallDirtPatchPrefab.GetComponent<SpriteRenderer>();

        // carrot currency icon
        if (BunniesManager.Instance.SelectedBunnyId == BunniesManager.BunnyId.CHINESEPRINCESSBUNNY)
        {
            // Change small carrot sprite to bell
            smallCarrotPrefab.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.bellSprite;
            // The bunny branches are tested before the Easter theme check, so these bunnies keep
            // their own currency during Easter as well.
            currencyIcon = ThemeManager.Instance.bellSprite;

            // Change cloud material to normal
            clouds1.GetComponent<Renderer>().material = normalCloudMaterial;
            clouds2.GetComponent<Renderer>().material = normalCloudMaterial;
        }
        else if (BunniesManager.Instance.SelectedBunnyId == BunniesManager.BunnyId.MONEYGODBUNNY)
        {
            // Change small carrot icon to gold ingot
            smallCarrotPrefab.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.ingotSprite;
            currencyIcon = ThemeManager.Instance.ingotSprite;

            // Change cloud material to chinese
            clouds1.GetComponent<Renderer>().material = chineseCloudMaterial;
            clouds2.GetComponent<Renderer>().material = chineseCloudMaterial;

        }
        else if(BunniesManager.Instance.SelectedBunnyId == BunniesManager.BunnyId.MONKEYKINGBUNNY)
        {
            smallCarrotPrefab.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.peachSprite;
            currencyIcon = ThemeManager.Instance.peachSprite;

            // Change cloud material to chinese but golden color
            clouds1.GetComponent<Renderer>().material = goldenChineseCloudMaterial;
            // Only clouds1 gets the golden copy; clouds2 keeps the plain Chinese material.
            clouds2.GetComponent<Renderer>().material = chineseCloudMaterial;
        }

        else if (BunniesManager.Instance.SelectedBunnyId == BunniesManager.BunnyId.EMPERORBUNNY)
        {
            // Change small carrot sprite to coin
            smallCarrotPrefab.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.coinSprite;
            currencyIcon = ThemeManager.Instance.coinSprite;

            // Change cloud material to normal
            clouds1.GetComponent<Renderer>().material = normalCloudMaterial;
            clouds2.GetComponent<Renderer>().material = normalCloudMaterial;
        }
        else if(ThemeManager.Instance.CurrentTheme.Id == ThemeId.Easter)
        {
            // Change small carrot sprite to a random egg
            smallCarrotPrefab.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = GetRandomEggSprite();
            // This is a second random draw, so the icon may be a different egg from the prefab
            // sprite.
            currencyIcon = GetRandomEggSprite();

            // Change cloud material to normal
            clouds1.GetComponent<Renderer>().material = normalCloudMaterial;
            clouds2.GetComponent<Renderer>().material = normalCloudMaterial;
        }
        else
        {
            // Change small carrot icon back to original sprite
            smallCarrotPrefab.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.carrotSprite;
            // Unlike the other branches, the icon here is a separate sprite from the one put on
            // the prefab.
            currencyIcon = ThemeManager.Instance.carrotCurrencyIcon;

            // Change cloud material to normal
            clouds1.GetComponent<Renderer>().material = normalCloudMaterial;
            clouds2.GetComponent<Renderer>().material = normalCloudMaterial;
        }

        // The gem swap and fireworks here follow the selected bunny. The loop over existing
        // mountains below tests the theme Id instead.
        if (BunniesManager.Instance.SelectedBunnyId == BunniesManager.BunnyId.MONEYGODBUNNY)
        {
            // Change dirt patches with Gems
            bigDirtPatchPrefab.GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.bigGem;
            smallDirtPatchPrefab.GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.smallGem;

            // Gems are drawn untinted, while dirt patches take the theme's fourth terrain colour.
            bigDirtPatchRenderer.color = Color.white;
            smallDirtPatchRenderer.color = Color.white;

                     fireworks1.SetActive(true);
            fireworks2.SetActive(true);
            fireworks3.SetActive(true);
        }
        else
        {

            bigDirtPatchPrefab.GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.bigDirtPatchSprite;
            smallDirtPatchPrefab.GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.smallDirtPatchSprite;


            bigDirtPatchRenderer.color = currentTheme.FourthTerrainColor;
            smallDirtPatchRenderer.color = currentTheme.FourthTerrainColor;

            fireworks1.SetActive(false);
            fireworks2.SetActive(false);
            fireworks3.SetActive(false);
        }


        // Restyles dirt patches already placed on mountains, then hands them back through
        // RecycleDirtPatches before PoolManager.OnThemeChanged runs.
        foreach (Landform landform in landforms)
        {
            if (landform is Mountain)
            {
                Mountain mountain = (Mountain)landform;
                foreach (GameObject dirtPatchObject in mountain.BigDirtPatches)
                {
                    SpriteRenderer dirtPatchRenderer = dirtPatchObject.GetComponent<SpriteRenderer>();
                    if (currentTheme.Id == ThemeId.MoneyGod)
                    {
                        dirtPatchRenderer.sprite = ThemeManager.Instance.bigGem;
                        dirtPatchRenderer.color = Color.white;
                    }
                    else
                    {
                        dirtPatchRenderer.sprite = ThemeManager.Instance.bigDirtPatchSprite;
                        dirtPatchRenderer.color = currentTheme.FourthTerrainColor;
                    }
                }

                foreach (GameObject dirtPatchObject in mountain.SmallDirtPatches)
                {
                    SpriteRenderer dirtPatchRenderer = dirtPatchObject.GetComponent<SpriteRenderer>();
                    if (currentTheme.Id == ThemeId.MoneyGod)
                    {
                        dirtPatchRenderer.sprite = ThemeManager.Instance.smallGem;
                        dirtPatchRenderer.color = Color.white;
                    }
                    else
                    {
                        dirtPatchRenderer.sprite = ThemeManager.Instance.smallDirtPatchSprite;
                        dirtPatchRenderer.color = currentTheme.FourthTerrainColor;
                    }
                }

                // Recycle the dirt patches so the next to be fetched from the object pool has the corret dirt patch sprite
                mountain.RecycleDirtPatches();
            }
        }

        // Recycle existing prefabs
        PoolManager.Instance.OnThemeChanged();

        // Re-generate dirt patches
        foreach (Landform landform in landforms)
        {
            if (landform is Mountain)
            {
                // Yielding each nested coroutine rebuilds the mountains one after another, left to
                // right. A Reset in the middle stops the remaining ones through StopAllCoroutines.
                yield return StartCoroutine(((Mountain)landform).InsertDirtPatchesCoroutine(false));
            }
        }
    }

    /// <summary>
    /// Centres the waterfall in the x gap between two landforms, 4.2 below the left one's right
    /// anchor, and sets its collider width to 80% of the gap. Right anchor x 10 and next left
    /// anchor x 20 give x 15 and width 8. When instantiateNewWaterfall is false, the existing
    /// waterfall is moved, or created through the Waterfall property if missing.
    /// </summary>
    void InsertWaterfall(Landform leftMountain, Landform rightMountain, bool instantiateNewWaterfall)
    {
        float midpoint = (leftMountain.RightAnchor.x + rightMountain.LeftAnchor.x) / 2f;
        Vector3 newWaterfallPosition = new Vector3(midpoint,
                                                    leftMountain.RightAnchor.y - 4.2f,
                                                    waterfallPrefab.transform.position.z);
        if (instantiateNewWaterfall)
        {
            waterfall = Instantiate(waterfallPrefab, terrainContainer.transform);
        }
        Waterfall.transform.position = newWaterfallPosition;
        Waterfall.GetComponent<BoxCollider2D>().size = new Vector2((rightMountain.LeftAnchor.x - leftMountain.RightAnchor.x) * 0.8f, 10.7f);
        // The sound controller is told the new position after every move.
        WaterfallSFXController.instance.OnWaterfallRepositioned(newWaterfallPosition);
    }

    public void GenerateMountain(bool async = true, int index = -1)
    {
        bool isFirstMountainInSession = currentMountainInPlay == null;

        // If index = -1, by default, we have to calculate the index based on the current mountain in play
        int finalIndex = index == -1 ? (isFirstMountainInSession ? 0 : currentMountainInPlay.Index + 1) : index;
        // The anchor must be worked out before the new mountain is added, since it reads the last
        // entry of the list.
        Mountain newMountain = new Mountain(finalIndex, CalculateNextLandformAnchor());
        newMountain.Generate(async);
        landforms.Add(newMountain);

        if (isFirstMountainInSession)
        {
            // Marks list entry 0 as in play, which is this mountain only if the list was empty
            // before it.
            ArrayIndexOfCurrentLandformInPlay = 0;
            OnNewLandformInPlay();

            // Only hide the sign for Money God Bunny
            if (ThemeManager.Instance.CurrentTheme.Id == ThemeId.MoneyGod)
            {
                HideFirstMountainSign();
            }

        }
        else
        {
            // Later mountains reuse the one waterfall, moved into the gap between the previous
            // last landform and the new one.
            InsertWaterfall(landforms[landforms.Count - 2], landforms[landforms.Count - 1], false);
        }
    }

    /**
     *  Returns the anchor of the next mountain off a given mountain
     */
    Vector3 CalculateNextLandformAnchor()
    {
        // An empty list starts the chain at x -32.
        if (landforms.Count == 0)
        {
            return new Vector3(-32, 0, 0);
        }

        Landform lastLandform = landforms[landforms.Count - 1];
        Vector3 nextPosition = lastLandform.RightAnchor;
        if (lastLandform is Cliff || lastLandform is Hill)
        {
            // After a cliff or hill the gap is just the fixed minimum.
            nextPosition.x += MIN_OFFSET_BETWEEN_MOUNTAINS;
        }
        else
        {
            // Beyond the minimum, the gap takes a share of remainingXToMove - 3 that grows with
            // the mountain in play's Index. For example, 13 at index 3 gives 3 + 10 × 0.33 = 6.3.
            // currentMountainInPlay must be set whenever the last landform is a mountain.
            float remainingXToMove = CameraController.Instance.MinimumWidth - ((Landform.GetLengthOfPlatform(lastLandform.EndingPlatform) + 2.5f + CameraController.DefaultDownhillOffsetFromBunny.x) * 0.67f);
            
            // Index -1 gets only the minimum. Index 0 takes 0.2 of the remainder, indexes 1–4 take
            // 0.33, 5–7 take 0.67 and 8 or more take 0.8.
            if (currentMountainInPlay.Index == -1)
            {
                nextPosition.x += MIN_OFFSET_BETWEEN_MOUNTAINS;
            }
            else if (currentMountainInPlay.Index <= 0)
            {
                nextPosition.x += MIN_OFFSET_BETWEEN_MOUNTAINS + ((remainingXToMove - MIN_OFFSET_BETWEEN_MOUNTAINS) * 0.2f);
            }
            else if (currentMountainInPlay.Index <= 4)
            {
                nextPosition.x += MIN_OFFSET_BETWEEN_MOUNTAINS + ((remainingXToMove - MIN_OFFSET_BETWEEN_MOUNTAINS) * 0.33f);
            }
            else if (currentMountainInPlay.Index <= 7)
            {
                nextPosition.x += MIN_OFFSET_BETWEEN_MOUNTAINS + ((remainingXToMove - MIN_OFFSET_BETWEEN_MOUNTAINS) * 0.67f);
            }
            else
            {
                nextPosition.x += MIN_OFFSET_BETWEEN_MOUNTAINS + ((remainingXToMove - MIN_OFFSET_BETWEEN_MOUNTAINS) * 0.8f);
            }
        }
        return nextPosition;
    }

    /**
     *  Returns the platform that is a certain offset away from a given platform
     */
    public GameObject GetPlatformRelativeToThisPlatform(GameObject basePlatform, int offset)
    {
        // Searches the landform in play, else the next one, which must exist. The result is null
        // when the target index falls off either end. A platform found on neither list gives
        // FindIndex -1, so the entry at offset - 1 comes back if that index is in range.
        List<GameObject> platformsOnThisLandform = CurrentLandformInPlay.Platforms;

        // If the platform is on another landform, change platformsOnThisLandform accordingly
        if (!platformsOnThisLandform.Contains(basePlatform))
        {
            platformsOnThisLandform = landforms[ArrayIndexOfCurrentLandformInPlay + 1].Platforms;
        }

        int indexOfBasePlatform = platformsOnThisLandform.FindIndex((GameObject platformToFind) => platformToFind == basePlatform);
        int indexOfDestinationPlatform = indexOfBasePlatform + offset;

        return (indexOfDestinationPlatform >= 0 && indexOfDestinationPlatform < platformsOnThisLandform.Count)
                ? platformsOnThisLandform[indexOfDestinationPlatform] : null;
    }

    /**
     *  Fast-forwards the bunny to a certain checkpoint from the previous run.
     */
    public void ActivateHeadStart()
    {
        // Each mountain k has two checkpoints, 2k at its start and 2k + 1 at its peak, so halving
        // and flooring gives the mountain index: checkpoint 5 gives mountain 2.
        int checkpointMountain = Mathf.FloorToInt(PlayerDataManager.Instance.Checkpoint / 2f);
        // The flag makes repeat calls do nothing until Reset clears it.
        if (!isHeadStartActivated)
        {
            multiplierOffset = checkpointMountain - 1;
            GenerateMountain(false, multiplierOffset + 1);
            // PlantSpring goes to the mountain in play, which is the mountain just generated only
            // when it is the first of the session.
            currentMountainInPlay.PlantSpring();

            // An odd checkpoint means a peak was reached, so the big carrot on list entry 1 is
            // uprooted.
            if ((PlayerDataManager.Instance.Checkpoint % 2) == 1)
            {
                landforms[1].UprootBigCarrot();
            }

            isHeadStartActivated = true;
            // Advances the landform in play by one and runs the camera, multiplier and analytics
            // updates.
            ArrayIndexOfCurrentLandformInPlay++;
            OnNewLandformInPlay();
        }
    }

    /**
     *  For minigame only, the spring disappears once the bunny hit it
     */
    public void LowerSpring()
    {
        // Does nothing before the first mountain of a session.
        if (currentMountainInPlay != null)
        {
            currentMountainInPlay.LowerSpring();
        }
    }

    public void HideFirstMountainSign()
    {
        // Acts only when the first list entry is a mountain, so after the tutorial cliff nothing
        // changes.
        if (landforms.Count > 0 && landforms[0] is Mountain)
        {
            ((Mountain)landforms[0]).MountainSign.gameObject.SetActive(false);
        }
    }

    public void ShowFirstMountainSign()
    {
        if (landforms.Count > 0 && landforms[0] is Mountain)
        {
            ((Mountain)landforms[0]).MountainSign.gameObject.SetActive(true);
        }
    }

    /**
     *  Returns the score in the following formula considering all possibilities:
     *     [Mountain Index + 1] Platform A has to 0.
     *     [Mountain Index + 1] Platform A has to 1.
     *     Platform A has to 2.
     */
    public int CalculateScore(GameObject lastCreditedPlatform, GameObject lastPlatformLandedOn, out bool isSuperHop)
    {
        // There are three cases: 0 on a cliff or hill, 1 on a mountain directly after a hill, and
        // otherwise half the platform-index distance times the mountain multiplier.
        if (CurrentLandformInPlay is Cliff || CurrentLandformInPlay is Hill)
        {
            isSuperHop = false;
            return 0;
        }

        // The first mountain after the tutorial hill scores a flat 1 per hop, whatever the
        // platform counts, also once the next mountain has been generated.
        if (ArrayIndexOfCurrentLandformInPlay >= 1 && landforms[ArrayIndexOfCurrentLandformInPlay - 1] is Hill && CurrentLandformInPlay is Mountain)
        {
            isSuperHop = false;
            return 1;
        }

        int countOfPlatformsSkipped = -1;
        // When both platforms are on this landform, last credited index 4 and landed index 8 give
        // (8 - 4) / 2 = 2.
        if (CurrentLandformInPlay.Platforms.Contains(lastCreditedPlatform))
        {
            countOfPlatformsSkipped = (CurrentLandformInPlay.Platforms.IndexOf(lastPlatformLandedOn) - CurrentLandformInPlay.Platforms.IndexOf(lastCreditedPlatform)) / 2;
        }
        else
        {
            // The credited platform is on the landform behind, so its index is shifted down by
            // that landform's count and becomes negative. With 10 platforms behind, credited index
            // 8 and landed index 1 here give (1 - (8 - 10)) / 2 = 3 / 2 = 1 by integer division.
            // This needs the list index to be at least 1.
            Landform landformBehindCurrentLandformInPlay = landforms[ArrayIndexOfCurrentLandformInPlay - 1];
            countOfPlatformsSkipped = (CurrentLandformInPlay.Platforms.IndexOf(lastPlatformLandedOn) - (landformBehindCurrentLandformInPlay.Platforms.IndexOf(lastCreditedPlatform) - landformBehindCurrentLandformInPlay.Platforms.Count)) / 2;
        }
        // Any count other than exactly one is a super hop, zero and negative counts included.
        isSuperHop = !(countOfPlatformsSkipped == 1);
        // The multiplier is currentMountainInPlay.Index + 1, so the two-step hop above on mountain
        // 2 scores 2 × 3 = 6.
        return countOfPlatformsSkipped * (currentMountainInPlay.Index + 1);
    }

    public bool IsPlatformPeakOfCurrentMountain(GameObject platform)
    {
        // Checks against the landform in play only, so a peak on the next landform gives false.
        return CurrentLandformInPlay.PeakPlatform == platform;
    }

    public void OnBunnyRevived(GameObject platformRevivedOn)
    {
        // A revive platform outside the landform in play is taken to be on the one behind, so the
        // index steps back by one. OnNewLandformInPlay is not called, so the camera and
        // currentMountainInPlay stay as they were.
        if (!CurrentLandformInPlay.Platforms.Contains(platformRevivedOn))
        {
            ArrayIndexOfCurrentLandformInPlay--;
        }
    }

    // Notifies all listeners that the bunny has landed on a certain platform
    public void OnBunnyLandedOnPlatform(GameObject platform)
    {
        if (!CurrentLandformInPlay.Platforms.Contains(platform))
        {
            // A landing outside the landform in play moves on to the next one, clamped to the last
            // entry. With 3 landforms at index 2 the index stays 2, yet OnNewLandformInPlay still
            // runs.
            ArrayIndexOfCurrentLandformInPlay = Mathf.Clamp(ArrayIndexOfCurrentLandformInPlay + 1, 0, landforms.Count - 1);
            OnNewLandformInPlay();
        }

        // Deal with Mountain-only tests
        if (CurrentLandformInPlay is Mountain)
        {
            // Checkpoint checker
            if (platform == CurrentLandformInPlay.StartingPlatform && !GameManager.Instance.IsMultiplayerActive)
            {
                int savedCheckpoint = PlayerDataManager.Instance.Checkpoint;
                // The start of mountain k is checkpoint 2k. The saved value is only ever raised,
                // and never in multiplayer.
                int startCheckpoint = currentMountainInPlay.Index * 2;
                if (startCheckpoint > savedCheckpoint)
                {
                    PlayerDataManager.Instance.Checkpoint = startCheckpoint;
                    CurrentMountainInPlay.MountainSign.RaiseFlag();
                }
            }

            if (platform == CurrentLandformInPlay.PeakPlatform && !GameManager.Instance.IsMultiplayerActive)
            {
                int savedCheckpoint = PlayerDataManager.Instance.Checkpoint;
                // The peak of mountain k is checkpoint 2k + 1, so mountain 2's start and peak are
                // 4 and 5.
                int nextCheckpoint = currentMountainInPlay.Index * 2 + 1;
                if (nextCheckpoint > savedCheckpoint)
                {
                    PlayerDataManager.Instance.Checkpoint = nextCheckpoint;
                    currentMountainInPlay.FlagPole.Unfurl();
                }
            }
        }
    }

    // Performs actions necessary to highlight the new platform that the bunny is about to land on
    public void OnNewPlatformCredited(GameObject platform)
    {
        if (CurrentLandformInPlay is Mountain)
        {
            bool isNextPlatformOnNextMountain;
            // Looks three flat steps, six list entries, ahead and lets the mountain owning that
            // platform try to plant carrots. When nothing lies that far ahead, null comes back
            // with isNextPlatformOnNextMountain false and goes to the current mountain.
            GameObject nextPlatform = GetNextFlatPlatform(platform, out isNextPlatformOnNextMountain, 3);
            if (!isNextPlatformOnNextMountain)
            {
                currentMountainInPlay.AttemptToPlantCarrots(nextPlatform);
            }
            else if (landforms.Count > ArrayIndexOfCurrentLandformInPlay + 1)
            {
                (landforms[ArrayIndexOfCurrentLandformInPlay + 1] as Mountain).AttemptToPlantCarrots(nextPlatform);
            }
        }
    }

    ///<summary> Returns the next platform in the same plane (differing by a clean 180 degree margin) away from a given platform </summary>
    GameObject GetNextFlatPlatform(GameObject baseFlatPlatform, out bool isOnNextMountain, int offset = 1)
    {
        List<GameObject> platformsOnThisMountain = CurrentLandformInPlay.Platforms;
        int indexOfBasePlatform = platformsOnThisMountain.FindIndex((GameObject platformToFind) => platformToFind == baseFlatPlatform);
        // Each step spans two list entries, so offset 3 moves six entries ahead.
        int indexOfNextFlatPlatform = indexOfBasePlatform + (offset * 2);
        isOnNextMountain = false;
        if (indexOfNextFlatPlatform >= 0 && indexOfNextFlatPlatform < platformsOnThisMountain.Count)
        {
            GameObject desiredPlatform = platformsOnThisMountain[indexOfNextFlatPlatform];
            isOnNextMountain = false;
            return desiredPlatform;
        }

        int indexForNextMountainInPlay = ArrayIndexOfCurrentLandformInPlay + 1;
        // With no next landform generated yet, the result is null and isOnNextMountain stays
        // false.
        if (indexForNextMountainInPlay >= landforms.Count)
        {
            return null;
        }
        Landform nextLandformInPlay = landforms[indexForNextMountainInPlay];
        List<GameObject> platformsOnNextMountain = nextLandformInPlay.Platforms;
        // The overshoot carries onto the next landform plus one. Base index 5 on 8 platforms with
        // offset 3 gives 11, which is out of range, so the next landform's index is 6 + 5 - 8 + 1
        // = 4.
        indexOfNextFlatPlatform = (offset * 2) + indexOfBasePlatform - platformsOnThisMountain.Count + 1;
        if (indexOfNextFlatPlatform >= 0 && indexOfNextFlatPlatform < platformsOnNextMountain.Count)
        {
            GameObject desiredPlatform = platformsOnNextMountain[indexOfNextFlatPlatform];
            isOnNextMountain = true;
            return desiredPlatform;
        }

        // Also null when even the next landform is too short.
        return null;
    }

    /**
     *  Moves the camera and notifies the landform.
     */
    void OnNewLandformInPlay()
    {
        // The peak is cached and the camera moved for cliffs and hills too, before the
        // mountain-only work.
        positionOfCurrentPeak = CurrentLandformInPlay.PeakPlatform.transform.position;
        CameraController.Instance.OnNewMountainInPlay(CurrentLandformInPlay);
        if (CurrentLandformInPlay is Mountain)
        {
            currentMountainInPlay = CurrentLandformInPlay as Mountain;

            // Assume no sign is raised yet next mountain is getting in
            int savedCheckpoint = PlayerDataManager.Instance.Checkpoint;
            int nextCheckpoint = currentMountainInPlay.Index * 2;
            // Analytics fire when this mountain's start checkpoint is above the saved one. Index 3
            // with checkpoint 4 gives 6 > 4, which logs Complete for "Mountain 3" and Start for
            // "Mountain 4".
            if (nextCheckpoint > savedCheckpoint)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Mountain " + currentMountainInPlay.Index);
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Mountain " + (currentMountainInPlay.Index + 1));
            }
        }
    }

    /**
     *  Updates the high score and spawns the next mountain
     */
    void FixedUpdate()
    {
        // Generation halts once the player has lost or the carrot hoarder flag is set for the
        // round. It also waits until the last landform has a peak platform.
        if (CurrentLandformInPlay != null && !PlayerController.instance.Lost && !GameManager.Instance.wasCarrotHoarderActiveForRound && landforms[landforms.Count - 1].PeakPlatform != null)
        {
            // Passing the upper-right corner of the last landform's peak recycles the landform
            // before it, then appends a new mountain asynchronously with the next index. The
            // recycled entry stays in the list.
            if (PlayerController.instance.transform.position.x > Landform.GetCornerOfPlatform(landforms[landforms.Count - 1].PeakPlatform, PlatformCorner.UpperRight).x)
            {
                if (landforms.Count > 1)
                {
                    landforms[landforms.Count - 2].Recycle();
                }
                GenerateMountain();
            }
        }
    }

    /// <summary>
    /// eggSprites needs at least one entry for the index below to be valid.
    /// </summary>
    public Sprite GetRandomEggSprite()
    {
        return eggSprites[UnityEngine.Random.Range(0, eggSprites.Length)];    // Range with int params returns i between minInclusive and maxExclusive.
    }
}
