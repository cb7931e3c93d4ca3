/*
 * Drives whole rounds in the game: each test starts a game, advances simulated time with
 * Engine.RunSeconds or RunFrames, moves the bunny by holding the jump for a frame count that
 * TestBunny works out, and then checks screens, saved values and recorded calls. Every test reads
 * and writes the same singletons (UIManager, PlayerDataManager, GameManager, WorldManager)
 * directly. The helpers at the bottom chain together: NextFlat finds the flat after the one under
 * the bunny, HopOn lands on it and HitTheSlope misses it so the bunny loses. OnMountain picks the
 * mountain by setting the checkpoint before the head-start boost, then waits six seconds for the
 * bunny to arrive there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using static UnityEngine.Purchasing.IAPButton;
using UnityStandIn;
using Xunit;

/// <summary>
/// The round's jobs as the player reaches them, from how-to-play to game over.
/// </summary>
public class RoundJobTests : GameTest
{
    /// <summary>
    /// Re-read through UIManager on every access rather than cached, so it always returns whatever
    /// inGameUI UIManager.Instance holds at that moment.
    /// </summary>
    private static InGameUIController InGame { get { return UIManager.Instance.inGameUI; } }

    [Fact]
    public void HowToPlaysNextPageOffersOKAndItsFirstPageNext()
    {
        // The second of frames that follows lets start-up finish before the how-to-play controller
        // is driven by hand.
        TestGame.Start();
        Engine.RunSeconds(1f);
        HowToPlayUIController howToPlay = UIManager.Instance.howToPlayUI;
        // One next click already reaches a page whose button is OK instead of Next, and one
        // previous click brings Next back.
        howToPlay.OnNextClick();
        Assert.False(howToPlay.nextButton.gameObject.activeSelf);
        Assert.True(howToPlay.okButton.gameObject.activeSelf);
        howToPlay.OnPreviousClick();
        Assert.True(howToPlay.nextButton.gameObject.activeSelf);
        Assert.False(howToPlay.okButton.gameObject.activeSelf);
    }

    [Fact]
    public void PastAPeakComesTheNextMountainAndItsFlagAndSignSaveCheckpoints()
    {
        // The second mountain's peak holds a skin, whose reward takes the controls.
        PlayerController bunny = OnMountain(2);
        // Kept because the current mountain changes once the peak is passed, and the loop below
        // must compare against this one's peak.
        Mountain mountain = WorldManager.Instance.CurrentMountainInPlay;
        // The landform count at this point is also the list index where the next generated
        // mountain is expected once the peak is passed.
        int landforms = WorldManager.Instance.Landforms.Count;
        while (TestBunny.FlatUnderBunny() != mountain.PeakPlatform)
            HopOn();
        // OnMountain(2) set checkpoint 4 = 2 * 2, so reaching the peak moves it to 5: each
        // mountain has two checkpoints, its start and its peak.
        Assert.Equal(5, PlayerDataManager.Instance.Checkpoint);
        Assert.True(mountain.FlagPole.gameObject.activeSelf);
        // Standing on the peak has not yet added any landform.
        Assert.Equal(landforms, WorldManager.Instance.Landforms.Count);

        // Past the peak, WorldManager generates the next mountain; its start is checkpoint 6.
        HopOn();
        // The new mountain sits at the old count, so it was appended after every existing
        // landform.
        var next = (Mountain)WorldManager.Instance.Landforms[landforms];
        // Index 3 is one more than the mountain of index 2 the bunny came from.
        Assert.Equal(3, next.Index);
        // Hops to the last flat in TestBunny.Flats(), from where a single jump reaches the new
        // mountain's starting platform.
        while (TestBunny.FlatUnderBunny() != TestBunny.Flats()[TestBunny.Flats().Count - 1])
            HopOn();
        TestBunny.Hold(TestBunny.FramesToLandOn(next.StartingPlatform));
        // Checkpoint 6 = 2 * 3, the same start-of-mountain rule that OnMountain writes.
        Assert.Equal(6, PlayerDataManager.Instance.Checkpoint);
        Assert.True(next.MountainSign.GetComponent<Animator>().enabled);
        // The camera is expected to have followed the bunny to within six units horizontally.
        Assert.InRange(Camera.main.transform.position.x - bunny.transform.position.x, -6f, 6f);
    }

    [Fact]
    public void AWonSkinIsSharedOnceItsShareButtonIsArmed()
    {
        TestBunny.StartRound(() =>
        {
            // Checkpoint 3 is odd, 2 * 1 + 1, so the head start takes the bunny to the peak of the
            // mountain of index 1, where the skin reward is shown.
            PlayerDataManager.Instance.Checkpoint = 3;
            GameManager.Instance.OnHeadStartBoostPurchased();
        });
        PeakRewardUIController reward = UIManager.Instance.peakRewardUI;
        // Polls one frame at a time, for at most 900 frames, until the peak reward is the active
        // screen; the cast lets the two be compared as the same interface reference.
        for (int i = 0; i < 900 && UIManager.Instance.ActiveUI != (IUIController)reward; i++)
            Engine.RunFrames(1);
        // Reaching that peak owns MANIACBUNNY and flags new bunnies for the shop.
        Assert.True(PlayerDataManager.Instance.GetBunnyOwnership(BunniesManager.BunnyId.MANIACBUNNY));
        Assert.True(PlayerDataManager.Instance.NewBunniesAvailable);
        // This first click is expected to do nothing: a second later there is still no NativeShare
        // record.
        reward.OnShareButtonClick();
        Engine.RunSeconds(1f);
        Assert.DoesNotContain(Engine.Records, r => r.Channel == "NativeShare");

        // The show clip has armed the button.
        reward.OnShareButtonClick();
        Engine.RunSeconds(1f);
        // The share popup stops time while it is open.
        Assert.Equal(0f, Time.timeScale);
        // The screenshot is written under a fixed file name in the persistent data path, and the
        // share record's text ends with that full path.
        string shot = Path.Combine(Application.persistentDataPath, "FatBunny.png");
        Assert.True(File.Exists(shot));
        Assert.Contains(Engine.Records, r => r.Channel == "NativeShare" && r.Text.EndsWith(shot));

        // Hiding the popup alone does not hand back control; thirty seconds allows the rest of the
        // reward sequence to finish, restore control and set the time scale back to 1.
        reward.HideSharePopup();
        Engine.RunSeconds(30f);
        Assert.True(PlayerController.instance.isControllable);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AReleaseWhilePausedJumpsNowhere()
    {
        PlayerController bunny = TestBunny.StartRound();
        GameObject button = Host.GameHost.Find<JumpButtonController>(true).gameObject;
        // Holding the jump button starts the squash; ten frames later Escape pauses the game.
        Engine.PointerDown(button);
        Engine.RunFrames(10);
        TestGame.Press(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        // A release while paused must not launch the jump: a second of frames later the bunny is
        // still SQUASHING.
        Engine.PointerUp(button);
        Engine.RunSeconds(1f);
        Assert.Equal(PlayerController.BunnyState.SQUASHING, bunny.State);

        // Resuming drops the unfinished squash back to IDLE instead of jumping, and the player
        // keeps control.
        InGame.OnResumeClick();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(PlayerController.BunnyState.IDLE, bunny.State);
        Assert.True(bunny.isControllable);
    }

    [Fact]
    public void TheContinuePopupAsksForCarrotsTakesThemAndTimesOut()
    {
        PlayerController bunny = OnMountain(1);
        // Falling short of the next flat loses the round and opens the continue popup, whose first
        // price reads 100.
        HitTheSlope();
        Assert.Equal("100", InGame.continuePriceTexts[0].text);
        // 99 is one carrot short of the price, so buying opens the get-carrots popup rather than
        // continuing.
        PlayerDataManager.Instance.Carrots = 99;
        InGame.OnBuyContinueClick();
        Assert.True(InGame.getCarrotsPopup.gameObject.activeSelf);
        TestGame.Press(KeyCode.Escape);
        // Seven seconds after back closes the get-carrots popup the continue popup is still
        // showing, whereas later in this test seven seconds with no action lead to game over.
        Engine.RunSeconds(7f);
        Assert.True(InGame.continuePopup.gameObject.activeSelf);

        // 150 covers the price of 100, leaving 50 after the purchase.
        PlayerDataManager.Instance.Carrots = 150;
        InGame.OnBuyContinueClick();
        Assert.False(bunny.Lost);
        Assert.Equal(50, PlayerDataManager.Instance.Carrots);

        // The next continue costs twice as much; the countdown ends the round.
        HitTheSlope();
        Assert.Equal("200", InGame.continuePriceTexts[0].text);
        Engine.RunSeconds(7f);
        Assert.Same(UIManager.Instance.gameOverUI, UIManager.Instance.ActiveUI);
    }

    [Fact]
    public void AFinishedAdContinuesForNoCarrotsAndAFailedOneWaits()
    {
        // Exactly 100 carrots are enough for one paid continue at the first price.
        PlayerController bunny = OnMountain(1, () => PlayerDataManager.Instance.Carrots = 100);
        HitTheSlope();
        // A failed ad leaves the bunny lost and shows the disabled video button; the paid continue
        // then spends the 100 carrots.
        Advertisement.SetNextResult(ShowResult.Failed);
        InGame.OnWatchVideoClick();
        Engine.RunSeconds(7f);
        Assert.True(bunny.Lost);
        Assert.True(InGame.videoAdDisabledButtons[0].activeSelf);
        InGame.OnBuyContinueClick();

        HitTheSlope();
        Advertisement.SetNextResult(ShowResult.Finished);
        // The finished ad continues without spending, and the in-game carrot text shows the
        // round's collected count with a plus sign.
        InGame.OnWatchVideoClick();
        Assert.False(bunny.Lost);
        Assert.Equal("+" + GameManager.Instance.carrotsCollected, InGame.carrotsText.text);

        // Only a paid continue is left. Declined with back, the round earned what it collected.
        HitTheSlope();
        Assert.False(InGame.videoAdButtons[0].activeSelf);
        TestGame.Press(KeyCode.Escape);
        Assert.Equal("+" + GameManager.Instance.carrotsCollected, UIManager.Instance.gameOverUI.carrotsText.text);
    }

    [Fact]
    public void TheInRoundShopGivesAdCarrotsAndAPaidPack()
    {
        PlayerController bunny = OnMountain(1);
        HitTheSlope();
        // The continue click is made before the shop is opened directly with ShowCarrotShopPopup.
        InGame.OnBuyContinueClick();
        InGame.ShowCarrotShopPopup();
        // The no-internet popup stays hidden, so the shop's ad and pack offers are available.
        Assert.False(InGame.carrotShopNoInternetPopup.gameObject.activeSelf);
        int carrots = PlayerDataManager.Instance.Carrots;
        Advertisement.SetNextResult(ShowResult.Finished);
        InGame.OnWatchVideoAdForCarrots();
        Assert.Equal(carrots + 100, PlayerDataManager.Instance.Carrots);

        IAPButtonStoreManager.Instance.PayNextPurchase();
        Host.GameHost.Execute("buy carrotpack1");
        // carrotpack1 adds 1000 on top of the ad's 100, and the round's carrot text shows the new
        // total.
        Assert.Equal(carrots + 1100, PlayerDataManager.Instance.Carrots);
        Assert.Equal((carrots + 1100).ToString(), InGame.carrotsText.text);

        InGame.OnCloseCarrotShopPopup();
        InGame.OnBuyContinueClick();
        // Once the shop is closed, the larger balance pays for the continue.
        Assert.False(bunny.Lost);
    }

    [Fact]
    public void GameOverSavesAndReportsTheStatsAndHighScore()
    {
        // 99 saved hops plus the single hop below make 100, the total expected after the restart
        // and the count that the Hops_100 achievement needs.
        PlayerController bunny = OnMountain(1, () => PlayerDataManager.Instance.TotalNumHops = 99);
        HopOn();
        // On mountain index 1 a hop scores 2, which becomes the high score and the leaderboard
        // entry.
        HitTheSlope();
        InGame.OnCancelContinue();
        Engine.RunSeconds(1f);
        Assert.Equal("2", UIManager.Instance.gameOverUI.highscoreText.text);
        Assert.Contains(("Play Games", "score 2 to leaderboard YOUR_LEADERBOARD_ID"), Engine.Records);
        // OnMountain bought the head start, which accounts for the UseHeadtstart achievement being
        // reported.
        foreach (string achievement in new[] { GooglePlayGamesManager.Achievements.Hops_100, GooglePlayGamesManager.Achievements.UseHeadtstart })
            Assert.Contains(("Play Games", "achievement " + achievement + " at 100%"), Engine.Records);

        // Restarting from the same persistent folder shows that the values were written to disk
        // and not only held in memory.
        TestGame.Start(Application.persistentDataPath);
        Assert.Equal(2, PlayerDataManager.Instance.Highscore);
        Assert.Equal(100, PlayerDataManager.Instance.TotalNumHops);
    }

    [Fact]
    public void GameOverDoublesCarrotsForAnAdAndBackGoesToTheMainMenu()
    {
        PlayerController bunny = TestBunny.StartRound(() => PlayerDataManager.Instance.ShowedFirstDeathPopup = true);
        // Hops until at least one carrot has been collected, so the doubling has something to
        // show.
        while (GameManager.Instance.carrotsCollected == 0)
            HopOn();
        int collected = GameManager.Instance.carrotsCollected;
        HitTheSlope();
        GameOverUIController gameOver = UIManager.Instance.gameOverUI;
        Assert.Equal(bunny.Score.ToString(), gameOver.scoreText.text);
        Assert.True(gameOver.videoAdPanel.activeSelf);

        Advertisement.SetNextResult(ShowResult.Finished);
        gameOver.OnWatchAdForDoubleCarrots();
        // A finished ad doubles the amount shown: with 3 collected the text reads +6.
        Assert.Equal("+" + 2 * collected, gameOver.carrotsText.text);

        TestGame.Press(KeyCode.Escape);
        Assert.Same(UIManager.Instance.mainMenuUI, UIManager.Instance.ActiveUI);
        // The main-menu total equals exactly the doubled amount, so the doubled carrots, not the
        // single ones, went to the balance.
        Assert.Equal(2 * collected + "", UIManager.Instance.mainMenuUI.carrotsText.text);
    }

    [Fact]
    public void BingoFromTheGameOverReturnsToItAndTheNextRoundStartsOnTheFirstMountain()
    {
        OnMountain(1);
        HitTheSlope();
        InGame.OnCancelContinue();
        Engine.RunSeconds(1f);
        // Bingo opened from game over returns to game over on back, not to the main menu.
        UIManager.Instance.gameOverUI.OnBingoButtonClicked();
        Engine.RunSeconds(1f);
        TestGame.Press(KeyCode.Escape);
        Assert.Same(UIManager.Instance.gameOverUI, UIManager.Instance.ActiveUI);

        TestGame.Press(KeyCode.Escape);
        // After a second back leaves game over, Play(false) starts the next round; three seconds
        // in, it is on mountain index 0 although the last round reached index 1.
        GameManager.Instance.Play(false);
        Engine.RunSeconds(3f);
        Assert.Equal(0, WorldManager.Instance.CurrentMountainInPlay.Index);
    }

    [Fact]
    public void TheBunnyLandsOnFlatsAsLowAsTheWorldSinks()
    {
        // Seeded 102, mountain 11 falls from its peak to a tail flat at -34.7.
        PlayerController bunny = TestBunny.StartRound(() =>
        {
            UnityEngine.Random.InitState(102);
            // Rebuilding the world right after seeding makes the mountain layout repeat from run
            // to run.
            GameManager.Instance.InitializeWorld();
            // Checkpoint 23 is odd, 2 * 11 + 1, so the head start takes the bunny to the peak of
            // mountain index 11.
            PlayerDataManager.Instance.Checkpoint = 23;
            GameManager.Instance.OnHeadStartBoostPurchased();
        });
        Engine.RunSeconds(20f);
        // Hops down until the bunny is below -32, near the -34.7 flat, or the round is lost; a
        // lost bunny fails the IDLE check that follows.
        while (bunny.transform.position.y > -32f && !bunny.Lost)
            HopOn();
        Assert.Equal(PlayerController.BunnyState.IDLE, bunny.State);
    }

    /// <summary>A head start to the mountain of this index; past the first, deaths offer a continue.</summary>
    private static PlayerController OnMountain(int index, Action before = null)
    {
        PlayerController bunny = TestBunny.StartRound(() =>
        {
            // 2 * index is the starting checkpoint of that mountain, so index 1 gives checkpoint
            // 2.
            PlayerDataManager.Instance.Checkpoint = 2 * index;
            // The caller's setup runs after the checkpoint and before the boost, so it can change
            // saved values the round reads when it starts.
            before?.Invoke();
            GameManager.Instance.OnHeadStartBoostPurchased();
        });
        // Six seconds let the head start carry the bunny onto the target mountain before its index
        // is checked.
        Engine.RunSeconds(6f);
        Assert.Equal(index, WorldManager.Instance.CurrentMountainInPlay.Index);
        return bunny;
    }

    /// <summary>
    /// Holds the jump for exactly the frame count TestBunny computes to land on the next flat.
    /// </summary>
    private static void HopOn() { TestBunny.Hold(TestBunny.FramesToLandOn(NextFlat())); }

    /// <summary>
    /// Holds for the frame count that drops the bunny into the slope short of the next flat, which
    /// loses the round.
    /// </summary>
    private static void HitTheSlope() { TestBunny.Hold(TestBunny.FramesToHitTheSlopeUpTo(NextFlat())); }

    private static GameObject NextFlat()
    {
        List<GameObject> flats = TestBunny.Flats();
        // The flat after the one under the bunny; IndexOf returns -1 for a flat that is not
        // listed, which gives flat 0, and on the last listed flat the index runs past the end of
        // the list.
        return flats[flats.IndexOf(TestBunny.FlatUnderBunny()) + 1];
    }

}
