// Stand-in for Unity's UI event system (UIBehaviour, EventSystem, the input modules and the event dispatch): not
// the engine; only the members this project calls. Each frame the current event system lets its first enabled
// input module read the pointer, raycasts the canvases and sends enter, exit, down, up, click and drag events to
// the handlers of the objects hit, as Unity's pointer input modules do.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public partial class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        protected override void OnEnable()
        {
            if (current == null) current = this;
        }

        protected override void OnDisable()
        {
            if (current == this) current = null;
        }

        private void Update()
        {
            if (current != this) return;
            foreach (BaseInputModule module in gameObject.GetComponents<BaseInputModule>())
            {
                if (!module.isActiveAndEnabled) continue;
                module.Process();
                return;
            }
        }

        /// <summary>Hits of every active raycaster, the top-most graphic first.</summary>
        internal void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GraphicRaycaster raycaster in GraphicRaycaster.enabledRaycasters.ToArray()) raycaster.Raycast(eventData, raycastResults);
        }
    }

    public partial class BaseInputModule : UIBehaviour
    {
        private const float dragThreshold = 10f;
        [NonSerialized] private PointerEventData pointer;
        [NonSerialized] private bool wasPressed;

        /// <summary>Reads the pointer and sends this frame's events.</summary>
        internal virtual void Process() { }

        internal void ProcessPointer(Vector2 position, bool pressed)
        {
            PointerEventData data = pointer ??= new PointerEventData(EventSystem.current);
            bool moved = data.position != position;
            data.position = position;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, results);
            GameObject over = results.Count > 0 ? results[0].gameObject : null;

            if (pressed && !wasPressed)
            {
                data.pressPosition = position;
                data.eligibleForClick = true;
                data.dragging = false;
                data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(over, data, (h, d) => h.OnPointerDown(d)) ?? GetEventHandler<IPointerClickHandler>(over);
                data.pointerDrag = GetEventHandler<IDragHandler>(over);
            }
            else if (!pressed && wasPressed)
            {
                Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
                GameObject clicked = GetEventHandler<IPointerClickHandler>(over);
                if (data.eligibleForClick && clicked != null && clicked == data.pointerPress) Execute<IPointerClickHandler>(clicked, data, (h, d) => h.OnPointerClick(d));
                if (data.dragging) Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
                data.eligibleForClick = data.dragging = false;
                data.pointerPress = data.pointerDrag = null;
            }
            wasPressed = pressed;

            EnterAndExit(data, over);

            if (!moved || !pressed || data.pointerDrag == null) return;
            if (!data.dragging && (position - data.pressPosition).sqrMagnitude >= dragThreshold * dragThreshold)
            {
                Execute<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag(d));
                data.dragging = true;
            }
            if (!data.dragging) return;
            // A drag takes the press over: the pressed object gets its up and no click.
            if (data.pointerPress != data.pointerDrag)
            {
                Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
                data.eligibleForClick = false;
                data.pointerPress = null;
            }
            Execute<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag(d));
        }

        /// <summary>Exit for the objects the pointer left, enter for those it came over, below their common parent.</summary>
        private static void EnterAndExit(PointerEventData data, GameObject over)
        {
            if (over == data.pointerEnter && over != null) return;
            if (over == null || data.pointerEnter == null)
            {
                foreach (GameObject left in data.hovered.ToArray()) Execute<IPointerExitHandler>(left, data, (h, d) => h.OnPointerExit(d));
                data.hovered.Clear();
                data.pointerEnter = null;
                if (over == null) return;
            }

            Transform common = over.transform;
            while (common != null && !data.hovered.Contains(common.gameObject)) common = common.parent;
            for (Transform t = data.pointerEnter?.transform; t != null && t != common; t = t.parent)
            {
                Execute<IPointerExitHandler>(t.gameObject, data, (h, d) => h.OnPointerExit(d));
                data.hovered.Remove(t.gameObject);
            }
            data.pointerEnter = over;
            for (Transform t = over.transform; t != null && t != common; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, data, (h, d) => h.OnPointerEnter(d));
                data.hovered.Add(t.gameObject);
            }
        }

        /// <summary>Calls the handlers of one object (active and enabled ones); an exception is logged, as Unity does.</summary>
        private static bool Execute<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool handled = false;
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                handled = true;
                try
                {
                    call(handler, data);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handled;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(target);
            Execute(handler, data, call);
            return handler;
        }

        /// <summary>The object or its nearest parent with an active handler of the kind.</summary>
        private static GameObject GetEventHandler<T>(GameObject target) where T : IEventSystemHandler
        {
            for (Transform t = target?.transform; t != null; t = t.parent)
            {
                foreach (T handler in t.gameObject.GetComponents<T>())
                {
                    if (!(handler is Behaviour behaviour) || behaviour.isActiveAndEnabled) return t.gameObject;
                }
            }
            return null;
        }
    }
}
