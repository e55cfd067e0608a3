// Engine stand-in (Unity is not rebuilt): uGUI components hold their state and raise their events; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get; set; } = true;
    }

    public partial class MaskableGraphic : Graphic { }

    public partial class Text : MaskableGraphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
    }

    public partial class Image : MaskableGraphic
    {
        float m_FillAmount = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// Only the interactable flag counts here; in Unity, a CanvasGroup above that disallows
        /// interaction also makes this false.
        /// </summary>
        public bool IsInteractable() => interactable;
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        public partial class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks in this stub; Unity's Button reacts only to the left one.
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }

        // A clone starts with no runtime listeners, as in Unity.
        internal override void OnCloned() => m_OnClick = new ButtonClickedEvent();
    }

    public partial class Slider : Selectable
    {
        float m_Value;
        /// <summary>
        /// Clamps to 0..1 and raises no event; Unity clamps to minValue..maxValue and raises
        /// onValueChanged.
        /// </summary>
        public virtual float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public partial class InputField : Selectable
    {
        public partial class OnChangeEvent : UnityEvent<string> { }
        public partial class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public OnChangeEvent onValueChanged { get; private set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; private set; } = new SubmitEvent();
        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        internal override void OnCloned()
        {
            onValueChanged = new OnChangeEvent();
            onEndEdit = new SubmitEvent();
        }
    }

    public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public float verticalNormalizedPosition { get; set; } = 1;

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        // The content follows the pointer.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            SetContentAnchoredPosition(content.anchoredPosition + eventData.delta);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (content != null) content.anchoredPosition = position;
        }
    }

    public partial class ContentSizeFitter : UIBehaviour
    {
        /// <summary>
        /// Empty here, so nothing is resized; Unity's fitter sizes the rect to its content.
        /// </summary>
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }
}
