/*
 * Draws and runs the seven-step daily sign-in popup. `initUI` binds the named children and button
 * handlers. `open` and `UpdateSignUI` draw the bar and one `SignItem` per config entry from the
 * player's `signInfos`. `Sign` sends the sign request, refreshes the sign info, grants the reward
 * locally and opens a reward prompt. While the player is in the guide state, guide step 4 hands
 * off to step 5 on open, and step 5 hands off to step 6 after the prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Sign-in popup view. The `trs_signitem` row is a hidden template that is cloned into the pooled
/// `signItems`.
/// </summary>
public class UISignView : BaseEuiView
{
    private Image img_black;
    private Image img_bg;
    private Image img_title;
    private Text txt_title;
    private Button btn_close;
    private Button btn_sign;
    private Text txt_sign;
    private Image img_signbg;
    private Image img_tiaobg;
    private Image img_tiao;
    private Transform trs_sign;
    private Transform trs_signitem;
    private Image img_di;
    private Image img_gold;
    private Image img_baoxiang;
    private Image img_zuanshi;
    private Image img_duihao;
    private Text txt_reccount;
    private Text txt_recstatus;
    public UISignView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }
    public override void initUI()
    {
        base.initUI();
        // The child lookups must keep this order, because each parent transform is found before
        // the children beneath it are searched.
        img_black = this.FindChild<Image>(Frame.transform, "img_black");
        img_bg= this.FindChild<Image>(Frame.transform, "img_bg");
        img_title = this.FindChild<Image>(img_bg.transform, "img_title");
        txt_title = this.FindChild<Text>(img_title.transform, "txt_title");
        btn_close = this.FindChild<Button>(img_bg.transform, "btn_close");
        btn_sign = this.FindChild<Button>(img_bg.transform, "btn_sign");
        txt_sign = this.FindChild<Text>(btn_sign.transform, "txt_sign");
        img_signbg = this.FindChild<Image>(Frame.transform, "img_signbg");
        img_tiaobg = this.FindChild<Image>(img_signbg.transform, "img_tiaobg");
        img_tiao = this.FindChild<Image>(img_tiaobg.transform, "img_tiao");
        trs_sign = this.FindChild<Transform>(img_signbg.transform, "trs_sign");
        trs_signitem = this.FindChild<Transform>(trs_sign.transform, "trs_signitem");
        img_di = this.FindChild<Image>(trs_signitem.transform, "img_di");
        img_gold = this.FindChild<Image>(img_di.transform, "img_gold");
        img_baoxiang = this.FindChild<Image>(img_di.transform, "img_baoxiang");
        img_zuanshi = this.FindChild<Image>(img_di.transform, "img_zuanshi");
        img_duihao = this.FindChild<Image>(img_di.transform, "img_duihao");
        txt_reccount = this.FindChild<Text>(img_di.transform, "txt_reccount");
        txt_recstatus = this.FindChild<Text>(img_di.transform, "txt_recstatus");

        txt_title.text = StrUtils.GetStr(7);
        txt_sign.text = StrUtils.GetStr(35);

        btn_close.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            ViewManager.Ins.close(ViewDef.UISignView);
        });
        // Any further checks run inside `Sign`, not in this handler.
        btn_sign.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            Sign();
        });
    }
    public override void initData()
    {
        base.initData();
    }
    public override void open(params object[] args)
    {
        base.open(args);
        // The sign UI is redrawn on every open, so it reflects whatever `signInfos` holds at that
        // moment.
        UpdateSignUI();
        // Only in guide state at step 4 does opening this popup schedule the guide view with step
        // 5.
        if (PlayerManager.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 4)
        {
            TimerManager.Ins.SetOnceTimer(500, () =>
            {
                ViewManager.Ins.open(ViewDef.UIGuideView, 5);
            });
        }
    }
    public override void close(params object[] args)
    {
        base.close(args);
    }
    /// <summary>
    /// Rejects the call once seven sign-ins exist by showing floating message 155. Does nothing if
    /// today is already signed. Otherwise it signs in, then re-fetches the sign info. Only after
    /// that refresh does it read the reward, so `signCount` already includes today.
    /// </summary>
    public void Sign()
    {
        //已签到
        if (PlayerManager.Ins.Player.signInfos.signCount >= 7)
        {
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 155, -1, "", "");
            return;
        }
        //未签到
        if (!PlayerManager.Ins.Player.signInfos.isTodaySigned)
        {
            //领取后
            PlayerManager.Ins.Player.Sign(() =>
            {
                //更新个人信息
                PlayerManager.Ins.Player.GetSignInfo(() =>
                {
                    //更新签到红点
                    SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.SetRed);
                    //获取签到奖励信息
                    SignConfig config = SignConfig.Get(PlayerManager.Ins.Player.signInfos.signCount);
                    // Reward type 1 is added as gold. Any other type is added as diamonds.
                    if (config.rewardType == 1)
                        PlayerManager.Ins.Player.AddGold((float)config.rewardCount);
                    else
                        PlayerManager.Ins.Player.AddDiamand(config.rewardCount);
                    //显示提示面板
                    CommonPromptTips tips = new CommonPromptTips();

                    tips.isShowAd = config.showAd;
                    tips.count = config.rewardCount;
                    tips.mult = 1;
                    tips.optType = OptType.SIGN;
                    tips.adsIndex = AdsIndex.DoubleSign;
                    // On confirm, the step-5 guide follow-up is run first if it applies, then the
                    // prompt is closed.
                    tips.entAction = () =>
                    {
                        if (PlayerManager.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 5)
                        {
                            tips.cleAction.Invoke();
                        }
                        ViewManager.Ins.close(ViewDef.UICommonPromptView);
                    };
                    //如果是引导步骤5
                    if (PlayerManager.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 5)
                    {
                        tips.cleAction = () =>
                        {
                            // After the delay the sign popup is closed and the guide moves to step
                            // 6.
                            TimerManager.Ins.SetOnceTimer(1000, () =>
                            {
                                ViewManager.Ins.close(ViewDef.UISignView);
                                ViewManager.Ins.open(ViewDef.UIGuideView, 6);
                            });
                        };
                    }

                    // Tips type 4 is used for a gold reward and type 7 for any other reward type.
                    ViewManager.Ins.open(ViewDef.UICommonPromptView, (TipsType)(config.rewardType == 1?4:7), tips);
                    // Redraws within the callback, after the refreshed count is known, so the bar
                    // and checkmarks include today.
                    UpdateSignUI();
                });
            });
        }
    }
    /// <summary>
    /// Rebuilds the popup from `signInfos`, treating null as no progress. The button shows string
    /// 36 if today is signed and string 35 otherwise. Every pooled row is hidden first. Then one
    /// row per config entry is reused or cloned and drawn, so rows beyond the config count stay
    /// hidden.
    /// </summary>
    public void UpdateSignUI()
    {
        SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.SetRed);
        // The template row itself is never shown, only its clones.
        trs_signitem.gameObject.SetActive(false);
        if(PlayerManager.Ins.Player.signInfos != null && PlayerManager.Ins.Player.signInfos.isTodaySigned)
        {
            txt_sign.text = StrUtils.GetStr(36);
        }
        else
        { 
            txt_sign.text = StrUtils.GetStr(35); 
        }
        if(PlayerManager.Ins.Player.signInfos == null)
        {
            img_tiao.transform.localScale = new Vector3(0, 1, 1);
        }
        else
        {
            // Each sign-in fills 0.143 of the bar. Three sign-ins give a scale of 0.429, and seven
            // give 1.001.
            img_tiao.transform.localScale = new Vector3(PlayerManager.Ins.Player.signInfos.signCount * 0.143f,1,1);
        }
        if (signItems.Count > 0)
        {
            foreach (var item in signItems)
            {
                item.SetActive(false);
            }
        }
        //循环生成物品
        for (int i = 0; i < SignConfig.config.datas.Count; i++)
        {
            SignItem sign;
            if (i < signItems.Count)
            {
                sign = signItems[i];
            }
            else
            {
                // Each clone is parented under `trs_sign` by the `SignItem` constructor.
                sign = new SignItem(GameObject.Instantiate(trs_signitem.gameObject), trs_sign);
                signItems.Add(sign);
            }
            // Config ids are read as 1-based, so the row at index i shows the entry with id i + 1.
            sign.UpdateUI(SignConfig.Get(i + 1));
        }
    }
    //签到奖励（每日可签一次）
    public List<SignItem> signItems = new List<SignItem>();
}

/// <summary>
/// One cloned reward cell in the sign-in grid. The constructor parents it and binds its children.
/// `UpdateUI` redraws it for a given config entry.
/// </summary>
public class SignItem
{
    private Image img_di;
    private Image img_gold;
    private Image img_baoxiang;
    private Image img_zuanshi;
    private Image img_duihao;
    private Text txt_reccount;
    private Text txt_recstatus;

    public GameObject entity;
    public Transform parent;
    public SignConfig config;

    public SignItem(GameObject obj,Transform parent)
    {
        this.entity = obj;
        this.parent = parent;
        entity.transform.SetParent(this.parent);
        // The scale is reset to one after reparenting into the layout.
        entity.transform.localScale = Vector3.one;
        img_di = ObjUtils.FindChild<Image>(entity.transform, "img_di");
        img_gold = ObjUtils.FindChild<Image>(img_di.transform,"img_gold");
        img_baoxiang = ObjUtils.FindChild<Image>(img_di.transform, "img_baoxiang");
        img_zuanshi = ObjUtils.FindChild<Image>(img_di.transform, "img_zuanshi");
        img_duihao = ObjUtils.FindChild<Image>(img_di.transform, "img_duihao");
        txt_reccount = ObjUtils.FindChild<Text>(img_di.transform, "txt_reccount");
        txt_recstatus = ObjUtils.FindChild<Text>(img_di.transform, "txt_recstatus");
    }

    public void SetActive(bool act)
    {
        entity.SetActive(act);
    }

    /// <summary>
    /// Shows exactly one reward icon. Id 7 gets the chest icon. Other ids get gold for reward type
    /// 1 or diamonds for type 2, and neither icon for any other type.
    /// </summary>
    public void UpdateUI(SignConfig config)
    {
        this.config = config;
        this.entity.SetActive(true);
        img_gold.gameObject.SetActive(this.config.rewardType == 1 && !(this.config.id == 7));
        img_baoxiang.gameObject.SetActive(this.config.id == 7);
        img_zuanshi.gameObject.SetActive(this.config.rewardType == 2 && !(this.config.id == 7));
        // A day counts as claimed when its id is at or below `signCount`. A claimed day gets the
        // grey status colour, string 36 and a checkmark. Otherwise the status shows the day
        // number.
        if (PlayerManager.Ins.Player.signInfos != null && this.config.id <= PlayerManager.Ins.Player.signInfos.signCount)
        {
            txt_recstatus.color = ColorTool.GetColor("#8C7171");
            txt_recstatus.text = StrUtils.GetStr(36);
            img_duihao.gameObject.SetActive(true);
        }
        else
        {
            txt_recstatus.color = ColorTool.GetColor("#242424");
            txt_recstatus.text = this.config.id + "天";
            img_duihao.gameObject.SetActive(false);
        }
        // The id-7 chest cell shows no amount text. Every other cell shows a plus sign before the
        // amount.
        if (config.id == 7)
        {
            txt_reccount.text = "";
        }
        else
        {
            txt_reccount.text = "+" + this.config.rewardCount;
        }
    }
}
