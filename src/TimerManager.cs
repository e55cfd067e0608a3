using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void _OnTimer();

/// <summary>
/// 定时器，间隔单位毫秒，按 Clock 的游戏时间计时，在 APP.Update 里触发。
/// SetTimer repeats until KillTimer; setting an id that runs replaces it. SetOnceTimer fires once.
/// Callbacks may set or kill timers, their own included; one that throws is logged.
/// </summary>
public class TimerManager : BaseClass<TimerManager>
{
    private class Timer
    {
        public TimerID? id;
        public int interval;
        public double due;
        public _OnTimer callback;
        public bool killed;
    }

    private readonly List<Timer> timers = new List<Timer>();

    public void SetTimer(TimerID id, int interval, _OnTimer callback)
    {
        lock (timers)
        {
            KillTimer(id);
            Add(id, interval, callback);
        }
    }

    public void SetOnceTimer(int interval, _OnTimer callback)
    {
        lock (timers)
        {
            Add(null, interval, callback);
        }
    }

    public void KillTimer(TimerID id)
    {
        lock (timers)
        {
            foreach (Timer timer in timers)
            {
                if (timer.id == id)
                {
                    timer.killed = true;
                }
            }
            timers.RemoveAll(t => t.killed);
        }
    }

    private void Add(TimerID? id, int interval, _OnTimer callback)
    {
        Timer timer = new Timer();
        timer.id = id;
        timer.interval = interval;
        timer.due = Clock.Ins.Now + interval;
        timer.callback = callback;
        timers.Add(timer);
    }

    /// <summary>
    /// Fires each due timer; a repeating timer behind by several intervals fires once for each.
    /// </summary>
    public void Update()
    {
        Timer[] list;
        lock (timers)
        {
            list = timers.ToArray();
        }
        double now = Clock.Ins.Now;
        foreach (Timer timer in list)
        {
            while (!timer.killed && timer.due <= now)
            {
                if (timer.id == null)
                {
                    // 一次性定时器触发后移除
                    timer.killed = true;
                }
                timer.due += timer.interval;
                try
                {
                    timer.callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (timer.interval <= 0)
                {
                    break;
                }
            }
        }
        lock (timers)
        {
            timers.RemoveAll(t => t.killed);
        }
    }
}
