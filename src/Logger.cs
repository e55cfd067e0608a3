/*
 * Writes the message to Unity's console at info level and nothing more.
 */
using UnityEngine;

public static class Logger
{
    /// <summary>
    /// 界面/网络日志
    /// </summary>
    public static void LogUI(string msg)
    {
        Debug.Log(msg);
    }
}
