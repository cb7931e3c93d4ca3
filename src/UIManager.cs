using System;
using UnityEngine;

/// <summary>
/// Switches the scene's screens and keeps the one in use as ActiveUI.
/// </summary>
public class UIManager : MonoBehaviour
{
    #region Singleton
    private static UIManager _instance;
    public static UIManager Instance
    {
        get
        {
            // Lazily finds a GameObject named exactly "UIManager". Returns null if there is none.
            if (_instance == null)
            {
                var go = GameObject.Find(typeof(UIManager).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<UIManager>();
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
    }
    #endregion

    #region Public variables
    public MainMenuUIController mainMenuUI;
    public InGameUIController inGameUI;
    public BunniesUIController bunniesUI;
    public CarrotShopUIController carrotShopUI;
    public GooglePlayGamesUIController googlePlayGamesUI;
    public SettingsUIController settingsUI;
    public TutorialUIController tutorialUI;
    #endregion

    #region Custom getter
    /// <summary>
    /// Each screen sets itself here in Show and clears itself in Hide.
    /// </summary>
    public IUIController ActiveUI { get; set; }
    #endregion

    #region Public functions
    public void HideAllUI(bool immediately)
    {
        throw new NotImplementedException("screens");
    }

    public void ShowMainMenuUI(bool slide)
    {
        throw new NotImplementedException("screens");
    }

    public void ShowInGameUI(bool immediately)
    {
        throw new NotImplementedException("screens");
    }

    public void ShowGameOverUI(bool isNewHighscore, bool showInterstitial = true)
    {
        throw new NotImplementedException("screens");
    }

    public void ShowBunniesUI(bool fromPurchase)
    {
        throw new NotImplementedException("screens");
    }

    public void ShowCarrotShopUI(bool immediately)
    {
        throw new NotImplementedException("screens");
    }

    public void ShowSettingsUI(bool immediately)
    {
        throw new NotImplementedException("screens");
    }

    public void ShowBingoUI(bool fromGameOver)
    {
        throw new NotImplementedException("screens");
    }

    public void ShowPeakRewardUI(string bunnyName, bool immediately)
    {
        throw new NotImplementedException("screens");
    }

    public void ShowHowToPlayUI()
    {
        throw new NotImplementedException("screens");
    }

    public void ShowTutorialUI()
    {
        throw new NotImplementedException("screens");
    }
    #endregion
}
