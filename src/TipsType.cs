/// <summary>
/// 提示类型。UISignView casts 4 (gold reward) and 7 (diamond reward) from int: Gold1 and Diamand1,
/// whose prompts pay the doubled sign-in reward through the ad button. The side-job reward prompts
/// (Common gold, Diamnd diamonds) are those same two prompts.
/// </summary>
public enum TipsType
{
    Text,
    Normal,
    Addspeed,
    Gold1 = 4,
    Gold2,
    Gold3,
    Diamand1 = 7,
    Diamand2,
    Diamand3,
    TREASURE_COINS,
    TREASURE_SHOESCOINS,
    Offline,
    Common = Gold1,
    Diamnd = Diamand1
}
