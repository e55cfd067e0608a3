/*
 * Awake keeps this object across scenes, registers it with APP, sets the language, scenes and
 * GameController. Start chains two async loads, version then config, and the UI controllers are
 * created in the last callback, so none exist until both finish. Update forwards each frame to
 * APP.
 */
using UnityEngine;

/// <summary>
/// 启动入口：第一个场景上的脚本。创建控制器（各自注册界面），每帧驱动 APP.Update，
/// 取版本数据、加载配置表，然后读取已存的授权信息（经 APP.CheckAuthorizeInfo 进入登录或游戏）。
/// </summary>
public class Main : MonoBehaviour
{
    private void Awake()
    {
        // 切换到游戏场景后仍要每帧驱动 APP
        DontDestroyOnLoad(gameObject);
        APP.Ins.main = this;
        // Language is chosen before any interface reads strings.
        APP.Ins.CheckLanguage();
        ScenesManager.Ins.Init();

        new GameController();
    }

    private void Start()
    {
        UpdateManager.Ins.LoadVersion(() =>
        {
            // clientversion must be an integer string; anything else throws FormatException and
            // the config load never starts.
            AdMng.Ins.Initialized(int.Parse(UpdateManager.Ins.verData.clientversion));
            ConfigManager.Ins.Init(() =>
            {
                // 界面在 initUI 中读取字符串表，所以控制器在配置加载后创建
                new UILoginViewController();
                new UIMainViewController();
                new UITopInfoViewController();
                new UIFlywordsViewController();
                new UIBigPromptViewController();
                new UISkinLevelController();
                new UIGuideViewController();
                new UICommonPromptViewController();
                new UISignViewController();
                new UIWorkViewComtroller();
                new UITurntableViewController();
                new UIPlaywayViewController();
                new UISetViewController();
                new UITaskViewController();
                new UIShopViewController();
                new UIMapViewController();
                new UIPlayerViewController();
                new UIExchangeViewController();
                new UIRecordViewController();
                new UIInviteViewController();
                new UIPlayersetViewController();
                new UITextViewController();
                // 登录界面的飘字（136）也要显示，同 APP.Restart
                ViewManager.Ins.open(ViewDef.UIFlywordsView);
                // Last step, since login or game views depend on everything above.
                ShareMng.Ins.GetAuthorizeInfo();
            });
        });
    }

    private void Update()
    {
        // Runs every frame in every scene because of DontDestroyOnLoad.
        APP.Ins.Update();
    }
}
