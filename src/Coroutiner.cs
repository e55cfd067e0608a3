/*
 * Lets code without its own MonoBehaviour run coroutines by starting them on one shared runner
 * component.
 */
using System.Collections;
using UnityEngine;

namespace YouYou
{
    /// <summary>
    /// 给非 MonoBehaviour 的类开协程：协程挂在一个不随场景销毁的对象上。
    /// </summary>
    public static class Coroutiner
    {
        private class Runner : MonoBehaviour
        {
        }

        private static Runner runner;

        public static void Start(IEnumerator routine)
        {
            // The runner is created on first use. Unity's == also treats a destroyed runner as
            // null, so a new one is made then.
            if (runner == null)
            {
                GameObject go = new GameObject("Coroutiner");
                // Scene changes keep the runner, so its coroutines keep running.
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            runner.StartCoroutine(routine);
        }
    }
}
