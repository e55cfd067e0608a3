/*
 * Shows a shop list with one row per entry in the player's MinerCost table. Rows are ShopItem
 * wrappers around clones of a hidden template, pooled and reused each time the view opens. Each
 * row shows the cost item's level, role image and gold price, and greys out and locks roles above
 * a threshold derived from the player's MaxLevel. Pressing a row's buy button checks gold and a
 * free slot, then calls Player.BuyMiner. Failures push floating-message events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIShopView : BaseEuiView
{

    private Image img_black;
    private Image img_shopbg;
    private Image img_title;
    private Text txt_title;
    private Button btn_close;
    private ScrollRect scr_shoplist;
    private Image img_viewport;
    private Transform trs_shopcontent;

   


    private Transform trs_shopitem;

    /// <summary>
    /// Pool of rows. It only grows, and entries past the current cost count are left hidden.
    /// </summary>
    public List<ShopItem> shopItems = new List<ShopItem>();

    public UIShopView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id) { }

    /// <summary>
    /// The lookups follow the prefab hierarchy, so parents must resolve before their children.
    /// </summary>
    public override void initUI() {
        base.initUI();
        img_black = FindChild<Image>(Frame.transform, "img_black");
        img_shopbg = FindChild<Image>(Frame.transform, "img_shopbg");
        img_title = FindChild<Image>(img_shopbg.transform, "img_title");
        txt_title = FindChild<Text>(img_title.transform, "txt_title");
        btn_close = FindChild<Button>(img_shopbg.transform, "btn_close");
        scr_shoplist = FindChild<ScrollRect>(img_shopbg.transform, "scr_shoplist");
        img_viewport = FindChild<Image>(scr_shoplist.transform, "img_viewport");
        trs_shopcontent = FindChild<Transform>(img_viewport.transform, "trs_shopcontent");
        trs_shopitem = FindChild<Transform>(trs_shopcontent.transform, "trs_shopitem");
        txt_title.text = StrUtils.GetStr(12);
        btn_close.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            ViewManager.Ins.close(ViewDef.UIShopView);
        });
    }

    public override void initData()
    {
        base.initData();


    }

    /// <summary>
    /// The list is rebuilt on every open, so prices and lock states follow the player's current
    /// gold level and MaxLevel.
    /// </summary>
    public override void open(params object[] args)
    {
        base.open(args);
        UpdateShopUI();
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    /// <summary>
    /// Hides the template and every pooled row, then shows one row per cost entry, reusing row i or
    /// cloning a new one when the pool is short. Example: three entries with an empty pool create
    /// three rows. A later call with two entries reuses rows 0 and 1 and leaves row 2 hidden.
    /// </summary>
    public void UpdateShopUI()
    {
        trs_shopitem.gameObject.SetActive(false);
        if (shopItems.Count > 0)
        {

            foreach (ShopItem item in shopItems)
            {
                item.SetActive(false);
            }
        }

        if (PlayerManager.Ins.Player.MinerCost.dic.Count > 0)
        {
            // Costs are fetched with i + 1, so GetCost is called with indices 1 to Count rather
            // than 0 to Count - 1.
            for (int i = 0; i < PlayerManager.Ins.Player.MinerCost.dic.Count; i++)
            {
                ShopItem m_item;
                if (i < shopItems.Count)
                {
                    m_item = shopItems[i];
                }
                else
                {
                    m_item = new ShopItem(GameObject.Instantiate(trs_shopitem.gameObject), trs_shopcontent);
                    shopItems.Add(m_item);
                }

                m_item.UpdateUI(PlayerManager.Ins.Player.MinerCost.GetCost(i+1));
            }
        }
    }
}
/// <summary>
/// Wraps one shop row: finds its widgets once, wires the buy button, and refreshes from a CostItem
/// on each UpdateUI.
/// </summary>
public class ShopItem
{
    private Image img_itembg;
    private Image img_role;
    private Button btn_buy;
	private Text txt_spend;
    private Image img_gold;
    private Image img_zuanshi;
    private Image img_lvbg;
    private Text txt_lv;
    public Image img_lockbg;
    public Image img_lock;
    public Text txt_lock;
    public GameObject entity;
    public Transform parent;
    public System.Numerics.BigInteger realspend;
    public CostItem costItem;
    public ShopItem(GameObject obj, Transform parent)
    {
        entity = obj;
        this.parent = parent;

        entity.transform.SetParent(this.parent);
        entity.transform.localScale = Vector3.one;
        img_itembg = ObjUtils.FindChild<Image>(entity.transform, "img_itembg");
        img_role = ObjUtils.FindChild<Image>(entity.transform, "img_role");
        btn_buy = ObjUtils.FindChild<Button>(entity.transform, "btn_buy");
		txt_spend = ObjUtils.FindChild<Text>(btn_buy.transform, "txt_spend");
        img_gold = ObjUtils.FindChild<Image>(btn_buy.transform, "img_gold");
        img_zuanshi = ObjUtils.FindChild<Image>(btn_buy.transform, "img_zuanshi");
        img_lvbg = ObjUtils.FindChild<Image>(entity.transform, "img_lvbg");
        txt_lv = ObjUtils.FindChild<Text>(img_lvbg.transform, "txt_lv");
        img_lockbg = ObjUtils.FindChild<Image>(entity.transform, "img_lockbg");
        img_lock = ObjUtils.FindChild<Image>(img_lockbg.transform, "img_lock");
        txt_lock = ObjUtils.FindChild<Text>(img_lockbg.transform, "txt_lock");
        // The lock caption is fixed, so it is set once at construction.
        txt_lock.text = StrUtils.GetStr(133);
        btn_buy.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BuyRole();
        });
    }

    public void SetActive(bool act)
    {
        entity.SetActive(act);
    }

    /// <summary>
    /// Shows the row, sets the level label and role image from the cost config, and always shows
    /// the gold icon with the diamond icon hidden. The price is formatted from costItem.Spend
    /// through StrUtils.BigFormat.
    /// </summary>
    public void UpdateUI(CostItem costItem)
    {

        this.costItem = costItem;
        entity.SetActive(true);
        txt_lv.text = StrUtils.GetStr(111)+this.costItem.config.id;
        LoadUtils.SetImage(this.costItem.config.res, img_role, "Texture/Role/");
        img_gold.gameObject.SetActive(true);
        img_zuanshi.gameObject.SetActive(false);
        realspend = costItem.Spend;
        txt_spend.text = StrUtils.BigFormat(realspend);

        // SetLock must run after the role image is set, because a locked row replaces that image
        // with the grey one.
        SetLock();

    }

    /// <summary>
    /// Unlocks ids up to MaxLevel - 1 while MaxLevel is 4 or less, and up to MaxLevel - 2 above
    /// that; id 1 is never locked. Example: MaxLevel 4 unlocks ids 1 to 3, and MaxLevel 6 unlocks
    /// ids 1 to 4. An unlocked row keeps the image UpdateUI just set.
    /// </summary>
    public void SetLock(){

        bool islock = false;
        if(PlayerManager.Ins.Player.MaxLevel<=4){
            if (costItem.config.id > PlayerManager.Ins.Player.MaxLevel-1){
                islock = true;
            }
            else {
                islock = false;
            }
        }else{
            if(costItem.config.id> PlayerManager.Ins.Player.MaxLevel-2){
                islock = true;
            }else{
                islock = false;
            }
        }

        if(costItem.config.id==1){
            islock = false;
        }
        img_lockbg.gameObject.SetActive(islock);
        // A locked row shows the shared "grayrole" texture instead of its own role image.
        if(islock){

           LoadUtils.SetImage("grayrole",img_role, "Texture/Role/");
        }
    }

    /// <summary>
    /// Buys only when the row's Spend is at most the player's gold and GetRemainingIndex returns a
    /// slot index of 0 or more. No free slot pushes floating message 129, and too little gold
    /// pushes 24.
    /// </summary>
    public void BuyRole()
    {


        if (costItem.Spend <= PlayerManager.Ins.Player.Gold)
        {
            int index = PlayerManager.Ins.Player.GetRemainingIndex();
            if (index >= 0)
            {
                // After the purchase, the callback tells the main UI to update its button state
                // with the cost item from GetBuyQuickly and BtnState.buy.
                PlayerManager.Ins.Player.BuyMiner(costItem, index, () =>
                {
                    SingletonObject<EventMgrHelper>.Ins.PushEventEx(EventDef.ChangeMainUIBtnState, PlayerManager.Ins.Player.MinerCost.GetBuyQuickly(), BtnState.buy);
                });
            }
            else
            {
                SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 129);
            }
        }
        else
        {
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.floating, 24);
        }

    }
}
