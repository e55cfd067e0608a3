/*
 * Creates the UISetView on the Popup layer and registers it with ViewManager. Its event handler
 * passes every event straight through to the base controller.
 */
using UnityEngine;

public class UISetViewController : BaseController
{
    private UISetView setView;
    public UISetViewController() : base()
    {
        setView = new UISetView(this, LayoutUI.Popup, ViewDef.UISetView);
        ViewManager.Ins.register(ViewDef.UISetView, setView);
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        switch(ev)
        {
         
            default: base.HandleEvent(ev, le); break;
        }
    }
}
