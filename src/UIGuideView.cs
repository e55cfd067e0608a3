/*
 * Runs the step-by-step tutorial overlay. UIGuideView is opened with a step number and reads that
 * step's GuideConfig. It then either shows one of two practice panels (steps 2 and 3) or places a
 * CircleShaderController highlight, the img_push marker and a caption at a configured spot.
 * Afterwards it stores the step in PlayerPrefsManager.GuideStep, which the panel buttons check
 * before moving on to steps 3 and 4. PushDownEvent lets a click reach the first button under the
 * pointer and then closes the guide.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class PushDownEvent : MonoBehaviour, IPointerClickHandler
{

    public void OnPointerClick(PointerEventData eventData)
    {
        PassEvent<IPointerClickHandler>(eventData, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// Raycasts every UI object under the pointer and skips the one that received the click. It
    /// runs the handler on the first remaining hit that has a Button, then closes the guide view.
    /// If no such hit exists, the click is dropped and the guide stays open.
    /// </summary>
    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
            where T : IEventSystemHandler
    {
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);
        GameObject current = data.pointerCurrentRaycast.gameObject;//获取碰撞物体
        for (int i = 0; i < results.Count; i++)
        {
            if (current != results[i].gameObject)//穿透前物体和结果数组中的物体进行对比
            {
                Debug.Log(results[i].gameObject);//打印当前物体名称
                if (results[i].gameObject.GetComponent<Button>() != null)
                {

                    ExecuteEvents.Execute(results[i].gameObject, data, function);//调用接口
                    BaseClass<ViewManager>.Ins.close(ViewDef.UIGuideView);
                    return;


                }

            }

        }
    }
}


public class UIGuideView : BaseEuiView
{
    private Image img_black;
    private Image img_push;
    private Image img_hecheng;
    private Image img_huishou;
    private Text txt_words;
    private Button btn_close;
    private Button btn_hechengtiyan;
    private Button btn_huishoutiyan;


    private CircleShaderController circleController;

    /// <summary>
    /// Canvas height, read in initUI; highlight offsets in UpdateUI are measured from half of it
    /// above or below the centre.
    /// </summary>
    private float H;
    private float W;
    private float offest;
    private int step = 1;

    public UIGuideView(BaseController controller, LayoutUI lay, ViewDef id) : base(controller, lay, id) { }

    public override void initUI()
    {
        base.initUI();

        img_black = FindChild<Image>(Frame.transform, "img_black");
        img_push = FindChild<Image>(img_black.transform, "img_push");
        img_hecheng = FindChild<Image>(Frame.transform, "img_hecheng");
        img_huishou = FindChild<Image>(Frame.transform, "img_huishou");
        txt_words = FindChild<Text>(Frame.transform, "txt_words");
        btn_close = FindChild<Button>(Frame.transform, "btn_close");
        btn_hechengtiyan = FindChild<Button>(img_hecheng.transform, "btn_hechengtiyan");
        btn_huishoutiyan = FindChild<Button>(img_huishou.transform, "btn_huishoutiyan");

        circleController = img_black.GetComponent<CircleShaderController>();
        circleController.InitGuid("CanvasTips(Clone)");

        H = circleController.canvas.GetComponent<RectTransform>().rect.height;
        W = circleController.canvas.GetComponent<RectTransform>().rect.width;

        btn_close.onClick.AddListener(() =>
        {
            SingletonObject<AudioController>.Ins.PlayEffect("click");
            // Closing early counts as finishing the guide: the done flag is saved and the player
            // leaves the Guide state.
            PlayerPrefsManager.IsGuide = true;
            BaseClass<PlayerManager>.Ins.Player.CurrentState = PlayerState.idle;
            BaseClass<ViewManager>.Ins.close(ViewDef.UIGuideView);

        });

        btn_hechengtiyan.onClick.AddListener(() =>
        {
            // Acts only while the guide is at step 2, so clicks outside the tutorial do nothing;
            // reopening the view with 3 advances it.
            if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep==2)
            {
                BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView, 3);
            }
          
        });

        btn_huishoutiyan.onClick.AddListener(() =>
        {
            if (BaseClass<PlayerManager>.Ins.Player.CurrentState == PlayerState.Guide && PlayerPrefsManager.GuideStep==3)
            {
                BaseClass<ViewManager>.Ins.close(ViewDef.UIGuideView);

                // The guide is closed first and reopened at step 4 by a one-shot timer of 1000,
                // leaving a pause between the two steps.
                BaseClass<TimerManager>.Ins.SetOnceTimer(1000, () =>
                {
                    BaseClass<ViewManager>.Ins.open(ViewDef.UIGuideView, 4);

                });

            }


        });



    }

    public override void initData() { base.initData(); }

    public override void open(params object[] args)
    {
        base.open(args);

        // Expects args[1] to be an object array whose first element is the step as a boxed int;
        // any other shape throws here.
        int step = (int)(args[1] as object[])[0];

        UpdateUI(step);

    }

    public override void close(params object[] args) { base.close(args); }

    public void UpdateUI(int step)
    {
        // Past the last configured step, the guide is saved as finished and the player is returned
        // to idle; the step is still looked up and recorded below.
        if (step >= GuideConfig.config.datas.Count)
        {
            PlayerPrefsManager.IsGuide = true;
            BaseClass<PlayerManager>.Ins.Player.CurrentState = PlayerState.idle;
            Debug.Log("完成新手引导");
        }

        GuideConfig config = GuideConfig.Get(step);

        // A hidden step changes nothing on screen but still updates GuideStep at the end.
        if (!config.isHide)
        {
            switch (step)
            {
                case 2:
                    {
                        img_hecheng.gameObject.SetActive(true);
                        img_huishou.gameObject.SetActive(false);
                        txt_words.gameObject.SetActive(false);
                        // Zero arguments go to HightLight and the marker shrinks to zero size at
                        // the origin, so no target is marked while the panel is up.
                        circleController.HightLight(0, 0, 0, 0, 0);
                        img_push.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                        img_push.transform.localPosition = Vector3.zero;
                    }
                    break;
                case 3:
                    {
                        img_hecheng.gameObject.SetActive(false);
                        img_huishou.gameObject.SetActive(true);
                        txt_words.gameObject.SetActive(false);
                        circleController.HightLight(0, 0, 0, 0, 0);
                        img_push.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                        img_push.transform.localPosition = Vector3.zero;
                    }
                    break;
                default:
                    {
                        img_hecheng.gameObject.SetActive(false);
                        img_huishou.gameObject.SetActive(false);
                        txt_words.gameObject.SetActive(true);
                        // x always comes from position[0]; y comes from position[1] only when
                        // highlight is 0.
                        float[] pos = StrUtils.GetFloatArr(config.position);
                        float x= pos[0];
                        float y = 0;
                        //设置高光区域
                        if (config.highlight != 0)
                        {
                            if (config.isShowArrow)
                            {
                                y = H * 0.5f + config.highlight;

                            }
                            else
                            {
                                y = H *-0.5f + config.highlight;
                            }
                        }
                        else
                        {
                            y = pos[1];
                        }

                        // The two radii passed are 1.5 and 1 times config.radius, and the marker
                        // is a square 0.8 times it. For example, radius 100 gives 150, 100 and an
                        // 80 by 80 marker at the same x, y.
                        circleController.HightLight(x,y, config.radius *1.5f, config.radius, 0.3f);
                        img_push.GetComponent<RectTransform>().sizeDelta = new Vector2(config.radius * 0.8f, config.radius * 0.8f);
                        img_push.transform.localPosition = new Vector3(x, y);

                        txt_words.text = StrUtils.GetStr(config.strId);


                    }
                    break;
            }


        }

        // Saved last, so the panel buttons compare against the step just shown.
        PlayerPrefsManager.GuideStep = step;
        Debug.Log("第" + PlayerPrefsManager.GuideStep + "步");


    }

}

public class UIGuideViewController : BaseController
{
    private UIGuideView guideView;


    public UIGuideViewController()
    {
        // Built on the Tips layer and registered under its ViewDef, so the ViewManager open and
        // close calls used in this file can find it.
        guideView = new UIGuideView(this, LayoutUI.Tips, ViewDef.UIGuideView);
        BaseClass<ViewManager>.Ins.register(ViewDef.UIGuideView, guideView);
        // Subscribes to Guide; HandleEvent leaves it to the base handling.
        RegisterEvent(EventDef.Guide);

    }

    public override void HandleEvent(EventDef ev, LogicEvent le)
    {
        base.HandleEvent(ev, le);

    }
}
