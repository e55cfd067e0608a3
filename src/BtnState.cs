/// <summary>
/// 快速购买按钮的状态：金币够就买，不够就看广告领金币
/// </summary>
public enum BtnState
{
    buy,
    Ads
}
