/*
 * Finds a named descendant and returns its component, and destroys objects after a null check.
 */
using UnityEngine;

public static class ObjUtils
{
    /// <summary>
    /// 按名字在 parent 下查找（先直接子节点，再逐层深入），返回其上的 T；找不到返回 null。
    /// </summary>
    public static T FindChild<T>(Transform parent, string name) where T : Component
    {
        Transform child = Find(parent, name);
        // Returns null also when the object exists but has no T.
        return child == null ? null : child.GetComponent<T>();
    }

    private static Transform Find(Transform parent, string name)
    {
        // Transform.Find takes a path, so a name containing "/" is looked up as a path from this
        // level.
        Transform child = parent.Find(name);
        if (child != null)
        {
            return child;
        }
        // After direct children, each child's subtree is searched in order, so a deep match under
        // an earlier child beats a shallow one under a later child.
        for (int i = 0; i < parent.childCount; i++)
        {
            child = Find(parent.GetChild(i), name);
            if (child != null)
            {
                return child;
            }
        }
        return null;
    }

    public static void Destory(GameObject obj)
    {
        // Unity's null test also covers objects already destroyed.
        if (obj != null)
        {
            Object.Destroy(obj);
        }
    }
}
