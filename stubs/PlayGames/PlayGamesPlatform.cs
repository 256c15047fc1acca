// Stand-in for the Google Play Games plugin's platform, for running the game without Android: sign-in, achievements and scores are kept in memory for a driver to read.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        private bool authenticated;
        private bool signedInBefore;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            DisplayName = "Player One";
            RealTimeClient = new RealTimeMultiplayerClient(configuration);
            SavedGameClient = new SavedGameClient(IsAuthenticated);
            AchievementProgress = new Dictionary<string, double>();
            Scores = new Dictionary<string, List<long>>();
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
                }
                return instance;
            }
        }

        public string DisplayName { get; private set; }

        public RealTimeMultiplayerClient RealTimeClient { get; private set; }

        public SavedGameClient SavedGameClient { get; private set; }

        public IRealTimeMultiplayerClient RealTime
        {
            get { return RealTimeClient; }
        }

        public ISavedGameClient SavedGame
        {
            get { return SavedGameClient; }
        }

        public Dictionary<string, double> AchievementProgress { get; private set; }

        public Dictionary<string, List<long>> Scores { get; private set; }

        public int LeaderboardShown { get; private set; }

        public int AchievementsShown { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Non-silent sign-in always succeeds with no dialog. Silent sign-in succeeds only if a
        /// non-silent one has run on this instance, even after SignOut. The callback runs before
        /// this returns.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (!silent)
            {
                authenticated = true;
                signedInBefore = true;
            }
            else if (signedInBefore)
            {
                authenticated = true;
            }
            Reply(callback, authenticated);
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public void SignOut()
        {
            authenticated = false;
        }

        public string GetUserDisplayName()
        {
            return authenticated ? DisplayName : "";
        }

        /// <summary>
        /// The steps are ignored and nothing is stored. The callback always gets true.
        /// </summary>
        public void IncrementAchievement(string id, int steps, Action<bool> callback)
        {
            Reply(callback, true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            double kept;
            if (!AchievementProgress.TryGetValue(achievementID, out kept) || progress > kept)
            {
                AchievementProgress[achievementID] = progress;
            }
            Reply(callback, true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            List<long> kept;
            if (!Scores.TryGetValue(board, out kept))
            {
                kept = new List<long>();
                Scores[board] = kept;
            }
            kept.Add(score);
            Reply(callback, true);
        }

        /// <summary>
        /// Only counts the calls; no UI is shown.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            LeaderboardShown++;
        }

        public void ShowAchievementsUI()
        {
            AchievementsShown++;
        }

        private static void Reply(Action<bool> callback, bool result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
