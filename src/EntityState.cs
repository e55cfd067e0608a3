/// <summary>
/// 实体状态，名字即动画名
/// </summary>
public enum EntityState
{
    /// <summary>
    /// Values follow declaration order: idle is 0 and death is 9.
    /// </summary>
    idle,
    hook,
    run,
    runInertia,
    fly,
    flyInertia,
    roll,
    readyHug,
    hug,
    death,
}
