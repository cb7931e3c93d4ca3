using System;
using System.IO;
using Host;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// The start as the player meets it: the loading screen hands over to the game scene, which the
/// host builds with the objects and data the game's code reaches.
/// </summary>
public class HostTests
{
    [Fact]
    public void TheLoadingScreenHandsOverToTheBuiltGameScene()
    {
        GameHost.Start(Path.Combine(Path.GetTempPath(), "host-tests-" + Guid.NewGuid()), false);
        Assert.Equal(Scenes.LoadingScene, Engine.ActiveSceneName);

        GameHost.RunUntilScene(1, 10f);

        Assert.Equal(Scenes.GameScene, Engine.ActiveSceneName);
        // The persistent managers came from GameManager's prefabs.
        Assert.NotNull(MusicManager.Instance);
        Assert.NotNull(LocalizationDictionary.Instance);
        Assert.Equal(MonetizationManager.VELVEZO_BUNDLE_ID, MonetizationManager.Instance.bundleIdentifier);

        GameManager game = GameManager.Instance;
        Assert.NotNull(game.player);
        Assert.Same(CameraController.Instance, game.camera);
        Assert.Equal(BunniesManager.BunnyId.EASTERBUNNY, BunniesManager.Instance.GetBunny(BunniesManager.BunnyId.EASTERBUNNY).bunnyId);
        Assert.Equal(ThemeId.Easter, BunniesManager.Instance.GetBunny(BunniesManager.BunnyId.EASTERBUNNY).ThemeId);

        GameObject platform = WorldManager.Instance.platformPrefab;
        Assert.Equal(LayerMask.NameToLayer("Ground"), platform.layer);
        Assert.Equal(4f, platform.GetComponent<BoxCollider2D>().size.x);
        Assert.NotNull(WorldManager.Instance.smallCarrotPrefab.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>());

        Assert.Equal(new[] { 2, 4, 6, 8, 10, 12 }, PeakRewardsManager.Instance.mountainIndices);
        BingoUIController bingo = GameHost.Find<BingoUIController>(false);
        Assert.Equal(9, bingo.tiles.Length);
        Assert.NotNull(bingo.tiles[8].transform.Find("StampRingAnimation"));
        Assert.Equal("QuitGamePopup", UIManager.Instance.mainMenuUI.exitGamePopup.name);
        Assert.Empty(Engine.Errors);
    }
}
