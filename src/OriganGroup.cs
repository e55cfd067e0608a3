using UnityEngine;

/// <summary>
/// 关卡里的一组机关，LevelObject.Dull 随机关掉其中一组
/// </summary>
public class OriganGroup : MonoBehaviour
{
}
