/*
 * Forwards drag and end-drag pointer events to optional callbacks set by other code, and ignores
 * an event whose callback is unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MyScrollview : MonoBehaviour, IDragHandler, IEndDragHandler {
    public System.Action OnDragCall;
    public System.Action OnEndDragCall;

    public void OnDrag(PointerEventData eventData) {
        if (OnDragCall != null) {
            OnDragCall();
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (OnEndDragCall != null) {
            OnEndDragCall();
        }
    }
}
