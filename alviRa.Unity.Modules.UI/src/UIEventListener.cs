/*
 * Turns EventSystem callbacks on its GameObject into C# events, one per handled interface, each
 * invoked only when it has subscribers.
 */
using System;
using UnityEngine.EventSystems;

namespace alviRa.Unity.Modules.UI
{
    /// <summary>
    /// Because it implements every listed handler, this object takes those events itself. While it
    /// is enabled, a parent with the same interfaces, such as a ScrollRect for drags, no longer
    /// gets them, even when nothing is subscribed here.
    /// </summary>
    class UIEventListener : UIBehaviour,
    IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler,
    IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler,
    IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Pointer events arrive only when a raycaster hits something on this object or a child,
        /// such as a Graphic with raycastTarget on.
        /// </summary>
        public event Action<PointerEventData> onPointerEnter;
        public event Action<PointerEventData> onPointerExit;
        public event Action<PointerEventData> onPointerClick;
        public event Action<PointerEventData> onPointerDown;
        public event Action<PointerEventData> onPointerUp;
        /// <summary>
        /// Select and deselect carry BaseEventData rather than PointerEventData, because they come
        /// from selection changes, not from a pointer.
        /// </summary>
        public event Action<BaseEventData> onSelect;
        public event Action<BaseEventData> onDeselect;
        public event Action<PointerEventData> onBeginDrag;
        public event Action<PointerEventData> onDrag;
        public event Action<PointerEventData> onEndDrag;

        void ISelectHandler.OnSelect(BaseEventData eventData)
        {
            onSelect?.Invoke(eventData);
        }

        void IDeselectHandler.OnDeselect(BaseEventData eventData)
        {
            onDeselect?.Invoke(eventData);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            onDrag?.Invoke(eventData);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            onEndDrag?.Invoke(eventData);
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            onBeginDrag?.Invoke(eventData);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            onPointerUp?.Invoke(eventData);
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            onPointerDown?.Invoke(eventData);
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            onPointerClick?.Invoke(eventData);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            onPointerExit?.Invoke(eventData);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter?.Invoke(eventData);
        }
    }
}
