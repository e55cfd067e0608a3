/*
 * Runs a prize wheel that allows ten spins. initData turns each wheel entry's probability into a
 * band of the 0–360 range. A spin, started free or after a rewarded ad as adRule decides, draws a
 * value, maps it to an entry and sets a target angle. Each frame then eases the pointer toward
 * that angle over endtime seconds, and pays the entry's gold or diamonds when the time is up.
 * isPause is true whenever no spin runs, and it gates starting, closing and the per-frame update.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

public class UITurntableView : BaseEuiView
{
    private Button btn_close;
    private Image img_turntable;
    private Image img_pointer;
    private Image img_yuan;

    private Button btn_ad;
    private Text txt_ad;
    private Button btn_nocount;
    private Text txt_nocount;
    private Image img_ad;
    private Button btn_start;
    private Text txt_start;
    private Transform trs_rewardslist;
    private Text txt_shengyu;

    /// <summary>
    /// Per-spin rule indexed by spins used: 0 shows the free start button, 1 the ad button. It
    /// needs entries for indices 0 to 9.
    /// </summary>
    public int[] adRule = StrUtils.GetIntArr(PlayerPrefsManager.AdRule);

    /// <summary>
    /// result is the 1-based wheel entry of the current spin, degrees its final pointer angle, and
    /// time the seconds elapsed toward endtime.
    /// </summary>
    private int result;
    private float degrees;
    private float endtime = 5;
    private float time;
    private bool isPause = true;
    private List<TurnTableItem> turnTables = new List<TurnTableItem>();
    private List<TurnTableProb> turnTableProbs = new List<TurnTableProb>();

    public UITurntableView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {
    }

    public override void initUI()
    {
        base.initUI();
        btn_close = FindChild<Button>(Frame.transform, "btn_close");
        img_turntable = FindChild<Image>(Frame.transform, "img_turntable");
        img_pointer = FindChild<Image>(img_turntable.transform, "img_pointer");
        img_yuan = FindChild<Image>(img_turntable.transform, "img_yuan");
        btn_ad = FindChild<Button>(img_turntable.transform, "btn_ad");
        txt_ad = FindChild<Text>(btn_ad.transform, "txt_ad");
        img_ad = FindChild<Image>(btn_ad.transform, "img_ad");
        btn_start = FindChild<Button>(img_turntable.transform, "btn_start");
        txt_start = FindChild<Text>(btn_start.transform, "txt_start");
        btn_nocount = FindChild<Button>(img_turntable.transform, "btn_nocount");
        txt_nocount = FindChild<Text>(btn_nocount.transform, "txt_nocount");
        trs_rewardslist = FindChild<Transform>(img_turntable.transform, "trs_rewardslist");
        txt_shengyu = FindChild<Text>(Frame.transform, "txt_shengyu");
        txt_start.text = StrUtils.GetStr(9);
        txt_ad.text = StrUtils.GetStr(9);
        txt_nocount.text = StrUtils.GetStr(140);


        // Closing is ignored while a spin is running.
        btn_close.onClick.AddListener(() =>
        {
            if (isPause)
            {
                BaseClass<ViewManager>.Ins.close(ViewDef.UITurntableView);
            }
        });
        
        
        btn_start.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            Start();
        });
        
       
        
        btn_ad.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            AdStart();
        });
        
    }

    /// <summary>
    /// Builds the probability bands before any spin can be drawn.
    /// </summary>
    public override void initData()
    {
        base.initData();
        Probability();
    }

    public override void open(params object[] args)
    {
        base.open(args);
      
        UpdateUI();
        UpdateCountAndBtn();
        // After a 500 timer delay, a player in the guide at step 8 is moved on to guide step 9.
        BaseClass<TimerManager>.Ins.SetOnceTimer(500,()=>{
            if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 8)
            {
                BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView,9);
            }
        });
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    public override void Update()
    {
        base.Update();
        TurnTableUpdate();
    }


    /// <summary>
    /// Spins for free when idle and under ten spins used. The lottery task update and the refreshes
    /// run through callbacks, while the wheel starts turning at once.
    /// </summary>
    public void Start()
    {
        if (isPause && BaseClass<PlayerManager>.Ins.Player.gameProgress.lottery < 10)
        {
            if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide)
            {
                BaseClass<ViewManager>.Ins.close(ViewDef.UIGuideView);
            }

            BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.lottery, () =>
            {
                BaseClass<PlayerManager>.Ins.Player.GeTaskInfo(() =>
                {
                    BaseClass<PlayerManager>.Ins.Player.GetProgress(()=>{
                        UpdateCountAndBtn();
                    });
                    SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.UpdateTask);
                });
            });

            result = GetResult();
            // Each entry spans 360 / count degrees (integer division), plus 1440 for four full
            // turns. With 8 entries and result 3 this is 45 × 2 + 1440 = 1530, less the pointer's
            // current z rotation value.
            degrees = (360 / turnTableProbs.Count) * (result - 1) - img_pointer.transform.localRotation.z + 1440;
            UnityEngine.Debug.Log("奖励索引=" + result);
            isPause = false;
        }
    }

    /// <summary>
    /// Works like Start, but behind a rewarded ad: the spin and the video and lottery task updates
    /// begin only in the ad's completion callback.
    /// </summary>
    public void AdStart()
    {
       
  
        if (isPause && BaseClass<PlayerManager>.Ins.Player.gameProgress.lottery < 10)
        {
            BaseClass<AdMng>.Ins.PlayRewardedAd(AdsIndex.TurnTable, () =>
            {
                if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide)
                {
                    BaseClass<ViewManager>.Ins.close(ViewDef.UIGuideView);
                }
                BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.video, () =>
                {
                    BaseClass<PlayerManager>.Ins.Player.UpdateTask(TaskType.lottery, () =>
                    {
                        BaseClass<PlayerManager>.Ins.Player.GeTaskInfo(() =>
                        {
                            BaseClass<PlayerManager>.Ins.Player.GetProgress(()=>{
                                UpdateCountAndBtn();
                            });
                            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.UpdateTask);
                        });
                    });
                });

                result = GetResult();
                degrees = (360 / turnTableProbs.Count) * (result - 1) - img_pointer.transform.localRotation.z + 1440;
                UnityEngine.Debug.Log("奖励索引=" + result);
                isPause = false;
            });
        }
    }

    public void UpdateCountAndBtn()
    {
        // Shows remaining spins as ten minus spins used, so 3 used shows 7.
        txt_shengyu.text = StrUtils.GetStr(137) + ":" + (10 - BaseClass<PlayerManager>.Ins.Player.gameProgress.lottery);
        if (BaseClass<PlayerManager>.Ins.Player.gameProgress.lottery < 10)
        {
            // Only one of the free and ad buttons shows, for rule value 0 or 1; any other value
            // shows neither.
            btn_start.gameObject.SetActive(adRule[BaseClass<PlayerManager>.Ins.Player.gameProgress.lottery] == 0);
            btn_ad.gameObject.SetActive(adRule[BaseClass<PlayerManager>.Ins.Player.gameProgress.lottery] == 1);
            btn_nocount.gameObject.SetActive(false);
        }
        else
        {
            btn_start.gameObject.SetActive(false);
            btn_ad.gameObject.SetActive(false);
            btn_nocount.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Wraps each child of trs_rewardslist once and reuses the wrappers on later opens; child i is
    /// filled from config id i + 1.
    /// </summary>
    public void UpdateUI()
    {
        for (int i = 0; i < trs_rewardslist.childCount; i++)
        {
            TurnTableItem item = null;
            if (i < turnTables.Count)
            {
                item = turnTables[i];
            }
            else
            {
                item = new TurnTableItem(trs_rewardslist.GetChild(i).gameObject);
                turnTables.Add(item);
            }

            item.UpdateUI(TurntableConfig.Get(i + 1));
        }
    }

    /// <summary>
    /// Draws a value in [0, 359] and returns the 1-based index of the band holding it. With bands
    /// [0, 180) and [180, 288), a draw of 200 returns 2. A value outside every band returns 0.
    /// </summary>
    public int GetResult()
    {
        float chouNum = UnityEngine.Random.Range(0f, 359);
        for (int i = 0; i < turnTableProbs.Count; i++)
        {
            if (chouNum >= turnTableProbs[i].min && chouNum < turnTableProbs[i].max)
            {
                return i + 1;
            }
        }

        return 0;
    }


    /// <summary>
    /// While spinning, it advances time and sets the pointer from the eased curve. On reaching
    /// endtime it pays the reward once and returns to idle.
    /// </summary>
    private void TurnTableUpdate()
    {
        if (!isPause)
        {
            time += Time.deltaTime;
            // Vector3.back makes the z Euler angle negative, so the pointer turns clockwise as the
            // angle grows.
            img_pointer.transform.localEulerAngles = Vector3.back * GetDegree(time);
            if (time >= endtime)
            {
                TurntableConfig config = TurntableConfig.Get(result);
                // Gold is added here at once, at rewardCount minutes of income; the prompt only
                // displays the amount.
                if (config.rewardType == 1)
                {
                    BaseClass<PlayerManager>.Ins.Player.AddGold(config.rewardCount *
                                                                BaseClass<PlayerManager>.Ins.Player.MinerCost
                                                                    .GetSecondIncome() * 60);
                    CommonPromptTips tips = new CommonPromptTips();
                    tips.isShowAd = false;
                    tips.count = config.rewardCount * BaseClass<PlayerManager>.Ins.Player.MinerCost.GetSecondIncome() * 60;
                    // At guide step 9, dismissing the prompt closes the wheel and opens guide step
                    // 10 after a 1000 timer delay.
                    if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 9)
                    {
                        tips.cleAction = () =>
                        {
                            BaseClass<ViewManager>.Ins.close(ViewDef.UITurntableView); 
                            BaseClass<TimerManager>.Ins.SetOnceTimer(1000,(() =>
                            {
                                BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView,10);
                            }));
                        }; 
                    }
                    BaseClass<ViewManager>.Ins.open(ViewDef.UICommonPromptView, TipsType.Gold2,tips);
                }

                if (TurntableConfig.Get(result).rewardType == 2)
                {
                    // Diamonds go through DiamandReport, and the prompt opens only in its
                    // callback; no diamonds are added here directly.
                    BaseClass<PlayerManager>.Ins.Player.DiamandReport(OptType.LOTTERY, config.rewardCount.ToString(),
                        () =>
                        {
                            CommonPromptTips tips = new CommonPromptTips();
                            tips.isShowAd = false;
                            tips.count = config.rewardCount; 
                            if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep == 9)
                            {
                                tips.cleAction = () =>
                                {
                                    BaseClass<ViewManager>.Ins.close(ViewDef.UITurntableView); 
                                    BaseClass<TimerManager>.Ins.SetOnceTimer(1000,(() =>
                                    {
                                        BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView,10);
                                    }));
                                }; 
                            } 
                            BaseClass<ViewManager>.Ins.open(ViewDef.UICommonPromptView, TipsType.Diamand1,tips);
                        });
                }

                // Resetting time lets the next spin start its curve from zero.
                time = 0;
                isPause = true;
            }
        }
    }

    /// <summary>
    /// Quadratic ease-out: 0 at time 0, degrees at endtime, with speed falling to zero at the end.
    /// With degrees 1530 and endtime 5, time 2.5 gives 1530 − 1530 / 25 × 6.25 = 1147.5.
    /// </summary>
    private float GetDegree(float time)
    {
        return -degrees / (endtime * endtime) * ((time - endtime) * (time - endtime)) + degrees;
    }

    /// <summary>
    /// Builds cumulative bands in entry order: probabilities 0.5, 0.3 and 0.2 give [0, 180), [180,
    /// 288) and [288, 360).
    /// </summary>
    public void Probability()
    {
        for (int i = 0; i < TurntableConfig.config.datas.Count; i++)
        {
            TurnTableProb turnTableProb;
            if (i == 0)
            {
                turnTableProb = new TurnTableProb(0, 360f * TurntableConfig.Get(i + 1).probability);
            }
            else
            {
                float rotation = 360f * TurntableConfig.Get(i + 1).probability;
                // Each band starts where the previous one ended, so the bands never overlap and
                // follow config order.
                turnTableProb = new TurnTableProb(turnTableProbs[i - 1].max,
                    turnTableProbs[i - 1].max + rotation);
            }

            turnTableProbs.Add(turnTableProb);
        }
    }
}
