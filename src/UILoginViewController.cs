/// <summary>
/// Builds the login view on the Main layout and registers it with ViewManager under its view id.
/// </summary>
public class UILoginViewController : BaseController
{
	private UILoginView loginView;

	public UILoginViewController()
	{
		loginView = new UILoginView(this, LayoutUI.Main, ViewDef.UILoginView);
		BaseClass<ViewManager>.Ins.register(ViewDef.UILoginView, loginView);
	}
}
