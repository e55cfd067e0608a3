/*
 * Hands out one lazily created instance of T for each T, shared by every caller.
 */
using UnityEngine;

public class BaseClass<T> where T : class, new() {
    private static readonly object syslock = new object();
    private static T _instance;

    public static T Ins {
        get {
            if (_instance == null) {
                lock (syslock) {
                    // Checked again inside the lock so two threads cannot both construct T.
                    if (_instance == null) {
                        _instance = new T();
                    }
                }
            }

            return _instance;
        }
    }
}
