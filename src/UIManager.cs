using System;
using UnityEngine;

/// <summary>
/// Switches the scene's screens and keeps the one in use as ActiveUI, which each screen's Show and
/// Hide set and clear. The device back button goes to the active screen.
/// </summary>
public class UIManager : MonoBehaviour
{
    #region Public variables
    public MainMenuUIController mainMenuUI;
    public InGameUIController inGameUI;
    public GameOverUIController gameOverUI;
    public BunniesUIController bunniesUI;
    public CarrotShopUIController carrotShopUI;
    public BingoUIController bingoUI;
    public HowToPlayUIController howToPlayUI;
    public PeakRewardUIController peakRewardUI;
    public CreditsUIController creditsUI;
    public GooglePlayGamesUIController googlePlayGamesUI;
    public SettingsUIController settingsUI;
    public TutorialUIController tutorialUI;
    #endregion

    #region Custom getter
    /// <summary>
    /// Each screen sets itself here in Show and clears itself in Hide.
    /// </summary>
    public IUIController ActiveUI { get; set; }

    private IUIController[] AllUI
    {
        get
        {
            return new IUIController[] { mainMenuUI, inGameUI, gameOverUI, bunniesUI, carrotShopUI, bingoUI, howToPlayUI, peakRewardUI, creditsUI, googlePlayGamesUI, settingsUI, tutorialUI };
        }
    }
    #endregion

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

        // BingoUIController has no Awake of its own; its instance must be set before
        // BingoSystemController.Start hands it the card.
        bingoUI.Initialize();
    }

    private void Update()
    {
        // Escape is the device back button.
        if (Input.GetKeyDown(KeyCode.Escape) && ActiveUI != null)
        {
            ActiveUI.OnBackClick();
        }
    }
    #endregion

    #region Public functions
    /// <summary>
    /// immediately: disable every screen at once rather than play its hide animation.
    /// </summary>
    public void HideAllUI(bool immediately)
    {
        foreach (IUIController ui in AllUI)
        {
            ui.Hide(immediately);
        }
    }

    /// <summary>
    /// slide: coming back from a screen at the side (the shops, bingo, settings), the menu slides in;
    /// otherwise it appears as at startup.
    /// </summary>
    public void ShowMainMenuUI(bool slide)
    {
        HideActiveUI(false);
        if (slide)
        {
            // ShowSlide does not register the menu itself.
            ActiveUI = mainMenuUI;
            mainMenuUI.ShowSlide();
        }
        else
        {
            mainMenuUI.Show();
        }
    }

    /// <summary>
    /// immediately: the screen in use is disabled at once rather than animated out.
    /// </summary>
    public void ShowInGameUI(bool immediately)
    {
        HideActiveUI(immediately);
        inGameUI.Show();
    }

    /// <summary>
    /// isRoundEnd: the screen comes up at the end of a round, rather than again on the way back from
    /// bingo or the bunny shop; only then does the interstitial ad get its turn.
    /// </summary>
    public void ShowGameOverUI(bool isNewHighscore, bool isRoundEnd = true)
    {
        HideActiveUI(false);
        gameOverUI.Show();
        gameOverUI.ShowNewHighscoreImage(isNewHighscore);

        // GameManager counts every game over; the interstitial shows once the count reaches the
        // frequency, and the count starts again.
        if (isRoundEnd && PlayerDataManager.Instance.InterstitialAdCounter >= MonetizationManager.INTERSTITIAL_AD_FREQUENCY)
        {
            PlayerDataManager.Instance.InterstitialAdCounter = 0;
            GameManager.Instance.MuteAudioForAds();
            MonetizationManager.Instance.ShowInterstitialAd(OnInterstitialAdClosed);
        }
    }

    /// <summary>
    /// immediately: the screen in use is disabled at once rather than animated out, as when a
    /// purchase opens the shop over the main menu's popup.
    /// </summary>
    public void ShowBunniesUI(bool immediately)
    {
        HideActiveUI(immediately, true);
        bunniesUI.Show();
    }

    /// <summary>
    /// immediately: the screen in use is disabled at once rather than animated out.
    /// </summary>
    public void ShowCarrotShopUI(bool immediately)
    {
        HideActiveUI(immediately, true);
        carrotShopUI.Show();
    }

    /// <summary>
    /// immediately: the screen in use is disabled at once rather than animated out.
    /// </summary>
    public void ShowSettingsUI(bool immediately)
    {
        HideActiveUI(immediately, true);
        settingsUI.Show();
    }

    /// <summary>
    /// immediately: the screen in use is disabled at once rather than animated out.
    /// </summary>
    public void ShowCreditsUI(bool immediately)
    {
        HideActiveUI(immediately);
        creditsUI.Show();
    }

    /// <summary>
    /// immediately: the screen in use is disabled at once rather than animated out.
    /// </summary>
    public void ShowGooglePlayGamesUI(bool immediately)
    {
        HideActiveUI(immediately);
        googlePlayGamesUI.Show();
    }

    /// <summary>
    /// showBackButton: opened by a bingo button, back is offered at once; false after a round's
    /// stamps, where the back button waits for the stamps, the reward or the new card. Leaving
    /// returns to the screen that opened bingo: the main menu, else the game-over screen.
    /// </summary>
    public void ShowBingoUI(bool showBackButton)
    {
        bingoUI.WasShownFromMainMenu = ReferenceEquals(ActiveUI, mainMenuUI);
        HideActiveUI(false, true);
        bingoUI.Show();
        bingoUI.HideBackButton(true);
        if (showBackButton)
        {
            bingoUI.ShowBackButton();
        }
    }

    /// <summary>
    /// immediately: the screen in use is disabled at once rather than animated out.
    /// </summary>
    public void ShowPeakRewardUI(string bunnyName, bool immediately)
    {
        HideActiveUI(immediately);
        peakRewardUI.SetBunnyName(bunnyName);
        peakRewardUI.Show();
    }

    public void ShowHowToPlayUI()
    {
        HideActiveUI(false);
        howToPlayUI.Show();
    }

    public void ShowTutorialUI()
    {
        HideActiveUI(false);
        tutorialUI.Show();
    }
    #endregion

    #region Private functions
    /// <summary>
    /// The main menu slides away towards a screen at the side, which slides it back in on return.
    /// </summary>
    private void HideActiveUI(bool immediately, bool toSideScreen = false)
    {
        if (ActiveUI == null)
        {
            return;
        }

        if (toSideScreen && !immediately && ReferenceEquals(ActiveUI, mainMenuUI))
        {
            ActiveUI = null;
            mainMenuUI.HideSlide();
        }
        else
        {
            ActiveUI.Hide(immediately);
        }
    }

    private void OnInterstitialAdClosed(MonetizationManager.AdResult result)
    {
        GameManager.Instance.UnMuteAudioForAds();
    }
    #endregion
}
