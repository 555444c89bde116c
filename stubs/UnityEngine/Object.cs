// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject): written for this project from what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Engine objects with Unity's null rules: a destroyed Object compares equal to null and
    /// converts to false. Each GameObject registers with Engine when constructed and always holds a
    /// RectTransform as its transform, where Unity gives a plain Transform. Component lookups add a
    /// blank engine component when none is found.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().Name})";

        /// <summary>A deep copy of the object's GameObject, its children and components; references
        /// inside the copy point into the copy. The copy keeps the original's active state.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent);
        }

        /// <summary>Destroyed at the end of the current frame.</summary>
        public static void Destroy(Object obj) => Engine.DestroyLater(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        readonly RectTransform rectTransform;

        public GameObject(string name)
        {
            this.name = name;
            rectTransform = new RectTransform();
            rectTransform.gameObject = this;
            components.Add(rectTransform);
            Engine.Register(this);
        }

        public Transform transform => rectTransform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfFlag) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value) => Engine.SetActive(this, value);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Engine.ComponentAdded(component);
            return component;
        }

        /// <summary>A missing engine component (UI, renderer, ...) is added on first request, as the
        /// scene's blank placeholder; the game's own classes are never invented.</summary>
        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t && !c.destroyed) return t;
            // Here a missing engine component is added, while Unity's GetComponent gives null when
            // the component is missing.
            if (Placeholders.IsEngineComponent(typeof(T))) return (T)(object)AddComponent(typeof(T));
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = default;
            foreach (var c in components)
                if (c is T t && !c.destroyed) { component = t; return true; }
            return false;
        }

        /// <summary>Itself first, then its children depth first, skipping inactive ones.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = FindInChildren<T>(this);
            if (found == null && Placeholders.IsEngineComponent(typeof(T))) return (T)(object)AddComponent(typeof(T));
            return found;
        }

        static T FindInChildren<T>(GameObject go)
        {
            foreach (var c in go.components)
                if (c is T t && !c.destroyed) return t;
            foreach (Transform child in go.transform)
            {
                T found = child.gameObject.activeSelf ? FindInChildren<T>(child.gameObject) : default;
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && owner != null && owner.activeInHierarchy && mb.awoken)
                    Engine.SendMessage(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabledFlag && owner != null && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnableSent;

        public Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(this, routine);
        public Coroutine StartCoroutine(string methodName)
        {
            var method = Engine.FindMethod(GetType(), methodName);
            return Scheduler.Start(this, (IEnumerator)method.Invoke(this, null));
        }
        public void StopCoroutine(IEnumerator routine) => Scheduler.Stop(this, routine);
        public void StopAllCoroutines() => Scheduler.StopAll(this);

        public void Invoke(string methodName, float time) => Scheduler.Invoke(this, methodName, time);
        public void CancelInvoke(string methodName) => Scheduler.CancelInvoke(this, methodName);
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type);
            so.name = type.Name;
            return so;
        }
    }
}
