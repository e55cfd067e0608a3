/*
 * Creates the sign-in popup view and registers it with the view manager.
 */
using UnityEngine;


public class UISignViewController : BaseController
{
    private UISignView signView;
    public UISignViewController()
    {
        signView = new UISignView(this, LayoutUI.Popup, ViewDef.UISignView);
        ViewManager.Ins.register(ViewDef.UISignView, signView);
    }
}
