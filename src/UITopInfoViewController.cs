/*
 * Creates the top info bar on the Main layer and refreshes it on attribute changes and red-dot
 * updates.
 */
using UnityEngine;


public class UITopInfoViewController : BaseController
{
	private UITopInfoView topInfoView;

	public UITopInfoViewController()
	{
		topInfoView = new UITopInfoView( this, LayoutUI.Main, ViewDef.UITopInfoView );
		BaseClass<ViewManager>.Ins.register( ViewDef.UITopInfoView, topInfoView );
		RegisterEvent( EventDef.AttributeChange );
		RegisterEvent( EventDef.SetRed );
	}

	/// <summary>
	/// Base handling runs first, then the matching view refresh.
	/// </summary>
	public override void HandleEvent( EventDef ev, LogicEvent le )
	{
		base.HandleEvent( ev, le );
		switch( ev )
		{
			case EventDef.AttributeChange:
				topInfoView.UpdatTopinfo();
				break;
			case EventDef.SetRed:
				
				topInfoView.SetRed();
				break;
		}
	}
}
