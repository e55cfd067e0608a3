/// <summary>
/// 提示类型。UISignView casts 4 (gold reward) and 7 (diamond reward) from int: Gold1 and Diamand1,
/// whose prompts pay the doubled sign-in reward through the ad button.
/// </summary>
public enum TipsType
{
    Text,
    Normal,
    Addspeed,
    Common,
    Gold1 = 4,
    Gold2,
    Gold3,
    Diamand1 = 7,
    Diamand2,
    Diamand3,
    Diamnd,
    TREASURE_COINS,
    TREASURE_SHOESCOINS,
    Offline
}
