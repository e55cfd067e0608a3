/*
 * Creates the UIPlaywayView on the Popup layout layer and registers it with ViewManager under its
 * ViewDef id.
 */
using UnityEngine;

public class UIPlaywayViewController : BaseController
{
    private UIPlaywayView playwayView;
    public UIPlaywayViewController() : base()
    {
        playwayView = new UIPlaywayView(this, LayoutUI.Popup, ViewDef.UIPlaywayView);
        ViewManager.Ins.register(ViewDef.UIPlaywayView, playwayView);
    }
}
