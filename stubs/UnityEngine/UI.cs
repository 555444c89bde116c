// Stand-in for UnityEngine.UI: Graphic (color), Image, Text, Button (onClick on a pointer click),
// Slider, InputField, ScrollRect (content dragged with the pointer, scroll events, normalized
// positions) and LayoutRebuilder (nothing to lay out here). Written for this project.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color colorValue = Color.white;

        public Color color { get => colorValue; set => colorValue = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        [SerializeField] string textValue = "";
        public int fontSize = 14;

        public string text { get => textValue; set => textValue = value ?? ""; }
    }

    public class Selectable : UIBehaviour { }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Any pointer button clicks here and there is no interactable flag; Unity's Button reacts
        /// only to the left button, and only while interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float sliderValue;
        public float value { get => sliderValue; set => sliderValue = Mathf.Clamp01(value); }
    }

    public class InputField : Selectable
    {
        [SerializeField] string textValue = "";

        public string text { get => textValue; set => textValue = value ?? ""; }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public bool horizontal = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        float Range(int axis) => content.sizeDelta[axis] - ((RectTransform)transform).sizeDelta[axis];

        /// <summary>0 with the content's start in view, 1 with its end in view.</summary>
        public float horizontalNormalizedPosition
        {
            get { float range = Range(0); return range <= 0 ? 0 : Mathf.Clamp01(-content.localPosition.x / range); }
        }
        public float verticalNormalizedPosition
        {
            get { float range = Range(1); return range <= 0 ? 0 : Mathf.Clamp01(content.localPosition.y / range); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        /// <summary>
        /// y always moves here and the content is never bounded; Unity's ScrollRect moves y only
        /// while vertical is on and, by default, springs the content back inside the view.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            var p = content.localPosition;
            if (horizontal) p.x += eventData.delta.x;
            p.y += eventData.delta.y;
            content.localPosition = p;
            onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition));
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
