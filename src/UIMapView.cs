/*
 * Shows a popup listing map entries built from the children of a list transform, lets the player
 * highlight one, and loads the matching scene. Each MapItem's button pushes a SelMap event
 * carrying its index, and UIMapViewController receives it and calls SelectMap, which moves the
 * highlight and stores selindex. GoMap then reads selindex, so the go button does nothing until an
 * entry is selected. Opening the view calls UpdateMap, which hides every wrapped item, clears the
 * selection and binds one item to each current child.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMapView:BaseEuiView
{
    #region 成员 
    private Image img_bg;
    private Button btn_close;
    private Transform trs_maplist;
    private Transform trs_mapitem;
    private Button btn_gomap;
    private Text txt_gomap;

    /// <summary>
    /// Holds one wrapper per child of trs_maplist, created lazily and reused across opens, so an
    /// item's position in the list equals its index.
    /// </summary>
    public List<MapItem> mapItems = new List<MapItem>();
    /// <summary>
    /// Cleared with the highlights on every refresh, so a reopened popup starts with nothing selected.
    /// </summary>
    public int selindex = -1;
    #endregion

    #region 构造 
    public UIMapView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {
        
    }
    #endregion

    #region 重载方法 
    public override void initUI()
    {
        base.initUI();
        img_bg = FindChild<Image>(Frame.transform, "img_bg");
        btn_close = FindChild<Button>(img_bg.transform, "btn_close");
        trs_maplist = FindChild<Transform>(Frame.transform, "trs_maplist");
        trs_mapitem = FindChild<Transform>(Frame.transform, "trs_mapitem");
        btn_gomap = FindChild<Button>(Frame.transform, "btn_gomap");
        txt_gomap = FindChild<Text>(btn_gomap.transform, "txt_gomap");

        txt_gomap.text = StrUtils.GetStr(38);

        // Closing returns to the main screen by reopening the top info bar and main view before
        // closing this popup.
        btn_close.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            ViewManager.Ins.open(ViewDef.UITopInfoView);
            ViewManager.Ins.open(ViewDef.UIMainView);
            ViewManager.Ins.close(ViewDef.UIMapView);
        });

        btn_gomap.onClick.AddListener(() => {
            GoMap();
        });
    }

    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open(args);
        //初始化UI
        UpdateMap();
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    #endregion

    #region 更新界面显示 

    public void UpdateMap()
    {
        // Every known item is hidden first, so any item whose child no longer exists stays hidden,
        // and only items bound in the loop below are shown again by MapItem.Update.
        if(mapItems.Count > 0)
        {
            foreach (var item in mapItems)
            {
                item.SetActive(false);
            }
        }
        selindex = -1;

        for (int i = 0; i < trs_maplist.childCount; i++)
        {
            MapItem mapitem = null;
            if (i < mapItems.Count)
            {
                mapitem = mapItems[i];
            }
            else
            {
                // The first open wraps each child, and later opens reuse the wrapper stored at
                // position i instead of wrapping again.
                mapitem = new MapItem(trs_maplist.GetChild(i).gameObject, trs_maplist);
                mapItems.Add(mapitem);
            }
            mapitem.Update(i);
        }
    }

    public void SelectMap(int index)
    {
        // Re-clicking the current entry is ignored. On the first pick selindex is -1, so no item
        // matches the second test and only the new highlight turns on. For example, with selindex
        // 0 and index 1, item 1 is highlighted, item 0 is cleared and selindex becomes 1.
        if(selindex == index)
        {
            return;
        }
        for (int i = 0; i < mapItems.Count; i++)
        {
            // Hidden items are skipped, so highlights change only on entries shown by the last
            // UpdateMap.
            if(mapItems[i].index == index && mapItems[i].entity.activeSelf)
            {
                mapItems[index].Select(true);
            }

            if(mapItems[i].index == selindex && mapItems[i].entity.activeSelf)
            {
                mapItems[selindex].Select(false);
            }
        }
        selindex = index;
    }

    public void GoMap()
    {
        GameScene gs= (GameScene)ScenesManager.Ins.scene;
        // Only selections 0 and 1 act; -1 or any other index falls through and leaves the popup
        // open.
        switch (selindex)
        {
            
            case 0://裂地荒土
                gs.LoadScene(1);
                ViewManager.Ins.open(ViewDef.UITopInfoView);
                ViewManager.Ins.open(ViewDef.UIMainView);
                onClose();
                break;
            case 1://极北冰原
                // This is the same level threshold that MapItem.Update uses to show the lock and
                // gray cover on entry 1.
                if(PlayerManager.Ins.Player.MaxLevel >= 20)
                {
                    // Before loading, it raises SetRed, which UIPlayerViewController handles by
                    // calling its view's SetRed.
                    PlayerPrefsManager.IsMap = true;
                    SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.SetRed,-1, -1, "", "");
                    gs.LoadScene(2);
                    ViewManager.Ins.open(ViewDef.UITopInfoView);
                    ViewManager.Ins.open(ViewDef.UIMainView);
                    onClose();
                }
                else
                {
                    // Below the level, the popup stays open and only a floating message event is
                    // pushed.
                    SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 153);
                }
                break;
        }
    }
    

    #endregion
}
/// <summary>
/// Wraps one map entry's instance: it finds its child widgets by fixed names and paths, and shows
/// or hides the highlight, lock and gray covers.
/// </summary>
public class MapItem
{
    private Image img_mapbg;
    private Image img_select;
    private Image img_txtbg;
    private Image img_mapicon;
    private Image img_mapgray;
    private Image img_maplock;
    private Text txt_mapname;
    private Text txt_mapcondition;
    private Transform trs_receive;
    private Text txt_norec;
    private Transform trs_haverec;
    private Text txt_reccount;
    private Image img_dia;
    private Image img_gold;
    private Button btn_select;
    public GameObject entity;
    public Transform parent;
    public int index;

    public MapItem(GameObject obj,Transform parent)
    {
        entity = obj;
        this.parent = parent;
        img_mapbg = ObjUtils.FindChild<Image>(entity.transform, "img_mapbg");
        img_select = ObjUtils.FindChild<Image>(img_mapbg.transform, "img_select");
        img_txtbg = ObjUtils.FindChild<Image>(img_mapbg.transform, "img_txtbg");
        img_mapicon = ObjUtils.FindChild<Image>(img_txtbg.transform, "img_mapicon");
        img_mapgray = ObjUtils.FindChild<Image>(img_mapicon.transform, "img_mapgray");
        img_maplock = ObjUtils.FindChild<Image>(img_mapicon.transform, "img_maplock");
        txt_mapname = ObjUtils.FindChild<Text>(img_txtbg.transform, "txt_mapname");
        txt_mapcondition = ObjUtils.FindChild<Text>(img_txtbg.transform, "txt_mapcondition");
        trs_receive = ObjUtils.FindChild<Transform>(img_mapbg.transform, "trs_receive");
        txt_norec = ObjUtils.FindChild<Text>(trs_receive.transform, "txt_norec");
        trs_haverec = ObjUtils.FindChild<Transform>(trs_receive.transform, "trs_haverec");
        txt_reccount = ObjUtils.FindChild<Text>(trs_haverec.transform, "txt_reccount");
        img_dia = ObjUtils.FindChild<Image>(trs_haverec.transform, "img_dia");
        img_gold = ObjUtils.FindChild<Image>(trs_haverec.transform, "img_gold");
        btn_select = ObjUtils.FindChild<Button>(entity.transform, "btn_select");

        img_select.gameObject.SetActive(false);
        // The lambda reads index at click time, so it pushes the value last set by Update, not the
        // value at construction, which is 0 until then.
        btn_select.onClick.AddListener(() => {
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.SelMap, index);
        });
    }

    public void Select(bool act)
    {
        img_select.gameObject.SetActive(act);
    }

    public void Update(int index)
    {
        img_select.gameObject.SetActive(false);
        this.index = index;
        // Indices other than 0 and 1 leave the lock and gray covers as they were.
        switch (this.index)
        {
            case 0:
                img_maplock.gameObject.SetActive(false);
                img_mapgray.gameObject.SetActive(false);
                break;
            case 1:
                img_maplock.gameObject.SetActive(PlayerManager.Ins.Player.MaxLevel < 20);
                img_mapgray.gameObject.SetActive(PlayerManager.Ins.Player.MaxLevel < 20);
                break;
        }
        SetActive(true);
    }

    public void SetActive(bool act)
    {
        entity.gameObject.SetActive(act);
    }
}

/// <summary>
/// Creates the map popup, registers it with ViewManager under UIMapView, and forwards SelMap events
/// from the entries' buttons to SelectMap.
/// </summary>
public class UIMapViewController : BaseController
{
    private UIMapView mapView = null;

    public UIMapViewController()
    {
        mapView = new UIMapView(this, LayoutUI.Popup, ViewDef.UIMapView);
        ViewManager.Ins.register(ViewDef.UIMapView, mapView);

        RegisterEvent(EventDef.SelMap);
    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);
        if(ev == EventDef.SelMap)
        {
            mapView.SelectMap(le.IntParam0);
        }
    }
}
