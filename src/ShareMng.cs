using Newtonsoft.Json;
using ShareSdk;
using UnityEngine;

/// <summary>
/// Sign-in and sharing through the share SDK. The authorisation is kept in PlayerPrefs; every
/// answer goes to APP.CheckAuthorizeInfo, "{}" while there is none.
/// </summary>
public class ShareMng : SingletonObject<ShareMng>
{
    private const string AuthorizeKey = "AuthorizeInfo";

    public void GetAuthorizeInfo()
    {
        BaseClass<APP>.Ins.CheckAuthorizeInfo(PlayerPrefs.GetString(APP.AppName + AuthorizeKey, "{}"));
    }

    /// <summary>
    /// 授权登录
    /// </summary>
    public void Authorize()
    {
        ShareClient.Authorize((profile) =>
        {
            string info = JsonConvert.SerializeObject(profile);
            PlayerPrefs.SetString(APP.AppName + AuthorizeKey, info);
            PlayerPrefs.Save();
            BaseClass<APP>.Ins.CheckAuthorizeInfo(info);
        });
    }

    /// <summary>
    /// 分享邀请码
    /// </summary>
    public void Share()
    {
        ShareClient.Share(BaseClass<PlayerManager>.Ins.Player.inviteCode, (success) =>
        {
            Debug.Log("Share:" + success);
        });
    }
}
