using System.Collections;
using UnityEngine;

/// <summary>
/// The hopping bunny the player controls. Holding the jump button squashes it and charges the jump;
/// releasing it jumps along a fixed direction with a strength that grows with the hold, so a long
/// hold skips platforms. The bunny moves itself each fixed step under GRAVITY and finds what it meets
/// with 2D physics queries: it lands on flats, smacks into slopes, drowns in the waterfall, and
/// collects carrots on its way.
/// </summary>
public class PlayerController : MonoBehaviour
{
    #region enum
    public enum BunnyState
    {
        IDLE,
        SQUASHING,
        JUMPING,
        HEADSTARTING,
        SMACKED,
        DROWNING,
        REVIVING,
    }
    #endregion

    #region Constants
    /// <summary>
    /// The bunny's centre sits this far above the top of the platform it stands on (0.971 above the
    /// platform's centre, as Mountain's jump solve takes it).
    /// </summary>
    public const float CENTER_ABOVE_GROUND = 0.471f;
    private const float BODY_RADIUS = 0.45f;

    /// <summary>
    /// The jump's strength is BASE_JUMP_VELOCITY times 1 + CHARGE_RATE per second held, up to
    /// MAX_JUMP_MULTIPLIER after a second. About half a second (a third over a low step) reaches
    /// the next flat up a mountain, about a third of a second the next flat down; longer holds
    /// skip flats.
    /// </summary>
    public const float CHARGE_RATE = 4f;
    public const float MAX_JUMP_MULTIPLIER = 5f;
    private const float DEATH_DELAY = 1f;
    #endregion

    public static PlayerController instance;

    #region Public variables
    public bool isControllable;
    public int timesRevived;
    public GameObject trajectoryLine;
    #endregion

    #region Private variables
    private readonly Vector2 gravity = new Vector2(0f, -20f);
    private readonly Vector2 baseJumpVelocity = new Vector2(2f, 7f);

    private BunnyState state;
    private bool lost;
    private int score;
    private int numHops;
    private int numSuperHops;
    private bool isTrajectoryVisible;

    private Vector2 velocity;
    private float chargeStartTime;
    private GameObject platformStoodOn;
    private GameObject lastCreditedPlatform;
    private GameObject headStartTarget;
    // The first landing of a round, and the one after a head start, only credit the platform.
    private bool isLandingUncredited;

    private readonly RaycastHit2D[] groundHits = new RaycastHit2D[8];
    private readonly Collider2D[] touchedColliders = new Collider2D[8];
    #endregion

    #region Custom getter
    /// <summary>
    /// Mountain plants carrot arcs on the same kinematics: x(t) = start + v·t + ½·g·t².
    /// </summary>
    public Vector2 GRAVITY { get { return gravity; } }

    /// <summary>
    /// The jump's fixed direction at its weakest strength. Mountain's jump solve gives vy/vx = 2 as
    /// its example, but slopes rise at up to 62.5° for up to 7.5 units: from the near end of a flat
    /// the bunny can clear one and still come down on the next flat only if vy/vx is at least
    /// about 3.4, so it is 3.5 here.
    /// </summary>
    public Vector2 BASE_JUMP_VELOCITY { get { return baseJumpVelocity; } }

    public BunnyState State { get { return state; } }

    /// <summary>
    /// True from a death until a revive or the next round.
    /// </summary>
    public bool Lost { get { return lost; } }

    public int Score { get { return score; } }
    public int NumHops { get { return numHops; } }
    public int NumSuperHops { get { return numSuperHops; } }
    public Bunny SelectedBunny { get { return BunniesManager.Instance.SelectedBunny; } }
    #endregion

    #region Unity callbacks
    private void Awake()
    {
        instance = this;
    }

    private void FixedUpdate()
    {
        if (state == BunnyState.JUMPING || state == BunnyState.HEADSTARTING)
        {
            Fly(Time.fixedDeltaTime);
        }
    }
    #endregion

    #region Public functions
    /// <summary>
    /// Puts the bunny back at the start of a round, standing and with nothing scored.
    /// </summary>
    public void ResetPlayer()
    {
        StopAllCoroutines();
        transform.position = GameManager.Instance.playerStartPosition;
        state = BunnyState.IDLE;
        lost = false;
        score = 0;
        numHops = 0;
        numSuperHops = 0;
        timesRevived = 0;
        velocity = Vector2.zero;
        platformStoodOn = null;
        lastCreditedPlatform = null;
        headStartTarget = null;
        isControllable = false;

        // The tutorial always shows the trajectory line, and a bought trajectory boost shows it for
        // the round.
        SetTrajectoryLineOfSight(GameManager.Instance.IsTrajectoryActivated || GameManager.Instance.IsTutorialActive);

        SelectedBunny.ResetBunny();
        SelectedBunny.Animate("Idle");
        UIManager.Instance.inGameUI.scoreText.text = "0";
    }

    /// <summary>
    /// The round's first hop, from the start position onto the starting platform of the landform
    /// in play; a planted head-start spring catches it on the way.
    /// </summary>
    public void DoInitialJump()
    {
        GameObject startingPlatform = WorldManager.Instance.CurrentLandformInPlay.StartingPlatform;
        if (WorldManager.Instance.CurrentLandformInPlay != WorldManager.Instance.Landforms[0])
        {
            // After a head start, the landform in play is the checkpoint mountain; the first hop
            // still lands on the first one, where the spring is.
            startingPlatform = WorldManager.Instance.Landforms[0].StartingPlatform;
        }

        isLandingUncredited = true;
        LaunchTowards(startingPlatform, BunnyState.JUMPING);
    }

    public void SetTrajectoryLineOfSight(bool isVisible)
    {
        isTrajectoryVisible = isVisible;
        trajectoryLine.SetActive(isVisible && state == BunnyState.SQUASHING);
    }

    /// <summary>
    /// Puts the bunny back, controllable, on the last platform it stood on. A paid continue
    /// (isFree false) counts in timesRevived, which doubles the next continue's price.
    /// </summary>
    public void Revive(bool isFree)
    {
        StopAllCoroutines();
        state = BunnyState.REVIVING;
        if (!isFree)
        {
            timesRevived++;
        }

        GameObject platform = platformStoodOn;
        transform.position = PositionOn(platform, platform.transform.position.x);
        velocity = Vector2.zero;
        lost = false;

        SelectedBunny.ResetBunny();
        SelectedBunny.Animate("Idle");
        WorldManager.Instance.OnBunnyRevived(platform);
        CameraController.Instance.PanToPlatform(platform, transform.position);

        state = BunnyState.IDLE;
        isControllable = true;
    }

    /// <summary>
    /// Revives for free once the delay has passed in game time, so a tip that pauses the game
    /// holds the revive until it is closed.
    /// </summary>
    public void ReviveAfterDelay(float delay)
    {
        StartCoroutine(ReviveAfterDelay_Coroutine(delay));
    }

    /// <summary>
    /// Pressing the jump button squashes the bunny and starts charging the jump.
    /// </summary>
    public void Squash()
    {
        if (!isControllable || state != BunnyState.IDLE)
        {
            return;
        }

        state = BunnyState.SQUASHING;
        chargeStartTime = Time.time;
        SelectedBunny.Animate("Squash");
        SetTrajectoryLineOfSight(isTrajectoryVisible);
    }

    /// <summary>
    /// Releasing the jump button jumps with the strength the hold charged.
    /// </summary>
    public void Jump()
    {
        if (!isControllable || state != BunnyState.SQUASHING)
        {
            return;
        }

        float multiplier = Mathf.Min(1f + CHARGE_RATE * (Time.time - chargeStartTime), MAX_JUMP_MULTIPLIER);
        velocity = baseJumpVelocity * multiplier;
        state = BunnyState.JUMPING;
        trajectoryLine.SetActive(false);
        SelectedBunny.Animate("Jump");
        SelectedBunny.jumpAudio.Play();
    }

    /// <summary>
    /// Restores the bunny from a squashed pose without jumping, as when the game is resumed.
    /// </summary>
    public void Unsquash()
    {
        if (state != BunnyState.SQUASHING)
        {
            return;
        }

        state = BunnyState.IDLE;
        trajectoryLine.SetActive(false);
        SelectedBunny.Animate("Unsquash");
    }
    #endregion

    #region Flight
    private void Fly(float deltaTime)
    {
        Vector2 from = transform.position;
        velocity += gravity * deltaTime;
        Vector2 to = from + velocity * deltaTime;

        // The feet sweep from the old position to the new one, so a platform is never passed through.
        Vector2 feet = from + Vector2.down * CENTER_ABOVE_GROUND;
        Vector2 step = to - from;
        int hits = Physics2D.RaycastNonAlloc(feet, step, groundHits, step.magnitude, LayerMask.GetMask("Ground"));
        for (int i = 0; i < hits; i++)
        {
            GameObject platform = groundHits[i].collider.gameObject;
            if (IsPassedThrough(platform))
            {
                continue;
            }

            if (platform.tag == "FlatTerrain" && IsOnTop(platform, groundHits[i].point))
            {
                // Rising, the bunny leaves the top it stands on; falling, it lands on it.
                if (velocity.y > 0f)
                {
                    continue;
                }
                Land(platform, groundHits[i].point.x);
            }
            else
            {
                Smack(groundHits[i].point);
            }
            return;
        }

        transform.position = new Vector3(to.x, to.y, transform.position.z);
        if (state == BunnyState.JUMPING)
        {
            MeetTouchedColliders(true);
        }

        if (state == BunnyState.JUMPING && transform.position.y < TerrainIllustrator.Instance.CAMERA_BOTTOM_LIMIT)
        {
            // Fell past the bottom of the world, which lies below every flat: into the water.
            Drown();
        }
    }

    /// <summary>
    /// Untagged walls and edges are not collidable; a head start flies over everything but its
    /// landing platform.
    /// </summary>
    private bool IsPassedThrough(GameObject platform)
    {
        if (platform.tag != "FlatTerrain" && platform.tag != "SlopedTerrain")
        {
            return true;
        }
        return state == BunnyState.HEADSTARTING && platform != headStartTarget;
    }

    private static bool IsOnTop(GameObject platform, Vector2 point)
    {
        return point.y >= Landform.GetCornerOfPlatform(platform, PlatformCorner.UpperLeft).y - 0.05f;
    }

    /// <summary>
    /// Carrots are collected and a peak skin is claimed when the bunny's body touches them, in
    /// flight or where it lands; in flight, the waterfall drowns and the head-start spring launches.
    /// </summary>
    private void MeetTouchedColliders(bool isInFlight)
    {
        BunnyState stateBefore = state;
        int touched = Physics2D.OverlapCircleNonAlloc(transform.position, BODY_RADIUS, touchedColliders);
        for (int i = 0; i < touched && state == stateBefore; i++)
        {
            GameObject other = touchedColliders[i].gameObject;
            Carrot carrot = other.GetComponent<Carrot>();
            PeakSkin peakSkin = other.GetComponent<PeakSkin>();
            if (carrot != null)
            {
                CollectCarrot(carrot);
            }
            else if (peakSkin != null)
            {
                peakSkin.Claim();
            }
            else if (!isInFlight)
            {
                continue;
            }
            else if (IsCopyOf(other, WorldManager.Instance.waterfallPrefab))
            {
                Drown();
            }
            else if (IsCopyOf(other, WorldManager.Instance.springPrefab))
            {
                LaunchHeadStart();
            }
        }
    }

    /// <summary>
    /// The waterfall and the spring are the only copies of their prefabs in the world.
    /// </summary>
    private static bool IsCopyOf(GameObject other, GameObject prefab)
    {
        return other.name == prefab.name + "(Clone)";
    }

    private void CollectCarrot(Carrot carrot)
    {
        carrot.OnCollected();
        GameManager.Instance.carrotsCollected += carrot.Value;
        PlayerDataManager.Instance.Carrots += carrot.Value;
        UIManager.Instance.inGameUI.UpdateCarrotsText();
    }

    /// <summary>
    /// Jumps along the fixed direction with the strength that lands on the platform's centre, as
    /// Mountain solves its carrot arcs; returns the flight's duration.
    /// </summary>
    private float LaunchTowards(GameObject platform, BunnyState flightState)
    {
        Vector2 from = transform.position;
        Vector2 to = PositionOn(platform, platform.transform.position.x);
        float ratio = baseJumpVelocity.y / baseJumpVelocity.x;
        float duration = Mathf.Sqrt(2f * (to.y - from.y - ratio * (to.x - from.x)) / gravity.y);
        float velocityX = (to.x - from.x) / duration;
        velocity = new Vector2(velocityX, velocityX * ratio);
        state = flightState;
        SelectedBunny.Animate("Jump");
        return duration;
    }
    #endregion

    #region Landing
    private void Land(GameObject platform, float x)
    {
        float landingSpeed = Mathf.Abs(velocity.y);
        bool wasHeadStarting = state == BunnyState.HEADSTARTING;
        transform.position = PositionOn(platform, x);
        velocity = Vector2.zero;
        state = BunnyState.IDLE;
        platformStoodOn = platform;

        SelectedBunny.SetLandingSpeed(landingSpeed);
        SelectedBunny.Animate("Land");
        if (wasHeadStarting)
        {
            CameraController.Instance.EndHeadStartMode();
        }
        MeetTouchedColliders(false);

        if (platform == lastCreditedPlatform)
        {
            return;
        }

        WorldManager.Instance.OnBunnyLandedOnPlatform(platform);
        if (isLandingUncredited)
        {
            isLandingUncredited = false;
        }
        else
        {
            bool isSuperHop;
            score += WorldManager.Instance.CalculateScore(lastCreditedPlatform, platform, out isSuperHop);
            numHops++;
            if (isSuperHop)
            {
                numSuperHops++;
            }
            UIManager.Instance.inGameUI.scoreText.text = score.ToString();
        }
        lastCreditedPlatform = platform;
        WorldManager.Instance.OnNewPlatformCredited(platform);

        Landform landform = WorldManager.Instance.CurrentLandformInPlay;
        if (landform is Cliff)
        {
            CameraController.Instance.PanToTutorialCliff();
        }
        else if (landform is Hill)
        {
            CameraController.Instance.PanToTutorialHill();
        }
        else
        {
            // A peak skin claimed on the way or here holds the controls while its reward has the
            // camera; a pan now would undo the reward's zoom.
            if (isControllable)
            {
                CameraController.Instance.PanToPlatform(platform, transform.position);
            }
            if (GameManager.Instance.IsTutorialActive)
            {
                // Landing on the first mountain ends the tutorial, and its free trajectory line.
                GameManager.Instance.OnTutorialEnded();
                SetTrajectoryLineOfSight(GameManager.Instance.IsTrajectoryActivated);
            }
        }
    }

    /// <summary>
    /// The head-start spring sends the bunny to the checkpoint mountain: its starting platform, or
    /// its peak for an odd checkpoint.
    /// </summary>
    private void LaunchHeadStart()
    {
        Landform checkpointMountain = WorldManager.Instance.CurrentLandformInPlay;
        headStartTarget = PlayerDataManager.Instance.Checkpoint % 2 == 1 ? checkpointMountain.PeakPlatform : checkpointMountain.StartingPlatform;
        isLandingUncredited = true;
        WorldManager.Instance.LowerSpring();
        float duration = LaunchTowards(headStartTarget, BunnyState.HEADSTARTING);
        CameraController.Instance.BeginHeadStartMode(duration, headStartTarget, PositionOn(headStartTarget, headStartTarget.transform.position.x));
    }

    private Vector3 PositionOn(GameObject platform, float x)
    {
        float top = Landform.GetCornerOfPlatform(platform, PlatformCorner.UpperLeft).y;
        return new Vector3(x, top + CENTER_ABOVE_GROUND, transform.position.z);
    }
    #endregion

    #region Death
    private void Smack(Vector2 point)
    {
        transform.position = new Vector3(point.x, point.y + CENTER_ABOVE_GROUND, transform.position.z);
        Die(BunnyState.SMACKED);
        SelectedBunny.Smack();
        CameraController.Instance.Shake();
    }

    private void Drown()
    {
        Die(BunnyState.DROWNING);
        SelectedBunny.Drown();
        CameraController.Instance.PanToBunny(CameraBunnyOffset.Waterfall);
    }

    private void Die(BunnyState deathState)
    {
        state = deathState;
        velocity = Vector2.zero;
        lost = true;
        isControllable = false;
        StartCoroutine(OnDeath_Coroutine());
    }

    /// <summary>
    /// The tutorial cannot be lost: its cliff and hill are no mountain for GameManager.OnDeath to
    /// offer a continue on, so the bunny tries again from where it stood.
    /// </summary>
    private IEnumerator OnDeath_Coroutine()
    {
        yield return new WaitForSeconds(DEATH_DELAY);
        if (GameManager.Instance.IsTutorialActive)
        {
            Revive(true);
        }
        else
        {
            GameManager.Instance.OnDeath();
        }
    }

    private IEnumerator ReviveAfterDelay_Coroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        Revive(true);
    }
    #endregion
}
