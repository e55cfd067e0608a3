using UnityEngine;

/// <summary>
/// 机关基类（水、毒、雷球、扳手）
/// </summary>
public class OriganBase : MonoBehaviour
{
}
