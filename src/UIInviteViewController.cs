/*
 * Creates the invite view on the Message layer and registers it with ViewManager; events get only
 * the base controller handling.
 */
using UnityEngine;

public class UIInviteViewController : BaseController
{
    private UIInviteView inviteView;


    public UIInviteViewController()
    {
        inviteView = new UIInviteView(this, LayoutUI.Message, ViewDef.UIInviteView);
        BaseClass<ViewManager>.Ins.register(ViewDef.UIInviteView, inviteView);
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);
    }
}
