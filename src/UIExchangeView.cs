/*
 * Drives the screen that trades the player's diamonds for a chosen amount. initUI finds the child
 * widgets by name, fills their labels from the string table and wires the buttons. open and each
 * successful exchange call UpdateExchange, which redraws the balance and rebuilds the amount list
 * from ExchangeConfig. ExchangeSelect and the exchange button share exchangeSelectId. The exchange
 * click is refused while a record has status 1 or the balance is too low. Otherwise it calls the
 * server, reloads the records and only then deducts the diamonds locally.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIExchangeView:BaseEuiView
{
    private Image img_bg;
    private Image img_topbg;
    private Button btn_close;
    private Text txt_title;
    private Transform trs_frame;

    private Image img_myzuanshibg;
    private Text txt_myzuanshi;
    private Transform trs_bili;
    private Image img_zuanshi;
    private Text txt_zuanshicount;
    private Text txt_rmb;
    private Button btn_exrecord;
    private Text txt_exrecord;

    private Image img_exwaybg;
    private Text txt_exway;
    private Button btn_offwxway;
    private Image img_wxway;
    private Text txt_wxway;
    private Image img_duihao;
    private Image img_iconmask;
    private Image img_wxicon;
    private Text txt_wx;
    private Button btn_bindwx;
    private Text txt_bindwx;
    private Image img_bindicon;
    
    private Image img_excountbg;
    private Transform trs_topexcount;
    private Text txt_excount;
    private Transform trs_excountlist;
    private Button btn_excountitem;
    private Button btn_exchange;
    private Text txt_exchange;
    
    private Transform trs_botexcount;
    private Text txt_explaintitle;
    private Text txt_explain;
    
    /// <summary>
    /// This is a reusable pool that only grows. Entry i shows the config with id i+1.
    /// </summary>
    public List<ExchangeItem> exchangeItems = new List<ExchangeItem>();
    /// <summary>
    /// A value of -1 means nothing is picked. ExchangeSelect and UpdateExchange write this field,
    /// and the exchange click reads it.
    /// </summary>
    public int exchangeSelectId = -1;

    public UIExchangeView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {
    }

    public override void initUI()
    {
        base.initUI();
        
        // Each lookup searches under a widget found on an earlier line, so any reordering must
        // keep parents ahead of their children.
        img_bg=FindChild<Image>(Frame.transform,"img_bg");
        img_topbg=FindChild<Image>(img_bg.transform,"img_topbg");
        btn_close=FindChild<Button>(img_bg.transform,"btn_close");
        txt_title=FindChild<Text>(img_bg.transform,"txt_title");
        trs_frame=FindChild<Transform>(Frame.transform,"trs_frame");
        img_myzuanshibg=FindChild<Image>(trs_frame.transform,"img_myzuanshibg");
        txt_myzuanshi=FindChild<Text>(img_myzuanshibg.transform,"txt_myzuanshi");
        trs_bili=FindChild<Transform>(img_myzuanshibg.transform,"trs_bili");
        img_zuanshi=FindChild<Image>(trs_bili.transform,"img_zuanshi");
        txt_zuanshicount=FindChild<Text>(trs_bili.transform,"txt_zuanshicount");
        txt_rmb=FindChild<Text>(trs_bili.transform,"txt_rmb");
        btn_exrecord=FindChild<Button>(img_myzuanshibg.transform,"btn_exrecord");
        txt_exrecord=FindChild<Text>(btn_exrecord.transform,"txt_exrecord");

        img_exwaybg = FindChild<Image>(trs_frame.transform, "img_exwaybg");
        txt_exway = FindChild<Text>(img_exwaybg.transform, "txt_exway");
        btn_offwxway=FindChild<Button>(img_exwaybg.transform,"btn_offwxway");
        img_wxway=FindChild<Image>(btn_offwxway.transform,"img_wxway");
        txt_wxway=FindChild<Text>(btn_offwxway.transform,"txt_wxway");
        img_duihao=FindChild<Image>(btn_offwxway.transform,"img_duihao");
        img_iconmask=FindChild<Image>(img_exwaybg.transform,"img_iconmask");
        img_wxicon=FindChild<Image>(img_iconmask.transform,"img_wxicon");
        txt_wx = FindChild<Text>(img_exwaybg.transform, "txt_wx");
        btn_bindwx=FindChild<Button>(img_exwaybg.transform,"btn_bindwx");
        txt_bindwx=FindChild<Text>(btn_bindwx.transform,"txt_bindwx");
        img_bindicon=FindChild<Image>(btn_bindwx.transform,"img_bindicon");
        
        img_excountbg=FindChild<Image>(trs_frame.transform,"img_excountbg");
        trs_topexcount=FindChild<Transform>(img_excountbg.transform,"trs_topexcount");
        txt_excount=FindChild<Text>(trs_topexcount.transform,"txt_excount");
        trs_excountlist=FindChild<Transform>(trs_topexcount.transform,"trs_excountlist");
        btn_excountitem=FindChild<Button>(trs_excountlist.transform,"btn_excountitem");
        btn_exchange=FindChild<Button>(trs_topexcount.transform,"btn_exchange");
        txt_exchange=FindChild<Text>(btn_exchange.transform,"txt_exchange");
        
        trs_botexcount=FindChild<Transform>(img_excountbg.transform,"trs_botexcount");
        txt_explaintitle=FindChild<Text>(trs_botexcount.transform,"txt_explaintitle");
        txt_explain=FindChild<Text>(trs_botexcount.transform,"txt_explain");
        
        txt_title.text=StrUtils.GetStr(46);
        txt_myzuanshi.text = StrUtils.GetStr(27)+":";
        txt_exrecord.text = StrUtils.GetStr(48);
        txt_exway.text = StrUtils.GetStr(49)+":";
        txt_wxway.text = StrUtils.GetStr(50);
        txt_bindwx.text = StrUtils.GetStr(52);
        txt_excount.text = StrUtils.GetStr(45)+":";
        txt_exchange.text = StrUtils.GetStr(54);
        txt_explaintitle.text = StrUtils.GetStr(105)+":";
        // The explanation joins five string-table entries, one per line.
        txt_explain.text = StrUtils.GetStr(106) + "\n" + StrUtils.GetStr(107) + "\n" + StrUtils.GetStr(108) + "\n" + StrUtils.GetStr(109) + "\n" + StrUtils.GetStr(110);
        // The player view is opened before this view is closed.
        btn_close.onClick.AddListener(()=> 
        {
            AudioController.Ins.PlayEffect("click");
            ViewManager.Ins.open(ViewDef.UIPlayerView);
            ViewManager.Ins.close(ViewDef.UIExchangeView);
        });
        // Here this view is closed first and the record view opened after it.
        btn_exrecord.onClick.AddListener(() => 
        {
            AudioController.Ins.PlayEffect("click");
            ViewManager.Ins.close(ViewDef.UIExchangeView);
            ViewManager.Ins.open(ViewDef.UIRecordView);
        });
        btn_exchange.onClick.AddListener(()=> {
            AudioController.Ins.PlayEffect("click");
            // The first record found with status 1 shows prompt 145 and ends the click, so no new
            // exchange can start while such a record exists.
            for (int i = 0; i < PlayerManager.Ins.Player.recordInfos.records.Count; i++)
            {
                if (PlayerManager.Ins.Player.recordInfos.records[i].status==1)
                {
                    TextTips textTips = new TextTips();
                    textTips.strWords = 145;
                    ViewManager.Ins.open(ViewDef.UIBigPromptView, TipsType.Text, textTips);
                    return;
                }
            }
            // Uses whichever amount was last picked through ExchangeSelect; with none picked the
            // click does nothing.
            var config = ExchangeConfig.Get(exchangeSelectId);
            if (config == null) return;
            // For example, an exchangeCount of 50000 against a balance of 30000 shows prompt 154
            // and sends nothing to the server.
            if(config.exchangeCount>PlayerManager.Ins.Player.Diamond){
                TextTips textTip = new TextTips();
                textTip.strWords = 154;
                ViewManager.Ins.open(ViewDef.UIBigPromptView, TipsType.Text, textTip);
                return;
            }
            // 请求服务器。加入通知记录
            PlayerManager.Ins.Player.Exchange(config.exchangeCount, () =>
            {
                // Records are reloaded inside the Exchange callback, so the local deduction and
                // the success prompt run only after both callbacks have completed.
                PlayerManager.Ins.Player.GetRecordInfo(() =>
                {
                    // A negative amount lowers the local balance. UpdateExchange then redraws the
                    // count and clears the pick.
                    PlayerManager.Ins.Player.AddDiamand(-config.exchangeCount);
                    UpdateExchange();
                    TextTips textTips = new TextTips();
                    textTips.strWords = 141;
                    ViewManager.Ins.open(ViewDef.UIBigPromptView, TipsType.Text, textTips);
                });
            });
            
            return;
        });
    }

    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open(args);
        UpdateExchange();
        // Only in the guide state at step 13 does a one-off timer of 1000 open the guide view with
        // step 14.
        if(PlayerManager.Ins.Player.CurrentState==PlayerState.Guide)
        {
            if(PlayerPrefsManager.GuideStep==13)
            {
                TimerManager.Ins.SetOnceTimer(1000, () => { ViewManager.Ins.open(ViewDef.UIGuideView, 14); });
            }
        }
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    public void ExchangeSelect(int configid)
    {
        // Picking the current id again returns early and leaves its mark as it is.
        if (configid == exchangeSelectId) return;
        for (int i = 0; i < exchangeItems.Count; i++)
        {
            // One pass marks the new pick and unmarks the old one. Items that can't be picked or
            // are hidden are skipped, yet exchangeSelectId still takes configid.
            if (exchangeItems[i].config.id == configid&&exchangeItems[i].IsCanSec&&exchangeItems[i].entity.activeSelf) exchangeItems[i].ExchangeSelect(true);
            if (exchangeItems[i].config.id == exchangeSelectId&&exchangeItems[i].IsCanSec && exchangeItems[i].entity.activeSelf) exchangeItems[i].ExchangeSelect(false);
        }
        
        exchangeSelectId = configid;
    }

    public void UpdateExchange()
    {
        // When WxID is empty, the label keeps string 52 set in initUI.
        if (!string.IsNullOrEmpty(PlayerManager.Ins.Player.WxID)) txt_bindwx.text = StrUtils.GetStr(51);
        txt_zuanshicount.text = PlayerManager.Ins.Player.Diamond.ToString();
        // The money figure is the balance times 0.0001, so 25000 diamonds shows 2.5 between
        // strings 115 and 114.
        txt_rmb.text = StrUtils.GetStr(115)+" "+PlayerManager.Ins.Player.Diamond * 0.0001f + StrUtils.GetStr(114);
        txt_wx.text = PlayerManager.Ins.Player.Name;
        LoadUtils.SetImage(PlayerManager.Ins.Player.Icon, img_wxicon);

        // Every pooled item is hidden first, so items beyond the current config count stay hidden
        // after the rebuild.
        if (exchangeItems.Count > 0)
        {
            foreach (ExchangeItem item in exchangeItems)
            {
                item.SetActive(false);
            }
        }

        // Each item's refresh clears its check mark, so the pick is cleared with them.
        exchangeSelectId = -1;
        // The template button is kept hidden and used only as the source for clones.
        btn_excountitem.gameObject.SetActive(false);
        for (int i = 0; i < ExchangeConfig.config.datas.Count; i++)
        {
            ExchangeItem item;
            if (i < exchangeItems.Count)
            {
                item = exchangeItems[i];
            }
            else
            {
                // A clone is placed under trs_excountlist and added to the pool, so later
                // refreshes reuse it.
                item = new ExchangeItem(UnityEngine.Object.Instantiate<GameObject>(btn_excountitem.gameObject),trs_excountlist);
                exchangeItems.Add(item);
            }
            // Ids are taken as 1 to Count. With three entries, items 0, 1 and 2 show configs 1, 2
            // and 3.
            item.UpdateExchange(ExchangeConfig.Get(i+1));
        }
    }
}
