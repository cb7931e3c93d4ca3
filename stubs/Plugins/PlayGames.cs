// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): a local player.
// Authenticate succeeds and SignOut signs out; scores and achievements reported are recorded in
// UnityStandIn.Engine.Records and printed; the Show*UI calls print one line.
using System;
using UnityStandIn;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform instance;
        private bool authenticated;

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }
        public static bool DebugLogEnabled { get; set; }

        /// <summary>
        /// The configuration is dropped in this stub; the real plugin keeps it for the platform it
        /// activates.
        /// </summary>
        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) { }
        public static PlayGamesPlatform Activate() { return Instance; }

        public bool IsAuthenticated() { return authenticated; }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            authenticated = true;
            Engine.Record("Play Games", "signed in as the local player" + (silent ? " (silently)" : ""));
            callback?.Invoke(true);
        }

        public void SignOut()
        {
            authenticated = false;
            Engine.Record("Play Games", "signed out");
        }

        public void ShowLeaderboardUI() { Engine.Record("Play Games", "leaderboards shown"); }
        public void ShowAchievementsUI() { Engine.Record("Play Games", "achievements shown"); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Engine.Record("Play Games", "score " + score + " to leaderboard " + board + (authenticated ? "" : " refused: not signed in"));
            callback?.Invoke(authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Engine.Record("Play Games", "achievement " + achievementID + " at " + progress + "%" + (authenticated ? "" : " refused: not signed in"));
            callback?.Invoke(authenticated);
        }

        internal static void ResetStandIn() { instance = null; }
    }
}
