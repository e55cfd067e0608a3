/*
 * Declares a min/max float pair and a controller that, when constructed, creates the turntable
 * popup view and registers it with the view manager; its event handling only defers to the base
 * class.
 */
using DG.Tweening;
using Torbedex.Net;
using System.Numerics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TurnTableProb
{
    public float min, max;

    public TurnTableProb(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}

public class UITurntableViewController : BaseController
{
    private UITurntableView turntableView;
    public UITurntableViewController()
    {
        turntableView = new UITurntableView(this, LayoutUI.Popup, ViewDef.UITurntableView);
        ViewManager.Ins.register(ViewDef.UITurntableView, turntableView);

    }
    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);
    }
}
