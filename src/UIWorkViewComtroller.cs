/*
 * Controller that creates the work view on the main layer, registers it, and subscribes to
 * UpdateWork and ScaleTime. Either event refreshes the work list and then restarts the countdown
 * timer, in that order.
 */
using UnityEngine;

public class UIWorkViewComtroller : BaseController
{
    private UIWorkView workview;
    public UIWorkViewComtroller()
    {
        workview = new UIWorkView(this, LayoutUI.Main, ViewDef.UIWorkView);
        ViewManager.Ins.register(ViewDef.UIWorkView, workview);

        RegisterEvent(EventDef.UpdateWork);
        RegisterEvent(EventDef.ScaleTime);
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);

        switch (ev)
        {
            case EventDef.UpdateWork:
                workview.UpdateWorkList();
                workview.UpdateWorkTime();
                break;
            case EventDef.ScaleTime:
                workview.UpdateWorkList();
                workview.UpdateWorkTime();
                break;
        }
    }
}
