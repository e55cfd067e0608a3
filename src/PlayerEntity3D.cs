/*
 * Drives one miner in a 3D scene as a state machine: it runs to its assigned point, strikes there
 * for a random time, walks home, and starts again on touching Home. InitEntity must run first,
 * because Update uses the label, spark and effect objects that it creates. Dragging with the mouse
 * pauses the automatic movement, and the trigger callbacks then track and recolor the miner
 * underneath. On release the miner runs again, and the drop merges it with a same-level miner,
 * swaps it with another one, or offers recycling over Home. While running, the trigger callbacks
 * also steer it around Home.
 */
using System;
using System.Globalization;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

/// <summary>
/// ChangeState passes these numeric values to the animator's "ani" integer, so changing a number
/// changes which animation plays.
/// </summary>
public enum State3D
{
    idle = 1,
    run = 2,
    back=3,
    attack=4,
    auto=5
}
public class PlayerEntity3D:MonoBehaviour
{ 
    /// <summary>
    /// Id（矿工等级,石头血量）
    /// </summary>
    public int id;
    /// <summary>
    /// 在管理器中的索引
    /// </summary>
    public int index;
    /// <summary>
    /// 速度
    /// </summary>
    public float speed = 10;

    public Animator ani;

    public State3D currentState;

    public Transform beilouG;

    public Transform tiegaoattG;

    public Transform tiegaorunG;

    /// <summary>
    /// Attack duration, compared against attTime in Update; it starts at 5 and is re-rolled after
    /// every attack.
    /// </summary>
    public float LastTime = 5;

    public GameScene gameScene;

    /// <summary>
    /// Point Move heads for: Run sets it to the assigned scene point, Attack to the miner's own
    /// position, Back to home.
    /// </summary>
    public Vector3 targetPos;

    public float attTime = 0;

    /// <summary>
    /// Miner currently overlapped during a drag; trigger enter sets it and trigger exit clears it.
    /// </summary>
    private PlayerEntity3D targetEntity;

    /// <summary>
    /// True from OnMouseDown to OnMouseUp; while set, Update skips state-driven movement and the
    /// trigger callbacks switch to drag handling.
    /// </summary>
    public bool isMouse = false;

    /// <summary>
    /// Read on release: true only after entering Home without touching another miner afterwards.
    /// </summary>
    private bool isRecycle = false;

    private Transform topLevel;

    private Image tipBg;

    private Text toptext;

    public SkinnedMeshRenderer renders;
    
    public Animator huoxing;

    private Transform hx;

    /// <summary>
    /// 合成光
    /// </summary>
    public GameObject hecheng;
    /// <summary>
    /// 合成目标光
    /// </summary>
    public GameObject hechengmubiao;

    /// <summary>
    /// While true, hechengmubiao blinks: shown for about a second, hidden for one frame, then shown
    /// again.
    /// </summary>
    public bool isShowEff=false;

    /// <summary>
    /// Accumulates attack time toward the 0.6 s strike interval.
    /// </summary>
    private float timer;

    private float timereff;

    /// <summary>
    /// Detour point used by Move while istemp is set.
    /// </summary>
    private Vector3 tempPos;
    /// <summary>
    /// 避免卡死,走外侧
    /// </summary>
    private bool istemp = false;

    private void Awake()
    {
        
    }
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="isEffect"></param>
    public void InitEntity(bool isEffect)
    {
        #region 动画组件
        ani = this.GetComponent<Animator>();

        tiegaoattG = ObjUtils.FindChild<Transform>(this.transform, "tiegaoattG");

        tiegaorunG = ObjUtils.FindChild<Transform>(this.transform, "tiegaorunG");

        // Tool models, the spark and hx are created only when a config exists for this id.
        CharacterConfig config =CharacterConfig.Get(id);

        if(config!=null)
        {
            // Only the first child is removed, so a second InitEntity replaces the previous tool;
            // Destroy takes effect at the end of the frame.
            if (tiegaoattG.childCount>0)
            {

                UnityEngine.Object.Destroy(tiegaoattG.GetChild(0).gameObject);
            }
            if (tiegaorunG.childCount>0)
            {
                UnityEngine.Object.Destroy(tiegaorunG.GetChild(0).gameObject);
            }
            GameObject go = Resources.Load<GameObject>(
    "prop/" + config.toolRes);
            // One prefab is instantiated twice: one copy under the attack holder and one under the
            // run holder, each reset to the holder's pivot.
            GameObject go1 = GameObject.Instantiate(go);

            GameObject go2 = GameObject.Instantiate(go);
            go1.transform.SetParent(tiegaoattG.transform);

            go1.transform.localPosition = Vector3.zero;

            go1.transform.localRotation = Quaternion.identity;

            go1.transform.localScale = Vector3.one;
           

            go2.transform.SetParent(tiegaorunG.transform);

            go2.transform.localPosition = Vector3.zero;

            go2.transform.localRotation = Quaternion.identity;

            go2.transform.localScale = Vector3.one;

            GameObject golalal = Resources.Load<GameObject>(
    "prop/huoxing");
            // The spark stays unparented and hidden; each strike in Update moves it to hx and
            // shows it.
            huoxing = GameObject.Instantiate(golalal).GetComponent<Animator>();

            huoxing.gameObject.SetActive(false);
            hx = ObjUtils.FindChild<Transform>(go1.transform, "hx");
            
            
        }

        // hecheng is created only on request and stays unparented; Update copies this miner's
        // position onto it every frame.
        if (isEffect)
        {

            GameObject res = Resources.Load("Effect/hecheng") as GameObject;
            hecheng= GameObject.Instantiate(res);
        }
        // The merge-target effect is always created, parented and hidden; Update shows it while
        // isShowEff is set.
        GameObject res1 = Resources.Load("Effect/hechengmubiao") as GameObject;
        hechengmubiao = GameObject.Instantiate(res1);
        hechengmubiao.transform.SetParent(transform);
        hechengmubiao.transform.localPosition = Vector3.zero;
        hechengmubiao.gameObject.SetActive(false);

        beilouG = ObjUtils.FindChild<Transform>(this.transform, "beilouG");

        #endregion

        #region 等级控件
        GameObject topl = Resources.Load<GameObject>("Models/topLevel");

        topLevel = GameObject.Instantiate(topl).transform;

        topLevel.SetParent(this.transform);

        topLevel.localPosition = new Vector3(0, 5, 0);

        tipBg = ObjUtils.FindChild<Image>(topLevel, "topbg");

        toptext = ObjUtils.FindChild<Text>(tipBg.transform, "toptext");
        #endregion

        // Uses "as", so gameScene is null when the current scene is not a GameScene.
        gameScene = BaseClass<ScenesManager>.Ins.scene as GameScene;

        renders = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();

        currentState = State3D.idle;

        attTime = 0;
        // With the speed boost, the animator runs at 2x and movement at 20 instead of 1x and 10.
        if(BaseClass<PlayerManager>.Ins.Player.isAddSpeed)
        {
            ani.speed = 2;
            speed = 20;
        }
        else
        {
            ani.speed = 1;
            speed = 10;
        }
        
    }

    private void Update()
    {
        if (hechengmubiao != null)
        {
            // Trace: the effect is off, so it is switched on; timereff reaches 1, so it is
            // switched off; the next frame switches it on again if the flag is still set.
            if (isShowEff)
            {
                if (!hechengmubiao.gameObject.activeSelf)
                {
                    hechengmubiao.gameObject.SetActive(true);
                }
                if (hechengmubiao.gameObject.activeSelf)
                {
                    timereff += Time.deltaTime;
                    if (timereff >= 1)
                    {
                        timereff = 0;
                        hechengmubiao.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                if (hechengmubiao.gameObject.activeSelf)
                {
                    hechengmubiao.SetActive(false);
                }
            }
        }
        if (hecheng!=null)
        {
            hecheng.transform.position = this.transform.position;
                
        }
        if(!toptext.text.Equals(id.ToString()))
        {
            toptext.text = "LV "+id.ToString();
        }
        // Turns the level label toward the camera every frame.
        tipBg.transform.LookAt( Camera.main.transform.position);
        // The state logic runs only when not being dragged, so a dragged miner keeps its state but
        // doesn't move by itself.
        if (!isMouse)
        {
            //跑步状态
            if (State3D.run == currentState)
            {
                // Runs until within 7 units of the point, then attacks; Attack then sets targetPos
                // to the miner's own position.
                if (Vector3.Distance(transform.position, targetPos) > 7)
                {
                    Move();
                }
                else
                {
                    Attack();
                   
                }
            }

            //攻击状态
            if (State3D.attack == currentState)
            {
                // Example: with LastTime 5, about 5 s of frames pass in attack, then Back starts
                // and the timer resets.
                attTime += Time.deltaTime;
                if (attTime >= LastTime)
                {
                    Back();
                    attTime = 0;
                    // The int overload of Random.Range excludes its max, so the next duration is 5
                    // to 19.
                    LastTime = UnityEngine.Random.Range(5, 20);
                }
            }
            //返回状态
            if (State3D.back == currentState)
            {
                // The back state ends only in OnTriggerEnter, when Home is touched.
                Move();

            }

        }

        // Strike effects depend only on the state, so they continue while the miner is being
        // dragged.
        if(State3D.attack == currentState)
        {
            timer += Time.deltaTime;
            if(timer >= 0.6f)
            {
                // Every 0.6 s, plays the strike sound and re-shows the spark at hx.
                SingletonObject<AudioController>.Ins.PlayMiner(gameObject, "qiao", false, 0.3f);
                huoxing.transform.position = hx.position;
                huoxing.gameObject.SetActive(true);
                timer = 0;
            }
            if (huoxing != null)
            {
                // The spark is hidden once its current animation has played through
                // (normalizedTime at least 1).
                if(huoxing.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    huoxing.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            huoxing.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Exactly one holder matches run, attack or back; idle hides all three. The animator receives
    /// the enum number, for example 4 for attack.
    /// </summary>
    private void ChangeState(State3D state)
    {
        if (state == State3D.back)
        {
            beilouG.gameObject.SetActive(true);
        }
        else
        {
            beilouG.gameObject.SetActive(false);
        }
        if (state == State3D.attack)
        {
            tiegaoattG.gameObject.SetActive(true);
        }
        else
        {
            tiegaoattG.gameObject.SetActive(false);
        }

        if (state == State3D.run)
        {
            tiegaorunG.gameObject.SetActive(true);
        }
        else
        {
            tiegaorunG.gameObject.SetActive(false);
        }
        currentState = state;
        ani.SetInteger("ani", (int)state);
    }

    /// <summary>
    /// 外部调用方法
    /// </summary>
    public void Run()
    {
        ChangeState(State3D.run);
        // index must be below points.Count; otherwise the error is logged, and the state is run
        // but targetPos keeps its old value.
        if (index < gameScene.points.Count)
        {
            targetPos = gameScene.points[index].position;
        }
        else
        {
            Debug.LogError("Run error index overstep! index:" + index + " count:" + gameScene.points.Count);
        }

    }
    /// <summary>
    /// 攻击状态
    /// </summary>
    public void Attack()
    {
         ChangeState(State3D.attack);

        // Faces the point on the ground plane, then targets its own position so any Move leaves it
        // in place.
        transform.LookAt(new Vector3(targetPos.x, 0,targetPos.z));

        targetPos = transform.position;

    }

    public void Back()
    {
        ChangeState(State3D.back);

        targetPos = gameScene.home.transform.position;


    }

    /// <summary>
    /// 移动方法
    /// </summary>
    private void Move()
    {

        // Detour trace: from (20,0,10) toward target (5,0,-40), it first reaches tempPos, then
        // tempPos becomes (20,0,-40), then it walks straight there along z. When tempPos matches
        // its position, istemp clears and it heads straight for the target.
        if (istemp)
        {
            if (Vector3.Distance(transform.position, tempPos) > 0.1f)
            {
                transform.LookAt(new Vector3(tempPos.x, 0,tempPos.z));
                // y is forced to 0 so the miner stays on the ground; at speed 10 and 60 fps, each
                // step is about 0.17 units.
                transform.position = Vector3.MoveTowards(transform.position, new Vector3(tempPos.x, 0, tempPos.z), speed * Time.deltaTime);
            }
            else
            {
                tempPos = new Vector3(transform.position.x, 0, targetPos.z);
                if (Vector3.Distance(tempPos, transform.position) < 0.1f)
                {
                    istemp = false;
                }
            }
        }
        else
        {

            transform.LookAt(new Vector3(targetPos.x, 0, targetPos.z));

            transform.position = Vector3.MoveTowards(transform.position, new Vector3(targetPos.x, 0, targetPos.z), speed * Time.deltaTime);

        }
    }

    #region 碰撞触发事件
    /// <summary>
    /// 碰撞触发事件
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        // When not dragged, touching Home in the back state pays out through the gold animation
        // and starts the next run.
        if (isMouse == false)
        {
            if (other.gameObject.tag == "Home" && currentState == State3D.back)
            {
                SingletonObject<AudioController>.Ins.PlayGameEffect("goldadd", false, 1f);
                gameScene.ShowGoldAni(transform.position);
                Run();
            }
        }
        else
        {
            if (other.gameObject.tag == "Player")
            {
                targetEntity = other.gameObject.GetComponent<PlayerEntity3D>();

                // Same id shows green (a merge candidate), any other miner shows red. Entering a
                // miner cancels recycling.
                if (targetEntity.id == id)
                {
                    targetEntity.renders.material.color = Color.green;
                }
                else
                {
                    targetEntity.renders.material.color = Color.red;
                }

                isRecycle = false;

            }
            if (other.gameObject.tag == "Home")
            {
                isRecycle = true;
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        // Restores the color: yellow for a same-id miner during a drag, otherwise white; the drop
        // target is then cleared.
        if (other.gameObject.tag == "Player")
        {
            targetEntity = other.gameObject.GetComponent<PlayerEntity3D>();

            if (isMouse == true)
            {
                if (targetEntity.id == id)
                {
                    targetEntity.renders.material.color = Color.yellow;
                }
                else
                {
                    targetEntity.renders.material.color = Color.white;
                }

            }
            else
            {
                targetEntity.renders.material.color = Color.white;
            }
            targetEntity = null;

        }
        if (other.gameObject.tag == "Home")
        {
            isRecycle = false;
        }

    }
    private void OnTriggerStay(Collider other)
    {
        // Only while running and not already detouring, and only when the origin angles to the
        // target and to Home differ by more than 5 degrees.
        if (other.gameObject.tag == "Home")
        {
            if (currentState == State3D.run)
            {
                if (!istemp)
                {
                    // Vector3.Angle is measured between position vectors from the world origin,
                    // not along the path.
                    float otherAngle = Vector3.Angle(transform.position, other.transform.position);
                    if (Mathf.Abs(Vector3.Angle(targetPos, transform.position) - otherAngle) > 5)
                    {
                        istemp = true;
                        // Side-steps to x = 20 or x = -25 at the current z; for example, x = 3
                        // gives tempPos (20, 0, z).
                        if (transform.position.x > 0)
                        {
                            tempPos = new Vector3(20, 0, transform.position.z);
                        }
                        else
                        {
                            tempPos = new Vector3(-25, 0, transform.position.z);
                        }
                    }
                }
            }
        }

        // Overlapping a miner resets isRecycle every frame, and only a new Home entry sets it
        // again.
        if (isMouse == true)
        {
            if (other.gameObject.tag == "Player")
            {

                isRecycle = false;

            }
        }
       
    }
    #endregion

    #region 点击回收事件
    /// <summary>
    /// 点击回收事件
    /// </summary>

    private void OnMouseDown()
    {
        // Ignored when InputUtil.IsPointerOverGameObject reports true. Otherwise it starts the
        // drag, shows the recycle image and calls ChangeScale with true.
        if (!InputUtil.IsPointerOverGameObject(Input.mousePosition))
        {
            isMouse = true;
            targetEntity = null;
            gameScene.img_huishou.gameObject.SetActive(true);
            PlayerManager.Ins.Player.ChangeScale(true, id);

        }
    }
    private void OnMouseDrag()
    {
        if (!InputUtil.IsPointerOverGameObject(Input.mousePosition))
        {
            // 把世界坐标转换为屏幕坐标。记录物体被拖拽时的距摄像机的垂直距离z  
            Vector3 worldPos = Camera.main.WorldToScreenPoint(transform.position);
            // 给当前鼠标的屏幕位置设置物体到摄像机的垂直距离  
            Vector3 mousePos = Input.mousePosition;
            mousePos.z = worldPos.z;
            // 得到mousePos在场景中实际的位置。这样才能把物体和鼠标的位置统一起来。  
            Vector3 vector = Camera.main.ScreenToWorldPoint(mousePos);

            float x = vector.x;
            float z = vector.z + 8;//拿手指的位置 因为手指往上拖了点，向向上8就能正好是中心
                                   //这里判断位置是否超出范围

            if (x > 33 || x < -35)
            {
                x = transform.position.x;
            }
            if (z > 62 || z < -86)
            {
                z = transform.position.z;
            }
            transform.position = new Vector3(x, 0, z);


        }


    }

    private void OnMouseUp()
    {
        // Drag state is always cleared, and Run is called before the drop is resolved, so the
        // miner heads for its point even if a merge or swap follows.
        isMouse = false;

        gameScene.img_huishou.gameObject.SetActive(false);

        PlayerManager.Ins.Player.ChangeScale(false, id);

        Run();
        if (!InputUtil.IsPointerOverGameObject(Input.mousePosition))
        {
            if(targetEntity!=null)
            {
                // Merge needs an equal id, and this id must be below the id of the last config
                // entry.
                if (targetEntity.id == id&&id < CharacterConfig.config.datas[CharacterConfig.config.datas.Count-1].id)
                {
                    // rewardRate is read as the table writes it (a dot before the decimals),
                    // whatever the device's locale. On a hit, the choice view offers both merge
                    // variants, when the level two up exists; otherwise a plain merge runs.
                    if (CharacterConfig.Get(id + 2) != null && RandomUtil.Probability(float.Parse(RandomConfig.Get(7).rewardRate, CultureInfo.InvariantCulture)))
                    {
                        // The target's index is copied into a local because a trigger exit can set
                        // targetEntity to null before the view runs a callback.
                        int index = targetEntity.index;
                        Action action1 = () =>
                        {
                            // Both variants merge this miner with the target; they differ only in
                            // the final flag, and the view decides which one runs.
                            PlayerManager.Ins.Player.CompositeMiner(id, this.index, index, null,true);
                        };
                        Action action2 = () =>
                        {
                            PlayerManager.Ins.Player.CompositeMiner(id, this.index, index, null, false);
                        };
                        BaseClass<ViewManager>.Ins.open(ViewDef.UISkinLevel,action1,action2,id);//根据随机数是否出现UI
                    }
                    else
                    {
                        PlayerManager.Ins.Player.CompositeMiner(id, this.index, targetEntity.index, null, false);
                    }
                    
                }
                else
                {
                    // A different id, or the last-entry level, swaps the two miners instead.
                    PlayerManager.Ins.Player.ChangePos(this, targetEntity, null);//两个矿工交换位置
                }

            }
            // Recycling is checked independently of the merge or swap above, and only when
            // isRecycle is set.
            if(isRecycle)
            {
                Vector3 pos = this.transform.position;
                NormalTips tips = new NormalTips();
                tips.words = StrUtils.GetStr(144);

                // BigInteger division truncates, so a cost of 15 refunds 7.
                BigInteger price = PlayerManager.Ins.Player.MinerCost.GetCost(id).Spend / 2;
                tips.price = "+" + StrUtils.BigFormat(price);//动态数值

                // Recycles with the drop position captured earlier, plays the gold animation there
                // and closes the prompt.
                tips.entAction = () =>
                {
                    PlayerManager.Ins.Player.Recycle(id, this.index);
                    gameScene.ShowGoldAni(pos);
                    BaseClass<ViewManager>.Ins.close(ViewDef.UIBigPromptView);
                };
                BaseClass<ViewManager>.Ins.open(ViewDef.UIBigPromptView, TipsType.Normal, tips);
            }
        }
    }
    #endregion


}
