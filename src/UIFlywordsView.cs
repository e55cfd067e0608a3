/*
 * Shows floating text: initUI caches and hides a template, and FlyWords clones it with a prefix, a
 * looked-up string and a suffix, places the clone at the template's spot, and Move slides it up
 * and destroys it after one second. initUI must run before FlyWords.
 */
using DG.Tweening;
using UnityEngine;

public class UIFlywordsView : BaseEuiView
{
    private UnityEngine.UI.Text txt_fly;

    public UIFlywordsView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id)
    {

    }

    public override void initUI()
    {
        base.initUI();
        txt_fly = FindChild<UnityEngine.UI.Text>(Frame.transform,"txt_fly");
        txt_fly.gameObject.SetActive(false);
    }

    public override void initData()
    {
        base.initData();
    }

    public override void open(params object[] args)
    {
        base.open(args);
    }

    public override void close(params object[] args)
    {
        base.close(args);
    }

    public void FlyWords(int str,string forw,string back)
    {
        GameObject obj = Object.Instantiate(txt_fly.gameObject);
        obj.GetComponent<UnityEngine.UI.Text>().text = forw + StrUtils.GetStr(str) + back;
        obj.transform.SetParent(txt_fly.transform.parent);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = txt_fly.transform.localPosition;
        obj.SetActive(true);
        Move(obj);
    }

    public void Move(GameObject obj)
    {
        // The one-second destroy delay matches the one-second tween, so each clone is removed just
        // as it reaches local Y 380.
        Object.Destroy(obj,1f);
        var ta = obj.transform.DOLocalMoveY(380, 1f, false);
    }
}
