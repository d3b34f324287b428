// Stand-in for Unity's serializer rules: which fields are serialized, used by Instantiate and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Told before its fields are copied or stored and after they are filled.</summary>
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    internal static class SerializedFields
    {
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                        yield return f;
                }
            }
        }

        /// <summary>Public or [SerializeField]/[SerializeReference], not [NonSerialized], readonly or of a type Unity can't store.</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)))
                return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) && !f.IsDefined(typeof(SerializeReference)))
                return false;
            return IsSerializableType(f.FieldType) || f.IsDefined(typeof(SerializeReference));
        }

        /// <summary>
        /// Gives null serialized fields the values Unity's loader gives them: empty strings, arrays and lists, and
        /// new instances of serializable classes (to a depth of 7, as Unity limits nesting).
        /// </summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > 7)
                return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.IsDefined(typeof(SerializeReference)))
                    continue;
                var t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null && !typeof(Object).IsAssignableFrom(t))
                {
                    if (t == typeof(string))
                        value = "";
                    else if (t.IsArray)
                        value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsClass && HasParameterlessConstructor(t))
                        value = Activator.CreateInstance(t, true);
                    if (value != null)
                        f.SetValue(target, value);
                }
                if (value is IList list)
                {
                    foreach (var item in list)
                    {
                        if (item != null && !(item is Object) && !(item is string) && item.GetType().IsClass)
                            FillDefaults(item, depth + 1);
                    }
                }
                else if (value != null && t.IsClass && !(value is Object) && !(value is string))
                    FillDefaults(value, depth + 1);
            }
        }

        internal static bool HasParameterlessConstructor(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(IntPtr))
                return false;
            // A nested collection such as List<List<int>> or int[][] passes here, because only the
            // element type is checked, one level at a time. Unity does not serialize lists or
            // arrays nested in each other.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract && !t.IsSealed)
                return false;
            // Any other type marked [Serializable] passes, including framework types such as
            // Dictionary<TKey, TValue> and DateTime. Unity does not serialize either of these.
            return t.IsSerializable || t.IsDefined(typeof(SerializableAttribute), false);
        }
    }

    /// <summary>
    /// Instantiate: a copy of the serialized fields (lists, arrays and serializable classes copied deep, other
    /// objects by reference); a GameObject's hierarchy is copied with references inside it pointing into the copy.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject go)
                return CloneHierarchy(go, parent);
            if (original is Component c)
            {
                var clone = CloneHierarchy(c.gameObject, parent);
                int index = c.gameObject.m_components.IndexOf(c);
                return clone.m_components[index];
            }
            var copy = (Object)New(original.GetType());
            CopyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject)
            {
                Lifecycle.Send(copy, "Awake", null);
                Lifecycle.Send(copy, "OnEnable", null);
            }
            return copy;
        }

        /// <summary>Field initialisers run where there is a constructor without parameters; Unity needs none.</summary>
        private static object New(Type type)
        {
            return SerializedFields.HasParameterlessConstructor(type)
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var created = new List<(Component from, Component to)>();
            var root = Build(source, map, created);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in created)
                CopyFields(from, to, map);
            bool wasActive = root.activeSelf;
            root.SetActiveSilently(false);
            if (parent != null)
                root.transform.SetParent(parent, false);
            root.SetActiveSilently(wasActive);
            foreach (var (from, to) in created)
            {
                if (!(to is Transform))
                    Lifecycle.Register(to);
            }
            if (root.activeInHierarchy)
                Lifecycle.HierarchyActiveChanged(root, true);
            return root;
        }

        private static GameObject Build(GameObject source, Dictionary<object, object> map, List<(Component, Component)> created)
        {
            var go = new GameObject(source.name, source.transform is RectTransform);
            go.SetActiveSilently(source.activeSelf);
            go.layer = source.layer;
            go.tag = source.tag;
            go.hideFlags = source.hideFlags;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            created.Add((source.transform, go.transform));
            foreach (var c in source.m_components)
            {
                if (c is Transform || c.m_destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                created.Add((c, copy));
            }
            foreach (var child in source.transform.m_children)
            {
                var childCopy = Build(child.gameObject, map, created);
                childCopy.transform.SetParentSilently(go.transform);
            }
            return go;
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields.Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            if (from is Behaviour b)
                ((Behaviour)to).SetEnabledSilently(b.enabled);
            if (from is RectTransform r)
            {
                var rt = (RectTransform)to;
                rt.sizeDelta = r.sizeDelta;
                rt.pivot = r.pivot;
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null value stays null in the copy. Unity's serializer has no null for custom
                // serializable classes, so on Instantiate such a field comes back as a new
                // instance.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array a:
                {
                    var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        copy.SetValue(CopyValue(a.GetValue(i), map), i);
                    return copy;
                }
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        copy.Add(CopyValue(item, map));
                    return copy;
                }
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
                return value;
            // The copy is made with the value's runtime type, so a subclass instance keeps its
            // type and its extra fields. Unity serializes a plain [Serializable] field by its
            // declared type unless it is [SerializeReference], so a subclass is stored as the base
            // type.
            var clone = type.IsValueType ? value : New(type);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
