/*
 * Drives one entry of the exchange list and the controller that routes its selection. Each
 * ExchangeItem wraps a prefab instance and is refilled from an ExchangeConfig by UpdateExchange.
 * On click it posts an ExchangeSelect event with the config id. The controller subscribed to that
 * event hands the event's IntParam0 to the exchange view, which can then tick the chosen item
 * through ExchangeSelect. UpdateExchange must run before any click, because the click handler
 * reads config.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeItem
{
    private Image img_excountgray;
    private Text txt_exrmb;
    private Text txt_spzuanshicount;
    private Image img_new;
    private Image img_newgray;
    private Text txt_new;
    private Image img_duihao;
    /// <summary>
    /// The text colours as authored, captured in the constructor so UpdateExchange can undo the
    /// grey tint when an item is reused.
    /// </summary>
    private Color exrmbColor;
    private Color spzuanshicountColor;

    public GameObject entity;
    public Transform parent;
    public ExchangeConfig config;
    /// <summary>
    /// True unless UpdateExchange greyed the entry out; the click handler checks it before posting
    /// the selection event.
    /// </summary>
    public bool IsCanSec;

    public ExchangeItem(GameObject obj, Transform parent)
    {
        entity = obj;
        this.parent = parent;
        // SetParent keeps world scale by default, which can leave a local scale other than one;
        // resetting it keeps the prefab at its authored size.
        entity.transform.SetParent(this.parent);
        entity.transform.localScale = Vector3.one;

        img_excountgray = ObjUtils.FindChild<Image>(entity.transform, "img_excountgray");
        txt_exrmb = ObjUtils.FindChild<Text>(entity.transform, "txt_exrmb");
        txt_spzuanshicount = ObjUtils.FindChild<Text>(entity.transform, "txt_spzuanshicount");
        img_new = ObjUtils.FindChild<Image>(entity.transform, "img_new");
        // img_newgray and txt_new are looked up under img_new, not under the item root.
        img_newgray = ObjUtils.FindChild<Image>(img_new.transform, "img_newgray");
        txt_new = ObjUtils.FindChild<Text>(img_new.transform, "txt_new");
        img_duihao = ObjUtils.FindChild<Image>(entity.transform, "img_duihao");
        exrmbColor = txt_exrmb.color;
        spzuanshicountColor = txt_spzuanshicount.color;

        txt_new.text= StrUtils.GetStr(53);
        entity.GetComponent<Button>().onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // A greyed entry cannot be picked.
            if (!IsCanSec) return;
            SingletonObject<EventMgrHelper>.Ins.PushEvent(EventDef.ExchangeSelect, config.id);
        });


    }

    /// <summary>
    /// 更新参数
    /// </summary>
    /// <param name="config"></param>
    public void UpdateExchange(ExchangeConfig config)
    {
        // Every element is first reset to its default, selectable state, because items are reused
        // and may still carry the grey tint or the check mark from a previous config.
        this.config = config;

        entity.SetActive(true);
        img_duihao.gameObject.SetActive(false);
        txt_exrmb.text = this.config.money + StrUtils.GetStr(114);
        txt_spzuanshicount.text = StrUtils.GetStr(104) + this.config.exchangeCount + StrUtils.GetStr(1);
        img_new.gameObject.SetActive(this.config.isNew);
        img_newgray.gameObject.SetActive(false);
        img_excountgray.gameObject.SetActive(false);
        txt_exrmb.color = exrmbColor;
        txt_spzuanshicount.color = spzuanshicountColor;
        IsCanSec = true;
        // Only new entries are checked against the player's records. Any record with the same
        // money and status 1 or 2 greys the entry and blocks selection. For example, an entry with
        // money 6 and a status-2 record of 6 turns grey, while a status-0 record leaves it
        // selectable. The loop does not stop at a match; later matches only reapply the same
        // state.
        if (this.config.isNew)
        {
            for (var i = 0; i < BaseClass<PlayerManager>.Ins.Player.recordInfos.records.Count; i++)
            {
                if (BaseClass<PlayerManager>.Ins.Player.recordInfos.records[i].money == this.config.money)
                {
                    if (BaseClass<PlayerManager>.Ins.Player.recordInfos.records[i].status == 1 ||
                        BaseClass<PlayerManager>.Ins.Player.recordInfos.records[i].status == 2)
                    {
                        img_newgray.gameObject.SetActive(true);
                        img_excountgray.gameObject.SetActive(true);
                        txt_exrmb.color = ColorTool.GetColor("#7D7D7D");
                        txt_spzuanshicount.color = ColorTool.GetColor("#ACACAC");
                        IsCanSec = false;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Shows or hides the check mark only; IsCanSec is left unchanged.
    /// </summary>
    public void ExchangeSelect(bool act)
    {
        img_duihao.gameObject.SetActive(act);
    }

    public void SetActive(bool act)
    {
        entity.SetActive(act);
    }

}

public class UIExchangeViewController : BaseController
{
    private UIExchangeView exchangeView;

    public UIExchangeViewController()
    {
        exchangeView = new UIExchangeView(this, LayoutUI.Message, ViewDef.UIExchangeView);
        BaseClass<ViewManager>.Ins.register(ViewDef.UIExchangeView, exchangeView);
        // Subscribes to the event each item posts on click, so HandleEvent below receives it.
        RegisterEvent(EventDef.ExchangeSelect);

    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);
        if (ev == EventDef.ExchangeSelect)
        {
            exchangeView.ExchangeSelect(le.IntParam0);
        }

    }
}
