/*
 * Tells whether a screen point hits anything a raycaster of the current EventSystem reports,
 * returning false when the scene has no EventSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class InputUtil
{
    /// <summary>
    /// 屏幕上该点是否压在 UI 上（UI 射线检测有结果）
    /// </summary>
    public static bool IsPointerOverGameObject(Vector3 screenPosition)
    {
        if (EventSystem.current == null)
        {
            return false;
        }
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = screenPosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        // Any hit counts, whether or not that object handles input.
        return results.Count > 0;
    }
}
