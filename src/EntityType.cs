/// <summary>
/// 实体类型
/// </summary>
public enum EntityType
{
    player,
}
