/// <summary>
/// 激励视频广告位。The name is sent to the ad SDK as the area (AdMng.PlayRewardedAd).
/// </summary>
public enum AdsIndex
{
    QuicklyBuy,
    AutomaticSynthesis,
    DoubleMixWorker,
    DoubleSign,
    DoubleWork,
    Gold,
    SkinLevel,
    Timer,
    TreasureChest,
    TurnTable
}
