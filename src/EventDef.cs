/// <summary>
/// 逻辑事件类型，只按名字使用
/// </summary>
public enum EventDef
{
    /// <summary>
    /// Values follow declaration order, from Callback 0 to UpdatePlayerStatus 14, and
    /// EventMgrHelper keys its handler lists by them.
    /// </summary>
    Callback,
    AttributeChange,
    ChangeMainUIBtnState,
    SetRed,
    ScaleTime,
    Auto,
    floating,
    UpdateTask,
    UpdateWork,
    ExchangeSelect,
    SelMap,
    Guide,
    OffLine,
    Rebrith,
    UpdatePlayerStatus
}
