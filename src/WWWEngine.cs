using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace ClientCore
{
    /// <summary>
    /// Loads http:// and file:// URLs through WWW in a coroutine; callbacks run on the main thread.
    /// </summary>
    public class WWWEngine : SingletonObject<WWWEngine>
    {
        /// <summary>
        /// The callback gets the text, or "" when the load fails.
        /// </summary>
        public void LoadTextStr(string path, Action<string> callback)
        {
            StartCoroutine(Load(path, (www) =>
            {
                callback(string.IsNullOrEmpty(www.error) ? www.text : "");
            }));
        }

        /// <summary>
        /// Downloads the APK named by the version data to persistentDataPath/miner.apk, then runs
        /// the callback; a failed download runs nothing.
        /// </summary>
        public void LoadApk(Action callback)
        {
            StartCoroutine(Load(UpdateManager.Ins.verData.apkUrl, (www) =>
            {
                if (!string.IsNullOrEmpty(www.error)) return;
                File.WriteAllBytes(Application.persistentDataPath + "/miner.apk", www.bytes);
                callback();
            }));
        }

        private IEnumerator Load(string url, Action<WWW> done)
        {
            WWW www = new WWW(url);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("WWWEngine " + url + ": " + www.error);
            }
            done(www);
        }
    }
}
