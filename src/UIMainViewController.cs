/*
 * Creates the main view, registers it with ViewManager and subscribes to five events. HandleEvent
 * then forwards each event to the matching view method along with the event's payload.
 */
using UnityEngine;

public class UIMainViewController:BaseController
{
    private UIMainView mainView;

    public UIMainViewController()
    {
        mainView = new UIMainView(this,LayoutUI.Main,ViewDef.UIMainView);
        BaseClass<ViewManager>.Ins.register(ViewDef.UIMainView,mainView);
        RegisterEvent(EventDef.AttributeChange);
        RegisterEvent(EventDef.ChangeMainUIBtnState);
        RegisterEvent(EventDef.SetRed);
        RegisterEvent(EventDef.ScaleTime);
        RegisterEvent(EventDef.Auto);
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);
        switch(ev)
        {
            case EventDef.AttributeChange:
                mainView.UpdateMainUI();
                break; 
            case EventDef.ChangeMainUIBtnState:
                // Object0 and Object1 are cast directly, so the sender must supply a CostItem and
                // a BtnState in that order.
                mainView.UpdateQuickBuy((CostItem)le.Object0, (BtnState)le.Object1);
                break;
            case EventDef.SetRed:
                mainView.SetRed();
                break;
            case EventDef.ScaleTime:
                mainView.StartAddSpeed(le.IntParam0);
                break;
            case EventDef.Auto:
                 mainView.StartAuto(le.IntParam0);
                break;
        }

    }


}
