using UnityEngine;

/// <summary>
/// 界面基类。The constructor instantiates the prefab Resources/Prefabs/UI/&lt;ViewDef name&gt; under
/// the canvas of its layer, hidden. ViewManager.register runs initUI and initData once, so a controller
/// may call the view before it is first opened. open shows the Frame; close hides it.
/// </summary>
public class BaseEuiView
{
    private ViewDef viewId;

    public GameObject Frame { get; private set; }

    public bool IsShow
    {
        get { return Frame != null && Frame.activeSelf; }
    }

    public BaseEuiView(BaseController controller, LayoutUI lay, ViewDef id)
    {
        viewId = id;
        Frame = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/" + id));
        Frame.name = id.ToString();
        Frame.transform.SetParent(BaseClass<ViewManager>.Ins.GetLayer(lay));
        Frame.SetActive(false);
    }

    public virtual void initUI()
    {
    }

    public virtual void initData()
    {
    }

    /// <summary>
    /// ViewManager.open passes (ViewDef, the caller's arguments as object[]).
    /// </summary>
    public virtual void open(params object[] args)
    {
        // 打开的界面放到本层最上面
        Frame.transform.SetAsLastSibling();
        Frame.SetActive(true);
    }

    public virtual void close(params object[] args)
    {
        Frame.SetActive(false);
    }

    /// <summary>
    /// 关闭自己
    /// </summary>
    public void onClose()
    {
        BaseClass<ViewManager>.Ins.close(viewId);
    }

    /// <summary>
    /// Called every frame while the view is shown.
    /// </summary>
    public virtual void Update()
    {
    }

    public T FindChild<T>(Transform parent, string name) where T : Component
    {
        return ObjUtils.FindChild<T>(parent, name);
    }
}
