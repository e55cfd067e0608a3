/*
 * Runs the in-game map. Start opens the main, top-info and fly-words views, then finds the camera,
 * SceneGroup and RoleGroup by name; LoadScene needs SceneGroup, so that lookup must happen first.
 * LoadScene then builds the chosen map, points the persistent chest points (BxPoint) at it,
 * recreates chests from the player's reward list and sets the miners running. Start also turns the
 * saved departure times into leftover speed-up and auto seconds and pushes them as events. Update
 * advances gameTime unless paused and restarts the game on Space, while ShowGoldAni reuses pooled
 * gold effects.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using YouYou;
using Random = UnityEngine.Random;

public class GameScene : Scenebase
{
    /// <summary>
    /// Here it only gates gameTime; Thunderball also reads IsPause to freeze its movement.
    /// </summary>
    bool isPause = false; //游戏是否暂停

    public bool IsPause
    {
        get { return isPause; }
        set { isPause = value; }
    }

    /// <summary>
    /// Seconds accumulated in Update while isPause is false.
    /// </summary>
    public float gameTime = 0; //当前游戏时间

    public Camera gameCamera; //游戏摄像机
    public Transform SceneGroup; //场景组
    public Transform RoleGroup; //人物组

    public Transform home; //矿车

    public Image img_huishou; //循环

    public bool isDull = false; //是否随机

    public List<Transform> points = new List<Transform>(); //矿工默认位置

    public List<BxPoint> bxPoints = new List<BxPoint>(); //默认的宝箱位置
    /// <summary>
    /// LoadPlayer skips roleList slots at index MaxPeople and above, so with 9 only slots 0 to 8
    /// get miners.
    /// </summary>
    public int MaxPeople = 9; //场景中最大存在的矿工数量

    public List<GoldAni> goldList = new List<GoldAni>(); //矿工变成黄金之后会在固定时间死亡

    /// <summary>
    /// Map id currently built. It starts at 0, and LoadScene turns any non-negative id into 1 or 2,
    /// so the first call always builds.
    /// </summary>
    private int currentid = 0; //场景id

    public GameScene(int id, bool isDull)
    {
    }

    public override void Start()
    {
        base.Start();
        BaseClass<ViewManager>.Ins.open(ViewDef.UIMainView);
        BaseClass<ViewManager>.Ins.open(ViewDef.UITopInfoView);
        BaseClass<ViewManager>.Ins.open(ViewDef.UIFlywordsView);
        // Objects are found by exact name, and LoadScene below relies on SceneGroup being set
        // here.
        gameCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
        SceneGroup = GameObject.Find("SceneGroup").GetComponent<Transform>();
        RoleGroup = GameObject.Find("RoleGroup").GetComponent<Transform>();

        BaseClass<PlayerManager>.Ins.Player.group = RoleGroup;

        //根据UID获取下当前的关底进度，地图最大等级。
        //再根据当前的矿工配置生成矿工

        LoadScene(PlayerPrefsManager.Mapid);
        SingletonObject<AudioController>.Ins.PlayBgm(BGMType.main);

        //减去离开时间,更新加速时间
        long now = (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L;
        long disTime = now - PlayerPrefsManager.DepartureTime;
        // Speed-up lasts 200 s from departure. Leaving 50 s ago gives a remainTime of 150 for the
        // ScaleTime event.
        if (disTime < 200)
        {
            int remainTime = 200 - (int)disTime;
            //更新加速时间
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.ScaleTime, remainTime);
        }

        disTime = now - PlayerPrefsManager.DepartureAuto;
        // Auto mode follows the same rule with a 180 s window, so 30 s away leaves 150 s.
        if (disTime < 180)
        {
            int remainTime = 180 - (int)disTime;
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.Auto, remainTime);
        }

        BaseClass<APP>.Ins.isPlaying = true;
        BaseClass<PlayerManager>.Ins.Player.isStart = true; //游戏开始
        SingletonObject<ConnectManager>.Ins.OnConnection();
    }

    public void LoadScene(int id)
    {
        // Normalises the id: 0 and anything above 2 become 1, and 2 stays 2 only when MaxLevel is
        // at least 20, so map 2 falls back to map 1 below that level.
        if (id == 0)
        {
            id = 1;
        }
        else if (id == 2)
        {
            //第二个场景
            if (BaseClass<PlayerManager>.Ins.Player.MaxLevel >= 20)
            {
                id = 2;
            }
            else
            {
                id = 1;
            }
        }
        else if (id > 2)
        {
            id = 1;
        }

        // Asking for the map already built returns here, so its chests and miners are left
        // untouched.
        if (currentid == id) return;
        currentid = id;
        // Saved before building, so Start loads the same map next time.
        PlayerPrefsManager.Mapid = currentid;
        //垃圾清理
        if (SceneGroup.childCount > 0)
        {
            // Destroy only takes effect at frame end, so the children keep their places and
            // indexing by i reaches each one.
            for (int i = 0; i < SceneGroup.childCount; i++)
            {
                UnityEngine.Object.Destroy(SceneGroup.GetChild(i).gameObject);
            }
        }

        // For the normalised ids this loads Scenes/scene1 or Scenes/scene2.
        Transform scene =
            GameObject.Instantiate(Resources.Load<GameObject>("Scenes/scene" + currentid)).transform; //生成场景
        scene.SetParent(SceneGroup);
        scene.gameObject.SetActive(true);

        //初始化回收点
        home = ObjUtils.FindChild<Transform>(scene, "home");
        img_huishou = ObjUtils.FindChild<Image>(home, "img_huishou");
        img_huishou.gameObject.SetActive(false);
        //初始化默认生成点位
        Transform _points = ObjUtils.FindChild<Transform>(scene, "points");
        // Cleared so spawn points from the previous map do not remain.
        points.Clear();
        for (int i = 0; i < _points.childCount; i++)
        {
            points.Add(_points.GetChild(i));
        }

        //获取宝箱的默认生成点位
        Transform baoxiangPoints = ObjUtils.FindChild<Transform>(scene, "baoxiangPoints");
        // bxPoints survive map changes. Existing entries are pointed at the new map's points and
        // extra ones are appended. Entries beyond the new count are dropped once their chests are
        // destroyed.
        if (bxPoints.Count > 0)
        {
            for (int i = 0; i < baoxiangPoints.childCount; i++)
            {
                if (i < bxPoints.Count)
                {
                    bxPoints[i].point = baoxiangPoints.GetChild(i);
                    bxPoints[i].index = i;
                }
                else
                {
                    bxPoints.Add(new BxPoint(baoxiangPoints.GetChild(i), i));
                }
            }
        }
        else
        {
            for (int i = 0; i < baoxiangPoints.childCount; i++)
            {
                bxPoints.Add(new BxPoint(baoxiangPoints.GetChild(i), i));
            }
        }

        //销毁宝箱
        for (int i = 0; i < bxPoints.Count; i++)
        {
            // Only occupied points are passed on, because BxPoint.Destory uses bxc.gameObject
            // without a null check.
            if (bxPoints[i].bxc != null)
            {
                DestoryBx(i);
            }
        }
        // bxPoints now holds at least childCount entries, so the count removed is zero or more.
        // For example, 6 entries on a 4-point map drop the entries at positions 4 and 5.
        bxPoints.RemoveRange(baoxiangPoints.childCount, bxPoints.Count - baoxiangPoints.childCount);

        //生成宝箱
        BaseClass<PlayerManager>.Ins.Player.bxList.Clear();
        // Each entry is "type_count", so "a_3" gives type "a" and count "3", and an entry without
        // '_' makes temp[1] throw. Rewards beyond the number of free points are neither placed nor
        // added to bxList.
        for (int i = 0; i < BaseClass<PlayerManager>.Ins.Player.randomRewardList.Count; i++)
        {
            string[] temp = BaseClass<PlayerManager>.Ins.Player.randomRewardList[i].Split('_');
            CreateBx(temp[0], temp[1]);
        }

        LoadPlayer();
    }

    private void LoadPlayer()
    {
        //生成玩家角色
        if (BaseClass<PlayerManager>.Ins.Player.roleList != null)
        {
            // Miners are created only when none exist. Otherwise the existing ones are moved back
            // to their local origin and restarted.
            if (BaseClass<PlayerManager>.Ins.Player.entitys.Count == 0)
            {
                for (int i = 0; i < BaseClass<PlayerManager>.Ins.Player.roleList.Count; i++)
                {
                    // A roleList value of zero or less leaves that slot empty, and i is passed on
                    // as the slot index.
                    if (BaseClass<PlayerManager>.Ins.Player.roleList[i] > 0 && i < MaxPeople)
                    {
                        PlayerEntity3D entity =
                            BaseClass<PlayerManager>.Ins.Player.CreateMiner(
                                BaseClass<PlayerManager>.Ins.Player.roleList[i], i);
                        entity.transform.localPosition = Vector3.zero;
                        entity.Run();
                    }
                }
            }
            else
            {
                foreach (var entity in BaseClass<PlayerManager>.Ins.Player.entitys)
                {
                    entity.transform.localPosition = Vector3.zero;
                    entity.Run();
                }
            }
        }
    }

    public void Shock()
    {
        // Jumps the camera 10 times with power 0.3 over 0.1 s, ending at the world position (0, 0,
        // -1).
        gameCamera.transform.DOJump(new Vector3(0, 0, -1), 0.3f, 10, 0.1f);
    }

    /// <summary>
    /// 倒计时
    /// </summary>
    /// <param name="callback">倒计时结束后回调</param>
    public void Countdown(Action callback)
    {
       
    }

    /// <summary>
    /// 创建矿工变成金币之后的死亡动画
    /// </summary>
    /// <param name="pos">当前矿工的位置</param>
    public void ShowGoldAni(Vector3 pos)
    {
        GoldAni gold = null;
        // Takes the last inactive item in the pool. If every item is active, a new one is loaded
        // and added.
        foreach (var item in goldList)
        {
            if (!item.gameObject.activeSelf)
            {
                gold = item;
            }
        }

        if (gold == null)
        {
            gold = GameObject.Instantiate(Resources.Load<GameObject>("prop/zhangjinbi")).AddComponent<GoldAni>();
            goldList.Add(gold);
        }

        gold.gameObject.SetActive(true);
        // pos.y is used as the z coordinate, and the height is fixed at 5.
        gold.transform.position = new Vector3(pos.x, 5, pos.y);
        gold.transform.localScale = new Vector3(3, 3, 3);
        // The integer Random.Range gives a yaw of 0 to 179 degrees.
        gold.transform.localRotation = Quaternion.Euler(0, Random.Range(0, 180), 0);
    }

    public override void Update()
    {
        base.Update();
        if (!isPause)
        {
            gameTime += Time.deltaTime;
        }

        // Clearing entitys first means a later LoadPlayer creates miners from roleList instead of
        // reusing the old ones.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            BaseClass<PlayerManager>.Ins.Player.entitys.Clear();
            BaseClass<APP>.Ins.StartGame();
        }
    }

    public override void Destory()
    {
        base.Destory();
    }

    /// <summary>
    /// 创建宝箱
    /// </summary>
    /// <param name="type">宝箱里的内容</param>
    /// <param name="count">宝箱里的数量</param>
    public void CreateBx(string type, string count)
    {
        // Only points with isCreate false are candidates.
        List<BxPoint> bxpoints = new List<BxPoint>();
        foreach (var itme in bxPoints)
        {
            if (!itme.isCreate)
            {
                bxpoints.Add(itme);
            }
        }

        // With no free point, no chest is created and nothing is recorded in bxList.
        if (bxpoints.Count > 0)
        {
            // The integer overload excludes its upper bound, so point runs from 0 to Count-1.
            int point = Random.Range(0, bxpoints.Count);
            Baoxiang baoxiangComponent = GameObject.Instantiate(Resources.Load<GameObject>("Prop/baoxiang"))
                .AddComponent<Baoxiang>();
            bxpoints[point].SetBx(baoxiangComponent, type, count);

            RandomRewardListItem listItem = new RandomRewardListItem();
            listItem.randomRewardCount = count;
            listItem.randomRewardType = type;
            BaseClass<PlayerManager>.Ins.Player.bxList.Add(listItem);
        }
    }

    public void DestoryBx(int index)
    {
        // Destroys every entry whose index matches, so the caller must make sure its bxc is set.
        foreach (var item in bxPoints)
        {
            if (item.index == index)
            {
                item.Destory();
            }
        }
    }
}

/// <summary>
/// A chest spawn point and the chest placed on it. isCreate is true from SetBx until Destory.
/// </summary>
public class BxPoint
{
    public Transform point;
    public Baoxiang bxc;
    public bool isCreate;
    /// <summary>
    /// Position in the current map's baoxiangPoints list, copied onto the chest by SetBx.
    /// </summary>
    public int index;

    public BxPoint(Transform point, int index)
    {
        this.point = point;
        this.index = index;
    }

    /// <summary>
    /// 销毁宝箱
    /// </summary>
    public void Destory()
    {
        // Clears both bxc and isCreate, so CreateBx can use this point again.
        GameObject.Destroy(bxc.gameObject);
        bxc = null;
        isCreate = false;
    }

    /// <summary>
    /// 生成宝箱
    /// </summary>
    /// <param name="bx">宝箱预制体</param>
    /// <param name="type">宝箱内容类型</param>
    /// <param name="count">宝箱内容数量</param>
    public void SetBx(Baoxiang bx, string type, string count)
    {
        bxc = bx;
        isCreate = true;
        // The chest takes the point's x and z at height 0. Its rotation is a random yaw from -60
        // to 59 degrees.
        bxc.transform.position = new Vector3(point.position.x, 0, point.position.z);
        bxc.transform.rotation = Quaternion.Euler(0, Random.Range(-60, 60), 0);
        bxc.type = type;
        bxc.count = count;
        bxc.index = index;
    }
}
