// Stand-in for the Unity engine's Transform and RectTransform: parent and ordered children, paths,
// positions (a parent's rotation and scale don't move its children), rotation as Euler angles,
// scale and the RectTransform layout fields. Written for this project from what the game calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 localPositionValue;
        [SerializeField] Vector3 localEulerValue;
        [SerializeField] Vector3 localScaleValue = Vector3.one;

        public Transform parent => parentTransform;
        public int childCount => children.Count;

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.position + localPositionValue;
            set => localPositionValue = parentTransform == null ? value : value - parentTransform.position;
        }
        public Quaternion localRotation { get => Quaternion.Euler(localEulerValue); set => localEulerValue = value.eulerAngles; }
        public Vector3 localEulerAngles { get => localEulerValue; set => localEulerValue = value; }
        public Vector3 eulerAngles
        {
            get => parentTransform == null ? localEulerValue : parentTransform.eulerAngles + localEulerValue;
            set => localEulerValue = parentTransform == null ? value : value - parentTransform.eulerAngles;
        }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }
        public Vector3 right => Quaternion.Euler(eulerAngles) * Vector3.right;

        /// <summary>Turns the transform about an axis through a world point.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            eulerAngles += turn.eulerAngles;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else Engine.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            Engine.HierarchyActivationChanged(gameObject, wasActive);
        }

        /// <summary>Finds a descendant by a path such as "a/b" ("a/" and "a" are the same). A missing
        /// child is made as a blank placeholder, as scene content that no file holds.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var child in current.children)
                    if (child.name == part && !child.destroyed) { next = child; break; }
                current = next ?? Placeholders.MakeChild(current, part);
            }
            return current;
        }

        /// <summary>A child past the end is made as a blank placeholder named after its index.</summary>
        public Transform GetChild(int index)
        {
            while (children.Count <= index) Placeholders.MakeChild(this, children.Count.ToString());
            return children[index];
        }

        /// <summary>-1 or an index past the end moves it last.</summary>
        public void SetSiblingIndex(int index)
        {
            var list = parentTransform?.children;
            if (list == null) return;
            list.Remove(this);
            if (index < 0 || index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 sizeDeltaValue = new Vector2(100, 100);
        [SerializeField] Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => sizeDeltaValue; set => sizeDeltaValue = value; }
        public Vector2 anchorMax { get => anchorMaxValue; set => anchorMaxValue = value; }
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
