using System;
using UnityEngine;
using Xunit;
using BunnyId = BunniesManager.BunnyId;

/// <summary>
/// The saved player data and the sound-effects mute, through the managers GameManager creates.
/// </summary>
public class SavedDataTests
{
    [Fact]
    public void AFirstRunGetsTheDataOfANewInstall()
    {
        TestGame.Start();
        PlayerDataManager data = PlayerDataManager.Instance;

        Assert.False(data.IsFirstRun);
        Assert.Equal(0, data.Carrots);
        Assert.True(data.GetBunnyOwnership(BunnyId.FATBUNNY));
        Assert.False(data.GetBunnyOwnership(BunnyId.POOBUNNY));
        Assert.Equal(BunnyId.FATBUNNY, data.SelectedBunnyId);
        // GameManager brings the first interstitial earlier on a first run.
        Assert.Equal(3, data.InterstitialAdCounter);
        Assert.True(BingoSystemController.instance.IsBingoAvailable);
        Assert.False(data.UnlockedTrajectoryBoost);
        Assert.False(data.UnlockedHeadstartBoost);

        // The boosts unlock with progress: a round played, a checkpoint past the first mountain.
        data.RoundsPlayed = 1;
        data.Checkpoint = 1;
        Assert.True(data.UnlockedTrajectoryBoost);
        Assert.False(data.UnlockedHeadstartBoost);
        data.Checkpoint = 2;
        Assert.True(data.UnlockedHeadstartBoost);
    }

    [Fact]
    public void SavedValuesSurviveARestartAndResetDataClearsThem()
    {
        string folder = TestGame.Start();
        var claimed = new DateTime(2026, 12, 1, 10, 30, 15, DateTimeKind.Local);
        PlayerDataManager data = PlayerDataManager.Instance;
        data.Carrots = 250;
        data.SetBunnyOwnership(BunnyId.POOBUNNY, true);
        data.LastTimeGiftBoxWasClaimed = claimed;
        data.TutorialCompleted = true;
        data.SaveData();
        // Not saved: lost when the player is killed.
        data.Highscore = 77;

        TestGame.Start(folder);
        data = PlayerDataManager.Instance;
        Assert.Equal(250, data.Carrots);
        Assert.True(data.GetBunnyOwnership(BunnyId.POOBUNNY));
        Assert.Equal(claimed, data.LastTimeGiftBoxWasClaimed);
        Assert.Equal(0, data.Highscore);

        data.ResetData();
        Assert.Equal(0, data.Carrots);
        Assert.False(data.GetBunnyOwnership(BunnyId.POOBUNNY));
        Assert.True(data.GetBunnyOwnership(BunnyId.FATBUNNY));
        Assert.False(data.TutorialCompleted);
        Assert.False(data.IsFirstRun);
    }

    [Fact]
    public void TheSoundEffectsMuteSurvivesARestart()
    {
        string folder = TestGame.Start();
        SfxManager.Instance.MuteSfx();

        TestGame.Start(folder);
        Assert.True(SfxManager.Instance.IsMuted);
        Assert.True(BunniesManager.Instance.GetBunny(BunnyId.POOBUNNY).jumpAudio.audioSource.mute);
        Assert.True(WaterfallSFXController.instance.audioSource.mute);

        SfxManager.Instance.UnMuteSfx();
        Assert.False(BunniesManager.Instance.GetBunny(BunnyId.POOBUNNY).jumpAudio.audioSource.mute);
        Assert.False(WaterfallSFXController.instance.audioSource.mute);
    }
}
