/*
 * Builds a login screen on top of BaseEuiView: initUI looks up the child widgets under Frame and
 * wires their click handlers, and open sets the starting state from the player's OffLineSeconds.
 * The active state of img_duihao's GameObject serves as the acceptance flag: btn_accept toggles
 * it, the btn_agree and btn_disagree buttons on the img_black overlay set it, and btn_log reads it
 * to choose between ShareMng.Authorize and a floating-message event. Every button handler first
 * plays the "click" sound effect.
 */
using UnityEngine;
using UnityEngine.UI;



public class UILoginView : BaseEuiView
{
    private Image img_bg;
    private Transform trs_topshow;
    private Text txt_gongxi;
    private Text txt_zuanshicount;
    private Image img_zuanshiicon;
    private Image img_rmbicon1;
    private Image img_rmbicon2;
    private Text txt_words;
    private Transform trs_log;
    private Button btn_log;
    private Text txt_log;
    private Image img_wx;
    private Transform trs_accept;
    private Button btn_accept;
    /// <summary>
    /// The activeSelf of this image's GameObject is the only acceptance state the view keeps; no
    /// separate bool exists.
    /// </summary>
    private Image img_duihao;
    private Button btn_xieyi;
    private Text txt_xieyi;
    private Button btn_yinsi;
    private Text txt_yinsi;
    /// <summary>
    /// Root of the overlay holding btn_pxieyi, btn_pyinsi, btn_agree and btn_disagree; hiding this
    /// GameObject hides them all.
    /// </summary>
    private Image img_black;
    private Image img_promptbg;
    private Transform trs_seeall;
    private Button btn_pxieyi;
    private Button btn_pyinsi;
    private Button btn_agree;
    private Button btn_disagree;

    public UILoginView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }

    public override void initUI()
    {
        base.initUI();
        // Each lookup searches under a transform found earlier, so a parent field must be assigned
        // before its children are looked up.
        img_bg = FindChild<Image>(Frame.transform, "img_bg");
        trs_topshow = FindChild<Transform>(img_bg.transform, "trs_topshow");
        txt_gongxi = FindChild<Text>(trs_topshow.transform, "txt_gongxi");
        txt_zuanshicount = FindChild<Text>(trs_topshow.transform, "txt_zuanshicount");
        img_zuanshiicon = FindChild<Image>(trs_topshow.transform, "img_zuanshiicon");
        img_rmbicon1 = FindChild<Image>(trs_topshow.transform, "img_rmbicon1");
        img_rmbicon2 = FindChild<Image>(trs_topshow.transform, "img_rmbicon2");
        txt_words = FindChild<Text>(trs_topshow.transform, "txt_words");
        trs_log = FindChild<Transform>(img_bg.transform, "trs_log");
        btn_log = FindChild<Button>(trs_log.transform, "btn_log");
        txt_log = FindChild<Text>(btn_log.transform, "txt_log");
        img_wx = FindChild<Image>(trs_log.transform, "img_wx");
        trs_accept = FindChild<Transform>(trs_log.transform, "trs_accept");
        btn_accept = FindChild<Button>(trs_accept.transform, "btn_accept");
        img_duihao = FindChild<Image>(btn_accept.transform, "img_duihao");
        btn_xieyi = FindChild<Button>(trs_accept.transform, "btn_xieyi");
        txt_xieyi = FindChild<Text>(btn_xieyi.transform, "txt_xieyi");
        btn_yinsi = FindChild<Button>(trs_accept.transform, "btn_yinsi");
        txt_yinsi = FindChild<Text>(btn_yinsi.transform, "txt_yinsi");
        img_black = FindChild<Image>(Frame.transform, "img_black");
        img_promptbg = FindChild<Image>(img_black.transform, "img_promptbg");
        trs_seeall = FindChild<Transform>(img_promptbg.transform, "trs_seeall");
        btn_pxieyi = FindChild<Button>(trs_seeall.transform, "btn_pxieyi");
        btn_pyinsi = FindChild<Button>(trs_seeall.transform, "btn_pyinsi");
        btn_agree = FindChild<Button>(trs_seeall.transform, "btn_agree");
        btn_disagree = FindChild<Button>(trs_seeall.transform, "btn_disagree");

        // The label comes from StrUtils string id 79, not from the prefab.
        txt_log.text = StrUtils.GetStr(79);
        btn_accept.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // Flips the current state on each press, so two presses return it to where it started.
            img_duihao.gameObject.SetActive(!img_duihao.gameObject.activeSelf);
        });
        btn_log.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // Only the checkmark's own activeSelf is checked here, not whether its parents are
            // active.
            if (img_duihao.gameObject.activeSelf)
            {
                SingletonObject<ShareMng>.Ins.Authorize();
            }
            else
            {
                // Without acceptance no authorization starts; instead a floating event is pushed
                // with message id 136.
                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 136, -1, "", "", false, -1, -1);
            }
        });
        btn_xieyi.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // The argument 1 or 2 passed to UITextView is the only difference between the
            // btn_xieyi and btn_yinsi handlers, and the btn_pxieyi and btn_pyinsi handlers repeat
            // the same pair.
            BaseClass<ViewManager>.Ins.open(ViewDef.UITextView, 1);
        });
        btn_yinsi.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UITextView, 2);
        });
        btn_pxieyi.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UITextView, 1);
        });
        btn_pyinsi.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UITextView, 2);
        });
        btn_agree.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // Agreeing ticks the checkmark and closes the overlay, so btn_log will call Authorize
            // on its next press.
            img_duihao.gameObject.SetActive(true);
            img_black.gameObject.SetActive(false);
        });
        btn_disagree.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // Disagreeing also closes the overlay but leaves the checkmark off, so btn_log pushes
            // the floating message instead.
            img_duihao.gameObject.SetActive(false);
            img_black.gameObject.SetActive(false);
        });
    }

    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open(args);
        // Runs on every open, so any toggling done earlier is reset; for example, OffLineSeconds
        // of 0 or any negative value unticks the checkmark and shows the overlay.
        if(BaseClass<PlayerManager>.Ins.Player.OffLineSeconds <= 0)
        {
            img_duihao.gameObject.SetActive(false);
            img_black.gameObject.SetActive(true);
            return;
        }
        // For any positive OffLineSeconds, such as 30, the checkmark starts ticked and the overlay
        // stays hidden.
        img_duihao.gameObject.SetActive(true);
        img_black.gameObject.SetActive(false);
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }
}
