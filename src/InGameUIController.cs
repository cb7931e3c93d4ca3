/*
 * Runs the in-game HUD: the score and carrot counters, the pause menu with music and sound-effect
 * mute toggles, and the popups held in `popups`. Show, ShowPopup and HidePopup drive `animator`
 * through triggers, and ResetTriggers clears pending ones first. `isPopupActive` records whether a
 * popup is up, and OnBackClick uses it to choose between closing a popup, resuming and pausing.
 * The continue popup starts a countdown coroutine that ends the game unless a buy, watch-video,
 * cancel or close handler stops it first. `carrotsText` shows the run total as "+N" or the wallet
 * balance, depending on which method last wrote it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Firebase;


/// <summary>
/// Manages the in-game ui.
/// </summary>
public class InGameUIController : MonoBehaviour, IUIController
{
    /* CLASS MEMBERS */
    // State.
    public static InGameUIController instance;

    // References.
    public Animator animator;
    public Animator pauseMenu;   
    public RectTransform inGamePopups;
    public RectTransform inGamePopupsContainer;
    /// <summary>
    /// ShowPopup takes an index into this array: 0 is the continue popup, 1 is shown when a
    /// continue can't be afforded, 2 is the first-death tip and 3 is the carrot shop. OnBackClick
    /// tests indices 0 and 2, so the order matters.
    /// </summary>
    public RectTransform[] popups;
    public RectTransform continuePopup;
    public RectTransform getCarrotsPopup;
    public RectTransform firstDeathPopup;
    public RectTransform carrotShopPopup;  
    public Text multiplierText;
    public Text scoreText;
    public Text carrotsText;
    public Animator carrotIcon;
    public Image carrotIconSprite;
    public Text[] continueTimers;
    public Text[] continuePriceTexts;
    /// <summary>
    /// ShowContinuePopup hides the disabled variants and shows these unless an ad continue was
    /// already used. OnWatchedVideoCallback shows the disabled variants once the ad returns a
    /// result.
    /// </summary>
    public GameObject[] videoAdButtons;
    public GameObject[] videoAdDisabledButtons;
    public GameObject carrotShopVideoAdDisabledButton;
    public RectTransform carrotShopNoInternetPopup;
    public Image musicMuteIndicator;
    public Image sfxMuteIndicator;
    public GameObject replayKitStartButton;
    public GameObject replayKitStopButton;





    [SerializeField]
    private Text continueText;
    public GameObject scoreContainer;
    public RectTransform carrotsTarget;

    public AnimationClip pauseMenuHideAnimation;
    public GameObject[] noPromoElements;
    public GameObject[] chineseNewYearElements;
    public GameObject[] easterElements;
    /// <summary>
    /// Set true by ShowPopup and false by HidePopup and DisablePopups.
    /// </summary>
    private bool isPopupActive = false;

    public RectTransform inputBlocker;

    private Vector3 _carrotsCounterPosition;


    /* PROPERTIES */
    [HideInInspector]
    public string Name { get { return gameObject.name; } }
    public bool IsPopupActive { get { return isPopupActive; } }

    
    /// <summary>
    /// Returns the screen coordinates of the bonus carrots target.
    /// </summary>
    public Vector3 CarrotsCounterPosition
    {
        get
        {
            // The target only gives a position while it is active in the hierarchy.
            if (carrotsTarget != null && carrotsTarget.gameObject.activeInHierarchy)
                return carrotsTarget.transform.position;

            // When the target is missing or inactive, the fixed point (5000, 5000, 0) is returned
            // instead.
            return new Vector3(5000f, 5000f, 0f);
        }
    }




    /* PUBLIC METHODS */
    /// <summary>
    /// Called when the back button of the device is pressed.
    /// </summary>
    public void OnBackClick()
    {
        // close popup as its own button does: the tip resumes the game, the continue popup ends
        // the round, and the get-carrots popup and the carrot shop (whose close buttons do the
        // same) return to the continue popup
        if (isPopupActive == true)
        {
            if (popups[0].gameObject.activeSelf)
                OnCancelContinue();
            else if (popups[2].gameObject.activeSelf)
                CloseFirstDeathPopup();
            else
                OnCloseGetCarrotsPopup();
        }
        // resume game
        else if (GameManager.Instance.isPaused)
            OnResumeClick();
        // pause game
        else
            OnPauseClick();
    }


    public void Show()
    {
        UIManager.Instance.ActiveUI = this;

        gameObject.SetActive(true);
        
        // Clears any popup left from an earlier round and resets isPopupActive, so OnBackClick
        // doesn't route to a stale popup.
        DisablePopups();

        // The HUD starts on the run total, and the continue popup later switches this text to the
        // wallet balance.
        carrotsText.text = "+" + GameManager.Instance.carrotsCollected;
        carrotIconSprite.sprite = WorldManager.Instance.currencyIcon;

        // Each promo group follows its MonetizationManager flag, so several groups can be visible
        // at once.
        foreach (GameObject element in noPromoElements)
        {
            element.SetActive(MonetizationManager.noPromo);
        }

        foreach (GameObject element in chineseNewYearElements)
        {
            element.SetActive(MonetizationManager.isChineseNewYearPromo);
        }

        foreach (GameObject element in easterElements)
        {
            element.SetActive(MonetizationManager.isEasterPromo);
        }

        // Only Idle, Show and Hide are cleared, so a pending ShowPopup or HidePopup trigger can
        // survive this call.
        ResetTriggers();
        animator.SetTrigger("Show");
    }


    /// <summary>
    /// The UI Manager reference is cleared only when it points at a UI with this object's name, and
    /// this happens even if the object is already inactive.
    /// </summary>
    public void Hide(bool immediately = false)
    {
        // deactivate reference in UI Manager
        if (UIManager.Instance.ActiveUI != null && UIManager.Instance.ActiveUI.Name == Name)
            UIManager.Instance.ActiveUI = null;

        // already inactive
        if (!gameObject.activeSelf)
            return;
        
        if (immediately)
            gameObject.SetActive(false);
        else
        {
            ResetTriggers();
            animator.SetTrigger("Hide");
        }
    }


    /// <summary>
    /// OnClick event of the pause button.
    /// </summary>
    public void OnPauseClick()
    {
        // Player control is turned off before pausing, and OnResumeClick turns it back on.
        GameManager.Instance.player.isControllable = false;

        GameManager.Instance.Pause(true);
            
        // hide or show the music mute indicator
        musicMuteIndicator.gameObject.SetActive(MusicManager.Instance.IsMuted);

        // hide or show the sfx mute indicator
        sfxMuteIndicator.gameObject.SetActive(SfxManager.Instance.IsMuted);

        pauseMenu.SetTrigger("Show");
    }


    public void OnResumeClick()
    {
        GameManager.Instance.player.isControllable = true;
        GameManager.Instance.player.Unsquash();

        GameManager.Instance.Pause(false);
        pauseMenu.SetTrigger("Hide");
    }




    /// <summary>
    /// The indicator ends up matching the state after the toggle, which is visible exactly when the
    /// music is muted.
    /// </summary>
    public void ToggleMusicMute()
    {
        if (MusicManager.Instance.IsMuted)
        {
            MusicManager.Instance.UnMuteMusic();
            musicMuteIndicator.gameObject.SetActive(false);
        }
        else
        {
            MusicManager.Instance.MuteMusic();
            musicMuteIndicator.gameObject.SetActive(true);
        }
    }

    public void ToggleSfxMute()
    {
        if (SfxManager.Instance.IsMuted)
        {
            SfxManager.Instance.UnMuteSfx();
            sfxMuteIndicator.gameObject.SetActive(false);
        }
        else
        {
            SfxManager.Instance.MuteSfx();
            sfxMuteIndicator.gameObject.SetActive(true);
        }
    }


    public void OnReplayKitStartClick()
    {
    }

    
    public void OnReplayKitStopClick()
    {
    }



    /// <summary>
    /// Show the popup that offers the continue option.
    /// </summary>
    public void ShowContinuePopup(bool watchedAd)
    {
        foreach (GameObject button in videoAdDisabledButtons)
        {
            button.SetActive(false);
        }

        // After an ad continue has been used, the video buttons are hidden so only the paid
        // continue is offered; until then they are shown.
        foreach (GameObject button in videoAdButtons)
        {
            button.SetActive(!watchedAd);
        }

        // The price is recomputed before the texts read continuePrice, so every copy shows the new
        // value.
        GameManager.Instance.SetContinuePrice();

        foreach (Text text in continuePriceTexts)
        {
            text.text = GameManager.Instance.continuePrice.ToString();
        }

        // The countdown is started by its string name, so the
        // StopCoroutine("ContinueTimer_Coroutine") calls elsewhere can stop it.
        StartCoroutine("ContinueTimer_Coroutine");
        
        // While the popup is up, the text shows the wallet balance so the player can compare it
        // with the price.
        carrotsText.text = PlayerDataManager.Instance.Carrots.ToString();

        ShowPopup(0);
    }


    /// <summary>
    /// Reopens the continue popup and then stops the countdown that ShowContinuePopup just started,
    /// so the popup waits with blank timer texts.
    /// </summary>
    public void OnCloseGetCarrotsPopup()
    {
        ShowContinuePopup(GameManager.Instance.watchedAdToContinue);
        StopCoroutine("ContinueTimer_Coroutine");

        foreach (Text text in continueTimers)
        {
            text.text = "";
        }
    }


    public void ShowFirstDeathPopup()
    {
        StartCoroutine(ShowFirstDeathPopup_Coroutine());
    }


    /// <summary>
    /// The flag is set when the tip appears, not when it is closed.
    /// </summary>
    private IEnumerator ShowFirstDeathPopup_Coroutine()
    {
        yield return new WaitForSeconds(0.1f);

        GameManager.Instance.Pause(true);

        PlayerDataManager.Instance.ShowedFirstDeathPopup = true;
        ShowPopup(2);
    }


    public void CloseFirstDeathPopup()
    {
        GameManager.Instance.Pause(false);
        HidePopup();
    }


    /// <summary>
    /// Tweens in a popup.
    /// </summary>
    private void ShowPopup(int popupIndex)
    {
        // Every popup is hidden first, so only one is ever shown. A null slot leaves all of them
        // hidden and isPopupActive unchanged.
        foreach (RectTransform popup in popups)
        {
            popup.gameObject.SetActive(false);
        }

        if (popups[popupIndex] == null)
            return;

        popups[popupIndex].gameObject.SetActive(true);
        inGamePopups.gameObject.SetActive(true);

        ResetTriggers();
        animator.SetTrigger("ShowPopup");
        
        isPopupActive = true;
    }


    /// <summary>
    /// Tweens out the popup.
    /// </summary>
    public void HidePopup()
    {
        // Only the trigger and the flag change here, and the popup GameObjects stay active until
        // DisablePopups or the next ShowPopup.
        ResetTriggers();
        animator.SetTrigger("HidePopup");
                
        isPopupActive = false;
    }


    /// <summary>
    /// Called when a player has pressed a button to continue in exchange for carrots.
    /// </summary>
    public void OnBuyContinueClick()
    {
        // The countdown is stopped first so it can't call OnGameOver while the player is in the
        // shop or after a paid continue.
        StopCoroutine("ContinueTimer_Coroutine");
        foreach (Text text in continueTimers)
        {
            text.text = "";
        }

        // For example, with a price of 50 and a balance of 30, the carrot popup is offered. With a
        // balance of 80, the game continues and the balance drops to 30.
        int carrots = GameManager.Instance.continuePrice;

        // cannot afford
        if (PlayerDataManager.Instance.Carrots < carrots)
        {
            // The balance is shown with an animated icon before the carrot popup appears.
            UpdateCarrotsText(true);

            // offer the carrot shop
            ShowPopup(1);
            
            return;
        }
        // can afford
        else
        {
            GameManager.Instance.Continue(false);

            PlayerDataManager.Instance.Carrots -= carrots;

            // send an analytics event
            AnalyticsManager.Instance.CarrotsSpent(carrots, "continue");

            // Switches the text back from the wallet balance to the run total.
            carrotsText.text = "+" + GameManager.Instance.carrotsCollected;

            HidePopup();
        }
    }

    
    public void OnWatchVideoClick()
    {
        // The countdown must stop here, or it would end the game while the ad is playing.
        StopCoroutine("ContinueTimer_Coroutine");
        foreach (Text text in continueTimers)
        {
            text.text = "";
        }

        GameManager.Instance.MuteAudioForAds();
        MonetizationManager.Instance.ShowRewardedVideoAd(OnWatchedVideoCallback, MonetizationManager.RewardedAdId.CONTINUE);
    }


    public void OnWatchedVideoCallback(MonetizationManager.AdResult result)
    {
        // Audio is restored for every result. On Failed or Skipped the continue popup stays open
        // with its countdown stopped, and the player must choose again.
        GameManager.Instance.UnMuteAudioForAds();

        foreach (GameObject button in videoAdDisabledButtons)
        {
            button.SetActive(true);
        }

        switch (result)
        {
            case MonetizationManager.AdResult.Finished:
                // Passing true marks this continue as ad-paid, and the buy path passes false.
                GameManager.Instance.Continue(true);
                carrotsText.text = "+" + GameManager.Instance.carrotsCollected;
                HidePopup();

                // send an analytics event
                AnalyticsManager.Instance.VideoAdWatched("continue");

                break;

            case MonetizationManager.AdResult.Failed:
                break;

            case MonetizationManager.AdResult.Skipped:
                break;
        }

    }


    private IEnumerator ContinueTimer_Coroutine()
    {
        // Counts 5 down to 0, one second per step, so 0 shows after five seconds and OnGameOver
        // runs one second after that.
        for (int i = 5; i >= 0; i--)
        {
            foreach (Text text in continueTimers)
            {
                text.text = i.ToString();
            }

            yield return new WaitForSeconds(1f);
        }

        GameManager.Instance.OnGameOver();
    }


    /// <summary>
    /// Called when the player cancels from the continue popup.
    /// </summary>
    public void OnCancelContinue()
    {
        // The timer is stopped before OnGameOver, so the coroutine can't call it a second time
        // later.
        StopCoroutine("ContinueTimer_Coroutine");
        foreach (Text text in continueTimers)
        {
            text.text = "";
        }

        DisablePopups();
        GameManager.Instance.OnGameOver();
    }

    
    /// <summary>
    /// Enable input for ui's animations.
    /// </summary>
    public void EnableInput()
    {
        inputBlocker.gameObject.SetActive(false);
    }


    /// <summary>
    /// Disable input for ui's animations.
    /// </summary>
    public void DisableInput()
    {
        inputBlocker.gameObject.SetActive(true);
    }

    
    /// <summary>
    /// Disable UI.
    /// </summary>
    public void Disable()
    {
        gameObject.SetActive(false);
    }


    public void DisablePopups()
    {
        inGamePopups.gameObject.SetActive(false);

        foreach (RectTransform popup in popups)
        {
            popup.gameObject.SetActive(false);
        }

        isPopupActive = false;
    }


    /// <summary>
    /// A call without arguments resolves to the parameterless overload below it. Passing a bool
    /// selects this overload, which shows the wallet balance and animates only when asked.
    /// </summary>
    public void UpdateCarrotsText(bool animate = false)
    {
        carrotsText.text = PlayerDataManager.Instance.Carrots.ToString();

        if (animate)
            carrotIcon.SetTrigger("Animate");
    }


    /// <summary>
    /// Shows the run total and always animates the icon.
    /// </summary>
    public void UpdateCarrotsText()
    {
        carrotsText.text = "+" + GameManager.Instance.carrotsCollected;

        carrotIcon.SetTrigger("Animate");
    }


    public void ShowCarrotShopPopup()
    {
        // Hidden when the shop opens and shown again by VideoAdForCarrotsCallback.
        carrotShopVideoAdDisabledButton.SetActive(false);

        // The no-internet overlay appears when the device is offline or the IAP store controller
        // or extension provider is null.
        if (Application.internetReachability == NetworkReachability.NotReachable || UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.StoreController == null || UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.ExtensionProvider == null)
        {
            carrotShopNoInternetPopup.gameObject.SetActive(true);
        }
        else
        {
            carrotShopNoInternetPopup.gameObject.SetActive(false);
        }

        ShowPopup(3);
    }


    public void OnCloseCarrotShopPopup()
    {
        ShowContinuePopup(GameManager.Instance.watchedAdToContinue);
        StopCoroutine("ContinueTimer_Coroutine");

        foreach (Text text in continueTimers)
        {
            text.text = "";
        }
    }

    
    /// <summary>
    /// Called when the player has requested to get free carrots from a video ad.
    /// </summary>
    public void OnWatchVideoAdForCarrots()
    {
        GameManager.Instance.MuteAudioForAds();
        MonetizationManager.Instance.ShowRewardedVideoAd(VideoAdForCarrotsCallback, MonetizationManager.RewardedAdId.FREECARROTS);
    }
    
    /// <summary>
    /// Event handler for the rewarded video ad in the carrot shop.
    /// </summary>
    public void VideoAdForCarrotsCallback(MonetizationManager.AdResult result)
    {
        GameManager.Instance.UnMuteAudioForAds();

        carrotShopVideoAdDisabledButton.SetActive(true);

        switch (result)
        {
            case MonetizationManager.AdResult.Finished:

                // A finished ad adds 100 carrots both to the wallet and to the run's ad tally, and
                // the data is saved right away.
                PlayerDataManager.Instance.Carrots += 100;
                GameManager.Instance.carrotsGainedFromVideoAds += 100;
                PlayerDataManager.Instance.SaveData();

                // send analytics event
                AnalyticsManager.Instance.CarrotsEarned(100, "unityad");
                AnalyticsManager.Instance.VideoAdWatched("carrots");

                break;

            case MonetizationManager.AdResult.Failed:
                break;

            case MonetizationManager.AdResult.Skipped:
                break;
        }

        // The balance is redrawn for every result, but the icon animates only on Finished.
        UpdateCarrotsText(result == MonetizationManager.AdResult.Finished);
    }




    public void OnCarrotsPurchased(int amountPurchased)
    {
        // Only the run tally and the shown balance change here, and the wallet itself isn't
        // touched.
        GameManager.Instance.carrotsPurchased += amountPurchased;

        UpdateCarrotsText(true);
    }
    



    

    /* PRIVATE METHODS */
    private void ResetTriggers()
    {
        // Skipped while the object is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy)
            return;
        animator.ResetTrigger("Idle");
        animator.ResetTrigger("Show");
        animator.ResetTrigger("Hide");
    }


    // Use this for initialization
    void Awake()
    {
        instance = this;

        // Replaces any sprite reference assigned in the inspector with the Image on carrotIcon,
        // which Show then gives the currency icon.
        carrotIconSprite = carrotIcon.gameObject.GetComponent<Image>();
    }
}
