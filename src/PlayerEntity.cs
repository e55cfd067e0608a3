/*
 * Moves the player toward a hook target each frame, either by running sideways on the ground or by
 * flying with a velocity steered at the target, and pins it there with a spark and a camera shake
 * once it is within one unit. currentState drives the animation, and IsLocking makes Hook, Death
 * and Hug ignore calls during death and rescue. UpdateMe runs the smear trail, the rescue camera
 * zoom, post-run braking and a stall check each frame. The collision callbacks keep track of the
 * ground underfoot and the walls touched. Init must run first, because it creates the dotted line
 * and the hook and looks up the components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerEntity : EntityBase
{
    private CharacterConfig config;
    private int configID;
    private Player own;
    private Rigidbody2D rig;
    private BoxCollider2D coll;
    private Image progressbar;
    public RescueEntity rescue;
    /// <summary>
    /// Pool of smear trail effects; an inactive entry is reused before a new one is loaded.
    /// </summary>
    List<EntityBase> smearS = new List<EntityBase>();
    /// <summary>
    /// Names of colliders first touched from above; isLand is true while this is non-empty. Because
    /// entries are names, two objects with the same name count once.
    /// </summary>
    List<string> colls = new List<string>();
    public List<GameObject> walls = new List<GameObject>();
    /// <summary>
    /// Last target passed to HookHhrink while more than one unit away; Fly, Run and the smear
    /// rotation all steer by it.
    /// </summary>
    Vector3 targetPos;
    /// <summary>
    /// Player position when a pull started; used for the run-or-fly angle, the roll distance, the
    /// braking offset and the drop velocity.
    /// </summary>
    Vector3 oriPos;
    bool isRoll;//是否做出了翻滚动作
    public bool isLand;//是否着陆
    /// <summary>
    /// Its sign gives the run direction; Inertia decays it toward zero after braking.
    /// </summary>
    float runSpeed = 30f;//飞行速度
    public DottedLine dotted;
    public Hook hook;
    public FootEntity foot;
    public bool isMotionStop;//是否完成运动
    float smearTimer;
    public GameScene gameScene;
    public int resurrectionCount;//残机数量 0-4角色会死亡
    public EntityState currentState;
    /// <summary>
    /// Camera-to-rescue distance taken in Hug, so that ReadyHug can move the camera at a constant
    /// rate.
    /// </summary>
    float cameraDis;
    /// <summary>
    /// Signed horizontal distance run before braking; it sets how fast Inertia slows the run.
    /// </summary>
    private float runOffset;
    private Vector2 flyOffset;

    #region 初始化
    /// <summary>
    /// The dotted line is created before the hook because the hook keeps a reference to it. Init
    /// also expects a child image named "progressbar".
    /// </summary>
    public void Init(int id, Player own)
    {
        configID = id;
        config = CharacterConfig.Get(configID);
        this.own = own;
        type = EntityType.player;
        //贝塞尔虚线
        GameObject dottedPrefabs =
            Resources.Load<GameObject>("Prefabs/Skill/dottedline_new");
        dotted = GameObject.Instantiate(dottedPrefabs).AddComponent<DottedLine>();
        dotted.own = this;
        dotted.gameObject.SetActive(false);
        //锁链
        GameObject hookPrefabs = 
            Resources.Load<GameObject>("Prefabs/Skill/hook1");
        hook = GameObject.Instantiate(hookPrefabs).AddComponent<Hook>();
        hook.own = this;
        hook.dotted = dotted;

        rig = GetComponent<Rigidbody2D>();
        coll = GetComponent<BoxCollider2D>();
        // The "as" cast yields null when the current scene is not a GameScene; Death and ReadyHug
        // read from this field.
        gameScene = BaseClass<ScenesManager>.Ins.scene as GameScene;
        resurrectionCount = 0;
        progressbar = ObjUtils.FindChild<Image>(transform, "progressbar");
        progressbar.gameObject.SetActive(false);
    }
    public void ShowProgressbar(string proName)
    {
        progressbar.gameObject.SetActive(true);
        progressbar.fillAmount = 1f;
        LoadUtils.SetImage("Texture/Progressbar/" + proName, progressbar, "");
    }
    public void CloseProgressbar()
    {
        progressbar.gameObject.SetActive(false);
    }
    public void UpdateProgressbar(float total, float pro)
    {
        // The bar empties as pro grows: total 4 and pro 1 give a fill of 0.75.
        progressbar.fillAmount = 1f - pro / total;
    }
    #endregion

    #region action
    //待机
    public void Idle()
    {
        currentState = EntityState.idle;
        PlayAni(currentState.ToString(), -1, null);
    }
    //钩锁
    public void Hook()
    {
        if (IsLocking())
        {
            return;
        }
        dotted.Show();
        currentState = EntityState.hook;
        PlayAni(currentState.ToString(), -1, null);
    }
    //角色死亡
    public void Death()
    {
        if (IsLocking())
        {
            return;
        }
        // The hook and the aiming line are shut before the state change, so nothing stays attached
        // to a dead player.
        hook.Close();
        dotted.gameObject.SetActive(false);
        currentState = EntityState.death;
        transform.eulerAngles = Vector3.zero;
        SingletonObject<AudioController>.Ins.PlayGameEffect("death", false, 1f);
        Handheld.Vibrate();
        // The death animation plays once; then a 200 timer fires the Rebrith event, carrying the
        // game time as a string.
        PlayAni(currentState.ToString(), 1, () => {
            BaseClass<TimerManager>.Ins.SetOnceTimer(200, () => {
                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.Rebrith, 0, 0, "0",
                    gameScene.gameTime.ToString(), false, -1f, -1f);
            });
        });
    }

    //鸡仔被成功救出
    public void Hug()
    {
        if (IsLocking())
        {
            return;
        }
        hook.Close();
        dotted.gameObject.SetActive(false);
        // This only stages the rescue; ReadyHug moves the camera each frame and starts the real
        // hug.
        currentState = EntityState.readyHug;
        transform.eulerAngles = Vector3.zero;
        FlipX = false;
        transform.position = new Vector3(
            rescue.transform.position.x + 1f, rescue.transform.position.y + 0.05f);
        cameraDis = Vector2.Distance(gameScene.gameCamera.transform.position,
            rescue.transform.position);
    }
    void ReadyHug()
    {
        if (currentState == EntityState.readyHug)
        {
            // Re-pinned every frame to the left of the rescue target, overriding the right-side
            // spot set in Hug.
            transform.position = new Vector3(
            rescue.transform.position.x - 0.5f, rescue.transform.position.y + 0.1f);
            // The hug starts once the camera is zoomed in below size 2 and sits within 0.05 of the
            // target; position and rotation are then frozen.
            if (gameScene.gameCamera.orthographicSize < 2f 
                && Vector2.Distance(gameScene.gameCamera.transform.position,
                    rescue.transform.position) <= 0.05f)
            {
                currentState = EntityState.hug;
                rig.constraints =
                    RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY |
                    RigidbodyConstraints2D.FreezeRotation;
                rescue.PlayAni(EntityState.hug.ToString(), 1, null);
                SingletonObject<AudioController>.Ins.PlayGameEffect("hug", false, 1f);
                PlayAni(EntityState.hug.ToString(), 1, () => {
                });
                return;
            }
            // This step is cameraDis * deltaTime / 0.5, so the camera covers its starting distance
            // in about half a second: a distance of 6 at deltaTime 0.02 gives 0.24 per frame. The
            // zoom shrinks by 18.4 per second.
            float disSpeed = cameraDis / (0.5f / Time.deltaTime);
            float oSptrhoSpeed = 9.2f / (0.5f / Time.deltaTime);
            gameScene.gameCamera.transform.position =
               Vector3.MoveTowards(gameScene.gameCamera.transform.position,
               new Vector3(rescue.transform.position.x, rescue.transform.position.y, -1),
               disSpeed);
            if (gameScene.gameCamera.orthographicSize >= 2f)
            {
                gameScene.gameCamera.orthographicSize -= oSptrhoSpeed;
            }
        }
    }
    //鸡仔被救出体征 靠近目标
    public void HookHhrink(Vector3 pos, bool isfast)
    {
        // True only on the first call of a pull: it records the start, clears the roll and arrival
        // flags and plays the fly sound.
        if (isfast)
        {
            oriPos = new Vector3(transform.position.x, transform.position.y);
            isRoll = false;
            isMotionStop = false;
            SingletonObject<AudioController>.Ins.PlayGameEffect("fly", false, 1f);
        }
        // The absolute bearing from the target back to the start is 0 when the target lies
        // straight below and 180 when it lies straight above. Start (0,0) and target (5,0) give
        // 90, so a grounded player runs; target (0,5) gives 180, so it flies.
        float angle = Mathf.Abs(GetAngle(pos, oriPos));
        if (Vector3.Distance(transform.position, pos) > 1f)
        {
            targetPos = pos;
            if (isLand == true && angle <= 92)
            {
                Run();
            }
            else
            {
                Fly(angle);
            }
            return;
        }

        
        if (!isMotionStop)
        {
            // Arrival runs once per pull: a spark at the target, then gravity off and a zero
            // velocity so the player hangs there until HookUnlock.
            Collision(targetPos);
            isMotionStop = true;
            rig.gravityScale = 0f;
            rig.velocity = Vector2.zero;
            transform.eulerAngles = Vector3.zero;
            (BaseClass<ScenesManager>.Ins.scene as GameScene).Shock();
        }
    }
    //飞
    public void Fly(float speed)
    {
        // The angle doubles as the acceleration and is floored at 90, so currentSpeed grows by at
        // least 36 per second; an angle of 150 gives 60.
        speed = speed < 90f ? 90 : speed;
        currentSpeed += (speed / 2.5f) * Time.deltaTime;

        Vector3 direction = (targetPos - transform.position).normalized;
        // The horizontal speed is a fixed 40 along the direction, while the vertical speed builds
        // up through currentSpeed and is clamped to ±40.
        currentX = direction.x * 40;
        currentY = direction.y * currentSpeed;
        float max = 40f;
        if (currentY > max)
        {
            currentY = max;
        }
        else if (currentY < -max)
        {
            currentY = -max;

        }
        rig.velocity = new Vector2(currentX, currentY);
        // The rotation is the angle between the target direction and up, negated when the target
        // is to the right, so the sprite's top faces the target.
        float playerAngle =
                Vector2.Angle(targetPos - transform.position, Vector2.up);
        if (transform.position.x < targetPos.x)
        {
            playerAngle = -playerAngle;
        }
        transform.eulerAngles = new Vector3(0, 0, playerAngle);


        // The roll fires once per pull, after 5 units of travel and only when the angle exceeds
        // 120, which means the target is more than 30° above horizontal.
        if (Vector3.Distance(oriPos, transform.position) > 5
            && !isRoll && speed > 120)
        {
                isRoll = true;
            PlayAni(EntityState.roll.ToString(), 1, () => {
                PlayAni(EntityState.fly.ToString(), 0, null);
            });
        }

        // The fly animation starts only on entry, so it does not restart each frame and a running
        // roll can finish.
        if ((currentState != EntityState.fly
            && currentState != EntityState.roll))
        {
            PlayAni(EntityState.fly.ToString(), 0, null);
        }
        currentState = EntityState.fly;
    }
    //跑
    public void Run()
    {
        transform.eulerAngles = Vector3.zero;
        if (currentState != EntityState.run)
        {
            currentState = EntityState.run;
            PlayAni(EntityState.run.ToString(), 0, null);
        }

        //左右跑
        if ((transform.position - targetPos).x > 0)
        {
            runSpeed = -30f;
        }
        else
        {
            runSpeed = 30;
        }
        rig.velocity = new Vector2(runSpeed, 0);
    }

    //解除钩锁状态
    public void HookUnlock()
    {
        // currentSpeed is reset so that the next Fly accelerates from zero. States other than run
        // and fly only get gravity back.
        rig.gravityScale = 5f;
        rig.AddForce(Vector2.down);
        currentSpeed = 0;

        if (currentState == EntityState.run)
        {
            Brake();
            return;
        }
        else if (currentState == EntityState.fly)
        {
            Drop();
        }

    }
    //制动
    public void Brake()
    {
        transform.eulerAngles = Vector3.zero;
        currentState = EntityState.runInertia;
        // A run of 10 units to the right decelerates at 60 per second and drops from 30 to below 1
        // in about 0.48 s. Leftward runs give a negative offset and therefore a harder
        // deceleration.
        runOffset = transform.position.x - oriPos.x;

    }
    //下落
    public void Drop()
    {
        if (!isMotionStop)
        {
            // Without an arrival, the player is launched in proportion to the distance moved from
            // the start: a move of (4,2) gives a velocity of (6,4).
            Vector2 offset = transform.position - oriPos;
            rig.velocity = new Vector2(offset.x*1.5f, offset.y*2f);
        }
        currentY = 0;
        currentX = 0;
        transform.eulerAngles = Vector3.zero;
        // Inertia ignores flyInertia; the stall check in CheckVelocity ends it once the player
        // stops moving.
        currentState = EntityState.flyInertia;
    }
    #endregion

    //停止移动行为
    public void StopMove()
    {
        // These states are left alone so that a stall cannot cancel aiming, a rescue or a death.
        if (currentState == EntityState.idle
            || currentState == EntityState.hook
            || currentState == EntityState.hug
            || currentState == EntityState.readyHug
            || currentState == EntityState.death)
            return;
        transform.eulerAngles = Vector3.zero;
        Idle();
        rig.velocity = Vector2.zero;
    }
    //销毁实体
    public void Destory()
    {
        // The dotted line and the hook were instantiated with no parent, so they are destroyed
        // separately from this object.
        if (dotted != null)
        {
            GameObject.Destroy(dotted.gameObject);
        }
        if (hook != null)
        {
            GameObject.Destroy(hook.gameObject);
        }
        GameObject.Destroy(gameObject);
    }
    protected override void UpdateMe()
    {
        // The smear reads the velocity sample from the previous CheckVelocity call.
        base.UpdateMe();
        UpdateSmear();
        ReadyHug();
        Inertia();
        CheckVelocity();
    }
    void Inertia()
    {
        // isLand is recomputed each frame from the contacts recorded by the collision callbacks.
        isLand = colls != null && colls.Count > 0 ? true : false;
        if (currentState == EntityState.runInertia)
        {
            if (isLand)
            {
                // runSpeed is moved toward zero until it lies within ±1, then StopMove; losing the
                // ground stops the player at once.
                if (runSpeed > 1f)
                {
                    runSpeed -= (70 - runOffset) * Time.deltaTime;
                    rig.velocity = new Vector2(runSpeed, 0);
                    return;
                }
                else if (runSpeed < -1f)
                {
                    runSpeed += (70 - runOffset) * Time.deltaTime;
                    rig.velocity = new Vector2(runSpeed, 0);
                    return;
                }
                StopMove();
            }
            else
            {
                StopMove();
            }
        }
    }

    private float checktime;
    private Vector3 lastpos;
    private float velocity;
    private float currentSpeed;
    private float currentX;
    private float currentY;
    void CheckVelocity()
    {
        // Samples every 0.1 s. velocity is the squared distance moved since the last sample, not a
        // speed, and only an exact zero triggers StopMove.
        if (Time.time - checktime > 0.1f)
        {
            checktime = Time.time;
            velocity = (transform.position - lastpos).sqrMagnitude;
            if (velocity == 0)
            {
                StopMove();
            }
            lastpos = transform.position;
        }
    }
    void UpdateSmear()
    {
        // A smear is spawned every 0.05 s while the last sample showed movement.
        if (velocity != 0)
        {
            smearTimer += Time.deltaTime;
            if (smearTimer > 0.05f)
            {
                smearTimer = 0f;
                EntityBase smear = null ;
                if (smearS != null && smearS.Count > 0)
                {
                    foreach (EntityBase s in smearS)
                    {
                        if (s.gameObject.activeSelf == false)
                        {
                            smear = s;
                            break;
                        }
                    }
                }
                if (smear == null)
                {
                    smear = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Skill/smear")).AddComponent<EntityBase>();
                    smearS.Add(smear);
                }
                smear.gameObject.SetActive(true);
                smear.transform.position = new Vector3(transform.position.x, transform.position.y);
                float playerAngle =
                                               Vector2.Angle(targetPos - transform.position, Vector2.up);
                if (transform.position.x < targetPos.x)//相对坐标
                {
                    playerAngle = -playerAngle;
                }
                // Turned 90° clockwise from the player's facing toward the target.
                smear.transform.eulerAngles = new Vector3(0, 0, playerAngle - 90);
                // After one random action the smear hides itself, which returns it to the pool.
                smear.PlayAni(smear.RandomGetAction(), 1, () =>
                {
                    smear.gameObject.SetActive(false);
                });
            }
        }
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!colls.Contains(collision.gameObject.name))
        {
            // Only the first contact counts, and it counts as ground only if it lies below the
            // transform's y minus half the collider height.
            if ((transform.position.y - coll.bounds.size.y / 2f) >
                collision.contacts[0].point.y)
            {
                colls.Add(collision.gameObject.name);
            }
        }
        // Names containing "wall", except "movewall", are recorded and get a spark at the contact
        // point.
        if (collision.gameObject.name.Contains("wall")
            && !collision.gameObject.name.Contains("movewall"))
        {
            walls.Add(collision.gameObject);
            Collision(collision.contacts[0].point);
        }
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        // Exit removes the name whatever the contact side, which can clear isLand.
        if (colls.Contains(collision.gameObject.name))
        {
            colls.Remove(collision.gameObject.name);
        }
        if (walls.Contains(collision.gameObject))
        {
            walls.Remove(collision.gameObject);
        }
    }

    List<EntityBase> sparks = new List<EntityBase>();
    /// <summary>
    /// Plays the land sound and shows a pooled spark at pos, which hides itself after one play.
    /// </summary>
    void Collision(Vector2 pos)
    {
        SingletonObject<AudioController>.Ins.PlayGameEffect("land", false, 1f);
        EntityBase spark = null;
        foreach (EntityBase s in sparks)
        {
            if (s.gameObject.activeSelf == false)
            {
                spark = s;
                break;
            }
        }
        if (spark == null)
        {
            GameObject sparkPrefabs =
                Resources.Load<GameObject>("Prefabs/Skill/spark");
            spark = GameObject.Instantiate(sparkPrefabs).AddComponent<EntityBase>();
            sparks.Add(spark);
        }
        spark.gameObject.SetActive(true);
        spark.transform.position = pos;
        spark.PlayAni("action", 1, () => {
            spark.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// These three states block Hook, Death and Hug, and StopMove skips them as well.
    /// </summary>
    public bool IsLocking()
    {
        return currentState == EntityState.death ||
            currentState == EntityState.readyHug ||
            currentState == EntityState.hug;
    }


    int GetStarStatus(int id, float value)
    {
        return 0;
    }
    /// <summary>
    /// 求得角度
    /// </summary>
    float GetAngle(Vector3 a, Vector3 b)
    {
        // Returns the bearing of b from a in degrees, clockwise from +y, between -180 and 180:
        // offsets (1,1) give 45, (1,-1) give 135, (-1,-1) give -135 and (-1,1) give -45. Offsets
        // on an axis return fixed values.
        b.x -= a.x;
        b.y -= a.y;
        float add = 0;
        if (b.x == 0 && b.y == 0) { return 0f; }
        else if (b.x > 0 && b.y > 0) { add = 0; }
        else if (b.x > 0 && b.y == 0) { return 90f; }
        else if (b.x > 0 && b.y < 0) { add = 180f; }
        else if (b.x == 0 && b.y < 0) { return 180f; }
        else if (b.x < 0 && b.y < 0) { add = -180f; }
        else if (b.x < 0 && b.y == 0) { return -90f; }
        else if (b.x < 0 && b.y > 0) { add = 0; }
        return Mathf.Atan(b.x / b.y) * Mathf.Rad2Deg + add;
    }
}
