/*
 * Drives one row of the task list and the controller that owns the task popup. TaskItem wraps a
 * row prefab. Its Update reads a TaskConfig and the player's matching TaskInfo, then sets the
 * reward text, the progress bar, a status code and which of three buttons shows. Receive claims
 * the reward through the player, but only when that status marks the task as ready.
 * UITaskViewController creates and registers the popup view and forwards UpdateTask and SetRed
 * events to it.
 */
using System.Numerics;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Binds one task row. status is 2 while the aim is unmet, 3 when complete but unclaimed, and 1
/// once claimed; only 3 lets Receive act.
/// </summary>
public class TaskItem
{
    private Text txt_taskname;
    private Image img_zuanshi;
    private Image img_gold;
    private Text txt_receivecount;

    private Image img_di;
    private Image img_tiao;
    private Text txt_progress;
    private Transform trs_button;
    private Button btn_receive;
    private Text txt_receive;
    private Button btn_nocomp;
    private Text txt_nocomp;
    private Button btn_alreceive;
    private Text txt_alreceive;
    public GameObject entity;
    public Transform parent;
    public TaskConfig config;
    public BigInteger realReceive;

    public int status;

    /// <summary>
    /// Reparents the row and caches its child widgets. The lookups assume the prefab nests the bar
    /// parts under img_di and the three buttons under trs_button.
    /// </summary>
    public TaskItem(GameObject obj, Transform parent)
    {
        this.entity = obj;
        this.parent = parent;
        entity.transform.SetParent(this.parent);
        // SetParent keeps the world scale by default, so the local scale is reset to one under the
        // new parent.
        entity.transform.localScale = Vector3.one;

        txt_taskname = ObjUtils.FindChild<Text>(entity.transform, "txt_taskname");
        img_zuanshi = ObjUtils.FindChild<Image>(entity.transform, "img_zuanshi");
        img_gold = ObjUtils.FindChild<Image>(entity.transform, "img_gold");
        txt_receivecount = ObjUtils.FindChild<Text>(entity.transform, "txt_receivecount");
        img_di = ObjUtils.FindChild<Image>(entity.transform, "img_di");
        img_tiao = ObjUtils.FindChild<Image>(img_di.transform, "img_tiao");
        txt_progress = ObjUtils.FindChild<Text>(img_di.transform, "txt_progress");
        trs_button = ObjUtils.FindChild<Transform>(entity.transform, "trs_button");
        btn_receive = ObjUtils.FindChild<Button>(trs_button.transform, "btn_receive");
        txt_receive = ObjUtils.FindChild<Text>(btn_receive.transform, "txt_receive");
        btn_nocomp = ObjUtils.FindChild<Button>(trs_button.transform, "btn_nocomp");
        txt_nocomp = ObjUtils.FindChild<Text>(btn_nocomp.transform, "txt_nocomp");
        btn_alreceive = ObjUtils.FindChild<Button>(trs_button.transform, "btn_alreceive");
        txt_alreceive = ObjUtils.FindChild<Text>(btn_alreceive.transform, "txt_alreceive");

        // Button captions come from the string table by numeric id.
        txt_alreceive.text = StrUtils.GetStr(36);
        txt_nocomp.text = StrUtils.GetStr(116);
        txt_receive.text = StrUtils.GetStr(35);

        btn_receive.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            Receive();
        });
    }

    /// <summary>
    /// Re-enables the row first, so a row hidden by an earlier call can show again when it is
    /// reused for another config.
    /// </summary>
    public void Update(TaskConfig config)
    {
        this.config = config;
        entity.SetActive(true);

        txt_taskname.text = StrUtils.GetStr(this.config.name);
        // One reward icon shows for reward type 1 (gold) or 2 (diamond); any other type shows
        // neither.
        img_gold.gameObject.SetActive(this.config.rewardType == 1);
        img_zuanshi.gameObject.SetActive(this.config.rewardType == 2);

        // Hidden tasks still get their icons and name set above, but skip reward text, progress
        // and buttons.
        if (this.config.isHide)
        {
            entity.SetActive(false);

            return;
        }

        // Gold rewards are minutes of income: rewardCount 5 at 100 per second shows 5 × 100 × 60 =
        // 30000. Diamond rewards show the raw count.
        if (this.config.rewardType == 1)
        {
            txt_receivecount.text =
                StrUtils.BigFormat(this.config.rewardCount *
                                   BaseClass<PlayerManager>.Ins.Player.MinerCost.GetSecondIncome() * 60);
        }
        else
            txt_receivecount.text = this.config.rewardCount.ToString();

        // The first TaskInfo whose taskId matches decides the row; the return inside the loop
        // means later entries with the same id are never read.
        for (int i = 0; i < BaseClass<PlayerManager>.Ins.Player.TaskInfos.Count; i++)
        {
            if (BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].taskId == config.id)
            {
                switch (this.config.taskType)
                {
                    case 1:
                        // Progress 3 against aim 10 gives the text 3/10 and a bar scaled to 0.3
                        // along x.
                        if (BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].progress < config.aims)
                        {
                            status = 2;
                            txt_progress.text =
                                $"{BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].progress}/{this.config.aims}";

                            img_tiao.transform.localScale =
                                new Vector3(
                                    (float) BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].progress /
                                    (float) this.config.aims, 1, 1);
                        }
                        else
                        {
                            // At or past the aim the bar is full, and the status depends only on
                            // whether the reward was already claimed.
                            status = BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].gainReward ? 1 : 3;
                            txt_progress.text = $"{this.config.aims}/{this.config.aims}";
                            img_tiao.transform.localScale = Vector3.one;
                        }

                        break;
                    case 2:
                        // For type 2, a claimed task is hidden, while an unclaimed one with a
                        // TaskInfo is shown as fully reached.
                        if (BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].gainReward)
                        {
                            status = 1;
                            entity.SetActive(false);
                            return;
                        }
                        else
                        {
                            status = BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].gainReward ? 1 : 3;
                            txt_progress.text = $"{this.config.aims}/{this.config.aims}";
                            img_tiao.transform.localScale = Vector3.one;
                        }


                        break;
                }

                // Button visibility follows the TaskInfo complete and gainReward flags rather than
                // status; a complete, unclaimed task shows only the receive button.
                btn_alreceive.gameObject.SetActive(BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].gainReward);
                btn_nocomp.gameObject.SetActive(!BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].complete);
                btn_receive.gameObject.SetActive(BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].complete &&
                                                 !BaseClass<PlayerManager>.Ins.Player.TaskInfos[i].gainReward);

                return;
            }
        }

        // No TaskInfo yet: type 1 shows zero progress, and other types measure progress against
        // the player's MaxLevel, clamped to the aim as type 1 is.
        if (this.config.taskType == 1)
        {
            // Without a TaskInfo the status is 2 and only the not-complete button is visible,
            // whatever the progress shown.
            status = 2;
            txt_progress.text = $"{0}/{this.config.aims}";
            img_tiao.transform.localScale = new Vector3(0, 1, 1);
        }
        else
        {
            status = 2;
            // MaxLevel 12 against aim 10 shows 10/10 with a full bar, yet status stays 2.
            txt_progress.text = $"{Mathf.Min(BaseClass<PlayerManager>.Ins.Player.MaxLevel, this.config.aims)}/{this.config.aims}";
            img_tiao.transform.localScale =
                new Vector3(Mathf.Min((float) BaseClass<PlayerManager>.Ins.Player.MaxLevel / (float) this.config.aims, 1), 1, 1);
        }


        btn_alreceive.gameObject.SetActive(false);
        btn_nocomp.gameObject.SetActive(true);
        btn_receive.gameObject.SetActive(false);
    }

    /// <summary>
    /// Acts only from status 3. Rewardtask runs first and GeTaskInfo second, and only inside that
    /// callback is the reward added locally and the prompt opened.
    /// </summary>
    public void Receive()
    {
        if (status == 3)
        {
            BaseClass<PlayerManager>.Ins.Player.Rewardtask(config.id, () =>
            {
                BaseClass<PlayerManager>.Ins.Player.GeTaskInfo(() =>
                {
                    CommonPromptTips tips = new CommonPromptTips();
                    tips.isShowAd = config.showAd;
                    if (config.rewardType == 1)
                    {
                        // The gold amount is recomputed from current income at claim time, so it
                        // can differ from the figure shown when the row was last updated.
                        tips.count =
                            config.rewardCount * BaseClass<PlayerManager>.Ins.Player.MinerCost.GetSecondIncome() * 60;
                        BaseClass<PlayerManager>.Ins.Player.AddGold(tips.count);
                    }

                    if (config.rewardType == 2)
                    {
                        tips.count = config.rewardCount;
                        BaseClass<PlayerManager>.Ins.Player.AddDiamand(config.rewardCount);
                    }

                    tips.mult = 1;
                    tips.optType = OptType.VIDEO_AD;
                    // Type 1 tasks use the Gold ad slot for the prompt's video option; other types
                    // use the Timer slot.
                    tips.adsIndex = config.taskType == 1 ? AdsIndex.Gold : AdsIndex.Timer;
                    tips.entAction = () =>
                    {
                        BaseClass<ViewManager>.Ins.close(ViewDef.UICommonPromptView);
                    };
                    BaseClass<ViewManager>.Ins.open(ViewDef.UICommonPromptView,
                        config.rewardType == 1 ? TipsType.Gold2 : TipsType.Diamand1, tips);
                    // Asks listeners to refresh red-dot markers, with the remaining arguments left
                    // at -1, empty or false.
                    SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.SetRed,-1,-1,"","",false,-1,-1);
                    
                });
            });
        }
    }

    public void SetActive(bool act)
    {
        entity.SetActive(act);
    }
}

/// <summary>
/// Owns the task popup view, registering it with ViewManager on the Popup layer and subscribing to
/// task-update and red-dot events.
/// </summary>
public class UITaskViewController : BaseController
{
    private UITaskView taskView;

    public UITaskViewController()
    {
        taskView = new UITaskView(this, LayoutUI.Popup, ViewDef.UITaskView);
        BaseClass<ViewManager>.Ins.register(ViewDef.UITaskView, taskView);
        RegisterEvent(EventDef.UpdateTask);
        RegisterEvent(EventDef.SetRed);
    }


    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);
        switch (ev)
        {
            case EventDef.UpdateTask:
                // A non-empty StrParam0 selects a label-based refresh using both string
                // parameters; otherwise the whole task list is refreshed.
                if (!string.IsNullOrEmpty(le.StrParam0))
                {
                    UnityEngine.Debug.Log(le.StrParam0);
                    Debug.Log(le.StrParam1);
                    taskView.UpdateTaskbyLabel(le.StrParam0, le.StrParam1);
                }else
                {
                    taskView.UpdateTask();
                }
                break;
            case EventDef.SetRed:
                taskView.SetRed();
                break;
        }
    }
}
