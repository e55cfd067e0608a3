/*
 * Task popup with two tabs. The daily tab lists type-1 tasks the player holds, and the game tab
 * lists type-2 tasks from the config. Rows are clones of the hidden `trs_taskitem` template,
 * pooled in two lists. `UpdateTask` hides and refills both lists, then sorts the daily rows.
 * `UpdateTaskbyLabel` changes the player's `TaskInfos` and redraws. `SetRed` lights a tab dot for
 * completed tasks whose reward is not yet taken.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class UITaskView : BaseEuiView
{
    private Image img_black;
    private Image img_bg;
    private Button btn_daytask;
    private Image img_seldaytask;
    private Text txt_daytask;
    private Image img_dayred;
    private Button btn_gametask;
    private Image img_selgametask;
    private Text txt_gametask;
    private Image img_gamered;
    private Button btn_close;
    private ScrollRect scr_daytasklist;
    private Image img_daytaskviewport;
    private Transform trs_daytaskcontent;
    private Transform trs_taskitem;
    private ScrollRect scr_gametasklist;
    private Image img_gametaskviewport;
    private Transform trs_gametaskcontent;
    public UITaskView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }
    public override void initUI()
    {
        base.initUI();
        img_black = this.FindChild<Image>(Frame.transform, "img_black");
        img_bg = this.FindChild<Image>(Frame.transform, "img_bg");
        btn_daytask = this.FindChild<Button>(img_bg.transform, "btn_daytask");
        img_seldaytask = this.FindChild<Image>(btn_daytask.transform, "img_seldaytask");
        txt_daytask = this.FindChild<Text>(btn_daytask.transform, "txt_daytask");
        img_dayred = this.FindChild<Image>(btn_daytask.transform, "img_dayred");
        btn_gametask = this.FindChild<Button>(img_bg.transform, "btn_gametask");
        img_selgametask = this.FindChild<Image>(btn_gametask.transform, "img_selgametask");
        txt_gametask = this.FindChild<Text>(btn_gametask.transform, "txt_gametask");
        img_gamered = this.FindChild<Image>(btn_gametask.transform, "img_gamered");
        btn_close = this.FindChild<Button>(img_bg.transform, "btn_close");
        scr_daytasklist = this.FindChild<ScrollRect>(img_bg.transform, "scr_daytasklist");
        img_daytaskviewport = this.FindChild<Image>(scr_daytasklist.transform, "img_daytaskviewport");
        trs_daytaskcontent = this.FindChild<Transform>(img_daytaskviewport.transform, "trs_daytaskcontent");
        trs_taskitem = this.FindChild<Transform>(trs_daytaskcontent.transform, "trs_taskitem");
        scr_gametasklist = this.FindChild<ScrollRect>(img_bg.transform, "scr_gametasklist");
        img_gametaskviewport = this.FindChild<Image>(scr_gametasklist.transform, "img_gametaskviewport");
        trs_gametaskcontent = this.FindChild<Transform>(img_gametaskviewport.transform, "trs_gametaskcontent");

        txt_daytask.text = StrUtils.GetStr(19);
        txt_gametask.text = StrUtils.GetStr(20);

        // The popup starts on the daily tab.
        SetTaskUI(true,false);

        btn_daytask.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            SetTaskUI(true, false);
        });
        btn_gametask.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            SetTaskUI(false, true);
        });
        btn_close.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            ViewManager.Ins.close(ViewDef.UITaskView);
        });

    }
    public override void initData()
    {
        base.initData();
    }
    public override void open(params object[] args)
    {
        base.open(args);
        UpdateTask();
    }
    public override void close(params object[] args)
    {
        base.close(args);
    }
    /// <summary>
    /// Each flag shows one tab's highlight and its scroll list. Callers pass opposite values so
    /// that only one tab shows.
    /// </summary>
    public void SetTaskUI(bool day,bool game)
    {
        img_seldaytask.gameObject.SetActive(day);
        scr_daytasklist.gameObject.SetActive(day);
        scr_gametasklist.gameObject.SetActive(game);
        img_selgametask.gameObject.SetActive(game);
    }
    /// <summary>
    /// Pushes the red-dot refresh event and hides every pooled row. The daily rows are then filled
    /// from the player's `TaskInfos` and the game rows from every type-2 config entry. Each row is
    /// reused by index or cloned when the pool is too short.
    /// </summary>
    public void UpdateTask()
    {
        SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.SetRed);
        trs_taskitem.gameObject.SetActive(false);
        if (daytaskItems.Count > 0)
        {
            foreach (var item in daytaskItems)
            {
                item.SetActive(false);
            }
        }
        if (gametaskItems.Count > 0)
        {
            foreach (var item in gametaskItems)
            {
                item.SetActive(false);
            }
        }
        //循环生成
        for (int i = 0; i < PlayerManager.Ins.Player.TaskInfos.Count; i++)
        {
            if(TaskConfig.Get(PlayerManager.Ins.Player.TaskInfos[i].taskId).taskType == 1)
            {
                TaskItem task;
                if (i < daytaskItems.Count)
                {
                    task = daytaskItems[i];
                }
                else
                {
                    task = new TaskItem(GameObject.Instantiate(trs_taskitem.gameObject), trs_daytaskcontent);
                    daytaskItems.Add(task);
                }
                task.Update(TaskConfig.Get(PlayerManager.Ins.Player.TaskInfos[i].taskId));
            }
        }
        // Game tasks come from the config, not from the player's records. `TaskConfig.Get(i + 1)`
        // reads the entry at position i as having id i + 1.
        for (int i = 0; i < TaskConfig.config.datas.Count; i++)
        {
            if (TaskConfig.config.datas[i].taskType == 2)
            {
                TaskItem task;
                if (i < gametaskItems.Count)
                {
                    task = gametaskItems[i];
                }
                else
                {
                    task = new TaskItem(GameObject.Instantiate(trs_taskitem.gameObject), trs_gametaskcontent);
                    gametaskItems.Add(task);
                }
                task.Update(TaskConfig.Get(i + 1));
            }
        }
        // Sorting runs last, after every daily row has its fresh status.
        SortTask();
    }
    /// <summary>
    /// Advances tasks matching a label. "gametask" adds a completed record for the type-2 task
    /// whose aim equals the player's max level, unless it has one already, then stops. Any other label adds one to the
    /// progress of each matching incomplete task, and marks it complete once the progress reaches
    /// its aim. A second label is then handled in the same way through one recursive call.
    /// </summary>
    public void UpdateTaskbyLabel(string tasklabel, string tasklabel2)
    {
        foreach (var item in TaskConfig.config.datas)
        {
            if (tasklabel.Equals("gametask"))
            {
                if (PlayerManager.Ins.Player.MaxLevel == item.aims && item.taskType == 2
                    && !PlayerManager.Ins.Player.TaskInfos.Exists(t => t.taskId == item.id))
                {
                    // The new record starts out complete with its reward untaken, so `SetRed`
                    // counts it toward the game-tab dot.
                    TaskInfoReceiveData taskInfoReceiveData = new TaskInfoReceiveData();
                    taskInfoReceiveData.playerId = PlayerManager.Ins.Player.Uid;
                    taskInfoReceiveData.taskId = item.id;
                    taskInfoReceiveData.progress = 1;
                    taskInfoReceiveData.gainReward = false;
                    taskInfoReceiveData.complete = true;
                    PlayerManager.Ins.Player.TaskInfos.Add(taskInfoReceiveData);
                    UpdateTask();
                    break;
                }
            }
            else
            {
                if (item.label.Equals(tasklabel))
                {
                    foreach (var taskInfo in PlayerManager.Ins.Player.TaskInfos)
                    {
                        if (taskInfo.taskId == item.id)
                        {
                            if (taskInfo.complete)
                            {
                                // After the record for this config entry is found, the scan of
                                // `TaskInfos` stops, so at most one record per entry is advanced.
                                break;
                            }
                            else
                            {
                                Debug.Log("task" + item.id);
                                taskInfo.progress += 1;
                                if (taskInfo.progress >= item.aims)
                                {
                                    taskInfo.complete = true;
                                }
                                Debug.Log("11111111");
                                // The popup redraws after each single increment.
                                UpdateTask();
                                break;
                            }
                        }
                    }
                }
            }             
        }
        if (tasklabel2 != null)
        {
            // Passing null as the second label stops the recursion after one extra pass.
            UpdateTaskbyLabel(tasklabel2, null);
        }
    }
    /// <summary>
    /// Orders the daily rows by descending `status` and sets each row's sibling index to match.
    /// Each pass swaps a higher later status into position i. Statuses [0,2,1] become [2,0,1] after
    /// the first pass and [2,1,0] after the second.
    /// </summary>
    public void SortTask()
    {
        for (int i = 0; i < daytaskItems.Count - 1; i++)
        {
            var a = daytaskItems[i];
            for (var j = i + 1; j < daytaskItems.Count; j++)
            {
                if (a.status < daytaskItems[j].status)
                {
                    // `a` tracks the current best value for position i, so later items are
                    // compared against it.
                    a = daytaskItems[j];
                    daytaskItems[j] = daytaskItems[i];
                    daytaskItems[i] = a;
                }
            }
            daytaskItems[i].entity.transform.SetSiblingIndex(i);
        } 
    }
    /// <summary>
    /// Both dots are cleared first, then any completed, unclaimed record relights one. Type 1
    /// lights the daily dot, and any other type lights the game dot.
    /// </summary>
    public void SetRed()
    {
        img_dayred.gameObject.SetActive(false);
        img_gamered.gameObject.SetActive(false);
        for (int i = 0; i < PlayerManager.Ins.Player.TaskInfos.Count; i++)
        {
            if (PlayerManager.Ins.Player.TaskInfos[i].complete && !PlayerManager.Ins.Player.TaskInfos[i].gainReward)
            {
                if(TaskConfig.Get(PlayerManager.Ins.Player.TaskInfos[i].taskId).taskType == 1)
                {
                    img_dayred.gameObject.SetActive(true);
                }
                else
                {
                    img_gamered.gameObject.SetActive(true);
                }
            }
        }    
    }
    /// <summary>
    /// These are pools of cloned rows that persist across opens. Rows are hidden and reused rather
    /// than destroyed.
    /// </summary>
    public List<TaskItem> daytaskItems = new List<TaskItem>();
    public List<TaskItem> gametaskItems = new List<TaskItem>();
}
