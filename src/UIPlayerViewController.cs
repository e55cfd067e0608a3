/*
 * Creates the player popup and registers it with ViewManager. It routes AttributeChange to
 * UpdateExchangeUI and routes SetRed, which the map popup pushes when the second map loads, to the
 * view's SetRed.
 */
using UnityEngine.UI;
using UnityEngine;

public class UIPlayerViewController : BaseController
{
    private UIPlayerView playerView = null;

    public UIPlayerViewController()
    {
        playerView = new UIPlayerView(this, LayoutUI.Popup, ViewDef.UIPlayerView);
        ViewManager.Ins.register(ViewDef.UIPlayerView, playerView);
        RegisterEvent(EventDef.AttributeChange);
        RegisterEvent(EventDef.SetRed);
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);
        switch (ev)
        {
            case EventDef.AttributeChange:
                playerView.UpdateExchangeUI();
                break;
            case EventDef.SetRed:
                playerView.SetRed();
                break;
        }
    }
}
