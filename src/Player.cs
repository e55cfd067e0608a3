/*
 * Keeps the local player's state for a miner-merging game and keeps it in step with a game server
 * over HTTP. Login and Inquire fetch a profile, which UpdatePlayerInfo copies in, and
 * InquirePlayerInfos runs the six secondary queries one after another. While isStart is set, the
 * per-frame Update adds passive gold income and drives automatic merging: it walks the 3D miner
 * list, moves a matching pair together and calls CompositeMiner. Gold, merge and recycle changes
 * build up in Data as deltas, which Sync posts and detaches on a timer and puts back when the post
 * fails. Most HTTP results are handed back through the event helper's Callback event rather than
 * used directly in the response handler.
 */
using ClientCore;
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using UnityEngine;
using UnityEngine.Networking;
using Vector3 = UnityEngine.Vector3;

#region 玩家信息
/// <summary>
/// Slot layout: roleList maps each slot number to the miner id standing there, with 0 for an empty
/// slot, and entitys holds the live 3D miners whose index field names their slot. CreateMiner,
/// DestoryMiner and ChangePos keep both in step.
/// </summary>
public class Player
{
    #region PrivatePais

    private string xieyi = "";
    private string yinsi = "";
    private int uid;
    private string invitecode = "";
    private string wxID;
    private string name = "";
    private string third_id = "";
    private int status;
    private int currentEntityID = 6;
    private int offLineSeconds;
    /// <summary>
    /// Running gold total. Only AddGold changes it by an amount, and AddGold floors it at zero;
    /// UpdatePlayerInfo replaces it wholesale.
    /// </summary>
    private BigInteger gold = 0;
    private int diamond;
    private string icon = "";
    private string deviceid = "";
    private float btnHpNum = 0.3f;
    private float skinfreeNum = 0.3f;
    private float rebrithNum = 1;
    private float helpNum = 1;
    private float advNum = 1;
    private float gradeNum = 1;
    private int is_register;
    private int level_history_rank;
    private bool isSelf;
    private PlayerState currentState;
    /// <summary>
    /// Created lazily by the MinerCost getter. BuyMiner, Treasurechest and Recycle read this field
    /// directly, so the getter must have run first; UpdatePlayerInfo does this through
    /// MinerCost.Init.
    /// </summary>
    private MinerRealCost minerCost; //矿展示列表
    public List<WorkInfoReceiveData> WorkInfos = new List<WorkInfoReceiveData>();
    public List<TaskInfoReceiveData> TaskInfos = new List<TaskInfoReceiveData>();
    public List<LevelCountListItem> levelCountList = new List<LevelCountListItem>();
    public List<int> roleList = new List<int>(); //使用矿列表 空格填0
    /// <summary>
    /// Order matters to AutoHC, which pairs each miner only with a later one of the same id.
    /// </summary>
    public List<PlayerEntity3D> entitys = new List<PlayerEntity3D>();
    /// <summary>
    /// Highest miner id reached. CreateMiner, CompositeMiner and UpdatePlayerInfo raise or set it,
    /// and MaxLevel exposes it read-only.
    /// </summary>
    private int maxLevel;
    public RecordReceive recordInfos = new RecordReceive();
    private PlayerEntity currentEntity;
    private bool showInvite;
    public ProgressReceive gameProgress = new ProgressReceive();
    public NotifyReceive notify = new NotifyReceive();
    public Transform group;
    /// <summary>
    /// Reward boxes as item records. Sync sends this list and OpenBox removes the opened item from
    /// it, while Treasurechest records new boxes in randomRewardList as TYPE_amount strings.
    /// </summary>
    public List<RandomRewardListItem> bxList = new List<RandomRewardListItem> ();//宝箱
    #endregion

    #region PublicPrivates
    /// <summary>
    /// Seconds between passive income ticks in Update: 1 normally, 0.5 while ChangeSpeed(true) is
    /// in effect.
    /// </summary>
    private float timeIncreass = 1;
    public bool isAddSpeed;
    /// <summary>
    /// Changed only through SetAuto, so that turning it off can release a pair that is being
    /// merged.
    /// </summary>
    private bool isAuto;
    /// <summary>
    /// Update does nothing until this is set.
    /// </summary>
    public bool isStart;
    public SignInfoReceiveData signInfos;

    #endregion
    #region Public
    public string XieYi
    {
        get
        {
            return xieyi;
        }
        set
        {
            xieyi = value;
        }
    }
    public string YinSi
    {
        get
        {
            return yinsi;
        }
        set
        {
            yinsi = value;
        }
    }
    public int Uid
    {
        get
        {
            return uid;
        }
        set
        {
            uid = value;
        }
    }
    public string inviteCode
    {
        get
        {
            return invitecode;
        }
        set
        {
            invitecode = value;
        }
    }
    public string WxID
    {
        get
        {
            return wxID;
        }
        set
        {
            wxID = value;
        }
    }
    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }
    public string Third_Id
    {
        get
        {
            return third_id;
        }
        set
        {
            third_id = value;
        }
    }
    public int Status
    {
        get
        {
            return status;
        }
        set
        {
            status = value;
        }
    }

    public int CurrentEntityID
    {
        get
        {
            return currentEntityID;
        }

        set
        {
            currentEntityID = value;
        }
    }

    public int OffLineSeconds
    {
        get
        {
            return offLineSeconds;
        }

        set
        {
            offLineSeconds = value;
        }
    }
    /// <summary>
    /// Read-only, so changes go through AddGold, which also records the delta in Data for Sync.
    /// </summary>
    public BigInteger Gold
    {
        get
        {
            return gold;
        }
    }

    public int Diamond
    {
        get
        {
            return diamond;
        }

        set
        {
            diamond = value;
        }
    }
    public string Icon
    {
        get
        {
            return icon;
        }

        set
        {
            icon = value;
        }
    }

    public string Deviceid
    {
        get
        {
            return deviceid;
        }

        set
        {
            deviceid = value;
        }
    }
    public int Is_Register
    {
        get
        {
            return is_register;
        }

        set
        {
            is_register = value;
        }
    }

    public int Level_History_Rank
    {
        get
        {
            return level_history_rank;
        }

        set
        {
            level_history_rank = value;
        }
    }

    public bool IsSelf
    {
        get
        {
            return isSelf;
        }

        set
        {
            isSelf = value;
        }
    }

    public PlayerState CurrentState
    {
        get
        {
            return currentState;
        }

        set
        {
            currentState = value;
        }
    }

    public MinerRealCost MinerCost
    {
        get
        {
            if (minerCost == null)
                minerCost = new MinerRealCost();
            return minerCost;
        }
    }
    public int MaxLevel
    {
        get
        {
            return maxLevel;
        }
    }
    public bool ShowInvite
    {
        get
        {
            return showInvite;
        }

        set
        {
            showInvite = value;
        }
    }

    public PlayerEntity CurrentEntity
    {
        get
        {
            return currentEntity;
        }

        set
        {
            currentEntity = value;
        }
    }


    public float BtnHpNum
    {
        get
        {
            return btnHpNum;
        }
    }

    public float SkinFreeNum
    {
        get
        {
            return skinfreeNum;
        }
    }

    public float RebrithNum
    {
        get
        {
            return rebrithNum;
        }
    }

    public float HelpNum
    {
        get
        {
            return helpNum;
        }
    }

    public float AdvNum
    {
        get
        {
            return advNum;
        }
    }

    public float GradeNum
    {
        get
        {
            return gradeNum;
        }
    }

    public RandomRewardCount randomRewardCount { get; set; } = new RandomRewardCount();
    /// <summary>
    /// Pending box rewards as TYPE_amount strings, replaced by UpdatePlayerInfo. Treasurechest adds
    /// no new box once this holds 5.
    /// </summary>
    public List<string> randomRewardList { get; set; }

    public bool IsAuto
    {
        get
        {
            return isAuto;
        }
    }
    #endregion
    #region 游戏逻辑
    /// <summary>
    /// Holds changes since the last Sync: a gold delta as a decimal string, plus merge and recycle
    /// counts. Sync detaches it and lets the getter build a fresh one.
    /// </summary>
    private SynchronizeData data;
    public SynchronizeData Data
    {
        get
        {
            // A fresh instance starts with gold "0" and empty lists, so AddGold can parse the gold
            // and callers can append to the lists.
            if (data == null)
            {
                data = new SynchronizeData();
                data.gold = "0";
                data.minerList = new List<int>();
                data.levelCountList = new List<LevelCountListItem>();
                data.randomRewardList = new List<RandomRewardListItem>();
            }
            return data;
        }
    }

    /// <summary>
    /// 同步数据
    /// </summary>
    public void Sync()
    {
        // Copies the current slot layout, player id, reward counters and box list into the pending
        // delta before it is serialized.
        Data.minerList = roleList;
        Data.playerId = uid;
        Data.randomDiamondCount = randomRewardCount.random_diamond;
        Data.randomGoldCount = randomRewardCount.random_gold;
        Data.randomRewardList = bxList;
        var datainfo = JsonConvert.SerializeObject(Data);

        // The delta is detached before posting. Gains made while the request is in flight go into
        // a new Data, so they are neither lost nor sent twice when the post succeeds.
        SynchronizeData sent = data;
        data = null;
        HTTP.Ins.HttpAsyncPost("/player/sync", datainfo, (str) =>
        {
            //同步失败时把这次的增量放回去，下次同步再带上
            if (string.IsNullOrEmpty(str))
            {
                // An empty reply counts as failure. The sent delta is then merged into whatever
                // has built up since, so the next Sync carries both. Example: sent gold "100" plus
                // a new delta of "30" gives "130".
                SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, () =>
                {
                    Data.gold = (BigInteger.Parse(Data.gold) + BigInteger.Parse(sent.gold)).ToString();
                    Data.mergeCount += sent.mergeCount;
                    Data.recycleCount += sent.recycleCount;
                });
            }
        }, true);
    }

    private float time;
    private bool ishcIng;
    private float waitTime;
    private PlayerEntity3D from;
    private PlayerEntity3D to;

    private bool isWait = true;
    /// <summary>
    /// 构造方法
    /// </summary>
    public Player()
    {
        // Loads the two legal texts into XieYi and YinSi on the player held by PlayerManager, not
        // on this instance directly.
        WWWEngine.Ins.LoadTextStr("http://game.example/TermsOfService.txt", (str) =>
        {
            BaseClass<PlayerManager>.Ins.Player.XieYi = str;
        });

        WWWEngine.Ins.LoadTextStr("http://game.example/PrivacyPolicy.txt", (str) =>
         {
             BaseClass<PlayerManager>.Ins.Player.YinSi = str;
         });
        // Sync is bound to the reportTime timer with 5000 as its time argument, so deltas are
        // posted from the timer whatever the game state.
        BaseClass<TimerManager>.Ins.SetTimer(TimerID.reportTime, 5000, delegate
        {
            Sync();
        });
        // Hooks Update into the app's per-frame update, which is how passive income and auto-merge
        // run.
        BaseClass<APP>.Ins.OnReUpdate(Update);
    }
    /// <summary>
    /// 每帧更新
    /// </summary>
    void Update()
    {
        // Adds frame time and, each time the total reaches timeIncreass, grants one second's
        // income and restarts from zero; any time past the threshold is dropped. With timeIncreass
        // at 0.5, the same income arrives twice as often.
        if (isStart)
        {
            time += Time.deltaTime;
            if (time >= timeIncreass)
            {
                time = 0;
                AddGold(BaseClass<PlayerManager>.Ins.Player.MinerCost.GetSecondIncome());
            }

            AutoHC();
        }
    }

    /// <summary>
    /// Turning auto-merge off sends both miners of a pending pair back to running and reopens
    /// scanning. from, to and ishcIng are left as they are, so turning it on again resumes a
    /// pending move.
    /// </summary>
    public void SetAuto(bool auto)
    {
        if (isAuto && !auto)
        {
            if (from != null)
                from.Run();
            if (to != null)
                to.Run();
            //未回答的合成界面不再挡住下次自动合成
            isWait = true;
        }
        isAuto = auto;
    }
    /// <summary>
    /// 自动合成
    /// </summary>
    private void AutoHC()
    {
        // Works as a small state machine over isWait and ishcIng. It scans for a pair when neither
        // blocks, moves the chosen pair while ishcIng is set, and idles while a skin prompt has
        // isWait false.
        if (isAuto)
        {

            if (!ishcIng && isWait)
            {
                // Scans at most once per accumulated second of frame time.
                waitTime += Time.deltaTime;
                if (waitTime >= 1)
                {
                    waitTime = 0;
                    // Picks the first miner, in list order, that has a later miner with the same
                    // id; ids [2,3,2] pair entries 0 and 2. If no pair qualifies, ishcIng stays
                    // false and from and to keep whatever the last check set.
                    for (int i = 0; i < entitys.Count; i++)
                    {
                        from = entitys[i];
                        to = GetSame(i + 1, from.id);
                        //最高等级的矿不能再合成
                        if (to != null && from.id < CharacterConfig.config.datas[CharacterConfig.config.datas.Count - 1].id)
                        {
                            ishcIng = true;
                            break;
                        }
                    }
                }
            }

            if (ishcIng)
            {
                if (from != null && to != null)
                {
                    // Each frame, both miners step 0.7 units toward each other and are marked
                    // auto, until they are within 2 units.
                    if (Vector3.Distance(from.transform.position, to.transform.position) > 2)
                    {
                        from.currentState = State3D.auto;
                        to.currentState = State3D.auto;
                        from.transform.position = Vector3.MoveTowards(from.transform.position, to.transform.position, 0.7f);
                        to.transform.position = Vector3.MoveTowards(to.transform.position, from.transform.position, 0.7f);
                    }
                    else
                    {

                        //跳两级的合成需要那一级存在
                        if (CharacterConfig.Get(from.id + 2) != null && RandomUtil.Probability(float.Parse(RandomConfig.Get(7).rewardRate, CultureInfo.InvariantCulture)))
                        {
                            // Both prompt actions merge the pair: confirm uses isSkin true for the
                            // two-level jump, and cancel does a normal one-level merge. Both then
                            // reopen scanning. from and to are read when an action runs, not when
                            // the prompt opens.
                            Action confirmAction = () =>
                            {
                                if (from != null && to != null)
                                    CompositeMiner(from.id, from.index, to.index, null, true);
                                isWait = true;
                                ishcIng = false;

                            };
                            Action cancelAction = () =>
                            {
                                if (from != null && to != null)
                                    CompositeMiner(from.id, from.index, to.index, null, false);
                                isWait = true;
                                ishcIng = false;
                            };
                            // The prompt receives the two actions and the current miner id as an
                            // object array.
                            BaseClass<ViewManager>.Ins.open(ViewDef.UISkinLevel, new object[] { confirmAction, cancelAction, from.id });
                            //等待界面选择，选择后再继续自动合成
                            isWait = false;
                            ishcIng = false;
                        }
                        else
                        {
                            // Without the jump roll, the pair merges one level up at once and
                            // scanning resumes.
                            CompositeMiner(from.id, from.index, to.index, null, false);
                            isWait = true;
                            ishcIng = false;
                            return;
                        }
                    }
                }
                else
                {
                    // If either side of the pair is null, the move is dropped.
                    ishcIng = false;
                }
            }
        }
    }
    /// <summary>
    /// 匹配矿
    /// </summary>
    private PlayerEntity3D GetSame(int index, int id)
    {
        // Linear search from index onward that returns the first miner with this id, or null.
        // Starting past the caller's own position keeps a miner from pairing with itself.
        for (int i = index; i < entitys.Count; i++)
        {
            if (entitys[i].id == id)
            {
                return entitys[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 添加增加金币
    /// </summary>
    public void AddGold(BigInteger added)
    {
        // The delta is recorded in Data as given, while only the local total is floored at zero.
        // Example: gold 80 and added -100 give gold 0 and a Data.gold delta of -100.
        Data.gold = (BigInteger.Parse(Data.gold) + added).ToString();
        gold = Gold + added;
        if (gold < 0)
            gold = 0;
        //事件通知改变
        SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.AttributeChange);
    }

    /// <summary>
    /// The cast truncates toward zero, so 2.9 adds 2 and -2.9 subtracts 2.
    /// </summary>
    public void AddGold(float added)
    {
        AddGold((BigInteger)added);
    }

    /// <summary>
    /// 添加钻石
    /// </summary>
    public void AddDiamand(int added)
    {
        // Updates Diamond on the player held by PlayerManager, then announces the change; nothing
        // is sent to the server here.
        BaseClass<PlayerManager>.Ins.Player.Diamond += added;
        //事件通知改变
        SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.AttributeChange);
    }

    /// <summary>
    /// 加速
    /// </summary>
    public void ChangeSpeed(bool isAdd)
    {
        // Speed-up halves the income interval and doubles animation and move speed (2 and 20
        // instead of 1 and 10). Only miners already in entitys are changed.
        if (isAdd)
        {
            timeIncreass = 0.5f;
            foreach (PlayerEntity3D item in entitys)
            {
                item.ani.speed = 2f;
                item.speed = 20;
            }
        }
        else
        {
            timeIncreass = 1f;
            foreach (PlayerEntity3D item in entitys)
            {
                item.ani.speed = 1;
                item.speed = 10;
            }
        }
    }

    /// <summary>
    /// 选中时变大
    /// </summary>
    public void ChangeScale(bool isChange, int id)
    {
        // Affects every miner with the given id that is not flagged isMouse. Selected miners get
        // scale 6, yellow and the effect flag; deselected ones return to scale 5, white and no
        // effect.
        foreach (PlayerEntity3D item in entitys)
        {
            if (item.id == id && !item.isMouse)
            {
                if (isChange)
                {
                    item.transform.localScale = new Vector3(6, 6, 6);
                    item.renders.material.color = Color.yellow;
                    item.isShowEff = true;
                }
                else
                {
                    item.transform.localScale = new Vector3(5, 5, 5);
                    item.renders.material.color = Color.white;
                    item.isShowEff = false;
                }
            }
        }
    }





    #region MonoBehaviour
    /// <summary>
    /// 登录
    /// </summary>
    public void Login(string avata, string name, string id, Action action)
    {
        // Posts avatar, name and id to the sign endpoint. Only a non-empty, parsable reply copies
        // the profile in and queues action; otherwise action never runs.
        WXLogin wXLogin = new WXLogin();
        wXLogin.avata = avata;
        wXLogin.name = name;
        wXLogin.wxId = id;
        var json = JsonConvert.SerializeObject(wXLogin);

        HTTP.Ins.HttpAsyncPost("/player/sign", json, (str) =>
        {
            Debug.Log("Login:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                PlayerWXInfo info = JsonConvert.DeserializeObject<PlayerWXInfo>(str);
                if (info != null)
                {
                    UpdatePlayerInfo(info);
                    if (action != null)
                        SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, action);

                }
                else
                {
                    Debug.LogError("Login error info null!");
                }
            }
        }, true);
    }


    /// <summary>
    /// 查询玩家信息
    /// </summary>
    public void Inquire(Action action = null)
    {
        // Same flow as Login, but as a GET for the current uid, so uid must already be set.
        string postStr = string.Format("/player/detail/?playerId={0}", uid);
        HTTP.Ins.HttpAsyncGet(postStr, (str) =>
        {
            Debug.Log("Inquire :" + str);
            if (!string.IsNullOrEmpty(str))
            {
                PlayerWXInfo info = JsonConvert.DeserializeObject<PlayerWXInfo>(str);
                if (info != null)
                {
                    UpdatePlayerInfo(info);
                    if (action != null)
                        SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, action);
                }
                else
                {
                    Debug.LogError("Inquire error info null!");
                }
            }
        }, true);
    }

    /// <summary>
    /// Runs the task, work, sign, record, progress and notify queries strictly in that order, each
    /// started from the previous one's completion, and passes action to the last. Every step
    /// completes even on an empty reply, so action runs after the whole chain.
    /// </summary>
    public void InquirePlayerInfos(Action action)
    {
        GeTaskInfo(() =>
        {
            GetWorkInfo(() =>
            {
                GetSignInfo(() =>
                {
                    GetRecordInfo(() =>
                    {
                        GetProgress(() =>
                        {
                            GetNotify(action);
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// 修改玩家信息
    /// </summary>
    public void UpdatePlayerInfo(PlayerWXInfo info)
    {
        // Replaces the local profile from the server copy; gold arrives as a decimal string and is
        // parsed into a BigInteger. The lists are assigned by reference, so roleList becomes the
        // info's own list object.
        uid = info.id;
        icon = info.avata;
        diamond = info.diamond;
        gold = BigInteger.Parse(info.gold);
        name = info.name;
        wxID = info.wxId;
        offLineSeconds = info.offLineSeconds;
        roleList = info.minerList;
        levelCountList = info.levelCountList;
        inviteCode = info.inviteCode;
        maxLevel = info.maxMinerLevel;
        showInvite = info.showInvite;
        randomRewardCount = info.randomRewardCount;
        randomRewardList = info.randomRewardList;
        // Drops empty entries in place; i-- re-checks the element that shifted into the removed
        // spot. Example: ["A","","","B"] becomes ["A","B"].
        for (int i = 0; i < randomRewardList.Count; i++)
        {
            if (string.IsNullOrEmpty(randomRewardList[i]))
            {
                randomRewardList.RemoveAt(i);
                i--;
            }
        }
        // Reading MinerCost also creates minerCost if needed, which the methods that use the field
        // directly rely on.
        MinerCost.Init();
        SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.AttributeChange);
    }
    /// <summary>
    /// 查询打工信息
    /// </summary>
    public void GetWorkInfo(Action action = null)
    {
        // An empty reply clears the work list instead of keeping old entries. Either way, the
        // queued callback runs action and then raises UpdateWork.
        string postStr = string.Format("/work/list/?playerId={0}", Uid); HTTP.Ins.HttpAsyncGet(postStr, (str) =>
         {
             Debug.Log("GetWorkInfo:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                BaseClass<PlayerManager>.Ins.Player.WorkInfos = JsonConvert.DeserializeObject<List<WorkInfoReceiveData>>(str);
            }
            else
            {
                BaseClass<PlayerManager>.Ins.Player.WorkInfos.Clear();
                Debug.Log(BaseClass<PlayerManager>.Ins.Player.WorkInfos.Count);
            }
            Action callback = () =>
            {
                if (action != null)
                    action.Invoke();
                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.UpdateWork);
            };
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, callback);

        }, true);
    }


    /// <summary>
    /// 打工
    /// </summary>
    public void Startwork(int workId, Action action = null)
    {
        // action is queued only on a non-empty reply, so a caller gets no callback on failure.
        StartWorkRequest request = new StartWorkRequest();
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid;
        request.workId = workId;
        var data = (JsonConvert.SerializeObject(request));
        Debug.Log("Startwork:" + data);

        HTTP.Ins.HttpAsyncPost("/work/start", data, (str) =>
        {
            if (!string.IsNullOrEmpty(str))
            {
                Debug.Log("Startwork成功");
                if (action != null)
                    SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, action);
            }
        }, true);
    }

    /// <summary>
    /// 领取奖励
    /// </summary>
    public void Rewardwork(int workId, Action action = null)
    {
        // Same pattern as Startwork, against the reward endpoint.
        RewardWorkRequest request = new RewardWorkRequest();
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid;
        request.workId = workId;
        var data = (JsonConvert.SerializeObject(request));
        Debug.Log("Rewardwork:" + data);

        HTTP.Ins.HttpAsyncPost("/work/reward", data, (str) =>
        {
            Debug.Log("Rewardwork:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                Debug.Log("Rewardwork成功");
                if (action != null)
                    SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, action);
            }
        }, true);
    }

    /// <summary>
    /// 获取签到信息
    /// </summary>
    public void GetSignInfo(Action action = null)
    {
        // An empty reply installs a default record (not signed today, count 0) in place of the
        // server data.
        string postStr = string.Format("/sign/detail/?playerId={0}", Uid);
        HTTP.Ins.HttpAsyncGet(postStr, (str) =>
        {
            Debug.Log("GetSignInfo:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                BaseClass<PlayerManager>.Ins.Player.signInfos = JsonConvert.DeserializeObject<SignInfoReceiveData>(str);
            }
            else
            {
                SignInfoReceiveData data = new SignInfoReceiveData();
                data.isTodaySigned = false;
                data.signCount = 0;
                BaseClass<PlayerManager>.Ins.Player.signInfos = data;
            }
            if (action != null)
                SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, action);
        }, true);
    }

    /// <summary>
    /// 签到
    /// </summary>
    public void Sign(Action action = null)
    {
        // action is queued whatever the reply; the result itself is only logged.
        SignRequest request = new SignRequest();
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid;
        var data = (JsonConvert.SerializeObject(request));
        HTTP.Ins.HttpAsyncPost("/sign/today", data, (str) =>
        {
            Debug.Log("Sign:" + str);
            if (action != null)
                SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, action);
        }, true);
    }

    /// <summary>
    /// 获取任务信息
    /// </summary>
    public void GeTaskInfo(Action action = null)
    {
        // Uses a SignRequest body, which carries only playerId. An empty reply keeps the old
        // TaskInfos. The callback raises UpdateTask before running action.
        SignRequest request = new SignRequest();
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid;
        var data = (JsonConvert.SerializeObject(request));
        HTTP.Ins.HttpAsyncPost("/task/get", data, (str) =>
        {
            Debug.Log("GeTaskInfo:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                BaseClass<PlayerManager>.Ins.Player.TaskInfos = JsonConvert.DeserializeObject<List<TaskInfoReceiveData>>(str);
            }
            Action callback = () =>
            {
                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.UpdateTask);
                if (action != null)
                    action.Invoke();
            };
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, callback);
        }, true);
    }

    /// <summary>
    /// 领取奖励
    /// </summary>
    public void Rewardtask(int taskId, Action action = null)
    {
        // action is queued whether or not the reply is empty.
        RewardTaskRequest request = new RewardTaskRequest();
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid;
        request.taskId = taskId;
        var data = (JsonConvert.SerializeObject(request));
        Debug.Log("Rewardtask:" + data);

        HTTP.Ins.HttpAsyncPost("/task/gain", data, (str) =>
        {
            Debug.Log("Rewardtask:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                Debug.Log("Rewardtask成功");
            }
            if (action != null)
                SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, action);
        }, true);

    }

    /// <summary>
    /// 注销账号
    /// </summary>
    public void Logout()
    {
        // Only posts the id; no local state is cleared here.
        IDRequest request = new IDRequest();
        request.id = BaseClass<PlayerManager>.Ins.Player.Uid;
        var data = (JsonConvert.SerializeObject(request));

        HTTP.Ins.HttpAsyncPost("/player/logoff", data, (str) =>
        {
            Debug.Log("Logout:" + str);
        }, true);
    }

    /// <summary>
    /// 更新任务
    /// </summary>
    public void UpdateTask(TaskType taskLabel, Action action = null)
    {
        // Sends the enum member's name as the task label. Whatever the reply, it then refreshes
        // the task list with GeTaskInfo and runs action without waiting for that refresh.
        UpdateTaskRequest request = new UpdateTaskRequest();
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid;
        request.taskLabel = taskLabel.ToString();
        var data = (JsonConvert.SerializeObject(request));

        Debug.Log("UpdateTask:" + data);

        HTTP.Ins.HttpAsyncPost("/task/update", data, (str) =>
        {
            Debug.Log("UpdateTask:" + str);
            if (!string.IsNullOrEmpty(str))

            {
                Debug.Log("UpdateTask成功");
            }
            Action callback = () =>
            {
                GeTaskInfo(null);
                if (action != null)
                    action.Invoke();
            };
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, callback);
        }, true);
    }
    #endregion

    #region Normal

    /// <summary>
    /// 购买矿
    /// </summary>
    public PlayerEntity3D CreateMiner(int id, int index, bool isEffect = false)
    {
        // Raises maxLevel before the config check. It writes id into the roleList slot,
        // instantiates the prefab named by the config's res under Models, parents it under group
        // and adds it to entitys. If the id has no config, it logs and returns null.
        if (id > maxLevel)
        {
            maxLevel = id;
        }
        CharacterConfig config = CharacterConfig.Get(id);
        if (config != null)
        {
            //同步到服务器
            for (int k = 0; k < roleList.Count; k++)
            {
                // This loop acts as a bounds-checked roleList[index] = id: an index outside the
                // list leaves roleList unchanged, while the entity is still created.
                if (k == index)
                {
                    roleList[k] = id;
                }
            }
            GameObject model = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Models/" + config.res));
            PlayerEntity3D entity = model.AddComponent<PlayerEntity3D>();
            entity.transform.SetParent(group);
            entity.index = index;
            entity.id = id;
            entity.InitEntity(isEffect);
            entitys.Add(entity);
            return entity;
        }
        else
            Debug.LogError("CreateMiner error id：" + id);
        return null;
    }

    /// <summary>
    /// 销毁矿
    /// </summary>
    public void DestoryMiner(int index)
    {
        // Destroys every miner in the slot together with its huoxing and hechengmubiao objects
        // and, when present, hecheng. It then marks the slot 0 so GetRemainingIndex can reuse it.
        for (int i = 0; i < entitys.Count; i++)
        {
            if (index == entitys[i].index)
            {
                UnityEngine.Object.Destroy(entitys[i].huoxing.gameObject);
                if (entitys[i].hecheng != null)
                    UnityEngine.Object.Destroy(entitys[i].hecheng.gameObject);
                UnityEngine.Object.Destroy(entitys[i].hechengmubiao.gameObject);
                UnityEngine.Object.Destroy(entitys[i].gameObject);
                entitys.RemoveAt(i);
            }
        }
        for (int k = 0; k < roleList.Count; k++)
        {
            if (k == index)
            {
                roleList[k] = 0;
            }
        }
    }

    /// <summary>
    /// Sends run, attack or back to every miner; any other state is ignored.
    /// </summary>
    public void AllAction(State3D state)
    {
        if (entitys != null)
        {
            foreach (PlayerEntity3D entity in entitys)
            {
                switch (state)
                {
                    case State3D.run:
                        entity.Run();
                        break;
                    case State3D.attack:
                        entity.Attack();
                        break;
                    case State3D.back:
                        entity.Back();
                        break;
                }
            }
        }
        else
        {
            Debug.LogError("AllAction error state:" + state);
        }
    }

    #endregion

    /// <summary>
    /// Returns the first empty slot (value 0), or -1 when all slots are taken. Example: [4,0,0]
    /// gives 1.
    /// </summary>
    public int GetRemainingIndex()
    {
        for (int i = 0; i < roleList.Count; i++)
        {
            if (roleList[i] == 0)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// 购买矿
    /// </summary>
    public void BuyMiner(CostItem cost, int index, Action action)
    {
        // Places the new miner at the origin of group, raises that level's price via
        // UpdateSpendById, and pays by adding the negative Spend to gold. Whether index is free is
        // not checked here.
        PlayerEntity3D etity = CreateMiner(cost.config.id, index, false);
        etity.transform.localPosition = Vector3.zero;
        etity.Run();
        minerCost.UpdateSpendById(cost.config.id);
        AddGold(-cost.Spend);

        // During the guide at step 1, the step-2 guide screen opens through a one-shot timer with
        // 1000 as its time argument.
        if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide
           && PlayerPrefsManager.GuideStep == 1)
        {
            BaseClass<TimerManager>.Ins.SetOnceTimer(1000, () =>
            {
                BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView, 2);
            });
        }


        // += turns a null action into a one-item delegate, so the buy_miner task event is always
        // raised and the null check below always passes.
        action += () =>
        {
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.UpdateTask, -1, -1, "buy_miner");
        };
        if (action != null)
            action(); 
    }

    /// <summary>
    /// 合成矿
    /// </summary>
    public void CompositeMiner(int level, int fromPos, int toPos, Action action, bool isSkin)
    {
        // May spawn a reward box before the merge; the roll is independent of the merge result.
        Treasurechest();
        // level arrives as the source miner's id, and a skin merge jumps two levels. Example: two
        // level-5 miners give 6, or 7 with isSkin.
        level = isSkin ? level + 2 : level + 1;
        if (level > BaseClass<PlayerManager>.Ins.Player.MaxLevel)
        {
            BaseClass<PlayerManager>.Ins.Player.maxLevel = level;
            // Reaching 20 as a new maximum reports a 300-diamond MAP reward and opens a prompt;
            // LevelUp for that level runs only from the prompt's cleAction.
            if (level == 20)
            {
                BaseClass<PlayerManager>.Ins.Player.DiamandReport(OptType.MAP, "300");
                CommonPromptTips tips = new CommonPromptTips();
                tips.isShowAd = false;
                tips.count = 300;
                tips.str = StrUtils.GetStr(151);
                tips.cleAction = () =>
                {
                    LevelUp(level);
                };
                BaseClass<ViewManager>.Ins.open(ViewDef.UICommonPromptView, TipsType.Diamand2, tips);
            }
            else
            {
                LevelUp(level);
            }
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.UpdateTask, -1, -1, "upgrade_miner", "gametask");
        }
        // Counts toward the merge total that the next Sync sends.
        Data.mergeCount++;
        // The target slot's position is read before both miners are destroyed, because
        // GetPosByIndex needs the entity still in the list and would otherwise return zero.
        Vector3 orginPos = GetPosByIndex(toPos);
        DestoryMiner(fromPos);
        DestoryMiner(toPos);
        SingletonObject<AudioController>.Ins.PlayGameEffect("hecheng", false);
        // The merged miner takes toPos's slot, while DestoryMiner leaves fromPos at 0.
        PlayerEntity3D entity = CreateMiner(level, toPos, true);
        entity.transform.position = orginPos;
        entity.Run();
        // As in BuyMiner, += makes action non-null, so merge_miner is always raised.
        action += () =>
        {
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.UpdateTask, -1, -1, "merge_miner");
        };

        if (action != null)
            action();
    }
    /// <summary>
    /// 宝藏箱
    /// </summary>
    public void Treasurechest()
    {
        // str holds the reward type and gold holds its amount; both stay empty when no box is
        // rolled. This gold is a local string that hides the field.
        string str = "";
        string gold = "";
        // A box is possible only while the coin or diamond box count is under its limit from
        // RandomConfig 2 or 3, a roll at RandomConfig 1's rate succeeds, and fewer than 5 boxes
        // are pending.
        if (randomRewardCount.random_gold < int.Parse(RandomConfig.Get(2).rewardRate)
        || randomRewardCount.random_diamond < int.Parse(RandomConfig.Get(3).rewardRate))
        {
            if (RandomUtil.Probability(float.Parse(RandomConfig.Get(1).rewardRate, CultureInfo.InvariantCulture)) && randomRewardList.Count < 5)
            {

                // While diamonds are under their limit, a roll at RandomConfig 4's rate gives
                // diamonds; if it fails, coins are given when coins are still under their limit.
                if (randomRewardCount.random_diamond < int.Parse(RandomConfig.Get(3).rewardRate))
                {
                    if (RandomUtil.Probability(float.Parse(RandomConfig.Get(4).rewardRate, CultureInfo.InvariantCulture)))
                    {
                        var value = RandomConfig.Get(5).rewardRate.Split(',');
                        // The amount comes from a "min,max" pair in RandomConfig 5. The integer
                        // Range excludes max, so "10,20" yields 10 to 19.
                        gold = UnityEngine.Random.Range(int.Parse(value[0]), int.Parse(value[1])).ToString();
                        str = "DIAMOND";
                    }
                    else if (randomRewardCount.random_gold < int.Parse(RandomConfig.Get(2).rewardRate))
                    {
                        var value = RandomConfig.Get(6).rewardRate.Split(',');
                        // Coins are a random multiple of one second's income, drawn from the float
                        // range in RandomConfig 6 with both ends included. Example: income 200 and
                        // multiplier 1.5 give "300".
                        float multipleInt = UnityEngine.Random.Range(float.Parse(value[0], CultureInfo.InvariantCulture), float.Parse(value[1], CultureInfo.InvariantCulture));
                        gold = ((BigInteger)((float)minerCost.GetSecondIncome() * multipleInt)).ToString();
                        str = "COINS";
                    }
                }
                else
                {
                    // Diamonds are at their limit here, so the outer check guarantees coins are
                    // still under theirs.
                    var value = RandomConfig.Get(6).rewardRate.Split(',');
                    float multipleInt = UnityEngine.Random.Range(float.Parse(value[0], CultureInfo.InvariantCulture), float.Parse(value[1], CultureInfo.InvariantCulture));
                    gold = ((BigInteger)((float)minerCost.GetSecondIncome() * multipleInt)).ToString();
                    str = "COINS";
                }
               
            }
        }
        // Spawns the box in the GameScene, records it as, for example, "COINS_300", and counts it
        // toward its type's limit.
        if (!string.IsNullOrEmpty(str) && !string.IsNullOrEmpty(gold))
        {
            (BaseClass<ScenesManager>.Ins.scene as GameScene).CreateBx(str, gold);
           
            randomRewardList.Add(str + "_" + gold);
            if (str.Equals("COINS"))
            {
                randomRewardCount.random_gold++;
            }
            else if (str.Equals("DIAMOND"))
            {
                randomRewardCount.random_diamond++;
            }
        }
    }

    /// <summary>
    /// 等级提升
    /// </summary>
    public void LevelUp(int level)
    {
        // Does nothing when the level's rewardCount is 0 or less. Otherwise it reports the diamond
        // reward at once, before the prompt is seen, then opens a prompt whose ad option depends
        // on showAd being 1. rewardType 1 picks Diamand2 and any other value Diamand3. Confirming
        // closes the prompt, and the clear action does nothing.
        CharacterConfig chara = CharacterConfig.Get(level);

        if (chara.rewardCount > 0)
        {
            CommonPromptTips tips = new CommonPromptTips();
            BaseClass<PlayerManager>.Ins.Player.DiamandReport(OptType.LEVEL_UP, chara.rewardCount.ToString());
            tips.isShowAd = chara.showAd == 1;
            tips.mult = 1;
            tips.count = chara.rewardCount;
            tips.optType = OptType.VIDEO_AD;
            tips.adsIndex = AdsIndex.DoubleMixWorker;
            tips.entAction = () =>
            {
                BaseClass<ViewManager>.Ins.close(ViewDef.UICommonPromptView);
            };
            tips.cleAction = () =>
            {
               
            };
            BaseClass<ViewManager>.Ins.open(ViewDef.UICommonPromptView, chara.rewardType == 1 ? TipsType.Diamand2 : TipsType.Diamand3, tips);
        }
    }

    /// <summary>
    /// Removes box index from the scene and its first matching record from bxList, randomRewardList
    /// and the pending Data list, then grants it. Coins are added locally at once; diamonds go
    /// through DiamandReport and arrive only after a non-empty server reply.
    /// </summary>
    public void OpenBox ( string typeStr, string count,int index)
    {
        (BaseClass<ScenesManager>.Ins.scene as GameScene).DestoryBx(index);
        for (int i = 0; i < bxList.Count; i++)
        {
            if (bxList[i].randomRewardCount.Equals(count)
                && bxList[i].randomRewardType.Equals(typeStr))
            {
                bxList.RemoveAt(i);
                break;
            }
        }
        randomRewardList.Remove(typeStr + "_" + count);

        if (Data.randomRewardList == null)
            data.randomRewardList = new List<RandomRewardListItem>();

        for (int i = 0; i < Data.randomRewardList.Count; i++)
        {
            if (Data.randomRewardList[i].randomRewardType == typeStr 
                && Data.randomRewardList[i].randomRewardCount == count)
            {
                Data.randomRewardList.RemoveAt(i);
                break;
            }
        }

        if (typeStr.Equals("COINS"))
        {
            AddGold(BigInteger.Parse(count));
        }
        else if (typeStr.Equals("DIAMOND"))
        {
            DiamandReport(OptType.RANDOM, count);
        }
    }
    /// <summary>
    /// 根据Index获取位置
    /// </summary>
    public Vector3 GetPosByIndex(int index)
    {
        // Returns the first miner's position in the slot, or Vector3.zero when the slot has no
        // miner.
        foreach (PlayerEntity3D entity in entitys)
        {
            if (entity.index == index)
                return entity.transform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// 根据Index获取实体
    /// </summary>
    public PlayerEntity3D GetEntityByIndex(int index)
    {
        // Returns null when the slot has no miner.
        foreach (PlayerEntity3D entity in entitys)
        {
            if (entity.index == index)
                return entity;
        }
        return null;
    }

    /// <summary>
    /// 变换位置
    /// </summary>
    public void ChangePos(PlayerEntity3D from, PlayerEntity3D to, Action action = null)
    {
        // Swaps two miners' slots: their roleList entries, index fields and world positions are
        // exchanged, then both resume running. Example: from in slot 2 with id 5 and to in slot 4
        // with id 3 leave roleList[2]=3 and roleList[4]=5.
        for (int k = 0; k < roleList.Count; k++)
        {
            if (k == from.index)
            {
                roleList[k] = to.id;
            }
            if (k == to.index)
            {
                roleList[k] = from.id;
            }
        }

        int index = from.index;
        Vector3 pos = from.transform.position;
        from.index = to.index;
        from.transform.position = to.transform.position;
        to.index = index;
        to.transform.position = pos;

        from.Run();
        to.Run();
    }

    public void GoldReport(string count)
    {
    }

    /// <summary>
    /// 领取钻石
    /// </summary>
    public void DiamandReport(OptType optType, string count, Action action = null)
    {
        // Posts a reward claim. Diamonds are added locally only on a non-empty reply, with count
        // parsed as an int, so count must be an integer string such as "300". AttributeChange and
        // action fire either way.
        DiamandReport data = new DiamandReport();
        data.optType = optType.ToString();
        data.playerId = uid;
        data.rewardCount = count;
        var str = JsonConvert.SerializeObject(data);
        HTTP.Ins.HttpAsyncPost("/player/reward/gain", str, (msg) =>
        {
            Debug.Log("DiamandReport:" + msg);
            Action callback = () =>
            {
                if (!string.IsNullOrEmpty(msg))
                    diamond += int.Parse(count);
                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.AttributeChange);
                if (action != null)
                    action();
            };
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, callback);
        }, true);
    }

    /// <summary>
    /// 回收
    /// </summary>
    public void Recycle(int level, int index)
    {
        // Refunds 80% of the level's base price, computed in float and truncated, so a baseSpend
        // of 1000 gives 800. A level with no cost does nothing and leaves the miner in place.
        CostItem cost = minerCost.GetCost(level);
        if (cost != null)
        {
            BigInteger recycleGold = (BigInteger)((float)cost.baseSpend * 0.8f);
            SingletonObject<AudioController>.Ins.PlayGameEffect("huishou", false);
            DestoryMiner(index);
            Data.recycleCount++;
            AddGold(recycleGold);
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.UpdateTask, -1, -1, "recycle_miner");
        }
    }

    #region 兑换现金

    /// <summary>
    /// 查询兑换
    /// </summary>
    public void GetRecordInfo(Action action = null)
    {
        // An empty reply keeps the previous record list; action is queued either way.
        RecordRequest request = new RecordRequest();
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid;
        var data = (JsonConvert.SerializeObject(request));
        HTTP.Ins.HttpAsyncPost("/exchange/list", data, (str) =>
        {
            Debug.Log("GetRecordInfo:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                BaseClass<PlayerManager>.Ins.Player.recordInfos = JsonConvert.DeserializeObject<RecordReceive>(str);
            }
            Action callback = () =>
            {
                if (action != null)
                    action.Invoke();
            };
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, callback);
        }, true);
    }


    /// <summary>
    /// 发起兑换申请
    /// </summary>
    public void Exchange(int diamond, Action action = null)
    {
        // Local diamonds are not changed here. Whatever the reply, AttributeChange is raised and
        // the record list refreshed, while action runs only on a non-empty reply.
        ExchangeRequest request = new ExchangeRequest();
        request.diamond = diamond;
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid;
        var data = (JsonConvert.SerializeObject(request));
        Debug.Log("Exchange:" + data);
        HTTP.Ins.HttpAsyncPost("/exchange/request", data, (str) =>
        {
            Debug.Log("Exchange:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                Debug.Log("Exchange申请成功");
            }
            Action callback = () =>
            {
                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.AttributeChange);
                GetRecordInfo(null);
                if (action != null && !string.IsNullOrEmpty(str))
                    action.Invoke();
            };
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, callback);
        }, true);
    }

    #endregion

    #region 邀请码

    /// <summary>
    /// 兑换邀请码
    /// </summary>
    public void InviteCode(string parentCode, Action action = null)
    {
        // A non-empty reply is parsed with bool.Parse, so it must read true or false in any letter
        // case. True appends a 1000-diamond prompt plus a local AddDiamand(1000); false appends a
        // text prompt for string 139. An empty reply runs only the caller's action.
        IniviteCodeRequest request = new IniviteCodeRequest();
        request.id = BaseClass<PlayerManager>.Ins.Player.Uid;
        request.parentCode = parentCode;
        var data = (JsonConvert.SerializeObject(request));
        HTTP.Ins.HttpAsyncPost("/player/invite", data, (str) =>
        {
            Debug.Log("IniviteCode:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                if (bool.Parse(str))
                {
                    action += () =>
                    {
                        CommonPromptTips tips = new CommonPromptTips();
                        tips.isShowAd = false;
                        tips.count = 1000;
                        tips.cleAction = () =>
                        {

                            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.AttributeChange);

                        };
                        BaseClass<ViewManager>.Ins.open(ViewDef.UICommonPromptView, TipsType.Diamand1, tips);
                        // The diamonds are added right after the prompt opens, not when it closes;
                        // closing only raises AttributeChange.
                        BaseClass<PlayerManager>.Ins.Player.AddDiamand(1000);
                    };
                }
                else
                {
                    action += () =>
                    {
                        TextTips tips = new TextTips();
                        tips.strWords = 139;
                        BaseClass<ViewManager>.Ins.open(ViewDef.UIBigPromptView, TipsType.Text, tips);
                    };
                }
            }
            Action callback = () =>
            {
                if (action != null)
                    action.Invoke();
            };
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, callback);
        }, true);
    }

    #endregion

    #region 点击消息

    /// <summary>
    /// 查询任务进度
    /// </summary>
    public void GetProgress(Action action = null)
    {
        // An empty reply keeps the previous gameProgress; action is queued either way.
        SignRequest request = new SignRequest();
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid;
        var data = (JsonConvert.SerializeObject(request));

        HTTP.Ins.HttpAsyncPost("/task/progress", data, (str) =>
        {
            Debug.Log("GetProgress:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                BaseClass<PlayerManager>.Ins.Player.gameProgress = JsonConvert.DeserializeObject<ProgressReceive>(str);
            }
            Action callback = () =>
            {
                if (action != null)
                    action.Invoke();
            };
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, callback);
        }, true);
    }

    #endregion

    #region Notify

    /// <summary>
    /// 查询点击消息
    /// </summary>
    public void GetNotify(Action action = null)
    {
        // This request carries the player id in id rather than playerId; an empty reply keeps the
        // previous notify data.
        NotifyRequest request = new NotifyRequest();
        request.id = BaseClass<PlayerManager>.Ins.Player.Uid;
        var data = (JsonConvert.SerializeObject(request));

        HTTP.Ins.HttpAsyncPost("/player/notify/list", data, (str) =>
        {
            Debug.Log("GetNotify:" + str);
            if (!string.IsNullOrEmpty(str))
            {
                BaseClass<PlayerManager>.Ins.Player.notify = JsonConvert.DeserializeObject<NotifyReceive>(str);
            }
            Action callback = () =>
            {
                if (action != null)
                    action.Invoke();
            };
            SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, callback);
        }, true);
    }

    #endregion

    #region WriteAds

    public void WriteHome(string clickArea, Action action = null)
    {
    }

    /// <summary>
    /// Logs an ad event with the device id, area, network, optional log text, the player id as a
    /// string and the client version from UpdateManager. action is queued whatever the reply.
    /// </summary>
    public void WriteAdv(string area, string network, string log = null, Action action = null)
    {
        WriteAdRequest request = new WriteAdRequest();
        request.log = log;
        request.aid = PlayerPrefsManager.Device;
        request.area = area;
        request.network = network;
        request.playerId = BaseClass<PlayerManager>.Ins.Player.Uid.ToString();
        request.version = BaseClass<UpdateManager>.Ins.verData.clientversion;
        var data = JsonConvert.SerializeObject(request);

        HTTP.Ins.HttpAsyncPost("/track/ad", data, (str) =>
         {
             Debug.Log("WriteAd:" + str);
             if (!string.IsNullOrEmpty(str))
             {
                 Debug.Log("WriteAd:成功");
             }
             if (action != null)
                 SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.Callback, action);
         }, true);
    }
    #endregion
    #endregion

}
#endregion
