// Engine stand-in (Unity is not rebuilt): the event system; the host delivers pointer events through ExecuteEvents.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public partial struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance { get; set; }
    }

    public partial class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        // The scene's event system; when the (unwritten) scene has none, a placeholder one.
        public static EventSystem current
        {
            get
            {
                // Unity gives null when the scene has no event system; this stub instead creates a
                // placeholder one and keeps it.
                if (s_Current == null) s_Current = FindObjectOfType<EventSystem>() ?? GameObject.Placeholder("EventSystem", true).GetComponent<EventSystem>();
                return s_Current;
            }
            set => s_Current = value;
        }

        // Every raycast-target Graphic of an active object whose rectangle (in the canvas plane, where a
        // screen pixel is a unit) holds the pointer; the one drawn last (last in the hierarchy) comes first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var hits = new List<GameObject>();
            foreach (GameObject root in Engine.Roots)
                foreach (Transform t in root.m_Transform.Descendants())
                {
                    GameObject go = t.m_GameObject;
                    Graphic g = go.GetComponents<Graphic>().FirstOrDefault();
                    if (g == null || !g.raycastTarget || !g.isActiveAndEnabled || !(t is RectTransform rt)) continue;
                    Vector3 s = t.lossyScale;
                    Vector3 p = t.position;
                    Rect r = rt.rect;
                    // Only scale and position are undone, not rotation, so a rotated element is
                    // tested as if unrotated, unlike Unity's graphic raycaster.
                    Vector2 local = new Vector2((eventData.position.x - p.x) / s.x, (eventData.position.y - p.y) / s.y);
                    if (s.x != 0 && s.y != 0 && r.Contains(local)) hits.Add(go);
                }
            hits.Reverse();
            raycastResults.Clear();
            // Distance holds the hit's rank, 0 for the topmost, rather than a distance as Unity's
            // raycasters report it.
            raycastResults.AddRange(hits.Select((go, i) => new RaycastResult { gameObject = go, distance = i }));
        }
    }

    public static partial class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);

        // Calls the handler on every active and enabled component of target that implements T.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in target.ComponentsSnapshot())
            {
                if (!(c is T handler) || (c is Behaviour b && !b.enabled)) continue;
                try { functor(handler, eventData); }
                catch (System.Exception e) { Debug.LogException(e); }
                any = true;
            }
            return any;
        }
    }
}
