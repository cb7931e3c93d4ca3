using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;
using BunnyId = BunniesManager.BunnyId;

/// <summary>
/// The bunny's round: hops and super hops, deaths, carrots, revives, the head start, peak skins
/// and the tutorial, with the jump button as the player presses it.
/// </summary>
public class RoundTests : GameTest
{
    [Fact]
    public void TheHeadStartLandsOnTheCheckpointMountainWhereHopsScoreByItsMultiplier()
    {
        // Checkpoint 4 is the sign of mountain 3 (index 2), so each platform scores 3 there.
        PlayerController bunny = TestBunny.StartRound(() =>
        {
            PlayerDataManager.Instance.Checkpoint = 4;
            GameManager.Instance.OnHeadStartBoostPurchased();
        });
        Engine.RunSeconds(6f);
        List<GameObject> flats = TestBunny.Flats();
        int at = flats.IndexOf(TestBunny.FlatUnderBunny());
        TestBunny.Hold(TestBunny.FramesToLandOn(flats[at + 1]));
        Assert.Same(flats[at + 1], TestBunny.FlatUnderBunny());
        Assert.Equal(3, bunny.Score);
        Assert.Equal(0, bunny.NumSuperHops);

        TestBunny.Hold(TestBunny.FramesToLandOn(flats[at + 3]));
        Assert.Same(flats[at + 3], TestBunny.FlatUnderBunny());
        Assert.Equal(3 + 2 * 3, bunny.Score);
        Assert.Equal(2, bunny.NumHops);
        Assert.Equal(1, bunny.NumSuperHops);
        Assert.Equal("9", UIManager.Instance.inGameUI.scoreText.text);
    }

    [Fact]
    public void ASlopeSmacksTheBunnyAndTheFirstDeathTipRevivesItWhereItStood()
    {
        PlayerController bunny = TestBunny.StartRound();
        GameObject stoodOn = TestBunny.FlatUnderBunny();
        List<GameObject> flats = TestBunny.Flats();
        TestBunny.Hold(TestBunny.FramesToHitTheSlopeUpTo(flats[flats.IndexOf(stoodOn) + 1]));
        Assert.Equal(PlayerController.BunnyState.SMACKED, bunny.State);
        Assert.True(bunny.Lost);
        Assert.False(bunny.isControllable);

        // GameManager.OnDeath on the first mountain: the one-time tip, which back closes as its
        // button does, then a free revive.
        Engine.RunSeconds(1f);
        Assert.True(PlayerDataManager.Instance.ShowedFirstDeathPopup);
        TestGame.Press(KeyCode.Escape);
        Engine.RunSeconds(1f);
        Assert.False(bunny.Lost);
        Assert.True(bunny.isControllable);
        Assert.Same(stoodOn, TestBunny.FlatUnderBunny());
        Assert.Equal(0, bunny.timesRevived);
    }

    [Fact]
    public void TheWaterfallDrownsTheBunny()
    {
        PlayerController bunny = TestBunny.StartRound();
        PlayerDataManager.Instance.ShowedFirstDeathPopup = true;
        // The second mountain, which comes once the bunny passes the first peak, brings the
        // waterfall into the gap between them.
        WorldManager.Instance.GenerateMountain(false);
        // High above the gap, the shortest hop (about 1.2 s down to the water's top, 2.5 along)
        // comes down in the middle of the waterfall.
        Vector3 water = WorldManager.Instance.Waterfall.transform.position;
        bunny.transform.position = new Vector3(water.x - 2.5f, water.y + 12f, 0f);
        TestBunny.Hold(1);
        Assert.Equal(PlayerController.BunnyState.DROWNING, bunny.State);

        // On the first mountain, with the tip already seen, the round is over.
        Engine.RunSeconds(2f);
        Assert.Same(UIManager.Instance.gameOverUI, UIManager.Instance.ActiveUI);
    }

    [Fact]
    public void ACarrotAddsItsValueToTheRoundAndTheSavedTotal()
    {
        PlayerController bunny = TestBunny.StartRound();
        List<GameObject> flats = TestBunny.Flats();
        GameObject next = flats[flats.IndexOf(TestBunny.FlatUnderBunny()) + 1];
        int frames = TestBunny.FramesToLandOn(next);
        GameObject carrot = PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallCarrot);
        carrot.transform.position = next.transform.position + new Vector3(0f, 0.6745f, 0f);
        int saved = PlayerDataManager.Instance.Carrots;

        TestBunny.Hold(frames);
        Assert.Equal(1, GameManager.Instance.carrotsCollected);
        Assert.Equal(saved + 1, PlayerDataManager.Instance.Carrots);
        Assert.Equal("+1", UIManager.Instance.inGameUI.carrotsText.text);
        Assert.False(carrot.GetComponent<CircleCollider2D>().enabled);
    }

    [Fact]
    public void TheTutorialAndItsFreeTrajectoryLineEndOnTheFirstMountain()
    {
        TestGame.Start();
        UnityEngine.Random.InitState(TestBunny.Seed);
        GameManager.Instance.InitializeWorld();
        UIManager.Instance.howToPlayUI.OnOkClick();
        Engine.RunSeconds(3f);
        Assert.True(GameManager.Instance.IsTutorialActive);
        Assert.Same(UIManager.Instance.tutorialUI, UIManager.Instance.ActiveUI);

        // From the cliff to the hill, then from the hill to the first mountain.
        foreach (int landform in new[] { 1, 2 })
        {
            GameObject target = WorldManager.Instance.Landforms[landform].StartingPlatform;
            TestBunny.Hold(TestBunny.FramesToLandOn(target));
        }

        Assert.False(GameManager.Instance.IsTutorialActive);
        Assert.True(PlayerDataManager.Instance.TutorialCompleted);
        Assert.Same(UIManager.Instance.inGameUI, UIManager.Instance.ActiveUI);
        // The cliff and the hill score nothing; the first mountain after them one per hop.
        Assert.Equal(1, PlayerController.instance.Score);

        // The tutorial's free trajectory line ended with it: no boost was bought.
        Engine.PointerDown(Host.GameHost.Find<JumpButtonController>(true).gameObject);
        Engine.RunFrames(5);
        Assert.Equal(PlayerController.BunnyState.SQUASHING, PlayerController.instance.State);
        Assert.False(PlayerController.instance.trajectoryLine.activeSelf);
    }
}
