// Stand-in for the Chartboost SDK's rewarded videos, for running the game without the ad network: a video is ready only after the driver loads one.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation GameOver = new CBLocation("Game Over");

        private readonly string name;

        public CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class Chartboost
    {
        private static readonly HashSet<string> ready = new HashSet<string>();

        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static event Action<CBLocation> didDismissRewardedVideo;

        public static bool hasRewardedVideo(CBLocation location)
        {
            return location != null && ready.Contains(location.ToString());
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!hasRewardedVideo(location))
            {
                return;
            }
            ready.Remove(location.ToString());
            // Both events fire at once, before this returns: completion with a fixed reward of 1,
            // then dismissal. The Chartboost SDK raises them later, after the video has played.
            Action<CBLocation, int> completed = didCompleteRewardedVideo;
            if (completed != null)
            {
                completed(location, 1);
            }
            Action<CBLocation> dismissed = didDismissRewardedVideo;
            if (dismissed != null)
            {
                dismissed(location);
            }
        }

        public static void LoadRewardedVideo(CBLocation location)
        {
            ready.Add(location.ToString());
        }

        public static void Reset()
        {
            ready.Clear();
        }
    }
}
