/*
 * Walks UIManager through its screens: each Show call is followed by a second of frames so its
 * transition can finish, then the screen must be ActiveUI and the one before it hidden. The
 * back-button tests send Escape or host command lines and read ActiveUI afterwards. The tile,
 * reset and interstitial tests read the PlayerDataManager, BunniesManager and ad records that the
 * screens change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using BunnyId = BunniesManager.BunnyId;

/// <summary>
/// The screens as UIManager switches them, the back button, the shop's bunny tiles and the
/// settings screen's reset.
/// </summary>
public class ScreenTests : GameTest
{
    [Fact]
    public void EachShowMakesItsScreenTheOneInUseAndHidesTheLast()
    {
        TestGame.Start();
        UIManager ui = UIManager.Instance;
        // In this order no screen follows itself, and the main menu comes twice so that showing it
        // again after another screen is covered as well.
        var steps = new (Action Show, MonoBehaviour Screen)[]
        {
            (() => ui.ShowMainMenuUI(false), ui.mainMenuUI),
            (() => ui.ShowBunniesUI(false), ui.bunniesUI),
            (() => ui.ShowMainMenuUI(true), ui.mainMenuUI),
            (() => ui.ShowCarrotShopUI(false), ui.carrotShopUI),
            (() => ui.ShowSettingsUI(false), ui.settingsUI),
            (() => ui.ShowCreditsUI(false), ui.creditsUI),
            (() => ui.ShowGooglePlayGamesUI(false), ui.googlePlayGamesUI),
            (() => ui.ShowBingoUI(true), ui.bingoUI),
            (() => ui.ShowHowToPlayUI(), ui.howToPlayUI),
            (() => ui.ShowTutorialUI(), ui.tutorialUI),
            (() => ui.ShowPeakRewardUI("Fat Bunny", true), ui.peakRewardUI),
            (() => ui.ShowInGameUI(false), ui.inGameUI),
        };
        MonoBehaviour last = null;
        foreach (var (show, screen) in steps)
        {
            show();
            Engine.RunSeconds(1f);
            // ActiveUI is typed as the interface, so reference identity is what is compared.
            Assert.True(ReferenceEquals(screen, ui.ActiveUI), screen.name + " is not in use");
            Assert.True(screen.gameObject.activeSelf, screen.name);
            // Without the inequality check, a screen shown twice in a row would be required to be
            // both active and hidden.
            if (last != null && last != screen)
                Assert.False(last.gameObject.activeSelf, last.name);
            last = screen;
        }
    }

    [Fact]
    public void TheBackButtonGoesToTheScreenInUse()
    {
        TestGame.Start();
        UIManager ui = UIManager.Instance;
        ui.ShowSettingsUI(false);
        Engine.RunSeconds(1f);

        TestGame.Press(KeyCode.Escape);
        Assert.Same(ui.mainMenuUI, ui.ActiveUI);
    }

    [Fact]
    public void BackWhileTheMenusHideClipPlaysKeepsTheMenuOnAndItsButtonsWork()
    {
        TestGame.StartReturning();
        // Back arrives 0.2 seconds into the menu's hide clip; the main menu's Play still starts a
        // round afterwards, and the menu ends up hidden behind the in-game screen.
        foreach (string line in new[] { "click UIManager.ShowBunniesUI false", "wait 0.2", "back", "wait 1", "click GameManager.Play false", "wait 1" })
            Host.GameHost.Execute(line);

        Assert.Same(UIManager.Instance.inGameUI, UIManager.Instance.ActiveUI);
        Assert.False(UIManager.Instance.mainMenuUI.gameObject.activeSelf);
    }

    [Fact]
    public void ATileShowsItsBunnysStateAndItsClickSelectsOrOffersIt()
    {
        TestGame.Start();
        UIManager.Instance.ShowBunniesUI(false);
        Engine.RunSeconds(1f);
        BunniesUIController shop = UIManager.Instance.bunniesUI;
        ShopBunnyController fat = TestGame.Tile(BunnyId.FATBUNNY), spooky = TestGame.Tile(BunnyId.SPOOKYBUNNY), bone = TestGame.Tile(BunnyId.BONEBUNNY);

        Assert.False(fat.lockIcon.activeSelf);
        Assert.True(fat.IsSelected);
        // Locked SPOOKYBUNNY shows its own sprite, while BONEBUNNY, whose unlock mountain the shop
        // shows as ???, shows the shop's hidden sprite.
        Assert.True(spooky.lockIcon.activeSelf);
        Assert.Same(BunniesManager.Instance.GetBunny(BunnyId.SPOOKYBUNNY).sprite, spooky.bunnySprite.sprite);
        Assert.Same(shop.hiddenSprite, bone.bunnySprite.sprite);

        // Owned: the click selects it and deselects the others.
        PlayerDataManager.Instance.SetBunnyOwnership(BunnyId.SPOOKYBUNNY, true);
        spooky.OnClick();
        Assert.Equal(BunnyId.SPOOKYBUNNY, BunniesManager.Instance.SelectedBunnyId);
        Assert.True(spooky.IsSelected);
        Assert.False(fat.IsSelected);
    }

    [Fact]
    public void ResettingProgressFromSettingsStartsTheSavedDataTheBunnyAndTheCardAgain()
    {
        TestGame.StartReturning();
        PlayerDataManager.Instance.Carrots = 500;
        PlayerDataManager.Instance.SetBunnyOwnership(BunnyId.FROSTYBUNNY, true);
        BunniesManager.Instance.SelectBunny(BunnyId.FROSTYBUNNY);
        UIManager.Instance.ShowSettingsUI(false);
        SettingsUIController settings = UIManager.Instance.settingsUI;
        settings.ShowResetProgressPopup();
        Assert.True(settings.resetProgressPopup.activeSelf);

        settings.OnResetProgressConfirm();
        // The theme is back to Default at once, before any frame runs.
        Assert.Equal(ThemeId.Default, ThemeManager.Instance.CurrentTheme.Id);
        // Two frames let the rest of the reset finish, after which UIManager holds a newly built
        // settings controller.
        Engine.RunFrames(2);

        Assert.Equal(0, PlayerDataManager.Instance.Carrots);
        Assert.False(PlayerDataManager.Instance.GetBunnyOwnership(BunnyId.FROSTYBUNNY));
        Assert.Equal(3, PlayerDataManager.Instance.InterstitialAdCounter);
        Assert.NotSame(settings, UIManager.Instance.settingsUI);
        // A drawn card in place of the saved one, whose tiles all ask for 10000 hops.
        Assert.Contains(BingoSystemController.instance.CurrentCard.Tiles, t => t.Value != 10000);
    }

    [Fact]
    public void TheInterstitialShowsAtEveryFifthGameOver()
    {
        TestBunny.StartRound();
        // As GameManager leaves it after a first run's game over.
        PlayerDataManager.Instance.InterstitialAdCounter = 4;

        // From 4, this game over shows an interstitial and sets the counter to 0; four more raise
        // it back to 4 without showing one, and the fifth shows the second.
        GameManager.Instance.OnGameOver();
        Assert.Equal(1, Interstitials());
        Assert.Equal(0, PlayerDataManager.Instance.InterstitialAdCounter);
        for (int i = 0; i < 4; i++)
            GameManager.Instance.OnGameOver();
        Assert.Equal(1, Interstitials());
        GameManager.Instance.OnGameOver();
        Assert.Equal(2, Interstitials());
        Assert.Same(UIManager.Instance.gameOverUI, UIManager.Instance.ActiveUI);
    }

    private static int Interstitials()
    {
        // Counts recorded Ads calls that show the interstitial placement; the trailing space stops
        // a longer placement name with the same prefix from matching.
        return Engine.Records.FindAll(r => r.Channel == "Ads" && r.Text.StartsWith("show " + MonetizationManager.UNITYADS_INTERSTITIAL + " ")).Count;
    }


}
