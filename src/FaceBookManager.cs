// Stands in for the Facebook SDK sign-in that this wrapper would call: a plain sign-in on this device.
// The account is the device (id from APP.GetDevice, name from the machine's user); the profile JSON is built from it.
using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Facebook 登录
/// </summary>
public static class FaceBookManager
{
    private static bool isInit;
    private static bool isLogin;

    public static void Init(Action onInit)
    {
        Debug.Log("FaceBookManager Init " + APP.facebookID);
        isInit = true;
        onInit();
    }

    /// <summary>
    /// 已登录时回调个人信息（JSON），否则回调失败
    /// </summary>
    public static void GetMyInfo(Action<string> onInfo, Action onFail)
    {
        if (!isInit || !isLogin)
        {
            onFail();
            return;
        }
        FBUserInfo user = new FBUserInfo()
        {
            id = APP.GetDevice(),
            name = Environment.UserName,
            picture = new Picture() { data = new PictureData() { url = "", is_silhouette = true } }
        };
        onInfo(JsonConvert.SerializeObject(user));
    }

    /// <summary>
    /// 登录，完成后回调
    /// </summary>
    public static void LoginResult(Action onLogin)
    {
        isLogin = isInit;
        Debug.Log("FaceBookManager Login " + isLogin);
        onLogin();
    }
}
