/*
 * The first read of Ins builds a GameObject named after T carrying T, keeps it across scene loads,
 * and calls Spawn.
 */
using UnityEngine;

public class SingletonObject<T> : MonoBehaviour where T : SingletonObject<T> {
    private static T _instance = null;
    private static readonly object syslock = new object();

    public static T Ins {
        get {
            if (_instance == null) {
                lock (syslock) {
                    if (_instance == null) {
                        var go = new GameObject(typeof(T).Name, typeof(T));
                        _instance = go.GetComponent<T>();
                        DontDestroyOnLoad(go);
                        _instance.Spawn();
                    }
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Override for setup; _instance is already set here, so reading Ins inside does not recurse.
    /// </summary>
    protected virtual void Spawn() {
    }
}
