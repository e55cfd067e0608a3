/*
 * Uses a ScrollRect as a joystick. Dragging moves content; OnDrag clamps it to a circle whose
 * radius is content width times dis, copies its position into x and y, and aims the current
 * entity's dotted sight with it. Ending a drag hides the first child and zeroes x and y.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Joystick : ScrollRect
{
    //计算摇杆最大半径
    private float mradius;
    //判断是否松手
    private const float dis = 1f;
    //摇杆属性
    public float x;
    public float y;

    private Transform stick;
    protected override void Start()
    {
        base.Start();
        // Read once in Start, so the radius does not follow later resizes of content.
        mradius = this.content.sizeDelta.x * dis;
        stick = transform.GetChild(0);
    }

    public void Show()
    {
        // Moves content to unit length in the same direction; a zero position stays zero.
        SetContentAnchoredPosition(content.anchoredPosition.normalized);
    }

    /// <summary>
    /// 开始拖拽
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
    }

    /// <summary>
    /// 处理拖拽
    /// </summary>
    /// <param name="data"></param>
    public override void OnDrag(PointerEventData data)
    {
        base.OnDrag(data);
        Vector2 pos = content.anchoredPosition;
        if (pos.magnitude > mradius)
        {
            // With a radius of 100, a drag to (120, 160), which has length 200, is clamped to (60,
            // 80).
            pos = pos.normalized * mradius;
            SetContentAnchoredPosition(pos);
        }
        x = content.anchoredPosition.x;
        y = content.anchoredPosition.y;
        BaseClass<PlayerManager>.Ins.Player.CurrentEntity.dotted.Sight(new Vector2(x,y));
    }

    /// <summary>
    /// 结束拖拽
    /// </summary>
    /// <param name="data"></param>
    public override void OnEndDrag(PointerEventData data)
    {
        base.OnEndDrag(data);
        stick.gameObject.SetActive(false);
        //重置摇杆
        x = 0;
        y = 0;
    }
}
