// Stand-in for the Unity Ads service (UnityEngine.Advertisements): once initialized an ad is always
// ready; showing one "plays" it for 1 s of game time and reports it watched to the end.
using System;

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
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private const float AdDuration = 1f;

        private static bool showing;
        // Numbers each shown ad, so an ad cut off by ResetState never reports.
        private static int adNumber;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Debug.Log("[ads] initialized (game " + gameId + (testMode ? ", test mode)" : ")"));
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && !showing;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (!IsReady(placementId))
            {
                Debug.Log("[ads] " + placementId + " not ready, nothing shown");
                return;
            }
            showing = true;
            int thisAd = ++adNumber;
            Debug.Log("[ads] showing " + placementId);
            Engine.Schedule(AdDuration, () =>
            {
                if (thisAd != adNumber)
                {
                    return;
                }
                showing = false;
                Debug.Log("[ads] " + placementId + " finished");
                options?.resultCallback?.Invoke(ShowResult.Finished);
            });
        }

        internal static void ResetState()
        {
            isInitialized = false;
            showing = false;
            adNumber++;
        }
    }
}
