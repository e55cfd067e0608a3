/// <summary>
/// 重复定时器的编号，同一编号同时只有一个定时器
/// </summary>
public enum TimerID
{
    /// <summary>
    /// Ids serve only repeating timers; SetOnceTimer timers carry no id, so KillTimer cannot reach
    /// them.
    /// </summary>
    reportTime,
    AddSpeed,
    auto,
    WorkTime,
    ComCloseTime,
    InquireFriends
}
