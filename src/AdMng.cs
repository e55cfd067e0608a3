/*
 * Passes ad requests to the CSJAdManager singleton for start-up, preloading, the feed ad and
 * rewarded ads. A rewarded ad's unit id is chosen at random from the list stored under its
 * AdsIndex.
 */
using System.Collections.Generic;
using UnityEngine;
public class AdMng : BaseClass<AdMng>
{
    /// <summary>
    /// Each AdsIndex maps to its candidate unit ids. An index that has no entry makes
    /// PlayRewardedAd return without playing anything.
    /// </summary>
    public Dictionary<AdsIndex, string[]> indexs = new Dictionary<AdsIndex, string[]>();
    public void Initialized(int Version)
    {
        SingletonObject<CSJAdManager>.Ins.Initialized();
    }

    public void Preloading()
    {
        SingletonObject<CSJAdManager>.Ins.Preloading();
    }
    public void ShowFeed()
    {
        SingletonObject<CSJAdManager>.Ins.feedAd.ShowExpressFeedAd();
    }
    public void CloseFeed()
    {
         SingletonObject<CSJAdManager>.Ins.feedAd.Destory();
    }


    public void PlayRewardedAd(AdsIndex adsId, System.Action endCallback)
    {
        string[] id;
        if (indexs.TryGetValue(adsId, out id))
        {
            // Integer Random.Range excludes its upper bound, so three ids give uInt 0, 1 or 2. The
            // index name is passed on as the area label.
            int uInt = UnityEngine.Random.Range(0, id.Length);
            SingletonObject<CSJAdManager>.Ins.PlayMyRewardedAd(id[uInt], endCallback, adsId.ToString());
        }
    }

    public void PlayInterstitialAd(AdsIndex adsId, System.Action endCallback, string area, System.Action immediate=null)
    {
    }
}
