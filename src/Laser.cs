using UnityEngine;

/// <summary>
/// 激光，扳手拧开后断开
/// </summary>
public class Laser : MonoBehaviour
{
    /// <summary>
    /// 断开激光
    /// </summary>
    public void Disconnect()
    {
        gameObject.SetActive(false);
    }
}
