/// <summary>
/// 场景，名字即要加载的场景名
/// </summary>
public enum SceneMark
{
    Game
}
