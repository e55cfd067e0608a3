/*
 * A settings panel with music and sound toggles. initUI finds the child widgets by name and
 * registers the three button handlers. Each toggle flips the visibility of its "on" image and
 * stores the new visibility as the matching PlayerPrefsManager switch, so the image state and the
 * stored setting move together. open calls UpdateSet, which reloads the labels and sets both
 * images from the stored switches, so the panel reflects saved values each time it is shown.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

//设置
public class UISetView : BaseEuiView
{
    private Image img_black;
    private Image img_bg;
    private Button btn_close;
    private Image img_title;
    private Text txt_title;
    private Image img_setbg;
    private Transform trs_music;
    private Image img_music;
    private Text txt_music;
    private Button btn_music;
    private Image img_musicon;
    private Transform trs_sound;
    private Image img_sound;
    private Text txt_sound;
    private Button btn_sound;
    private Image img_soundon;
    public UISetView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }

    public override void initUI()
    {
        base.initUI();
        img_black = FindChild<Image>(Frame.transform,"img_black");
        img_bg = FindChild<Image>(Frame.transform, "img_bg");
        btn_close = FindChild<Button>(img_bg.transform, "btn_close");
        img_title = FindChild<Image>(img_bg.transform, "img_title");
        txt_title = FindChild<Text>(img_title.transform, "txt_title");
        img_setbg = FindChild<Image>(img_bg.transform, "img_setbg");
        // Each toggle group holds an icon, a label and a button, and its "on" image is looked up
        // under the button, so the button must be found first.
        trs_music = FindChild<Transform>(img_setbg.transform, "trs_music");
        img_music = FindChild<Image>(trs_music.transform, "img_music");
        txt_music = FindChild<Text>(trs_music.transform, "txt_music");
        btn_music = FindChild<Button>(trs_music.transform, "btn_music");
        img_musicon = FindChild<Image>(btn_music.transform, "img_musicon");
        trs_sound = FindChild<Transform>(img_setbg.transform, "trs_sound");
        img_sound = FindChild<Image>(trs_sound.transform, "img_sound");
        txt_sound = FindChild<Text>(trs_sound.transform, "txt_sound");
        btn_sound = FindChild<Button>(trs_sound.transform, "btn_sound");
        img_soundon = FindChild<Image>(btn_sound.transform, "img_soundon");

    

        btn_music.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // The on-image's active flag is the toggle value. It is flipped first and read back
            // afterwards, so if the image was shown it becomes hidden and MusicSwitch is stored as
            // false.
            img_musicon.gameObject.SetActive(!img_musicon.gameObject.activeSelf);
            PlayerPrefsManager.MusicSwitch = img_musicon.gameObject.activeSelf;
        });
        btn_sound.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // This works the same way as the music toggle, writing the flipped visibility of
            // img_soundon to SoundSwitch.
            img_soundon.gameObject.SetActive(!img_soundon.gameObject.activeSelf);
            PlayerPrefsManager.SoundSwitch = img_soundon.gameObject.activeSelf;

        });
        btn_close.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.close(ViewDef.UISetView);

        });
    }
    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open(args);
        // UpdateSet runs after base.open, so each opening resets both images to the stored
        // switches and reloads the strings.
        UpdateSet();

    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    /// <summary>
    /// This uses fields assigned in initUI, so it must only be called after initUI has run. Ids 5,
    /// 33 and 34 supply the header, music label and sound label.
    /// </summary>
    public void UpdateSet()
    {
        txt_title.text = StrUtils.GetStr(5);
        txt_music.text = StrUtils.GetStr(33);
        txt_sound.text = StrUtils.GetStr(34);
        img_musicon.gameObject.SetActive(PlayerPrefsManager.MusicSwitch);
        img_soundon.gameObject.SetActive(PlayerPrefsManager.SoundSwitch);
    }
}
