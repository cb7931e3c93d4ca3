/*
 * Runs the main menu panel. Show and hide happen through Animator triggers. Each show refreshes
 * the carrot count, boost buttons, attention animations and promo elements from PlayerDataManager
 * and MonetizationManager. It keeps at most one popup open, tracked by isPopupActive. It also
 * handles buying the trajectory and headstart boosts with carrots or a rewarded ad, and claiming
 * the gift. Every SetTrigger call is preceded by ResetTriggers, so an unconsumed trigger from an
 * earlier request cannot fire later. Show registers the panel as UIManager's ActiveUI, and Hide
 * clears that registration by comparing names.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUIController : MonoBehaviour, IUIController
{
    /// <summary>
    /// Assigned in Awake with no duplicate check, so the last instance to wake is the one other
    /// code reaches.
    /// </summary>
    public static MainMenuUIController Instance;

    [Header("References")]
    public Animator animator; // The component that takes care of the panel animations
    /// <summary>
    /// Blocking while its GameObject is active: DisableInput activates it and EnableInput
    /// deactivates it.
    /// </summary>
    public RectTransform inputBlocker; // In some animations if the user touches the screen some buttons are pressed - with this we block the input until the screen is ready
    public Text carrotsText;

    public Animator carrotIcon; // Used for animating the carrot icon

    public RectTransform mainMenuPopups;
    /// <summary>
    /// Every entry is deactivated before any popup is shown and in DisablePopups, so only the
    /// requested popup stays visible.
    /// </summary>
    public RectTransform[] popups;

    public TrajectoryPopupController trajectoryPopup;
    public HeadstartPopupController headstartPopup;
    public EasterPopupController easterPopup;
    public RectTransform getCarrotsPopup;
    public RectTransform powerupAlreadyActivatedPopup;
    public GiftPopupController giftPopup;

    public GameObject exitGamePopup;

    // Boosts
    public GameObject trajectoryBoost; // Used for reference in a few spots - this GameObject is essentially the entire Trajectory Boost UI
    public GameObject headstartBoost; // Used for reference in a few spots - this GameObject is essentially the entire Headstart Boost UI

    // Page selector animation references
    public Animator gachaponIcon;
    public Animator bunniesIcon;

    // Gifting
    public GameObject rewardsButton;

    // Easter Event
    public GameObject easterPromoButton;

    // Objects that appear according to each promo's card
    public GameObject[] noPromoElements;
    public GameObject[] chineseNewYearElements;
    public GameObject[] easterElements;

    [SerializeField] private Text giftPopupTitle;

    /// <summary>
    /// Decides what OnBackClick does. ShowPopup sets it true, and HidePopup and DisablePopups set
    /// it false.
    /// </summary>
    private bool isPopupActive = false;


    [HideInInspector]
    public string Name { get { return this.gameObject.name; } }


    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Localize();
    }

    private void Localize()
    {
        // The "_" in the localized text is replaced with 100, the amount OnGiftConfirm adds, and
        // the localized exclamation mark is appended.
        giftPopupTitle.text = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.NumCarrots).Replace("_", "100")
            + LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.ExclamationMark);
    }

    /// <summary>
    /// Show UI as usual
    /// </summary>
    public void Show()
    {
        // Only Show registers the panel with UIManager. After ShowSlide, ActiveUI keeps whatever
        // it held before.
        UIManager.Instance.ActiveUI = this;

        PrepareToShow();

        animator.SetTrigger("Show");
    }

    /// <summary>
    /// Show UI with animation from side
    /// </summary>
    public void ShowSlide()
    {
        PrepareToShow();
        animator.SetTrigger("ShowSlide");
    }

    /// <summary>
    /// Do preparations before the animations play out
    /// </summary>
    private void PrepareToShow()
    {
        // Make sure the GameObject is active
        this.gameObject.SetActive(true);

        // Deactivate any active popups (like boost buying popups, exit game popup, etc)
        DisablePopups();

        //Update carrots count from persistent data
        carrotsText.text = PlayerDataManager.Instance.Carrots.ToString();

        // Check if owns and variables and update UI accordingly
        trajectoryBoost.SetActive(PlayerDataManager.Instance.UnlockedTrajectoryBoost);
        // Both boost GameObjects are hidden until the matching unlock flag is set.
        headstartBoost.SetActive(PlayerDataManager.Instance.UnlockedHeadstartBoost);

        // Enable/disable carrot boost buttons buyng animators
        trajectoryBoost.GetComponent<Animator>().enabled = PlayerDataManager.Instance.UnlockedTrajectoryBoost && (PlayerDataManager.Instance.RoundsPlayed == 1);
        // The trajectory attention animation plays only when RoundsPlayed is exactly 1, while the
        // headstart one plays whenever that boost is unlocked.
        headstartBoost.GetComponent<Animator>().enabled = PlayerDataManager.Instance.UnlockedHeadstartBoost;


        // Get attention to featured page selections
        if (!PlayerDataManager.Instance.GachaponIconPressed || !PlayerDataManager.Instance.GachaponTried)
            gachaponIcon.SetTrigger("Animate"); // Get attention to gachapon only if player hasn't tried it out
        // Needs both flags true to stay quiet: if either GachaponIconPressed or GachaponTried is
        // false, the icon animates.
        if (PlayerDataManager.Instance.NewBunniesAvailable)
            bunniesIcon.SetTrigger("Animate"); // Get attention to bunnies only if new bunnies available

        // Make sure certain UI elements appear according to which special promo is enabled
        foreach (GameObject element in noPromoElements)
            element.SetActive(MonetizationManager.noPromo);
        // With the current flags (Easter true, Chinese New Year false), only easterElements end up
        // active, because noPromo is false.
        foreach (GameObject element in chineseNewYearElements)
            element.SetActive(MonetizationManager.isChineseNewYearPromo);
        foreach (GameObject element in easterElements)
            element.SetActive(MonetizationManager.isEasterPromo);

        // This button is only ever switched off here, so once the Easter bunny is owned it stays
        // hidden on every show.
        if (PlayerDataManager.Instance.GetBunnyOwnership(BunniesManager.BunnyId.EASTERBUNNY))
            easterPromoButton.SetActive(false);


        // Make sure there aren't any past animations playing
        ResetTriggers();
    }


    /// <summary>
    /// Hide the UI as usual
    /// </summary>
    public void Hide(bool immediately = false)
    {
        // UI Management window check - Clear reference to this UI window if it's is active
        if (UIManager.Instance.ActiveUI != null && UIManager.Instance.ActiveUI.Name == Name)
            UIManager.Instance.ActiveUI = null;


        // Don't perform any more operations if the UI is already disabled
        if (!gameObject.activeSelf)
            return;


        // If "immediately" param is passed, the UI gets disabled immediately
        if (immediately)
            Disable();
        else 
        {
            // Make sure there aren't any past animations playing
            ResetTriggers();

            // Unlike the immediate path, the GameObject stays active here. ActiveUI was already
            // cleared above, even when the panel turns out to be inactive.
            animator.SetTrigger("Hide");
        }
    }

    /// <summary>
    /// Hide the UI with animation to the side
    /// </summary>
    public void HideSlide()
    {
        // Don't perform any more operations if the UI is already disabled
        if (!gameObject.activeSelf)
            return;


        // Make sure there aren't any past animations playing
        ResetTriggers();

        // Play the animation
        animator.SetTrigger("HideSlide");
    }

    public void OnBackClick()
    {
        // The back button closes the open popup first. Only when no popup is open does it offer to
        // quit.
        if (isPopupActive)
            HidePopup();
        else
            ShowPopup(exitGamePopup);
    }




    /// <summary>
    /// Closes every popup in popups first. Some popup names then get extra setup, and an
    /// already-active boost redirects to a different popup. Finally it activates the popup and the
    /// mainMenuPopups container and plays the ShowPopup animation.
    /// </summary>
    public void ShowPopup(GameObject popup)
    {
        // Before the popup shows, make sure all other popups are closed
        foreach (RectTransform popupRectTransform in popups)
            popupRectTransform.gameObject.SetActive(false);


        // Special configurations
        switch (popup.name)
        {
            case "TrajectoryPopup":
                // If the boost is already on for the run, the player gets the already-activated
                // popup instead. Return stops the original popup from opening after the recursive
                // call.
                if (GameManager.Instance.IsTrajectoryActivated)
                {
                    // The HidePopup trigger set here is cleared again by ResetTriggers inside the
                    // recursive ShowPopup, so only ShowPopup stays set and isPopupActive ends
                    // true.
                    HidePopup();
                    ShowPopup(powerupAlreadyActivatedPopup.gameObject);

                    return;
                } 
                else
                    trajectoryPopup.Reset();
                break;
            case "HeadstartPopup":
                if (GameManager.Instance.IsHeadStartActivated)
                {
                    HidePopup();
                    ShowPopup(powerupAlreadyActivatedPopup.gameObject);

                    return;
                }
                else
                    headstartPopup.Reset();
                break;

            case "EasterPopup":
                easterPopup.Show();
                break;

            case "GiftPopup":
                break;

            case "QuitGamePopup":
                break;
        }


        if (popup == null)
            return;

        // Show the actual requested popup
        popup.gameObject.SetActive(true);


        // The container must be active for any popup inside it to be visible. DisablePopups is
        // what turns it off again.
        mainMenuPopups.gameObject.SetActive(true);


        // Either way plays the appear popup animation
        ResetTriggers();
        animator.SetTrigger("ShowPopup");


        isPopupActive = true;
    }

    /// <summary>
    /// Only plays the hide animation and clears the flag. The popup GameObjects stay active until
    /// DisablePopups or the next ShowPopup deactivates them.
    /// </summary>
    public void HidePopup()
    {
        ResetTriggers();
        animator.SetTrigger("HidePopup");


        isPopupActive = false;
    }

    public void OnBuyTrajectoryWithCarrots()
    {
        // For example, with 40 carrots and a price of 50, the player is sent to the get-carrots
        // popup and nothing is deducted.
        if (PlayerDataManager.Instance.Carrots < GameManager.Instance.TRAJECTORY_PRICE)
        {
            HidePopup();
            ShowPopup(getCarrotsPopup.gameObject);

            return;
        }


        // The price is deducted before the analytics event, the text refresh and the unlock, so
        // the shown count already excludes it.
        PlayerDataManager.Instance.Carrots -= GameManager.Instance.TRAJECTORY_PRICE;
        AnalyticsManager.Instance.CarrotsSpent(GameManager.Instance.TRAJECTORY_PRICE, "trajectory");

        UpdateCarrotsText(true);

        UnlockTrajectoryBoost();
        HidePopup();
    }

    private void UnlockTrajectoryBoost()
    {
        // Disabling the Animator freezes the transform wherever the animation left it, so the
        // rotation is reset to identity afterwards. Both the carrot path and the ad path go
        // through this method.
        trajectoryBoost.GetComponent<Animator>().enabled = false;
        trajectoryBoost.transform.localRotation = Quaternion.identity;

        GameManager.Instance.OnTrajectoryBoostPurchased();
    }

    public void OnWatchAdForTrajectory()
    {
        // Audio is muted before the ad. Each ad callback unmutes it first, whatever the result.
        GameManager.Instance.MuteAudioForAds();
        MonetizationManager.Instance.ShowRewardedVideoAd(WatchAdForTrajectory_Callback, MonetizationManager.RewardedAdId.TRAJECTORY);
    }
    public void WatchAdForTrajectory_Callback(MonetizationManager.AdResult result)
    {
        GameManager.Instance.UnMuteAudioForAds();

        switch (result)
        {
            case MonetizationManager.AdResult.Finished:
                AnalyticsManager.Instance.VideoAdWatched("Trajectory");
                
                // Both buttons are hidden after a finished ad, so it cannot be claimed twice from
                // this popup.
                trajectoryPopup.videoAdButton.SetActive(false);
                trajectoryPopup.disabledVideoAdButton.SetActive(false);

                UnlockTrajectoryBoost();
                HidePopup();
                break;
            case MonetizationManager.AdResult.Failed:
                // A failed or skipped ad swaps in the disabled button and grants nothing, and the
                // popup stays open.
                trajectoryPopup.videoAdButton.SetActive(false);
                trajectoryPopup.disabledVideoAdButton.SetActive(true);
                break;
            case MonetizationManager.AdResult.Skipped:
                trajectoryPopup.videoAdButton.SetActive(false);
                trajectoryPopup.disabledVideoAdButton.SetActive(true);
                break;
        }
    }




    public void OnBuyHeadstartWithCarrots()
    {
        // Mirrors OnBuyTrajectoryWithCarrots, using HEADSTART_PRICE.
        if (PlayerDataManager.Instance.Carrots < GameManager.Instance.HEADSTART_PRICE)
        {
            HidePopup();
            ShowPopup(getCarrotsPopup.gameObject);

            return;
        }


        PlayerDataManager.Instance.Carrots -= GameManager.Instance.HEADSTART_PRICE;
        AnalyticsManager.Instance.CarrotsSpent(GameManager.Instance.HEADSTART_PRICE, "headstart");

        UpdateCarrotsText(true);

        UnlockHeadstart();
        HidePopup();
    }

    private void UnlockHeadstart()
    {
        // Stops the attention animation and straightens the button, as UnlockTrajectoryBoost does.
        headstartBoost.GetComponent<Animator>().enabled = false;
        headstartBoost.transform.localRotation = Quaternion.identity;

        GameManager.Instance.OnHeadStartBoostPurchased();
    }

    public void OnWatchAdForHeadstart()
    {
        GameManager.Instance.MuteAudioForAds();
        MonetizationManager.Instance.ShowRewardedVideoAd(WatchAdForHeadstart_Callback, MonetizationManager.RewardedAdId.HEADSTART);
    }
    public void WatchAdForHeadstart_Callback(MonetizationManager.AdResult result)
    {
        // Same flow as the trajectory ad callback, applied to the headstart popup.
        GameManager.Instance.UnMuteAudioForAds();

        switch (result)
        {
            case MonetizationManager.AdResult.Finished:
                AnalyticsManager.Instance.VideoAdWatched("Headstart");

                headstartPopup.videoAdButton.SetActive(false);
                headstartPopup.disabledVideoAdButton.SetActive(false);

                UnlockHeadstart();
                HidePopup();
                break;
            case MonetizationManager.AdResult.Failed:
                headstartPopup.videoAdButton.SetActive(false);
                headstartPopup.disabledVideoAdButton.SetActive(true);
                break;
            case MonetizationManager.AdResult.Skipped:
                headstartPopup.videoAdButton.SetActive(false);
                headstartPopup.disabledVideoAdButton.SetActive(true);
                break;
        }
    }



    public void EnableInput()
    {
        inputBlocker.gameObject.SetActive(false);
    }

    public void DisableInput()
    {
        inputBlocker.gameObject.SetActive(true);
    }



    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void DisablePopups()
    {
        // Closes everything at once with no animation. PrepareToShow relies on this so the panel
        // always appears with no popup open.
        mainMenuPopups.gameObject.SetActive(false);

        foreach (RectTransform popup in popups)
            popup.gameObject.SetActive(false);

        isPopupActive = false;
    }




    public void OnGachaponClick()
    {
        // Opens the bunnies UI and then switches it to panel 1.
        UIManager.Instance.ShowBunniesUI(false);
        UIManager.Instance.bunniesUI.ShowPanel(1);

        // Once set, this flag is never cleared here, which lets PrepareToShow stop the gachapon
        // attention animation after the gachapon has also been tried.
        if (!PlayerDataManager.Instance.GachaponIconPressed)
            PlayerDataManager.Instance.GachaponIconPressed = true;
    }


    public void OnGiftButtonClick(GameObject popup)
    {
        // The gift popup is reset before it is shown, and its box animation is then started with
        // false.
        giftPopup.Reset();
        ShowPopup(popup);

        giftPopup.AnimateGiftBox(false);
    }
    public void OnGiftConfirm()
    {
        // Adds the same 100 that the localized title in Localize shows. It records the claim count
        // and the local claim time, and marks the gift as not ready.
        PlayerDataManager.Instance.Carrots += 100;
        PlayerDataManager.Instance.NumberOfGiftBoxesClaimed++;
        PlayerDataManager.Instance.LastTimeGiftBoxWasClaimed = System.DateTime.Now;

        giftPopup.Reset();
        giftPopup.AnimateGiftBox(false); // Reset gift box
        GiftManager.Instance.SetGiftReady(false);


        AnalyticsManager.Instance.CarrotsEarned(100, "gift");

        UpdateCarrotsText(true);

        HidePopup();
    }

    public void OnWatchAdForGift()
    {
        GameManager.Instance.MuteAudioForAds();
        MonetizationManager.Instance.ShowRewardedVideoAd(WatchAdForGift_Callback, MonetizationManager.RewardedAdId.GIFT);
    }
    public void WatchAdForGift_Callback(MonetizationManager.AdResult result)
    {
        GameManager.Instance.UnMuteAudioForAds();

        switch (result)
        {
            case MonetizationManager.AdResult.Finished:
                // Adds 100 here without calling HidePopup, so the popup stays open and
                // OnGiftConfirm can still add its own 100.
                PlayerDataManager.Instance.Carrots += 100;



                AnalyticsManager.Instance.CarrotsEarned(200, "gift with ad"); // Special tag


                // Passing true plays the ad version of the box animation, and the doubled
                // indicator is shown next to it.
                giftPopup.AnimateGiftBox(true);
                giftPopup.doubledIndicator.SetTrigger("Show");


                giftPopup.videoAdButton.SetActive(false);
                giftPopup.disabledVideoAdButton.SetActive(false);


                GiftManager.Instance.SetGiftReady(false);

                break;
            case MonetizationManager.AdResult.Failed:
                // As with the other ads, a failed or skipped ad only swaps in the disabled ad
                // button.
                giftPopup.videoAdButton.SetActive(false);
                giftPopup.disabledVideoAdButton.SetActive(true);
                break;
            case MonetizationManager.AdResult.Skipped:
                giftPopup.videoAdButton.SetActive(false);
                giftPopup.disabledVideoAdButton.SetActive(true);
                break;
        }
    }


    public void UpdateCarrotsText(bool animate = false)
    {
        // Always reads the stored count rather than adjusting the text, so it stays correct after
        // any change. Passing true also bumps the carrot icon.
        carrotsText.text = PlayerDataManager.Instance.Carrots.ToString();
        if (animate)
            carrotIcon.SetTrigger("Animate");
    }


    /// <summary>
    /// A trigger stays set until the Animator consumes it, so every trigger this panel uses is
    /// cleared before a new one is set.
    /// </summary>
    private void ResetTriggers()
    {
        // The check is being done for the case where the GameObject is disabled -
        // In that case the Animator complains that "Animator is not playing an AnimatorController" when an animation takes place
        if (!gameObject.activeInHierarchy)
            return;

        animator.ResetTrigger("Idle");
        animator.ResetTrigger("Show");
        animator.ResetTrigger("ShowSlide");
        animator.ResetTrigger("Hide");
        animator.ResetTrigger("HideSlide");
        animator.ResetTrigger("ShowPopup");
        animator.ResetTrigger("HidePopup");
    }
}
