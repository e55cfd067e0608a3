/*
 * Creates the floating-text view on the Tips layer and registers it. On each floating event it
 * passes the event's IntParam0, StrParam0 and StrParam1 to FlyWords.
 */
using UnityEngine;

/// <summary>
/// 飘字
/// </summary>
public class UIFlywordsViewController : BaseController
{
    private UIFlywordsView flywordsView;

    public UIFlywordsViewController()
    {
        flywordsView   =new UIFlywordsView(this, LayoutUI.Tips, ViewDef.UIFlywordsView);
        BaseClass<ViewManager>.Ins.register(ViewDef.UIFlywordsView, flywordsView);
        RegisterEvent(EventDef.floating);
        
        
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);

        if (ev== EventDef.floating)
        {
            flywordsView.FlyWords(le.IntParam0, le.StrParam0, le.StrParam1);
        }
    }
}
