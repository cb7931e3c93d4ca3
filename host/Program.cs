// dotnet run --project host [--data DIR] [--development]: plays the game on the stand-in, one
// command a line from standard input (see README.md).
using System;
using System.IO;
using Host;
using UnityEngine;

string data = Path.Combine(Environment.CurrentDirectory, "save");
bool development = false;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--data" && i + 1 < args.Length)
        data = args[++i];
    else if (args[i] == "--development")
        development = true;
    else
    {
        Console.Error.WriteLine("usage: host [--data DIR] [--development]");
        return 2;
    }
}

GameHost.Start(data, development);
// The loading screen hands over to the game scene after its screen time.
GameHost.RunUntilScene(1, 10f);
string line;
while ((line = Console.ReadLine()) != null && GameHost.Execute(line))
{
}
// Leaving the player saves PlayerPrefs, as Unity does on quit.
PlayerPrefs.Save();
return 0;
