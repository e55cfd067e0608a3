/*
 * Drives a 2D grappling hook. Shoot aims along the owner's dotted direction and fires the hook.
 * Update moves the hook to its target, and once it arrives, pulls the owner toward it, follows a
 * hooked object or reels itself in. Regress clears the hooked state so that Update brings the hook
 * back to the owner and hides it. The rope is redrawn every frame from pooled segments parented
 * under a separate rope object, which Start creates.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Hook : MonoBehaviour
{
    public PlayerEntity own;
    private bool isFirstFrame = true;
    private float speed = 200;
    private Vector3 targetPos;
    public bool isEmission;
    private bool isArrive;
    public GameObject Draggable;
    public GameObject Follow;
    public bool isMove=true;
    private CircleCollider2D gouzi;
    public string imgRes;
    public string hookImg;
    private float spacing = 0.4f;
    private List<GameObject> points = new List<GameObject>();
    public DottedLine dotted;
    private GameObject group;
    private GameObject linePar;
    private GameObject line;
    private EntityBase soot;
    public void Sight()
    {
        // The dotted direction is in the owner's local space, so it is turned into world space
        // before the raycast.
        Vector3 direction = own.transform.TransformDirection(dotted.currentDir);
        // Mask value 1 selects only layer 0, so the ray ignores every other layer.
        LayerMask lay = 1;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, 1000f, lay);
        targetPos = hit.point;
    }

    public void Close()
    {
        gameObject.SetActive(false);
        linePar.gameObject.SetActive(false);
    }

    void Start()
    {
        var prefab = Resources.Load<GameObject>("Prefabs/Skill/solidline_new");
        linePar = Object.Instantiate(prefab);
        group = linePar.transform.Find("group").gameObject;
        line = group.transform.Find("line").gameObject;
        Sprite sprite = BaseClass<ResourceLoader>.Ins.Load<Sprite>("Texture/Line/" + imgRes);
        if (sprite != null)
        {
            line.GetComponent<SpriteRenderer>().sprite = sprite;
        }
        else
        {
            Debug.LogError("Hook SetTargetPos Load error! " + imgRes);
        }
        sprite = BaseClass<ResourceLoader>.Ins.Load<Sprite>("Texture/Hook/" + hookImg);
        if (sprite != null)
        {
            transform.GetComponent<SpriteRenderer>().sprite = sprite;
        }
        else
        {
            Debug.LogError("Hook SetTargetPos Load error! " + hookImg);
        }
        gouzi = GetComponent<CircleCollider2D>();
        soot = transform.Find("soot").gameObject.AddComponent<EntityBase>();
        soot.gameObject.SetActive(false);
        // Start hides the hook and the rope once they are built, and they stay hidden until Shoot
        // shows them.
        gameObject.SetActive(false);
        linePar.gameObject.SetActive(false);

    }
    public void Shoot()
    {
        // A locked owner cannot fire. Update also skips all work while the owner is locked.
        if (own.IsLocking())
            return;
        SingletonObject<AudioController>.Ins.PlayGameEffect("rays", false);
        gouzi.enabled = true;
        isEmission = true;
        isArrive = false;
        gameObject.SetActive(true);
        linePar.gameObject.SetActive(true);
        transform.position = own.transform.position;
        linePar.transform.position = own.transform.position;
        Sight();
        // Vector2.Angle gives an unsigned angle from 0 to 180. It is negated for targets on the
        // right because a positive z rotation turns the up vector to the left. For example, a
        // target straight to the right gives 90, which becomes -90.
        float rotateAngle = Vector2.Angle(targetPos - transform.position, Vector2.up);
        if (transform.position.x < targetPos.x)
        {
            rotateAngle = -rotateAngle;
        }
        transform.eulerAngles = new Vector3(0, 0, rotateAngle);
    }
    public void Regress()
    {
        // isFirstFrame is reset so that the next arrival passes true to HookHhrink again.
        isFirstFrame = true;
        gouzi.enabled = false;
        isEmission = false;
        Follow = null;
        own.HookUnlock();
        Draggable = null;
        isMove = true;
        soot.gameObject.SetActive(false);
    }
    void UpdateLine()
    {
        linePar.transform.position = own.transform.position;
        // The segment count comes from the owner-to-hook distance divided by 0.4. A distance of
        // 2.0 gives 5 segments, placed at local y 0, 0.4, 0.8, 1.2 and 1.6.
        var num = (int)(Vector3.Distance(linePar.transform.position, transform.position) / spacing); ;
        // Segments are only ever added, never destroyed. Segments beyond num are kept inactive, so
        // a shorter rope reuses the same objects.
        if (num > points.Count)
        {
            var missing = num - points.Count;
            for (int i = 0; i < missing; i++)
            {
                var obj = Object.Instantiate(line);
                points.Add(obj);
                obj.transform.parent = group.transform;
            }
        }
        for (var i = 0; i < points.Count; i++)
        {
            points[i].transform.localPosition = new Vector3(0, i * spacing, 0);
            points[i].gameObject.SetActive(i < num);
            points[i].transform.localRotation = Quaternion.identity;
        }
        float rotateAngle = Vector2.Angle(targetPos - linePar.transform.position, Vector2.up);
        if (linePar.transform.position.x < targetPos.x)
        {
            rotateAngle = -rotateAngle;
        }
        group.transform.eulerAngles = new Vector3(0, 0, rotateAngle);
    }
    void Update()
    {
        if (own.IsLocking())
            return;
        UpdateLine();
        if (isEmission)
        {
            // The hook counts as arrived once it is within 0.01 of the target, or as soon as
            // something is hooked as Draggable or Follow.
            if (Vector3.Distance(transform.position, targetPos) > 0.01f
            && Draggable == null && Follow == null)
            {
                transform.position = Vector3.MoveTowards(transform.position, targetPos, speed * Time.deltaTime);
            }
            else
            {
                // The screen shake and the soot animation play only on the first arrived frame
                // after each Shoot.
                if (!isArrive)
                {
                    (BaseClass<ScenesManager>.Ins.scene as GameScene).Shock();
                    soot.gameObject.SetActive(true);
                    soot.PlayAni("action", 1, () =>
                    {
                        soot.gameObject.SetActive(false);
                    });
                }
                isArrive = true;
                if (isMove)
                {
                    own.HookHhrink(transform.position, isFirstFrame);
                }
                else
                {
                    own.StopMove();
                }
                isFirstFrame = false;
                if (Follow != null)
                {
                    // A followed object drags the hook along at 10 units per second. A Draggable
                    // pulls the hook back toward the owner at the same speed.
                    transform.position = Vector3.MoveTowards(transform.position, Follow.transform.position, 10f * Time.deltaTime);
                }
                if (Draggable != null)
                {
                    transform.position = Vector3.MoveTowards(transform.position, own.transform.position, 10f * Time.deltaTime);
                }

            }
        }
        else
        {
            // After Regress, the hook flies back at full speed and is hidden within 0.1 of the
            // owner.
            if (Vector3.Distance(transform.position, own.transform.position) > 0.1f)
            {
                transform.position = Vector3.MoveTowards(transform.position, own.transform.position, speed * Time.deltaTime);
            }
            else
            {
                Close();
            }
        }
    }
}
