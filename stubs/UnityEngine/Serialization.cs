// Stand-in for the Unity serializer's rules, shared by Instantiate, JsonUtility, Resources and the
// scene's blank placeholders: which fields are serialized, deep copies with references remapped
// into the copy, and the materializing of null serialized fields that Unity's loading does.
// Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>Public fields and [SerializeField] private ones of the type and its bases, as
        /// Unity serializes them: no statics, constants, readonly or [NonSerialized] fields, and only
        /// types Unity can serialize (no dictionaries, delegates or interfaces).</summary>
        public static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool reference = f.IsDefined(typeof(SerializeReference));
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) && !reference) continue;
                    if (reference || IsSerializable(f.FieldType)) list.Add(f);
                }
            fieldCache[type] = list;
            return list;
        }

        public static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()) && !IsCollection(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]) && !IsCollection(t.GetGenericArguments()[0]);
            return IsSerializableClass(t);
        }

        static bool IsCollection(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        /// <summary>A [Serializable] class or struct that is not an engine object.</summary>
        public static bool IsSerializableClass(Type t) =>
            !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsAbstract && !t.IsInterface && !t.IsArray
            && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t.IsDefined(typeof(SerializableAttribute), false) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        public static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Copies the serialized fields of one object onto another of the same type.</summary>
        public static void CopyFields(object from, object to, Func<Object, Object> remap, Dictionary<object, object> refs)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), f.FieldType, f.IsDefined(typeof(SerializeReference)), remap, refs, 0));
        }

        /// <summary>A deep copy of a serialized value: engine objects are remapped, not copied; a null
        /// list, array, string or serializable class comes out materialized, as Unity's does.</summary>
        static object Copy(object value, Type declared, bool byReference, Func<Object, Object> remap, Dictionary<object, object> refs, int depth)
        {
            if (typeof(Object).IsAssignableFrom(declared)) return value == null ? null : remap((Object)value);
            if (byReference && value is IList references)
            {
                var element = declared.IsArray ? declared.GetElementType() : declared.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var item in references) items.Add(Copy(item, element, true, remap, refs, depth + 1));
                if (declared.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(declared);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (byReference)
            {
                if (value == null) return null;
                if (refs.TryGetValue(value, out var seen)) return seen;
                var copy = New(value.GetType());
                refs[value] = copy;
                foreach (var f in Fields(value.GetType()))
                    f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, f.IsDefined(typeof(SerializeReference)), remap, refs, depth + 1));
                return copy;
            }
            if (declared.IsPrimitive || declared.IsEnum) return value;
            if (declared == typeof(string)) return value ?? "";
            if (depth > 10) return value;
            if (declared.IsArray)
            {
                var element = declared.GetElementType();
                var source = (Array)value ?? Array.CreateInstance(element, 0);
                var array = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++) array.SetValue(Copy(source.GetValue(i), element, false, remap, refs, depth + 1), i);
                return array;
            }
            if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = declared.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(declared);
                if (value != null)
                    foreach (var item in (IList)value) list.Add(Copy(item, element, false, remap, refs, depth + 1));
                return list;
            }
            if (IsSerializableClass(declared))
            {
                var copy = New(declared);
                if (value != null)
                    foreach (var f in Fields(declared))
                        f.SetValue(copy, Copy(f.GetValue(value), f.FieldType, f.IsDefined(typeof(SerializeReference)), remap, refs, depth + 1));
                else Materialize(copy, depth + 1);
                return copy;
            }
            return value;
        }

        /// <summary>Fills null serialized strings, lists, arrays and serializable classes with empty
        /// ones, all the way down, as an object loaded by Unity has them.</summary>
        public static void Materialize(object target, int depth = 0)
        {
            if (target == null || depth > 10) return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.IsDefined(typeof(SerializeReference)) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                var t = f.FieldType;
                var value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                    else if (IsSerializableClass(t)) value = New(t);
                    else continue;
                    f.SetValue(target, value);
                }
                if (value is IList items)
                {
                    var element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    if (IsSerializableClass(element))
                        for (int i = 0; i < items.Count; i++)
                        {
                            // A null element comes back as a default one, as Unity writes it.
                            var item = items[i] ?? New(element);
                            Materialize(item, depth + 1);
                            items[i] = item;
                        }
                }
                else if (IsSerializableClass(t))
                {
                    Materialize(value, depth + 1);
                    if (t.IsValueType) f.SetValue(target, value);
                }
            }
        }
    }

    /// <summary>Instantiate: a deep copy of an object's GameObject subtree.</summary>
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source.transform, map);
            clone.gameObject.name = source.name + "(Clone)";
            // One refs table serves every component, so an object held by [SerializeReference]
            // fields on two components comes out as one shared copy; Unity shares such references
            // only within a single host object, so each component would get its own copy.
            var refs = new Dictionary<object, object>();
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    Serialization.CopyFields(c, pair.Value, o => map.TryGetValue(o, out var m) ? m : o, refs);
            foreach (var pair in map)
                if (pair.Key is Transform t) Serialization.CopyFields(t, pair.Value, o => o, refs);
            clone.parentTransform = parent;
            if (parent != null) parent.children.Add(clone);
            else Engine.roots.Add(clone.gameObject);
            Engine.HierarchyActivationChanged(clone.gameObject, false);
            return map[original];
        }

        static Transform CloneTree(Transform source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            Engine.roots.Remove(go);
            go.activeSelfFlag = source.gameObject.activeSelf;
            map[source.gameObject] = go;
            map[source] = go.transform;
            foreach (var c in source.gameObject.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.children)
            {
                if (child.destroyed) continue;
                var childClone = CloneTree(child, map);
                childClone.parentTransform = go.transform;
                go.transform.children.Add(childClone);
            }
            return go.transform;
        }
    }
}
