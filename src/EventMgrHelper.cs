using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 事件中心。PushEvent/PushEventEx may be called from any thread (HTTP and RPC callbacks); the
/// events are queued and delivered on the main thread in Update, one frame later, to every
/// handler registered for that event.
/// </summary>
public class EventMgrHelper : SingletonObject<EventMgrHelper>
{
    private readonly Dictionary<EventDef, List<EventHandler>> handlers = new Dictionary<EventDef, List<EventHandler>>();
    private readonly Queue<KeyValuePair<EventDef, LogicEvent>> events = new Queue<KeyValuePair<EventDef, LogicEvent>>();

    public void RegisterEventHandler(EventDef ev, EventHandler handler)
    {
        lock (handlers)
        {
            List<EventHandler> list;
            if (!handlers.TryGetValue(ev, out list))
            {
                list = new List<EventHandler>();
                handlers.Add(ev, list);
            }
            if (!list.Contains(handler))
            {
                list.Add(handler);
            }
        }
    }

    public void UnRegisterEventHandler(EventDef ev, EventHandler handler)
    {
        lock (handlers)
        {
            List<EventHandler> list;
            if (handlers.TryGetValue(ev, out list))
            {
                list.Remove(handler);
            }
        }
    }

    /// <summary>
    /// intParam1, boolParam and the floats are taken as callers pass them; no handler reads them.
    /// </summary>
    public void PushEvent(EventDef ev, int intParam0 = -1, int intParam1 = -1, string strParam0 = "", string strParam1 = "", bool boolParam = false, float floatParam0 = -1, float floatParam1 = -1)
    {
        LogicEvent le = new LogicEvent();
        le.IntParam0 = intParam0;
        le.StrParam0 = strParam0;
        le.StrParam1 = strParam1;
        Push(ev, le);
    }

    public void PushEventEx(EventDef ev, object obj0, object obj1 = null)
    {
        LogicEvent le = new LogicEvent();
        le.Object0 = obj0;
        le.Object1 = obj1;
        Push(ev, le);
    }

    private void Push(EventDef ev, LogicEvent le)
    {
        lock (events)
        {
            events.Enqueue(new KeyValuePair<EventDef, LogicEvent>(ev, le));
        }
    }

    /// <summary>
    /// Delivers the events queued before this frame; those pushed by a handler wait for the next
    /// frame. A handler that throws is logged and the others still get the event.
    /// </summary>
    private void Update()
    {
        KeyValuePair<EventDef, LogicEvent>[] queued;
        lock (events)
        {
            queued = events.ToArray();
            events.Clear();
        }
        foreach (KeyValuePair<EventDef, LogicEvent> e in queued)
        {
            EventHandler[] list;
            lock (handlers)
            {
                List<EventHandler> registered;
                if (!handlers.TryGetValue(e.Key, out registered))
                {
                    continue;
                }
                list = registered.ToArray();
            }
            foreach (EventHandler handler in list)
            {
                try
                {
                    handler.HandleEvent(e.Key, e.Value);
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
