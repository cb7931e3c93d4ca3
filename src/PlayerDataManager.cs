using System;
using UnityEngine;

/// <summary>
/// All saved player data and progress.
/// </summary>
public class PlayerDataManager : MonoBehaviour
{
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
    public int Carrots { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public int Highscore { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public int Checkpoint { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public int RoundsPlayed { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public bool TutorialCompleted { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public BunniesManager.BunnyId SelectedBunnyId { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public int GachaponBunnyRoundsLeft { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public bool GachaponTried { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public bool GachaponIconPressed { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public bool NewBunniesAvailable { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public int NumberOfGiftBoxesClaimed { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public DateTime LastTimeGiftBoxWasClaimed { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public DateTime LastTimeBingoCardWasCompleted { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public int NumBingoCardsCompleted { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public int InterstitialAdCounter { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public int TotalNumHops { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public int TotalNumCarrotsCollected { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public bool ShowedFirstDeathPopup { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public bool RatingDue { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public bool RatingDone { get { throw new NotImplementedException("saved data"); } set { throw new NotImplementedException("saved data"); } }
    public bool UnlockedTrajectoryBoost { get { throw new NotImplementedException("saved data"); } }
    public bool UnlockedHeadstartBoost { get { throw new NotImplementedException("saved data"); } }
    public bool IsFirstRun { get { throw new NotImplementedException("saved data"); } }
    #endregion

    #region Public functions
    public bool GetBunnyOwnership(BunniesManager.BunnyId bunnyId)
    {
        throw new NotImplementedException("saved data");
    }

    public void SetBunnyOwnership(BunniesManager.BunnyId bunnyId, bool owned)
    {
        throw new NotImplementedException("saved data");
    }

    public void ResetData()
    {
        throw new NotImplementedException("saved data");
    }

    public void SaveData()
    {
        throw new NotImplementedException("saved data");
    }
    #endregion
}
