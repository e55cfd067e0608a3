using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    // Stands in for Main's per-frame APP.Ins.Update().
    class AppTicker : MonoBehaviour
    {
        void Update() { APP.Ins.Update(); }
    }

    /// <summary>
    /// Advances the engine n frames; with the default 0.25 s step, four frames cover one timer
    /// interval of 1000.
    /// </summary>
    static void Frames(int n, float dt = 0.25f)
    {
        for (int i = 0; i < n; i++) Engine.Frame(dt);
    }

    // HTTP continuations reach the main thread through EventDef.Callback and GameController.
    [Fact]
    public void EventFromWorkerThreadIsDeliveredNextFrameToEveryHandler()
    {
        Engine.Reset();
        new GameController();
        List<int> seen = new List<int>();
        EventHandler other = new EventHandler();
        other.Handler = (ev, le) => seen.Add(Environment.CurrentManagedThreadId);
        other.RegisterEvent(EventDef.Callback);
        Action action = () => seen.Add(Environment.CurrentManagedThreadId);

        // Join makes the push finish before the check, so the empty list shows that delivery waits
        // for a frame.
        Thread worker = new Thread(() => EventMgrHelper.Ins.PushEventEx(EventDef.Callback, action));
        worker.Start();
        worker.Join();
        Assert.Empty(seen);

        // The registered handler and the pushed action each run once, and both run on the test
        // thread.
        Engine.Frame(0.02f);
        Assert.Equal(new[] { Environment.CurrentManagedThreadId, Environment.CurrentManagedThreadId }, seen);
        Engine.Frame(0.02f);
        Assert.Equal(2, seen.Count);
    }

    // The countdown pattern of UICommonPromptView: a repeating timer that kills itself.
    [Fact]
    public void RepeatingTimerFiresEveryIntervalUntilKilled()
    {
        Engine.Reset();
        new GameObject("ticker").AddComponent<AppTicker>();
        int count = 0;
        TimerManager.Ins.SetTimer(TimerID.InquireFriends, 1000, () =>
        {
            count++;
            if (count == 2) TimerManager.Ins.KillTimer(TimerID.InquireFriends);
        });
        // At 0.25 s per frame, 0.75 s fires nothing and the fourth frame reaches 1 s and fires. At
        // 2 s the second call fires and kills the timer, so eight more frames add nothing.
        Frames(3);
        Assert.Equal(0, count);
        Frames(1);
        Assert.Equal(1, count);
        Frames(4);
        Assert.Equal(2, count);
        Frames(8);
        Assert.Equal(2, count);
    }

    [Fact]
    public void BigNumbersAndDurationsAreFormatted()
    {
        Assert.Equal("999", StrUtils.BigFormat(999));
        Assert.Equal("12.34K", StrUtils.BigFormat(12345));
        Assert.Equal("-1.00M", StrUtils.BigFormat(-1000000));
        Assert.Equal("1.50aa", StrUtils.BigFormat(BigInteger.Pow(10, 15) * 15 / 10));
        // 3725 s is 1 h 2 min 5 s, and 200 s is 3 min 20 s.
        Assert.Equal("01:02:05", StrUtils.formatDuring(3725));
        Assert.Equal("00:00:00", StrUtils.formatDuring(0));
        Assert.Equal("03:20", StrUtils.formatDuringHS(200));
    }
}
