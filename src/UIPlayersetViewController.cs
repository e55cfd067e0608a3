/*
 * Creates the UIPlayersetView on the Message layout layer and registers it with ViewManager under
 * its ViewDef id.
 */
using UnityEngine;

public class UIPlayersetViewController : BaseController
{
    private UIPlayersetView playersetView;
    public UIPlayersetViewController() : base()
    {
        playersetView = new UIPlayersetView(this, LayoutUI.Message, ViewDef.UIPlayersetView);
        ViewManager.Ins.register(ViewDef.UIPlayersetView, playersetView);
    }
}
