// Stand-in for scene content that no file holds (the scene and its art are not written): blank
// objects made on first use. An engine-type serialized reference still empty when its component
// wakes gets a blank child named after the field; Find of a missing child and GetChild past the
// end make blank children; GetComponent of a missing engine component adds it. Nothing is invented
// for the game's own classes. Written for this project.
using System;

namespace UnityEngine
{
    internal static class Placeholders
    {
        public static bool IsEngineComponent(Type t) =>
            typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == typeof(Component).Assembly;

        public static Transform MakeChild(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        public static void Fill(MonoBehaviour mb)
        {
            foreach (var f in Serialization.Fields(mb.GetType()))
            {
                var t = f.FieldType;
                if (t != typeof(GameObject) && !IsEngineComponent(t)) continue;
                if (f.GetValue(mb) is Object o && o) continue;
                var child = MakeChild(mb.transform, f.Name);
                Object value = t == typeof(GameObject) ? child.gameObject
                    : typeof(Transform).IsAssignableFrom(t) ? child
                    : child.gameObject.AddComponent(t);
                f.SetValue(mb, value);
            }
        }
    }
}
