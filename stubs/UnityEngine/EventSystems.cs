// Stand-in for UnityEngine.EventSystems: the pointer and drag handler interfaces, event data, the
// EventSystem (what lies under the pointer) and ExecuteEvents. Written for this project.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public bool dragging;
        public RaycastResult pointerCurrentRaycast;
        public GameObject pointerPress;
        public GameObject pointerDrag;
    }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable() { current = this; }

        /// <summary>What lies under the pointer: the hovered object, then its parents.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // The pointer position is ignored: the hovered object and all its parents count as
            // hit, with no raycast against graphics, unlike Unity, which lists only the raycast
            // targets under that position.
            for (Transform t = Input.hovered?.transform; t != null; t = t.parent)
                raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>Calls the function on every active handler of that kind on the object.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in target.components.ToArray())
                if (c is T handler && (!(c is Behaviour b) || b.enabled))
                {
                    any = true;
                    // An exception thrown by a handler escapes to the caller here, unlike Unity's
                    // ExecuteEvents, which logs it and goes on.
                    functor(handler, eventData);
                }
            return any;
        }

        /// <summary>The object itself or its nearest parent that handles events of that kind.</summary>
        public static GameObject GetEventHandler<T>(GameObject target) where T : IEventSystemHandler
        {
            for (Transform t = target?.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components)
                    if (c is T && (!(c is Behaviour b) || b.enabled)) return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handler = GetEventHandler<T>(target);
            Execute(handler, eventData, functor);
            return handler;
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, e) => h.OnPointerExit((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler => (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler => (h, e) => h.OnEndDrag((PointerEventData)e);
    }
}
