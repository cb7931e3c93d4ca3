using Host;
using UnityStandIn;
using Xunit;

/// <summary>
/// The start as the player meets it: the loading screen holds for its screen time, then hands over
/// to the game scene, which the host builds with the objects the game's code reaches.
/// </summary>
public class HostTests : GameTest
{
    [Fact]
    public void TheLoadingScreenHoldsForItsScreenTimeThenHandsOverToTheGameScene()
    {
        GameHost.Start(TestGame.NewDataFolder(), false);
        Assert.Equal(Scenes.LoadingScene, Engine.ActiveSceneName);
        Engine.RunSeconds(GameHost.Find<LoadingScreenManager>(true).screenTime - 0.1f);
        Assert.Equal(Scenes.LoadingScene, Engine.ActiveSceneName);

        GameHost.RunUntilScene(1, 0.2f);
        Assert.Equal(Scenes.GameScene, Engine.ActiveSceneName);
        // The persistent managers came from GameManager's prefabs.
        Assert.NotNull(MusicManager.Instance);
        Assert.NotNull(LocalizationDictionary.Instance);
        Assert.Equal(MonetizationManager.VELVEZO_BUNDLE_ID, MonetizationManager.Instance.bundleIdentifier);

        GameManager game = GameManager.Instance;
        Assert.NotNull(game.player);
        Assert.Same(CameraController.Instance, game.camera);
        Assert.Equal(BunniesManager.BunnyId.EASTERBUNNY, BunniesManager.Instance.GetBunny(BunniesManager.BunnyId.EASTERBUNNY).bunnyId);
    }
}
