using UnityEngine;

/// <summary>
/// 游戏时钟：APP.Update 每帧调用 Update，累加引擎帧的 deltaTime。TimerManager 按它计时。
/// </summary>
public class Clock : BaseClass<Clock>
{
    /// <summary>
    /// Milliseconds of game time since the clock started.
    /// </summary>
    public double Now;

    public void Update()
    {
        Now += Time.deltaTime * 1000.0;
    }
}
