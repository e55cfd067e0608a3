/*
 * Aims the hook's dotted line. Show puts it on the player, and Sight turns it toward the stick
 * direction and stores that direction in currentDir.
 */
using UnityEngine;

/// <summary>
/// 瞄准虚线：从角色出发指向摇杆方向，钩锁沿 currentDir 发射
/// </summary>
public class DottedLine : MonoBehaviour
{
    public PlayerEntity own;
    public Vector3 currentDir = Vector3.up; //瞄准方向（角色本地坐标）

    public void Show()
    {
        gameObject.SetActive(true);
        transform.position = own.transform.position;
    }

    /// <summary>
    /// 按摇杆方向瞄准
    /// </summary>
    public void Sight(Vector2 dir)
    {
        if (dir == Vector2.zero)
        {
            // A centred stick keeps the last aim.
            return;
        }
        currentDir = dir.normalized;
        transform.position = own.transform.position;
        float angle = Vector2.Angle(dir, Vector2.up);
        if (dir.x > 0)
        {
            // Vector2.Angle has no sign, so aims to the right need a negative Z rotation. For
            // example, dir (1,1) gives -45.
            angle = -angle;
        }
        transform.eulerAngles = new Vector3(0, 0, angle);
    }
}
