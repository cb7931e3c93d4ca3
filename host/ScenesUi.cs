// The game scene's UI: the screens under the canvas with the parts their code reaches by field,
// name or child, the static labels LocalizationManager localizes, and the animators' clip events.
// The screens start inactive and wake when first shown (the credits localize in Awake, after the
// dictionary has loaded); the bingo screen starts active, as it carries the card's system.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;
using BunnyId = BunniesManager.BunnyId;
using Category = ShopBunnyController.Category;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The scene's buttons: the click each one's OnClick makes (Type.Method and its
        /// argument, as the host's click names them), the object that holds it, and the disabled
        /// button the game may show over it.</summary>
        public static readonly List<(string Click, GameObject Holder, GameObject Cover)> Buttons = new List<(string, GameObject, GameObject)>();

        /// <summary>
        /// Builds the UIManager and the screens under the canvas, puts each screen into its
        /// UIManager field, and registers every button in Buttons along the way. Order matters
        /// here, because later steps read fields that earlier steps filled.
        /// </summary>
        private static void BuildUi(Bunny[] bunnies)
        {
            // Cleared first so a rebuilt scene keeps no stale holders, which the host's click
            // checks would otherwise still find.
            Buttons.Clear();
            var manager = Obj("UIManager", null, typeof(UIManager)).GetComponent<UIManager>();
            Transform canvas = Ui("Canvas", null).transform;

            manager.mainMenuUI = BuildMainMenu(canvas);
            manager.inGameUI = BuildInGame(canvas);
            manager.bunniesUI = BuildBunniesUi(canvas, bunnies);
            manager.carrotShopUI = Screen<CarrotShopUIController>(canvas, "CarrotShopUI", LocalizableElementId.CarrotStore, LocalizableElementId.WatchAd);
            // Made before WatchAdButton so it can be registered as that button's cover. Starting
            // inactive leaves the watch-ad button pressable until the game shows the disabled one.
            GameObject noCarrotsAd = Part<GameObject>(manager.carrotShopUI, "videoAdDisabledButton", "WatchAdButtonDisabled");
            noCarrotsAd.SetActive(false);
            OnClick("CarrotShopUIController.OnWatchVideoAdClick", manager.carrotShopUI.transform, "WatchAdButton", noCarrotsAd);
            manager.googlePlayGamesUI = Screen<GooglePlayGamesUIController>(canvas, "GooglePlayGamesUI", LocalizableElementId.SignOut);
            // "Signing in..." sits on the panel Show turns on while the sign-in is under way.
            Label(Part<RectTransform>(manager.googlePlayGamesUI, "signingInUI", "SigningInUI"), "SigningIn", LocalizableElementId.SigningIn);
            OnClick("GooglePlayGamesUIController.OnAchievementsClick", manager.googlePlayGamesUI.transform, "AchievementsButton");
            OnClick("GooglePlayGamesUIController.OnLeaderboardsClick", manager.googlePlayGamesUI.transform, "LeaderboardsButton");
            OnClick("GooglePlayGamesUIController.OnSignOutClick", manager.googlePlayGamesUI.transform, "SignOutButton");
            manager.settingsUI = Screen<SettingsUIController>(canvas, "SettingsUI", LocalizableElementId.RestorePurchases, LocalizableElementId.ResetProgress, LocalizableElementId.Credits);
            Label(Part<GameObject>(manager.settingsUI, "restorePurchasesPopup", "RestorePurchasesPopup").transform, "RestoreSuccessful", LocalizableElementId.RestoreSuccessful);
            GameObject areYouSure = Part<GameObject>(manager.settingsUI, "resetProgressPopup", "ResetProgressPopup");
            Label(areYouSure.transform, "AreYouSure", LocalizableElementId.AreYouSure);
            Label(areYouSure.transform, "DeleteEverything", LocalizableElementId.DeleteEverything);
            // Confirm sits inside the reset popup, so it can be clicked only while that popup is
            // active.
            OnClick("SettingsUIController.OnResetProgressConfirm", areYouSure.transform, "ConfirmButton");
            Transform settings = manager.settingsUI.transform;
            OnClick("GameManager.OnRestorePurchases", settings, "RestorePurchasesButton");
            // The text after the method name is the argument the host passes, here false as
            // ShowCreditsUI's first parameter.
            OnClick("UIManager.ShowCreditsUI false", settings, "CreditsButton");
            OnClick("UIManager.ShowGooglePlayGamesUI false", settings, "GooglePlayGamesButton");
            OnClick("SettingsUIController.ShowResetProgressPopup", settings, "ResetProgressButton");
            manager.tutorialUI = BuildTutorial(canvas);

            // The chained assignment puts the screen into the manager's field and into a local for
            // the parts that follow.
            GameOverUIController gameOver = manager.gameOverUI = Screen<GameOverUIController>(canvas, "GameOverUI", LocalizableElementId.GameOver, LocalizableElementId.HighScore);
            // An Image label, so LocalizationManager fills this title with a sprite rather than a
            // string.
            Label(gameOver.transform, "GameOverImage", LocalizableElementId.GameOverSprite, LocalizableElementType.Image);
            Part<Text>(gameOver, "scoreText", "Score");
            Part<Text>(gameOver, "carrotsText", "Carrots");
            Part<Text>(gameOver, "highscoreText", "Highscore");
            GameObject doubleCarrots = Part<GameObject>(gameOver, "videoAdPanel", "VideoAdPanel");
            // The watch-ad button is nested in the video ad panel, so it is on screen only while
            // that panel is active.
            OnClick("GameOverUIController.OnWatchAdForDoubleCarrots", Part<GameObject>(gameOver, "videoAdButton", "WatchAdButton", doubleCarrots.transform));
            OnClick("GameOverUIController.OnBingoButtonClicked", gameOver.transform, "BingoButton");

            manager.bingoUI = BuildBingo(canvas, bunnies);
            HowToPlayUIController howToPlay = manager.howToPlayUI = Screen<HowToPlayUIController>(canvas, "HowToPlayUI", LocalizableElementId.HowToPlay, LocalizableElementId.Next, LocalizableElementId.OK);
            // Next and OK come from Part, so the controller has them in its fields. Previous below
            // is only a new button with no field.
            OnClick("HowToPlayUIController.OnNextClick", Part<RectTransform>(howToPlay, "nextButton", "NextButton").gameObject);
            OnClick("HowToPlayUIController.OnPreviousClick", howToPlay.transform, "PreviousButton");
            OnClick("HowToPlayUIController.OnOkClick", Part<RectTransform>(howToPlay, "okButton", "OKButton").gameObject);
            PeakRewardUIController peak = manager.peakRewardUI = Screen<PeakRewardUIController>(canvas, "PeakRewardUI", LocalizableElementId.CongratsYouGot);
            // The share button arms once the show clip ends; all of it plays in unscaled time,
            // while the reward close-up slows the game down.
            Clips(peak.GetComponent<Animator>(), "Show", "ShowShareButton", "HideSharePopup", "OnSharePopupHidden");
            Part<Text>(peak, "bunnyNameText", "BunnyName");
            OnClick("PeakRewardUIController.OnShareButtonClick", Part<Button>(peak, "shareButton", "ShareButton").gameObject);
            GameObject screenshotPopup = Part<GameObject>(peak, "screenshotPopup", "ScreenshotPopup");
            // Starts hidden, so its CloseButton refuses clicks until the popup is shown.
            screenshotPopup.SetActive(false);
            OnClick("PeakRewardUIController.HideSharePopup", screenshotPopup.transform, "CloseButton");
            manager.creditsUI = Screen<CreditsUIController>(canvas, "CreditsUI", LocalizableElementId.Credits, LocalizableElementId.Programming, LocalizableElementId.Art, LocalizableElementId.Audio, LocalizableElementId.ThanksTo);

            // Added to the canvas after every screen, as is the jump button below.
            Ui("MountainSignText", canvas, typeof(Text), typeof(MountainSignUIController));
            // The jump button stays over every screen; the host's "hold" presses it.
            Ui("JumpButton", canvas, typeof(Image), typeof(JumpButtonController));
        }

        /// <summary>A screen under the canvas with its animator: showing ends by enabling input,
        /// hiding by disabling the screen, and closing a popup by disabling the popups. Show and
        /// hide are one motion, a popup's show and hide another.</summary>
        private static T Screen<T>(Transform canvas, string name, params LocalizableElementId[] labels) where T : Component
        {
            // Each screen is one object carrying both the controller T and its Animator.
            GameObject screen = Ui(name, canvas, typeof(T), typeof(Animator));
            screen.SetActive(typeof(T) == typeof(BingoUIController));
            Clips(screen.GetComponent<Animator>(), "Show", "EnableInput", "Hide", "Disable", "HidePopup", "DisablePopups");
            screen.GetComponent<Animator>().AddMotion("Show", "Hide", "ShowSlide", "HideSlide");
            screen.GetComponent<Animator>().AddMotion("ShowPopup", "HidePopup");
            // Most screens reach their animator through a field, the others with GetComponent.
            if (typeof(T).GetField("animator") != null)
                Set(screen.GetComponent<T>(), "animator", screen.GetComponent<Animator>());
            // Each label object is named after its id, so LocalizableElementId.CarrotStore makes a
            // child named CarrotStore.
            foreach (LocalizableElementId id in labels)
                Label(screen.transform, id.ToString(), id);
            return screen.GetComponent<T>();
        }

        /// <summary>A static label: a Text (or Image) that LocalizationManager fills from its id.</summary>
        private static GameObject Label(Transform parent, string name, LocalizableElementId id, LocalizableElementType type = LocalizableElementType.Text, bool specialCase = false)
        {
            // Text labels get a Text component and every other type an Image. The
            // LocalizableUIElement beside it is configured through Set by field name.
            GameObject go = Ui(name, parent, type == LocalizableElementType.Text ? typeof(Text) : typeof(Image), typeof(LocalizableUIElement));
            var element = go.GetComponent<LocalizableUIElement>();
            Set(element, "localizableElementId", id);
            Set(element, "localizableElementType", type);
            // Passed on as given; the title logo and the hold-and-release hint are the labels
            // built with true.
            Set(element, "isSpecialCase", specialCase);
            return go;
        }

        /// <summary>A button the scene holds: the object, and the click its OnClick makes.</summary>
        private static GameObject OnClick(string click, GameObject holder, GameObject cover = null)
        {
            // Returns the holder so the call can be nested, as in Label(OnClick(...).transform,
            // ...), to put a label on the button it registers.
            Buttons.Add((click, holder, cover));
            return holder;
        }

        /// <summary>A new button in a screen, popup or panel.</summary>
        private static GameObject OnClick(string click, Transform parent, string name, GameObject cover = null)
        {
            // The new object gets a Button, so the host's interactable check applies to it.
            return OnClick(click, Ui(name, parent, typeof(Button)), cover);
        }

        /// <summary>
        /// Builds a popups array from field/name pairs. The array follows the pairs' order, which
        /// is the index a controller's ShowPopup uses, and a trailing unpaired name is ignored.
        /// </summary>
        private static RectTransform[] Popups(Component screen, Transform container, params string[] fieldThenName)
        {
            var popups = new List<RectTransform>();
            for (int i = 0; i + 1 < fieldThenName.Length; i += 2)
            {
                UnityEngine.Object part = Part<UnityEngine.Object>(screen, fieldThenName[i], fieldThenName[i + 1], container);
                // The filled field may be declared as a GameObject or as a component, so both are
                // reduced to the object and its transform.
                GameObject go = part as GameObject ?? ((Component)part).gameObject;
                // The cast requires each popup's transform to be a RectTransform.
                popups.Add((RectTransform)go.transform);
            }
            return popups.ToArray();
        }

        private static MainMenuUIController BuildMainMenu(Transform canvas)
        {
            var menu = Screen<MainMenuUIController>(canvas, "MainMenuUI", LocalizableElementId.Gachapon);
            // The boost buttons show once unlocked.
            Label(OnClick("MainMenuUIController.ShowPopup TrajectoryPopup", Part<GameObject>(menu, "trajectoryBoost", "TrajectoryBoost")).transform, "Trajectory", LocalizableElementId.Trajectory);
            Label(OnClick("MainMenuUIController.ShowPopup HeadstartPopup", Part<GameObject>(menu, "headstartBoost", "HeadstartBoost")).transform, "HeadStart", LocalizableElementId.HeadStart);
            // The main menu moves with ShowSlide and HideSlide, which Screen already tied to Show
            // and Hide as one motion. These pairs add the end events for the slide clips.
            Clips(menu.GetComponent<Animator>(), "ShowSlide", "EnableInput", "HideSlide", "Disable");
            Label(menu.transform, "TitleScreenLogo", LocalizableElementId.TitleScreenLogo, LocalizableElementType.Image, true);
            Part<Text>(menu, "carrotsText", "Carrots");
            // ShowPopup picks its special cases by these names.
            Transform container = Part<RectTransform>(menu, "mainMenuPopups", "MainMenuPopups");
            // Must come before the lines below, which read exitGamePopup, trajectoryPopup and the
            // other popup fields this call fills.
            menu.popups = Popups(menu, container,
                "trajectoryPopup", "TrajectoryPopup", "headstartPopup", "HeadstartPopup", "easterPopup", "EasterPopup",
                "giftPopup", "GiftPopup", "exitGamePopup", "QuitGamePopup", "getCarrotsPopup", "GetCarrotsPopup",
                "powerupAlreadyActivatedPopup", "PowerupAlreadyActivatedPopup");
            Label(menu.exitGamePopup.transform, "QuitTheGame", LocalizableElementId.QuitTheGame);
            // Each popup's title, so the screen in use tells which popup is open.
            Label(menu.trajectoryPopup.transform, "TrajectoryTitle", LocalizableElementId.Trajectory);
            Label(menu.headstartPopup.transform, "HeadStartTitle", LocalizableElementId.HeadStart);
            Label(menu.easterPopup.transform, "EasterPromotion", LocalizableElementId.EasterPromotion);
            // getCarrotsPopup is passed straight in as the parent, so here it is a Transform
            // field.
            Label(menu.getCarrotsPopup, "NotEnoughCarrots", LocalizableElementId.NotEnoughCarrots);
            Label(menu.powerupAlreadyActivatedPopup, "PowerUpAlreadyActivated", LocalizableElementId.PowerUpAlreadyActivated);
            Part<Text>(menu, "giftPopupTitle", "GiftPopupTitle", menu.giftPopup.transform);

            // The menu's buttons and its popups'.
            OnClick("GameManager.Play false", menu.transform, "PlayButton");
            OnClick("UIManager.ShowBunniesUI false", menu.transform, "BunniesButton");
            OnClick("MainMenuUIController.OnGachaponClick", menu.transform, "GachaponButton");
            OnClick("UIManager.ShowBingoUI true", menu.transform, "BingoButton");
            OnClick("UIManager.ShowSettingsUI false", menu.transform, "SettingsButton");
            OnClick("MainMenuUIController.ShowPopup EasterPopup", Part<GameObject>(menu, "easterPromoButton", "EasterPromoButton"));
            OnClick("MainMenuUIController.OnBuyTrajectoryWithCarrots", menu.trajectoryPopup.transform, "BuyButton");
            OnClick("MainMenuUIController.OnWatchAdForTrajectory", Part<GameObject>(menu.trajectoryPopup, "videoAdButton", "WatchAdButton"));
            OnClick("MainMenuUIController.OnBuyHeadstartWithCarrots", menu.headstartPopup.transform, "BuyButton");
            OnClick("MainMenuUIController.OnWatchAdForHeadstart", Part<GameObject>(menu.headstartPopup, "videoAdButton", "WatchAdButton"));
            OnClick("MainMenuUIController.OnGiftConfirm", menu.giftPopup.transform, "ConfirmButton");
            OnClick("MainMenuUIController.OnWatchAdForGift", Part<GameObject>(menu.giftPopup, "videoAdButton", "WatchAdButton"));
            OnClick("GameManager.QuitGame", menu.exitGamePopup.transform, "QuitButton");

            // The gift box button and its timer sit on the main menu; GiftManager drives them.
            GiftManager gift = GameObject.Find("GiftManager").GetComponent<GiftManager>();
            // The gift button belongs to GiftManager's field but sits on the menu, so it is on
            // screen whenever the menu is. The parts below hang from gift.giftButton, which this
            // line fills.
            OnClick("MainMenuUIController.OnGiftButtonClick GiftPopup", Part<Button>(gift, "giftButton", "GiftButton", menu.transform).gameObject);
            Part<Animator>(gift, "readyIcon", "GiftReadyIcon", gift.giftButton.transform);
            Part<GameObject>(gift, "disabledIcon", "GiftDisabledIcon", gift.giftButton.transform);
            // timer is filled before timerText, which is placed inside it.
            Part<GameObject>(gift, "timer", "GiftTimer", gift.giftButton.transform);
            Part<Text>(gift, "timerText", "GiftTimerText", gift.timer.transform);
            return menu;
        }

        private static InGameUIController BuildInGame(Transform canvas)
        {
            var inGame = Screen<InGameUIController>(canvas, "InGameUI");
            OnClick("InGameUIController.OnPauseClick", inGame.transform, "PauseButton");
            Part<Text>(inGame, "scoreText", "Score");
            Part<Text>(inGame, "multiplierText", "Multiplier");
            Part<Text>(inGame, "carrotsText", "Carrots");
            // Clips with no pairs just hands back the pause menu's animator, used here for its
            // transform.
            Transform pauseMenu = Clips(Part<Animator>(inGame, "pauseMenu", "PauseMenu")).transform;
            OnClick("InGameUIController.OnResumeClick", pauseMenu, "ResumeButton");
            OnClick("InGameUIController.ToggleMusicMute", pauseMenu, "MusicButton");
            OnClick("InGameUIController.ToggleSfxMute", pauseMenu, "SfxButton");
            Transform container = Part<RectTransform>(inGame, "inGamePopups", "InGamePopups");
            // The same container also goes to the controller as inGamePopupsContainer.
            inGame.inGamePopupsContainer = (RectTransform)container;
            // ShowPopup's indexes: 0 continue, 1 get carrots, 2 first death, 3 carrot shop.
            inGame.popups = Popups(inGame, container,
                "continuePopup", "ContinuePopup", "getCarrotsPopup", "GetCarrotsPopup",
                "firstDeathPopup", "FirstDeathPopup", "carrotShopPopup", "CarrotShopPopup");
            Transform continuePopup = inGame.continuePopup;
            // These fields are arrays; Array wraps the single object made here into a one-element
            // array.
            inGame.continueTimers = Array(Ui("ContinueTimer", continuePopup, typeof(Text)).GetComponent<Text>());
            inGame.continuePriceTexts = Array(Ui("ContinuePrice", continuePopup, typeof(Text)).GetComponent<Text>());
            inGame.videoAdButtons = Array(Ui("WatchAdButton", continuePopup, typeof(Button)));
            inGame.videoAdDisabledButtons = Array(Ui("WatchAdButtonDisabled", continuePopup, typeof(Button)));
            // The popups' buttons and labels.
            Label(OnClick("InGameUIController.OnBuyContinueClick", continuePopup, "ContinueButton").transform, "Continue", LocalizableElementId.Continue);
            // videoAdButtons[0] is registered with videoAdDisabledButtons[0] as its cover, so a
            // click is refused whenever the game shows the disabled one.
            Label(OnClick("InGameUIController.OnWatchVideoClick", inGame.videoAdButtons[0], inGame.videoAdDisabledButtons[0]).transform, "WatchAd", LocalizableElementId.WatchAd);
            OnClick("InGameUIController.OnCancelContinue", continuePopup, "CancelButton");
            Label(inGame.getCarrotsPopup, "NotEnoughCarrots", LocalizableElementId.NotEnoughCarrots);
            // Leads on to ShowCarrotShopPopup, popup index 3 in the order above.
            Label(OnClick("InGameUIController.ShowCarrotShopPopup", inGame.getCarrotsPopup, "GetCarrotsButton").transform, "GetCarrots", LocalizableElementId.GetCarrots);
            OnClick("InGameUIController.OnCloseGetCarrotsPopup", inGame.getCarrotsPopup, "CloseButton");
            Label(inGame.firstDeathPopup, "DontHitTheSlopes", LocalizableElementId.DontHitTheSlopes);
            Label(OnClick("InGameUIController.CloseFirstDeathPopup", inGame.firstDeathPopup, "GotItButton").transform, "GotIt", LocalizableElementId.GotIt);
            Label(inGame.carrotShopPopup, "CarrotStore", LocalizableElementId.CarrotStore);
            // The disabled twin is made first so it can serve as the cover of the carrot shop
            // popup's watch-ad button.
            GameObject noCarrotsAd = Part<GameObject>(inGame, "carrotShopVideoAdDisabledButton", "WatchAdButtonDisabled", inGame.carrotShopPopup);
            Label(OnClick("InGameUIController.OnWatchVideoAdForCarrots", inGame.carrotShopPopup, "WatchAdButton", noCarrotsAd).transform, "WatchAd", LocalizableElementId.WatchAd);
            OnClick("InGameUIController.OnCloseCarrotShopPopup", inGame.carrotShopPopup, "CloseButton");
            return inGame;
        }

        private static TutorialUIController BuildTutorial(Transform canvas)
        {
            var tutorial = Screen<TutorialUIController>(canvas, "TutorialUI", LocalizableElementId.PreviewYourJump);
            // The hold-and-release hint: child 0 the art, child 1 the Chinese title text.
            GameObject hint = Label(tutorial.transform, "HoldAndRelease", LocalizableElementId.HoldAndRelease, LocalizableElementType.Text, true);
            Ui("HintArt", hint.transform, typeof(Image));
            Ui("ChineseTitle", hint.transform, typeof(Text));
            return tutorial;
        }

        #region Bunny shop
        /// <summary>Carrot prices rise with the bingo card's easy, medium and hard shop lists.</summary>
        private static readonly (BunnyId Id, int Price)[] ShopTiles =
        {
            (BunnyId.SPOOKYBUNNY, 250), (BunnyId.POOBUNNY, 250),
            (BunnyId.SHINYBUNNY, 500), (BunnyId.RETROBUNNY, 500), (BunnyId.GHOSTBUNNY, 500),
            (BunnyId.SENIORBUNNY, 500), (BunnyId.UNICORNBUNNY, 500), (BunnyId.PIRATEBUNNY, 500),
            (BunnyId.FROSTYBUNNY, 1000), (BunnyId.CAVEBUNNY, 1000), (BunnyId.PRINCESSBUNNY, 1000),
            (BunnyId.BOSSBUNNY, 1000), (BunnyId.GLADIATORBUNNY, 1000), (BunnyId.ASTROBUNNY, 1000),
            (BunnyId.SIRBUNNY, 1000),
        };

        /// <summary>The premium bunnies by the IAP product each is fulfilled by (premiumbunnyN).</summary>
        private static readonly (BunnyId Id, Category Category)[] PremiumTiles =
        {
            (BunnyId.GROOVYBUNNY, Category.PREMIUM1), (BunnyId.CHINESEPRINCESSBUNNY, Category.PREMIUM3),
            (BunnyId.EMPERORBUNNY, Category.PREMIUM4), (BunnyId.MONEYGODBUNNY, Category.PREMIUM5),
            (BunnyId.MONKEYKINGBUNNY, Category.PREMIUM6), (BunnyId.FATSHIBA, Category.PREMIUM7),
            (BunnyId.FATCATGIRL, Category.PREMIUM8), (BunnyId.FATCATBOY, Category.PREMIUM9),
            (BunnyId.VIKINGBUNNY, Category.PREMIUM13), (BunnyId.RUSKIBUNNY, Category.PREMIUM14),
            (BunnyId.VAMPIREBUNNY, Category.PREMIUM15), (BunnyId.SUPERBUNNY, Category.PREMIUM16),
            (BunnyId.POLICEBUNNY, Category.PREMIUM17), (BunnyId.CACTUSBUNNY, Category.PREMIUM18),
            (BunnyId.EASTERBUNNY, Category.PREMIUM19),
        };

        /// <summary>
        /// Builds the bunny shop screen: panels with their tabs, one tile per bunny, the popups
        /// (including one per premium bunny), the new-bunny reveal and the gachapon.
        /// </summary>
        private static BunniesUIController BuildBunniesUi(Transform canvas, Bunny[] bunnies)
        {
            var shop = Screen<BunniesUIController>(canvas, "BunniesUI", LocalizableElementId.ShopBunnies, LocalizableElementId.PremiumBunnies, LocalizableElementId.MountainBunnies, LocalizableElementId.BingoBunnies);
            Part<Text>(shop, "carrotsText", "Carrots");

            // Four panels and their tabs: 0 shop, 1 gachapon, 2 premium, 3 mountain and bingo (it
            // scrolls, for the bunnies bingo unlocks).
            var panels = new List<RectTransform>();
            var enabledTabs = new List<RectTransform>();
            var disabledTabs = new List<Button>();
            // Each index gets a panel, an enabled tab image and a disabled tab button that calls
            // ShowPanel with that index. For example, TabButton2 clicks
            // "BunniesUIController.ShowPanel 2"; only the disabled tabs are clickable.
            for (int i = 0; i < 4; i++)
            {
                panels.Add((RectTransform)Ui("Panel" + i, shop.transform, i == 3 ? typeof(ScrollRect) : typeof(Image)).transform);
                enabledTabs.Add((RectTransform)Ui("Tab" + i, shop.transform, typeof(Image)).transform);
                disabledTabs.Add(OnClick("BunniesUIController.ShowPanel " + i, shop.transform, "TabButton" + i).GetComponent<Button>());
            }
            shop.panels = panels.ToArray();
            shop.tabs_Enabled = enabledTabs.ToArray();
            shop.tabs_Disabled = disabledTabs.ToArray();

            var tiles = new List<ShopBunnyController>();
            // FATBUNNY comes first as the free tile, with the default price of 0.
            tiles.Add(Tile(panels[0], bunnies, BunnyId.FATBUNNY, Category.FREE));
            foreach (var (id, price) in ShopTiles)
                tiles.Add(Tile(panels[0], bunnies, id, Category.SHOP, price));
            foreach (var (id, category) in PremiumTiles)
                tiles.Add(Tile(panels[2], bunnies, id, category));
            // MountainBunnies and MountainIndices are read as parallel arrays. Entry i's tile
            // unlocks at MountainIndices[i], so MountainIndices must be at least as long.
            for (int i = 0; i < MountainBunnies.Length; i++)
            {
                ShopBunnyController tile = Tile(panels[3], bunnies, MountainBunnies[i], Category.MOUNTAIN);
                tile.mountainUnlockedAt = MountainIndices[i];
                // The last mountain bunny is a secret until it is won.
                tile.secret = i == MountainBunnies.Length - 1;
                tiles.Add(tile);
            }
            foreach (BunnyId id in BingoBunnies)
                tiles.Add(Tile(panels[3], bunnies, id, Category.BINGO));
            // Tile order in shopBunnies is free, shop, premium, mountain, then bingo.
            shop.shopBunnies = tiles.ToArray();

            Transform container = Part<RectTransform>(shop, "shopPopupsContainer", "ShopPopups");
            var popupFields = new List<string> { "shopBunnyPopup", "ShopBunnyPopup", "getCarrotsPopup", "GetCarrotsPopup",
                "mountainBunnyPopup", "MountainBunnyPopup", "bingoBunnyPopup", "BingoBunnyPopup",
                "noInternetPopup", "NoInternetPopup", "sharePopup", "SharePopup" };
            foreach (var (id, category) in PremiumTiles)
            {
                // PREMIUM13 gives "13", hence the pair premiumBunny13Popup and
                // PremiumBunny13Popup. The list holds six fixed pairs followed by one pair per
                // premium tile, in PremiumTiles order.
                string n = category.ToString().Substring("PREMIUM".Length);
                popupFields.Add("premiumBunny" + n + "Popup");
                popupFields.Add("PremiumBunny" + n + "Popup");
            }
            shop.popups = Popups(shop, container, popupFields.ToArray());
            // These texts are placed inside the shop popup, which Popups has just filled.
            Part<Text>(shop, "shopBunnyPopupText", "BuyText", shop.shopBunnyPopup);
            Part<Text>(shop, "shopBunnyPopupPrice", "Price", shop.shopBunnyPopup);
            Part<Text>(shop, "unlockAtMountainText", "UnlockAtMountainText", shop.mountainBunnyPopup);
            OnClick("BunniesUIController.OnBuyBunnyClick", shop.shopBunnyPopup, "BuyButton");
            // The carrot count at the top leads to the carrot shop, as does the popup that says there are too few.
            OnClick("BunniesUIController.OnGetCarrotsClick", shop.transform, "GetCarrotsButton");
            Label(shop.getCarrotsPopup, "NotEnoughCarrots", LocalizableElementId.NotEnoughCarrots);
            Label(OnClick("BunniesUIController.OnGetCarrotsClick", shop.getCarrotsPopup, "GetCarrotsButton").transform, "GetCarrots", LocalizableElementId.GetCarrots);
            Label(shop.bingoBunnyPopup, "UnlockByBingo", LocalizableElementId.UnlockByBingo);
            Label(shop.noInternetPopup, "NoInternetConnection", LocalizableElementId.NoInternetConnection);
            // A name-prefix match puts the buy label on every premium popup the loop above added.
            foreach (RectTransform popup in shop.popups)
                if (popup.name.StartsWith("PremiumBunny"))
                    Label(popup, "BuyThisBunny", LocalizableElementId.BuyThisBunny);

            var reveal = Part<NewShopBunnyAnimationController>(shop, "newBunnyAnimation", "NewBunnyAnimation");
            // Clips registers Outro's Disable event and returns the animator, which then goes into
            // the reveal's animator field.
            reveal.animator = Clips(reveal.GetComponent<Animator>(), "Outro", "Disable");
            // The reveal's buttons sit on its overlay.
            Transform overlay = Part<Animator>(reveal, "uiOverlay", "UiOverlay").transform;
            Part<Text>(reveal, "bunnyNameText", "BunnyName", overlay);
            OnClick("BunniesUIController.OnGachaponTryClick", Part<GameObject>(reveal, "gachaponTryButton", "TryButton", overlay));
            OnClick("NewShopBunnyAnimationController.OnPremiumOkClick", Part<GameObject>(reveal, "premiumOkButton", "OKButton", overlay));
            OnClick("NewShopBunnyAnimationController.OnShareClick", Part<GameObject>(reveal, "shareButton", "ShareButton", overlay));
            // The gachapon goes on panel 1.
            BuildGachapon(shop, panels[1]);
            return shop;
        }

        private static ShopBunnyController Tile(Transform panel, Bunny[] bunnies, BunnyId id, Category category, int price = 0)
        {
            // The object name carries the id, as in Tile_SPOOKYBUNNY. Its registered click,
            // "Tile_SPOOKYBUNNY:ShopBunnyController.OnClick", lets the host pick this tile among
            // all the ShopBunnyControllers.
            var tile = Ui("Tile_" + id, panel, typeof(ShopBunnyController), typeof(Button)).GetComponent<ShopBunnyController>();
            OnClick(tile.name + ":ShopBunnyController.OnClick", tile.gameObject);
            tile.bunnyId = id;
            tile.category = category;
            tile.carrotPrice = price;
            tile.bunnySprite = Ui("BunnySprite", tile.transform, typeof(Image)).GetComponent<Image>();
            // bunnies is indexed by BunnyId value, so it needs an entry for every id given a tile.
            tile.bunnySprite.sprite = bunnies[(int)id].sprite;
            return tile;
        }

        /// <summary>The capsule machine: the dispenser's clip blocks input and drops the ball; the
        /// ball's clip moves it above the machine, hides the machine and completes the draw.</summary>
        private static void BuildGachapon(BunniesUIController shop, Transform panel)
        {
            // The gachapon and its popup are fields of the shop screen but are placed in the given
            // panel.
            var gachapon = Part<GachaponController>(shop, "gachapon", "Gachapon", panel);
            RectTransform popup = Part<RectTransform>(shop, "gachaponPopup", "GachaponPopup", panel);
            OnClick("BunniesUIController.OnWatchGachaponVideoClick", Part<Button>(shop, "gachaponVideoAdButton", "WatchAdButton", popup).gameObject);
            // containerUI points back to the whole shop screen object.
            gachapon.containerUI = shop.gameObject;
            var dispenser = Ui("Dispenser", gachapon.transform, typeof(GachaDispenserController), typeof(Animator)).GetComponent<GachaDispenserController>();
            dispenser.gachapon = gachapon;
            dispenser.animator = dispenser.GetComponent<Animator>();
            // Event times are in clip seconds: input is blocked at 0.1 and the ball drops at 1.
            dispenser.animator.AddClipEvent("Animate", "BlockInput", 0.1f);
            dispenser.animator.AddClipEvent("Animate", "DropBall", 1f);
            // Unscaled time keeps the clip running when Time.timeScale is lowered or zero.
            dispenser.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            var ball = Ui("Ball", dispenser.transform, typeof(GachaBallController), typeof(Animator)).GetComponent<GachaBallController>();
            ball.gachapon = gachapon;
            ball.animator = ball.GetComponent<Animator>();
            // SwitchSortingOrder fires at 0.5, HideGachapon at 1 and OnAnimationComplete at 1.5,
            // so the draw completes only after the machine is hidden.
            ball.animator.AddClipEvent("Animate", "SwitchSortingOrder", 0.5f);
            ball.animator.AddClipEvent("Animate", "HideGachapon", 1f);
            ball.animator.AddClipEvent("Animate", "OnAnimationComplete", 1.5f);
            ball.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            ball.bunny = Ui("BunnyImage", ball.transform, typeof(Image)).GetComponent<Image>();
            // The rim and bottom images are wrapped as one-element arrays.
            ball.rims = Array(Ui("Rim", ball.transform, typeof(Image)));
            ball.bottoms = Array(Ui("Bottom", ball.transform, typeof(Image)));
            // The three refer to each other: dispenser and ball each hold the gachapon, and the
            // gachapon holds both.
            gachapon.dispenser = dispenser;
            gachapon.ball = ball;
        }
        #endregion

        #region Bingo
        /// <summary>The bingo screen, with the system that keeps the card on the same object, so the
        /// screen's clips reach both: a stamp lands on its tile; the reward clip hides the old card,
        /// shows the reward, then swaps in the new card.</summary>
        private static BingoUIController BuildBingo(Transform canvas, Bunny[] bunnies)
        {
            var bingo = Screen<BingoUIController>(canvas, "BingoUI", LocalizableElementId.Bingo);
            // BingoSystemController shares the object with the screen's Animator, so that
            // animator's clip events can reach it.
            bingo.gameObject.AddComponent<BingoSystemController>();
            // Maps each BingoBunnies id to its Bunny by id value, keeping the same order.
            Set(bingo.GetComponent<BingoSystemController>(), "bingoBunnies", System.Array.ConvertAll(BingoBunnies, id => bunnies[(int)id]));
            Animator animator = bingo.GetComponent<Animator>();
            // Adds DisablePopUp as another HidePopup event for this screen, beside the pair Screen
            // registered.
            Clips(animator, "HidePopup", "DisablePopUp");
            // The stamp comes into contact with its tile halfway down, before the next stamp starts.
            animator.AddClipEvent("Stamp", "OnStampCameIntoContactWithTile", ClipLength / 2);
            // The new card is in place within the second OnRewardShown waits before a bunny reward
            // leaves for the shop: the clip's later events are lost once the screen is disabled.
            animator.AddClipEvent("PlayRewardAnimation", "OnOldBingoCardHidden", ClipLength);
            // With ClipLength L, the events fall at L, 2L, 3L and 3.5L: old card hidden, reward
            // shown, old reward hidden, new card shown. The new card therefore arrives 1.5L after
            // OnRewardShown.
            animator.AddClipEvent("PlayRewardAnimation", "OnRewardShown", 2 * ClipLength);
            animator.AddClipEvent("PlayRewardAnimation", "OnOldRewardHidden", 3 * ClipLength);
            animator.AddClipEvent("PlayRewardAnimation", "OnNewBingoCardShown", 3.5f * ClipLength);

            GameObject tilesPanel = Part<GameObject>(bingo, "tilesPanel", "TilesPanel");
            var tiles = new List<GameObject>();
            for (int i = 0; i < 9; i++)
            {
                // Each tile is a clickable image whose click passes its index, so Tile4 calls
                // ShowPopUp with 4. Its children are made in the order content, stamp ring, ring
                // animation.
                GameObject tile = OnClick("BingoUIController.ShowPopUp " + i, Ui("Tile" + i, tilesPanel.transform, typeof(Image)));
                Ui("Content", tile.transform);
                Ui("StampRing", tile.transform, typeof(Image));
                Ui("StampRingAnimation", tile.transform, typeof(Image), typeof(Animator));
                tiles.Add(tile);
            }
            bingo.tiles = tiles.ToArray();
            // tiles[6] is one of the last three of the nine tiles.
            bingo.anyLowerTile = (RectTransform)tiles[6].transform;
            Part<Text>(bingo, "countdownText", "Countdown");
            // The PopUp parent is made and filled first, then its text is placed inside it.
            Part<Text>(bingo, "popUpText", "PopUpText", Part<GameObject>(bingo, "popUpParent", "PopUp").transform);

            // The tile prefabs SetCard instantiates: a text and an image their setter fills.
            foreach (string field in new[] { "BingoBuySkinTile", "BingoCarrotsTile", "BingoHopsTile", "BingoHopsAndSkinTile", "BingoMountainTile",
                "BingoMountainAndSkinTile", "BingoSkinAndCarrotsTile", "BingoSkinAndPointsTile", "BingoPointsTile", "BingoSuperHopsAndSkinTile" })
            {
                // The field name doubles as the prefab's name. Each prefab gets Text and Image
                // children wired into its setter, then goes into the bingo screen's field of the
                // same name.
                GameObject prefab = Prefab(field, typeof(RectTransform), typeof(BingoUITileSetter));
                var setter = prefab.GetComponent<BingoUITileSetter>();
                Set(setter, "text", Ui("Text", prefab.transform, typeof(Text)).GetComponent<Text>());
                Set(setter, "image", Ui("Image", prefab.transform, typeof(Image)).GetComponent<Image>());
                Set(bingo, field, prefab);
            }
            return bingo;
        }
        #endregion
    }
}
