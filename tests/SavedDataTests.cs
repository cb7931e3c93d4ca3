/*
 * Checks persistence by changing values, restarting the game from the same folder with
 * TestGame.Start(folder) and reading them back through the new singletons, which is why each
 * Instance is read again after a restart.
 */
using System;
using Xunit;
using BunnyId = BunniesManager.BunnyId;

/// <summary>
/// The saved player data and the mutes, through the managers GameManager creates.
/// </summary>
public class SavedDataTests : GameTest
{
    [Fact]
    public void SavedValuesSurviveARestartAndResetDataClearsThem()
    {
        string folder = TestGame.Start();
        // A local time with whole seconds, so the claim time can be compared for exact equality
        // after it is read back.
        var claimed = new DateTime(2026, 12, 1, 10, 30, 15, DateTimeKind.Local);
        PlayerDataManager data = PlayerDataManager.Instance;
        data.Carrots = 250;
        data.SetBunnyOwnership(BunnyId.POOBUNNY, true);
        data.LastTimeGiftBoxWasClaimed = claimed;
        data.TutorialCompleted = true;
        data.SaveData();

        TestGame.Start(folder);
        // The old reference belongs to the previous start, so Instance is read again.
        data = PlayerDataManager.Instance;
        Assert.Equal(250, data.Carrots);
        Assert.True(data.GetBunnyOwnership(BunnyId.POOBUNNY));
        Assert.Equal(claimed, data.LastTimeGiftBoxWasClaimed);

        data.ResetData();
        Assert.Equal(0, data.Carrots);
        Assert.False(data.GetBunnyOwnership(BunnyId.POOBUNNY));
        // ResetData keeps the default FATBUNNY owned and does not turn the game back into a first
        // run.
        Assert.True(data.GetBunnyOwnership(BunnyId.FATBUNNY));
        Assert.False(data.TutorialCompleted);
        Assert.False(data.IsFirstRun);
    }

    [Fact]
    public void TheMutesSurviveARestart()
    {
        string folder = TestGame.Start();
        SfxManager.Instance.MuteSfx();
        // The music mute is toggled through the in-game screen rather than a manager call.
        UIManager.Instance.inGameUI.ToggleMusicMute();

        TestGame.Start(folder);
        Assert.True(SfxManager.Instance.IsMuted);
        // The restored sfx mute reaches bunny jump audio and the waterfall, and the music mute
        // reaches every track.
        Assert.True(BunniesManager.Instance.GetBunny(BunnyId.POOBUNNY).jumpAudio.audioSource.mute);
        Assert.True(WaterfallSFXController.instance.audioSource.mute);
        Assert.All(MusicManager.Instance.musicList, music => Assert.True(music.audioSource.mute));

        SfxManager.Instance.UnMuteSfx();
        Assert.False(BunniesManager.Instance.GetBunny(BunnyId.POOBUNNY).jumpAudio.audioSource.mute);
        Assert.False(WaterfallSFXController.instance.audioSource.mute);
    }
}
