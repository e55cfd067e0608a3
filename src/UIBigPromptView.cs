/*
 * Shows one shared big prompt whose layout depends on a TipsType. ViewManager.open passes the type
 * and tips object, open unpacks them, and UpdateUI toggles the words, price, speed-up image and
 * cancel button and copies the tips' confirm and cancel actions into fields. The listeners, wired
 * once in initUI, read those fields at click time, so each open replaces what the buttons do.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

//大提示框：文字提示、回收确认、加速确认、离线收益
public class UIBigPromptView : BaseEuiView
{
    private Image img_bg;
    private Text txt_words;
    private Text txt_price;
    private Image img_addspeed;
    private Button btn_confirm;
    private Button btn_cancel;

    /// <summary>
    /// Both are reset to null on every UpdateUI, so a type that sets no action leaves its button
    /// only closing the prompt.
    /// </summary>
    private Action entAction;
    private Action cleAction;

    public UIBigPromptView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }

    public override void initUI()
    {
        base.initUI();
        img_bg = FindChild<Image>(Frame.transform, "img_bg");
        txt_words = FindChild<Text>(img_bg.transform, "txt_words");
        txt_price = FindChild<Text>(img_bg.transform, "txt_price");
        img_addspeed = FindChild<Image>(img_bg.transform, "img_addspeed");
        btn_confirm = FindChild<Button>(img_bg.transform, "btn_confirm");
        btn_cancel = FindChild<Button>(img_bg.transform, "btn_cancel");

        // The prompt closes before the action runs, so an action may open the next prompt.
        btn_confirm.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // Copied first so that a new open, which rewrites the field, cannot change the action
            // already chosen by this click.
            Action action = entAction;
            BaseClass<ViewManager>.Ins.close(ViewDef.UIBigPromptView);
            if (action != null) action();
        });
        btn_cancel.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            Action action = cleAction;
            BaseClass<ViewManager>.Ins.close(ViewDef.UIBigPromptView);
            if (action != null) action();
        });
    }

    /// <summary>
    /// args[1] holds the TipsType and the tips object of that type.
    /// </summary>
    public override void open(params object[] args)
    {
        base.open(args);
        // ViewManager.open passes (id, args), so args[1] is the caller's own params array, for
        // example {TipsType.Offline, tips}.
        var temp = args[1] as object[];
        UpdateUI((TipsType)temp[0], temp[1]);
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    public void UpdateUI(TipsType tipsType, object obj)
    {
        entAction = null;
        cleAction = null;
        // Addspeed shows its image in place of the words; only Normal shows a price.
        txt_words.gameObject.SetActive(tipsType != TipsType.Addspeed);
        txt_price.gameObject.SetActive(tipsType == TipsType.Normal);
        img_addspeed.gameObject.SetActive(tipsType == TipsType.Addspeed);
        // 离线收益只能领取
        btn_cancel.gameObject.SetActive(tipsType != TipsType.Offline);
        // Types with no case here, such as Common or Gold1, keep the previous words and get no
        // actions.
        switch (tipsType)
        {
            case TipsType.Text:
                // The direct cast throws InvalidCastException when obj is not the class that
                // matches the TipsType.
                TextTips textTips = (TextTips)obj;
                txt_words.text = StrUtils.GetStr(textTips.strWords);
                entAction = textTips.entAction;
                cleAction = textTips.cleAction;
                break;
            case TipsType.Normal:
                NormalTips normalTips = (NormalTips)obj;
                txt_words.text = normalTips.words;
                txt_price.text = normalTips.price;
                entAction = normalTips.entAction;
                cleAction = normalTips.cleAction;
                break;
            case TipsType.Addspeed:
                entAction = ((AddSpeedTips)obj).entAction;
                break;
            case TipsType.Offline:
                OfflineTips offlineTips = (OfflineTips)obj;
                txt_words.text = offlineTips.words;
                entAction = offlineTips.entAction;
                break;
        }
    }
}
