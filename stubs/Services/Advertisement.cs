// Stand-in for Unity Ads (UnityEngine.Advertisements): no network; supported, initialized once
// asked, ready once initialized, and every shown video ends Finished. Records what was asked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static readonly List<string> shown = new List<string>();

        public static bool isSupported => true;

        public static bool isInitialized { get; private set; }

        // The game id and test mode given to Initialize (null before).
        public static string GameId { get; private set; }

        public static bool TestMode { get; private set; }

        // Placement ids of the videos shown, in order.
        public static IReadOnlyList<string> ShownPlacements => shown;

        public static void Initialize(string gameId, bool testMode)
        {
            GameId = gameId;
            TestMode = testMode;
            isInitialized = true;
        }

        public static bool IsReady() => isInitialized;

        public static void Show(string placementId, ShowOptions options)
        {
            shown.Add(placementId);
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }

        internal static void HostReset()
        {
            shown.Clear();
            GameId = null;
            TestMode = false;
            isInitialized = false;
        }
    }
}
