using System;
using UnityEngine;

/// <summary>
/// All saved player data and progress, kept in PlayerPrefs with one key per value. Setters change
/// the values in memory; SaveData writes them to disk.
/// </summary>
public class PlayerDataManager : MonoBehaviour
{
    #region Keys
    private const string CARROTS_KEY = "Carrots";
    // GameManager.ResetHighscore writes this key directly.
    private const string HIGHSCORE_KEY = "Highscore";
    private const string CHECKPOINT_KEY = "Checkpoint";
    private const string ROUNDS_PLAYED_KEY = "RoundsPlayed";
    private const string TUTORIAL_COMPLETED_KEY = "TutorialCompleted";
    private const string SELECTED_BUNNY_ID_KEY = "SelectedBunnyId";
    private const string BUNNY_OWNERSHIP_KEY_PREFIX = "BunnyOwned_";
    private const string GACHAPON_BUNNY_ROUNDS_LEFT_KEY = "GachaponBunnyRoundsLeft";
    private const string GACHAPON_TRIED_KEY = "GachaponTried";
    private const string GACHAPON_ICON_PRESSED_KEY = "GachaponIconPressed";
    private const string NEW_BUNNIES_AVAILABLE_KEY = "NewBunniesAvailable";
    private const string NUMBER_OF_GIFT_BOXES_CLAIMED_KEY = "NumberOfGiftBoxesClaimed";
    private const string LAST_TIME_GIFT_BOX_WAS_CLAIMED_KEY = "LastTimeGiftBoxWasClaimed";
    private const string NUM_BINGO_CARDS_COMPLETED_KEY = "NumBingoCardsCompleted";
    private const string INTERSTITIAL_AD_COUNTER_KEY = "InterstitialAdCounter";
    private const string TOTAL_NUM_HOPS_KEY = "TotalNumHops";
    private const string TOTAL_NUM_CARROTS_COLLECTED_KEY = "TotalNumCarrotsCollected";
    private const string SHOWED_FIRST_DEATH_POPUP_KEY = "ShowedFirstDeathPopup";
    private const string RATING_DUE_KEY = "RatingDue";
    private const string RATING_DONE_KEY = "RatingDone";
    #endregion

    #region Singleton
    private static PlayerDataManager _instance;
    public static PlayerDataManager Instance
    {
        get
        {
            // Lazily finds a GameObject named exactly "PlayerDataManager". Returns null if there is none.
            if (_instance == null)
            {
                var go = GameObject.Find(typeof(PlayerDataManager).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<PlayerDataManager>();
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
        // Created from a prefab by GameManager, so the clone is named "PlayerDataManager(Clone)" and is
        // registered here rather than found by name.
        DontDestroyOnLoad(this);
    }
    #endregion

    #region Properties
    public int Carrots { get { return PlayerPrefs.GetInt(CARROTS_KEY); } set { PlayerPrefs.SetInt(CARROTS_KEY, value); } }
    public int Highscore { get { return PlayerPrefs.GetInt(HIGHSCORE_KEY); } set { PlayerPrefs.SetInt(HIGHSCORE_KEY, value); } }

    /// <summary>
    /// Two per mountain: the sign at 2·index and the flag at 2·index + 1.
    /// </summary>
    public int Checkpoint { get { return PlayerPrefs.GetInt(CHECKPOINT_KEY); } set { PlayerPrefs.SetInt(CHECKPOINT_KEY, value); } }
    public int RoundsPlayed { get { return PlayerPrefs.GetInt(ROUNDS_PLAYED_KEY); } set { PlayerPrefs.SetInt(ROUNDS_PLAYED_KEY, value); } }
    public bool TutorialCompleted { get { return GetBool(TUTORIAL_COMPLETED_KEY); } set { SetBool(TUTORIAL_COMPLETED_KEY, value); } }

    /// <summary>
    /// Saved by name, so the saved bunny stays the same if the enum gains members. An unknown name
    /// reads as FATBUNNY.
    /// </summary>
    public BunniesManager.BunnyId SelectedBunnyId
    {
        get
        {
            BunniesManager.BunnyId id;
            return Enum.TryParse(PlayerPrefs.GetString(SELECTED_BUNNY_ID_KEY), out id) ? id : BunniesManager.BunnyId.FATBUNNY;
        }
        set { PlayerPrefs.SetString(SELECTED_BUNNY_ID_KEY, value.ToString()); }
    }

    public int GachaponBunnyRoundsLeft { get { return PlayerPrefs.GetInt(GACHAPON_BUNNY_ROUNDS_LEFT_KEY); } set { PlayerPrefs.SetInt(GACHAPON_BUNNY_ROUNDS_LEFT_KEY, value); } }
    public bool GachaponTried { get { return GetBool(GACHAPON_TRIED_KEY); } set { SetBool(GACHAPON_TRIED_KEY, value); } }
    public bool GachaponIconPressed { get { return GetBool(GACHAPON_ICON_PRESSED_KEY); } set { SetBool(GACHAPON_ICON_PRESSED_KEY, value); } }
    public bool NewBunniesAvailable { get { return GetBool(NEW_BUNNIES_AVAILABLE_KEY); } set { SetBool(NEW_BUNNIES_AVAILABLE_KEY, value); } }
    public int NumberOfGiftBoxesClaimed { get { return PlayerPrefs.GetInt(NUMBER_OF_GIFT_BOXES_CLAIMED_KEY); } set { PlayerPrefs.SetInt(NUMBER_OF_GIFT_BOXES_CLAIMED_KEY, value); } }
    public DateTime LastTimeGiftBoxWasClaimed { get { return GetDate(LAST_TIME_GIFT_BOX_WAS_CLAIMED_KEY); } set { SetDate(LAST_TIME_GIFT_BOX_WAS_CLAIMED_KEY, value); } }

    /// <summary>
    /// Unsaved, it reads as DateTime.MinValue, long enough ago that bingo is available.
    /// </summary>
    public DateTime LastTimeBingoCardWasCompleted { get { return GetDate(Constants.LAST_TIME_BINGO_CARD_WAS_COMPLETED); } set { SetDate(Constants.LAST_TIME_BINGO_CARD_WAS_COMPLETED, value); } }
    public int NumBingoCardsCompleted { get { return PlayerPrefs.GetInt(NUM_BINGO_CARDS_COMPLETED_KEY); } set { PlayerPrefs.SetInt(NUM_BINGO_CARDS_COMPLETED_KEY, value); } }
    public int InterstitialAdCounter { get { return PlayerPrefs.GetInt(INTERSTITIAL_AD_COUNTER_KEY); } set { PlayerPrefs.SetInt(INTERSTITIAL_AD_COUNTER_KEY, value); } }
    public int TotalNumHops { get { return PlayerPrefs.GetInt(TOTAL_NUM_HOPS_KEY); } set { PlayerPrefs.SetInt(TOTAL_NUM_HOPS_KEY, value); } }
    public int TotalNumCarrotsCollected { get { return PlayerPrefs.GetInt(TOTAL_NUM_CARROTS_COLLECTED_KEY); } set { PlayerPrefs.SetInt(TOTAL_NUM_CARROTS_COLLECTED_KEY, value); } }
    public bool ShowedFirstDeathPopup { get { return GetBool(SHOWED_FIRST_DEATH_POPUP_KEY); } set { SetBool(SHOWED_FIRST_DEATH_POPUP_KEY, value); } }
    public bool RatingDue { get { return GetBool(RATING_DUE_KEY); } set { SetBool(RATING_DUE_KEY, value); } }
    public bool RatingDone { get { return GetBool(RATING_DONE_KEY); } set { SetBool(RATING_DONE_KEY, value); } }

    /// <summary>
    /// The trajectory boost is offered once a round has been played.
    /// </summary>
    public bool UnlockedTrajectoryBoost { get { return RoundsPlayed > 0; } }

    /// <summary>
    /// The head start needs a checkpoint mountain to start at: mountain Checkpoint / 2 must be past
    /// the first one.
    /// </summary>
    public bool UnlockedHeadstartBoost { get { return Checkpoint >= 2; } }

    /// <summary>
    /// Nothing saved yet: ResetData writes the selected bunny with the other defaults.
    /// </summary>
    public bool IsFirstRun { get { return !PlayerPrefs.HasKey(SELECTED_BUNNY_ID_KEY); } }
    #endregion

    #region Public functions
    public bool GetBunnyOwnership(BunniesManager.BunnyId bunnyId)
    {
        return GetBool(BUNNY_OWNERSHIP_KEY_PREFIX + bunnyId);
    }

    public void SetBunnyOwnership(BunniesManager.BunnyId bunnyId, bool owned)
    {
        SetBool(BUNNY_OWNERSHIP_KEY_PREFIX + bunnyId, owned);
    }

    /// <summary>
    /// The data of a new install: FATBUNNY owned and selected, everything else zero, false or never.
    /// The audio settings are kept; they are not player data.
    /// </summary>
    public void ResetData()
    {
        Carrots = 0;
        Highscore = 0;
        Checkpoint = 0;
        RoundsPlayed = 0;
        TutorialCompleted = false;
        foreach (BunniesManager.BunnyId id in Enum.GetValues(typeof(BunniesManager.BunnyId)))
        {
            SetBunnyOwnership(id, id == BunniesManager.BunnyId.FATBUNNY);
        }
        SelectedBunnyId = BunniesManager.BunnyId.FATBUNNY;
        GachaponBunnyRoundsLeft = 0;
        GachaponTried = false;
        GachaponIconPressed = false;
        NewBunniesAvailable = false;
        NumberOfGiftBoxesClaimed = 0;
        PlayerPrefs.DeleteKey(LAST_TIME_GIFT_BOX_WAS_CLAIMED_KEY);
        PlayerPrefs.DeleteKey(Constants.LAST_TIME_BINGO_CARD_WAS_COMPLETED);
        NumBingoCardsCompleted = 0;
        InterstitialAdCounter = 0;
        TotalNumHops = 0;
        TotalNumCarrotsCollected = 0;
        ShowedFirstDeathPopup = false;
        RatingDue = false;
        RatingDone = false;
        SaveData();
    }

    public void SaveData()
    {
        PlayerPrefs.Save();
    }
    #endregion

    #region Private functions
    private static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key) > 0;
    }

    private static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// Dates are saved as DateTime.ToBinary, which keeps the kind, so they read back equal.
    /// </summary>
    private static DateTime GetDate(string key)
    {
        long binary;
        return long.TryParse(PlayerPrefs.GetString(key), out binary) ? DateTime.FromBinary(binary) : DateTime.MinValue;
    }

    private static void SetDate(string key, DateTime value)
    {
        PlayerPrefs.SetString(key, value.ToBinary().ToString());
    }
    #endregion
}
