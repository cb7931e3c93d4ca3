// Stand-in for Unity Ads (UnityEngine.Advertisements). It initialises and is ready; no ad is shown
// on this machine, so Show answers its callback at once with the result set for the next ad by
// the host's "ads" command or a test (SetNextResult), and with Failed when none was set.
using System;
using UnityStandIn;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static ShowResult? nextResult;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
            Engine.Record("Ads", "initialized with game id '" + gameId + "'");
        }

        public static bool IsReady(string placementId) { return isInitialized; }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = nextResult ?? ShowResult.Failed;
            nextResult = null;
            Engine.Record("Ads", "show " + placementId + " -> " + result);
            options?.resultCallback?.Invoke(result);
        }

        /// <summary>The answer the ad network gives the next ad (the host's "ads" command).</summary>
        public static void SetNextResult(ShowResult result) { nextResult = result; }

        internal static void ResetStandIn()
        {
            nextResult = null;
            isInitialized = false;
        }
    }
}
