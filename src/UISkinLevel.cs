/*
 * Popup that offers an ad-funded character upgrade, showing the current level's icon next to the
 * next level's icon. `open` expects `args[1]` to be an object array holding a confirm callback, a
 * close callback and an int level. Closing runs the close callback. The skin button plays a
 * rewarded ad that is passed the confirm callback. Both buttons close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UISkinLevel : BaseEuiView
{
    Button btn_close;
    Image img_toicon;
    Image img_tolevel;
    Text txt_tolevel;
    Image img_fromicon;
    Image img_fromlevel;
    Text txt_fromlevel;
    Image img_zhuan;
    Button btn_skin;
    Text txt_skin;
    Image img_quan;
    Text txt_downtime;

    bool isOpen;
    Action enterAction;
    Action closeAction;

    int level;
    float timer = 4f;
    public UISkinLevel(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }
    public override void initUI()
    {
        base.initUI();
        btn_close = this.FindChild<Button>(Frame.transform, "btn_close");
        img_toicon = this.FindChild<Image>(Frame.transform, "img_toicon");
        img_tolevel = this.FindChild<Image>(img_toicon.transform, "img_tolevel");
        txt_tolevel = this.FindChild<Text>(img_tolevel.transform, "txt_tolevel");
        img_fromicon = this.FindChild<Image>(Frame.transform, "img_fromicon");
        img_fromlevel = this.FindChild<Image>(img_fromicon.transform, "img_fromlevel");
        txt_fromlevel = this.FindChild<Text>(img_fromlevel.transform, "txt_fromlevel");

        img_zhuan = this.FindChild<Image>(Frame.transform, "img_zhuan");
        btn_skin = this.FindChild<Button>(Frame.transform, "btn_skin");
        txt_skin = this.FindChild<Text>(btn_skin.transform, "txt_skin");
        img_quan = this.FindChild<Image>(Frame.transform, "img_quan");
        txt_downtime = this.FindChild<Text>(img_quan.transform, "txt_downtime");

        btn_close.onClick.AddListener(OnclickClose);
        btn_skin.onClick.AddListener(OnClickSkin);

    }
    /// <summary>
    /// The close callback may be null, and in that case it is skipped.
    /// </summary>
    void OnclickClose()
    {
        closeAction?.Invoke();
        onClose();
    }
    void OnClickSkin()
    {
        // The confirm callback goes to the ad manager rather than being run here, and the popup
        // closes right after the ad request.
        AdMng.Ins.PlayRewardedAd(AdsIndex.SkinLevel, enterAction);
        onClose();
    }
    public override void initData()
    {
        base.initData();
    }
    public override void open(params object[] args)
    {
        base.open(args);
        // `args[1]` must be an object array of at least three items, with an int at index 2, or
        // the cast and indexing here fail.
        object[] param = args[1] as object[];

        enterAction = param[0] as Action;
        closeAction = param[1] as Action;

        level = (int)param[2];

        // The level is shown one higher than the stored value. A stored level of 2 shows "LV 3",
        // moving to "LV 4", and character configs 3 and 4 supply the icons.
        txt_fromlevel.text = "LV " + (level + 1);
        LoadUtils.SetImage(CharacterConfig.Get(level + 1).res, img_fromicon, "Texture/Role/");
        txt_tolevel.text = "LV " + (level + 2);
        LoadUtils.SetImage(CharacterConfig.Get(level + 2).res, img_toicon, "Texture/Role/");
    }
    public override void close(params object[] args)
    {
        base.close(args);
    }
    public override void Update()
    {
        base.Update();
    }
}
