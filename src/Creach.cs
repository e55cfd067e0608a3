/*
 * Forwards Unity error and exception log messages to a crash-tracking endpoint when the version
 * data's isLog switch is on. Awake subscribes MyLogCallback to Application.logMessageReceived;
 * each matching message is joined with its stack trace, serialized as JSON with the device id, and
 * posted.
 */
using UnityEngine;
using Torbedex.Net;
using ClientCore;
using Newtonsoft.Json;

public class Creach : MonoBehaviour
{
    private void Awake()
    {
        Application.logMessageReceived += MyLogCallback;
    }

    /// <summary>
    /// unity 日志回调
    /// </summary>
    /// <param name="condition"></param>
    /// <param name="stackTrace"></param>
    /// <param name="type"></param>
    public void MyLogCallback(string condition, string stackTrace, LogType type)
    {
        // Messages that arrive before version data is loaded are dropped, and only the Error and
        // Exception types are sent.
        if (UpdateManager.Ins.verData != null)
        {
            if (bool.Parse(UpdateManager.Ins.verData.isLog))
            {
                switch (type)
                {
                    case LogType.Error:
                        string errorStr = "Error log:" + ",condition=" + condition + ",stackTrace=" + stackTrace;
                        SendLog(errorStr);
                        break;
                    case LogType.Assert:
                        break;
                    case LogType.Warning:
                        break;
                    case LogType.Log:
                        break;
                    case LogType.Exception:
                        string executionStr = "Exception log:" + ",condition=" + condition + ",stackTrace=" + stackTrace;
                        SendLog(executionStr);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void SendLog(string game_crash)
    {
        LogRequest logRequest = new LogRequest()
        {
            aid = PlayerPrefsManager.Device,
            crash = game_crash
        };
        string postData = JsonConvert.SerializeObject(logRequest);
        // This Debug.Log re-enters MyLogCallback as type Log, which is ignored there, so it does
        // not trigger another send.
        Debug.Log("SendLog:" + postData);
        HTTP.Ins.HttpAsyncPost("/track/crash", postData, (str) =>
        {
            Debug.Log("SendLog:" + str);
        }, true);
    }
}
