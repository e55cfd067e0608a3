/*
 * Keeps AdMob app and ad unit id strings in static fields that any caller can reach without the
 * instance. It also keeps a per-instance test flag, which is set from the version number passed to
 * Initialized.
 */
using UnityEngine;
using System;
public class AdMobManager : SingletonObject<AdMobManager>
{
    public static string adMobId = "YOUR_ADMOB_APP_ID";
    public static string MainAddHp = "YOUR_ADMOB_MAIN_ADD_HP_UNIT_ID";
    public static string MainAddGold = "YOUR_ADMOB_MAIN_ADD_GOLD_UNIT_ID";
    public static string ShopFreeSkin = "YOUR_ADMOB_SHOP_FREE_SKIN_UNIT_ID";
    public static string ShopFreeSmear = "YOUR_ADMOB_SHOP_FREE_SMEAR_UNIT_ID";
    public static string Rebirth = "YOUR_ADMOB_REBIRTH_UNIT_ID";
    public static string Help = "YOUR_ADMOB_HELP_UNIT_ID";
    public static string HpNotEnough = "YOUR_ADMOB_HP_NOT_ENOUGH_UNIT_ID";
    public static string InterstitialAd = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
    public static string testMyRewardedAd = "ca-app-pub-3940256099942544/5224354917";
    public static string testMyInterstitialAd = "ca-app-pub-3940256099942544/1033173712";
    public static string testMyBannerViewAd = "ca-app-pub-3940256099942544/6300978111";

    public bool isTest = false;

    public void Initialized(int version)
    {
        // The threshold is an exclusive bound: version 99999 sets isTest to true, while 100000 and
        // above set it to false.
        isTest = version < 100000;
    }

    public void Preloading()
    {
    }

    public void PlayMyRewardedAd(string adsId, System.Action endCallback, string area) { }
    public void PlayMyInterstitialAd(string adsId, System.Action endCallback, string area) { }
}
