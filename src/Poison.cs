/*
 * Kills the current player entity after it stays in this trigger for Lethality seconds. Entering
 * shows the poison progress bar, resets timer and loops the beat sound. Update adds frame time and
 * refreshes the bar until timer reaches Lethality, then calls Death, closes the bar and stops the
 * sound. Leaving resets timer and stops the sound.
 */
using UnityEngine;

public class Poison : OriganBase
{
    public float Lethality = 3f; //致死时间
    private bool isEnter = false;
    private float timer = 0;
    private bool isDeath = false;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The tag only gates the response. Every effect goes to PlayerManager's CurrentEntity, not
        // to the colliding object.
        if (collision.gameObject.tag == "player")
        {
            BaseClass<PlayerManager>.Ins.Player.CurrentEntity.ShowProgressbar("poison-death");
            isEnter = true;
            timer = 0;
            SingletonObject<AudioController>.Ins.PlayGameEffect("beat", true);
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "player")
        {
            BaseClass<PlayerManager>.Ins.Player.CurrentEntity.ShowProgressbar("poison-death");
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "player")
        {
            BaseClass<PlayerManager>.Ins.Player.CurrentEntity.CloseProgressbar();
            isEnter = false;
            timer = 0;
            SingletonObject<AudioController>.Ins.StopGameEffect("beat");
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (isEnter)
        {
            // Once the entity is dead, this stops the sound and freezes timer.
            if (BaseClass<PlayerManager>.Ins.Player.CurrentEntity.currentState == EntityState.death)
            {
                SingletonObject<AudioController>.Ins.StopGameEffect("beat");
                return;
            }
            // With Lethality 3 at 60 fps, about 180 frames pass before Death.
            if (timer < Lethality)
            {
                timer += Time.deltaTime;
                BaseClass<PlayerManager>.Ins.Player.CurrentEntity.UpdateProgressbar(Lethality, timer);
            }
            else
            {
                // timer resets while isEnter stays true, so counting restarts next frame unless
                // the entity's state reads death.
                BaseClass<PlayerManager>.Ins.Player.CurrentEntity.Death();
                BaseClass<PlayerManager>.Ins.Player.CurrentEntity.CloseProgressbar();
                SingletonObject<AudioController>.Ins.StopGameEffect("beat");
                timer = 0;
            }
        }
    }
}
