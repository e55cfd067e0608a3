/*
 * Application-wide singleton that runs login, game start and restart, drives per-frame callbacks,
 * and bridges to Android Java code for the device id, store, clipboard, toast and APK install.
 * CheckAuthorizeInfo either opens the login view for an empty JSON object or logs the player in
 * and then calls StartGame, which queries player data before loading the game scene. Update
 * invokes the delegates added through OnReUpdate, then ticks the clock and timer managers each
 * frame. The device id, store, clipboard and toast helpers share one lazily created Java object,
 * and SendLog defers its HTTP post through the event helper.
 */
using System;
using Torbedex.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ClientCore;
using UnityEngine.SceneManagement;

public class APP : BaseClass<APP>
{
    /// <summary>
    /// Multicast delegate of per-frame callbacks; it is changed only through OnReUpdate and
    /// UnReUpdate and invoked by Update.
    /// </summary>
    private Action update;
    public static string AppName = "miner_";
    public enum LogType { Log, Error }
    public LanguageType Language;

    public GameObject loadingGO;
    public HttpServerAddress httpAddress;
    public const string facebookID = "YOUR_FACEBOOK_APP_ID";

    public bool isPlaying;

    public bool isCombo;

    public bool FirstRun = true;

    public bool isLogin;

    public Main main;

    /// <summary>
    /// Created on the first read of _Ajc and reused for every later call; constructing an
    /// AndroidJavaObject needs the Android runtime.
    /// </summary>
    static AndroidJavaObject _ajc;
    public static AndroidJavaObject _Ajc
    {
        get
        {
            if (_ajc == null)
            {
                _ajc = new AndroidJavaObject("com.zennerix.callandroid.Unity2Android");
            }
            return _ajc;
        }
    }

    public void CheckAuthorizeInfo(string info)
    {
        // An empty JSON object means there is no authorization info, so the login view is shown
        // instead of logging in.
        if (info.Equals("{}"))
        {
            ViewManager.Ins.open(ViewDef.UILoginView);
        }
        else
        {
            if (ViewManager.Ins.isShow(ViewDef.UILoginView))
            {
                ViewManager.Ins.close(ViewDef.UILoginView);
            }
            // The payload is read by the keys userIcon, userName and userID, and each value is
            // converted to a string before being passed to Login.
            JObject job = (JObject)JsonConvert.DeserializeObject(info);
            string userIcon = job["userIcon"].ToString();
            string userName = job["userName"].ToString();
            string userID = job["userID"].ToString();
            Debug.Log(info);
            // StartGame runs only after the player login call reports back through this callback.
            PlayerManager.Ins.Player.Login(userIcon, userName, userID, () =>
            {
                APP.Ins.StartGame();
            });

        }

    }

    /// <summary>
    /// 启动游戏
    /// </summary>
    public void StartGame()
    {
        // Scene loading waits for the player info query, so the game scene opens only after that
        // callback; the loading object is destroyed and ad preloading starts in the same callback.
        PlayerManager.Ins.Player.InquirePlayerInfos(() =>
         {
             ScenesManager.Ins.LoadScene(SceneMark.Game, 0, false);
             if (loadingGO != null)
             {
                 GameObject.Destroy(loadingGO);
             }
             AdMng.Ins.Preloading();
         });
    }

    /// <summary>
    /// 退出游戏
    /// </summary>
    public void ExitGame()
    {
        Application.Quit();
    }

    public void OnReUpdate(Action action)
    {
        update += action;
    }
    public void UnReUpdate(Action action)
    {
        update -= action;
    }

    public void Update()
    {
        // The check is needed because the delegate becomes null once every callback has been
        // removed.
        if (update != null)
        {
            update();
        }

        // The clock and timers tick after the registered callbacks, once per frame.
        Clock.Ins.Update();
        TimerManager.Ins.Update();
    }

    /// <summary>
    /// 新功能函数写在下面 注意日志的添加
    /// </summary>
    #region NewFunction 

    /// <summary>
    /// 获取设备id
    /// </summary>
    /// <returns></returns>
    public static string GetDevice()
    {
        string str = _Ajc.Call<string>("getUniversalID");
        return str;
    }

    /// <summary>
    /// 打开商店
    /// </summary>
    public static void OpenShop()
    {
        // Asks the Java side to open the market with a package name and a store name; a false
        // result shows a failure toast.
        bool res = _Ajc.Call<bool>("toMarket", "com.obdator.Miner", "com.taptap");
        if (!res)
        {
            ShowToast("商店打开失败！");
        }
    }

    public static void InstallAPK()
    {
        ViewManager.Ins.close(ViewDef.UIBigPromptView);
        WWWEngine.Ins.LoadApk(() =>
        {
            AndroidJavaClass m_android = new AndroidJavaClass("example.administrator.myapplication.MainActivity");
            // Runs only after LoadApk calls back; the path passed is persistentDataPath followed
            // by /miner.apk.
            m_android.CallStatic<bool>("installAPK", Application.persistentDataPath + "/" + "miner.apk");
        });
    }

    /// <summary>
    /// 复制
    /// </summary>
    /// <param name="str"></param>
    public static void Copy(string str)
    {
        // The toast text depends on the boolean returned by the Java clipboard call.
        bool res = _Ajc.Call<bool>("CopyTextToClipboard", str);
        if (res)
        {
            ShowToast("已复制到粘贴板！");
        }
        else
        {
            ShowToast("复制失败！");
        }
    }

    /// <summary>
    /// 显示Toast形式提示
    /// </summary>
    /// <param name="str"></param>
    public static void ShowToast(string str)
    {
        bool res = _Ajc.Call<bool>("showToast", str);
    }

    /// <summary>
    /// 发送日志
    /// </summary>
    /// <param name="log"></param>
    /// <param name="type"></param>
    public static void SendLog(string log, LogType type = LogType.Log)
    {
        // Nothing is sent until version data exists; Error entries skip the isLog switch, while
        // Log entries also need isLog to parse as true, and bool.Parse throws on text other than
        // true or false.
        if (UpdateManager.Ins.verData == null)
        {
            return;
        }
        if (type == LogType.Log && !bool.Parse(UpdateManager.Ins.verData.isLog))
        {
            return;
        }
        // The endpoint is a relative path: /info for Log and /error for Error.
        string LogApi = "";
        switch (type)
        {
            case LogType.Log:
                LogApi += "/info";
                break;
            case LogType.Error:
                LogApi += "/error";
                break;
            default:
                break;
        }
        string url = LogApi;
        // The post is wrapped in a callback and pushed as an event, so it runs when the event
        // helper dispatches it, not here; the response handler ignores the result.
        Action callBack = () =>
        {
            HTTP.Ins.HttpAsyncPost(url, log, (str) =>
            {
            }, true);
        };
        EventMgrHelper.Ins.PushEventEx(EventDef.Callback, callBack);
    }
    #endregion

    /// <summary>
    /// 重启
    /// </summary>
    public void Restart()
    {
        // Resets the UI to the main, top-info and flyword views, clears the player's entities when
        // the list exists, then requests authorization info again.
        ViewManager.Ins.closeAll();
        ViewManager.Ins.open(ViewDef.UIMainView);
        ViewManager.Ins.open(ViewDef.UITopInfoView);
        ViewManager.Ins.open(ViewDef.UIFlywordsView);
        if (PlayerManager.Ins.Player.entitys != null)
        {
            PlayerManager.Ins.Player.entitys.Clear();
        }
        ShareMng.Ins.GetAuthorizeInfo();
    }

    public void CheckLanguage()
    {
        // Maps the system language to a LanguageType; all three Chinese variants map to Chinese,
        // and any language not listed falls back to English.
        if (Application.systemLanguage == SystemLanguage.Spanish)
        {
            Language = LanguageType.Spanish;
        }
        else if (Application.systemLanguage == SystemLanguage.German)
        {
            Language = LanguageType.German;
        }else if (Application.systemLanguage == SystemLanguage.English)
        {
            Language = LanguageType.English;
        }
        else if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            Language = LanguageType.Chinese;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            Language = LanguageType.Chinese;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            Language = LanguageType.Chinese;
        }
        else
        {
            Language = LanguageType.English;
        }
    }

    public void openAPPinMarket()
    {
    }
}
