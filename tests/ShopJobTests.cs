/*
 * Drives shop, bingo and settings jobs by calling controller methods or sending host command
 * lines, paying purchases through IAPButtonStoreManager and queuing ad results with
 * Advertisement.SetNextResult before the click that shows the ad. Results are read from
 * PlayerDataManager, the bingo card, the active screen and Engine.Records, where Recorded needs an
 * exact match of a record's text. Bingo tests set up the card inside StartRound's setup so the
 * round checks that card at game over, then run several seconds of frames so the stamps and the
 * reward can play out before anything is read.
 */
using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.Advertisements;
using static UnityEngine.Purchasing.IAPButton;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using BunnyId = BunniesManager.BunnyId;

/// <summary>
/// Bingo, the bunny and carrot shops and the settings area, each job from its button on a
/// returning player's game (reset progress: ScreenTests).
/// </summary>
public class ShopJobTests : GameTest
{
    /// <summary>
    /// Each of these reads the singleton again on every use, so it follows the instances of a
    /// restart.
    /// </summary>
    private static UIManager UI { get { return UIManager.Instance; } }
    private static PlayerDataManager Data { get { return PlayerDataManager.Instance; } }
    private static BunniesUIController Shop { get { return UI.bunniesUI; } }

    [Fact]
    public void ARoundsResultsStampTheTilesTheyMeetAndTheCardIsSaved()
    {
        // On mountain 3 (index 2) a hop scores 3: tiles 0, 1 and 5 ask no more than that (points,
        // the mountain's sign, hops), tiles 2, 3 and 4 one more.
        BingoCard card = TestGame.Card(new BingoTile(null, BingoCondition.Points, 3), new BingoTile(null, BingoCondition.Mountain, 3),
            new BingoTile(null, BingoCondition.Points, 4), new BingoTile(null, BingoCondition.Mountain, 4),
            new BingoTile(null, BingoCondition.Hops, 2), new BingoTile(null, BingoCondition.Hops, 1));
        // One entry for each of the card's nine tiles; apart from tiles 0, 1 and 5, all are
        // expected unstamped.
        bool[] expected = { true, true, false, false, false, true, false, false, false };
        TestBunny.StartRound(() =>
        {
            // Checkpoint 4 = 2 * 2 starts the round on mountain index 2.
            Data.Checkpoint = 4;
            GameManager.Instance.OnHeadStartBoostPurchased();
        }, card);
        Engine.RunSeconds(6f);
        var flats = TestBunny.Flats();
        // A single hop: Hops 1 is met but Hops 2 needs two, so tile 4 stays unstamped while tile 5
        // is stamped.
        TestBunny.Hold(TestBunny.FramesToLandOn(flats[flats.IndexOf(TestBunny.FlatUnderBunny()) + 1]));
        // Game over with tiles to stamp opens bingo first instead of the game-over screen.
        GameManager.Instance.OnGameOver();
        Assert.Same(UI.bingoUI, UI.ActiveUI);

        // Four seconds let the stamps appear before each tile's StampRing is read.
        Engine.RunSeconds(4f);
        Assert.Equal(expected, Array.ConvertAll(UI.bingoUI.tiles, t => t.transform.Find("StampRing").gameObject.activeSelf));
        TestGame.Press(KeyCode.Escape);
        Assert.Same(UI.gameOverUI, UI.ActiveUI);
        // Restarting from the folder and reading IsCompleted shows the stamps were saved with the
        // card.
        TestGame.Start(Application.persistentDataPath);
        Assert.Equal(expected, Array.ConvertAll(Card().Tiles, t => t.IsCompleted));
    }

    [Fact]
    public void ACompletedCardGivesItsBunnyInTheShopAndANewCard()
    {
        BingoCard card = StartRoundOnAWinningCard();
        // A draw whose reward is a bingo bunny rather than carrots.
        UnityEngine.Random.InitState(1);
        // Taken before game over so the completion time can be bounded on both sides.
        DateTime before = DateTime.Now;
        GameManager.Instance.OnGameOver();
        // A check of the won card before its reward is claimed keeps the reward it promised.
        BingoReward reward = card.Reward;
        card.CheckForNewMatches(BunnyId.FATBUNNY, 0, 0, 0, 0, 0);
        Assert.Same(reward, card.Reward);
        // Eight seconds cover the stamps, the reward and the move to the bunny shop.
        Engine.RunSeconds(8f);

        Assert.True(Data.GetBunnyOwnership(((BingoSkinReward)card.Reward).SkinId));
        Assert.Equal(1, Data.NumBingoCardsCompleted);
        Assert.InRange(Data.LastTimeBingoCardWasCompleted, before, DateTime.Now);
        Assert.NotSame(card, Card());
        Assert.False(UI.bingoUI.tiles[0].transform.Find("StampRingAnimation").gameObject.activeSelf);
        Assert.True(Recorded("achievement ACHIEVEMENT_ID_BINGO at 100%"));
        Assert.Same(Shop, UI.ActiveUI);
        // The shop shows panel 3 with every disabled tab non-interactable, and back from it
        // returns to game over rather than the main menu.
        Assert.True(Shop.panels[3].gameObject.activeSelf);
        Assert.All(Shop.tabs_Disabled, tab => Assert.False(tab.interactable));
        TestGame.Press(KeyCode.Escape);
        Assert.Same(UI.gameOverUI, UI.ActiveUI);
    }

    [Fact]
    public void BackWaitsForTheStampsAndACarrotCardPaysDrawsANewCardAndCoolsDown()
    {
        BingoCard card = StartRoundOnAWinningCard();
        // A draw whose reward is carrots.
        UnityEngine.Random.InitState(3);
        DateTime before = DateTime.Now;
        GameManager.Instance.OnGameOver();
        int carrots = Data.Carrots;
        // At 1.5 seconds the stamps are still playing, and back is ignored, so bingo stays active.
        Engine.RunSeconds(1.5f);
        TestGame.Press(KeyCode.Escape);
        Assert.Same(UI.bingoUI, UI.ActiveUI);

        Engine.RunSeconds(6f);
        // The balance rises by the reward's Value on top of what was held at game over.
        Assert.Equal(carrots + ((BingoCarrotReward)card.Reward).Value, Data.Carrots);
        Assert.NotSame(card, Card());
        Assert.InRange(Data.LastTimeBingoCardWasCompleted, before, DateTime.Now);
        TestGame.Press(KeyCode.Escape);
        Assert.Same(UI.gameOverUI, UI.ActiveUI);
    }

    [Fact]
    public void OnItsCooldownTheCardIsNotCheckedAndShowsTheCountdown()
    {
        // An hour-old completion, so the countdown is checked against 23 hours remaining.
        DateTime completed = DateTime.Now.AddHours(-1);
        TestBunny.StartRound(() =>
        {
            Data.LastTimeBingoCardWasCompleted = completed;
            // Tile 4 is made a tile the owned default bunny already meets, so only the cooldown
            // can keep it unstamped.
            Card().Tiles[4] = FatOwned();
        });
        // While the card is cooling down, game over goes straight to the game-over screen instead
        // of bingo.
        GameManager.Instance.OnGameOver();
        Assert.Same(UI.gameOverUI, UI.ActiveUI);

        UI.gameOverUI.OnBingoButtonClicked();
        Engine.RunFrames(1);
        Assert.True(UI.bingoUI.transform.Find("hourglassPanel").gameObject.activeSelf);
        Text countdown = UI.bingoUI.transform.Find("Countdown").GetComponent<Text>();
        TestGame.AssertCountdown(countdown.text, TimeSpan.FromHours(23), completed.AddHours(1));
        string before = countdown.text;
        Engine.RunSeconds(2f);
        // The text changes within two seconds, so the countdown keeps ticking.
        Assert.NotEqual(before, countdown.text);
        Assert.False(Card().Tiles[4].IsCompleted);
    }

    [Fact]
    public void TheTabsShowTheirPanelAndLockedBunniesTellHowTheyUnlock()
    {
        TestGame.StartReturning();
        Data.NewBunniesAvailable = true;
        UI.ShowBunniesUI(false);
        // Opening the shop clears the new-bunnies flag.
        Assert.False(Data.NewBunniesAvailable);
        Shop.ShowPanel(2);
        Assert.True(Shop.panels[2].gameObject.activeSelf);

        Shop.ShowPanel(3);
        Text unlock = GameHost.FindObject("UnlockAtMountainText").GetComponent<Text>();
        TestGame.Tile(BunnyId.MANIACBUNNY).OnClick();
        // MANIACBUNNY names the mountain that unlocks it, while BONEBUNNY's mountain is shown as
        // ???.
        Assert.Equal("Unlocks at mountain 2", unlock.text);
        TestGame.Tile(BunnyId.BONEBUNNY).OnClick();
        Assert.Equal("Unlocks at mountain ???", unlock.text);
        TestGame.Tile(BunnyId.ZOMBIEBUNNY).OnClick();
        // ZOMBIEBUNNY opens the bingo bunny popup instead of setting an unlock text.
        Assert.True(Shop.bingoBunnyPopup.gameObject.activeSelf);
        TestGame.Press(KeyCode.Escape);
        Assert.False(Shop.shopPopupsContainer.gameObject.activeSelf);
        // The first back closed only the popup container; this second one leaves the shop for the
        // main menu.
        TestGame.Press(KeyCode.Escape);
        Assert.Same(UI.mainMenuUI, UI.ActiveUI);
    }

    [Fact]
    public void BuyingABunnyWithCarrotsOwnsAndSelectsItButNotWithoutThem()
    {
        TestGame.StartReturning();
        Data.Carrots = 300;
        UI.ShowBunniesUI(false);
        TestGame.Tile(BunnyId.SPOOKYBUNNY).OnClick();
        Shop.OnBuyBunnyClick();
        // SPOOKYBUNNY costs 250: 300 - 250 = 50, and the spend is recorded with the reason bunny.
        Assert.Equal(50, Data.Carrots);
        Assert.True(Data.GetBunnyOwnership(BunnyId.SPOOKYBUNNY));
        Assert.Equal(BunnyId.SPOOKYBUNNY, Data.SelectedBunnyId);
        Assert.True(Recorded("CarrotsSpent {Amount=250, Reason=bunny}"));

        TestGame.Tile(BunnyId.POOBUNNY).OnClick();
        Shop.OnBuyBunnyClick();
        // With 50 left, POOBUNNY cannot be bought, so the balance and its ownership stay as they
        // were.
        Assert.Equal(50, Data.Carrots);
        Assert.False(Data.GetBunnyOwnership(BunnyId.POOBUNNY));
    }

    [Fact]
    public void APremiumBunnyIsOwnedWhenTheStorePays()
    {
        TestGame.StartReturning();
        UI.ShowBunniesUI(false);
        Shop.ShowPanel(2);
        TestGame.Tile(BunnyId.GROOVYBUNNY).OnClick();
        Assert.True(Shop.premiumBunny1Popup.gameObject.activeSelf);
        // The store is told to pay the next purchase, so the buy command for the popup's product
        // goes through.
        IAPButtonStoreManager.Instance.PayNextPurchase();
        GameHost.Execute("buy premiumbunny1");
        Assert.True(Data.GetBunnyOwnership(BunnyId.GROOVYBUNNY));
        Assert.Equal(BunnyId.GROOVYBUNNY, Data.SelectedBunnyId);
        Assert.True(Recorded("business 99 USD Bunny/premiumbunny1 cart BunnyShop"));
    }

    [Fact]
    public void TheSelectedBunnyAndItsThemeComeBackAtTheNextStart()
    {
        string folder = TestGame.StartReturning();
        Data.SetBunnyOwnership(BunnyId.FROSTYBUNNY, true);
        UI.ShowBunniesUI(false);
        TestGame.Tile(BunnyId.FROSTYBUNNY).OnClick();
        // Leaving the game saves PlayerPrefs.
        PlayerPrefs.Save();

        TestGame.Start(folder);
        Assert.Equal(BunnyId.FROSTYBUNNY, PlayerController.instance.SelectedBunny.bunnyId);
        Assert.Equal(ThemeId.Frosty, ThemeManager.Instance.CurrentTheme.Id);
    }

    [Fact]
    public void TheGachaponGivesATrialRoundWithAnUnownedBunnyAfterAFinishedAd()
    {
        TestGame.StartReturning();
        UI.mainMenuUI.OnGachaponClick();
        Engine.RunSeconds(1f);
        Assert.True(Shop.panels[1].gameObject.activeSelf);
        // With no finished result queued, the click leaves the gachapon showing its disabled video
        // button.
        Shop.OnWatchGachaponVideoClick();
        Assert.True(Shop.gachaponDisabledVideoAdButton.gameObject.activeSelf);

        Shop.ShowPanel(1);
        Advertisement.SetNextResult(ShowResult.Finished);
        Shop.OnWatchGachaponVideoClick();
        Engine.RunSeconds(3f);
        BunnyId trial = Shop.gachapon.bunnyId;
        // The trial bunny stays unowned and has one round to play.
        Assert.False(Data.GetBunnyOwnership(trial));
        Assert.Equal(1, Data.GachaponBunnyRoundsLeft);
        Assert.True(Recorded("achievement ACHIEVEMENT_ID_GACHAPON at 100%"));
        Shop.OnGachaponTryClick();
        Engine.RunSeconds(1f);
        Assert.Same(UI.inGameUI, UI.ActiveUI);
        Assert.Equal(trial, PlayerController.instance.SelectedBunny.bunnyId);

        // The trial's one round over, the default bunny comes back.
        GameManager.Instance.OnGameOver();
        TestGame.Press(KeyCode.Escape);
        // Back from that game over brings back FATBUNNY, since the trial's round is used up.
        Assert.Equal(BunnyId.FATBUNNY, BunniesManager.Instance.SelectedBunnyId);
    }

    [Fact]
    public void SharingANewBunnyGivesAHundredCarrots()
    {
        TestGame.StartReturning();
        Data.Carrots = 250;
        UI.ShowBunniesUI(false);
        TestGame.Tile(BunnyId.SPOOKYBUNNY).OnClick();
        // Buying SPOOKYBUNNY takes all 250 carrots, and sharing then gives 100, hence a balance of
        // 100.
        Shop.OnBuyBunnyClick();
        Shop.newBunnyAnimation.OnShareClick();
        Engine.RunSeconds(1f);

        // The share record has an empty message and the screenshot's full path.
        Assert.True(Recorded("share \"\" with " + Path.Combine(Application.persistentDataPath, "FatBunny.png")));
        Assert.Equal(100, Data.Carrots);
    }

    [Fact]
    public void TheCarrotShopGivesAHundredCarrotsForAFinishedAd()
    {
        TestGame.StartReturning();
        UI.ShowBunniesUI(false);
        // Get-carrots in the bunny shop opens the carrot shop; back from there goes to the main
        // menu, not to the bunny shop.
        Shop.OnGetCarrotsClick();
        Engine.RunSeconds(1f);
        Assert.Same(UI.carrotShopUI, UI.ActiveUI);
        UI.carrotShopUI.OnWatchVideoAdClick();
        // No result was queued, so the balance stays at 0.
        Assert.Equal(0, Data.Carrots);

        Advertisement.SetNextResult(ShowResult.Finished);
        UI.carrotShopUI.OnWatchVideoAdClick();
        Assert.Equal(100, Data.Carrots);
        Assert.True(Recorded("CarrotsEarned {Amount=100, Reason=unityad}"));
        TestGame.Press(KeyCode.Escape);
        Assert.Same(UI.mainMenuUI, UI.ActiveUI);
    }

    [Fact]
    public void ACarrotPackPaysItsCarrotsWhenTheStorePays()
    {
        TestGame.StartReturning();
        UI.ShowCarrotShopUI(false);
        IAPButtonStoreManager.Instance.PayNextPurchase();
        GameHost.Execute("buy carrotpack1");
        IAPButtonStoreManager.Instance.PayNextPurchase();
        GameHost.Execute("buy carrotpack2");
        // The two packs total 11000; carrotpack1 gives 1000, as the in-round shop test shows, so
        // carrotpack2 gives 10000.
        Assert.Equal(11000, Data.Carrots);
        Assert.Equal("11000", UI.carrotShopUI.carrotsText.text);
        Assert.True(Recorded("business 699 USD CarrotPack/carrotpack2 cart CarrotShop"));
    }

    [Fact]
    public void RestorePurchasesSaysSoOnTheSettingsScreenOnly()
    {
        TestGame.StartReturning();
        GameManager.Instance.OnRestorePurchases();
        // Away from the settings screen the popup stays hidden; on settings it shows, and back
        // then closes only the popup.
        Assert.False(UI.settingsUI.restorePurchasesPopup.activeInHierarchy);
        UI.ShowSettingsUI(false);
        GameManager.Instance.OnRestorePurchases();
        Assert.True(UI.settingsUI.restorePurchasesPopup.activeSelf);
        TestGame.Press(KeyCode.Escape);
        Assert.False(UI.settingsUI.restorePurchasesPopup.activeSelf);
        Assert.Same(UI.settingsUI, UI.ActiveUI);
    }

    [Theory]
    [InlineData("en_US.UTF-8", "Developed by", "VelveZo")]
    [InlineData("zh_CN.UTF-8", "由VelveZo开发", "")]
    public void TheCreditsNameTheDeveloperInTheLanguagesWordOrder(string locale, string developedBy, string name)
    {
        // In the zh_CN case the whole credit sits in the first text and the name text is empty,
        // while en_US splits it across the two texts.
        TestGame.InLocale(locale, () =>
        {
            TestGame.StartReturning();
            UI.ShowSettingsUI(false);
            UI.ShowCreditsUI(false);
            Engine.RunSeconds(1f);
            Assert.Equal(developedBy, GameHost.FindObject("developedByText").GetComponent<Text>().text);
            Assert.Equal(name, GameHost.FindObject("velveZoText").GetComponent<Text>().text);
            TestGame.Press(KeyCode.Escape);
            Assert.Same(UI.settingsUI, UI.ActiveUI);
        });
    }

    [Fact]
    public void PlayGamesShowsAchievementsAndLeaderboardsAndSignsOutAndInAgain()
    {
        TestGame.StartReturning();
        UI.ShowSettingsUI(false);
        UI.ShowGooglePlayGamesUI(false);
        GooglePlayGamesUIController playGames = UI.googlePlayGamesUI;
        // Found once while hidden; the same object is checked again after signing back in.
        GameObject signingIn = GameHost.FindObject("SigningIn");
        Assert.False(signingIn.activeInHierarchy);
        playGames.OnAchievementsClick();
        playGames.OnLeaderboardsClick();
        playGames.OnSignOutClick();
        Engine.RunSeconds(1f);
        Assert.Same(UI.settingsUI, UI.ActiveUI);
        Assert.False(GooglePlayGamesManager.Instance.IsSignedIn);

        // Reopening signs in again at once while SigningIn is shown, and three seconds later
        // SigningIn is hidden.
        UI.ShowGooglePlayGamesUI(false);
        Assert.True(signingIn.activeInHierarchy);
        Assert.True(GooglePlayGamesManager.Instance.IsSignedIn);
        Engine.RunSeconds(3f);
        Assert.False(signingIn.activeInHierarchy);
        // The first record is the silent sign-in made at start; the list fixes the whole order of
        // Play Games calls.
        Assert.Equal(new[] { "signed in as the local player (silently)", "achievements shown", "leaderboards shown", "signed out", "signed in as the local player" },
            Engine.Records.FindAll(r => r.Channel == "Play Games").ConvertAll(r => r.Text));
    }

    /// <summary>
    /// Matches the text exactly, on any channel.
    /// </summary>
    private static bool Recorded(string text) { return Engine.Records.Exists(r => r.Text == text); }

    private static BingoCard Card() { return BingoSystemController.instance.CurrentCard; }

    /// <summary>
    /// A Buy tile for FATBUNNY with no value; the default bunny is owned, so every check finds this
    /// tile met.
    /// </summary>
    private static BingoTile FatOwned() { return new BingoTile(BunnyId.FATBUNNY, BingoCondition.Buy, null); }

    /// <summary>A round whose card is won at its game over: the owned bunny fills the diagonal.</summary>
    private static BingoCard StartRoundOnAWinningCard()
    {
        BingoCard card = null;
        TestBunny.StartRound(() =>
        {
            // Taken inside the setup so the returned object is the card this round checks at game
            // over.
            card = Card();
            foreach (int i in new[] { 0, 4, 8 })
                card.Tiles[i] = FatOwned();
        });
        return card;
    }
}
