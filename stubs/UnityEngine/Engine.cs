// Stand-in for the Unity player loop: loads a scene (made whole, then woken), steps fixed frames
// (Start, FixedUpdate, Update, coroutines, Invoke, end of frame, destroys) and keeps
// the lifecycle messages (Awake, OnEnable, OnDisable) as Unity orders them. An exception
// in a script is logged, as Unity's console shows it, and play goes on. Written for this project.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(System.Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;

        /// <summary>The root objects of the loaded scene, in order.</summary>
        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>Drops the current scene, runs the builder with waking held back, then gives every
        /// component its placeholders, Awake and OnEnable, as Unity does for a loaded scene.</summary>
        public static void LoadScene(Action build)
        {
            foreach (var root in new List<GameObject>(roots)) DestroyNow(root);
            roots.Clear();
            destroyQueue.Clear();
            Scheduler.Clear();
            Resources.Clear();
            Input.Reset();
            Time.Reset();
            loading = true;
            try { build(); }
            finally { loading = false; }
            var all = new List<MonoBehaviour>();
            foreach (var root in new List<GameObject>(roots)) Collect(root.transform, all);
            foreach (var mb in all)
            {
                Serialization.Materialize(mb);
                Placeholders.Fill(mb);
            }
            foreach (var root in new List<GameObject>(roots)) Wake(root.transform);
        }

        static void Collect(Transform t, List<MonoBehaviour> into)
        {
            foreach (var c in t.gameObject.components) if (c is MonoBehaviour mb) into.Add(mb);
            foreach (var child in t.children) Collect(child, into);
        }

        internal static void Register(GameObject go) { roots.Add(go); }

        /// <summary>A component added at run time wakes at once when its object is active.</summary>
        internal static void ComponentAdded(Component c)
        {
            if (!loading && c is MonoBehaviour mb && c.gameObject.activeInHierarchy) WakeBehaviour(mb);
        }

        /// <summary>Awake (once) and OnEnable for every component of an active subtree.</summary>
        internal static void Wake(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var c in new List<Component>(t.gameObject.components))
                if (c is MonoBehaviour mb && !mb.destroyed && t.gameObject.activeInHierarchy) WakeBehaviour(mb);
            foreach (var child in new List<Transform>(t.children)) Wake(child);
        }

        static void WakeBehaviour(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Placeholders.Fill(mb);
                SendMessage(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableSent && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableSent = true;
                SendMessage(mb, "OnEnable");
            }
        }

        static void Sleep(Transform t)
        {
            foreach (var c in new List<Component>(t.gameObject.components))
                if (c is MonoBehaviour mb && mb.onEnableSent)
                {
                    mb.onEnableSent = false;
                    Scheduler.StopAll(mb);
                    SendMessage(mb, "OnDisable");
                }
            foreach (var child in new List<Transform>(t.children))
                if (child.gameObject.activeSelf) Sleep(child);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfFlag == value) return;
            bool wasActive = go.activeInHierarchy;
            go.activeSelfFlag = value;
            if (!value && wasActive)
            {
                go.activeSelfFlag = true;
                Sleep(go.transform);
                go.activeSelfFlag = false;
            }
            else HierarchyActivationChanged(go, wasActive);
        }

        internal static void HierarchyActivationChanged(GameObject go, bool wasActive)
        {
            if (loading) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Wake(go.transform);
            else if (!now && wasActive) Sleep(go.transform);
        }

        internal static MethodInfo FindMethod(System.Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var found)) return found;
            MethodInfo method = null;
            for (System.Type t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
            methodCache[(type, name)] = method;
            return method;
        }

        /// <summary>Calls a parameterless message method if the script has one; an exception is
        /// logged and play goes on.</summary>
        internal static void SendMessage(Component target, string name)
        {
            var method = FindMethod(target.GetType(), name);
            if (method == null) return;
            Run(() => method.Invoke(target, null));
        }

        /// <summary>Runs script code; an exception is logged as Unity's console would show it.</summary>
        public static void Run(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Steps whole frames of Time.deltaTime each.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Steps as many frames as the given game time takes.</summary>
        public static void Run(float seconds) => Step(Mathf.CeilToInt(seconds / Time.deltaTime - 0.001f));

        static void Frame()
        {
            Time.BeginFrame();
            List<MonoBehaviour> live;
            do
            {
                live = Live();
                bool any = false;
                foreach (var mb in live)
                    if (!mb.started && IsRunning(mb)) { mb.started = true; any = true; SendMessage(mb, "Start"); }
                if (!any) break;
            } while (true);
            // FixedUpdate runs exactly once per frame here, right after Start, unlike Unity, which
            // runs it zero or more times a frame on its own fixed timestep.
            foreach (var mb in live) if (mb.started && IsRunning(mb)) SendMessage(mb, "FixedUpdate");
            Input.DispatchPointer();
            foreach (var mb in Live()) if (mb.started && IsRunning(mb)) SendMessage(mb, "Update");
            Scheduler.AfterUpdate();
            Scheduler.EndOfFrame();
            // Queued destroys complete only after the end-of-frame step here, while Unity
            // completes them before rendering, ahead of WaitForEndOfFrame, so end-of-frame code
            // here still sees objects already queued for destruction.
            FlushDestroyed();
            Input.EndFrame();
        }

        static bool IsRunning(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy;

        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (var root in new List<GameObject>(roots)) CollectLive(root.transform, list);
            return list;
        }

        static void CollectLive(Transform t, List<MonoBehaviour> into)
        {
            if (!t.gameObject.activeSelf) return;
            foreach (var c in t.gameObject.components) if (c is MonoBehaviour mb && mb.enabled) into.Add(mb);
            foreach (var child in t.children) CollectLive(child, into);
        }

        internal static void DestroyLater(Object obj)
        {
            if (obj != null && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // A Transform passed in takes its whole GameObject down with it here, unlike Unity,
            // which refuses to destroy a Transform and logs an error instead.
            if (obj is Transform t) obj = t.gameObject;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Sleep(go.transform);
                // No OnDestroy message is sent to any script here, for a GameObject or a single
                // component, unlike Unity, which calls OnDestroy on each destroyed script that had
                // been awoken.
                MarkDestroyed(go.transform);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                else roots.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.onEnableSent) { mb.onEnableSent = false; SendMessage(mb, "OnDisable"); }
                if (c is MonoBehaviour m) Scheduler.StopAll(m);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(Transform t)
        {
            foreach (var child in t.children) MarkDestroyed(child);
            foreach (var c in t.gameObject.components)
            {
                if (c is MonoBehaviour mb) Scheduler.StopAll(mb);
                c.destroyed = true;
            }
            t.gameObject.destroyed = true;
        }

        /// <summary>The object at a path from its root, such as "ViewManager/beginView/btnNew"; a
        /// name repeated among siblings is told apart as "name#2", "name#3"... Null when none.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            GameObject current = Pick(roots.ConvertAll(r => r.transform), parts[0]);
            for (int i = 1; current != null && i < parts.Length; i++)
                if (parts[i].Length > 0) current = Pick(current.transform.children, parts[i]);
            return current;
        }

        static GameObject Pick(List<Transform> list, string part)
        {
            int wanted = 1;
            string name = part;
            int hash = part.LastIndexOf('#');
            if (hash > 0 && int.TryParse(part.Substring(hash + 1), out int n) && !list.Exists(t => t.name == part))
            {
                wanted = n;
                name = part.Substring(0, hash);
            }
            foreach (var t in list)
                if (t.name == name && --wanted == 0) return t.gameObject;
            return null;
        }

        /// <summary>The path that Find reads back for an object.</summary>
        public static string PathOf(GameObject go)
        {
            var t = go.transform;
            var siblings = t.parentTransform == null ? roots.ConvertAll(r => r.transform) : t.parentTransform.children;
            int same = 0;
            foreach (var s in siblings)
            {
                if (s.name == t.name) same++;
                if (s == t) break;
            }
            string part = same > 1 ? t.name + "#" + same : t.name;
            return t.parentTransform == null ? part : PathOf(t.parentTransform.gameObject) + "/" + part;
        }
    }
}
