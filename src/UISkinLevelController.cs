/*
 * Creates the character-upgrade popup view and registers it with the view manager.
 */
using UnityEngine;

public class UISkinLevelController : BaseController
{
    private UISkinLevel skinView;
    public UISkinLevelController()
    {
        skinView = new UISkinLevel(this, LayoutUI.Popup, ViewDef.UISkinLevel);
        ViewManager.Ins.register(ViewDef.UISkinLevel, skinView);
    }
}
