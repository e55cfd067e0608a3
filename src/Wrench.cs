/*
 * Reacts once to a hook entering its trigger. It stops the hook, makes it follow the baoshi_1
 * object found under the wrench child in Start, and picks a left or right animation from its own z
 * rotation and the side the hook is on. The callback given to PlayAni then switches to the
 * matching operation animation, disconnects the laser if one is set and turns off this capsule
 * collider. Start adds the EntityBase that plays the animations.
 */
using UnityEngine;

public class Wrench : OriganBase
{
    public Laser laser = null; //激光
    private EntityBase entity = null;
    private bool isAction = false;
    private GameObject baoshi_1 = null;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // isAction is set before the angle check, so every later hook is ignored, even when no
        // animation played.
        if (isAction) return;
        if (collision.gameObject.tag == "hook")
        {
            isAction = true;
            collision.transform.GetComponent<Hook>().isMove = false;
            collision.transform.GetComponent<Hook>().Follow = baoshi_1;
            // eulerAngles.z is rebuilt from the rotation and may be a little off (90.00001), so it is
            // rounded to whole degrees. Only these four values pick an animation. The hook is stopped
            // regardless of the angle.
            int angle = Mathf.RoundToInt(transform.eulerAngles.z) % 360;
            // At 0 degrees, a hook with a smaller x than the wrench picks the left pair.
            if (angle == 0)
            {
                if (collision.transform.position.x < transform.position.x)
                {
                    entity.PlayAni("action_left", 1, () =>
                    {
                        entity.PlayAni("operation_left", 0);
                        if (laser != null) laser.Disconnect();
                        gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
                    });
                }
                else
                {
                    entity.PlayAni("action_right", 1, () =>
                    {
                        entity.PlayAni("operation_right", 0);
                        if (laser != null) laser.Disconnect();
                        gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
                    });
                }
            }
            else if (angle == 90)
            {
                if (collision.transform.position.y < transform.position.y)
                {
                    entity.PlayAni("action_left", 1, () =>
                    {
                        entity.PlayAni("operation_left", 0);
                        if (laser != null) laser.Disconnect();
                        gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
                    });
                }
                else
                {
                    entity.PlayAni("action_right", 1, () =>
                    {
                        entity.PlayAni("operation_right", 0);
                        if (laser != null) laser.Disconnect();
                        gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
                    });
                }
            }
            else if (angle == 180)
            {
                if (collision.transform.position.x < transform.position.x)
                {
                    entity.PlayAni("action_right", 1, () =>
                    {
                        entity.PlayAni("operation_right", 0);
                        if (laser != null) laser.Disconnect();
                        gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
                    });
                }
                else
                {
                    entity.PlayAni("action_left", 1, () =>
                    {
                        entity.PlayAni("operation_left", 0);
                        if (laser != null) laser.Disconnect();
                        gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
                    });
                }
            }
            else if (angle == 270)
            {
                if (collision.transform.position.y > transform.position.y)
                {
                    entity.PlayAni("action_left", 1, () =>
                    {
                        entity.PlayAni("operation_left", 0);
                        if (laser != null) laser.Disconnect();
                        gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
                    });
                }
                else
                {
                    entity.PlayAni("action_right", 1, () =>
                    {
                        entity.PlayAni("operation_right", 0);
                        if (laser != null) laser.Disconnect();
                        gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
                    });
                }
            }
        }
    }
    void Start()
    {
        entity = gameObject.AddComponent<EntityBase>();
        // Both Find calls must succeed, or Start throws and baoshi_1 stays null.
        baoshi_1 = transform.Find("wrench").transform.Find("baoshi_1").gameObject;
    }

    void Update()
    {

    }
}
