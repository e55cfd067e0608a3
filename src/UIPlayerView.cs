/*
 * Runs the player profile screen. initUI finds each widget under the frame, sets the localized
 * labels and wires the button handlers. open then fills the name, invite code and icon from the
 * current player every time the screen is shown. A popup for entering another player's invite code
 * starts hidden and is shown and hidden by its own buttons. The buttons that lead to other screens
 * close this view before opening the exchange, invite or settings view, and the feed ad is shown
 * on open and closed on close or when the popup opens.
 */
using System;
using System.Numerics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIPlayerView : BaseEuiView
{
    private Image img_bg;
    private Button btn_return;
    private Button btn_set;

    private Transform trs_playerinfo;
    private Image img_mask;
    private Image img_icon;
    private Text txt_name;
    private Text txt_code;
    private Button btn_copy;
    private Text txt_copy;
    private Button btn_reczuanshi;
    private Text txt_reczuanshi;
    private Image img_zuanshi;
    private Image img_recred;

    private Image img_midmaunebg;
    private Transform trs_zuanshi;
    private Text txt_myzuanshi;
    private Text txt_myzuanshishuliang;
    private Image img_xian;
    private Text txt_rmb;
    private Text txt_rmbcount;
    private Image img_xian2;
    private Image img_hongbaobg;
    private Button btn_tixian;
    private Text txt_tixian;
    private Button btn_yaoqing;
    private Text txt_yaoqing;

    /// <summary>
    /// Root of the invite-code popup. It stays hidden until btn_reczuanshi is pressed, and
    /// img_black is its dimming backdrop.
    /// </summary>
    private Transform trs_reczuanshi;
    private Image img_black;
    private Image img_bg1;
    private Image img_bg2;
    private InputField inp_yaoqingma;
    private Text txt_title;
    private Text txt_words;
    private Button btn_sub;
    private Text txt_sub;
    private Button btn_close;

    public UIPlayerView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id) { }

    public override void initUI()
    {
        base.initUI();
        // Each lookup starts from a field set a few lines earlier, so a lookup moved above its
        // parent's would dereference a null field.
        img_bg = FindChild<Image>(Frame.transform, "img_bg");
        btn_return = FindChild<Button>(img_bg.transform, "btn_return");
        btn_set = FindChild<Button>(img_bg.transform, "btn_set");

        trs_playerinfo = FindChild<Transform>(Frame.transform, "trs_playerinfo");
        img_mask = FindChild<Image>(trs_playerinfo.transform, "img_mask");
        img_icon = FindChild<Image>(img_mask.transform, "img_icon");
        txt_name = FindChild<Text>(trs_playerinfo.transform, "txt_name");
        txt_code = FindChild<Text>(trs_playerinfo.transform, "txt_code");
        btn_copy = FindChild<Button>(txt_code.transform, "btn_copy");
        txt_copy = FindChild<Text>(btn_copy.transform, "txt_copy");
        btn_reczuanshi = FindChild<Button>(trs_playerinfo.transform, "btn_reczuanshi");
        txt_reczuanshi = FindChild<Text>(btn_reczuanshi.transform, "txt_reczuanshi");
        img_zuanshi = FindChild<Image>(btn_reczuanshi.transform, "img_zuanshi");
        img_recred = FindChild<Image>(btn_reczuanshi.transform, "img_recred");

        img_midmaunebg = FindChild<Image>(Frame.transform, "img_midmaunebg");
        trs_zuanshi = FindChild<Transform>(img_midmaunebg.transform, "trs_zuanshi");
        txt_myzuanshi = FindChild<Text>(trs_zuanshi.transform, "txt_myzuanshi");
        txt_myzuanshishuliang = FindChild<Text>(trs_zuanshi.transform, "txt_myzuanshishuliang");
        img_xian = FindChild<Image>(trs_zuanshi.transform, "img_xian");
        txt_rmb = FindChild<Text>(trs_zuanshi.transform, "txt_rmb");
        txt_rmbcount = FindChild<Text>(trs_zuanshi.transform, "txt_rmbcount");
        img_xian2 = FindChild<Image>(trs_zuanshi.transform, "img_xian2");
        img_hongbaobg = FindChild<Image>(img_midmaunebg.transform, "img_hongbaobg");
        btn_tixian = FindChild<Button>(img_hongbaobg.transform, "btn_tixian");
        txt_tixian = FindChild<Text>(btn_tixian.transform, "txt_tixian");
        btn_yaoqing = FindChild<Button>(img_hongbaobg.transform, "btn_yaoqing");
        txt_yaoqing = FindChild<Text>(btn_yaoqing.transform, "txt_yaoqing");

        trs_reczuanshi = FindChild<Transform>(Frame.transform, "trs_reczuanshi");
        img_black = FindChild<Image>(trs_reczuanshi.transform, "img_black");
        img_bg1 = FindChild<Image>(trs_reczuanshi.transform, "img_bg1");
        img_bg2 = FindChild<Image>(img_bg1.transform, "img_bg2");
        inp_yaoqingma = FindChild<InputField>(img_bg2.transform, "inp_yaoqingma");
        txt_title = FindChild<Text>(img_bg1.transform, "txt_title");
        txt_words = FindChild<Text>(img_bg1.transform, "txt_words");
        btn_sub = FindChild<Button>(img_bg1.transform, "btn_sub");
        txt_sub = FindChild<Text>(btn_sub.transform, "txt_sub");
        btn_close = FindChild<Button>(img_bg1.transform, "btn_close");

        // The labels are set once here from the string table. The texts that depend on the player
        // are written later, in open.
        txt_copy.text = StrUtils.GetStr(41);
        txt_reczuanshi.text = StrUtils.GetStr(42);
        txt_myzuanshi.text = StrUtils.GetStr(44) + ":";
        txt_rmb.text = StrUtils.GetStr(45) + ":";
        txt_tixian.text = StrUtils.GetStr(46);
        txt_yaoqing.text = StrUtils.GetStr(47);
        txt_title.text = StrUtils.GetStr(43);
        txt_words.text = StrUtils.GetStr(113);
        txt_sub.text = StrUtils.GetStr(112);

        // Backdrop and popup start hidden, so the screen first opens without the popup.
        img_black.gameObject.SetActive(false);
        trs_reczuanshi.gameObject.SetActive(false);
        btn_return.onClick.AddListener(()=> {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.close(ViewDef.UIPlayerView);
        });
        btn_close.onClick.AddListener(()=> {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            img_black.gameObject.SetActive(false);
            trs_reczuanshi.gameObject.SetActive(false);
            // Clearing the field means the next time the popup opens it starts empty.
            inp_yaoqingma.text = "";
        });
        btn_reczuanshi.onClick.AddListener(()=> {
            // The feed ad is closed before the popup is shown on top of the screen.
            BaseClass<AdMng>.Ins.CloseFeed();
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            img_black.gameObject.SetActive(true);
            trs_reczuanshi.gameObject.SetActive(true);
        });
        btn_tixian.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.close(ViewDef.UIPlayerView);
            BaseClass<ViewManager>.Ins.open(ViewDef.UIExchangeView);
        });
        btn_yaoqing.onClick.AddListener(() => {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.close(ViewDef.UIPlayerView);
            BaseClass<ViewManager>.Ins.open(ViewDef.UIInviteView);
        });
        btn_set.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.close(ViewDef.UIPlayerView);
            BaseClass<ViewManager>.Ins.open(ViewDef.UIPlayersetView);
        });
        btn_sub.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // An entry equal to the player's own code is not sent; a text prompt (string 152) opens
            // instead.
            if (inp_yaoqingma.text.Equals(BaseClass<PlayerManager>.Ins.Player.inviteCode))
            {
                TextTips textTips = new TextTips();
                textTips.strWords = 152;
                BaseClass<ViewManager>.Ins.open(ViewDef.UIBigPromptView, TipsType.Text, textTips);
            }
            else
            {
                // Any other entry, including an empty one, is passed to Player.InviteCode. Its
                // callback raises SetRed so listeners can refresh their red-dot state.
                BaseClass<PlayerManager>.Ins.Player.InviteCode(inp_yaoqingma.text, () =>
                {
                    SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.SetRed);
                });
            }
        });
        btn_copy.onClick.AddListener(() =>
        {
            // Copies the code alone, without the label's prefix.
            APP.Copy(BaseClass<PlayerManager>.Ins.Player.inviteCode);
        });
    }


    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open( args);
        txt_name.text = BaseClass<PlayerManager>.Ins.Player.Name;
        // The label is string 40, then ":", then the raw code. btn_copy copies only the code.
        txt_code.text = StrUtils.GetStr(40) + ":" + BaseClass<PlayerManager>.Ins.Player.inviteCode;
        LoadUtils.SetImage(BaseClass<PlayerManager>.Ins.Player.Icon, img_icon);
        // The guide view is opened with 13 after a one-shot timer of 1000, but only while the
        // player is in the guide state at step 12.
        if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 12)
        {
            BaseClass<TimerManager>.Ins.SetOnceTimer(1000, () =>{ BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView, 13);});             
        }
        if (BaseClass<PlayerManager>.Ins.Player.notify.inviteNew > 0)
        {
            // The count is read now, so the callback uses this value and not whatever notify holds
            // when the callback runs.
            int num = BaseClass<PlayerManager>.Ins.Player.notify.inviteNew;
            BaseClass<PlayerManager>.Ins.Player.GetNotify(() =>
            {
                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.SetRed);
                CommonPromptTips commonPromptTips = new CommonPromptTips();
                commonPromptTips.isShowAd = false;
                // The reward from the version data is parsed as an integer and multiplied by the
                // count. For example, "50" with 3 new invites gives 150. int.Parse throws if the
                // text is not a plain integer.
                commonPromptTips.count = int.Parse(BaseClass<UpdateManager>.Ins.verData.inviteReward) * num;
                commonPromptTips.str = StrUtils.GetStr(146) + num + StrUtils.GetStr(147);
                BaseClass<ViewManager>.Ins.open(ViewDef.UICommonPromptView, TipsType.Diamand2, commonPromptTips);
            });
        }
        // The invite entry is refreshed on every open, because ShowInvite may have changed while
        // the view was closed.
        SetRed();
        BaseClass<AdMng>.Ins.ShowFeed();
    }

    public override void close(params object[] args)
    {
        base.close( args);
        // The feed ad shown in open is closed together with the view.
        BaseClass<AdMng>.Ins.CloseFeed();
    }

    public void UpdateExchangeUI()
    {
        // Shows the diamond count and its converted amount at 0.0001 per diamond with two
        // decimals. For example, 12345 diamonds gives "1.23".
        txt_myzuanshishuliang.text = BaseClass<PlayerManager>.Ins.Player.Diamond.ToString();
        txt_rmbcount.text = (BaseClass<PlayerManager>.Ins.Player.Diamond * 0.0001f).ToString("f2");
    }

    public void SetRed()
    {
        // The button and its red dot both follow ShowInvite, so when it is false the whole invite
        // entry is hidden, not just the dot.
        btn_reczuanshi.gameObject.SetActive(BaseClass<PlayerManager>.Ins.Player.ShowInvite);
        img_recred.gameObject.SetActive(BaseClass<PlayerManager>.Ins.Player.ShowInvite);
    }
}
