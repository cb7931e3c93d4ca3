/*
 * Central controller for a round. On Awake it registers itself as the singleton and instantiates
 * each manager prefab whose singleton is missing. On Start it resets data for a first run, builds
 * the world and shows the tutorial or the main menu. Play resets the world, camera and player one
 * frame later and zeroes the per-round counters. OnDeath picks a continue popup, a one-time
 * first-death revive or game over. DoGameOver reports analytics, achievements and the highscore,
 * saves, then shows Bingo or the game-over UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class GameManager : MonoBehaviour
{
    // Exposed
    [Header("References")]
    public CameraController             camera;
    public PhysicsMaterial2D            slopeMaterial;
    public PhysicsMaterial2D            platformMaterial;
    public PlayerController             player;
    public Vector3                      playerStartPosition;

    [Header("Managers")]
    public GameObject                   musicManagerPrefab;
    public GameObject                   sfxManagerPrefab;
    public GameObject                   monetizationManagerPrefab;
    public GameObject                   playerDataManagerPrefab;
    public GameObject                   analyticsManagerPrefab;
    public GameObject                   pushNotificationManagerPrefab;
    public GameObject                   unitySocialManagerPrefab;
    public GameObject                   unityAutoTuneManagerPrefab;
    public GameObject                   localizationDictionaryPrefab;
    public GameObject                   languageManagerPrefab;
    public GameObject                   localizationManagerPrefab;
    public GameObject                   googlePlayGamesManagerPrefab;
    public GameObject                   appleGameCenterManagerPrefab;
    public GameObject                   replayKitManagerPrefab;
    public GameObject                   devToolsPrefab;

    // Hidden
    [HideInInspector]
    public bool isPaused;
    /// <summary>
    /// Snapshot of the carrot balance taken in Play; DoGameOver subtracts it from the current
    /// balance to get the carrots earned.
    /// </summary>
    [HideInInspector]
    public int  carrotsAtRoundStart;
    [HideInInspector]
    public int  carrotsCollected;
    [HideInInspector]
    public int  carrotsPurchased; // Doesn't include ad rewards, gachapon prizes or unlocked bunnies.
    [HideInInspector]
    public int  carrotsGainedFromVideoAds;
    /// <summary>
    /// Set to the player's score at each Continue and zeroed in Play.
    /// </summary>
    [HideInInspector]
    public int  lastContinuedAtScore;

    [HideInInspector]
    public bool usedContinue;
    [HideInInspector]
    public int  continuePrice;
    [HideInInspector]
    public int  carrotsSpentOnContinues;
    [HideInInspector]
    public bool watchedAdToContinue;
    /// <summary>
    /// Counts the continue popups shown this round; OnDeath increments it and Play zeroes it.
    /// </summary>
    private int continuePopupsShowed;

    [HideInInspector]
    public bool isNewHighscore;
    [HideInInspector]
    public bool wasCarrotHoarderActiveForRound;

    // Public
    public readonly int HEADSTART_PRICE = 100;
    public readonly int TRAJECTORY_PRICE = 100;

    // Private
    private DateTime roundStartTime = DateTime.Now;
    private bool isHeadStartActivated;
    private bool isTrajectoryActivated;
    private bool isMultiplayerActive;
    private bool isTutorialActive;
    /// <summary>
    /// These record which channels MuteAudioForAds muted itself, so UnMuteAudioForAds restores only
    /// those.
    /// </summary>
    private bool wasMusicMuted;
    private bool wasSfxMuted;

    // Static Methods
    private static GameManager _instance;
	
	// Getters / Setters
	public UIManager                    UIManager { get { return UIManager.Instance; } }
	/// <summary>
	/// Each accessor reads the other class's static Instance on every call, so the null checks in
	/// Awake see the current value.
	/// </summary>
	public MusicManager                 MusicManager { get { return MusicManager.Instance; } }
	public SfxManager                   SfxManager { get { return SfxManager.Instance; } }
    public MonetizationManager          MonetizationManager { get { return MonetizationManager.Instance; } }
	public PlayerDataManager            PlayerDataManager { get { return PlayerDataManager.Instance; } }
	public AnalyticsManager             AnalyticsManager { get { return AnalyticsManager.Instance; } }
	public PushNotificationManager      PushNotificationManager { get { return PushNotificationManager.Instance; } }
	public LocalizationDictionary       LocalizationDictionary { get { return LocalizationDictionary.Instance; } }
	public LanguageManager              LanguageManager { get { return LanguageManager.Instance; } }
	public LocalizationManager          LocalizationManager { get { return LocalizationManager.Instance; } }
	public DevTools                     DevTools { get { return DevTools.Instance; } }
	public GooglePlayGamesManager       GooglePlayGamesManager { get { return GooglePlayGamesManager.Instance; } }

    public int Highscore { get { return PlayerDataManager.Highscore; } }
    public bool IsHeadStartActivated { get { return isHeadStartActivated; } }
    public bool IsTrajectoryActivated { get { return isTrajectoryActivated; } }
    public bool IsMultiplayerActive { get { return isMultiplayerActive; } }
    public bool IsTutorialActive { get { return isTutorialActive; } }

    // Singleton
    public static GameManager Instance 
    { 
        // Lazily finds a scene object named exactly "GameManager" and caches its component. If
        // there is none, null is returned and the search repeats on the next access.
        get
        {
            if (_instance == null)
            {
                GameObject go = GameObject.Find(typeof(GameManager).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<GameManager>();
                }
            }
            return _instance;
        } 
        private set
        {
            _instance = value;
        }
    }

    /// <summary>
    /// Pause(false) restores this value, so it must follow a Pause(true).
    /// </summary>
    float timeScaleBeforePausing;

    void Awake()
    {
        // Instance may already resolve to this object through GameObject.Find, and then the
        // assignment is skipped; a second GameManager leaves the existing one registered.
        if (Instance == null)
        {
            Instance = this;
        }

        // Initialize Random
        UnityEngine.Random.InitState (DateTime.Now.GetHashCode ());

        // A manager is created only when its Instance is null, so managers already present are not
        // duplicated.
        if (MusicManager == null) {
            Instantiate(musicManagerPrefab);
        }
        if (SfxManager == null) {
            Instantiate(sfxManagerPrefab);
        }
        if (MonetizationManager == null) {
            Instantiate(monetizationManagerPrefab);
        }
        if (PlayerDataManager == null) {
            Instantiate(playerDataManagerPrefab);
        }
        if (AnalyticsManager == null) {
            Instantiate(analyticsManagerPrefab);
        }
        if (PushNotificationManager == null) {
            Instantiate(pushNotificationManagerPrefab);
        }
        if (LanguageManager == null) {
            Instantiate(languageManagerPrefab);
        }
        if (LocalizationDictionary == null) {
            Instantiate(localizationDictionaryPrefab);
        }
        if (LocalizationManager == null) {
            Instantiate(localizationManagerPrefab);
        }
        if (DevTools == null) {
            Instantiate(devToolsPrefab);
        }
        if (GooglePlayGamesManager == null) {
            Instantiate(googlePlayGamesManagerPrefab);
        }
    }

    /// <summary>
    /// Runs after Awake, so the managers instantiated there are available.
    /// </summary>
    void Start ()
    {
        // Reset Data in Case of new install
        if (PlayerDataManager.IsFirstRun) {
            // A first run wipes saved data before any later step reads it, then reports the
            // install to analytics.
            PlayerDataManager.ResetData();
            AnalyticsManager.FirstRun();
            PlayerDataManager.InterstitialAdCounter = 3; // Show interstitial sooner the first time
        }

        // Hides all UI before the screen for this player, how-to-play or main menu, is shown
        // below.
        UIManager.HideAllUI(true);

        // Load Skin
        ThemeManager.Instance.OnNewBunnySelected();

        // Initial Setup
        TerrainIllustrator.Instance.InitializeIllustration();
        // The world must exist before any UI that shows it, and the terrain colours are set
        // first.
        InitializeWorld();

        // Skip Intro/Tutorial for Returning Players
        if (!PlayerDataManager.TutorialCompleted) {
            UIManager.ShowHowToPlayUI();
        } else {
            // Show Main Menu - Visuals
            UIManager.ShowMainMenuUI(false);
        }
        
        // Sound
        MusicManager.StopMusic(MusicManager.MusicAudioId.AMBIENCE);
        MusicManager.StopMusic(MusicManager.MusicAudioId.GAMEMUSIC);
        MusicManager.PlayMusic(MusicManager.MusicAudioId.MENUMUSIC);

        // Force Fat Bunny if none are selected or owned (Happens when a new update is pushed with a new bunny).
        if (!PlayerDataManager.GetBunnyOwnership(BunniesManager.Instance.SelectedBunnyId) && PlayerDataManager.GachaponBunnyRoundsLeft <= 0) {
            // An unowned selected bunny is kept only while GachaponBunnyRoundsLeft is above zero;
            // otherwise the selection falls back to FATBUNNY.
            BunniesManager.Instance.SelectBunny(BunniesManager.BunnyId.FATBUNNY);
        }

        // Cheat Codes
        if (DebugOptions.InfiniteCarrots) {
            PlayerDataManager.Carrots = 1000000;
        }
        if (DebugOptions.UnlockAllBunnies) {
            foreach (Bunny bunny in BunniesManager.Instance.bunnies) {
                PlayerDataManager.SetBunnyOwnership (bunny.bunnyId, true);
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        MonetizationManager.ReportPauseEvent (pauseStatus);
    }

    public void TogglePause()
    {
        // Reads the real time scale, so any nonzero scale pauses and a zero scale unpauses.
        Pause (!Mathf.Approximately(Time.timeScale, 0f));
    }

    public void Pause(bool pause)
    {
        if (pause) {
            // Only a pause saves the current scale, which Pause(false) restores, so calls must
            // alternate: a second Pause(true) in a row would save the scale 0.
            timeScaleBeforePausing = Time.timeScale;
        }

        Time.timeScale = pause ? 0f : timeScaleBeforePausing;
        isPaused = pause;
    }

    public void InitializeWorld()
    {
        // The world is reset before either generation path runs.
        WorldManager.Instance.Reset();

        if (!PlayerDataManager.TutorialCompleted)
        {
            // A tutorial round forces the trajectory on and the head start off, and the normal
            // path turns both off.
            isTutorialActive = true;
            isHeadStartActivated = false;
            isTrajectoryActivated = true;
            WorldManager.Instance.GenerateTutorialLandforms();
            PlayerController.instance.SetTrajectoryLineOfSight(true);
            GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Tutorial");
        }
        else
        {
            isTutorialActive = false;
            isHeadStartActivated = false;
            isTrajectoryActivated = false;
            WorldManager.Instance.GenerateMountain();
            PlayerController.instance.SetTrajectoryLineOfSight(false);
        }
    }

    public void Play(bool initializeWorld)
    {
        // The round is set up in a coroutine, so nothing changes until the next frame.
        StartCoroutine( Play_Coroutine(initializeWorld) );
    }

    IEnumerator Play_Coroutine(bool initializeWorld)
    {
        yield return null; //delay 1 frame so it stops the spin mini game jump

        // Cleared before the world is rebuilt, so pickups from an earlier round are not counted.
        carrotsCollected = 0;
        if (initializeWorld) {
            InitializeWorld();
        }
        camera.ResetCamera();
        player.ResetPlayer();
        UIManager.HideAllUI(false);

        // Tutorial UI
        if (!PlayerDataManager.TutorialCompleted)
        {
            // Tutorial
            player.DoInitialJump();
            // The tutorial waits 0.75 s before giving control, and a normal round waits 0.3 s.
            EnablePlayerControl(0.75f);
            UIManager.ShowTutorialUI();
        }
        else
        {
            // Player
            player.DoInitialJump();
            EnablePlayerControl(0.3f);

            // UI
            UIManager.ShowInGameUI(false);
        }

        // These per-round values are reset after the player and UI setup; DoGameOver reads them to
        // report the round.
        roundStartTime          = DateTime.Now;
        carrotsAtRoundStart     = PlayerDataManager.Carrots;
        continuePopupsShowed    = 0;
        lastContinuedAtScore    = 0;
        usedContinue            = false;
        watchedAdToContinue     = false;
        carrotsPurchased        = 0;
        carrotsSpentOnContinues = 0;
        carrotsGainedFromVideoAds = 0;

        PlayerDataManager.RoundsPlayed++;

        // Force Fat Bunny if none are selected or owned (Happens when a new update is pushed with a new bunny).
        if (!PlayerDataManager.GetBunnyOwnership(BunniesManager.Instance.SelectedBunnyId) && PlayerDataManager.GachaponBunnyRoundsLeft <= 0) {
            BunniesManager.Instance.SelectBunny(BunniesManager.BunnyId.FATBUNNY);
        }

        // Music / Sound
        MusicManager.StopMusic(MusicManager.MusicAudioId.MENUMUSIC);
        MusicManager.PlayMusic(MusicManager.MusicAudioId.GAMEMUSIC);
        MusicManager.PlayMusic(MusicManager.MusicAudioId.AMBIENCE);
    }

    public void EnablePlayerControl(float delay = 0.0f)
    {
        // A zero or negative delay gives control at once. A positive delay waits in scaled time,
        // so while the time scale is 0 control is held back.
        if (Mathf.Approximately(delay, 0.0f) || delay < 0)
        {
            player.isControllable = true;
        }
        else
        {
            StartCoroutine(EnablePlayerControl_Coroutine(delay));
        }
    }

    IEnumerator EnablePlayerControl_Coroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        player.isControllable = true;
    }

    public void MuteAudioForAds()
    {
        // Only a channel that is not already muted is muted and flagged, so a channel the player
        // muted stays muted after UnMuteAudioForAds.
        if (!MusicManager.Instance.IsMuted)
        {
            MusicManager.Instance.MuteMusic();
            wasMusicMuted = true;
        }
        if (!SfxManager.Instance.IsMuted)
        {
            SfxManager.Instance.MuteSfx();
            wasSfxMuted = true;
        }
    }

    public void UnMuteAudioForAds()
    {
        // The flags are cleared, so a later unmute (every game over calls this) leaves alone a
        // channel the player muted after the ad.
        if (wasMusicMuted)
        {
            MusicManager.Instance.UnMuteMusic();
            wasMusicMuted = false;
        }
        if (wasSfxMuted)
        {
            SfxManager.Instance.UnMuteSfx();
            wasSfxMuted = false;
        }
    }

    public void SetContinuePrice()
    {
        // Doubles with each revive: timesRevived 0, 1 and 2 give prices of 100, 200 and 400.
        continuePrice = 100 * (int)Mathf.Pow(2.0f, player.timesRevived);
    }

    public void OnTutorialEnded()
    {
        // Clears the trajectory given for the tutorial and marks the tutorial done, so the next
        // InitializeWorld builds the mountain instead.
        isTutorialActive = false;
        isTrajectoryActivated = false;
        PlayerDataManager.TutorialCompleted = true;
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Tutorial");
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Mountain 1");

        UIManager.tutorialUI.Hide(false);
        UIManager.ShowInGameUI(false);
    }

    public void Continue(bool watchedAd = false)
    {
        player.Revive(false);

        // Both flags stay set until Play resets them, so after one ad continue watchedAdToContinue
        // stays true even through a later paid continue.
        if (!usedContinue) {
            usedContinue = true;
        }
        if (!watchedAdToContinue) {
            watchedAdToContinue = watchedAd;
        }

        lastContinuedAtScore = player.Score;
        // Adds continuePrice, so SetContinuePrice must run before Continue; an ad continue costs no carrots.
        if (!watchedAd) {
            carrotsSpentOnContinues += continuePrice;
        }
    }

    public void OnDeath()
    {
        player.isControllable = false;

        // On any mountain after the first (Index above 0), each death offers a continue. On the
        // first mountain a free revive is given only while ShowedFirstDeathPopup is false and the
        // bunny is not drowning or reviving.
        if (WorldManager.Instance.CurrentMountainInPlay.Index > 0)
        {
            continuePopupsShowed++;
            // The popup is told whether an ad was already used to continue this round.
            UIManager.inGameUI.ShowContinuePopup(watchedAdToContinue);
        }
        else if (!PlayerDataManager.ShowedFirstDeathPopup && player.State != PlayerController.BunnyState.DROWNING && player.State != PlayerController.BunnyState.REVIVING)
        {
            UIManager.inGameUI.ShowFirstDeathPopup();
            // The player is revived after 1.25 s instead of the round ending.
            player.ReviveAfterDelay(1.25f);
        }
        else
        {
            OnGameOver();
        }
    }

    public void OnGameOver()
    {
        // Passes no ad result, so DoGameOver gets its default of Failed.
        DoGameOver();
    }

    void DoGameOver(MonetizationManager.AdResult result = MonetizationManager.AdResult.Failed)
    {
        // Restores any channel muted for an ad before the game-over UI appears.
        UnMuteAudioForAds();
        PlayerDataManager.InterstitialAdCounter++;

        // Show Game Overs
        isNewHighscore = false;

        // Analytics
        float timeSpentPlaying = (float) (DateTime.Now - roundStartTime).TotalMinutes;
        // A plain balance difference since Play, so it covers any change to the balance during the
        // round, not only pickups.
        int carrotsEarned = PlayerDataManager.Carrots - carrotsAtRoundStart;
        AnalyticsManager.RoundPlayed(
            player.Score, 
            carrotsCollected, 
            carrotsEarned, 
            timeSpentPlaying, 
            usedContinue, 
            isHeadStartActivated, 
            isTrajectoryActivated, 
            player.SelectedBunny.BunnyName,
            player.NumHops,
            player.NumSuperHops);

        // Increment Total Hops & Carrots
        PlayerDataManager.Instance.TotalNumHops = PlayerDataManager.Instance.TotalNumHops + player.NumHops;
        PlayerDataManager.Instance.TotalNumCarrotsCollected = PlayerDataManager.Instance.TotalNumCarrotsCollected + carrotsCollected;

        // These checks use the totals updated just above, so this round's hops and carrots count
        // toward the thresholds; once a threshold is passed, every later game over triggers that
        // achievement again.
        if ( isHeadStartActivated ) { GooglePlayGamesManager.Instance.TriggerAchievement( GooglePlayGamesManager.Achievements.UseHeadtstart ); }
        if ( isTrajectoryActivated ) { GooglePlayGamesManager.Instance.TriggerAchievement( GooglePlayGamesManager.Achievements.UseTrajectory ); }
        if (PlayerDataManager.Instance.TotalNumHops >= 100) { GooglePlayGamesManager.Instance.TriggerAchievement( GooglePlayGamesManager.Achievements.Hops_100 ); }
        if (PlayerDataManager.Instance.TotalNumHops >= 1000) { GooglePlayGamesManager.Instance.TriggerAchievement( GooglePlayGamesManager.Achievements.Hops_1000 ); }
        if (PlayerDataManager.Instance.TotalNumHops >= 10000) { GooglePlayGamesManager.Instance.TriggerAchievement( GooglePlayGamesManager.Achievements.Hops_10000 ); }
        if (PlayerDataManager.Instance.TotalNumCarrotsCollected >= 500) { GooglePlayGamesManager.Instance.TriggerAchievement( GooglePlayGamesManager.Achievements.Carrots_500 ); }
        if (PlayerDataManager.Instance.TotalNumCarrotsCollected >= 5000) { GooglePlayGamesManager.Instance.TriggerAchievement( GooglePlayGamesManager.Achievements.Carrots_5000 ); }
        if (PlayerDataManager.Instance.TotalNumCarrotsCollected >= 50000) { GooglePlayGamesManager.Instance.TriggerAchievement( GooglePlayGamesManager.Achievements.Carrots_50000 ); }

        // Save New Dystance Highscore
        if (player.Score > PlayerDataManager.Highscore && !isMultiplayerActive)
        {
            // A multiplayer round never sets a highscore, and a score equal to the old highscore
            // does not count.
            AnalyticsManager.NewHighscore(
                player.Score, 
                timeSpentPlaying, 
                usedContinue,
                player.timesRevived,
                isHeadStartActivated,
                isTrajectoryActivated);

            PlayerDataManager.Highscore = player.Score;
            isNewHighscore = true;

            //Post To LeaderBoard
            GooglePlayGamesManager.PostToLeaderboard(player.Score, "YOUR_LEADERBOARD_ID");
        }

        // Each round played with an unowned bunny uses up one gachapon round; when the count
        // reaches zero, Start or Play falls back to FATBUNNY.
        if (!PlayerDataManager.GetBunnyOwnership(BunniesManager.Instance.SelectedBunnyId)) {
            PlayerDataManager.GachaponBunnyRoundsLeft--;
        }

        //Show Rating UI
        if (!PlayerDataManager.RatingDone && player.SelectedBunny.bunnyId != BunniesManager.BunnyId.FATBUNNY)
        {
            // A rating becomes due only after a round played with a bunny other than FATBUNNY.
            PlayerDataManager.RatingDue = true;
        }

        // Save Changes to PlayerData
        PlayerDataManager.SaveData();

        // Reset
        ResetGameParameters();

        // Check for Bingo Matches Before Showing Gameover UI
        bool isBingoPopupShowing = false;
        // ResetGameParameters only clears the boost flags, so the score, mountain and counts
        // passed here are still this round's. The mountain index is passed 1-based, so index 0
        // becomes 1.
        if (!DebugOptions.DisableBingo && !IsMultiplayerActive && BingoSystemController.instance.IsBingoAvailable)
        {
            // Check To See if Final Score Completed Any Bingo Objectives. If so, the UIManager will be set to Show the Bingo UI and it will return true.
            isBingoPopupShowing = BingoSystemController.instance.CheckForNewMatches(player.SelectedBunny.bunnyId, player.Score, WorldManager.Instance.CurrentMountainInPlay.Index + 1, carrotsCollected, player.NumHops, player.NumSuperHops);
        }

        // Game Over Popup UI
        if (!isBingoPopupShowing)
        {
            // The game-over popup is skipped while the Bingo popup is up.
            UIManager.ShowGameOverUI(isNewHighscore);
        }
    }

    void ResetGameParameters()
    {
        // Reset Game Stuff
        isTrajectoryActivated = false;
        isHeadStartActivated = false;
    }

    public void LoadScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    public void ResetHighscore()
    {
        // Writes the "Highscore" key straight to PlayerPrefs, without going through
        // PlayerDataManager.
        PlayerPrefs.SetInt("Highscore", 0);
    }

    public void ReloadLevel()
    {
        // Reloads the active scene by its build index.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void OnHeadStartBoostPurchased()
    {
        // A repeat purchase is ignored, so ActivateHeadStart runs at most once until
        // InitializeWorld or game over clears the flag.
        if (isHeadStartActivated) { return; }
        isHeadStartActivated = true;

        WorldManager.Instance.ActivateHeadStart();
    }

    public void OnTrajectoryBoostPurchased()
    {
        if (isTrajectoryActivated) { return; }
        isTrajectoryActivated = true;
    }

    /// <summary>
    /// These three methods forward purchase callbacks to MonetizationManager unchanged.
    /// </summary>
    public void FullfillPurchase(Product product)
    {
        MonetizationManager.FullfillPurchase(product);
    }

    public void HandleFailedPurchase(Product product, PurchaseFailureReason reason)
    {
        MonetizationManager.HandleFailedPurchase(product, reason);
    }

    public void OnRestorePurchases()
    {
        MonetizationManager.OnRestorePurchases();
    }

    public void OnResetPlayerData()
    {
        // The bunny selection, bunny UI and Bingo are reset before the reload.
        // SceneManager.LoadScene takes effect at the end of the frame, so the counter assignment
        // after it still runs.
        BunniesManager.Instance.SelectBunny(BunniesManager.BunnyId.FATBUNNY);
        UIManager.Instance.bunniesUI.RefreshBunnyStates();
        BingoSystemController.instance.OnResetPlayerData();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        PlayerDataManager.InterstitialAdCounter = 3;
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
