/*
 * Drives the main gameplay screen. It binds buttons and labels from the view hierarchy, routes
 * taps to other views or to local actions, and keeps the gold, income, level and miner-count
 * labels in step with the player data in PlayerManager. The quick-buy area switches between a
 * purchase button and an ad button, depending on whether the stored CostItem is affordable;
 * btnState records which one is showing. Speed-up and auto-merge each run a repeating TimerManager
 * timer with period 1000 that lowers a counter by one and reverts the player flag at zero. initUI
 * must run before open or any update method, since those dereference the fields it assigns.
 */
using DG.Tweening;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIMainViewController owns this view and calls UpdateMainUI, UpdateQuickBuy, SetRed,
/// StartAddSpeed and StartAuto when the matching events arrive.
/// </summary>
public class UIMainView : BaseEuiView
{

    private Transform trs_topmaune;
    private Button btn_qiandao;
    private Image img_qiandaored;
    private Button btn_choujiang;
    private Image img_choujiangred;
    private Button btn_dagong;
    private Image img_dagongred;
    private Transform trs_middlemaune;
    private Button btn_shezhi;
    private Button btn_wenhao;
    private Transform trs_botmaune;
    private Transform trs_botleft;
    private Button btn_renwu;
    private Image img_renwured;
    private Button btn_jiasu;
    private Text txt_jiasudaojijshi;
    private Image img_jiasured;
    private Transform trs_botmiddle;
    private Button btn_kuaisubuy;
    private Image img_moneyicon1;
    private Text txt_kuaisubuy;
    private Text txt_money;
    private Text txt_lv;
    private Button btn_huishou;
    private Image img_moneyicon2;
    private Text txt_huishou;
    private Text txt_huishoumoney;
    private Text txt_kehuishou;
    private Button btn_adgold;
    private Text txt_seeword;
    private Text txt_progress;
    private Image img_progressdi;
    private Image img_progresstiao;
    private Image img_ad;
    private Transform trs_botright;
    private Button btn_shangdian;
    private Button btn_ditu;
    private Image img_ditured;
    private Transform trs_shouru;
    private Image img_shourubg;
    private Image img_shouruicon;
    private Text txt_shouru;
    private Text txt_shourupre;
    private Text txt_curlevel;
    private Transform trs_miner;
    private Text txt_minertitle;
    private Text txt_minercount;
    private Button btn_auto;
    private Text txt_auto;

    private Button btn_test;

    /// <summary>
    /// Ticks left on the speed-up countdown; StartAddSpeed sets it and the AddSpeed timer lowers it
    /// by one per tick.
    /// </summary>
    public int AddSpeedSecond;
    /// <summary>
    /// Last CostItem shown in the quick-buy area. UpdateQuickBuy keeps the previous value when
    /// passed null, so BuyQuickly and UpdateMainUI work from whatever was stored last.
    /// </summary>
    private CostItem cost;
    /// <summary>
    /// Which quick-buy button is visible; UpdateMainUI re-checks affordability only while this is
    /// Ads.
    /// </summary>
    private BtnState btnState;
    /// <summary>
    /// Lets open push the offline event at most once per view instance, even though open runs every
    /// time the view is shown.
    /// </summary>
    public bool isRecOffline = false;
    /// <summary>
    /// Ticks left on the auto-merge countdown, owned by the TimerID.auto timer started in
    /// StartAuto.
    /// </summary>
    private int autoTime;

    public UIMainView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }

    public override void initUI()
    {
        base.initUI();
        // Each lookup searches by child name under a parent found earlier, so every parent must be
        // assigned before the lookups beneath it; renaming an object in the hierarchy breaks the
        // matching line here.
        trs_topmaune = FindChild<Transform>(Frame.transform, "trs_topmaune");
        btn_qiandao = FindChild<Button>(trs_topmaune.transform, "btn_qiandao");
        img_qiandaored = FindChild<Image>(btn_qiandao.transform, "img_qiandaored");
        btn_choujiang = FindChild<Button>(trs_topmaune.transform, "btn_choujiang");
        img_choujiangred = FindChild<Image>(btn_choujiang.transform, "img_choujiangred");
        btn_dagong = FindChild<Button>(trs_topmaune.transform, "btn_dagong");
        img_dagongred = FindChild<Image>(btn_dagong.transform, "img_dagongred");
        trs_middlemaune = FindChild<Transform>(Frame.transform, "trs_middlemaune");
        btn_shezhi = FindChild<Button>(trs_middlemaune.transform, "btn_shezhi");
        btn_wenhao = FindChild<Button>(trs_middlemaune.transform, "btn_wenhao");
        trs_botmaune = FindChild<Transform>(Frame.transform, "trs_botmaune");
        trs_botleft = FindChild<Transform>(trs_botmaune.transform, "trs_botleft");
        btn_renwu = FindChild<Button>(trs_topmaune.transform, "btn_renwu");
        img_renwured = FindChild<Image>(btn_renwu.transform, "img_renwured");
        btn_jiasu = FindChild<Button>(trs_botleft.transform, "btn_jiasu");
        txt_jiasudaojijshi = FindChild<Text>(btn_jiasu.transform, "txt_jiasudaojijshi");
        img_jiasured = FindChild<Image>(btn_jiasu.transform, "img_jiasured");
        trs_botmiddle = FindChild<Transform>(trs_botmaune.transform, "trs_botmiddle");
        btn_kuaisubuy = FindChild<Button>(trs_botmiddle.transform, "btn_kuaisubuy");
        img_moneyicon1 = FindChild<Image>(btn_kuaisubuy.transform, "img_moneyicon1");
        txt_kuaisubuy = FindChild<Text>(btn_kuaisubuy.transform, "txt_kuaisubuy");
        txt_money = FindChild<Text>(btn_kuaisubuy.transform, "txt_money");
        txt_lv = FindChild<Text>(btn_kuaisubuy.transform, "txt_lv");
        btn_huishou = FindChild<Button>(trs_botmiddle.transform, "btn_huishou");
        img_moneyicon2 = FindChild<Image>(btn_huishou.transform, "img_moneyicon2");
        txt_huishou = FindChild<Text>(btn_huishou.transform, "txt_huishou");
        txt_huishoumoney = FindChild<Text>(btn_huishou.transform, "txt_huishoumoney");
        txt_kehuishou = FindChild<Text>(btn_huishou.transform, "txt_kehuishou");
        btn_adgold = FindChild<Button>(trs_botmiddle.transform, "btn_adgold");
        txt_seeword = FindChild<Text>(btn_adgold.transform, "txt_seeword");
        txt_progress = FindChild<Text>(btn_adgold.transform, "txt_progress");
        img_progressdi = FindChild<Image>(btn_adgold.transform, "img_progressdi");
        img_progresstiao = FindChild<Image>(img_progressdi.transform, "img_progresstiao");
        img_ad = FindChild<Image>(btn_adgold.transform, "img_ad");


        trs_botright = FindChild<Transform>(trs_botmaune.transform, "trs_botright");
        btn_shangdian = FindChild<Button>(trs_botright.transform, "btn_shangdian");
        btn_ditu = FindChild<Button>(trs_botright.transform, "btn_ditu");
        img_ditured = FindChild<Image>(btn_ditu.transform, "img_ditured");
        trs_shouru = FindChild<Transform>(Frame.transform, "trs_shouru");
        img_shourubg = FindChild<Image>(trs_shouru.transform, "img_shourubg");
        img_shouruicon = FindChild<Image>(img_shourubg.transform, "img_shouruicon");
        txt_shouru = FindChild<Text>(img_shourubg.transform, "txt_shouru");
        txt_shourupre = FindChild<Text>(img_shourubg.transform, "txt_shourupre");
        txt_curlevel = FindChild<Text>(trs_shouru.transform, "txt_curlevel");
        trs_miner = FindChild<Transform>(trs_shouru.transform, "trs_miner");
        txt_minertitle = FindChild<Text>(trs_miner.transform, "txt_minertitle");
        txt_minercount = FindChild<Text>(trs_miner.transform, "txt_minercount");
        btn_auto = FindChild<Button>(trs_botleft.transform, "btn_auto");
        txt_auto = FindChild<Text>(btn_auto.transform,"txt_auto");
        // Hidden until StartAuto shows it with a countdown; the timer hides it again when the
        // count reaches zero.
        txt_auto.gameObject.SetActive(false);
        btn_test = FindChild<Button>(Frame.transform, "btn_test");


        //红点暂时不显示
        img_qiandaored.gameObject.SetActive(false);
        img_choujiangred.gameObject.SetActive(false);
        img_dagongred.gameObject.SetActive(false);
        img_renwured.gameObject.SetActive(false);
        img_jiasured.gameObject.SetActive(false);

        // SetRed, called from open and on the SetRed event, re-evaluates these dots, so hiding
        // them here only fixes their state before the first check.
        img_ditured.gameObject.SetActive(false);


        //正在加速倒计时暂时不显示
        txt_jiasudaojijshi.gameObject.SetActive(false);

        // Label texts come from StrUtils.GetStr string ids and are set once here, not on each
        // open.
        txt_kuaisubuy.text = StrUtils.GetStr(14);
        txt_huishou.text = StrUtils.GetStr(18);
        txt_kehuishou.text = StrUtils.GetStr(117);
        txt_minertitle.text = StrUtils.GetStr(130) + ":";

        txt_seeword.text = StrUtils.GetStr(142);

        btn_qiandao.onClick.AddListener(() =>
        {
            BaseClass<PlayerManager>.Ins.Player.WriteHome("sign", null);
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UISignView);
        });
        btn_dagong.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UIWorkView);
        });
        btn_choujiang.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UITurntableView);
        });
        btn_wenhao.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UIPlaywayView);
        });

        btn_shezhi.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
               BaseClass<ViewManager>.Ins.open(ViewDef.UISetView);
        });
        btn_renwu.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UITaskView);
        });
        btn_jiasu.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            AddSpeed();
        });
        btn_kuaisubuy.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BuyQuickly();
        });
        btn_adgold.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            AdGold();
        });
        btn_shangdian.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UIShopView);
        });
        btn_ditu.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // The main view and the top info view are both closed before the map opens, so the map
            // replaces this screen instead of stacking on it.
            BaseClass<ViewManager>.Ins.close(ViewDef.UIMainView);
            BaseClass<ViewManager>.Ins.close(ViewDef.UITopInfoView);
            BaseClass<ViewManager>.Ins.open(ViewDef.UIMapView);
        });
        // Unlike the other buttons, this handler plays no click sound; it calls AutoComposite
        // directly.
        btn_auto.onClick.AddListener(AutoComposite);

    }

    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {

        // The base open runs first; the checks below then read player state each time the view is
        // shown.
        base.open(args);
        Debug.Log(StrUtils.GetStr(3008));

        Debug.Log(StrUtils.GetStr(3009));

        // Example: with 9000 offline seconds the event carries 7200, while 300 passes through
        // unchanged; isRecOffline then stops any later open from sending it again.
        if (BaseClass<PlayerManager>.Ins.Player.OffLineSeconds > 0 && !isRecOffline)
        {
            isRecOffline = true;        
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.OffLine, BaseClass<PlayerManager>.Ins.Player.OffLineSeconds > 7200 ? 7200 : BaseClass<PlayerManager>.Ins.Player.OffLineSeconds);
        }
        // Always requests the buy state; UpdateQuickBuy falls back to Ads on its own when the cost
        // is unaffordable.
        UpdateQuickBuy(BaseClass<PlayerManager>.Ins.Player.MinerCost.GetBuyQuickly(), BtnState.buy);
        SetRed();


        // Order matters: when offline seconds are positive this block sets IsGuide, so the next
        // check fails and the guide does not start for a player returning with offline time.
        if (!PlayerPrefsManager.IsGuide && PlayerPrefsManager.GuideStep == 0 && BaseClass<PlayerManager>.Ins.Player.OffLineSeconds > 0)
        {
            BaseClass<PlayerManager>.Ins.Player.CurrentState = PlayerState.idle;
            PlayerPrefsManager.IsGuide = true;
        }

        // Starts the guide at step 1 only when IsGuide is false, the stored step is 0 and MaxLevel
        // is still 1.
        if (!PlayerPrefsManager.IsGuide && PlayerPrefsManager.GuideStep == 0 && BaseClass<PlayerManager>.Ins.Player.MaxLevel == 1)
        {

            BaseClass<PlayerManager>.Ins.Player.CurrentState = PlayerState.Guide;
            Debug.Log("开始新手引导");
            BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView, 1);

        }
        // Resumes the guide at step 8 after a one-shot TimerManager delay of 800 when the player
        // is in the Guide state and the stored step is 7.
        if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 7)
        {

            BaseClass<TimerManager>.Ins.SetOnceTimer(800, () =>
            {

                BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView, 8);

            });

        }





    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    public override void Update()
    {
        base.Update();
    }

    //打开把相应的红点检测一次
    public void SetRed()
    {
        // Each helper sets only its own dot, so the order of these calls has no effect.
        SetSignRed();
        SetTurntableRed();
        SetWorkRed();
        SetTaskRed();
        SetAddspeedRed();
        SetMapRed();
    }

    /// <summary>
    /// While auto is already on, a tap only pushes floating event 158 and does not restart the
    /// countdown.
    /// </summary>
    public void AutoComposite()
    {
            if (BaseClass<PlayerManager>.Ins.Player.IsAuto == false)
            {

                //进入自动合成

                if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 11)
                {
                    // At guide step 11, auto starts for 60 without an ad and the guide opens step
                    // 12 after a 1000 delay; otherwise a rewarded ad must complete before a run of
                    // 180 starts.
                    System.DateTime currentTime = System.DateTime.Now;
                    currentTime = currentTime.ToUniversalTime();
                    // Stores the start time in whole seconds: the UTC tick count minus a fixed
                    // offset, divided by 10,000,000 ticks per second.
                    PlayerPrefsManager.DepartureAuto = (currentTime.Ticks - 621355968000000000) / 10000000;
                    StartAuto(60);

                    BaseClass<TimerManager>.Ins.SetOnceTimer(1000, () =>
                    {

                        BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView, 12);

                    });
                }
                else
                {
                    // StartAuto runs only inside the ad callback, so auto stays off unless the ad
                    // manager invokes it.
                    BaseClass<AdMng>.Ins.PlayRewardedAd(AdsIndex.AutomaticSynthesis, () =>
                    {
                        System.DateTime currentTime = System.DateTime.Now;
                        currentTime = currentTime.ToUniversalTime();
                        PlayerPrefsManager.DepartureAuto = (currentTime.Ticks - 621355968000000000) / 10000000;
                        StartAuto(180);
                    });
                }
            }
            else
            {

                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 158);
            }
        
    }

    /// <summary>
    /// Example: StartAuto(60) shows 60 and turns auto on; each tick lowers the count by one, and on
    /// the 60th tick it reaches 0, hides the label, turns auto off and kills the timer.
    /// </summary>
    public void StartAuto(int time)
    {
        autoTime = time;
        txt_auto.text = StrUtils.formatDuringHS(autoTime);
        txt_auto.gameObject.SetActive(true);
        BaseClass<PlayerManager>.Ins.Player.SetAuto(true);
        // Killing the timer first means a repeat call, such as one from the Auto event, restarts
        // the countdown instead of running two timers that both lower autoTime.
        BaseClass<TimerManager>.Ins.KillTimer(TimerID.auto);
        BaseClass<TimerManager>.Ins.SetTimer(TimerID.auto, 1000, () =>
        {
            autoTime = autoTime - 1;
            txt_auto.text = StrUtils.formatDuringHS(autoTime);
            if (autoTime <= 0)
            {
                txt_auto.gameObject.SetActive(false);
                BaseClass<PlayerManager>.Ins.Player.SetAuto(false);
                BaseClass<TimerManager>.Ins.KillTimer(TimerID.auto);
            }
        });
    }

    public void SetSignRed()
    {
        // While sign data is null, the dot keeps whatever state it had before.
        if (BaseClass<PlayerManager>.Ins.Player.signInfos == null) return;
        if (BaseClass<PlayerManager>.Ins.Player.signInfos.isTodaySigned == false)
        {
            img_qiandaored.gameObject.SetActive(true);
        }
        else
        {
            img_qiandaored.gameObject.SetActive(false);
        }
    }

    public void SetTurntableRed()
    {
        // This dot is hidden on every check.
        img_choujiangred.gameObject.SetActive(false);
    }

    public void SetWorkRed()
    {
        // Only the first work entry is inspected. The dot shows when that entry is complete and
        // its reward unclaimed, and is hidden in every other case, including an empty list.
        if (BaseClass<PlayerManager>.Ins.Player.WorkInfos.Count > 0)
        {
            if (BaseClass<PlayerManager>.Ins.Player.WorkInfos[0].isComplete == true && BaseClass<PlayerManager>.Ins.Player.WorkInfos[0].isGetReward == false)
            {
                img_dagongred.gameObject.SetActive(true);
                return;
            }
            img_dagongred.gameObject.SetActive(false);
            return;
        }

        img_dagongred.gameObject.SetActive(false);
    }

    public void SetTaskRed()
    {
        // Hidden first, so it stays hidden unless the loop finds a completed task whose reward is
        // not yet taken; the first match shows it and ends the method.
        img_renwured.gameObject.SetActive(false);
        for (int i = 0; i < BaseClass<PlayerManager>.Ins.Player.TaskInfos.Count; i++)
        {
            if (BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].complete == true && BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].gainReward == false)
            {
                img_renwured.gameObject.SetActive(true);
                return;
            }
        }
    }

    public void SetAddspeedRed()
    {
        // This dot is hidden on every check.
        img_jiasured.gameObject.SetActive(false);
    }

    public void SetMapRed()
    {
        // The dot shows from MaxLevel 20 upward until IsMap becomes true.
        if (BaseClass<PlayerManager>.Ins.Player.MaxLevel >= 20 && PlayerPrefsManager.IsMap == false)
        {
            img_ditured.gameObject.SetActive(true);
        }
        else
        {
            img_ditured.gameObject.SetActive(false);
        }
    }


    public void UpdateGold()
    {
        // Refreshes only the gold label; UpdateMainUI sets the same text along with the others.
        txt_shouru.text = StrUtils.BigFormat(BaseClass<PlayerManager>.Ins.Player.Gold);
    }

    public void AddSpeed()
    {
        // A tap while the speed-up is active only pushes floating event 132.
        if (BaseClass<PlayerManager>.Ins.Player.isAddSpeed == false)
        {
            // At guide step 10 the speed-up starts without the prompt, and the guide opens step 11
            // after a 1000 delay.
            if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 10)
            {
                // StartAddSpeed runs inside the UpdateTask callback, so the speed-up begins only
                // when that call invokes it.
                BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.speed_up, () => {
                    System.DateTime currentTime = System.DateTime.Now;
                    currentTime = currentTime.ToUniversalTime();
                    PlayerPrefsManager.DepartureTime = (currentTime.Ticks - 621355968000000000) / 10000000;
                    StartAddSpeed(200);
                    BaseClass<TimerManager>.Ins.SetOnceTimer(1000, () => {
                        BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView, 11);
                    });
                });
            }
            else
            {
                // Outside the guide, the speed-up starts only when the prompt's entAction fires;
                // that action also closes the prompt.
                AddSpeedTips tips = new AddSpeedTips();
                tips.entAction = () =>
                {

                    BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.speed_up, () =>
                    {
                        System.DateTime currentTime = System.DateTime.Now;
                        currentTime = currentTime.ToUniversalTime();
                        PlayerPrefsManager.DepartureTime = (currentTime.Ticks - 621355968000000000) / 10000000;
                        StartAddSpeed(200);
                        BaseClass<ViewManager>.Ins.close(ViewDef.UIBigPromptView);
                    });
                };
                BaseClass<ViewManager>.Ins.open(ViewDef.UIBigPromptView, TipsType.Addspeed, tips);
            }
        }
        else
        {
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 132);
        }
    }

    /// <summary>
    /// Calls ChangeSpeed(true) and sets isAddSpeed before starting the countdown, and the timer
    /// undoes both at zero. It uses the same kill-then-set order as StartAuto, so a repeat call,
    /// for example from ScaleTime, restarts the countdown instead of stacking a second one.
    /// </summary>
    public void StartAddSpeed(int time)
    {
        BaseClass<PlayerManager>.Ins.Player.ChangeSpeed(true);
        AddSpeedSecond = time;
        txt_jiasudaojijshi.text = StrUtils.formatDuringHS(AddSpeedSecond);
        txt_jiasudaojijshi.gameObject.SetActive(true);
        BaseClass<PlayerManager>.Ins.Player.isAddSpeed = true;
        BaseClass<TimerManager>.Ins.KillTimer(TimerID.AddSpeed);
        BaseClass<TimerManager>.Ins.SetTimer(TimerID.AddSpeed, 1000, () =>
        {
            AddSpeedSecond = AddSpeedSecond - 1;
            txt_jiasudaojijshi.text = StrUtils.formatDuringHS(AddSpeedSecond);
            if (AddSpeedSecond <= 0)
            {
                BaseClass<PlayerManager>.Ins.Player.ChangeSpeed(false);
                txt_jiasudaojijshi.gameObject.SetActive(false);
                BaseClass<PlayerManager>.Ins.Player.isAddSpeed = false;
                BaseClass<TimerManager>.Ins.KillTimer(TimerID.AddSpeed);
            }
        });
    }

    //通过之后会发来这个事件去更新
    public void UpdateMainUI()
    {
        txt_shouru.text = StrUtils.BigFormat(BaseClass<PlayerManager>.Ins.Player.Gold);
        // Per-second income gets a "/S" suffix; the miner count is shown against a fixed 9.
        txt_shourupre.text = StrUtils.BigFormat(BaseClass<PlayerManager>.Ins.Player.MinerCost.GetSecondIncome()) + "/S";
        txt_curlevel.text = StrUtils.GetStr(6) + ":" + StrUtils.GetStr(111) + BaseClass<PlayerManager>.Ins.Player.MaxLevel;
        txt_minercount.text = BaseClass<PlayerManager>.Ins.Player.entitys.Count + "/9";
        // While the ad button shows, every attribute change re-checks affordability. With Spend
        // 500, gold rising from 400 to 600 switches back to buy; otherwise only the ad progress
        // bar is refreshed.
        if (cost != null && btnState == BtnState.Ads)
        {
            if (cost.Spend <= BaseClass<PlayerManager>.Ins.Player.Gold)
            {
                UpdateQuickBuy(cost, BtnState.buy);
                return;
            }
            UpdateQuickBuy(cost, BtnState.Ads);
        }
    }

    /// <summary>
    /// Shows either the buy button or the ad button, always hides the recycle button, and records
    /// state before filling in the visible one.
    /// </summary>
    public void UpdateQuickBuy(CostItem cost, BtnState state)
    {
        btn_kuaisubuy.gameObject.SetActive(state == BtnState.buy);
        btn_huishou.gameObject.SetActive(false);
        btn_adgold.gameObject.SetActive(state == BtnState.Ads);
        btnState = state;
        switch (state)
        {
            case BtnState.buy:
                // A null cost keeps the stored one, which lets BuyQuickly switch to Ads by passing
                // null without losing the price.
                if (cost != null)
                {
                    this.cost = cost;
                }
                if (this.cost != null)
                {
                    txt_money.text = StrUtils.BigFormat(this.cost.Spend);
                    // When the cost is unaffordable, the recursive Ads call overwrites btnState
                    // and swaps the visible button, so the level label is left unchanged.
                    if (this.cost.Spend > BaseClass<PlayerManager>.Ins.Player.Gold)
                    {
                        UpdateQuickBuy(this.cost, BtnState.Ads);
                        return;
                    }
                    txt_money.text = StrUtils.BigFormat(this.cost.Spend);
                    txt_lv.text = "LV:" + this.cost.config.id;
                }
                break;
            case BtnState.Ads:
                if (cost != null)
                {
                    this.cost = cost;
                }
                // Progress is gold over price: with 250 gold and Spend 1000 the bar fills 0.25 and
                // the label reads "25.00%". Unity clamps fillAmount to the range 0 to 1, so the
                // label never goes above 100.00%.
                img_progresstiao.fillAmount = (float)BaseClass<PlayerManager>.Ins.Player.Gold / (float)this.cost.Spend;
                txt_progress.text = (img_progresstiao.fillAmount * 100).ToString("f2") + "%";
                break;
            default:
                break;
        }

    }

    public void BuyQuickly()
    {
        // With no stored cost, a tap does nothing.
        if (cost != null)
        {
            if (cost.Spend <= BaseClass<PlayerManager>.Ins.Player.Gold)
            {
                // A negative index means there is no free slot, and the purchase is refused with
                // floating event 129.
                int index = BaseClass<PlayerManager>.Ins.Player.GetRemainingIndex();
                Debug.Log("BuyQuickly index:" + index);
                if (index >= 0)
                {
                    // After a purchase, the callback refreshes the area with the next
                    // GetBuyQuickly cost.
                    BaseClass<PlayerManager>.Ins.Player.BuyMiner(cost, index, () =>
                    {
                        UpdateQuickBuy(BaseClass<PlayerManager>.Ins.Player.MinerCost.GetBuyQuickly(), BtnState.buy);
                    });
                }
                else
                {
                    SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 129);
                }

            }
            else
            {
                // When gold is too low, the area switches to the ad button with the stored cost
                // kept, and floating event 24 is pushed.
                UpdateQuickBuy(null, BtnState.Ads);
                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 24);
            }
        }
    }

    /// <summary>
    /// True when the next AdGold call must draw a new mu. The prompt's entAction sets it back to
    /// true, so reopening the offer without confirming reuses the same multiplier.
    /// </summary>
    private bool isRange = true;
    private float mu;
    public void AdGold()
    {
        // The offer opens only while quick_buy_fail is below the number parsed from config entry
        // 10; otherwise floating event 150 is pushed.
        int number = int.Parse(RandomConfig.Get(10).rewardRate);
        if (BaseClass<PlayerManager>.Ins.Player.gameProgress.quick_buy_fail < number)
        {
            CommonPromptTips tips = new CommonPromptTips();
            // Prices the reward four levels below MaxLevel, with a floor of 1: MaxLevel 10 uses
            // level 6, and MaxLevel 3 uses level 1.
            int level = BaseClass<PlayerManager>.Ins.Player.MaxLevel - 4;
            if (level <= 0)
            {
                level = 1;
            }

            if (isRange == true)
            {
                isRange = false;
                string str = RandomConfig.Get(9).rewardRate;
                // Config entry 9 holds two comma-separated numbers, parsed with the invariant
                // culture as the lower and upper bounds of the draw.
                string[] str2 = str.Split(',');
                mu = UnityEngine.Random.Range(float.Parse(str2[0], CultureInfo.InvariantCulture), float.Parse(str2[1], CultureInfo.InvariantCulture));
            }

            CostItem cost = BaseClass<PlayerManager>.Ins.Player.MinerCost.GetCost(level);
            tips.isShowAd = true;
            tips.adsIndex = AdsIndex.QuicklyBuy;
            tips.isShowAd = true;
            // The reward is the level's Spend times mu, computed in float; the BigInteger
            // conversion drops any fractional part.
            tips.count = new System.Numerics.BigInteger((float)cost.Spend * mu);
            tips.mult = 1;
            tips.entAction = () =>
            {
                isRange = true;
                BaseClass<ViewManager>.Ins.close(ViewDef.UICommonPromptView);
            };
            BaseClass<ViewManager>.Ins.open(ViewDef.UICommonPromptView, TipsType.Gold3, tips);
        }
        else
        {
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 150);
        }
    }
}
