using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Host;
using UnityStandIn;
using Xunit;

/// <summary>
/// A test that plays the game: at its end the engine has caught no exception, and the data
/// folders it made are gone.
/// </summary>
public abstract class GameTest : IDisposable
{
    public void Dispose()
    {
        if (Directory.Exists(TestGame.DataRoot))
            Directory.Delete(TestGame.DataRoot, true);
        Assert.Empty(Engine.Errors);
    }
}

/// <summary>
/// Starts the game as the host does: the loading screen, then the game scene, a few frames in.
/// </summary>
public static class TestGame
{
    public static readonly string DataRoot = Path.Combine(Path.GetTempPath(), "bunny-tests");

    public static string NewDataFolder()
    {
        return Path.Combine(DataRoot, Guid.NewGuid().ToString("N"));
    }

    /// <summary>Starts a returning player (the tutorial done) on the main menu, with a saved card,
    /// by default one that no test's round meets; returns the data folder.</summary>
    public static string StartReturning(BingoCard card = null)
    {
        string folder = Start();
        PlayerDataManager.Instance.TutorialCompleted = true;
        PlayerDataManager.Instance.SaveData();
        SaveCard(card);
        return Start(folder);
    }

    /// <summary>A card with these first tiles; the rest ask for 10000 hops, which no test round makes.</summary>
    public static BingoCard Card(params BingoTile[] tiles)
    {
        var card = new BingoCard(BingoDifficulty.Easy);
        for (int i = 0; i < card.Tiles.Length; i++)
            card.Tiles[i] = i < tiles.Length ? tiles[i] : new BingoTile(null, BingoCondition.Hops, 10000);
        return card;
    }

    /// <summary>Saves a bingo card in the data folder, as a returning player has one, for the next start.</summary>
    public static void SaveCard(BingoCard card = null)
    {
        card = card ?? Card();
        using (FileStream file = File.Create(UnityEngine.Application.persistentDataPath + "/bingo.txt"))
            new BinaryFormatter().Serialize(file, card);
    }

    /// <summary>Runs a test with the device language set to a locale, as the language extractor reads it.</summary>
    public static void InLocale(string locale, Action test)
    {
        string previous = Environment.GetEnvironmentVariable("LC_ALL");
        Environment.SetEnvironmentVariable("LC_ALL", locale);
        try
        {
            test();
        }
        finally
        {
            Environment.SetEnvironmentVariable("LC_ALL", previous);
        }
    }

    /// <summary>A countdown's text (mm:ss or hh:mm:ss) shows at most the wait, and no less than the
    /// wait less the time since it began, however fast this machine runs.</summary>
    public static void AssertCountdown(string text, TimeSpan wait, DateTime began)
    {
        int seconds = 0;
        foreach (string part in text.Split(':'))
            seconds = seconds * 60 + int.Parse(part);
        Assert.InRange(seconds, (wait - (DateTime.Now - began)).TotalSeconds - 2, wait.TotalSeconds);
    }

    /// <summary>Presses a key (Escape is the back button) and lets its effects play out.</summary>
    public static void Press(UnityEngine.KeyCode key)
    {
        Engine.PressKey(key);
        Engine.RunSeconds(1f);
    }

    public static ShopBunnyController Tile(BunniesManager.BunnyId id)
    {
        return GameHost.FindObject("Tile_" + id).GetComponent<ShopBunnyController>();
    }

    /// <summary>Starts (or restarts, on the same data folder) and returns the data folder.</summary>
    public static string Start(string dataFolder = null)
    {
        dataFolder = dataFolder ?? NewDataFolder();
        GameHost.Start(dataFolder, false);
        GameHost.RunUntilScene(1, 10f);
        GameHost.Frames(3);
        return dataFolder;
    }
}

/// <summary>
/// Plays the bunny: how long to hold the jump button to land on a given flat, and the hold.
/// </summary>
public static class TestBunny
{
    public const int Seed = 7;

    /// <summary>Starts a round for a returning player; before is what the main menu does first.</summary>
    public static PlayerController StartRound(System.Action before = null, BingoCard card = null)
    {
        TestGame.StartReturning(card);
        // A world of known shape: GameManager seeds Random with the clock before it builds one.
        UnityEngine.Random.InitState(Seed);
        GameManager.Instance.InitializeWorld();
        before?.Invoke();
        GameManager.Instance.Play(false);
        UnityStandIn.Engine.RunSeconds(3f);
        return PlayerController.instance;
    }

    public static void Hold(int frames)
    {
        UnityEngine.GameObject button = Host.GameHost.Find<JumpButtonController>(true).gameObject;
        UnityStandIn.Engine.PointerDown(button);
        UnityStandIn.Engine.RunFrames(frames);
        UnityStandIn.Engine.PointerUp(button);
        UnityStandIn.Engine.RunSeconds(2.5f);
    }

    /// <summary>The flats of the landform in play, left to right.</summary>
    public static System.Collections.Generic.List<UnityEngine.GameObject> Flats()
    {
        return WorldManager.Instance.CurrentLandformInPlay.Platforms.FindAll(p => p.tag == "FlatTerrain");
    }

    public static UnityEngine.GameObject FlatUnderBunny()
    {
        float x = PlayerController.instance.transform.position.x;
        return Flats().Find(p => Corner(p, PlatformCorner.UpperLeft).x <= x && x <= Corner(p, PlatformCorner.UpperRight).x);
    }

    /// <summary>The hold whose jump clears every flat's corner on the way and comes down nearest the
    /// middle of the target flat, on the jump's parabola.</summary>
    public static int FramesToLandOn(UnityEngine.GameObject target)
    {
        int best = -1;
        float bestMiss = float.MaxValue;
        float left = Corner(target, PlatformCorner.UpperLeft).x, right = Corner(target, PlatformCorner.UpperRight).x;
        for (int frames = 1; frames <= 90; frames++)
        {
            var jump = new Parabola(frames);
            float landing = jump.ComesDownAt(Corner(target, PlatformCorner.UpperLeft).y);
            bool clears = Flats().TrueForAll(p => Corner(p, PlatformCorner.UpperLeft).x <= jump.X0 + 0.5f || Corner(p, PlatformCorner.UpperLeft).x > left
                || jump.Height(Corner(p, PlatformCorner.UpperLeft).x) > Corner(p, PlatformCorner.UpperLeft).y + 0.3f);
            float miss = System.Math.Abs(landing - (left + right) / 2f);
            if (clears && landing > left + 0.3f && landing < right - 0.3f && miss < bestMiss)
            {
                best = frames;
                bestMiss = miss;
            }
        }
        Xunit.Assert.True(best > 0, "no hold lands on " + target.name);
        return best;
    }

    /// <summary>The longest hold that leaves the flat the bunny stands on but does not clear the top
    /// of the slope up to the next flat: the bunny comes down on the slope.</summary>
    public static int FramesToHitTheSlopeUpTo(UnityEngine.GameObject next)
    {
        UnityEngine.Vector3 corner = Corner(next, PlatformCorner.UpperLeft);
        float edge = Corner(FlatUnderBunny(), PlatformCorner.UpperRight).x;
        int found = -1;
        for (int frames = 1; frames <= 90; frames++)
        {
            var jump = new Parabola(frames);
            if (jump.ComesDownAt(jump.Y0) > edge + 0.3f && jump.Height(corner.x) < corner.y - 0.3f)
                found = frames;
        }
        Xunit.Assert.True(found > 0, "no hold hits the slope");
        return found;
    }

    /// <summary>The bunny's feet on a jump of a hold, as PlayerController charges it.</summary>
    private class Parabola
    {
        public readonly float X0, Y0;
        private readonly float ratio, a;

        public Parabola(int frames)
        {
            UnityEngine.Vector3 feet = PlayerController.instance.transform.position;
            UnityEngine.Vector2 baseVelocity = PlayerController.instance.BASE_JUMP_VELOCITY;
            float vx = baseVelocity.x * System.Math.Min(1f + PlayerController.CHARGE_RATE * frames / 60f, PlayerController.MAX_JUMP_MULTIPLIER);
            X0 = feet.x;
            Y0 = feet.y - PlayerController.CENTER_ABOVE_GROUND;
            ratio = baseVelocity.y / baseVelocity.x;
            a = -PlayerController.instance.GRAVITY.y / (2f * vx * vx);
        }

        public float Height(float x) { return Y0 + ratio * (x - X0) - a * (x - X0) * (x - X0); }

        /// <summary>Where the feet come down through a height, or -infinity if they never reach it.</summary>
        public float ComesDownAt(float height)
        {
            float discriminant = ratio * ratio - 4f * a * (height - Y0);
            return discriminant < 0f ? float.NegativeInfinity : X0 + (ratio + (float)System.Math.Sqrt(discriminant)) / (2f * a);
        }
    }

    private static UnityEngine.Vector3 Corner(UnityEngine.GameObject platform, PlatformCorner corner)
    {
        return Landform.GetCornerOfPlatform(platform, corner);
    }
}
