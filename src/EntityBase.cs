/*
 * Times a named animation on the entity. PlayAni stores the name, loop count and callback. Each
 * frame, UpdateMe adds deltaTime until loop times aniLength has passed, then clears the count and
 * runs the callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 动画实体：按名字播放动画，播完指定次数后回调
/// </summary>
public class EntityBase : MonoBehaviour
{
    public EntityType type;
    public float aniLength = 0.5f; //一遍动画的时长（秒）
    public List<string> actions = new List<string> { "action" }; //可随机播放的动画
    private string aniName; //当前动画
    private int aniLoop; //播放遍数，不大于0为循环
    private float aniTimer;
    private Action aniCallback;
    private bool flipX;

    public bool FlipX
    {
        get { return flipX; }
        set
        {
            flipX = value;
            Vector3 scale = transform.localScale;
            // Only the sign of the X scale changes, so the size is kept, and setting true twice
            // stays mirrored.
            scale.x = value ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
    }

    /// <summary>
    /// 播放动画，播完 loop 遍后回调；loop 不大于0时循环播放，不回调
    /// </summary>
    public void PlayAni(string aniName, int loop, Action callback = null)
    {
        this.aniName = aniName;
        aniLoop = loop;
        aniTimer = 0;
        aniCallback = callback;
    }

    /// <summary>
    /// 随机取一个动画名
    /// </summary>
    public string RandomGetAction()
    {
        // The integer Range excludes its maximum, so every listed action can be picked, and the
        // list must not be empty.
        return actions[UnityEngine.Random.Range(0, actions.Count)];
    }

    protected void Update()
    {
        UpdateMe();
    }

    protected virtual void UpdateMe()
    {
        if (aniName == null || aniLoop <= 0)
        {
            return;
        }
        aniTimer += Time.deltaTime;
        // With aniLength 0.5 and loop 3, the callback fires once 1.5 seconds of frames have
        // passed.
        if (aniTimer < aniLength * aniLoop)
        {
            return;
        }
        //播完停在最后一帧，回调里可以接着播放别的动画
        Action callback = aniCallback;
        // Clearing the count and callback before the call stops a second call, and a PlayAni made
        // inside the callback is not undone.
        aniLoop = 0;
        aniCallback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
