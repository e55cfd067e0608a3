/*
 * Main-layer view that lists every work entry from WorkConfig and shows the status of the player's
 * current work, read as WorkInfos[0]. initUI caches the widgets and wires the close and receive
 * buttons; open rebuilds the list, and UpdateWorkList sets up the receive panel from the current
 * work's state before reusing or cloning WorkItem rows. UpdateWorkTime starts a timer with a 1000
 * ms interval that calls Working to count lastSeconds down locally; at zero the timer is killed
 * and work info is fetched again to refresh the list.
 */
using Torbedex.Net;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class UIWorkView : BaseEuiView
{
    private Image img_bg;
    private Button btn_close;

    private Image img_scrbg;
    private ScrollRect scr_work;
    private Image img_viewport;

    private Transform trs_worklist;
    private Transform trs_workitem;

    private Transform trs_receive;
    private Image img_timebg;
    private Text txt_status;
    private Text txt_restime;
    private Image img_role;
    private Button btn_receive;
    private Image img_gold;
    private Image img_diamand;

    /// <summary>
    /// Row pool reused across refreshes; rows are only ever added, so the pool grows to the largest
    /// config count seen.
    /// </summary>
    public List<WorkItem> workItems = new List<WorkItem>();
    public UIWorkView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {
    }

    public override void initUI()
    {
        base.initUI();

        img_bg = this.FindChild<Image>(Frame.transform, "img_bg");
        btn_close = this.FindChild<Button>(img_bg.transform, "btn_close");

        img_scrbg = this.FindChild<Image>(Frame.transform, "img_scrbg");
        scr_work = this.FindChild<ScrollRect>(img_scrbg.transform, "scr_work");
        img_viewport = this.FindChild<Image>(scr_work.transform, "img_viewport");
        trs_worklist = this.FindChild<Transform>(img_viewport.transform, "trs_worklist");
        // The template row sits inside the list and is hidden on each refresh; new rows are cloned
        // from it.
        trs_workitem = this.FindChild<Transform>(trs_worklist.transform, "trs_workitem");

        trs_receive = this.FindChild<Transform>(Frame.transform, "trs_receive");
        img_timebg = this.FindChild<Image>(trs_receive.transform, "img_timebg");
        txt_status = this.FindChild<Text>(img_timebg.transform, "txt_status");
        txt_restime = this.FindChild<Text>(img_timebg.transform, "txt_restime");
        img_role = this.FindChild<Image>(trs_receive.transform, "img_role");
        btn_receive = this.FindChild<Button>(trs_receive.transform, "btn_receive");
        img_gold = this.FindChild<Image>(btn_receive.transform, "img_gold");
        img_diamand = this.FindChild<Image>(btn_receive.transform, "img_diamand");

        // The countdown text starts at zero until Working writes the remaining time.
        txt_restime.text = "00:00:00";

        btn_close.onClick.AddListener(() =>
        {
            AudioController.Ins.PlayEffect("click");
            // Closing restores the main and top-info views before closing this one.
            ViewManager.Ins.open(ViewDef.UITopInfoView);
            ViewManager.Ins.open(ViewDef.UIMainView);
            ViewManager.Ins.close(ViewDef.UIWorkView);
        });

        btn_receive.onClick.AddListener(() =>
        {
            AudioController.Ins.PlayEffect("click");
            Receive();
        });
    }

    public override void initData()
    {
        base.initData();
        
    }

    public override void open(params object[] args)
    {
        base.open(args);
        UpdateWorkList();
        Debug.Log(GameObject.Find("btn_gowork").transform.localPosition);

        // During the guide at step 6, the guide view is opened with step 7 after a 500 ms delay.
        if (PlayerManager.Ins.Player.CurrentState == PlayerState.Guide
            && PlayerPrefsManager.GuideStep == 6)
        {
            TimerManager.Ins.SetOnceTimer(500, () =>
            {
                ViewManager.Ins.open(ViewDef.UIGuideView, 7);
            });
        }
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    public void Receive()
    {
        // Does nothing when there is no current work; unfinished work floats message 74 instead of
        // being claimed.
        if (PlayerManager.Ins.Player.WorkInfos.Count != 0)
        {
            if (PlayerManager.Ins.Player.WorkInfos[0].isComplete)
            {
                // After the reward call, work info is fetched again without a callback and the
                // reward comes from the config of WorkInfos[0]: type 1 gold is rewardCount times
                // income per second times 60, type 2 is rewardCount.
                PlayerManager.Ins.Player.Rewardwork(PlayerManager.Ins.Player.WorkInfos[0].workId, () =>
                {
                    PlayerManager.Ins.Player.GetWorkInfo(null);
                    WorkConfig tempWorkconfig = WorkConfig.Get(PlayerManager.Ins.Player.WorkInfos[0].workId);

                    CommonPromptTips tips = new CommonPromptTips();
                    tips.isShowAd = tempWorkconfig.showAd;
                    if (tempWorkconfig.rewardType == 1)
                    {
                        tips.count = tempWorkconfig.rewardCount * PlayerManager.Ins.Player.MinerCost.GetSecondIncome() * 60;
                        PlayerManager.Ins.Player.AddGold(tips.count);
                    }
                    if (tempWorkconfig.rewardType == 2)
                    {
                        tips.count = tempWorkconfig.rewardCount;
                        PlayerManager.Ins.Player.AddDiamand(tempWorkconfig.rewardCount);
                    }
                    tips.mult = 1;
                    // The prompt uses multiplier 1 with a video-ad option bound to the DoubleWork
                    // slot, and its end action only closes the prompt.
                    tips.optType = OptType.VIDEO_AD;
                    tips.adsIndex = AdsIndex.DoubleWork;
                    tips.entAction = () =>
                    {
                        ViewManager.Ins.close(ViewDef.UICommonPromptView);
                    };
                    // Type 1 uses the common tips layout; any other type uses the Diamnd layout.
                    ViewManager.Ins.open(ViewDef.UICommonPromptView, tempWorkconfig.rewardType == 1 ? TipsType.Common : TipsType.Diamnd, tips);
                });
            }
            else
            {
                EventMgrHelper.Ins.PushEvent(EventDef.floating, 74);
            }
        }
    }

    public void UpdateWorkList()
    {
        // A SetRed event is pushed on every refresh, before the work state is read.
        EventMgrHelper.Ins.PushEvent(EventDef.SetRed, -1, -1, "", "", false, -1, -1);
        if (PlayerManager.Ins.Player.WorkInfos.Count != 0)
        {
            // The icons on the receive button follow the current work's reward type: type 1 shows
            // img_gold, type 2 img_diamand.
            img_gold.gameObject.SetActive(WorkConfig.Get(PlayerManager.Ins.Player.WorkInfos[0].workId).rewardType == 1);
            img_diamand.gameObject.SetActive(WorkConfig.Get(PlayerManager.Ins.Player.WorkInfos[0].workId).rewardType == 2);

            // Only unfinished work starts the countdown timer; finished work shows string 72
            // instead.
            if (!PlayerManager.Ins.Player.WorkInfos[0].isComplete)
            {
                txt_status.text = StrUtils.GetStr(73);
                UpdateWorkTime();
            }
            else
            {
                txt_status.text = StrUtils.GetStr(72);
            }

            // The receive button stays visible until the reward is taken, even while the work is
            // still running; Receive then rejects the claim if the work is unfinished.
            if (!PlayerManager.Ins.Player.WorkInfos[0].isGetReward)
            {
                btn_receive.gameObject.SetActive(true);
            }
            else
            {
                btn_receive.gameObject.SetActive(false);
            }
        }
        else
        {
            btn_receive.gameObject.SetActive(false);
            txt_status.text = StrUtils.GetStr(72);
        }

        // Every row is hidden first, so pooled rows beyond the current config count stay hidden.
        trs_workitem.gameObject.SetActive(false);
        if (workItems.Count > 0)
        {
            foreach (var item in workItems)
            {
                item.SetActive(false);
            }
        }
        // Row i shows WorkConfig.Get(i + 1), so with 3 entries rows 0..2 show ids 1..3; UpdateUI
        // makes each row active again.
        for (int i = 0; i < WorkConfig.config.datas.Count; i++)
        {
            WorkItem item;
            if (i < workItems.Count)
            {
                item = workItems[i];
            }
            else
            {
                // New rows are cloned from the template and parented under the list by the
                // WorkItem constructor.
                item = new WorkItem(GameObject.Instantiate(trs_workitem.gameObject), trs_worklist);
                workItems.Add(item);
            }
            item.UpdateUI(WorkConfig.Get(i + 1));
        }
    }

    public void UpdateWorkTime()
    {
        // Any earlier countdown is killed first, so only one WorkTime timer runs.
        TimerManager.Ins.KillTimer(TimerID.WorkTime);
        if (PlayerManager.Ins.Player.WorkInfos.Count != 0)
        {
            if (!PlayerManager.Ins.Player.WorkInfos[0].isComplete)
                TimerManager.Ins.SetTimer(TimerID.WorkTime, 1000, () =>
                {
                    Working();
                });
        }
    }

    public void Working()
    {

        // Each tick decrements the local lastSeconds and redraws the text; e.g. 3661 becomes 3660,
        // which is then formatted by formatDuring.
        if (PlayerManager.Ins.Player.WorkInfos[0].lastSeconds > 0)
        {
            PlayerManager.Ins.Player.WorkInfos[0].lastSeconds--;
            txt_restime.text = StrUtils.formatDuring(PlayerManager.Ins.Player.WorkInfos[0].lastSeconds);
            txt_status.text = StrUtils.GetStr(73);
        }
        else
        {
            // At zero the timer stops and work info is fetched again; the red marker, list and
            // texts refresh in that callback.
            TimerManager.Ins.KillTimer(TimerID.WorkTime);
            PlayerManager.Ins.Player.GetWorkInfo(() =>
            {
                EventMgrHelper.Ins.PushEvent(EventDef.SetRed, -1, -1, "", "", false, -1, -1);
                UpdateWorkList();
                txt_restime.text = "00:00:00";
                txt_status.text = StrUtils.GetStr(72);
            });
        }
    }
}
