/*
 * Holds scene item records. SceneItemList creates its list on the first Add, reads the last item's
 * posY and removes items by id. SceneItem is a plain record of position, movement and scale
 * values.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneItemList
{
    public List<SceneItem> data { get; set; }

    public float GetLastY()
    {
        // Throws if data is null or empty.
        return data[data.Count - 1].posY;
    }

    public void Add(SceneItem item)
    {
        if (data == null)
        {
            data = new List<SceneItem>();
        }
        data.Add(item);
    }

    public void Remove(int id)
    {
        // The break right after Remove keeps the foreach from stepping over the changed list, so
        // only the first matching id is removed.
        foreach (var item in data)
        {
            if (item.id == id)
            {
                data.Remove(item);
                break;
            }
        }
    }
}

public class SceneItem
{
    public int id { get; set; }
    public int type { get; set; }
    public int prop { get; set; }
    public float posX { get; set; }
    public float posY { get; set; }
    public string res { get; set; }
    public float movingrangeX { get; set; }
    public float movingrangeY { get; set; }
    public float movingSpeed { get; set; }
    public float movingDiff { get; set; }
    public string jsonName { get; set; }
    public float scaleX { get; set; }
    public float scaleY { get; set; }
}
