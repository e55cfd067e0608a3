/*
 * A 2D rescue target that faces the current player entity and triggers its Hug. This happens on
 * touch or within 1.5 units, and only while the entity is in neither hug nor readyHug.
 */
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 救援物体
/// </summary>
public class RescueEntity : EntityBase
{
    /// <summary>
    /// 持有者
    /// </summary>
    private PlayerEntity own;

    private bool isHug;

    private Rigidbody2D rig;

    private void Start()
    {
        // Start must run before a hug, because the hug paths freeze this Rigidbody2D.
        rig = this.GetComponent<Rigidbody2D>();
    }

    public void Idle()
    {
        PlayAni(EntityState.idle.ToString(), -1);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // This trigger path checks only the entity's state, not isHug.
        if (collision.gameObject.tag == "player" && PlayerManager.Ins.Player.CurrentEntity.currentState!=EntityState.hug&& PlayerManager.Ins.Player.CurrentEntity.currentState != EntityState.readyHug)
        {
            isHug = true;
            rig.constraints = RigidbodyConstraints2D.FreezeAll;
            PlayerManager.Ins.Player.CurrentEntity.Hug();
        }
    }


    protected override void UpdateMe()
    {
        base.UpdateMe();
        // The owner is fetched lazily each frame until the player has a current entity.
        if (own==null)
        {
            own = PlayerManager.Ins.Player.CurrentEntity;
        }

        if (own != null)
        {
            // Faces the owner: flipped when the owner is to the right.
            if(own.transform.position.x>this.transform.position.x)
            {
                FlipX = true;
            }
            else
            {
                FlipX = false;
            }
        }
        // isHug makes this distance path fire only once.
        if (!isHug &&  own != null && Vector3.Distance(own.transform.position, this.transform.position) < 1.5f&& PlayerManager.Ins.Player.CurrentEntity.currentState!=EntityState.hug && PlayerManager.Ins.Player.CurrentEntity.currentState != EntityState.readyHug)
        {

            isHug = true;

            rig.constraints = RigidbodyConstraints2D.FreezeAll;

            PlayerManager.Ins.Player.CurrentEntity.Hug();

        }

    }
}
