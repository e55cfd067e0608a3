using System;
using ClientCore;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Version data served by the game server at /version.
/// </summary>
public class VerData
{
    // Table versions: a change downloads the table again (ConfigManager.GetVersion).
    public string constStr { get; set; }
    public string sign { get; set; }
    public string task { get; set; }
    public string turntable { get; set; }
    public string work { get; set; }
    public string miner { get; set; }
    public string randomconfig { get; set; }
    public string exchange { get; set; }
    public string guideConfig { get; set; }
    /// <summary> "true"/"false" </summary>
    public string isLog { get; set; }
    /// <summary> Diamonds per invited friend, an integer string. </summary>
    public string inviteReward { get; set; }
    public string supportMail { get; set; }
    /// <summary> An integer string, e.g. "100000". </summary>
    public string clientversion { get; set; }
    /// <summary> The PK server, "host:port". </summary>
    public string rpcEndpoint { get; set; }
    /// <summary> Where WWWEngine.LoadApk downloads the APK. </summary>
    public string apkUrl { get; set; }
}

public class UpdateManager : BaseClass<UpdateManager>
{
    public VerData verData;

    /// <summary>
    /// Fetches verData from the game server, then runs done on the main thread; when the request
    /// fails verData stays as it was.
    /// </summary>
    public void LoadVersion(Action done)
    {
        HTTP.Ins.HttpAsyncGet("/version", (str) =>
        {
            Debug.Log("LoadVersion:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                verData = JsonConvert.DeserializeObject<VerData>(str);
            }
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, done);
        }, true);
    }
}
