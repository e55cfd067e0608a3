/*
 * Keeps the highlight circle of a tutorial mask. InitGuid finds the canvas and makes clicks pass
 * through, HightLight sets the circle, and Update shrinks its radius each frame until it reaches
 * the inner radius.
 */
using UnityEngine;

/// <summary>
/// 新手引导遮罩（挂在遮罩图上）：在画布坐标里留出一个圆形高亮区，time 秒内从外半径收缩到内半径；
/// 点击由 PushDownEvent 穿透给下面的按钮。
/// </summary>
public class CircleShaderController : MonoBehaviour
{
    public GameObject canvas;

    private Vector2 center;
    private float radius;
    private float radiusInner;
    private float shrinkSpeed;

    /// <summary>
    /// 找到引导所在的画布，并让遮罩的点击穿透
    /// </summary>
    public void InitGuid(string canvasName)
    {
        canvas = GameObject.Find(canvasName);
        if (GetComponent<PushDownEvent>() == null)
        {
            gameObject.AddComponent<PushDownEvent>();
        }
    }

    public void HightLight(float x, float y, float radiusOuter, float radiusInner, float time)
    {
        center = new Vector2(x, y);
        radius = radiusOuter;
        this.radiusInner = radiusInner;
        // The shrink speed is in canvas units per second. For example, outer 200, inner 100 and
        // time 0.5 give 200 per second, so the circle closes in half a second.
        shrinkSpeed = time > 0 ? (radiusOuter - radiusInner) / time : 0;
        // A time of zero or less jumps straight to the inner radius and avoids dividing by zero.
        if (time <= 0)
        {
            radius = radiusInner;
        }
    }

    private void Update()
    {
        if (radius > radiusInner)
        {
            // Mathf.Max stops a large frame step from overshooting below the inner radius.
            radius = Mathf.Max(radiusInner, radius - shrinkSpeed * Time.deltaTime);
        }
    }
}
