// Stand-in for Unity Ads, for running the game without the ad network: a placement is ready only after the driver loads it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Finished = 2
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private static readonly HashSet<string> ready = new HashSet<string>();

        public static bool IsReady(string placementId)
        {
            return placementId != null && ready.Contains(placementId);
        }

        /// <summary>
        /// The result callback runs at once, before Show returns, and never reports Skipped. Unity
        /// Ads calls it only after the ad closes.
        /// </summary>
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (IsReady(placementId))
            {
                ready.Remove(placementId);
                result = ShowResult.Finished;
            }
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }

        public static void Load(string placementId)
        {
            ready.Add(placementId);
        }

        public static void Reset()
        {
            ready.Clear();
        }
    }
}
