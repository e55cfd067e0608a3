/*
 * Runs the invite panel. initUI finds its widgets by child name under the background, fills fixed
 * labels from the string table and wires the share, close and copy buttons. open then fills in the
 * invite code, the invited-player count and the reward total from the player and version data.
 * initUI must run before open, since open writes to the fields that initUI caches.
 */
using UnityEngine;

public class UIInviteView : BaseEuiView
{
    private UnityEngine.UI.Image img_bg;
    private UnityEngine.UI.Button btn_close;

    private UnityEngine.UI.Image img_wenzi;

    private UnityEngine.UI.Image img_zuanshi;

    private UnityEngine.UI.Image img_invitebg;
    private UnityEngine.UI.Text txt_invite;
    private UnityEngine.UI.Text txt_invitecode;

    private UnityEngine.UI.Button btn_copy;
    private UnityEngine.UI.Text txt_copy;

    private UnityEngine.UI.Text txt_person;
    private UnityEngine.UI.Text txt_personcount;
    private UnityEngine.UI.Text txt_reward;
    private UnityEngine.UI.Text txt_rewardcount;

    private UnityEngine.UI.Text txt_wenzi;

    private UnityEngine.UI.Image img_sharebg;
    private UnityEngine.UI.Button btn_wxshare;
    private UnityEngine.UI.Text txt_wxshare;

    private UnityEngine.UI.Text txt_beizhu;

    public UIInviteView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }

    public override void initUI()
    {
        base.initUI();
        img_bg = FindChild<UnityEngine.UI.Image>(Frame.transform, "img_bg");
        btn_close = FindChild<UnityEngine.UI.Button>(img_bg.transform,"btn_close");
        img_wenzi = FindChild<UnityEngine.UI.Image>(img_bg.transform, "img_wenzi");
        img_zuanshi = FindChild<UnityEngine.UI.Image>(img_bg.transform, "img_zuanshi");
        img_invitebg = FindChild<UnityEngine.UI.Image>(img_bg.transform, "img_invitebg");
        // The invite label, the code and the copy button are looked up under img_invitebg rather
        // than img_bg, so moving them elsewhere in the hierarchy breaks these lookups.
        txt_invite = FindChild<UnityEngine.UI.Text>(img_invitebg.transform, "txt_invite");
        txt_invitecode = FindChild<UnityEngine.UI.Text>(img_invitebg.transform, "txt_invitecode");
        btn_copy = FindChild<UnityEngine.UI.Button>(img_invitebg.transform, "btn_copy");
        txt_copy = FindChild<UnityEngine.UI.Text>(btn_copy.transform, "txt_copy");
        txt_person = FindChild<UnityEngine.UI.Text>(img_bg.transform, "txt_person");
        txt_personcount = FindChild<UnityEngine.UI.Text>(img_bg.transform, "txt_personcount");
        txt_reward = FindChild<UnityEngine.UI.Text>(img_bg.transform, "txt_reward");
        txt_rewardcount = FindChild<UnityEngine.UI.Text>(img_bg.transform, "txt_rewardcount");
        txt_wenzi = FindChild<UnityEngine.UI.Text>(img_bg.transform, "txt_wenzi");
        img_sharebg = FindChild<UnityEngine.UI.Image>(img_bg.transform, "img_sharebg");
        btn_wxshare = FindChild<UnityEngine.UI.Button>(img_bg.transform, "btn_wxshare");
        txt_wxshare = FindChild<UnityEngine.UI.Text>(btn_wxshare.transform, "txt_wxshare");
        txt_beizhu = FindChild<UnityEngine.UI.Text>(img_bg.transform, "txt_beizhu");
        txt_invite.text = StrUtils.GetStr(56);
        txt_copy.text = StrUtils.GetStr(41);
        txt_person.text = StrUtils.GetStr(57) + ":";
        txt_reward.text = StrUtils.GetStr(58) + ":";
        txt_wenzi.text = StrUtils.GetStr(60);
        // The share and note labels each join two table strings with no separator between them.
        txt_wxshare.text = StrUtils.GetStr(50) + StrUtils.GetStr(59);
        txt_beizhu.text = StrUtils.GetStr(61) + StrUtils.GetStr(62);

        btn_wxshare.onClick.AddListener(() => {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            SingletonObject<ShareMng>.Ins.Share();
        });

        btn_close.onClick.AddListener(()=> {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // Closing this panel opens the player view in its place; the close runs before the
            // open.
            ViewManager.Ins.close(ViewDef.UIInviteView);
            ViewManager.Ins.open(ViewDef.UIPlayerView);
        });

        btn_copy.onClick.AddListener(() => {
            // Copies the code as it is currently displayed, which open sets through
            // UpdateInvitesuc; unlike the other two buttons, this one plays no click sound.
            APP.Copy(txt_invitecode.text);
        });

    }

    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open(args);
        UpdateInvitesuc();
        txt_personcount.text = PlayerManager.Ins.Player.notify.inviteTotal.ToString();
        // The reward total is the invite count times the per-invite reward, which is parsed from
        // text: 3 invites with "10" shows 30. int.Parse throws if that text is not an integer.
        txt_rewardcount.text = (PlayerManager.Ins.Player.notify.inviteTotal * int.Parse(UpdateManager.Ins.verData.inviteReward)).ToString();
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    public void UpdateInvitesuc()
    {
        // Can be called apart from open to refresh only the displayed code.
        txt_invitecode.text = PlayerManager.Ins.Player.inviteCode;
    }
}
