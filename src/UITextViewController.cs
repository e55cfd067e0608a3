/// <summary>
/// UITextViewController
/// </summary>
public class UITextViewController : BaseController
{
	private UITextView textView;

	/// <summary>
	/// Creates the text view on the Message layer and registers it under ViewDef.UITextView.
	/// </summary>
	public UITextViewController()
	{
		textView = new UITextView( this, LayoutUI.Message, ViewDef.UITextView );
		BaseClass<ViewManager>.Ins.register( ViewDef.UITextView, textView );
	}
}
