/*
 * Shows a scrollable text panel in one of three modes chosen by an integer passed when the view
 * opens. initUI looks up each child component by name under Frame and must run before open,
 * because every later step uses those cached fields. open passes the chosen mode to UpdateText,
 * which sets the title and either fills and sizes the text block or switches to the second scroll
 * view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UITextView : BaseEuiView
{
    private Image img_bg;
    private Image img_titlebg;
    private Text txt_title;
    private Button btn_close;
    private ScrollRect scr_wordsbg;
    private ScrollRect scr_question;
    private Image img_viewport;
    private Transform trs_content;
    private Text txt_words;

    public UITextView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }

    public override void initUI()
    {
        base.initUI();
        this.img_bg = this.FindChild<Image>(this.Frame.transform, "img_bg");
        this.img_titlebg = this.FindChild<Image>(this.img_bg.transform, "img_titlebg");
        this.txt_title = this.FindChild<Text>(this.img_titlebg.transform, "txt_title");
        this.btn_close = this.FindChild<Button>(this.img_bg.transform, "btn_close");
        this.scr_wordsbg = this.FindChild<ScrollRect>(this.img_bg.transform, "scr_wordsbg");
        this.scr_question = this.FindChild<ScrollRect>(this.img_bg.transform, "scr_question");
        this.img_viewport = this.FindChild<Image>(this.scr_wordsbg.transform, "img_viewport");
        this.trs_content = this.FindChild<Transform>(this.img_viewport.transform, "trs_content");
        this.txt_words = this.FindChild<Text>(this.trs_content.transform, "txt_words");

        // Plays the click sound first, then asks ViewManager to close this view by its ViewDef.
        btn_close.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            BaseClass<ViewManager>.Ins.close(ViewDef.UITextView);
        });
    }

    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open(args);
        // Expects args[1] to be an object[] whose first element is a boxed int. If args[1] is some
        // other type, the as cast yields null and indexing it throws.
        var _args = args[1] as object[];
        this.UpdateText((int)_args[0]);
        // Runs after the text is swapped so that a scroll offset left from an earlier opening does
        // not carry over to the new text.
        trs_content.localPosition = Vector3.zero;
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }
    /// <summary>
    /// 1:用户协议 2隐私政策 3客服详情
    /// </summary>
    /// <param name="type"></param>
    public void UpdateText(int type)
    {
        // Any value other than 1, 2 or 3 changes nothing, so the panel keeps whatever title and
        // text it showed last time.
        switch (type)
        {
            case 1:
                scr_wordsbg.gameObject.SetActive(true);
                scr_question.gameObject.SetActive(false);
                txt_title.text = StrUtils.GetStr(134);
                txt_words.text = BaseClass<PlayerManager>.Ins.Player.XieYi;
                // Forces the layout now so the text's rect height matches the new string before
                // the next line reads it. Without it, the height from the previous text would be
                // used.
                txt_words.GetComponent<ContentSizeFitter>().SetLayoutVertical();
                // Sizes the content to 730 wide and as tall as the text so the scroll range fits
                // it, e.g. a text rect 1200 high gives a 730×1200 content area.
                trs_content.GetComponent<RectTransform>().sizeDelta = new Vector2(730f, txt_words.GetComponent<RectTransform>().rect.height);
                break;
            case 2:
                scr_wordsbg.gameObject.SetActive(true);
                scr_question.gameObject.SetActive(false);
                txt_title.text = StrUtils.GetStr(135);
                txt_words.text = BaseClass<PlayerManager>.Ins.Player.YinSi;
                txt_words.GetComponent<ContentSizeFitter>().SetLayoutVertical();
                trs_content.GetComponent<RectTransform>().sizeDelta = new Vector2(730f, txt_words.GetComponent<RectTransform>().rect.height);
                break;
            case 3:
                // This branch only changes the title and which scroll view is shown, and txt_words
                // keeps its previous contents.
                txt_title.text = StrUtils.GetStr(66);
                scr_wordsbg.gameObject.SetActive(false);
                scr_question.gameObject.SetActive(true);
                break;
        }
    }
}
