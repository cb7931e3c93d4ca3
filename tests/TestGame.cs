using System;
using System.IO;
using Host;
using UnityStandIn;

/// <summary>
/// Starts the game as the host does: the loading screen, then the game scene, a few frames in.
/// </summary>
public static class TestGame
{
    public static string NewDataFolder()
    {
        return Path.Combine(Path.GetTempPath(), "bunny-tests", Guid.NewGuid().ToString("N"));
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
