/*
 * A reward prompt popup that shows either a gold panel or a diamond panel, chosen by the TipsType
 * passed to open. open unpacks the type and a CommonPromptTips from its args and hands them to
 * UpdateUI, which sets the labels, icons and button handlers for that type. The ad button usually
 * plays a rewarded ad and then grants the reward and updates a task. The close button stays hidden
 * behind a countdown from 3, driven by a repeating timer whose only state is the countdown label's
 * own text. A feed ad is shown when the view opens and hidden on close or on any button press.
 */
using System.Numerics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UICommonPromptView : BaseEuiView
{
    private Image img_guang;
    private Image img_zuanshi;
    private Image img_jinbi;
    private Text txt_title;
    private Transform trs_close;
    private Button btn_timedown;
    private Text txt_timedown;
    private Button btn_close;
    private Transform trs_diamand;
    private Transform trs_diawenzi;
    private Text txt_diawenzi;
    private Text txt_diacount;
    private Button btn_diaad;
    private Text txt_diaad;
    private Image img_diaad;
    private Text txt_invite;
    private Transform trs_myzuanshi;
    private Text txt_myzuanshi;
    private Text txt_mycount;
    private Image img_myzuanshi;
    private Transform trs_gold;
    private Text txt_goldmore;
    private Button btn_goldad;
    private Text txt_goldad;
    private Image img_goldad;

    public UICommonPromptView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id) { }

    /// <summary>
    /// Looks up every child by name once. The order matters because nested lookups search under
    /// parents found earlier, so trs_close must come before btn_timedown and btn_diaad before
    /// txt_diaad. The title text is set only here; UpdateUI only switches its visibility.
    /// </summary>
    public override void initUI()
    {
        base.initUI();
        img_guang = FindChild<Image>(Frame.transform, "img_guang");
        img_zuanshi = FindChild<Image>(Frame.transform, "img_zuanshi");
        img_jinbi = FindChild<Image>(Frame.transform, "img_jinbi");
        txt_title = FindChild<Text>(Frame.transform, "txt_title");
        trs_close = FindChild<Transform>(Frame.transform, "trs_close");
        btn_timedown = FindChild<Button>(trs_close.transform, "btn_timedown");
        txt_timedown = FindChild<Text>(btn_timedown.transform, "txt_timedown");
        btn_close = FindChild<Button>(trs_close.transform, "btn_close");
        trs_diamand = FindChild<Transform>(Frame.transform, "trs_diamand");
        trs_diawenzi = FindChild<Transform>(trs_diamand.transform, "trs_diawenzi");
        txt_diawenzi = FindChild<Text>(trs_diawenzi.transform, "txt_diawenzi");
        txt_diacount = FindChild<Text>(trs_diawenzi.transform, "txt_diacount");
        btn_diaad = FindChild<Button>(trs_diamand.transform, "btn_diaad");
        txt_diaad = FindChild<Text>(btn_diaad.transform, "txt_diaad");
        img_diaad = FindChild<Image>(btn_diaad.transform, "img_diaad");
        txt_invite = FindChild<Text>(trs_diamand.transform, "txt_invite");
        trs_myzuanshi = FindChild<Transform>(trs_diamand.transform, "trs_myzuanshi");
        txt_myzuanshi = FindChild<Text>(trs_myzuanshi.transform, "txt_myzuanshi");
        txt_mycount = FindChild<Text>(trs_myzuanshi.transform, "txt_mycount");
        img_myzuanshi = FindChild<Image>(trs_myzuanshi.transform, "img_myzuanshi");
        trs_gold = FindChild<Transform>(Frame.transform, "trs_gold");
        txt_goldmore = FindChild<Text>(trs_gold.transform, "txt_goldmore");
        btn_goldad = FindChild<Button>(trs_gold.transform, "btn_goldad");
        txt_goldad = FindChild<Text>(btn_goldad.transform, "txt_goldad");
        img_goldad = FindChild<Image>(btn_goldad.transform, "img_goldad");
        txt_title.text = StrUtils.GetStr(25);
    }

    public override void initData()
    {
        base.initData();
    }

    /// <summary>
    /// args[1] must be an object[] with a TipsType at index 0 and a CommonPromptTips at index 1;
    /// args[0] is not read here. The feed ad is requested after the UI has been filled in.
    /// </summary>
    public override void open(params object[] args)
    {
        base.open(args);
        var temp = args[1] as object[];
        UpdateUI((TipsType)temp[0], temp[1]);
        BaseClass<AdMng>.Ins.ShowFeed();
    }

    public override void close(params object[] args)
    {
        base.close(args);
        BaseClass<AdMng>.Ins.CloseFeed();
    }

    /// <summary>
    /// 状态ui
    /// </summary>
    public void UpdateUI(TipsType tipsType, object obj)
    {
        // obj must be a CommonPromptTips: the direct cast throws for any other type, and each case
        // then reads its fields.
        CommonPromptTips tips = (CommonPromptTips)obj;
        // At most one of the two icons is visible; for a type outside the five cases, both are
        // hidden.
        img_zuanshi.gameObject.SetActive(tipsType == TipsType.Diamand1 || tipsType == TipsType.Diamand2);
        img_jinbi.gameObject.SetActive(tipsType == TipsType.Gold1 || tipsType == TipsType.Gold2 || tipsType == TipsType.Gold3);
        // Every call restarts the countdown at "3" and hides the real close button until the timer
        // below reveals it.
        btn_timedown.gameObject.SetActive(true);
        txt_timedown.text = "3";
        btn_close.gameObject.SetActive(false);
        switch (tipsType)
        {
            // Gold1 shows tips.count on the label but, once the ad finishes, grants count times
            // mult. For example, count 100 and mult 2 grant 200 gold.
            case TipsType.Gold1:
                trs_gold.gameObject.SetActive(true);
                trs_diamand.gameObject.SetActive(false);
                txt_title.gameObject.SetActive(true);
                btn_goldad.gameObject.SetActive(tips.isShowAd);
                txt_goldad.text = StrUtils.GetStr(16);
                txt_goldmore.text = StrUtils.GetStr(2) + " +" + StrUtils.BigFormat(tips.count);
                // The view is reused across opens, so old handlers are cleared first; otherwise a
                // click would also run the handlers captured with earlier tips.
                btn_goldad.onClick.RemoveAllListeners();
                btn_goldad.onClick.AddListener(() =>
                {
                    BaseClass<AdMng>.Ins.CloseFeed();

                    SingletonObject<AudioController>.Ins.PlayEffect("click");
                    // The view is closed before the ad starts, so the reward callback runs with
                    // the prompt already gone.
                    BaseClass<ViewManager>.Ins.close(ViewDef.UICommonPromptView);
                    BaseClass<AdMng>.Ins.PlayRewardedAd(tips.adsIndex, () =>
                    {
                        if (tips.entAction != null)
                            tips.entAction();
                        BaseClass<PlayerManager>.Ins.Player.AddGold(tips.count * tips.mult);
                        BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.video);
                    }); ;
                });
                break;
            // Gold2 plays no ad and adds no gold here: the button only closes the view and calls
            // UpdateTask with the video type and an empty callback. txt_goldad is not set, so it
            // keeps whatever text was last assigned to it.
            case TipsType.Gold2:
                trs_gold.gameObject.SetActive(true);
                trs_diamand.gameObject.SetActive(false);
                txt_title.gameObject.SetActive(true);
                btn_goldad.gameObject.SetActive(tips.isShowAd);
                txt_goldmore.text = StrUtils.GetStr(2) + " +" + StrUtils.BigFormat(tips.count);
                btn_goldad.onClick.RemoveAllListeners();
                btn_goldad.onClick.AddListener(() =>
                {
                    BaseClass<AdMng>.Ins.CloseFeed();

                    SingletonObject<AudioController>.Ins.PlayEffect("click");
                    BaseClass<ViewManager>.Ins.close(ViewDef.UICommonPromptView);
                    BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.video, () =>
                    {

                    });
                });
                break;
            // Gold3 hides the title and moves the amount onto the ad button's label. After the ad
            // it grants the plain count, not multiplied, and then calls GetProgress(null) once the
            // quick_buy_fail task update calls back.
            case TipsType.Gold3:
                trs_gold.gameObject.SetActive(true);
                trs_diamand.gameObject.SetActive(false);
                txt_title.gameObject.SetActive(false);
                btn_goldad.gameObject.SetActive(tips.isShowAd);
                txt_goldmore.text = StrUtils.GetStr(28);
                txt_goldad.text = StrUtils.GetStr(2) + " +" + StrUtils.BigFormat(tips.count);
                btn_goldad.onClick.RemoveAllListeners();
                btn_goldad.onClick.AddListener(() =>
                {
                    BaseClass<AdMng>.Ins.CloseFeed();

                    SingletonObject<AudioController>.Ins.PlayEffect("click");
                    BaseClass<ViewManager>.Ins.close(ViewDef.UICommonPromptView);
                    BaseClass<AdMng>.Ins.PlayRewardedAd(tips.adsIndex, () =>
                    {
                        if (tips.entAction != null)
                            tips.entAction();
                        BaseClass<PlayerManager>.Ins.Player.AddGold(tips.count);
                        BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.quick_buy_fail, () =>
                        {
                            BaseClass<PlayerManager>.Ins.Player.GetProgress(null);
                        });
                    }); ;
                });
                break;
            // Diamand1 labels the button with mult + 1: mult 2 shows "X3". The ad reward passes
            // count times mult, as a string, to DiamandReport. For example, count 50 and mult 2
            // pass "100".
            case TipsType.Diamand1:
                trs_gold.gameObject.SetActive(false);
                trs_diamand.gameObject.SetActive(true);
                txt_invite.gameObject.SetActive(false);
                txt_title.gameObject.SetActive(true);
                btn_diaad.gameObject.SetActive(tips.isShowAd);
                txt_diawenzi.text = StrUtils.GetStr(1);
                txt_diacount.text = "+" + StrUtils.BigFormat(tips.count);
                txt_diaad.text = StrUtils.GetStr(16) + "X" + (tips.mult + 1);
                txt_myzuanshi.text = StrUtils.GetStr(27) + ":";
                // The label shows the raw Diamond value, then string 115, then Diamond times
                // 0.0001 to two decimals, then string 45. For example, 12345 becomes "1.23" in the
                // middle part.
                txt_mycount.text = BaseClass<PlayerManager>.Ins.Player.Diamond + StrUtils.GetStr(115) + ((float)BaseClass<PlayerManager>.Ins.Player.Diamond * 0.0001f).ToString("f2") + StrUtils.GetStr(45);
                btn_diaad.onClick.RemoveAllListeners();
                btn_diaad.onClick.AddListener(() =>
                {
                    BaseClass<AdMng>.Ins.CloseFeed();

                    SingletonObject<AudioController>.Ins.PlayEffect("click");
                    BaseClass<ViewManager>.Ins.close(ViewDef.UICommonPromptView);
                    BaseClass<AdMng>.Ins.PlayRewardedAd(tips.adsIndex, () =>
                    {
                        if (tips.entAction != null)
                            tips.entAction();
                        BaseClass<PlayerManager>.Ins.Player.DiamandReport(tips.optType, (tips.count * tips.mult).ToString());
                        BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.video);
                    }); ;
                });
                break;
            // Diamand2 leaves the title's visibility as the last open left it and shows count
            // unformatted. Its button does not close the view or play an ad; it only hides the
            // feed, plays the click sound and updates the video task.
            case TipsType.Diamand2://额外邀请提示
                trs_gold.gameObject.SetActive(false);
                trs_diamand.gameObject.SetActive(true);
                txt_invite.gameObject.SetActive(true);
                btn_diaad.gameObject.SetActive(tips.isShowAd);
                txt_diawenzi.text = StrUtils.GetStr(1);
                txt_diacount.text = "+" + tips.count;
                txt_diaad.text = StrUtils.GetStr(16) + "X" + (tips.mult + 1);
                txt_myzuanshi.text = StrUtils.GetStr(27) + ":";
                txt_mycount.text = BaseClass<PlayerManager>.Ins.Player.Diamond + StrUtils.GetStr(115) + ((float)BaseClass<PlayerManager>.Ins.Player.Diamond * 0.0001f).ToString("f2") + StrUtils.GetStr(45);
                txt_invite.text = tips.str;
                btn_diaad.onClick.RemoveAllListeners();
                btn_diaad.onClick.AddListener(() =>
                {
                    BaseClass<AdMng>.Ins.CloseFeed();

                    SingletonObject<AudioController>.Ins.PlayEffect("click");
                    BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.video, () =>
                    {
                    });
                });
                break;
            // For any other type, both panels keep their previous visibility and no ad-button
            // handler is replaced, but the close button and countdown below are still set up.
            default:
                break;
        }
        // Rebound on every call so that cleAction belongs to the current tips; it runs only after
        // the view has been closed.
        btn_close.onClick.RemoveAllListeners();
        btn_close.onClick.AddListener(() =>
        {
            BaseClass<AdMng>.Ins.CloseFeed();

            BaseClass<ViewManager>.Ins.close(ViewDef.UICommonPromptView);
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            if (tips.cleAction != null) tips.cleAction();
        });
        // The countdown lives in txt_timedown.text. Starting from "3", the first tick shows "2"
        // and the second "1". On the third tick the value equals 1, so the timer is killed, the
        // countdown button is swapped for btn_close, and the hidden label is then set to "0".
        BaseClass<TimerManager>.Ins.SetTimer(TimerID.ComCloseTime, 1000, () =>
        {
            if (int.Parse(txt_timedown.text) == 1)
            {
                BaseClass<TimerManager>.Ins.KillTimer(TimerID.ComCloseTime);
                btn_timedown.gameObject.SetActive(false);
                btn_close.gameObject.SetActive(true);
            }
            txt_timedown.text = (int.Parse(txt_timedown.text) - 1).ToString();
        });
    }
}
