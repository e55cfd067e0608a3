/*
 * Loads a sprite from Resources by path plus name and assigns it; a missing asset leaves the image
 * with no sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public static class LoadUtils
{
    /// <summary>
    /// 设置图片：Resources/&lt;path&gt;&lt;res&gt; 的 Sprite
    /// </summary>
    public static void SetImage(string res, Image image, string path = "")
    {
        image.sprite = Resources.Load<Sprite>(path + res);
    }
}
