/*
 * Shows a top bar with the player's Diamond count, icon, MaxLevel and a marker on the player
 * button, all read from PlayerManager's Player. initUI resolves the children by name from Frame,
 * hides txt_uid and makes the player button open UIPlayerView. Each open refreshes the values and
 * the marker, and because UpdatTopinfo and SetRed are public they can also be called again while
 * the view stays open.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITopInfoView : BaseEuiView
{
    private Image img_zuanshibg;
    private Image img_zuanshidi;
    private Image img_zuanshi;
    private Text txt_zuanshi;
    private Image img_mask;
    private Image img_icon;
    private Button btn_player;
    private Button btn_test;
    private Image img_lvbg;
    private Text txt_lv;
    private Text txt_uid;
    private Image img_playerred;

    public UITopInfoView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }

    public override void initUI()
    {
        base.initUI();
        this.img_zuanshibg = this.FindChild<Image>(this.Frame.transform, "img_zuanshibg");
        this.img_zuanshidi = this.FindChild<Image>(this.img_zuanshibg.transform, "img_zuanshidi");
        this.img_zuanshi = this.FindChild<Image>(this.img_zuanshidi.transform, "img_zuanshi");
        this.txt_zuanshi = this.FindChild<Text>(this.img_zuanshibg.transform, "txt_zuanshi");
        this.img_mask = this.FindChild<Image>(this.Frame.transform, "img_mask");
        this.img_icon = this.FindChild<Image>(this.img_mask.transform, "img_icon");
        this.btn_player = this.FindChild<Button>(this.img_mask.transform, "btn_player");
        this.btn_test = this.FindChild<Button>(this.Frame.transform, "btn_test");
        this.img_lvbg = this.FindChild<Image>(this.Frame.transform, "img_lvbg");
        this.txt_lv = this.FindChild<Text>(this.img_lvbg.transform, "txt_lv");
        this.txt_uid = this.FindChild<Text>(this.Frame.transform, "txt_uid");
        this.img_playerred = this.FindChild<Image>(this.Frame.transform, "img_playerred");

        // Plays the click effect and then opens UIPlayerView.
        btn_player.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.open(ViewDef.UIPlayerView);
        });

        btn_test.onClick.AddListener(() =>
        {
        });
        // Hidden once at setup, and no code here shows it again.
        txt_uid.gameObject.SetActive(false);
    }

    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open(args);
        // The values are read again from Player on every open, so numbers that changed while the
        // view was closed appear when it opens.
        UpdatTopinfo();
        SetRed();
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    public void SetRed()
    {
        // The marker is visible if notify.inviteNew is above zero or ShowInvite is true. For
        // example, inviteNew 0 with ShowInvite false hides it, and inviteNew 2 shows it whatever
        // ShowInvite is.
        img_playerred.gameObject.SetActive(BaseClass<PlayerManager>.Ins.Player.notify.inviteNew > 0 || BaseClass<PlayerManager>.Ins.Player.ShowInvite);
    }
    /// <summary>
    /// 更新顶部信息
    /// </summary>
    public void UpdatTopinfo()
    {
        // Each text is a plain ToString of the number, with no formatting or grouping applied.
        txt_zuanshi.text = BaseClass<PlayerManager>.Ins.Player.Diamond.ToString();
        LoadUtils.SetImage(BaseClass<PlayerManager>.Ins.Player.Icon, img_icon, "");
        txt_lv.text = BaseClass<PlayerManager>.Ins.Player.MaxLevel.ToString();
    }
}
