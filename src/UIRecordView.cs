/*
 * Shows the player's records in two tabbed scroll lists: records whose status is 1 go in the
 * "recording" list and records with any other status go in the "recorded" list. UIRecordView finds
 * its widgets once in initUI. Each open resets the view to the recording tab, then Select decides
 * whether the empty-list text shows, and UpdateRecord fills both lists from
 * PlayerManager.Ins.Player.recordInfos.records. Each row is a RecordItem wrapping a clone of a
 * hidden template. The rows are pooled per list and reused on later opens rather than destroyed.
 * UIRecordViewController creates the view on the Message layer and registers it with ViewManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRecordView : BaseEuiView
{

  

    private Image img_bg;
    private Image img_topbg;
    private Button btn_close;
    private Text txt_record;
    private Image img_botbg;
    private Transform trs_rawtitle;
    private Image img_heng;
    private Image img_shu;
    private Button btn_recording;
    private Text txt_recording;
    private Button btn_recorded;
    private Text txt_recorded;
    private ScrollRect scr_recording;
    private Image img_rdingviewport;
    private Transform trs_recodingcontent;
    private Transform trs_recodingitem;
    private ScrollRect scr_recorded;
    private Image img_rdedviewport;
    private Transform trs_recodedcontent;
    private Transform trs_recodeditem;

   


    private Text txt_norecord;

    /// <summary>
    /// Pools of row objects for the two lists. They only grow: UpdateRecord hides every entry and
    /// then reuses them in order before cloning new ones.
    /// </summary>
    public List<RecordItem> recordingItems = new List<RecordItem>();
    public List<RecordItem> recordedItems = new List<RecordItem>();
    public UIRecordView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id) { }

    /// <summary>
    /// The lookups follow the prefab hierarchy, so each parent must be found before its children. A
    /// renamed or moved node in the prefab breaks every lookup below it.
    /// </summary>
    public override void initUI() {
        base.initUI();

        img_bg = FindChild<Image>(Frame.transform, "img_bg");
        img_topbg = FindChild<Image>(Frame.transform, "img_topbg");
        btn_close = FindChild<Button>(img_topbg.transform, "btn_close");
        txt_record = FindChild<Text>(img_topbg.transform, "txt_record");
        img_botbg = FindChild<Image>(Frame.transform, "img_botbg");
        trs_rawtitle = FindChild<Transform>(img_botbg.transform, "trs_rawtitle");
        img_heng = FindChild<Image>(trs_rawtitle.transform, "img_heng");
        img_shu = FindChild<Image>(trs_rawtitle.transform, "img_shu");
        btn_recording = FindChild<Button>(trs_rawtitle.transform, "btn_recording");
        txt_recording = FindChild<Text>(btn_recording.transform, "txt_recording");
        btn_recorded = FindChild<Button>(trs_rawtitle.transform, "btn_recorded");
        txt_recorded = FindChild<Text>(btn_recorded.transform, "txt_recorded");
        scr_recording = FindChild<ScrollRect>(img_botbg.transform, "scr_recording");
        img_rdingviewport = FindChild<Image>(scr_recording.transform, "img_rdingviewport");
        trs_recodingcontent = FindChild<Transform>(img_rdingviewport.transform, "trs_recodingcontent");
        trs_recodingitem = FindChild<Transform>(trs_recodingcontent.transform, "trs_recodingitem");
        img_heng = FindChild<Image>(trs_recodingitem.transform, "img_heng");
        scr_recorded = FindChild<ScrollRect>(img_botbg.transform, "scr_recorded");
        img_rdedviewport = FindChild<Image>(scr_recorded.transform, "img_rdedviewport");
        trs_recodedcontent = FindChild<Transform>(img_rdedviewport.transform, "trs_recodedcontent");
        trs_recodeditem = FindChild<Transform>(trs_recodedcontent.transform, "trs_recodeditem");
        txt_norecord = FindChild<Text>(Frame.transform, "txt_norecord");

        // The item templates stay hidden and are used only as sources for GameObject.Instantiate.
        // Active clones are shown by RecordItem.Update.
        trs_recodingitem.gameObject.SetActive(false);
        trs_recodeditem.gameObject.SetActive(false);
        txt_norecord.gameObject.SetActive(false);

        txt_record.text = StrUtils.GetStr(48);
        txt_recording.text = StrUtils.GetStr(90);
        txt_recorded.text = StrUtils.GetStr(91);
		txt_norecord.text=StrUtils.GetStr(92);
        // The two tab handlers do mirror-image work. Each shows one scroll list, hides the other,
        // swaps the two label colours, and re-runs Select so the empty-list text matches the tab
        // now visible.
        btn_recording.onClick.AddListener(() => {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            scr_recorded.gameObject.SetActive(false);
            scr_recording.gameObject.SetActive(true);
            txt_recorded.color = ColorTool.GetColor("#7D7D7D");
            txt_recording.color = ColorTool.GetColor("#FF6900");
            Select();
        });

        btn_recorded.onClick.AddListener(() => {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            scr_recorded.gameObject.SetActive(true);
            scr_recording.gameObject.SetActive(false);
            txt_recorded.color = ColorTool.GetColor("#FF6900");
            txt_recording.color = ColorTool.GetColor("#7D7D7D");
            Select();
        });

        // Closing this view also opens UIExchangeView, so leaving the record screen always lands
        // there.
        btn_close.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            ViewManager.Ins.close(ViewDef.UIRecordView);
            ViewManager.Ins.open(ViewDef.UIExchangeView);
        });
    }

    public override void initData()
    {
        base.initData();


    }

    /// <summary>
    /// The recording tab is forced on every open, whichever tab was shown last time. UpdateRecord
    /// runs on each open, so rows reflect the records at that moment.
    /// </summary>
    public override void open(params object[] args)
    {
        base.open(args);
        scr_recorded.gameObject.SetActive(false);
        scr_recording.gameObject.SetActive(true);
        txt_recorded.color = ColorTool.GetColor("#7D7D7D");
        txt_recording.color = ColorTool.GetColor("#FF6900");
        Select();
        UpdateRecord();
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    /// <summary>
    /// Scans the records for one that belongs to the visible tab and stops at the first match,
    /// hiding the empty-list text. If the loop ends without a match, including when there are no
    /// records, the text is shown. Example: records with statuses [2, 3] while the recording tab is
    /// active match nothing, so the text appears.
    /// </summary>
    public void Select(){
        for(int i=0;i<PlayerManager.Ins.Player.recordInfos.records.Count;i++){
			// On the recorded tab, any status other than 1 counts as a visible row.
			if(scr_recorded.gameObject.activeSelf&&PlayerManager.Ins.Player.recordInfos.records[i].status!=1){
				txt_norecord.gameObject.SetActive(false);
                return;
            }
			// On the recording tab, only status 1 counts, matching the split used by UpdateRecord.
			if(scr_recording.gameObject.activeSelf&&PlayerManager.Ins.Player.recordInfos.records[i].status==1){
                txt_norecord.gameObject.SetActive(false);
                return;
            }
        }
		  // Reached when no record belongs to the active tab.
		  txt_norecord.gameObject.SetActive(true);
    }
    /// <summary>
    /// Hides every pooled row, then walks the records in order and hands each one to the next free
    /// row of its list. count1 and count2 are the next pool indices for the two lists. A new clone
    /// is made only once a pool runs out. Rows beyond this pass's counts stay hidden. Example:
    /// statuses [1, 2, 1] with empty pools create two recording rows and one recorded row. A later
    /// pass with [2] reuses recorded row 0 and leaves the rest hidden.
    /// </summary>
    public void UpdateRecord() {

        if (recordingItems.Count > 0) {

            foreach (RecordItem item in recordingItems) {
                item.SetActive(false);
            }
        }
        if(recordedItems.Count>0){
        
            foreach(RecordItem item in recordedItems){
                item.SetActive(false);
            }
        }
        int count1 = 0;
        int count2 = 0;
        for (int i = 0; i < PlayerManager.Ins.Player.recordInfos.records.Count; i++) {

            RecordItem m_item;

            // Status 1 goes to the recording list. Every other value, including unexpected ones,
            // goes to the recorded list.
            if (PlayerManager.Ins.Player.recordInfos.records[i].status == 1) {
                if (count1 < recordingItems.Count) {
                    m_item = recordingItems[count1];
                }
                else {
                    // A new clone is parented under the recording content by the RecordItem
                    // constructor and added to the pool so later passes can reuse it.
                    m_item = new RecordItem(GameObject.Instantiate(trs_recodingitem.gameObject), trs_recodingcontent);
                    recordingItems.Add(m_item);
                }

                count1++;
            }
            else
            {
                if (count2 < recordedItems.Count)
                {
                    m_item = recordedItems[count2];
                }
                else
                {
                    m_item = new RecordItem(GameObject.Instantiate(trs_recodeditem.gameObject), trs_recodedcontent);
                    recordedItems.Add(m_item);
                }

                count2++;
            }

            // Update also reactivates the row, undoing the hide at the start of this method.
            m_item.Update(PlayerManager.Ins.Player.recordInfos.records[i]);

        }
       
    }
   
}

/// <summary>
/// Wraps one cloned row: finds its labels once and rewrites them from a RecordReceiveData each time
/// the row is reused.
/// </summary>
public class RecordItem {
    private Image img_heng;
    private Image img_wx;
    private Text txt_wx;
    private Text txt_time;
    private Text txt_rmb;
    private Text txt_faildres;
    public GameObject entity;
    public Transform parent;
    public RecordReceiveData receiveData;
    /// <summary>
    /// Parents the clone under the list content and resets its local scale to one. The child
    /// lookups assume the clone keeps the template's child names.
    /// </summary>
    public RecordItem(GameObject obj, Transform parent) {
        entity = obj;
        this.parent = parent;


        entity.transform.SetParent(this.parent);
        entity.transform.localScale = Vector3.one;
        img_heng = ObjUtils.FindChild<Image>(entity.transform, "img_heng");
        img_wx = ObjUtils.FindChild<Image>(entity.transform, "img_wx");
        txt_wx = ObjUtils.FindChild<Text>(entity.transform, "txt_wx");
        txt_time = ObjUtils.FindChild<Text>(entity.transform, "txt_time");
        txt_rmb = ObjUtils.FindChild<Text>(entity.transform, "txt_rmb");
        txt_faildres = ObjUtils.FindChild<Text>(entity.transform, "txt_faildres");
        // This label is set once here because it does not depend on the record.
        txt_wx.text = StrUtils.GetStr(95);
    }

    /// <summary>
    /// Stores the record and fills the labels by status. Status 1 shows only the request time,
    /// while 2 to 4 add the pay time on a second line. The status label reuses string 90 for status
    /// 1 and string 91 for status 2, the same strings as the two tab titles. Statuses 3 and 4 show
    /// rejectReason instead. A status outside 1 to 4 changes no text, so the row keeps its previous
    /// labels but is still shown.
    /// </summary>
    public void Update(RecordReceiveData receiveData) {

        this.receiveData = receiveData;
        switch (this.receiveData.status) {
            case 1:
                txt_time.text = StrUtils.GetStr(93) + ":" + this.receiveData.requestTime;
                txt_rmb.text = this.receiveData.money + StrUtils.GetStr(114);
                txt_faildres.text = StrUtils.GetStr(90);
                break;
            case 2:
                txt_time.text = StrUtils.GetStr(93) + ":" + this.receiveData.requestTime +"\n"+StrUtils.GetStr(94)+ ":" + this.receiveData.payTime;
                txt_rmb.text = this.receiveData.money + StrUtils.GetStr(114);
                txt_faildres.text = StrUtils.GetStr(91);
                break;
            case 3:
                txt_time.text = StrUtils.GetStr(93) + ":" + this.receiveData.requestTime + "\n" + StrUtils.GetStr(94) + ":" + this.receiveData.payTime;
                txt_rmb.text = this.receiveData.money+ StrUtils.GetStr(114);
                txt_faildres.text = this.receiveData.rejectReason;
                break;
            case 4:
                txt_time.text = StrUtils.GetStr(93) + ":" + this.receiveData.requestTime + "\n" + StrUtils.GetStr(94) + ":" + this.receiveData.payTime;
                txt_rmb.text = this.receiveData.money+ StrUtils.GetStr(114);
                txt_faildres.text = this.receiveData.rejectReason;
                break;
        }
        entity.SetActive(true);

    }

    /// <summary>
    /// Toggles the row's GameObject. UpdateRecord calls it to hide pooled rows before refilling.
    /// </summary>
    public void SetActive(bool act) {

        entity.gameObject.SetActive(act);
    }

}

public class UIRecordViewController : BaseController
{
    private UIRecordView recordView;
    /// <summary>
    /// Registration under ViewDef.UIRecordView is what lets the close button and other views open
    /// or close this screen by id.
    /// </summary>
    public UIRecordViewController() : base()
    {
        recordView = new UIRecordView(this, LayoutUI.Message, ViewDef.UIRecordView);
        ViewManager.Ins.register(ViewDef.UIRecordView, recordView);
    }

    /// <summary>
    /// The switch has only a default case, so every event goes to the base controller.
    /// </summary>
    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        switch(ev)
        {
          
            default: base.HandleEvent(ev, le); break;
        }
    }
}
