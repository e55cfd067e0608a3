/*
 * Loads assets by path from Resources folders through one shared BaseClass instance.
 */
using UnityEngine;

public class ResourceLoader : BaseClass<ResourceLoader>
{
    public T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }
}
