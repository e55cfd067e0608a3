/*
 * Owns the shop popup. It creates the view, registers it with the view manager, and redraws the
 * shop whenever an attribute-change event arrives.
 */
using UnityEngine;

public class UIShopViewController : BaseController
{
    private UIShopView shopView;
    public UIShopViewController()
    {
        shopView = new UIShopView(this, LayoutUI.Popup, ViewDef.UIShopView);
        ViewManager.Ins.register(ViewDef.UIShopView, shopView);
        RegisterEvent(EventDef.AttributeChange);
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        // Base handling runs first, so any logic in the base controller happens before the shop
        // redraw.
        base.HandleEvent(ev, le);
        if (ev == EventDef.AttributeChange)
        {
            shopView.UpdateShopUI();
        }
    }
}
