using System;
using AdSdk;

/// <summary>
/// Rewarded and feed ads through the ad SDK. A finished rewarded ad's callback runs in the next
/// Update, on the main thread.
/// </summary>
public class CSJAdManager : SingletonObject<CSJAdManager>
{
    public static string appId = "YOUR_CSJ_APP_ID";
    public static string rewardedAdId = "YOUR_CSJ_REWARDED_UNIT_ID";
    public static string feedAdId = "YOUR_CSJ_FEED_UNIT_ID";

    public FeedAd feedAd = new FeedAd();
    private Action rewarded;

    /// <summary>
    /// Starts the SDK and gives every reward spot its unit id.
    /// </summary>
    public void Initialized()
    {
        AdClient.Init(appId);
        foreach (AdsIndex index in Enum.GetValues(typeof(AdsIndex)))
        {
            BaseClass<AdMng>.Ins.indexs[index] = new string[] { rewardedAdId };
        }
    }

    public void Preloading()
    {
        AdClient.LoadRewardVideo(rewardedAdId);
    }

    public void PlayMyRewardedAd(string adsId, Action endCallback, string area)
    {
        AdClient.ShowRewardVideo(adsId, area, () =>
        {
            rewarded += endCallback;
        });
    }

    void Update()
    {
        if (rewarded != null)
        {
            Action action = rewarded;
            rewarded = null;
            action();
        }
    }
}

public class FeedAd
{
    public void ShowExpressFeedAd()
    {
        AdClient.ShowFeed(CSJAdManager.feedAdId);
    }

    public void Destory()
    {
        AdClient.DestroyFeed(CSJAdManager.feedAdId);
    }
}
