// Stand-in for the ad SDK: ads are "shown" by logging them; a rewarded ad always plays to the end.
using System;

namespace AdSdk
{
    public static class AdClient
    {
        public static void Init(string appId)
        {
            Console.WriteLine("[AdSdk] init " + appId);
        }

        public static void LoadRewardVideo(string unitId)
        {
            Console.WriteLine("[AdSdk] rewarded ad loaded: " + unitId);
        }

        /// <summary>
        /// Shows the rewarded ad and reports the reward when it has played through.
        /// </summary>
        public static void ShowRewardVideo(string unitId, string area, Action onReward)
        {
            Console.WriteLine("[AdSdk] rewarded ad shown: " + unitId + " at " + area);
            Console.WriteLine("[AdSdk] rewarded ad completed: " + unitId + " at " + area);
            onReward();
        }

        public static void ShowFeed(string unitId)
        {
            Console.WriteLine("[AdSdk] feed ad shown: " + unitId);
        }

        public static void DestroyFeed(string unitId)
        {
            Console.WriteLine("[AdSdk] feed ad destroyed: " + unitId);
        }
    }
}
