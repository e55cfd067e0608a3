/*
 * Runs the player settings screen. initUI finds the widgets, sets the labels and wires the
 * buttons, and open fills the player card, version text and support mail through UpdatePlayerset.
 * The question, agreement and privacy buttons all open the same text view and differ only in the
 * number passed to it. The close button returns to the player view, which closes itself when it
 * opens this one.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIPlayersetView : BaseEuiView
{
    private Image img_bg;
    private Image img_topbg;
    private Button btn_close;
    private Text txt_playerset;

    private Image img_setbg;
    private Transform trs_list;
    private Transform trs_player;
    private Image img_mask;
    private Image img_icon;
    private Text txt_name;
    private Text txt_lv;
    private Button btn_question;
    private Text txt_question;
    private Button btn_xieyi;
    private Text txt_xieyi;
    private Button btn_yinsi;
    private Text txt_yinsi;
    private Transform trs_banben;
    private Text txt_banben;
    private Text txt_banbencode;
    private Transform trs_youxiang;
    private Text txt_youxiang;
    private Text txt_youxiangcode;
    private Button btn_zhuxiao;
    private Text txt_zhuxiao;

    public UIPlayersetView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id) { }

    public override void initUI()
    {
        base.initUI();
        img_bg = FindChild<Image>(Frame.transform, "img_bg");
        img_topbg = FindChild<Image>(Frame.transform, "img_topbg");
        btn_close = FindChild<Button>(img_topbg.transform, "btn_close");
        txt_playerset = FindChild<Text>(img_topbg.transform, "txt_playerset");

        img_setbg = FindChild<Image>(Frame.transform, "img_setbg");
        trs_list = FindChild<Transform>(img_setbg.transform, "trs_list");
        trs_player = FindChild<Transform>(trs_list.transform, "trs_player");
        img_mask = FindChild<Image>(trs_player.transform, "img_mask");
        img_icon = FindChild<Image>(img_mask.transform, "img_icon");
        txt_name = FindChild<Text>(trs_player.transform, "txt_name");
        txt_lv = FindChild<Text>(trs_player.transform, "txt_lv");
        btn_question = FindChild<Button>(trs_list.transform, "btn_question");
        txt_question = FindChild<Text>(btn_question.transform, "txt_question");
        btn_xieyi = FindChild<Button>(trs_list.transform, "btn_xieyi");
        txt_xieyi = FindChild<Text>(btn_xieyi.transform, "txt_xieyi");
        btn_yinsi = FindChild<Button>(trs_list.transform, "btn_yinsi");
        txt_yinsi = FindChild<Text>(btn_yinsi.transform, "txt_yinsi");
        trs_banben = FindChild<Transform>(trs_list.transform, "trs_banben");
        txt_banben = FindChild<Text>(trs_banben.transform, "txt_banben");
        txt_banbencode = FindChild<Text>(trs_banben.transform, "txt_banbencode");
        trs_youxiang = FindChild<Transform>(trs_list.transform, "trs_youxiang");
        txt_youxiang = FindChild<Text>(trs_youxiang.transform, "txt_youxiang");
        txt_youxiangcode = FindChild<Text>(trs_youxiang.transform, "txt_youxiangcode");
        btn_zhuxiao = FindChild<Button>(trs_list.transform, "btn_zhuxiao");
        txt_zhuxiao = FindChild<Text>(btn_zhuxiao.transform, "txt_zhuxiao");

        // The labels are set once when the UI is built. The texts that depend on the player are
        // written in UpdatePlayerset on each open.
        txt_playerset.text = StrUtils.GetStr(5);
        txt_question.text = StrUtils.GetStr(66);
        txt_xieyi.text = StrUtils.GetStr(67);
        txt_yinsi.text = StrUtils.GetStr(68);
        txt_banben.text = StrUtils.GetStr(69);
        txt_youxiang.text = StrUtils.GetStr(70);
        txt_zhuxiao.text = StrUtils.GetStr(71);

        btn_close.onClick.AddListener(()=> {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.close(ViewDef.UIPlayersetView);
            // Reopens the player view, because UIPlayerView closes itself before opening this
            // screen.
            BaseClass<ViewManager>.Ins.open(ViewDef.UIPlayerView);
        });
        btn_xieyi.onClick.AddListener(()=> {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // UITextView is opened with 1 here, 2 for the privacy button and 3 for the question
            // button. The number is all that tells the three buttons apart.
            BaseClass<ViewManager>.Ins.open(ViewDef.UITextView,1);
        });
        btn_yinsi.onClick.AddListener(()=> {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UITextView,2);
        });
        btn_question.onClick.AddListener(()=> {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UITextView,3);
        });
        btn_zhuxiao.onClick.AddListener(() => 
        {
            // Unlike the other buttons, this handler plays no click sound and does not close the
            // view. It only calls Logout on the player.
            BaseClass<PlayerManager>.Ins.Player.Logout();
        });



    }

    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open( args);
        // The player data is rewritten on every open, so changes made while the view was closed
        // show up.
        UpdatePlayerset();

    }

    public override void close(params object[] args)
    {
        base.close( args);
    }

    public void UpdatePlayerset()
    {
        txt_name.text = BaseClass<PlayerManager>.Ins.Player.Name;
        // The level line joins string 6, ":", string 111 and the player's MaxLevel. For example,
        // MaxLevel 8 ends the line with "8".
        txt_lv.text = StrUtils.GetStr(6)+":"+StrUtils.GetStr(111)+ BaseClass<PlayerManager>.Ins.Player.MaxLevel;
        LoadUtils.SetImage(BaseClass<PlayerManager>.Ins.Player.Icon, img_icon);
        // The version text is a fixed literal and is not read from any data.
        txt_banbencode.text = "V 1.0";
        // The support mail comes from the version data held by UpdateManager.
        txt_youxiangcode.text = BaseClass<UpdateManager>.Ins.verData.supportMail;
    }


}
