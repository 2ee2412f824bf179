// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements). The ad network is a service that is not
// rebuilt: no ad is supported or shown, and Show reports that it failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported => false;
        public static bool isInitialized { get; private set; }
        public static string gameId { get; private set; }
        public static bool testMode { get; private set; }

        public static void Initialize(string appId, bool testMode = false)
        {
            gameId = appId;
            Advertisement.testMode = testMode;
            isInitialized = true;
        }

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            showOptions?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
