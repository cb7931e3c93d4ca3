/*
 * Moves the game camera through a state machine run in LateUpdate: IDLE, PANNING toward a computed
 * target, HEADSTARTING locked on the bunny before easing to a landing view, and REWARDSKINNING,
 * which a coroutine drives. Pans lerp the position each frame, shift parallax layers by a scaled
 * share of the movement, and zoom out near the current peak by a peakZoomOutLevel set in
 * OnNewMountainInPlay. Awake registers the static Instance and records the initial position and
 * orthographic size, which all later size and depth math uses. On Cliff and Hill landforms,
 * targets follow the player and the size is forced to 13.75 every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraController : MonoBehaviour {

    #region References
    public static CameraController Instance;

    /// <summary>
    /// Width-to-height ratio that ConfigureCamera uses to derive minimumWidth.
    /// </summary>
    public const float REFERENCE_ASPECT_RATIO = 0.625f;

    [Header("References")]
    public GameObject background;
    #endregion

    #region Parameters
    [Header("Parameters")]

    public float followSpeed;
    public GameObject bunny;

    public GameObject[] parallaxLayers;

    /// <summary>
    /// Indexed in step with parallaxLayers, so it needs at least as many entries.
    /// </summary>
    public float[] parallaxCoefficients;
    private Transform[] parallaxLayerTransforms;

    /// <summary>
    /// Extra zoom-out at the peak as a fraction of the initial size, from 0 to 1, set by
    /// OnNewMountainInPlay.
    /// </summary>
    private float peakZoomOutLevel;
    /// <summary>
    /// Horizontal distance from the peak, in world units, over which the peak zoom fades out. At
    /// 7.5 units away, half of it applies.
    /// </summary>
    private const float PEAK_ZOOM_OUT_THRESHOLD = 15.0f;

    /// <summary>
    /// Built from Vector2 values, so z is 0 and the offsets never change the camera depth.
    /// </summary>
    private static readonly Vector3 DEFAULT_UPHILL_OFFSET_FROM_BUNNY = new Vector2(4.6f, 5.45f);
    private static readonly Vector3 DEFAULT_DOWNHILL_OFFSET_FROM_BUNNY = new Vector2(4.6f, -2.5f);
    private static readonly Vector3 DEFAULT_WATERFALL_OFFSET_FROM_BUNNY = new Vector2(4.6f, 0.0f);

    /// <summary>
    /// Quarter-size offsets used while centerCamera is true. Damped uphill is (1.15, 1.3625).
    /// </summary>
    private static readonly Vector3 DAMPED_UPHILL_OFFSET_FROM_BUNNY = DEFAULT_UPHILL_OFFSET_FROM_BUNNY * 0.25f;
    private static readonly Vector3 DAMPED_DOWNHILL_OFFSET_FROM_BUNNY = DEFAULT_DOWNHILL_OFFSET_FROM_BUNNY * 0.25f;
    private static readonly Vector3 DAMPED_WATERFALL_OFFSET_FROM_BUNNY = DEFAULT_WATERFALL_OFFSET_FROM_BUNNY * 0.25f;

    /// <summary>
    /// Captured once in ConfigureCamera after any aspect correction; the baseline for zoom math and
    /// the z of every target.
    /// </summary>
    private float INITIAL_ORTHOGRAPHIC_SIZE;
    private Vector3 INITIAL_POSITION;

    /// <summary>
    /// Filled in Awake from the offset properties as they are then, so later changes to
    /// centerCamera do not update it.
    /// </summary>
    private Dictionary<CameraBunnyOffset, Vector3> bunnyOffsetsDictionary;

    /// <summary>
    /// Only x and y are used by the tutorial pans; z comes from the PanTarget setter.
    /// </summary>
    private readonly Vector3 TUTORIAL_PAN_TARGET = new Vector3(18.65f, 6.2623f, 0f);
    private readonly Vector3 CLIFF_PAN_TARGET = new Vector3(6.5673f, 6.2623f, 0f);
    private readonly Vector3 SKIN_ANIMATION_OFFSET_FROM_BUNNY = new Vector3(0, 0.33f, 0);

    public static Vector3 DefaultDownhillOffsetFromBunny {
        get {
            return DEFAULT_DOWNHILL_OFFSET_FROM_BUNNY;
        }
    }

    private Vector3 UphillOffset {
        get {
            return centerCamera ? DAMPED_UPHILL_OFFSET_FROM_BUNNY : DEFAULT_UPHILL_OFFSET_FROM_BUNNY;
        }
    }

    private Vector3 DownhillOffset {
        get {
            return centerCamera ? DAMPED_DOWNHILL_OFFSET_FROM_BUNNY : DEFAULT_DOWNHILL_OFFSET_FROM_BUNNY;
        }
    }

    private Vector3 WaterfallOffset {
        get {
            return centerCamera ? DAMPED_WATERFALL_OFFSET_FROM_BUNNY : DEFAULT_WATERFALL_OFFSET_FROM_BUNNY;
        }
    }

    // ----
    private const float SHAKE_AMPLITUDE = 0.5f;
    private const float SHAKE_PERIOD = 0.1f;

    // ----
    private const float HEAD_START_MAX_ZOOM_ORTHOGRAPHIC_SIZE = 4.0f;
    /// <summary>
    /// Time the head start holds at maximum zoom between its zoom-in and zoom-out halves.
    /// </summary>
    private const float HEAD_START_MAX_ZOOM_DURATION = 0.5f;

    /// <summary>
    /// Where the head start must end, computed in BeginHeadStartMode and applied by
    /// EndHeadStartMode.
    /// </summary>
    private Vector3 postHeadStartPosition;
    private float postHeadStartOrthographicSize;

    /// <summary>
    /// Snapshot taken during the hold phase; the start point of the zoom-out lerp.
    /// </summary>
    private float midHeadStartOrthographicSize;
    private Vector3 midHeadStartPosition;

    /// <summary>
    /// Chooses a steeper position ease (power 8 rather than 4) when the landing platform is the
    /// peak.
    /// </summary>
    private bool isHeadStartingToPeak;

    // ----
    private const float SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN = 0.1f;
    private const float SKIN_ANIMATION_MAX_ZOOM_ORTHOGRAPHIC_SIZE = 3.2f;
    private const float SKIN_ANIMATION_DURATION_WHILE_FULLY_ZOOMED_IN = 3.5f;
    private const float SKIN_ANIMATION_CAMERA_ROTATION_WHILE_FULLY_ZOOMED_IN = 20.0f;
    private const float SKIN_ANIMATION_TIME_SCALE_WHILE_FULLY_ZOOMED_IN = 0.001f;

    /// <summary>
    /// While true, the fully-zoomed reward timer stops advancing.
    /// </summary>
    private bool isSharePopupActive;

    /// <summary>
    /// World width the view keeps at the reference aspect ratio; ConfigureCamera widens the view to
    /// at least this.
    /// </summary>
    private float minimumWidth;
    public float MinimumWidth {
        get {
            return minimumWidth;
        }
    }
    #endregion

    #region Motion
    /// <summary>
    /// Every assignment restarts motionStateTime. Entering PANNING records the start size, the size
    /// at the target and the start distance for UpdateZoomLevel, so PanTarget must be set before
    /// MotionState.
    /// </summary>
    private CameraMotionState MotionState {
        get {
            return motionState;
        }
        set {
            motionState = value;
            motionStateTime = 0.0f;

            if (value == CameraMotionState.PANNING) {
                prePanOrthographicSize = Camera.orthographicSize;
                postPanOrthrographicSize = CalculateOrthographicSizeAt(PanTarget);
                prePanDistanceFromTarget = MathUtils.GetDistance(PanTarget, Transform.position);
            }
        }
    }

    private CameraMotionState motionState;

    private float motionStateExpiryTime;
    private float motionStateTime;

    // ---
    private Vector3 PanTarget {
        get {
            return panTarget;
        }
        set {
            oldPanTarget = panTarget;

            panTarget = value;
            panTarget.z = INITIAL_POSITION.z;
        }
    }

    /// <summary>
    /// Squared distance, so the camera counts as arrived within about 0.032 units.
    /// </summary>
    private const float PAN_SQUARE_DISTANCE_THRESHOLD = 0.001f;

    private const float QUICK_PAN_SPEED_MULTIPLIER = 2.5f;

    private float panSpeedMultiplier = 1.0f;

    /// <summary>
    /// A lerp factor per second, not a speed. followSpeed 2 with multiplier 2.5 closes 5 ×
    /// deltaTime of the remaining gap each frame, about 8% at 60 fps.
    /// </summary>
    private float PanSpeed {
        get {
            return followSpeed * panSpeedMultiplier;
        }
    }

    private Vector3 panTarget;
    private Vector3 oldPanTarget;
    public bool centerCamera;

    private float prePanOrthographicSize;
    private float postPanOrthrographicSize;
    private float prePanDistanceFromTarget;

    /// <summary>
    /// Set in CacheComponents; inside this class, transform means this cached field.
    /// </summary>
    [HideInInspector]
    private Transform transform;
    public Transform Transform {
        get {
            return transform;
        }
    }

    [HideInInspector]
    private Camera camera;
    public Camera Camera {
        get {
            return camera;
        }
    }

    public bool IsInMotion {
        get {
            return MotionState != CameraMotionState.IDLE;
        }
    }
    #endregion

    #region Initialization
    /// <summary>
    /// Components must be cached before ConfigureCamera, which reads camera and transform.
    /// </summary>
    private void Awake() {
        Instance = this;
        CacheComponents();
        CacheParallaxLayerTransforms();
        InitializeOffsetsDictionary();
        ConfigureCamera();
    }

    private void CacheComponents() {
        camera = Camera.main;
        transform = GetComponent<Transform>();
    }

    private void CacheParallaxLayerTransforms() {
        parallaxLayerTransforms = new Transform[parallaxLayers.Length];
        for (int i = 0; i < parallaxLayers.Length; i++) {
            parallaxLayerTransforms[i] = parallaxLayers[i].transform;
        }
    }

    private void InitializeOffsetsDictionary() {
        bunnyOffsetsDictionary = new Dictionary<CameraBunnyOffset, Vector3>();
        bunnyOffsetsDictionary.Add(CameraBunnyOffset.Uphill, UphillOffset);
        bunnyOffsetsDictionary.Add(CameraBunnyOffset.Downhill, DownhillOffset);
        bunnyOffsetsDictionary.Add(CameraBunnyOffset.Waterfall, WaterfallOffset);
        bunnyOffsetsDictionary.Add(CameraBunnyOffset.None, Vector3.zero);
    }

    private void Start() {
        ResetCamera();
    }

    private void ConfigureCamera() {
        // Example: orthographicSize 10 gives minimumWidth 12.5. At aspect 0.5 the width is 10,
        // below 12.5, so the size becomes 12.5 × 0.5 / 0.5 = 12.5, widening the view to 12.5.
        minimumWidth = camera.orthographicSize * 2.0f * REFERENCE_ASPECT_RATIO;

        float currentWidth = camera.orthographicSize * 2.0f * camera.aspect;
        if (currentWidth < minimumWidth) {
            camera.orthographicSize = minimumWidth * 0.5f / camera.aspect;
        }

        // Captured after the correction, so INITIAL_ORTHOGRAPHIC_SIZE already meets the minimum
        // width.
        INITIAL_POSITION = transform.position;
        INITIAL_ORTHOGRAPHIC_SIZE = camera.orthographicSize;
    }
    #endregion

    #region Pan
    public void PanToTutorialHill() {
        // The field is edited directly and then passed back through the setter, which also forces
        // z.
        panTarget.y = TUTORIAL_PAN_TARGET.y;
        panTarget.x = TUTORIAL_PAN_TARGET.x;
        PanTarget = panTarget;
        MotionState = CameraMotionState.PANNING;
    }

    public void PanToTutorialCliff() {
        panTarget.y = CLIFF_PAN_TARGET.y;
        panTarget.x = CLIFF_PAN_TARGET.x;
        PanTarget = panTarget;
        MotionState = CameraMotionState.PANNING;
    }

    /// <summary>
    /// maintainY keeps the current camera height; forceHorizontalCenteringOnBunny puts x on the
    /// bunny.
    /// </summary>
    public void PanToPlatform(GameObject flatPlatform, Vector3 bunnyPositionOnPlatform, float speedMultiplier = 1.0f, bool forceHorizontalCenteringOnBunny = false, bool maintainY = false) {
        PanTarget = CalculatePanTarget(flatPlatform, bunnyPositionOnPlatform, forceHorizontalCenteringOnBunny, false, maintainY);
        MotionState = CameraMotionState.PANNING;
        panSpeedMultiplier = speedMultiplier;
    }

    /// <summary>
    /// Chooses the framing from the slope of the next platform: the peak gets special handling, a
    /// next segment steeper than 80° uses the waterfall offset, and anything else uses the uphill
    /// or downhill offset plus extra when the target would be zoomed out. Centering, Cliff/Hill and
    /// maintainY overrides apply afterwards in that order, and z is always forced to the initial
    /// depth.
    /// </summary>
    private Vector3 CalculatePanTarget(GameObject flatPlatform, Vector3 bunnyPositionOnPlatform, bool forceHorizontalCenteringOnBunny, bool isHeadStarting = false, bool maintainY = false) {
        float angleOfNextPlatform = Landform.GetCorrectedAngleOfSegment(WorldManager.Instance.GetPlatformRelativeToThisPlatform(flatPlatform, 1));

        GameObject previousPlatform = WorldManager.Instance.GetPlatformRelativeToThisPlatform(flatPlatform, -1);
        // The first platform has no predecessor, so its angle counts as 0.
        float angleOfPreviousPlatform = previousPlatform != null ? Landform.GetCorrectedAngleOfSegment(previousPlatform) : 0.0f;

        Landform currentLandform = WorldManager.Instance.CurrentLandformInPlay;
        Vector3 panTarget = Vector3.zero;

        if (flatPlatform == currentLandform.PeakPlatform) {
            if (!isHeadStarting) {
                panTarget.x = flatPlatform.transform.position.x;

                float panTargetLeftoverY = bunnyPositionOnPlatform.y + DownhillOffset.y;
                // Takes the higher of the camera y and the bunny y plus the downhill offset, so
                // landing on the peak never pans the camera down.
                panTarget.y = (transform.position.y < panTargetLeftoverY) ? panTargetLeftoverY : transform.position.y;
            } else {
                // During a head start, x stays where it is unless that is left of the peak
                // platform.
                panTarget.x = Mathf.Clamp(transform.position.x, flatPlatform.transform.position.x, float.PositiveInfinity);
                panTarget.y = bunnyPositionOnPlatform.y + DAMPED_UPHILL_OFFSET_FROM_BUNNY.y;
            }
        } else if (Mathf.Abs(angleOfNextPlatform) > 80.0f) {
            panTarget = bunnyPositionOnPlatform + DEFAULT_WATERFALL_OFFSET_FROM_BUNNY;
        } else {
            // A positive angle for the next platform is treated as uphill.
            panTarget = bunnyPositionOnPlatform + (angleOfNextPlatform > 0.0f ? UphillOffset : DownhillOffset);

            // The platform two before the peak gets its x locked to the peak's x.
            bool isPlatformPenultimate = flatPlatform == WorldManager.Instance.GetPlatformRelativeToThisPlatform(currentLandform.PeakPlatform, -2);
            if (isPlatformPenultimate) {
                panTarget.x = currentLandform.PeakPlatform.transform.position.x;
            }

            float panTargetOrthographicSize = CalculateOrthographicSizeAt(panTarget);
            // Example: initial size 10 and size 13 at the target give 0.3, adding 30% more of the
            // same offset. A size of 20 or more gives the full amount; anything at or below 10
            // gives none.
            float extraOffsetMultiplier = Mathf.Clamp01((panTargetOrthographicSize - INITIAL_ORTHOGRAPHIC_SIZE) / INITIAL_ORTHOGRAPHIC_SIZE);
            panTarget += (angleOfNextPlatform > 0.0f ? UphillOffset : DownhillOffset) * extraOffsetMultiplier;

            // Locked again because the extra offset just added moved x.
            if (isPlatformPenultimate) {
                panTarget.x = currentLandform.PeakPlatform.transform.position.x;
            }
        }

        if (forceHorizontalCenteringOnBunny) {
            panTarget.x = bunnyPositionOnPlatform.x;
        }

        // On Cliff and Hill, everything above is replaced by the player position plus the default
        // uphill offset.
        if (currentLandform is Cliff || currentLandform is Hill) {
            panTarget = PlayerController.instance.transform.position + DEFAULT_UPHILL_OFFSET_FROM_BUNNY;
        }

        if (maintainY) {
            panTarget.y = Transform.position.y;
        }

        panTarget.z = INITIAL_POSITION.z;
        return panTarget;
    }

    /// <summary>
    /// Defaults to the quick multiplier; None and any other value use no offset, so the camera
    /// centers on the player.
    /// </summary>
    public void PanToBunny(CameraBunnyOffset cameraBunnyOffset, float speedMultiplier = QUICK_PAN_SPEED_MULTIPLIER) {
        Vector3 bunnyOffset = Vector3.zero;

        switch (cameraBunnyOffset) {
            case CameraBunnyOffset.Uphill:
                bunnyOffset = UphillOffset;
                break;
            case CameraBunnyOffset.Downhill:
                bunnyOffset = DownhillOffset;
                break;
            case CameraBunnyOffset.Waterfall:
                bunnyOffset = WaterfallOffset;
                break;
            default:
                bunnyOffset = Vector3.zero;
                break;
        }

        // The target is set before MotionState so the PANNING snapshot measures from the new
        // target.
        PanTarget = PlayerController.instance.transform.position + bunnyOffset;
        panSpeedMultiplier = speedMultiplier;
        MotionState = CameraMotionState.PANNING;
    }
    #endregion

    #region Update
    /// <summary>
    /// LateUpdate runs after this frame's Update calls, so the player position read here is already
    /// current.
    /// </summary>
    private void LateUpdate() {
        switch (MotionState) {
            case CameraMotionState.PANNING:
                PanToTarget();
                if (ReachedPanTarget()) {
                    MotionState = CameraMotionState.IDLE;
                }
                break;
            case CameraMotionState.HEADSTARTING:
                // The camera snaps to the bunny every frame; the change is also applied to the
                // parallax layers.
                Vector3 oldPosition = transform.position;

                Vector3 bunnyPosition = PlayerController.instance.transform.position;
                bunnyPosition.z = INITIAL_POSITION.z;
                transform.position = bunnyPosition;

                // Vertical parallax is stronger here (1.1) than the 0.67 used by normal pans.
                PanParallaxLayers(oldPosition - transform.position, 1.1f);

                // Three phases. With headStartDuration 3, expiry is 1.25: zoom in to size 4 over 0
                // to 1.25 s, hold while recording the mid state until 1.75 s, then ease to the
                // landing view with lerpCoefficient reaching 1 at 3 s.
                if (motionStateTime < motionStateExpiryTime) {
                    camera.orthographicSize = Mathf.Lerp(INITIAL_ORTHOGRAPHIC_SIZE, HEAD_START_MAX_ZOOM_ORTHOGRAPHIC_SIZE, motionStateTime / motionStateExpiryTime);
                } else if (motionStateTime < motionStateExpiryTime + HEAD_START_MAX_ZOOM_DURATION) {
                    midHeadStartPosition = transform.position;
                    midHeadStartOrthographicSize = camera.orthographicSize;
                } else {
                    float lerpCoefficient = (motionStateTime - motionStateExpiryTime - HEAD_START_MAX_ZOOM_DURATION) / motionStateExpiryTime;
                    camera.orthographicSize = Mathf.Lerp(midHeadStartOrthographicSize, postHeadStartOrthographicSize, lerpCoefficient);

                    Vector3 lerpedPosition = Vector3.Lerp(midHeadStartPosition, postHeadStartPosition, lerpCoefficient);
                    // Easing by lerpCoefficient raised to the 4th or 8th power keeps the camera
                    // near the bunny until late in the final phase.
                    transform.position = Vector3.Lerp(transform.position, lerpedPosition, Mathf.Pow(lerpCoefficient, isHeadStartingToPeak ? 8.0f : 4.0f));
                }
                break;
        }

        // These two states set the size themselves, so the usual zoom update is skipped for them.
        if (motionState != CameraMotionState.HEADSTARTING && motionState != CameraMotionState.REWARDSKINNING) {
            UpdateZoomLevel(motionState == CameraMotionState.PANNING);
        }

        // Applied last, so this size wins over every state, including head start and reward zoom.
        if (WorldManager.Instance.CurrentLandformInPlay is Cliff || WorldManager.Instance.CurrentLandformInPlay is Hill) {
            camera.orthographicSize = 13.75f;
        }

        // Added after any state change this frame, so a new state starts counting from this
        // frame's delta.
        motionStateTime += Time.deltaTime;
    }

    private void PanToTarget() {
        if (motionState != CameraMotionState.PANNING) throw new System.Exception("Exception in CameraController: Attempting to pan the camera in a wrong state.");

        Vector3 oldPosition = transform.position;
        // Closes a fixed fraction of the gap each frame, so the camera never lands exactly;
        // ReachedPanTarget uses a threshold.
        transform.position = Vector3.Lerp(transform.position, panTarget, PanSpeed * Time.deltaTime);
        // oldPosition minus the new position is the camera movement reversed, so layers shift
        // against it, scaled by their coefficients.
        PanParallaxLayers(oldPosition - transform.position);
    }

    /// <summary>
    /// Estimates how far to zoom out at the peak from the two platforms after it. Example: next
    /// length 10 at 60° adds 5, the second next at length 10 adds 11; 3 + 5 + 11 = 19, divided by
    /// aspect 1.25 gives 15.2, and with initial size 10 the level is 0.52.
    /// </summary>
    public void OnNewMountainInPlay(Landform newMountain) {
        if (newMountain is Cliff || newMountain is Hill) {
            // Cliff and Hill use their fixed size, so no peak zoom is kept.
            peakZoomOutLevel = 0.0f;
            return;
        }

        GameObject peakPlatform = newMountain.PeakPlatform;
        GameObject nextPlatform = newMountain.GetPlatformRelativeToThisPlatform(peakPlatform, 1);
        GameObject secondNextPlatform = newMountain.GetPlatformRelativeToThisPlatform(peakPlatform, 2);

        float peakZoomOutApproximation = 3.0f;
        peakZoomOutApproximation += Mathf.Cos(Landform.GetCorrectedAngleOfSegment(nextPlatform) * Mathf.Deg2Rad) * Landform.GetLengthOfPlatform(nextPlatform);
        peakZoomOutApproximation += Landform.GetLengthOfPlatform(secondNextPlatform) * 1.1f;
        peakZoomOutApproximation /= camera.aspect;

        peakZoomOutLevel = Mathf.Clamp01((peakZoomOutApproximation - INITIAL_ORTHOGRAPHIC_SIZE) / INITIAL_ORTHOGRAPHIC_SIZE);
    }

    private bool ReachedPanTarget() {
        return MathUtils.GetSquaredDistance(transform.position, panTarget) <= PAN_SQUARE_DISTANCE_THRESHOLD;
    }

    private void UpdateZoomLevel(bool lerpPanValues) {
        // While panning between two different sizes, the size follows the remaining distance
        // fraction: the full start distance gives the start size, and arrival gives the target
        // size.
        if (lerpPanValues && !Mathf.Approximately(prePanOrthographicSize, postPanOrthrographicSize)) {
            camera.orthographicSize = Mathf.Lerp(postPanOrthrographicSize, prePanOrthographicSize, MathUtils.GetDistance(Transform.position, PanTarget) / prePanDistanceFromTarget);
        } else {
            camera.orthographicSize = CalculateOrthographicSizeAt(transform.position);
        }
    }

    /// <summary>
    /// Example: initial size 10, peakZoomOutLevel 0.5 and 3 units from the peak give a multiplier
    /// of 1 − 3/15 = 0.8 and a size of 10 × 1.4 = 14. At 15 or more units away, the size is 10.
    /// </summary>
    private float CalculateOrthographicSizeAt(Vector3 position) {
        float peakPositionX = WorldManager.Instance.PositionOfCurrentPeak.x;
        float distanceFromPeakPositionX = Mathf.Abs(peakPositionX - position.x);
        float zoomMultiplier = Mathf.Clamp(1 - distanceFromPeakPositionX / PEAK_ZOOM_OUT_THRESHOLD, 0.0f, 1.0f);
        return INITIAL_ORTHOGRAPHIC_SIZE * (1.0f + zoomMultiplier * peakZoomOutLevel);
    }

    private void PanParallaxLayers(Vector3 distanceVector, float verticalPanningCoefficient = 0.67f) {
        for (int i = 0; i < parallaxLayers.Length; i++) {
            // Translate uses the layer's local space; the vertical share is damped by the
            // coefficient.
            parallaxLayerTransforms[i].Translate(distanceVector.x * parallaxCoefficients[i], distanceVector.y * parallaxCoefficients[i] * verticalPanningCoefficient, 0);
        }
    }
    #endregion

    #region On-The-Spot Motion
    public void MakeIdle() {
        // Stops any pan where it is; the camera keeps its current position.
        MotionState = CameraMotionState.IDLE;
    }

    public void Shake() {
        StartCoroutine(ShakeCoroutine());
    }

    private IEnumerator ShakeCoroutine() {
        Vector3 equilibriumPos = transform.position;
        float timeElapsed = 0.0f;

        // Converts time to phase so one full sine cycle fits in SHAKE_PERIOD.
        float sinusoidFactor = 2 * Mathf.PI / SHAKE_PERIOD;
        while (timeElapsed < SHAKE_PERIOD) {
            Vector3 deltaPos = new Vector3(0.0f, Mathf.Sin(sinusoidFactor * timeElapsed) * SHAKE_AMPLITUDE, 0.0f);
            transform.position = equilibriumPos + deltaPos;

            // Steps by the physics timestep and waits for each fixed update, then restores the
            // exact starting position.
            timeElapsed += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        transform.position = equilibriumPos;
    }
    #endregion

    #region Head Starting
    public void BeginHeadStartMode(float headStartDuration, GameObject platformToLandOn, Vector3 bunnyPositionUponLanding) {
        // Setting the state first resets motionStateTime, which the phase timing in LateUpdate
        // counts from.
        MotionState = CameraMotionState.HEADSTARTING;

        // Each zoom half lasts half of what remains after the hold. With duration 3, each half is
        // 1.25 s.
        motionStateExpiryTime = headStartDuration * 0.5f - HEAD_START_MAX_ZOOM_DURATION * 0.5f;

        // Computed with isHeadStarting true, which uses the head-start peak rules in
        // CalculatePanTarget.
        postHeadStartPosition = CalculatePanTarget(platformToLandOn, bunnyPositionUponLanding, false, true);
        postHeadStartOrthographicSize = CalculateOrthographicSizeAt(postHeadStartPosition);
        isHeadStartingToPeak = WorldManager.Instance.IsPlatformPeakOfCurrentMountain(platformToLandOn);
    }

    public void EndHeadStartMode() {
        MotionState = CameraMotionState.IDLE;

        // Snaps to the final framing, whatever phase the head start had reached.
        Transform.position = postHeadStartPosition;
        Camera.orthographicSize = postHeadStartOrthographicSize;
    }
    #endregion

    #region Peak Skin Animation
    public void BeginPeakSkinAnimationMode(PeakSkin peakSkin) {
        MotionState = CameraMotionState.REWARDSKINNING;
        StartCoroutine(PeakSkinAnimationCoroutine(peakSkin));
    }

    /// <summary>
    /// Zooms and rolls onto the reward bunny while slowing time, holds there, then reverses back to
    /// the saved position and size. The state is REWARDSKINNING throughout, so LateUpdate leaves
    /// the size alone.
    /// </summary>
    private IEnumerator PeakSkinAnimationCoroutine(PeakSkin peakSkin) {
        Vector3 initialPosition = transform.position;
        float initialOrthographicSize = camera.orthographicSize;

        float timeElapsed = 0.0f;
        float initialFixedDeltaTime = Time.fixedDeltaTime;

        while (timeElapsed < SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN) {
            camera.orthographicSize = Mathf.Lerp(initialOrthographicSize, SKIN_ANIMATION_MAX_ZOOM_ORTHOGRAPHIC_SIZE, timeElapsed / SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN);
            Time.timeScale = Mathf.Lerp(1.0f, SKIN_ANIMATION_TIME_SCALE_WHILE_FULLY_ZOOMED_IN, timeElapsed / SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN);
            // The physics step shrinks with timeScale; timeElapsed adds this scaled step, so the
            // zoom-in is measured in slowed game time.
            Time.fixedDeltaTime = initialFixedDeltaTime * Time.timeScale;

            Vector3 peakSkinPosition = peakSkin.transform.position;
            peakSkinPosition.z = INITIAL_POSITION.z;
            peakSkinPosition += SKIN_ANIMATION_OFFSET_FROM_BUNNY;
            transform.position = peakSkinPosition;

            transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(0.0f, SKIN_ANIMATION_CAMERA_ROTATION_WHILE_FULLY_ZOOMED_IN, timeElapsed / SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN));

            // The background is kept unrotated while the camera rolls.
            background.transform.rotation = Quaternion.identity;

            timeElapsed += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        timeElapsed = 0.0f;
        UIManager.Instance.ShowPeakRewardUI(peakSkin.GetComponent<Bunny>().BunnyName, false);
        GameObject peakRewardStar = Instantiate(PeakRewardsManager.Instance.peakRewardStarPrefab, peakSkin.transform);
        peakRewardStar.transform.position = peakSkin.transform.position;
        // The hold is timed with unscaled fixed time, so it lasts 3.5 real seconds despite the
        // 0.001 time scale, and it stops counting while the share popup is open.
        while (timeElapsed < SKIN_ANIMATION_DURATION_WHILE_FULLY_ZOOMED_IN) {
            Vector3 peakSkinPosition = peakSkin.transform.position;
            peakSkinPosition.z = INITIAL_POSITION.z;
            peakSkinPosition += SKIN_ANIMATION_OFFSET_FROM_BUNNY;
            transform.position = peakSkinPosition;

            if (!isSharePopupActive) {
                timeElapsed += Time.fixedUnscaledDeltaTime;
            }
            yield return new WaitForFixedUpdate();
        }

        PeakRewardUIController.Instance.HideShareButton();
        peakRewardStar.GetComponent<PeakRewardStarController>().Hide();
        UIManager.Instance.ShowInGameUI(false);

        timeElapsed = 0.0f;
        Vector3 endPosition = transform.position;

        while (timeElapsed < SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN) {
            // Mirrors the zoom-in by using 1 − t for size, time scale and roll, while the position
            // lerps back to the saved start.
            camera.orthographicSize = Mathf.Lerp(initialOrthographicSize, SKIN_ANIMATION_MAX_ZOOM_ORTHOGRAPHIC_SIZE, 1.0f - timeElapsed / SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN);
            Time.timeScale = Mathf.Lerp(1.0f, SKIN_ANIMATION_TIME_SCALE_WHILE_FULLY_ZOOMED_IN, 1.0f - timeElapsed / SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN);
            Time.fixedDeltaTime = initialFixedDeltaTime * Time.timeScale;

            transform.position = Vector3.Lerp(endPosition, initialPosition, timeElapsed / SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN);

            transform.rotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Lerp(0.0f, SKIN_ANIMATION_CAMERA_ROTATION_WHILE_FULLY_ZOOMED_IN, 1 - timeElapsed / SKIN_ANIMATION_DURATION_WHILE_ZOOMING_IN));

            background.transform.rotation = Quaternion.identity;

            timeElapsed += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        // Restores normal time and the original physics step, then sets exact final values, since
        // the loop stops short of t = 1.
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = initialFixedDeltaTime * Time.timeScale;

        camera.orthographicSize = initialOrthographicSize;
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        transform.position = initialPosition;

        background.transform.rotation = Quaternion.identity;

        MotionState = CameraMotionState.IDLE;
        // Player control is given back only once the camera has fully restored.
        PlayerController.instance.isControllable = true;
    }

    public void OnSharePopupActive() {
        isSharePopupActive = true;
    }

    public void OnSharePopupInactive() {
        isSharePopupActive = false;
    }
    #endregion

    public void ResetCamera() {
        // Resets position, share flag and parallax layers; the orthographic size is not changed
        // here.
        MotionState = CameraMotionState.IDLE;

        transform.position = INITIAL_POSITION;
        isSharePopupActive = false;

        for (int i = 0; i < parallaxLayers.Length; i++) {
            // Each parallax layer must carry a ParallaxLayer component.
            parallaxLayers[i].GetComponent<ParallaxLayer>().Reset();
        }
    }

    /// <summary>
    /// IDLE means not in motion; LateUpdate handles PANNING and HEADSTARTING, while REWARDSKINNING
    /// is driven by its coroutine.
    /// </summary>
    private enum CameraMotionState {
        IDLE,
        PANNING,
        HEADSTARTING,
        REWARDSKINNING
    }
}
