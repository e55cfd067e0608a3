/*
 * A ball that plays an intro animation, then loops its operation animation and starts falling
 * under gravity. On each collision it turns off gravity, kills the current player entity if the
 * object hit is tagged player, and picks a point to bounce to. Update moves the ball toward that
 * point at speed, only inside an unpaused GameScene. On arrival it turns gravity back on, so the
 * cycle repeats.
 */
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class Thunderball : OriganBase
{
    private float Intensity; //雷球强度
    public float speed; //移动速度
    private EntityBase entity = null;
    private Rigidbody2D rig = null;

    private Vector3 targetPos;
    private bool isMove = false;

    private void Start()
    {
        entity = gameObject.AddComponent<EntityBase>();
        rig = gameObject.GetComponent<Rigidbody2D>();
        SingletonObject<AudioController>.Ins.PlayGameEffect("thunderball");
        entity.PlayAni("action", 1, () =>
        {
            entity.PlayAni("operation", 0);
            rig.gravityScale = 1;
        });
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        rig.gravityScale = 0;
        isMove = true;
        Vector3 hitPoint = collision.contacts[0].point;
        float x;
        if (transform.position.x > hitPoint.x)
        {
            // The integer range gives an offset of 5 to 29 on the ball's own side. A ball at x =
            // 10 hitting at x = 8 aims for 13 to 37.
            x = hitPoint.x + Random.Range(5, 30);
            
        }
        else
        {
            x = hitPoint.x - Random.Range(5, 30);
        }
        float y;
        if (transform.position.y > hitPoint.y)
        {
            // The bounce goes up 10 to 49 when the ball is above the contact point, and down 10 to
            // 29 otherwise.
            y = hitPoint.y + Random.Range(10, 50);
        }
        else
        {
            y = hitPoint.y - Random.Range(10, 30);
        }
        targetPos = new Vector3(x, y);

        if (collision.gameObject.tag == "player")
        {
            BaseClass<PlayerManager>.Ins.Player.CurrentEntity.Death();
        }
    }

    private void Update()
    {
        if (BaseClass<ScenesManager>.Ins.scene is GameScene)
        {
            if (isMove && !(BaseClass<ScenesManager>.Ins.scene as GameScene).IsPause)
            {
                // Within 0.1 the ball counts as arrived, and gravity takes over again.
                if (Vector3.Distance(transform.position, targetPos) > 0.1f)
                {
                    transform.position = Vector3.MoveTowards(transform.position, targetPos, speed * Time.deltaTime);
                }
                else
                {
                    isMove = false;
                    rig.gravityScale = 1f;
                }
            }
        }
    }
}
