// Stand-in for Unity's Input (mouse position and buttons, held keys, axes) and for the input that
// the Unity player feeds the EventSystem: Engine.Click / Drag / Hover / HoldKey / Type play a
// user's pointer and keys over the frames they take, reaching the pointer and drag handlers,
// Button.onClick and the OnMouse messages of the object under the pointer. Written for this project.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum KeyCode { O = 111, P = 112 }

    public static class Input
    {
        static readonly Dictionary<KeyCode, float> keysHeldUntil = new Dictionary<KeyCode, float>();
        static bool buttonUp;
        static Vector3 lastMousePosition;
        internal static GameObject hovered;
        internal static readonly List<Action> pending = new List<Action>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonUp(int button) => button == 0 && buttonUp;
        public static bool GetKey(KeyCode key) => keysHeldUntil.TryGetValue(key, out float until) && Time.time <= until + 0.0001f;

        /// <summary>"Mouse X" and "Mouse Y": how far the pointer moved this frame.</summary>
        public static float GetAxis(string axisName) =>
            axisName == "Mouse X" ? mousePosition.x - lastMousePosition.x : axisName == "Mouse Y" ? mousePosition.y - lastMousePosition.y : 0f;

        internal static void Reset()
        {
            keysHeldUntil.Clear();
            buttonUp = false;
            hovered = null;
            pending.Clear();
            mousePosition = lastMousePosition = Vector3.zero;
        }

        internal static void HoldKey(KeyCode key, float seconds) => keysHeldUntil[key] = Time.time + seconds;
        internal static void Release() => buttonUp = true;

        /// <summary>Runs the pointer events queued for this frame (before Update, as the
        /// EventSystem does), then OnMouseOver for the hovered object.</summary>
        internal static void DispatchPointer()
        {
            var actions = pending.ToArray();
            pending.Clear();
            foreach (var action in actions) Engine.Run(action);
            if (hovered) Engine.SendMouse(hovered, "OnMouseOver");
        }

        internal static void EndFrame() { buttonUp = false; lastMousePosition = mousePosition; }
    }

    public static partial class Engine
    {
        static PointerEventData NewEventData(GameObject target) => new PointerEventData
        {
            position = target.transform.position,
            pointerCurrentRaycast = new RaycastResult { gameObject = target },
        };

        internal static void SendMouse(GameObject target, string message)
        {
            foreach (var c in target.components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) SendMessage(mb, message);
        }

        /// <summary>Moves the pointer onto the object: exit events for what it leaves, enter events for
        /// the object and its parents, OnMouseEnter for the object.</summary>
        static void MoveTo(GameObject target)
        {
            var old = Input.hovered;
            if (old == target) return;
            var data = NewEventData(target);
            var oldChain = new List<GameObject>();
            for (Transform t = old ? old.transform : null; t != null; t = t.parent) oldChain.Add(t.gameObject);
            var newChain = new List<GameObject>();
            for (Transform t = target.transform; t != null; t = t.parent) newChain.Add(t.gameObject);
            if (old)
            {
                SendMouse(old, "OnMouseExit");
                foreach (var go in oldChain) if (!newChain.Contains(go)) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            }
            Input.hovered = target;
            Input.mousePosition = target.transform.position;
            foreach (var go in newChain) if (!oldChain.Contains(go)) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
            SendMouse(target, "OnMouseEnter");
        }

        static void CheckClickable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) throw new ArgumentException("not on screen: " + (target == null ? "null" : PathOf(target)));
        }

        /// <summary>Moves onto the object and presses on it, in one frame.</summary>
        static PointerEventData Press(GameObject target)
        {
            var data = NewEventData(target);
            Input.pending.Add(() =>
            {
                MoveTo(target);
                data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
                SendMouse(target, "OnMouseDown");
            });
            Step();
            return data;
        }

        /// <summary>A click: the press in one frame, the release and the click in the next.</summary>
        public static void Click(GameObject target)
        {
            CheckClickable(target);
            var data = Press(target);
            Input.pending.Add(() =>
            {
                Input.Release();
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                SendMouse(target, "OnMouseUp");
                ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
            });
            Step();
        }

        /// <summary>A drag from one object to another: press, begin drag and move onto the target,
        /// release over it (pointer up, end drag, OnMouseUp), one frame each.</summary>
        public static void Drag(GameObject from, GameObject to)
        {
            CheckClickable(from);
            CheckClickable(to);
            var data = Press(from);
            Input.pending.Add(() =>
            {
                data.dragging = true;
                data.pointerDrag = ExecuteEvents.ExecuteHierarchy(from, data, ExecuteEvents.beginDragHandler);
                MoveTo(to);
                data.delta = to.transform.position - from.transform.position;
                data.position = to.transform.position;
                data.pointerCurrentRaycast = new RaycastResult { gameObject = to };
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            });
            Step();
            Input.pending.Add(() =>
            {
                Input.Release();
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                data.dragging = false;
                SendMouse(from, "OnMouseUp");
            });
            Step();
        }

        /// <summary>Moves the pointer onto the object for one frame.</summary>
        public static void Hover(GameObject target)
        {
            CheckClickable(target);
            Input.pending.Add(() => MoveTo(target));
            Step();
        }

        /// <summary>Holds a key for that much game time.</summary>
        public static void HoldKey(KeyCode key, float seconds)
        {
            Input.HoldKey(key, seconds);
            Run(seconds);
        }

        /// <summary>Types text into an input field, as a user ending the edit.</summary>
        public static void Type(GameObject target, string text)
        {
            CheckClickable(target);
            var field = target.GetComponent<InputField>();
            Input.pending.Add(() => field.text = text);
            Step();
        }
    }
}
