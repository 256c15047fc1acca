// Stand-in for Unity's Social API, for running the game without a platform: calls go to the active platform.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        /// <summary>
        /// Starts as null until it is set. With no platform, reports fail at once with false and UI
        /// calls do nothing, whereas Unity falls back to a default platform.
        /// </summary>
        public static ISocialPlatform Active { get; set; }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (Inactive(callback))
            {
                return;
            }
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (Inactive(callback))
            {
                return;
            }
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            if (Active != null)
            {
                Active.ShowLeaderboardUI();
            }
        }

        public static void ShowAchievementsUI()
        {
            if (Active != null)
            {
                Active.ShowAchievementsUI();
            }
        }

        private static bool Inactive(Action<bool> callback)
        {
            if (Active != null)
            {
                return false;
            }
            if (callback != null)
            {
                callback(false);
            }
            return true;
        }
    }
}
