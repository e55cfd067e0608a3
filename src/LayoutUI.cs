/// <summary>
/// 界面所在的层，从下到上。Each layer is a canvas made from Resources/Prefabs/UI/Canvas/Canvas&lt;name&gt;.
/// </summary>
public enum LayoutUI
{
    Main,
    Popup,
    Message,
    Tips
}
