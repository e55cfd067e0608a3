/*
 * Forwards events from EventMgrHelper to a delegate. RegisterEvent subscribes this object for one
 * event, and HandleEvent calls the delegate set through Handler, doing nothing if none is set.
 */
using UnityEngine;

public class EventHandler {
    public delegate void _HandleEvent(EventDef ev, LogicEvent le);

   	// 注册侦听函数
    public void RegisterEvent(EventDef ev) {
        SingletonObject<EventMgrHelper>.Ins.RegisterEventHandler(ev, this);
    }

    // 反注册侦听函数
    public void UnRegisterEvent(EventDef ev) {
        SingletonObject<EventMgrHelper>.Ins.UnRegisterEventHandler(ev, this);
    }

    private _HandleEvent mhandler;

    // 侦听事件
    public virtual void HandleEvent(EventDef ev, LogicEvent le) {
    	if(mhandler!=null){
    		mhandler(ev, le);
    	}
    }
    public _HandleEvent Handler{
		set{
			mhandler= value;
		}
	}
}
