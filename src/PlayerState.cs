/// <summary>
/// 玩家当前状态
/// </summary>
public enum PlayerState
{
    idle,
    Guide,
    randommatch
}
