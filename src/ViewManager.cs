using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 界面管理。Views are registered by their controllers; the layer canvases are made on first use
/// from Resources/Prefabs/UI/Canvas/Canvas&lt;LayoutUI&gt; (named e.g. "CanvasTips(Clone)") and kept
/// across scene loads. Shown views are ticked through APP's update.
/// </summary>
public class ViewManager : BaseClass<ViewManager>
{
    private readonly Dictionary<ViewDef, BaseEuiView> views = new Dictionary<ViewDef, BaseEuiView>();
    private readonly Dictionary<LayoutUI, Transform> layers = new Dictionary<LayoutUI, Transform>();

    public ViewManager()
    {
        BaseClass<APP>.Ins.OnReUpdate(Update);
    }

    public Transform GetLayer(LayoutUI lay)
    {
        Transform layer;
        // A destroyed canvas compares equal to null and is made again.
        if (!layers.TryGetValue(lay, out layer) || layer == null)
        {
            GameObject canvas = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Canvas/Canvas" + lay));
            Object.DontDestroyOnLoad(canvas);
            layer = canvas.transform;
            layers[lay] = layer;
        }
        return layer;
    }

    public void register(ViewDef id, BaseEuiView view)
    {
        views[id] = view;
        view.initUI();
        view.initData();
    }

    /// <summary>
    /// The view gets (id, args): its open reads the caller's arguments from args[1].
    /// </summary>
    public void open(ViewDef id, params object[] args)
    {
        BaseEuiView view;
        if (!views.TryGetValue(id, out view))
        {
            Debug.LogError("界面未注册: " + id);
            return;
        }
        view.open(id, args);
    }

    public void close(ViewDef id)
    {
        BaseEuiView view;
        if (views.TryGetValue(id, out view) && view.IsShow)
        {
            view.close();
        }
    }

    public void closeAll()
    {
        foreach (BaseEuiView view in views.Values.ToArray())
        {
            if (view.IsShow)
            {
                view.close();
            }
        }
    }

    public bool isShow(ViewDef id)
    {
        BaseEuiView view;
        return views.TryGetValue(id, out view) && view.IsShow;
    }

    private void Update()
    {
        foreach (BaseEuiView view in views.Values.ToArray())
        {
            if (view.IsShow)
            {
                view.Update();
            }
        }
    }
}
