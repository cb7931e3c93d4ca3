using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.Advertisements;
using static UnityEngine.Purchasing.IAPButton;
using UnityStandIn;
using Xunit;
using BunnyId = BunniesManager.BunnyId;
using Music = MusicManager.MusicAudioId;
using Text = UnityEngine.UI.Text;

/// <summary>
/// The jobs of the start and the main menu, as the player reaches them from the built scenes.
/// </summary>
public class MenuJobTests : GameTest
{
    /// <summary>
    /// Holds the data folder from the latest TestGame.Start so that later Restart calls in the same
    /// test reopen the same saved state.
    /// </summary>
    private static string folder;
    private static PlayerDataManager Data { get { return PlayerDataManager.Instance; } }
    private static UIManager Ui { get { return UIManager.Instance; } }
    private static GameManager Game { get { return GameManager.Instance; } }

    [Fact]
    public void AFirstRunShowsHowToPlayAndAReturningPlayerTheMainMenu()
    {
        TestGame.Start();
        Assert.Same(Ui.howToPlayUI, Ui.ActiveUI);
        Assert.Equal(1, Count("Unity Analytics", "FirstRun "));

        // The 30 carrots are set before the restart, so seeing "30" on the menu shows the value
        // went through saving and loading.
        var menu = Returning(d => d.Carrots = 30);
        Assert.Same(menu, Ui.ActiveUI);
        Assert.Equal("30", menu.carrotsText.text);
    }

    [Theory]
    [InlineData("en_US.UTF-8", "Gachapon", "100 carrots!")]
    [InlineData("zh_CN.UTF-8", "扭蛋机", "100根胡萝卜！")]
    [InlineData("zh_TW.UTF-8", "扭蛋機", "100根紅蘿蔔！")]
    public void TheMainMenuSpeaksTheDevicesLanguage(string locale, string gachapon, string giftTitle)
    {
        TestGame.InLocale(locale, () =>
        {
            var menu = Returning();
            Assert.Equal(gachapon, menu.transform.Find("Gachapon").GetComponent<Text>().text);
            Assert.Equal(giftTitle, menu.giftPopup.transform.Find("GiftPopupTitle").GetComponent<Text>().text);
            Assert.NotNull(menu.transform.Find("TitleScreenLogo").GetComponent<UnityEngine.UI.Image>().sprite);
            // Every LocalizableElementId needs a non-empty string in each tested language, and the
            // id is the failure message, so a missing entry is named.
            foreach (LocalizableElementId id in Enum.GetValues(typeof(LocalizableElementId)))
                Assert.False(string.IsNullOrEmpty(LocalizationDictionary.Instance.GetLocalizedElement(id)), id.ToString());
        });
    }

    [Fact]
    public void MoreThanAHundredLabelsStartingInOneFrameAreAllLocalized()
    {
        // The label's text is cleared, so a copy can read "Gachapon" only by localizing itself.
        Text label = Returning().transform.Find("Gachapon").GetComponent<Text>();
        label.text = "";
        var copies = new System.Collections.Generic.List<Text>();
        // All 101 clones are made before any frame runs, so they all begin in the same frame, one
        // more than a hundred as the test name sets.
        for (int i = 0; i < 101; i++)
            copies.Add(UnityEngine.Object.Instantiate(label, label.transform.parent));
        Engine.RunFrames(2);
        Assert.All(copies, copy => Assert.Equal("Gachapon", copy.text));
    }

    [Fact]
    public void ARoundStartsFromHowToPlaysBackButtonAndFromTheMainMenusPlayButton()
    {
        TestGame.Start();
        // Escape on How to Play acts as its back button and starts the tutorial round, which is
        // counted as round 1.
        TestGame.Press(KeyCode.Escape);
        Assert.Same(Ui.tutorialUI, Ui.ActiveUI);
        Assert.Equal(1, Data.RoundsPlayed);

        Returning();
        // The second round starts from the menu; after a second of play the count is 2 and the
        // game music has replaced the menu music.
        Game.Play(false);
        Engine.RunSeconds(1f);
        Assert.Same(Ui.inGameUI, Ui.ActiveUI);
        Assert.Equal(2, Data.RoundsPlayed);
        Assert.True(Playing(Music.GAMEMUSIC) && !Playing(Music.MENUMUSIC));
    }

    [Fact]
    public void TheTrajectoryIsBoughtWithCarrotsOrAnAdAndDrawnInTheRound()
    {
        // With 150 carrots, buying the trajectory costs 100 and leaves 50. Opening its popup again
        // then shows the already-activated popup instead.
        var menu = Returning(d => d.Carrots = 150);
        Assert.True(menu.trajectoryBoost.activeSelf);
        menu.ShowPopup(menu.trajectoryPopup.gameObject);
        menu.OnBuyTrajectoryWithCarrots();
        Assert.Equal("50", menu.carrotsText.text);
        menu.ShowPopup(menu.trajectoryPopup.gameObject);
        Assert.True(menu.powerupAlreadyActivatedPopup.gameObject.activeSelf);

        Game.Play(false);
        Engine.RunSeconds(2f);
        // Pressing the jump button during the round draws the trajectory line, and game over then
        // reports the UseTrajectory achievement exactly once.
        Engine.PointerDown(GameHost.Find<JumpButtonController>(true).gameObject);
        Engine.RunFrames(5);
        Assert.True(PlayerController.instance.trajectoryLine.activeSelf);
        Game.OnGameOver();
        Assert.Equal(1, Count("Play Games", "achievement " + GooglePlayGamesManager.Achievements.UseTrajectory));

        // Back on the menu with too few carrots; an ad does it.
        TestGame.Press(KeyCode.Escape);
        menu = Ui.mainMenuUI;
        menu.ShowPopup(menu.trajectoryPopup.gameObject);
        // With only 50 left, the purchase opens the get-carrots popup and does not activate the
        // trajectory.
        menu.OnBuyTrajectoryWithCarrots();
        Engine.RunSeconds(1f);
        Assert.True(menu.getCarrotsPopup.gameObject.activeSelf && !Game.IsTrajectoryActivated);
        // SetNextResult sets the outcome of the next ad shown. A finished ad activates the
        // trajectory and leaves the carrots at 50.
        Advertisement.SetNextResult(ShowResult.Finished);
        menu.OnWatchAdForTrajectory();
        Assert.True(Data.Carrots == 50 && Game.IsTrajectoryActivated);
    }

    [Fact]
    public void TheHeadStartIsBoughtWithCarrotsOrAnAdAndLaunchesToTheCheckpointMountain()
    {
        // Checkpoint 2 with exactly 100 carrots: the head start uses all of them, and eight
        // seconds into the round the multiplier reads "x 2".
        var menu = Returning(d => { d.Checkpoint = 2; d.Carrots = 100; });
        Assert.True(menu.headstartBoost.activeSelf);
        menu.ShowPopup(menu.headstartPopup.gameObject);
        menu.OnBuyHeadstartWithCarrots();
        Assert.True(Data.Carrots == 0 && Game.IsHeadStartActivated);
        Game.Play(false);
        Engine.RunSeconds(8f);
        Assert.Equal("x 2", Ui.inGameUI.multiplierText.text);

        // Next launch: a skipped ad gives nothing, a watched one lays mountain 2 in play.
        Restart(false);
        menu = Ui.mainMenuUI;
        Advertisement.SetNextResult(ShowResult.Skipped);
        menu.ShowPopup(menu.headstartPopup.gameObject);
        menu.OnWatchAdForHeadstart();
        // After a skipped ad the video button is shown as disabled and nothing is activated.
        Assert.True(menu.headstartPopup.disabledVideoAdButton.activeSelf && !Game.IsHeadStartActivated);
        Advertisement.SetNextResult(ShowResult.Finished);
        menu.OnWatchAdForHeadstart();
        // Index 1 is the mountain the comment above calls mountain 2, so mountain indices count
        // from 0.
        Assert.Equal(1, WorldManager.Instance.CurrentMountainInPlay.Index);
    }

    [Fact]
    public void TheGiftBoxDoublesForAnAdThenWaitsItsCooldown()
    {
        var menu = Returning();
        Assert.True(GiftManager.Instance.giftButton.interactable);
        // The time is taken before the claim, so the countdown is checked against a moment no
        // later than the real claim.
        DateTime claimed = DateTime.Now;
        menu.OnGiftButtonClick(menu.giftPopup.gameObject);
        Advertisement.SetNextResult(ShowResult.Finished);
        menu.OnWatchAdForGift();
        menu.OnGiftConfirm();
        // The gift of 100 carrots, the amount in the popup title above, is doubled to 200 by the
        // finished ad.
        Assert.Equal(200, Data.Carrots);
        Assert.False(GiftManager.Instance.giftButton.interactable);
        TestGame.AssertCountdown(GiftManager.Instance.timerText.text, TimeSpan.FromMinutes(5), claimed);

        // The second box waits five minutes, also across a restart.
        foreach (int minutesAgo in new[] { 4, 5 })
        {
            // Claimed 4 minutes ago, one minute is still left, so the button stays off after the
            // restart; claimed 5 minutes ago, it is due and the button is on again.
            Data.LastTimeGiftBoxWasClaimed = DateTime.Now.AddMinutes(-minutesAgo);
            Data.SaveData();
            Restart(false);
            Assert.Equal(minutesAgo == 5, GiftManager.Instance.giftButton.interactable);
        }
    }

    [Fact]
    public void TheEasterBundleIsDeclinedUntilTheStorePaysThenOwnsItsThreeBunnies()
    {
        var menu = Returning();
        menu.ShowPopup(menu.easterPopup.gameObject);
        // A first purchase is declined and the Easter bunny stays unowned. PayNextPurchase lets
        // only the following purchase succeed.
        Assert.Equal("$0.99", menu.easterPopup.bundlePrice_Android.text);
        BuyBundle();
        Assert.False(Data.GetBunnyOwnership(BunnyId.EASTERBUNNY));

        IAPButtonStoreManager.Instance.PayNextPurchase();
        BuyBundle();
        Assert.True(new[] { BunnyId.EASTERBUNNY, BunnyId.GROOVYBUNNY, BunnyId.SUPERBUNNY }.All(Data.GetBunnyOwnership));
        // The business event records the $0.99 price as 99 USD cents, with item type Bunny and
        // item id bundle1.
        Assert.Equal(1, Count("GameAnalytics", "business 99 USD Bunny/bundle1"));
        TestGame.Press(KeyCode.Escape);
        // Once the bundle is owned, going back to the menu hides the Easter promo button.
        Assert.False(menu.easterPromoButton.activeSelf);
    }

    [Fact]
    public void BackClosesAPopupThenAsksToQuitAndQuitEndsTheGame()
    {
        var menu = Returning();
        menu.OnGiftButtonClick(menu.giftPopup.gameObject);
        // The first Escape closes the open gift popup. The second, with no popup open, shows the
        // exit popup.
        TestGame.Press(KeyCode.Escape);
        Assert.False(menu.mainMenuPopups.gameObject.activeSelf);
        TestGame.Press(KeyCode.Escape);
        Assert.True(menu.exitGamePopup.activeInHierarchy);
        Game.QuitGame();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void AMenuEventReachesTheThreeServicesExceptInADevelopmentBuild()
    {
        // Runs once as a release build and once as a development build, each from a fresh restart
        // with 100 carrots.
        foreach (bool development in new[] { false, true })
        {
            // Records are picked by "100" and "rajectory"; dropping the first letter lets both
            // Trajectory and trajectory match. A development build must record none of them.
            Returning(d => d.Carrots = 100, development).OnBuyTrajectoryWithCarrots();
            // CarrotsSpent to each service, and Firebase's spend_virtual_currency.
            Assert.Equal(development ? "" : "Unity Analytics,Firebase,Firebase,GameAnalytics",
                string.Join(",", Engine.Records.Where(r => r.Text.Contains("100") && r.Text.Contains("rajectory")).Select(r => r.Channel)));
        }
    }

    [Fact]
    public void AnAdMutesTheAudioAndLeavesAloneWhatThePlayerMutesAfterIt()
    {
        bool mutedDuringAd = false;
        var menu = Returning();
        // The handler samples both mute flags when the ad callback fires. Once the ad is done,
        // both must be unmuted again.
        MonetizationManager.Instance.AdCallback += r => mutedDuringAd = MusicManager.Instance.IsMuted && SfxManager.Instance.IsMuted;
        Advertisement.SetNextResult(ShowResult.Finished);
        menu.OnWatchAdForTrajectory();
        Assert.True(mutedDuringAd);
        Assert.False(MusicManager.Instance.IsMuted || SfxManager.Instance.IsMuted);

        Game.Play(false);
        Engine.RunSeconds(1f);
        // Music muted by the player during the round must still be muted after game over.
        Ui.inGameUI.ToggleMusicMute();
        Game.OnGameOver();
        Assert.True(MusicManager.Instance.IsMuted);
    }

    [Fact]
    public void ADevelopmentBuildsArrowKeyChangesTheBunnyAndCSavesAScreenshot()
    {
        // In a development build, Up arrow selects the bunny after FATBUNNY. C writes exactly one
        // Screenshot_*.png into the Screenshots folder of the data folder.
        Returning(null, true);
        TestGame.Press(KeyCode.UpArrow);
        Assert.Equal(BunnyId.FATBUNNY + 1, BunniesManager.Instance.SelectedBunnyId);
        TestGame.Press(KeyCode.C);
        Assert.Single(Directory.GetFiles(Path.Combine(folder, "Screenshots"), "Screenshot_*.png"));
    }

    /// <summary>Restarts as a returning player with a round played and the saved data set.</summary>
    private static MainMenuUIController Returning(Action<PlayerDataManager> saved = null, bool development = false)
    {
        // A first start creates the data folder. The two flags below make the next start a
        // returning player's, who skips How to Play.
        folder = TestGame.Start();
        Data.TutorialCompleted = true;
        Data.RoundsPlayed = 1;
        // saved runs after those defaults so it can override them, and before SaveData so its
        // values reach the disk.
        saved?.Invoke(Data);
        Data.SaveData();
        // The bingo card is saved as well, so the restarted game loads a card rather than starting
        // without one.
        TestGame.SaveCard();
        Restart(development);
        return Ui.mainMenuUI;
    }

    private static void Restart(bool development)
    {
        // Starts the host again on the same folder, so it loads what Returning saved, and in a
        // development build when asked.
        GameHost.Start(folder, development);
        // Waits for scene 1 for up to 10 seconds, then runs one more second so the menu is ready.
        GameHost.RunUntilScene(1, 10f);
        Engine.RunSeconds(1f);
    }

    private static void BuyBundle()
    {
        // The product id is the bundle id plus ".bundle1". Success goes to FullfillPurchase and
        // failure to HandleFailedPurchase.
        IAPButtonStoreManager.Instance.InitiatePurchase(MonetizationManager.VELVEZO_BUNDLE_ID + ".bundle1", Game.FullfillPurchase, Game.HandleFailedPurchase);
    }

    /// <summary>
    /// First throws if the music list has no entry with this id.
    /// </summary>
    private static bool Playing(Music id) { return MusicManager.Instance.musicList.First(m => m.id == id).audioSource.isPlaying; }

    private static int Count(string channel, string start)
    {
        // Counts the records of one channel whose text starts with the given prefix, so a prefix
        // can match events that carry different data.
        return Engine.Records.Count(r => r.Channel == channel && r.Text.StartsWith(start));
    }
}
