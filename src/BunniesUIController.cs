/*
 * Runs the bunny shop screen: tab panels, a purchase or info popup chosen by each
 * ShopBunnyController's category, carrot purchases, the rewarded-video gachapon and the follow-up
 * to store purchases. Every visual transition goes through the shared Animator: ResetTriggers
 * clears all named triggers, then one trigger is set. OnBunnyClick records pressedShopBunny, which
 * ShowPopup uses when called with no argument and which OnBuyBunnyClick and OnPurchaseCompleted
 * act on, so a bunny must be clicked before those run. didComeFromBingo locks the tabs and
 * suppresses popups while the screen is opened from bingo. isPopupActive decides whether the back
 * button closes a popup or leaves the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class BunniesUIController : MonoBehaviour, IUIController
{
    [Header("References")]
    public Animator animator;
    public Text carrotsText;
    public Animator carrotIcon;
    public RectTransform[] tabs_Enabled;
    public Button[] tabs_Disabled;
    public RectTransform[] panels;
    public RectTransform inputBlocker;
    public NewShopBunnyAnimationController newBunnyAnimation;

    [Header("Bunny Shop")]
    public ShopBunnyController[] shopBunnies;
    public Sprite hiddenSprite;

    [Header("Gachapon")]
    public GachaponController gachapon;
    public RectTransform gachaponPopup;
    public Button gachaponVideoAdButton;
    public Button gachaponDisabledVideoAdButton;

    [Header("Popup References")]
    public RectTransform shopPopupsContainer;
    /// <summary>
    /// Holds every popup that ShowPopup may target; all of them are hidden before one is shown.
    /// </summary>
    public RectTransform[] popups;
    public RectTransform shopBunnyPopup;
    public RectTransform getCarrotsPopup;
    public RectTransform mountainBunnyPopup;
    public RectTransform bingoBunnyPopup;
    public RectTransform noInternetPopup;
    public RectTransform sharePopup;
    public RectTransform premiumBunny1Popup;
    public RectTransform premiumBunny3Popup;
    public RectTransform premiumBunny4Popup;
    public RectTransform premiumBunny5Popup;
    public RectTransform premiumBunny6Popup;
    public RectTransform premiumBunny7Popup;
    public RectTransform premiumBunny8Popup;
    public RectTransform premiumBunny9Popup;
    public RectTransform premiumBunny13Popup;
    public RectTransform premiumBunny14Popup;
    public RectTransform premiumBunny15Popup;
    public RectTransform premiumBunny16Popup;
    public RectTransform premiumBunny17Popup;
    public RectTransform premiumBunny18Popup;
    public RectTransform premiumBunny19Popup;
    public Text shopBunnyPopupText;
    public Text shopBunnyPopupPrice;
    public Text mountainBunnyPopupNumber;
    public GameObject[] noPromoElements;
    public GameObject[] chineseNewYearElements;
    public GameObject[] easterElements;

    [Header("Parameters")]
    public Color32 disabledTabTint;

    ShopBunnyController pressedShopBunny;
    [SerializeField] Text unlockAtMountainText;
    [SerializeField] Text mountainNumberText;
    /// <summary>
    /// Set by ShowPopup and ShowSharePopup, and cleared by HidePopup and DisablePopups. OnBackClick
    /// reads it so that a popup is closed before the screen is left.
    /// </summary>
    bool isPopupActive;
    public bool didComeFromBingo;

    [HideInInspector]
    public string Name { get { return (gameObject.name); } }

    void Awake()
    {
        Localize();
    }

    void Localize()
    {
        // The only localization step here is hiding the mountain number text.
        mountainNumberText.gameObject.SetActive(false);
       
    }

    public void Show()
    {
        UIManager.Instance.ActiveUI = this;
        // The object is activated before ResetTriggers and the Show trigger, because ResetTriggers
        // does nothing while the object is inactive in the hierarchy.
        gameObject.SetActive(true);
        UpdateCarrotsText(false);
        DisablePopups();
        ShowPanel(0);
        shopPopupsContainer.gameObject.SetActive(false);
        newBunnyAnimation.Reset();
        gachapon.Reset();
        // The promo elements follow MonetizationManager's static flags each time the screen opens.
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
        ResetTriggers();
        animator.SetTrigger("Show");
        
        // Opening the screen clears the new-bunnies flag in player data.
        PlayerDataManager.Instance.NewBunniesAvailable = false;
    }

    public void Hide(bool immediately = false)
    {
        // Clears the active UI only when it is this screen, so hiding does not unregister another
        // screen that is already active.
        if (UIManager.Instance.ActiveUI != null && UIManager.Instance.ActiveUI.Name == Name)
        {
            UIManager.Instance.ActiveUI = null;
        }

        // If the object is already inactive, there is nothing to animate or disable.
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (immediately)
        {
            gameObject.SetActive(false);
        }
        else
        {
            ResetTriggers();
            gachapon.ball.HideBackground();
            animator.SetTrigger("Hide");
        }
    }

    public void OnShownFromBingo()
    {
        // ShowPanel runs first because it sets each tab's interactability; the loop below then
        // locks every tab, including the selected one.
        ShowPanel(3);
        ScrollToBottom();
        foreach (Button tab in tabs_Disabled)
        {
            tab.interactable = false;
        }
        didComeFromBingo = true;
    }

    public void OnReturnToBingoScreen()
    {
        foreach (Button tab in tabs_Disabled)
        {
            tab.interactable = true;
        }
        didComeFromBingo = false;
        // Hands back to the game-over screen, passing GameManager's new-highscore flag.
        UIManager.Instance.ShowGameOverUI(GameManager.Instance.isNewHighscore, false);
    }

    public void OnBackClick()
    {
        if (isPopupActive)
        {
            HidePopup();
        }
        else if (UIManager.Instance.ActiveUI.Name == Name)
        {
            if (didComeFromBingo)
            {
                OnReturnToBingoScreen();
            }
            else
            {
                UIManager.Instance.ShowMainMenuUI(true);
            }
        }
    }

    public void ScrollToBottom()
    {

        // A ScrollRect vertical position of 0 is the bottom. Panel 3 must carry a ScrollRect
        // component.
        panels[3].gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = 0.0f;
    }

    public void ShowPanel(int panelIndex)
    {
        switch (panelIndex)
        {
            case 0:
            case 2:
            case 3:
                // Panels 0, 2 and 3 list shop bunnies, so their states are refreshed. Panel 1 is
                // the gachapon.
                RefreshBunnyStates();
                break;
            case 1:
                gachapon.Reset();
                // Restores the gachapon popup and the active ad button, both of which
                // OnWatchedGachaponVideoCallback can hide.
                gachaponPopup.gameObject.SetActive(true);
                gachaponVideoAdButton.gameObject.SetActive(true);
                gachaponDisabledVideoAdButton.gameObject.SetActive(false);
                break;
        }

        // tabs_Enabled and tabs_Disabled must be at least as long as panels. The shown panel's
        // enabled-tab graphic appears and its tab button becomes non-interactable. For panelIndex
        // 1, only panels[1] stays active and every other tab button can be pressed.
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].gameObject.SetActive(i == panelIndex);
            tabs_Enabled[i].gameObject.SetActive(i == panelIndex);
            tabs_Disabled[i].interactable = i != panelIndex;
        }
        
    }

    public void DeselectShopBunnies()
    {
        foreach (ShopBunnyController bunny in shopBunnies)
        {
            bunny.IsSelected = false;
        }
    }

    public void RefreshBunnyStates()
    {
        foreach (ShopBunnyController bunny in shopBunnies)
        {
            bunny.ShowState();
        }
    }

    public void ShowPopup(ShopBunnyController shopBunny = null)
    {
        if (didComeFromBingo)
        {
            return;
        }

        // With no argument, the popup is built for the bunny last recorded by OnBunnyClick.
        if (shopBunny == null)
        {
            shopBunny = pressedShopBunny;
        }

        shopPopupsContainer.gameObject.SetActive(true);
        // Premium purchases need network reachability plus an initialized IAP store controller and
        // extension provider. If any of these is missing, premium categories open noInternetPopup
        // instead.
        bool hasNoInternet = Application.internetReachability == NetworkReachability.NotReachable
            || UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.StoreController == null
            || UnityEngine.Purchasing.IAPButton.IAPButtonStoreManager.Instance.ExtensionProvider == null;
        
        foreach (RectTransform popup in popups)
        {
            popup.gameObject.SetActive(false);
        }

        RectTransform targetPopup = null;

        switch (shopBunny.category)
        {
            // FREE and unlisted categories leave targetPopup null. The method then returns with
            // the container shown and every popup hidden, without touching the animator or
            // isPopupActive.
            case ShopBunnyController.Category.FREE:
                break;
            case ShopBunnyController.Category.SHOP:
                // With too few carrots, the get-carrots popup opens instead of the purchase
                // confirmation.
                if (PlayerDataManager.Instance.Carrots < shopBunny.carrotPrice)
                {
                    targetPopup = getCarrotsPopup;
                }
                else
                {
                    targetPopup = shopBunnyPopup;
                    // The "_" in the localized Buy_ text is replaced by the bunny name, and the
                    // localized question mark is appended.
                    shopBunnyPopupText.text = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.Buy_)
                        .Replace("_", pressedShopBunny.BunnyName) + LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.QuestionMark);
                    shopBunnyPopupPrice.text = shopBunny.carrotPrice.ToString();
                }
                break;
            case ShopBunnyController.Category.MOUNTAIN:
                targetPopup = mountainBunnyPopup;
                // Locked or secret mountain bunnies show "???" in place of their unlock mountain.
                if (shopBunny.locked || shopBunny.secret)
                {
                    unlockAtMountainText.text = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.UnlockAtMountain).Replace("_", "???");
                }
                else
                {
                    unlockAtMountainText.text = LocalizationDictionary.Instance.GetLocalizedElement(LocalizableElementId.UnlockAtMountain).Replace("_", shopBunny.mountainUnlockedAt.ToString());
                }
                break;
            case ShopBunnyController.Category.BINGO:
                targetPopup = bingoBunnyPopup;
                // For locked or secret bingo bunnies, the number text keeps whatever value was
                // last set.
                if (!shopBunny.locked && !shopBunny.secret)
                {
                    mountainBunnyPopupNumber.text = shopBunny.mountainUnlockedAt.ToString();
                }
               break;
            case ShopBunnyController.Category.PREMIUM1:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny1Popup;
                break;
            case ShopBunnyController.Category.PREMIUM3:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny3Popup;
                break;
            case ShopBunnyController.Category.PREMIUM4:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny4Popup;
                break;
            case ShopBunnyController.Category.PREMIUM5:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny5Popup;
                break;
            case ShopBunnyController.Category.PREMIUM6:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny6Popup;
                break;
            case ShopBunnyController.Category.PREMIUM7:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny7Popup;
                break;
            case ShopBunnyController.Category.PREMIUM8:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny8Popup;
                break;
            case ShopBunnyController.Category.PREMIUM9:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny9Popup;
                break;
            case ShopBunnyController.Category.PREMIUM13:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny13Popup;
                break;
            case ShopBunnyController.Category.PREMIUM14:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny14Popup;
                break;
            case ShopBunnyController.Category.PREMIUM15:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny15Popup;
                break;
            case ShopBunnyController.Category.PREMIUM16:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny16Popup;
                break;
            case ShopBunnyController.Category.PREMIUM17:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny17Popup;
                break;
            case ShopBunnyController.Category.PREMIUM18:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny18Popup;
                break;
            case ShopBunnyController.Category.PREMIUM19:
                targetPopup = hasNoInternet ? noInternetPopup : premiumBunny19Popup;
                break;
            default:
                break;
        }

        if (targetPopup == null)
        {
            return;
        }

        targetPopup.gameObject.SetActive(true);
        ResetTriggers();
        animator.SetTrigger("ShowPopup");
        isPopupActive = true;
    }

    void ShowSharePopup()
    {
        // Swaps the shop confirmation for the share popup before starting the snapshot share.
        shopBunnyPopup.gameObject.SetActive(false);
        sharePopup.gameObject.SetActive(true);
        ResetTriggers();
        animator.SetTrigger("ShowPopup");
        isPopupActive = true;
        NativeShareManager.Instance.TakeSnapshotAndShare();
    }

    public void HidePopup()
    {
        ResetTriggers();
        animator.SetTrigger("HidePopup");
        isPopupActive = false;
    }

    public void HideTopUI()
    {
        ResetTriggers();
        animator.SetTrigger("HideTopUI");
    }

    public void UnhideTopUI()
    {
        ResetTriggers();
        animator.SetTrigger("UnhideTopUI");
    }

    public void OnBunnyClick(ShopBunnyController bunny)
    {
        pressedShopBunny = bunny;
    }

    public void OnBuyBunnyClick()
    {
        // The carrot balance is checked again at the button press; with too few carrots, nothing
        // happens.
        if (PlayerDataManager.Instance.Carrots < pressedShopBunny.carrotPrice)
        {
            return;
        }

        // Carrots are deducted before ownership is granted. The bunny's tile is then refreshed and
        // selected before the celebration animation plays.
        PlayerDataManager.Instance.Carrots -= pressedShopBunny.carrotPrice;
        AnalyticsManager.Instance.CarrotsSpent(pressedShopBunny.carrotPrice, "bunny");
        PlayerDataManager.Instance.SetBunnyOwnership(pressedShopBunny.bunnyId, true);
        AnalyticsManager.Instance.BunnyPurchased(pressedShopBunny.BunnyName);
        pressedShopBunny.ShowState();
        pressedShopBunny.SelectBunny();
        // Uses the default argument, so the carrot icon's Animate trigger fires.
        UpdateCarrotsText();
        HidePopup();
        newBunnyAnimation.ShowPremiumBunny(pressedShopBunny.BunnyName, pressedShopBunny.bunnySprite.sprite);

    }

    public void OnGetCarrotsClick()
    {
        UIManager.Instance.ShowCarrotShopUI(false);
    }

    public void OnWatchGachaponVideoClick()
    {
        // Game audio is muted before the ad, and OnWatchedGachaponVideoCallback unmutes it
        // whatever the result.
        GameManager.Instance.MuteAudioForAds();
        MonetizationManager.Instance.ShowRewardedVideoAd(OnWatchedGachaponVideoCallback, MonetizationManager.RewardedAdId.GACHAPON);
    }

    public void OnWatchedGachaponVideoCallback(MonetizationManager.AdResult result)
    {
        GameManager.Instance.UnMuteAudioForAds();
        // The ad button is hidden for every result. Failed and Skipped show the disabled button in
        // its place, while Finished plays the gachapon instead.
        gachaponVideoAdButton.gameObject.SetActive(false);
        switch (result)
        {
            case MonetizationManager.AdResult.Finished:

                gachaponPopup.gameObject.SetActive(false);
                gachapon.PlayGachapon();
                // GachaponTried is written only while it is still false.
                if (!PlayerDataManager.Instance.GachaponTried)
                {
                    PlayerDataManager.Instance.GachaponTried = true;
                }

                AnalyticsManager.Instance.VideoAdWatched("gachapon");
                break;

            case MonetizationManager.AdResult.Failed:
                gachaponDisabledVideoAdButton.gameObject.SetActive(true);
                break;

            case MonetizationManager.AdResult.Skipped:
                gachaponDisabledVideoAdButton.gameObject.SetActive(true);
                break;
        }
    }

    public void OnGachaponComplete()
    {
        BunniesManager.BunnyId bunnyId = gachapon.bunnyId;
        Bunny bunny = gachapon.bunny;
        // Selects the bunny the gachapon produced, then hides the top UI and shows the overlay
        // with its name.
        BunniesManager.Instance.SelectBunny(bunnyId);
        HideTopUI();
        newBunnyAnimation.ShowGachaponUIOverlay(bunny.BunnyName);
        // Grants one round with the gachapon bunny.
        PlayerDataManager.Instance.GachaponBunnyRoundsLeft = 1;
        EnableInput();
    }

    public void OnGachaponTryClick()
    {
        gachapon.ball.HideBackground();
        GameManager.Instance.Play(false);
    }

    public void OnPurchaseCompleted()
    {
        HidePopup();
        RefreshBunnyStates();
        // The null check covers a purchase that completes with no bunny recorded by OnBunnyClick.
        // The bunny states are refreshed either way.
        if (pressedShopBunny != null)
        {
            pressedShopBunny.ShowState();
            pressedShopBunny.SelectBunny();
            newBunnyAnimation.ShowPremiumBunny(pressedShopBunny.BunnyName, pressedShopBunny.bunnySprite.sprite);
        }
    }

    public void LoadShopBunnies()
    {

    }

    public void UpdateCarrotsText(bool animate = true)
    {
        // Shows the current carrot balance read from PlayerDataManager.
        carrotsText.text = PlayerDataManager.Instance.Carrots.ToString();

        if (animate)
        {
            carrotIcon.SetTrigger("Animate");
        }
    }

    public void EnableInput()
    { 
        // inputBlocker is active while input is disabled, so EnableInput hides it and DisableInput
        // shows it.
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
        // Besides the container, only these three popups are switched off here; the premium, bingo
        // and share popups keep their own active state.
        shopPopupsContainer.gameObject.SetActive(false);
        mountainBunnyPopup.gameObject.SetActive(false);
        getCarrotsPopup.gameObject.SetActive(false);
        shopBunnyPopup.gameObject.SetActive(false);
        isPopupActive = false;
    }

    void ResetTriggers()
    {
        // Returns without touching the animator while this object is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // All seven triggers are cleared so that a trigger set earlier and not yet consumed cannot
        // fire after the new one.
        animator.ResetTrigger("Idle");
        animator.ResetTrigger("Show");
        animator.ResetTrigger("Hide");
        animator.ResetTrigger("ShowPopup");
        animator.ResetTrigger("HidePopup");
        animator.ResetTrigger("HideTopUI");
        animator.ResetTrigger("UnhideTopUI");
    }


}
