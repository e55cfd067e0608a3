/*
 * A help panel that, during initUI, looks up its images, texts and close button by name under
 * Frame. It then fills the four title/body sections and the header from fixed StrUtils ids and
 * wires the close button. The close handler plays the click effect and asks ViewManager to close
 * this view by its ViewDef id. initData, open and close only forward to BaseEuiView.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//拿红包玩法说明
public class UIPlaywayView : BaseEuiView
{
    private Image img_black;
    private Image img_bg;
    private Image img_setbg;
    private Text txt_hechengtitle;
    private Text txt_hecheng;
    private Text txt_zuanshititle;
    private Text txt_zuanshi;
    private Text txt_shouyititle;
    private Text txt_shouyi;
    private Text txt_invitetitle;
    private Text txt_invite1;
    private Text txt_invite2;
    private Image img_titlebg;
    private Text txt_title;
    private Button btn_close;
    public UIPlaywayView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }

    public override void initUI()
    {
        base.initUI();
        // Each lookup searches under a parent found earlier (img_setbg under img_bg, the section
        // texts under img_setbg, txt_title under img_titlebg), so the statements must keep this
        // order.
        img_black = FindChild<Image>(Frame.transform, "img_black");
        img_bg = FindChild<Image>(Frame.transform, "img_bg");
        img_setbg = FindChild<Image>(img_bg.transform, "img_setbg");
        txt_hechengtitle = FindChild<Text>(img_setbg.transform, "txt_hechengtitle");
        txt_hecheng = FindChild<Text>(img_setbg.transform, "txt_hecheng");
        txt_zuanshititle = FindChild<Text>(img_setbg.transform, "txt_zuanshititle");
        txt_zuanshi = FindChild<Text>(img_setbg.transform, "txt_zuanshi");
        txt_shouyititle = FindChild<Text>(img_setbg.transform, "txt_shouyititle");
        txt_shouyi = FindChild<Text>(img_setbg.transform, "txt_shouyi");
        txt_invitetitle = FindChild<Text>(img_setbg.transform, "txt_invitetitle");
        txt_invite1 = FindChild<Text>(img_setbg.transform, "txt_invite1");
        txt_invite2 = FindChild<Text>(img_setbg.transform, "txt_invite2");
        img_titlebg = FindChild<Image>(img_bg.transform, "img_titlebg");
        txt_title = FindChild<Text>(img_titlebg.transform, "txt_title");
        btn_close = FindChild<Button>(img_bg.transform, "btn_close");
        //名称
        txt_hechengtitle.text = StrUtils.GetStr(4000);
        txt_hecheng.text = StrUtils.GetStr(4001);
        txt_zuanshititle.text = StrUtils.GetStr(4002);
        txt_zuanshi.text = StrUtils.GetStr(4003);
        txt_shouyititle.text = StrUtils.GetStr(4004);
        txt_shouyi.text = StrUtils.GetStr(4005);
        txt_invitetitle.text = StrUtils.GetStr(4006);
        txt_invite1.text = StrUtils.GetStr(4007);
        txt_invite2.text = StrUtils.GetStr(4008);
        txt_title.text=StrUtils.GetStr(3);
        //事件
        btn_close.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // Closing goes through ViewManager with this view's ViewDef rather than calling close
            // directly, so the manager drives this view's close override.
            BaseClass<ViewManager>.Ins.close(ViewDef.UIPlaywayView);

        });
    }
    public override void initData()
    {
        base.initData();
    }

    /// <summary>
    /// Nothing is refreshed here, so the panel shows the texts set in initUI every time it opens.
    /// </summary>
    public override void open(params object[] args)
    {
        base.open(args);
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }
}
