/*
 * Builds one procedurally generated mountain as a chain of platform segments: a wall and a
 * waterfall flat, alternating slopes and flats up to a peak, a mirror of that on the way down, and
 * a closing waterfall flat and wall. The constructor fixes the index, difficulty and elevation,
 * and these decide how many segments are built, how long they are and how steep. Generation then
 * runs in a fixed order: head, uphill, peak, downhill, tail, illustration, vegetation and props,
 * then dirt patches. Each later stage reads platforms or corners that the earlier stages put into
 * the shared platforms list. Carrots, the spring and the return of pooled objects are driven by
 * public calls from outside.
 */
using UnityEngine;
using System.Collections;
using System;

public class Mountain : Landform {

    #region Constants
    /// <summary>
    /// Bounds for flat platform lengths. GetRandomFlatPlatformLength keeps its own per-index
    /// formulas and does not read these.
    /// </summary>
    public const float MIN_FLAT_PLATFORM_LENGTH = 2.5f;
    public const float MAX_FLAT_PLATFORM_LENGTH = 6f;
    /// <summary>
    /// GetRandomSlopeAngle picks slope angles between these two bounds when its multiplier is 1;
    /// SlopeAngleBiasFactor decides where in the range most picks land.
    /// </summary>
    public const float MIN_SLOPED_PLATFORM_ANGLE = 40f;
    public const float MAX_SLOPED_PLATFORM_ANGLE = 62.5f;

    /// <summary>
    /// GeneratePeak uses these values: a 2.75-long slope rising at 42°, a 6-long flat peak, and
    /// then the same slope going down at -42°.
    /// </summary>
    public const float PEAK_SLOPE_LENGTH = 2.75f;
    public const float PEAK_SLOPE_ANGLE = 42f;
    public const float PEAK_PLATFORM_LENGTH = 6f;

    private const float INSTRUCTIONS_SIGN_PLATFORM_LENGTH = 6f;
    /// <summary>
    /// These are added after half of each decoration's height so that bushes and grass sit slightly
    /// sunk into the platform's top edge.
    /// </summary>
    private const float BUSH_Y_OFFSET = -0.271795f;
    private const float GRASS1_Y_OFFSET = -0.143246f;
    private const float GRASS2_Y_OFFSET = -0.153998f;

    private const float CARROT_ARC_INFLATION = 0.54f; // This is currently unused

    /// <summary>
    /// AddVegetation uses this value three ways: as the inset from the platform's left edge, as the
    /// padding before the right edge, and as the chance of trying a bush.
    /// </summary>
    private const float DECORATION_OFFSET_FROM_EDGES = 0.2f;
    /// <summary>
    /// Min and max are equal, so Random.Range always returns 0.01 and the walk always moves 0.01
    /// between decoration attempts.
    /// </summary>
    private const float MIN_DECORATION_PADDING = 0.01f;
    private const float MAX_DECORATION_PADDING = 0.01f;
    /// <summary>
    /// A pair's angle is drawn from 0 to 360 degrees, and the sign is then flipped half the time,
    /// so the pair can face any direction.
    /// </summary>
    private const float MIN_DIRT_PATCH_PAIR_ANGLE = 0f;
    private const float MAX_DIRT_PATCH_PAIR_ANGLE = 2f * 180f;
    private const float MIN_DIRT_PATCH_PAIR_DISTANCE = 0.5f;
    private const float MAX_DIRT_PATCH_PAIR_DISTANCE = 1f;
    /// <summary>
    /// Distance between one dirt patch and the next: along x on the slopes, and along y down the
    /// waterfall sides.
    /// </summary>
    private const float MIN_DIRT_PATCH_OFFSET = 2f;
    private const float MAX_DIRT_PATCH_OFFSET = 6f;

    /// <summary>
    /// The margin keeps slope patches at least 2.5 away from each side of the peak platform. The
    /// padding puts the two peak pairs 1.5 left and 1.5 right of the peak's top midpoint.
    /// </summary>
    private const float PEAK_DIRT_PATCH_MARGIN = 2.5f;
    private const float PEAK_DIRT_PATCH_PADDING = 1.5f;

    /// <summary>
    /// Angles of 70° to 90°, with either sign, stack the two patches of a waterfall-side pair
    /// almost vertically along the wall.
    /// </summary>
    private const float MIN_WATERFALL_SIDE_DIRT_PATCH_ANGLE = 70f;
    private const float MAX_WATERFALL_SIDE_DIRT_PATCH_ANGLE = 90f;

    private const float CHANCE_OF_DIRT_PATCH_PAIR = 0.5f;
    private const float CHANCE_OF_CARROT = 0.67f;
    /// <summary>
    /// Random.value is compared with &lt; 1, so an arc is chosen whenever the draw is below 1 and
    /// the platform allows an arc; a single carrot is the fallback.
    /// </summary>
    private const float CHANCE_OF_CARROT_ARC = 1f;

    /// <summary>
    /// PlantCarrotArc multiplies this by a random factor from 1 to 2, so carrots in an arc end up 2
    /// to 4 units apart.
    /// </summary>
    private const float DISTANCE_BETWEEN_CARROTS_IN_ARC = 2f;
    private const float CARROT_ARC_MARGIN_OF_ERROR = 0.01f;
    /// <summary>
    /// The search step starts at the max and moves toward the min with each change of direction.
    /// After 10 direction changes the search stops where it is.
    /// </summary>
    private const float CARROT_ARC_MAX_TIME_STEP = 0.01f;
    private const float CARROT_ARC_MIN_TIMESTEP = 0.001f;
    private const float CARROT_ARC_MAX_FLIP_FLOP_TIMES = 10f;

    /// <summary>
    /// The uphill and downhill generators yield after 10 slope and flat pairs. Decoration yields
    /// after 11 platforms. Dirt patch insertion yields once the x advance since the last yield
    /// passes 40.
    /// </summary>
    private const int PLATFORM_OPTIMIZATION_YIELD = 10;
    private const float DIRT_PATCH_OPTIMIZATION_YIELD = 40f;

    private const float CHANCE_OF_PROP = 0.4f;
    #endregion

    #region Enumerations
    private enum Difficulty {
        VeryEasy, Easy, Medium, Hard, VeryHard, Impossible
    }
    #endregion

    #region Variables
    /// <summary>
    /// Scratch storage for PlantCarrotArc, shared by every arc this mountain plants. Slot k holds
    /// the k-th carrot counted back from the landing platform, and the matching slot in the time
    /// buffer holds the trajectory time where that carrot was found.
    /// </summary>
    private const int CARROT_ARC_BUFFER_SIZE = 20;
    private GameObject[] carrotArcGameObjectBuffer;
    private float[] carrotArcTimeBuffer;

    /// <summary>
    /// Position of this mountain in the sequence. Index 0 is the first mountain; the dirt patch
    /// code treats -1 as the tutorial and skips the peak patches there.
    /// </summary>
    private int index;
    /// <summary>
    /// Offsets from the starting platform's position: the first one places the mountain sign, and
    /// the others place grass tufts relative to the sign.
    /// </summary>
    private readonly Vector3 MOUNTAIN_SIGN_OFFSET = new Vector3(0f, 0.16f, 0f);
    private readonly Vector3 MOUNTAIN_SIGN_GRASS_OFFSET_1 = new Vector3(-0.75959f, -1.74791f);
    private readonly Vector3 MOUNTAIN_SIGN_GRASS_OFFSET_2 = new Vector3(-0.29559f, -1.693998f);
    private readonly Vector3 MOUNTAIN_SIGN_GRASS_OFFSET_3 = new Vector3(0f, -1.80291f);
    private readonly Vector3 MOUNTAIN_SIGN_GRASS_OFFSET_4 = new Vector3(0.33941f, -1.693998f);
    private readonly Vector3 MOUNTAIN_SIGN_GRASS_OFFSET_5 = new Vector3(0.81741f, -1.743246f);

    /// <summary>
    /// Only the y component is used: a prop sits 0.05 below its platform's transform position.
    /// </summary>
    private readonly Vector3 PROP_OFFSET = new Vector3(0f, -0.05f, 0f);

    /// <summary>
    /// Created on the first call to PlantSpring and kept for later calls; LowerSpring does nothing
    /// while it is null.
    /// </summary>
    private GameObject spring;
    /// <summary>
    /// Number of rises this mountain has. The uphill and downhill generators each build elevation -
    /// 2 slope and flat pairs.
    /// </summary>
    private int elevation;
    private GameObject peakPlatform;
    /// <summary>
    /// The latest platform that received carrots. IsCarrotArcPlantableOn refuses to start an arc
    /// from it, so two carrot groups do not touch.
    /// </summary>
    private GameObject lastPlantedPlatform;
    private MountainSign mountainSign;
    /// <summary>
    /// Stays null in multiplayer because GeneratePeak only plants a flag in single player; Recycle
    /// checks for null before pooling it.
    /// </summary>
    private FlagPole flagPole;
    /// <summary>
    /// Set only when an unowned reward bunny matches this mountain; OnSkinClaimed clears it again.
    /// </summary>
    private PeakSkin skinReward;
    private Difficulty difficulty;
    #endregion

    #region Properties
    public int Index { get { return index; } }
    /// <summary>
    /// On the first mountain outside the tutorial, the head has an extra bunny starting platform,
    /// so play starts at platform 2 (wall, bunny platform, 4.25 flat). Every other mountain starts
    /// at platform 1, the waterfall flat right after the wall.
    /// </summary>
    private int IndexOfStartingPlatform { get { return (IsGenerated) ? (((IsFirstMountain) && !GameManager.Instance.IsTutorialActive) ? 2 : 1) : throw new Exception("Generate the mountain first ya stoop."); } }
    public override GameObject StartingPlatform { get { return (IsGenerated) ? platforms[IndexOfStartingPlatform] : throw new Exception("Generate the mountain first ya stoop."); } }
    public override GameObject PeakPlatform { get { return (IsGenerated) ? peakPlatform : throw new Exception("Generate the mountain first ya stoop."); } }
    /// <summary>
    /// The walls return null before generation, while the other platform accessors throw.
    /// </summary>
    public override GameObject LeftWall { get { return (IsGenerated) ? platforms[0] : null; } }
    public override GameObject RightWall { get { return (IsGenerated) ? platforms[platforms.Count - 1] : null; } }
    /// <summary>
    /// The tail adds a waterfall flat and then a wall, so the second-to-last platform is always the
    /// ending waterfall flat.
    /// </summary>
    public override GameObject EndingPlatform { get { return (IsGenerated) ? platforms[platforms.Count - 2] : throw new Exception("Generate the mountain first ya stoop."); } }
    private bool IsFirstMountain { get { return index == 0; } }
    public MountainSign MountainSign { get { return mountainSign; } }
    public FlagPole FlagPole { get { return flagPole; } }
    public PeakSkin SkinReward { get { return skinReward; } }
    /// <summary>
    /// Used as the exponent on a uniform random number in GetRandomSlopeAngle. For u = 0.5:
    /// VeryEasy (2.5) gives 0.5^2.5 ≈ 0.18, about 44°; Medium gives 51.25°; VeryHard (0.5) gives
    /// about 0.71, about 56°. Higher exponents push slopes toward 40°, and lower ones toward 62.5°.
    /// </summary>
    private float SlopeAngleBiasFactor {
        get {
            switch(difficulty) {
                case Difficulty.VeryEasy: return 2.5f;
                case Difficulty.Easy: return 1.5f;
                case Difficulty.Medium: return 1f;
                case Difficulty.Hard: return .75f;
                case Difficulty.VeryHard: return .5f;
                case Difficulty.Impossible: return 0.01f;
                default: return 1f;
            }
        }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// The rule-setting steps run in the constructor so that difficulty and elevation are fixed
    /// before Generate reads them for lengths, angles and segment counts.
    /// </summary>
    public Mountain(int mountainIndex, Vector3 leftAnchor) : base(leftAnchor) {
        carrotArcGameObjectBuffer = new GameObject[CARROT_ARC_BUFFER_SIZE];
        carrotArcTimeBuffer = new float[CARROT_ARC_BUFFER_SIZE];

        index = mountainIndex;
        ConfigureDifficulty();

        ConfigureElevation();
    }
    #endregion

    #region Methods Called Once At The Start
    private void ConfigureDifficulty() {
        // Index 0 is VeryEasy, 1–2 Easy, 3–4 Medium, 5–7 Hard, and anything from 8 up VeryHard. A
        // negative index such as -1 fails the first test but passes index <= 2, so it gets Easy.
        if (index == 0)
            difficulty = Difficulty.VeryEasy;
        else if (index <= 2)
            difficulty = Difficulty.Easy;
        else if (index <= 4)
            difficulty = Difficulty.Medium;
        else if (index <= 7)
            difficulty = Difficulty.Hard;
        else
            difficulty = Difficulty.VeryHard;
    }

    private void ConfigureElevation() {
        // Indices 0–8 have hand-set heights, and 9 and above all get 23. A negative index matches
        // no case, so elevation stays at its default of 0; both slope loops then build nothing,
        // and only the peak sits between head and tail.
        if (index < 9)
            switch (index) {
                case 0: elevation = 4; break;
                case 1: elevation = 7; break;
                case 2: elevation = 10; break;
                case 3: elevation = 7; break;
                case 4: elevation = 11; break;
                case 5: elevation = 15; break;
                case 6: elevation = 13; break;
                case 7: elevation = 16; break;
                case 8: elevation = 20; break;
            }
        else
            elevation = 23;
    }
    #endregion

    #region Generation
    /// <summary>
    /// Clearing first means that regenerating builds a fresh list, which the index-based platform
    /// properties rely on.
    /// </summary>
    public override void Generate(bool async) {
        platforms.Clear();

        WorldManager.Instance.StartCoroutine(Generate_Coroutine(async));
    }

    /// <summary>
    /// Every stage reads what the one before it built: the peak extends LastGeneratedPlatform,
    /// decoration looks up the peak's index, and dirt patches raycast against the finished ground.
    /// In the synchronous branch the sub-coroutines are started with false, so they never yield;
    /// Unity's StartCoroutine runs them up to their first yield right away, and each one finishes
    /// before the next line runs.
    /// </summary>
    private IEnumerator Generate_Coroutine(bool async) {
        if (!async) {
            GenerateHead();

            WorldManager.Instance.StartCoroutine(GenerateUphillPartCoroutine(false));

            GeneratePeak();

            WorldManager.Instance.StartCoroutine(GenerateDownhillPartCoroutine(false));

            GenerateTail();

            Illustrate(async);

            WorldManager.Instance.StartCoroutine(DecoratePlatform_Coroutine(false));

            WorldManager.Instance.StartCoroutine(InsertDirtPatchesCoroutine(false));
        } else {
            // The asynchronous branch yields each nested IEnumerator, so Unity waits for it to
            // finish. Generation is spread over several frames, but the stage order is kept.
            GenerateHead();

            yield return GenerateUphillPartCoroutine();

            GeneratePeak();

            yield return GenerateDownhillPartCoroutine();

            GenerateTail();

            Illustrate(async);

            yield return DecoratePlatform_Coroutine();

            yield return InsertDirtPatchesCoroutine();
        }
    }
    #endregion

    #region Item Planting
    /// <summary>
    /// The debug option skips both chance rolls and tries only an arc. Arcs run as their own
    /// coroutine, and they plant their carrots on the path from the platform two places back in the
    /// list to this one.
    /// </summary>
    public void AttemptToPlantCarrots(GameObject platform) {
        if (DebugOptions.ForceCarrotArcs) {
            if (IsCarrotArcPlantableOn(platform)) {
                WorldManager.Instance.StartCoroutine(PlantCarrotArc(GetPlatformRelativeToThisPlatform(platform, -2), platform));
                lastPlantedPlatform = platform;
            }
        } else
            if (UnityEngine.Random.value < CHANCE_OF_CARROT) {
                if (UnityEngine.Random.value < CHANCE_OF_CARROT_ARC && IsCarrotArcPlantableOn(platform)) {
                    WorldManager.Instance.StartCoroutine(PlantCarrotArc(GetPlatformRelativeToThisPlatform(platform, -2), platform));
                    lastPlantedPlatform = platform;
                } else if (IsSingleCarrotPlantableOn(platform)) {
                    PlantCarrot(platform, true);
                    lastPlantedPlatform = platform;
                }
            }
    }

    private bool IsSingleCarrotPlantableOn(GameObject flatPlatform) {
        // The starting platform and the peak are excluded; the peak gets its reward from
        // PlantPeakReward.
        return (flatPlatform != StartingPlatform) && (flatPlatform != PeakPlatform);
    }

    private bool IsCarrotArcPlantableOn(GameObject flatPlatform) {
        // Index 0 and negative indices never get arcs. Elsewhere both ends of the jump must avoid
        // the starting and peak platforms, and the launch platform must not be the last one that
        // got carrots.
        if (index <= 0)
            return false; // No carrot arcs on the hill in front of the player
        GameObject leftPlatform = GetPlatformRelativeToThisPlatform(flatPlatform, -2);
        return (flatPlatform != StartingPlatform) && (flatPlatform != PeakPlatform) && (leftPlatform != StartingPlatform) && (leftPlatform != PeakPlatform) &&
            lastPlantedPlatform != leftPlatform;
    }
    #endregion

    #region Segment Generation
    private void GenerateHead() {
        // Both branches put the wall at index 0, anchored by its upper-right corner at leftAnchor.
        // Every later platform hangs off the previous one's upper-right corner by its upper-left
        // corner, which keeps the chain continuous.
        if ((IsFirstMountain) && !GameManager.Instance.IsTutorialActive) {
            GeneratePlatform(WALL_LENGTH, WALL_ANGLE, leftAnchor, PlatformCorner.UpperRight);

            // The bunny platform starts at leftAnchor, at the top of the wall, and the 4.25-long
            // flat that becomes StartingPlatform follows it.
            GameObject bunnyStartingPlatform = GeneratePlatform(BUNNY_STARTING_PLATFORM_LENGTH, 0f, leftAnchor, PlatformCorner.UpperLeft);
            DecorateBunnyStartingPlatform(bunnyStartingPlatform);

            GeneratePlatform(4.25f, 0f, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
        } else {
            GeneratePlatform(WALL_LENGTH, WALL_ANGLE, leftAnchor, PlatformCorner.UpperRight);
            GeneratePlatform(GetRandomWaterfallPlatformLength(), 0f, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
        }

        // The sign must be planted after the head is built, because it reads StartingPlatform.
        PlantMountainSign();

        platforms[0].tag = "Untagged"; // First platform should not be collidable
    }

    private void PlantMountainSign() {
        GameObject pooledMountainSign = PoolManager.Instance.GetPoolableObject(PoolableObjectId.MountainSign);
        mountainSign = pooledMountainSign.GetComponent<MountainSign>();
        // The sign is placed from the platform's transform position, not from a corner, so it
        // stays put when the platform's length changes.
        Vector3 offsetFromPlatform = StartingPlatform.transform.position + MOUNTAIN_SIGN_OFFSET;
        mountainSign.PositionAt(offsetFromPlatform);
        mountainSign.SetNumber(Index);

        // Checkpoints come two per mountain: mountain 3 shows its sign flag only once Checkpoint
        // reaches 6. In multiplayer the flag is always shown.
        if (PlayerDataManager.Instance.Checkpoint < Index * 2 && !GameManager.Instance.IsMultiplayerActive) {
            mountainSign.HideFlag();
        }

        Vector3 decorationOffsetFromSign = new Vector3();

        // Each tuft goes into its type list and into signGrassDecorations, and PlantSpring hides
        // that second list later. The z is set to the terrain container's depth so all tufts share
        // one layer.
        GameObject grass2_1 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
        grass2s.Add(grass2_1);
        decorationOffsetFromSign = offsetFromPlatform + MOUNTAIN_SIGN_GRASS_OFFSET_2;
        decorationOffsetFromSign.z = WorldManager.Instance.terrainContainer.transform.position.z;
        grass2_1.transform.position = decorationOffsetFromSign;
        signGrassDecorations.Add(grass2_1);

        GameObject grass1_1 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
        grass1s.Add(grass1_1);
        decorationOffsetFromSign = offsetFromPlatform + MOUNTAIN_SIGN_GRASS_OFFSET_3;
        decorationOffsetFromSign.z = WorldManager.Instance.terrainContainer.transform.position.z;
        grass1_1.transform.position = decorationOffsetFromSign;
        signGrassDecorations.Add(grass1_1);

        GameObject grass2_2 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
        grass2s.Add(grass2_2);
        decorationOffsetFromSign = offsetFromPlatform + MOUNTAIN_SIGN_GRASS_OFFSET_4;
        decorationOffsetFromSign.z = WorldManager.Instance.terrainContainer.transform.position.z;
        grass2_2.transform.position = decorationOffsetFromSign;
        signGrassDecorations.Add(grass2_2);
    }

    /// <summary>
    /// Each pass adds one slope and one flat. currentElevation starts at 1 and stops below
    /// elevation - 1, so elevation 4 gives 2 passes, that is 4 platforms before the peak.
    /// </summary>
    private IEnumerator GenerateUphillPartCoroutine(bool executeAcrossMultipleFrames = true) {
        int numPlatformsGeneratedSinceYielded = 0;
        float groundHeight = GetCornerOfPlatform(StartingPlatform, PlatformCorner.UpperRight).y;
        int currentElevation = 1;
        while (currentElevation < elevation - 1) {
            float angle = GetRandomSlopeAngle();
            // The slope's horizontal run is length·cos(angle), which equals half the camera's
            // minimum width minus the previous flat's length (scale x × DEFAULT_PLATFORM_LENGTH).
            // For a half width of 10, a 4-long flat and a 60° slope, the run is 6 and the length
            // is 6 / 0.5 = 12.
            float length = ((CameraController.Instance.MinimumWidth * 0.5f - LastGeneratedPlatform.transform.localScale.x * DEFAULT_PLATFORM_LENGTH) / Mathf.Cos(angle * Mathf.Deg2Rad));
            GeneratePlatform(length, angle, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
            GeneratePlatform(GetRandomFlatPlatformLength(), 0f, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
            currentElevation++;

            numPlatformsGeneratedSinceYielded++;
            if (numPlatformsGeneratedSinceYielded >= PLATFORM_OPTIMIZATION_YIELD && executeAcrossMultipleFrames) {
                numPlatformsGeneratedSinceYielded = 0;
                yield return null;
            }
        }
    }

    /// <summary>
    /// The peak has three parts: a rising slope, a flat peak stored in peakPlatform, and a falling
    /// slope. The reward and flag are placed before the down slope is built, because both need
    /// PeakPlatform.
    /// </summary>
    private void GeneratePeak() {
        GeneratePlatform(PEAK_SLOPE_LENGTH, PEAK_SLOPE_ANGLE, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
        peakPlatform = GeneratePlatform(PEAK_PLATFORM_LENGTH, 0f, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
        PlantPeakReward();

        if (!GameManager.Instance.IsMultiplayerActive) {
            PlantFlag();
        }

        GeneratePlatform(PEAK_SLOPE_LENGTH, -PEAK_SLOPE_ANGLE, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
    }

    private void PlantPeakReward() {
        // Multiplayer always gets a carrot. In single player, the first reward bunny that matches
        // this mountain and is not owned yet goes on the peak; mountainIndices are stored one
        // above the mountain index, so a value of 3 matches index 2.
        if (GameManager.Instance.IsMultiplayerActive)
            PlantCarrot(PeakPlatform, false);
        else {
            int[] mountainIndices = PeakRewardsManager.Instance.mountainIndices;
            bool hasPlantedSkin = false;
            for (int k = 0; k < mountainIndices.Length; k++) {
                if (index == (mountainIndices[k] - 1) && !PeakRewardsManager.Instance.rewardBunnies[k].IsOwned) {
                    // The reward is instantiated, not taken from a pool, under the terrain
                    // container, and a PeakSkin component is added so this mountain can be told
                    // when it is claimed.
                    GameObject mountainReward = UnityEngine.Object.Instantiate(PeakRewardsManager.Instance.rewardBunnies[k].gameObject, WorldManager.Instance.terrainContainer.transform);
                    mountainReward.SetActive(true);
                    skinReward = mountainReward.AddComponent<PeakSkin>();
                    skinReward.Initialize(this, false);
                    hasPlantedSkin = true;
                    break;
                }
            }

            if (!hasPlantedSkin) {
                PlantCarrot(PeakPlatform, false);
            }
        }
    }

    private void PlantFlag() {
        GameObject pooledFlagPole = PoolManager.Instance.GetPoolableObject(PoolableObjectId.FlagPole);
        flagPole = pooledFlagPole.GetComponent<FlagPole>();
        flagPole.PositionAt(PeakPlatform.transform.position);

        // The flag pole is shown once Checkpoint passes the mountain's sign checkpoint by one, so
        // mountain 3's pole appears at 7.
        if(PlayerDataManager.Instance.Checkpoint < Index * 2 + 1) {
            flagPole.Hide();
        }
    }

    /// <summary>
    /// Mirrors the uphill generator, but the flat comes first. The slope length is then measured
    /// against that new flat, and the angle is negated so the slope falls.
    /// </summary>
    private IEnumerator GenerateDownhillPartCoroutine(bool executeAcrossMultipleFrames = true) {
        int numPlatformsGeneratedSinceYielded = 0;
        float peakHeight = GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight).y;
        int currentElevation = 1;
        while (currentElevation < elevation - 1) {
            GeneratePlatform(GetRandomFlatPlatformLength(), 0f, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
            float angle = -GetRandomSlopeAngle();
            float length = ((CameraController.Instance.MinimumWidth * 0.5f - LastGeneratedPlatform.transform.localScale.x * DEFAULT_PLATFORM_LENGTH) / Mathf.Cos(angle * Mathf.Deg2Rad));
            GeneratePlatform(length, angle, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);

            currentElevation++;

            numPlatformsGeneratedSinceYielded++;
            if (numPlatformsGeneratedSinceYielded >= PLATFORM_OPTIMIZATION_YIELD && executeAcrossMultipleFrames) {
                numPlatformsGeneratedSinceYielded = 0;
                yield return null;
            }
        }
    }

    private void GenerateTail() {
        GeneratePlatform(GetRandomWaterfallPlatformLength(), 0f, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);
        GeneratePlatform(WALL_LENGTH, -WALL_ANGLE, GetCornerOfPlatform(LastGeneratedPlatform, PlatformCorner.UpperRight), PlatformCorner.UpperLeft);

        // Unlike the tail's last platform, the head's first wall is untagged in GenerateHead.
        LastGeneratedPlatform.tag = "Untagged"; // Last platform should not be collidable
    }
    #endregion

    #region Decoration
    /// <summary>
    /// The two bushes sit 6.125 (3.5 × 1.75) and 3.5 to the left of the player's start. Their y is
    /// the platform's top plus half the bush height, plus the shared bush sink offset.
    /// </summary>
    private void DecorateBunnyStartingPlatform(GameObject bunnyStartingPlatform) {
        Vector3 upperLeftCornerBunnyPlatform = GetCornerOfPlatform(bunnyStartingPlatform, PlatformCorner.UpperLeft);
        Vector3 playerStartPosition = GameManager.Instance.playerStartPosition;
        float bushGap = 3.5f;
        GameObject bush1 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Bush);
        bushes.Add(bush1);
        Vector3 offsetFromPlatform = new Vector3(playerStartPosition.x - bushGap * 1.75f, upperLeftCornerBunnyPlatform.y + BUSH_HEIGHT / 2f + BUSH_Y_OFFSET, WorldManager.Instance.terrainContainer.transform.position.z);
        bush1.transform.position = offsetFromPlatform;

        GameObject bush2 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Bush);
        bushes.Add(bush2);
        offsetFromPlatform = new Vector3(playerStartPosition.x - bushGap, upperLeftCornerBunnyPlatform.y + BUSH_HEIGHT / 2f + BUSH_Y_OFFSET, WorldManager.Instance.terrainContainer.transform.position.z);
        bush2.transform.position = offsetFromPlatform;
    }

    /// <summary>
    /// Platforms alternate slope and flat, so stepping by 2 from StartingPlatform visits only the
    /// flats. With elevation 4 on a later mountain, the uphill loop decorates 1, 3 and 5, skips the
    /// peak at 7, and the second loop decorates 9, 11 and 13; 13 is the ending waterfall flat, and
    /// the wall at 14 is never reached.
    /// </summary>
    private IEnumerator DecoratePlatform_Coroutine(bool executeAcrossMultipleFrames = true) {
        int numPlatformsDecoratedSinceYield = 0;
        int i = IndexOfStartingPlatform;
        for (; i < platforms.IndexOf(PeakPlatform); i += 2) {
            DecoratePlatform(platforms[i], true);

            numPlatformsDecoratedSinceYield++;
            if (numPlatformsDecoratedSinceYield > PLATFORM_OPTIMIZATION_YIELD && executeAcrossMultipleFrames) {
                numPlatformsDecoratedSinceYield = 0;
                yield return null;
            }
        }

        // After the first loop, i equals the peak's index. Adding 2 skips the peak and lands on
        // the first downhill flat.
        i += 2;
        for (; i < platforms.Count; i += 2) {
            DecoratePlatform(platforms[i], false);

            numPlatformsDecoratedSinceYield++;
            if (numPlatformsDecoratedSinceYield > PLATFORM_OPTIMIZATION_YIELD && executeAcrossMultipleFrames) {
                numPlatformsDecoratedSinceYield = 0;
                yield return null;
            }
        }
    }

    private void DecoratePlatform(GameObject platformToDecorate, bool isPlatformOnUphillSide) {
        // First, add vegetation
        AddVegetation(platformToDecorate, out var clearingCenter);

        // Next, try to add a prop
        if (UnityEngine.Random.value <= CHANCE_OF_PROP && ThemeManager.Instance.CurrentForegroundProp != null && platformToDecorate != StartingPlatform) {
            Vector3 propPosition = new Vector3();
            propPosition.x = clearingCenter;

            propPosition.y = platformToDecorate.transform.position.y + PROP_OFFSET.y;
            propPosition.z = WorldManager.Instance.terrainContainer.transform.position.z;
            AddProp(propPosition, isPlatformOnUphillSide);
        }
    }

    /// <summary>
    /// The walk runs from the left edge to the platform's transform x and then from just past that
    /// x to the right edge. Each step has a 50% roll to place something: a bush with a 0.2 chance,
    /// then grass1 with 0.5, then grass2. A piece is placed only if it still fits before the
    /// current stop with padding. After each step the walk moves 0.01 further on.
    /// </summary>
    private void AddVegetation(GameObject platformToDecorate, out float clearingCenter) {
        Vector3 upperLeftCorner = GetCornerOfPlatform(platformToDecorate, PlatformCorner.UpperLeft);
        Vector3 upperRightCorner = GetCornerOfPlatform(platformToDecorate, PlatformCorner.UpperRight);

        float decorationWalkerX = upperLeftCorner.x + DECORATION_OFFSET_FROM_EDGES;
        if (platformToDecorate == StartingPlatform)
            decorationWalkerX += 0.5f; // Pad a little bit from starting waterfall to provide more space
        // The first half ends at the platform's transform x, which the code treats as the point
        // between its two halves.
        float hardStopDecorationWalkerX = platformToDecorate.transform.position.x;
        float decorationPadding = 0.75f;
        bool willDecorateLeftHalf = true;

        // A half with no decoration leaves its edge as the bound: the walk's start on the left, the
        // platform's right edge on the right. NaN marks the right bound as not found yet, since x
        // can be negative.
        float lowerBoundOfClearing = decorationWalkerX;
        float upperBoundOfClearing = float.NaN;
        while (decorationWalkerX < hardStopDecorationWalkerX - decorationPadding) {
            if (UnityEngine.Random.Range(0f, 1f) <= 0.5f) {
                if (UnityEngine.Random.Range(0f, 1f) <= DECORATION_OFFSET_FROM_EDGES && decorationWalkerX + Landform.BUSH_WIDTH + decorationPadding < hardStopDecorationWalkerX) {
                    GameObject bush = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Bush);
                    bushes.Add(bush);
                    // Each piece is centered half its width past the walker and lifted by half its
                    // height plus its sink offset, and the walker then moves past its whole width.
                    Vector3 decorationOffsetFromPlatform = new Vector3(decorationWalkerX + Landform.BUSH_WIDTH / 2, upperLeftCorner.y + Landform.BUSH_HEIGHT / 2 + BUSH_Y_OFFSET, WorldManager.Instance.terrainContainer.transform.position.z);
                    bush.transform.position = decorationOffsetFromPlatform;
                    decorationWalkerX += Landform.BUSH_WIDTH;
                    // On the left, the bound keeps moving to the right end of the latest piece. On
                    // the right, only the left edge of the first piece is recorded. Example: if
                    // the left pieces end at 2.0 and the first right piece starts at 4.1, the
                    // clearing center is 3.05.
                    if (willDecorateLeftHalf)
                        lowerBoundOfClearing = decorationWalkerX;
                    else if (float.IsNaN(upperBoundOfClearing))
                        upperBoundOfClearing = decorationWalkerX - Landform.BUSH_WIDTH;
                } else if (UnityEngine.Random.Range(0f, 1f) <= 0.5f && decorationWalkerX + Landform.GRASS1_WIDTH + decorationPadding < hardStopDecorationWalkerX) {
                    GameObject grass1 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass1);
                    grass1s.Add(grass1);
                    Vector3 decorationOffsetFromPlatform = new Vector3(decorationWalkerX + Landform.GRASS1_WIDTH / 2, upperLeftCorner.y + Landform.GRASS1_HEIGHT / 2 + GRASS1_Y_OFFSET, WorldManager.Instance.terrainContainer.transform.position.z);
                    grass1.transform.position = decorationOffsetFromPlatform;

                    bool flipDecorationHorizontally = UnityEngine.Random.Range(0f, 1f) <= 0.5f;
                    if (flipDecorationHorizontally) {
                        // A 180° turn about Y mirrors the sprite and also reverses local z.
                        // Setting the outline's local z to minus its magnitude puts it at a
                        // positive world z offset from the grass after the turn.
                        grass1.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                        GameObject grassOutline = grass1.GetComponent<Decoration>().decorationOutline;
                        Vector3 currentOutlineOffset = grassOutline.transform.localPosition;
                        currentOutlineOffset.z = Mathf.Abs(currentOutlineOffset.z) * -1f;
                        grassOutline.transform.localPosition = currentOutlineOffset;
                    }

                    decorationWalkerX += Landform.GRASS1_WIDTH;
                    if (willDecorateLeftHalf)
                        lowerBoundOfClearing = decorationWalkerX;
                    else if (float.IsNaN(upperBoundOfClearing))
                        upperBoundOfClearing = decorationWalkerX - Landform.GRASS1_WIDTH;
                } else {
                    if (decorationWalkerX + Landform.GRASS2_WIDTH + decorationPadding < hardStopDecorationWalkerX) {
                        GameObject grass2 = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Grass2);
                        grass2s.Add(grass2);
                        Vector3 decorationOffsetFromPlatform = new Vector3(decorationWalkerX + Landform.GRASS2_WIDTH / 2, upperLeftCorner.y + Landform.GRASS2_HEIGHT / 2 + GRASS2_Y_OFFSET, WorldManager.Instance.terrainContainer.transform.position.z);
                        grass2.transform.position = decorationOffsetFromPlatform;

                        bool flipDecorationHorizontally = UnityEngine.Random.Range(0f, 1f) <= 0.5f;
                        if (flipDecorationHorizontally) {
                            grass2.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                            GameObject grassOutline = grass2.GetComponent<Decoration>().decorationOutline;
                            Vector3 currentOutlineOffset = grassOutline.transform.localPosition;
                            currentOutlineOffset.z = Mathf.Abs(currentOutlineOffset.z) * -1f;
                            grassOutline.transform.localPosition = currentOutlineOffset;
                        }

                        decorationWalkerX += Landform.GRASS2_WIDTH;
                        if (willDecorateLeftHalf)
                            lowerBoundOfClearing = decorationWalkerX;
                        else if (float.IsNaN(upperBoundOfClearing))
                            upperBoundOfClearing = decorationWalkerX - Landform.GRASS2_WIDTH;
                    }
                }
            }

            decorationWalkerX += UnityEngine.Random.Range(MIN_DECORATION_PADDING, MAX_DECORATION_PADDING); // Padding between decorations to allow for mountain paths
            // At the end of the left half, the walk jumps 0.75 past the middle, which leaves at
            // least 1.5 free around the transform x. It then runs to the right edge with 0.2
            // padding, or 0.7 on the ending platform.
            if (decorationWalkerX >= hardStopDecorationWalkerX - decorationPadding && willDecorateLeftHalf) {
                decorationWalkerX = hardStopDecorationWalkerX + decorationPadding;
                hardStopDecorationWalkerX = upperRightCorner.x;
                decorationPadding = DECORATION_OFFSET_FROM_EDGES;
                if (platformToDecorate == EndingPlatform)
                    decorationPadding += 0.5f; // Pad a little bit from ending waterfall to provide more space
                willDecorateLeftHalf = false;
            }
        }

        // If the right half got nothing, the clearing runs to the right edge. Example: with edges
        // 0 and 6 and the last left piece ending at 2.0, the center is 4.0.
        if (float.IsNaN(upperBoundOfClearing))
            upperBoundOfClearing = upperRightCorner.x;
        clearingCenter = (lowerBoundOfClearing + upperBoundOfClearing) * 0.5f;
    }

    /// <summary>
    /// Child 0 of the pooled prop is its decal and child 1 is its highlight. Both are set for every
    /// prop, because a pooled object keeps the state it had when last used.
    /// </summary>
    private void AddProp(Vector3 position, bool isPlatformOnUphillSide) {
        GameObject propObject = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Prop);
        SpriteRenderer prop = propObject.GetComponent<SpriteRenderer>();
        Transform propTransform = propObject.GetComponent<Transform>();
        SpriteRenderer propHighlight = propTransform.GetChild(1).GetComponent<SpriteRenderer>();

        prop.sprite = ThemeManager.Instance.CurrentForegroundProp;
        // With the police bunny selected, half of the props use the lamp sprite in place of the
        // theme's prop.
        if (BunniesManager.Instance.SelectedBunnyId == BunniesManager.BunnyId.POLICEBUNNY && UnityEngine.Random.value <= 0.5f) {
            prop.sprite = ThemeManager.Instance.lamp01;
        }

        SpriteRenderer propDecal = prop.transform.GetChild(0).GetComponent<SpriteRenderer>();
        // Only the MoneyGod theme shows a decal: one of two couplet sprites, in the simplified or
        // traditional set depending on the system language. Every other theme turns the decal off.
        if (ThemeManager.Instance.CurrentTheme.Id == ThemeId.MoneyGod) {
            if (LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified) {
                propDecal.sprite = (UnityEngine.Random.value <= 0.5f) ? ThemeManager.Instance.chinese_couplet_simplified_1 : ThemeManager.Instance.chinese_couplet_simplified_2;
            } else {
                propDecal.sprite = (UnityEngine.Random.value <= 0.5f) ? ThemeManager.Instance.chinese_couplet_traditional_1 : ThemeManager.Instance.chinese_couplet_traditional_2;
            }
            propDecal.enabled = true;
        } else {
            propDecal.enabled = false;
        }

        if (BunniesManager.Instance.SelectedBunnyId == BunniesManager.BunnyId.SUPERBUNNY || BunniesManager.Instance.SelectedBunnyId == BunniesManager.BunnyId.IDOLBUNNY) {
            propHighlight.enabled = true;
        } else {
            propHighlight.enabled = false;
        }

        propTransform.position = position;

        OrientProp(prop);

        props.Add(propObject);
    }
    #endregion

    #region Planting Carrots and Carrot Arcs
    /// <summary>
    /// Builds the carrots backward along the jump from fromPlatform to toPlatform. It starts at the
    /// landing point and steps the trajectory's time back until the next point lies about
    /// distanceBetweenCarrots from the last carrot. If the arc passes the launch x, the last carrot
    /// is snapped onto the launch point and the others are respaced evenly. One carrot is placed
    /// per frame unless executeAcrossMultipleFrames is false.
    /// </summary>
    private IEnumerator PlantCarrotArc(GameObject fromPlatform, GameObject toPlatform, bool executeAcrossMultipleFrames = true) {
        int numFrames = 0;
        float startTime = Time.time;

        float durationOfJump = 0f;
        // The velocity and duration come from the platform overload, which solves for a jump along
        // the player's fixed launch direction.
        Vector3 bunnyVelocity = CalculateBunnyVelocityBetweenPlatforms(fromPlatform, toPlatform, out durationOfJump);
        int numCarrotsPlanted = 0;

        float distanceMultiplier = UnityEngine.Random.Range(1f, 2f);
        float distanceBetweenCarrots = distanceMultiplier * DISTANCE_BETWEEN_CARROTS_IN_ARC;
        Vector3 startingPosition = fromPlatform.transform.position;
        startingPosition.y += SMALL_CARROT_OFFSET;
        startingPosition.z = WorldManager.Instance.terrainContainer.transform.position.z;

        Vector3 endPosition = toPlatform.transform.position;
        endPosition.y += SMALL_CARROT_OFFSET;
        endPosition.z = WorldManager.Instance.terrainContainer.transform.position.z;
        Vector3 gravity = (Vector3)PlayerController.instance.GRAVITY;

        // The first carrot sits on the landing platform at slot 0. Its stored time is never read,
        // because respacing stops at slot 1.
        GameObject newCarrot = PlantCarrot(toPlatform, true);
        carrotArcGameObjectBuffer[numCarrotsPlanted] = newCarrot;
        carrotArcTimeBuffer[numCarrotsPlanted] = 0;
        numCarrotsPlanted++;
        Vector3 lastPositionPlantedIn = endPosition;

        Vector3 currentPosition = endPosition;
        float elapsedTime = durationOfJump;
        bool isDecreasingTimeStep = true;
        int numTimesFlipFlopped = 0;
        // The step is not reset between carrots; only the direction and the flip count reset after
        // each plant, so later searches continue with the step the previous one ended on.
        float timeStep = CARROT_ARC_MAX_TIME_STEP;
        while(true) {
            float currentDistance = MathUtils.GetDistance(currentPosition, lastPositionPlantedIn);
            while(true) { // Keep iterating until the desired position is found
                // Switch directions if needed
                if (currentDistance > (distanceBetweenCarrots - CARROT_ARC_MARGIN_OF_ERROR) && isDecreasingTimeStep) {
                    isDecreasingTimeStep = false;
                    numTimesFlipFlopped++;
                    // The step shrinks linearly with the number of flips: after 1 flip it is
                    // Lerp(0.01, 0.001, 0.2) = 0.0082, and after 9 flips it reaches 0.001.
                    timeStep = Mathf.Lerp(CARROT_ARC_MAX_TIME_STEP, CARROT_ARC_MIN_TIMESTEP, (numTimesFlipFlopped + 1) / CARROT_ARC_MAX_FLIP_FLOP_TIMES);
                } else if (currentDistance < (distanceBetweenCarrots + CARROT_ARC_MARGIN_OF_ERROR) && !isDecreasingTimeStep) {
                    isDecreasingTimeStep = true;
                    numTimesFlipFlopped++;
                    timeStep = Mathf.Lerp(CARROT_ARC_MAX_TIME_STEP, CARROT_ARC_MIN_TIMESTEP, (numTimesFlipFlopped + 1) / CARROT_ARC_MAX_FLIP_FLOP_TIMES);
                }

                if (Mathf.Abs(currentDistance - distanceBetweenCarrots) < CARROT_ARC_MARGIN_OF_ERROR || numTimesFlipFlopped == CARROT_ARC_MAX_FLIP_FLOP_TIMES) {
                    break; // Either we found it, or we've reached the point where we are forced to move backwards (we changed direction too many times)
                }
                elapsedTime += timeStep * ((isDecreasingTimeStep) ? -1 : 1);
                // The trajectory position at the given time: ½·g·t² + v·t + start. Because time
                // moves back from durationOfJump, the search runs from the landing toward the
                // launch.
                currentPosition = gravity * Mathf.Pow(elapsedTime, 2) * 0.5f + bunnyVelocity * elapsedTime + startingPosition;
                currentDistance = MathUtils.GetDistance(currentPosition, lastPositionPlantedIn);
            }

            // See if we are beyond the from platform. If so, we will iterate backwards through the already built carrots
            //  to fix any positions that might have fallen very slightly short of the distance criterion
            if (currentPosition.x < startingPosition.x) {
                // Example: 5 carrots and a target of 3, with the last carrot 0.9 short of the
                // launch point, give 0.9 / 4 + 3 = 3.225. Carrots 3 down to 1 are then refit to
                // that spacing from their neighbour nearer the launch. Carrot 0 stays on the
                // landing platform.
                float distance = MathUtils.GetDistance(carrotArcGameObjectBuffer[numCarrotsPlanted - 1].transform.position, startingPosition);
                float newDistanceBetweenCarrots = (distance / (numCarrotsPlanted - 1)) + distanceBetweenCarrots;
                carrotArcGameObjectBuffer[numCarrotsPlanted - 1].transform.position = startingPosition;

                // Within the loop, use the newDistanceBetweenCarrots, resetting isDecreasing time step to false

                isDecreasingTimeStep = false;
                for(int x = numCarrotsPlanted - 2; x >= 1; x--) {
                    currentPosition = carrotArcGameObjectBuffer[x].transform.position;
                    Vector3 futurePosition = carrotArcGameObjectBuffer[x + 1].transform.position;
                    currentDistance = MathUtils.GetDistance(currentPosition, futurePosition);
                    numTimesFlipFlopped = 0;
                    timeStep = CARROT_ARC_MAX_TIME_STEP;
                    elapsedTime = carrotArcTimeBuffer[x];

                    while (true) { // Keep iterating until the desired position is found
                        // Switch directions if needed
                        if (currentDistance > (newDistanceBetweenCarrots - CARROT_ARC_MARGIN_OF_ERROR) && !isDecreasingTimeStep) {
                            isDecreasingTimeStep = true;
                            numTimesFlipFlopped++;
                            timeStep = Mathf.Lerp(CARROT_ARC_MAX_TIME_STEP, CARROT_ARC_MIN_TIMESTEP, (numTimesFlipFlopped + 1) / CARROT_ARC_MAX_FLIP_FLOP_TIMES);
                        } else if (currentDistance < (newDistanceBetweenCarrots + CARROT_ARC_MARGIN_OF_ERROR) && isDecreasingTimeStep) {
                            isDecreasingTimeStep = false;
                            numTimesFlipFlopped++;
                            timeStep = Mathf.Lerp(CARROT_ARC_MAX_TIME_STEP, CARROT_ARC_MIN_TIMESTEP, (numTimesFlipFlopped + 1) / CARROT_ARC_MAX_FLIP_FLOP_TIMES);
                        }

                        if (Mathf.Abs(currentDistance - newDistanceBetweenCarrots) < CARROT_ARC_MARGIN_OF_ERROR || numTimesFlipFlopped == CARROT_ARC_MAX_FLIP_FLOP_TIMES) {
                            break; // Either we found it, or we've reached the point where we are forced to move backwards (we changed direction too many times)
                        }
                        elapsedTime += timeStep * ((isDecreasingTimeStep) ? -1 : 1);
                        currentPosition = gravity * Mathf.Pow(elapsedTime, 2) * 0.5f + bunnyVelocity * elapsedTime + startingPosition;
                        currentDistance = MathUtils.GetDistance(currentPosition, futurePosition);
                    }
                    carrotArcGameObjectBuffer[x].transform.position = currentPosition;
                }

                break;
            }

            newCarrot = PlantCarrot(currentPosition, true);
            carrotArcGameObjectBuffer[numCarrotsPlanted] = newCarrot;
            carrotArcTimeBuffer[numCarrotsPlanted] = elapsedTime;
            lastPositionPlantedIn = currentPosition;
            numCarrotsPlanted++;
            // Each new search starts by stepping back in time, toward the launch, with a fresh
            // flip count.
            isDecreasingTimeStep = true;
            numTimesFlipFlopped = 0;

            if (executeAcrossMultipleFrames) {
                yield return null;
                numFrames++;
            }
        }

        float endTime = Time.time;

        yield return null;
    }
    #endregion

    /// <summary>
    /// The spring is instantiated once and kept; later calls do nothing. The sign's grass tufts are
    /// deactivated so they do not overlap it.
    /// </summary>
    public void PlantSpring() {
        if (spring == null) {
            spring = UnityEngine.Object.Instantiate(WorldManager.Instance.springPrefab, WorldManager.Instance.terrainContainer.transform);
            Vector3 position = StartingPlatform.transform.position;
            position.y += 0.89f;
            spring.transform.position = position;
            foreach (GameObject grass in signGrassDecorations) {
                grass.SetActive(false);
            }
        }
    }

    public void LowerSpring() {
        if (spring != null) {
            Vector3 position = StartingPlatform.transform.position;
            // Only moves a spring that exists, to a lower fixed offset above the starting platform
            // than PlantSpring uses.
            position.y += 0.36f;
            spring.transform.position = position;
        }
    }

    #region Miscellaneous Helper Methods
    private float GetRandomFlatPlatformLength() {
        // Each case is a base plus a span times u^p. An exponent below 1 favours long flats and
        // one above 1 favours short flats. Index 0 with u = 0.5 gives 4.2 + 1.8 × 0.795 ≈ 5.63.
        // Negative indices hit the default range of 3.4 to 5.
        if(index < 9) {
            switch(index) {
                case 0: return 4.2f + 1.8f * Mathf.Pow(UnityEngine.Random.value, 0.33f);
                case 1: return 4.1f + 1.8f * Mathf.Pow(UnityEngine.Random.value, 0.8f);
                case 2: return 4.0f + 1.7f * Mathf.Pow(UnityEngine.Random.value, 1.4f);
                case 3: return 4.0f + 1.5f * Mathf.Pow(UnityEngine.Random.value, 2f);
                case 4: return 3.7f + 1.7f * Mathf.Pow(UnityEngine.Random.value, 1.33f);
                case 5: return 3.5f + 1.6f * Mathf.Pow(UnityEngine.Random.value, 2f);
                case 6: return 3.3f + 0.6f * Mathf.Pow(UnityEngine.Random.value, 0.8f);
                case 7: return 3.0f + 0.5f * Mathf.Pow(UnityEngine.Random.value, 1f);
                case 8: return 2.75f + 0.45f * Mathf.Pow(UnityEngine.Random.value, 1.2f);
                default: return UnityEngine.Random.Range(3.4f, 5f);
            }
        }

        // From index 9 onward, lengths run from 2.5 to 3.5 and are cubed toward the short end: u =
        // 0.5 gives 2.625.
        return 2.50f + 1f * Mathf.Pow(UnityEngine.Random.value, 3);
    }

    /// <summary>
    /// Waterfall flats get shorter and vary less as difficulty rises, from 5.6–6 on VeryEasy to
    /// 3.75–4 on VeryHard.
    /// </summary>
    private float GetRandomWaterfallPlatformLength() {
        switch(difficulty) {
            case Difficulty.VeryEasy: return UnityEngine.Random.Range(5.6f, 6f);
            case Difficulty.Easy: return UnityEngine.Random.Range(5f, 5.75f);
            case Difficulty.Medium: return UnityEngine.Random.Range(3.75f, 5.5f);
            case Difficulty.Hard: return UnityEngine.Random.Range(3.75f, 4.5f);
            case Difficulty.VeryHard: return UnityEngine.Random.Range(3.75f, 4f);
            case Difficulty.Impossible: return 3.75f;
            default: return UnityEngine.Random.Range(3.75f, 5.5f);
        }
    }

    private float GetRandomSlopeAngle(float maxSlopeAngleMultiplier = 1f) {
        // A multiplier below 1 lowers the top of the range. For example, 0.8 caps angles at 50°
        // instead of 62.5°.
        return MIN_SLOPED_PLATFORM_ANGLE + (MAX_SLOPED_PLATFORM_ANGLE * maxSlopeAngleMultiplier - MIN_SLOPED_PLATFORM_ANGLE) * Mathf.Pow(UnityEngine.Random.value, SlopeAngleBiasFactor);
    }

    /// <summary>
    /// Rays are cast straight down from 2 above the peak and stepped along x by 2 to 6 at a time,
    /// from 2.5 past the left wall to 2.5 before the peak. A single patch or a big and small pair
    /// is placed under each hit. Two fixed pairs flank the peak, and the same walk covers the
    /// downhill side. The patches then continue down both waterfall walls.
    /// </summary>
    public IEnumerator InsertDirtPatchesCoroutine(bool executeAcrossMultipleFrames = true) {
        float lastXSinceYielded = 0f;
        float startX = GetCornerOfPlatform(platforms[0], PlatformCorner.UpperLeft).x + 2.5f;
        float endX = GetCornerOfPlatform(PeakPlatform, PlatformCorner.UpperLeft).x - PEAK_DIRT_PATCH_MARGIN;
        float rayY = GetCornerOfPlatform(PeakPlatform, PlatformCorner.UpperRight).y + 2f;
        float dirtPatchDepth = 1.4000001f;
        dirtPatchDepth += UnityEngine.Random.Range(0, 0.1f);

        RaycastHit2D[] raycastResults = new RaycastHit2D[1];
        LayerMask layerMask = LayerMask.GetMask("Ground");
        float currentX = startX;
        bool isDecoratingToTheLeftOfPeak = true;
        float effectiveMinPairDistance = (ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) ? MIN_DIRT_PATCH_PAIR_DISTANCE : 0.75f;

        // Each pass places patches under currentX, then either advances x or, at the end of the
        // left side, plants the peak pairs and moves to the right side.
        while (currentX < endX) {
            Physics2D.RaycastNonAlloc(new Vector2(currentX, rayY), Vector2.down, raycastResults, Mathf.Infinity, layerMask);

            // This cast will land either on a wall (waterfall) or a platform. If it lands on a wall, we need to raycast again, just a little bit more in the x direction. Keep iterating
            //  until we land on a platform.
            while (Mathf.Abs(raycastResults[0].point.x - GetCornerOfPlatform(raycastResults[0].collider.gameObject, PlatformCorner.UpperLeft).x) <= 5f / 6f ||
                Mathf.Abs(raycastResults[0].point.x - GetCornerOfPlatform(raycastResults[0].collider.gameObject, PlatformCorner.UpperRight).x) <= 5f / 6f) {
                currentX += 5f / 6f;
                Physics2D.RaycastNonAlloc(new Vector2(currentX, rayY), Vector2.down, raycastResults, Mathf.Infinity, layerMask);
            }

            Vector2 dirtPatchOffset = Vector2.down;
            dirtPatchOffset *= dirtPatchDepth;
            // Dividing the vertical drop by the cosine of the segment's angle keeps the patch the
            // same depth below a sloped surface. A depth of 1.4 on a 60° slope becomes a vertical
            // drop of 2.8. The x component stays 0.
            dirtPatchOffset /= Mathf.Cos(GetCorrectedAngleOfSegment(raycastResults[0].collider.gameObject) * Mathf.Deg2Rad);

            Vector3 dirtPatchCenter = raycastResults[0].point;
            dirtPatchCenter.x += dirtPatchOffset.x;
            dirtPatchCenter.y += dirtPatchOffset.y;
            dirtPatchCenter.z = WorldManager.Instance.smallDirtPatchPrefab.transform.position.z;

            if (UnityEngine.Random.value <= CHANCE_OF_DIRT_PATCH_PAIR) {
                float dirtPatchPairAngle = UnityEngine.Random.Range(MIN_DIRT_PATCH_PAIR_ANGLE, MAX_DIRT_PATCH_PAIR_ANGLE);
                dirtPatchPairAngle *= ((UnityEngine.Random.value < 0.5) ? 1 : -1);
                float dirtPatchPairDistance = UnityEngine.Random.Range(effectiveMinPairDistance, MAX_DIRT_PATCH_PAIR_DISTANCE);
                bool firstPatchInPairAndIsBig = UnityEngine.Random.value < 0.5f;

                // The two patches sit half the pair distance on either side of the center, along
                // the chosen angle; turning the offset by π gives the opposite point. One patch is
                // big and the other small, and which comes first is random.
                Vector3 dirtPatchOffsetFromDirtPatchCenter = Vector2.right;
                dirtPatchOffsetFromDirtPatchCenter *= dirtPatchPairDistance / 2f;
                dirtPatchOffsetFromDirtPatchCenter = MathUtils.RotateVectorIn2D(dirtPatchOffsetFromDirtPatchCenter, dirtPatchPairAngle * Mathf.Deg2Rad);

                GameObject dirtPatch = null;
                if (firstPatchInPairAndIsBig) {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                    bigDirtPatches.Add(dirtPatch);
                } else {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                    smallDirtPatches.Add(dirtPatch);
                }

                dirtPatch.transform.position = dirtPatchCenter + dirtPatchOffsetFromDirtPatchCenter;

                if (ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) {
                    // Outside the MoneyGod theme each patch gets a random quarter turn (0, 90, 180
                    // or 270°); in MoneyGod all patches stay unrotated.
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 4) * 90);
                } else {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 0f);
                }

                dirtPatchOffsetFromDirtPatchCenter = MathUtils.RotateVectorIn2D(dirtPatchOffsetFromDirtPatchCenter, Mathf.PI);

                if (firstPatchInPairAndIsBig) {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                    smallDirtPatches.Add(dirtPatch);
                } else {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                    bigDirtPatches.Add(dirtPatch);
                }

                dirtPatch.transform.position = dirtPatchCenter + dirtPatchOffsetFromDirtPatchCenter;
                if (ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 4) * 90);
                } else {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 0f);
                }

            } else {
                GameObject dirtPatch = null;
                if (UnityEngine.Random.value < 0.5f) {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                    smallDirtPatches.Add(dirtPatch);
                } else {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                    bigDirtPatches.Add(dirtPatch);
                }
                dirtPatch.transform.position = dirtPatchCenter;
                if (ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 4) * 90);
                } else {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 0f);
                }
            }

            float randomOffset = UnityEngine.Random.Range(MIN_DIRT_PATCH_OFFSET, MAX_DIRT_PATCH_OFFSET);
            // When the next step would reach endX, the side is finished.
            if(currentX + randomOffset >= endX) {
                // We will either decorate the other half of the mountain, or if we're on the tutorial, we'll stop.
                if(isDecoratingToTheLeftOfPeak && index != -1) {
                    Vector3 peakPlatformTopMidpoint = (GetCornerOfPlatform(PeakPlatform, PlatformCorner.UpperLeft) + GetCornerOfPlatform(PeakPlatform, PlatformCorner.UpperRight)) * 0.5f;
                    dirtPatchOffset = Vector2.down;
                    dirtPatchOffset *= dirtPatchDepth;

                    dirtPatchCenter = peakPlatformTopMidpoint;
                    dirtPatchCenter.x -= PEAK_DIRT_PATCH_PADDING;
                    dirtPatchCenter.y += dirtPatchOffset.y;
                    dirtPatchCenter.z = WorldManager.Instance.smallDirtPatchPrefab.transform.position.z;

                    float dirtPatchPairAngle = UnityEngine.Random.Range(MIN_DIRT_PATCH_PAIR_ANGLE, MAX_DIRT_PATCH_PAIR_ANGLE);
                    dirtPatchPairAngle *= ((UnityEngine.Random.value < 0.5) ? 1 : -1);
                    // The peak pairs always lean at -45° on the left, and the sign flips to +45°
                    // for the right pair.
                    dirtPatchPairAngle = -45f;
                    float dirtPatchPairDistance = UnityEngine.Random.Range(effectiveMinPairDistance, MAX_DIRT_PATCH_PAIR_DISTANCE);
                    bool firstPatchInPairAndIsBig = UnityEngine.Random.value < 0.5f;

                    // Both rotations are drawn once, so the two peak pairs share them. On the
                    // right the roles of big and small swap, and the small patch gets 123° more
                    // (outside MoneyGod).
                    float bigDirtPatchRotation = 0f;
                    float smallDirtPatchRotation = 0f;
                    if (ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) {
                        bigDirtPatchRotation = UnityEngine.Random.Range(0, 4) * 90;
                        smallDirtPatchRotation = UnityEngine.Random.Range(0, 4) * 90;
                    }

                    Vector3 dirtPatchOffsetFromDirtPatchCenter = Vector2.right;
                    dirtPatchOffsetFromDirtPatchCenter *= dirtPatchPairDistance / 2f;
                    dirtPatchOffsetFromDirtPatchCenter = MathUtils.RotateVectorIn2D(dirtPatchOffsetFromDirtPatchCenter, dirtPatchPairAngle * Mathf.Deg2Rad);

                    GameObject dirtPatch = null;
                    if (firstPatchInPairAndIsBig) {
                        dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                        bigDirtPatches.Add(dirtPatch);
                    } else {
                        dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                        smallDirtPatches.Add(dirtPatch);
                    }

                    dirtPatch.transform.position = dirtPatchCenter + dirtPatchOffsetFromDirtPatchCenter;

                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, (firstPatchInPairAndIsBig) ? bigDirtPatchRotation : smallDirtPatchRotation);

                    dirtPatchOffsetFromDirtPatchCenter = MathUtils.RotateVectorIn2D(dirtPatchOffsetFromDirtPatchCenter, Mathf.PI);

                    if (firstPatchInPairAndIsBig) {
                        dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                        smallDirtPatches.Add(dirtPatch);
                    } else {
                        dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                        bigDirtPatches.Add(dirtPatch);
                    }

                    dirtPatch.transform.position = dirtPatchCenter + dirtPatchOffsetFromDirtPatchCenter;
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, (firstPatchInPairAndIsBig) ? smallDirtPatchRotation : bigDirtPatchRotation);

                    dirtPatchCenter = peakPlatformTopMidpoint;
                    dirtPatchCenter.x += PEAK_DIRT_PATCH_PADDING;
                    dirtPatchCenter.y += dirtPatchOffset.y;
                    dirtPatchCenter.z = WorldManager.Instance.smallDirtPatchPrefab.transform.position.z;
                    dirtPatchPairAngle *= -1f;
                    firstPatchInPairAndIsBig = !firstPatchInPairAndIsBig;

                    dirtPatchOffsetFromDirtPatchCenter = Vector2.right;
                    dirtPatchOffsetFromDirtPatchCenter *= dirtPatchPairDistance / 2f;
                    dirtPatchOffsetFromDirtPatchCenter = MathUtils.RotateVectorIn2D(dirtPatchOffsetFromDirtPatchCenter, dirtPatchPairAngle * Mathf.Deg2Rad);

                    dirtPatch = null;
                    if (firstPatchInPairAndIsBig) {
                        dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                        bigDirtPatches.Add(dirtPatch);
                    } else {
                        dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                        smallDirtPatches.Add(dirtPatch);
                    }

                    dirtPatch.transform.position = dirtPatchCenter + dirtPatchOffsetFromDirtPatchCenter;
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, (firstPatchInPairAndIsBig) ? bigDirtPatchRotation : smallDirtPatchRotation + ((ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) ? 123f : 0f));

                    dirtPatchOffsetFromDirtPatchCenter = MathUtils.RotateVectorIn2D(dirtPatchOffsetFromDirtPatchCenter, Mathf.PI);

                    if (firstPatchInPairAndIsBig) {
                        dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                        smallDirtPatches.Add(dirtPatch);
                    } else {
                        dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                        bigDirtPatches.Add(dirtPatch);
                    }

                    dirtPatch.transform.position = dirtPatchCenter + dirtPatchOffsetFromDirtPatchCenter;
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, (firstPatchInPairAndIsBig) ? smallDirtPatchRotation + ((ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) ? 123f : 0f) : bigDirtPatchRotation);

                    // The right side runs from 2.5 past the peak's right corner to 1 before the
                    // right wall's upper-right corner, and isDecoratingToTheLeftOfPeak stays false
                    // so this switch happens once.
                    currentX = GetCornerOfPlatform(PeakPlatform, PlatformCorner.UpperRight).x + PEAK_DIRT_PATCH_MARGIN;
                    endX = GetCornerOfPlatform(platforms[platforms.Count - 1], PlatformCorner.UpperRight).x - 1;
                    isDecoratingToTheLeftOfPeak = false;
                } else {
                    break;
                }
            } else {
                currentX += randomOffset;

                lastXSinceYielded += randomOffset;
                // Only x advances count toward the yield. The peak pairs and the switch to the
                // right side never trigger a yield.
                if (lastXSinceYielded > DIRT_PATCH_OPTIMIZATION_YIELD && executeAcrossMultipleFrames) {
                    lastXSinceYielded = 0f;
                    yield return null;
                }
            }
        }

        // Now the waterfalls
        Vector3 upperLeftCornerOfStartingPlatform = GetCornerOfPlatform(StartingPlatform, PlatformCorner.UpperLeft);
        Vector3 upperRightCornerOfEndingPlatform = GetCornerOfPlatform(EndingPlatform, PlatformCorner.UpperRight);
        // The first mountain skips the left waterfall wall. Each side starts 4 to 6 below its
        // platform's top corner and is offset inward by the patch depth.
        bool isDecoratingLeftWaterfallSide = (IsFirstMountain) ? false : true;
        float startingY = (isDecoratingLeftWaterfallSide) ? upperLeftCornerOfStartingPlatform.y - UnityEngine.Random.Range(4f, 6f) :
            upperRightCornerOfEndingPlatform.y - UnityEngine.Random.Range(4f, 6f);
        float currentY = startingY;

        // If the first side's start is already below the camera limit, the loop never runs and
        // neither side gets patches.
        while(currentY > TerrainIllustrator.Instance.CAMERA_BOTTOM_LIMIT) {
            Vector3 dirtPatchCenter =   new Vector3((isDecoratingLeftWaterfallSide) ? upperLeftCornerOfStartingPlatform.x + dirtPatchDepth : upperRightCornerOfEndingPlatform.x - dirtPatchDepth,
                currentY, -6f); // Large figure to make sure the patches are behind the waterfall
            if (UnityEngine.Random.value < CHANCE_OF_DIRT_PATCH_PAIR) {
                float dirtPatchPairAngle = UnityEngine.Random.Range(MIN_WATERFALL_SIDE_DIRT_PATCH_ANGLE, MAX_WATERFALL_SIDE_DIRT_PATCH_ANGLE);
                dirtPatchPairAngle *= ((UnityEngine.Random.value < 0.5) ? 1 : -1);
                float dirtPatchPairDistance = UnityEngine.Random.Range(effectiveMinPairDistance, MAX_DIRT_PATCH_PAIR_DISTANCE);
                bool firstPatchInPairAndIsBig = UnityEngine.Random.value < 0.5f;

                Vector3 dirtPatchOffsetFromDirtPatchCenter = Vector2.right;
                dirtPatchOffsetFromDirtPatchCenter *= dirtPatchPairDistance / 2f;
                dirtPatchOffsetFromDirtPatchCenter = MathUtils.RotateVectorIn2D(dirtPatchOffsetFromDirtPatchCenter, dirtPatchPairAngle * Mathf.Deg2Rad);

                GameObject dirtPatch = null;
                if (firstPatchInPairAndIsBig) {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                    bigDirtPatches.Add(dirtPatch);
                } else {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                    smallDirtPatches.Add(dirtPatch);
                }

                dirtPatch.transform.position = dirtPatchCenter + dirtPatchOffsetFromDirtPatchCenter;

                if (ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 4) * 90);
                } else {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 0f);
                }

                dirtPatchOffsetFromDirtPatchCenter = MathUtils.RotateVectorIn2D(dirtPatchOffsetFromDirtPatchCenter, Mathf.PI);

                if (firstPatchInPairAndIsBig) {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                    smallDirtPatches.Add(dirtPatch);
                } else {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                    bigDirtPatches.Add(dirtPatch);
                }

                dirtPatch.transform.position = dirtPatchCenter + dirtPatchOffsetFromDirtPatchCenter;
                if (ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 4) * 90);
                } else {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 0f);
                }

            } else {
                GameObject dirtPatch = null;
                if (UnityEngine.Random.value < 0.5f) {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallDirtPatch);
                    smallDirtPatches.Add(dirtPatch);
                } else {
                    dirtPatch = PoolManager.Instance.GetPoolableObject(PoolableObjectId.BigDirtPatch);
                    bigDirtPatches.Add(dirtPatch);
                }
                dirtPatch.transform.position = dirtPatchCenter;
                if (ThemeManager.Instance.CurrentTheme.Id != ThemeId.MoneyGod) {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 4) * 90);
                } else {
                    dirtPatch.transform.rotation = UnityEngine.Quaternion.Euler(0, 0, 0f);
                }
            }

            float randomOffset = UnityEngine.Random.Range(MIN_DIRT_PATCH_OFFSET, MAX_DIRT_PATCH_OFFSET);
            // When the next step would go below the limit, the left side hands over to the right
            // side, and the right side ends the loop.
            if (currentY - randomOffset < TerrainIllustrator.Instance.CAMERA_BOTTOM_LIMIT) {
                if(isDecoratingLeftWaterfallSide) {
                    currentY = upperRightCornerOfEndingPlatform.y - UnityEngine.Random.Range(4f, 6f);
                    isDecoratingLeftWaterfallSide = false;
                } else {
                    break;
                }
            } else {
                currentY -= randomOffset;
            }
        }
    }

    /// <summary>
    /// Dropping the reference lets later code see that no unclaimed skin is left on this peak.
    /// </summary>
    public void OnSkinClaimed() {
        skinReward = null;
    }
    #endregion

    #region Carrot Arc Velocity Calculations
    private Vector3 CalculateBunnyVelocityBetweenPlatforms(Vector3 fromPosition, Vector3 toPosition, out float durationOfJump) {
        float bunnyVelocityRatio = PlayerController.instance.BASE_JUMP_VELOCITY.y / PlayerController.instance.BASE_JUMP_VELOCITY.x;
        // Solves the launch along the fixed jump direction r = vy/vx: y = y0 + r·dx + ½·g·t², so
        // t² = 2·(dy − r·dx)/g. For example, with r = 2, dx = 4, dy = 0 and g = −20, t² = 2·(0 −
        // 8)/−20 = 0.8, so t ≈ 0.894 and vx ≈ 4.47. If dy − r·dx has the opposite sign to g, the
        // square root gets a negative argument and returns NaN.
        durationOfJump = 2 * (toPosition.y - bunnyVelocityRatio * (toPosition.x - fromPosition.x) - fromPosition.y);
        durationOfJump = durationOfJump / PlayerController.instance.GRAVITY.y;
        durationOfJump = Mathf.Sqrt(durationOfJump);

        // With t known, the horizontal speed covers dx in t, and the vertical speed follows the
        // launch ratio. In the example above, vx ≈ 4.47 and vy ≈ 8.94.
        float bunnyVelocityX = (toPosition.x - fromPosition.x) / durationOfJump;
        float bunnyVelocityY = bunnyVelocityX * bunnyVelocityRatio;
        return new Vector3(bunnyVelocityX, bunnyVelocityY);
    }

    private Vector3 CalculateBunnyVelocityBetweenPlatforms(GameObject fromPlatform, GameObject toPlatform, out float durationOfJump) {
        Vector3 fromPosition = fromPlatform.transform.position;
        // The same 0.971 is added to both y values. The solver uses only the differences dx and
        // dy, so this shift does not change the velocity or the duration.
        fromPosition.y += 0.971f;
        Vector3 toPosition = toPlatform.transform.position;
        toPosition.y += 0.971f;
        return CalculateBunnyVelocityBetweenPlatforms(fromPosition, toPosition, out durationOfJump);
    }
    #endregion

    #region Recycling
    /// <summary>
    /// The sign is always pooled, because generation always plants one. The flag pole is pooled
    /// only when it exists, and it does not exist in multiplayer.
    /// </summary>
    public override void Recycle() {
        base.Recycle();
        PoolManager.Instance.PoolObject(mountainSign.gameObject, PoolableObjectId.MountainSign);
        if (flagPole != null) {
            PoolManager.Instance.PoolObject(flagPole.gameObject, PoolableObjectId.FlagPole);
        }
    }

    /// <summary>
    /// Dirt patches are returned on their own call, not in Recycle. The lists are cleared afterward
    /// so the next InsertDirtPatchesCoroutine starts empty and nothing is pooled twice.
    /// </summary>
    public void RecycleDirtPatches() {
        foreach(GameObject smallDirtPatch in smallDirtPatches) {
            PoolManager.Instance.PoolObject(smallDirtPatch, PoolableObjectId.SmallDirtPatch);
        }
        foreach(GameObject bigDirtPatch in bigDirtPatches) {
            PoolManager.Instance.PoolObject(bigDirtPatch, PoolableObjectId.BigDirtPatch);
        }

        smallDirtPatches.Clear();
        bigDirtPatches.Clear();
    }

    #endregion
}
