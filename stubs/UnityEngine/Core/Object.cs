// Stand-in for UnityEngine.Object: names, Unity's null semantics after Destroy, Instantiate, Destroy and lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal static readonly List<Object> s_live = new List<Object>();
        private static int s_nextId;

        internal bool m_destroyed;
        private readonly int m_instanceId;

        private string m_name;

        public string name
        {
            get => this is Component c && c.m_gameObject != null ? c.m_gameObject.name : m_name;
            set
            {
                if (this is Component c && c.m_gameObject != null)
                    c.m_gameObject.name = value;
                else
                    m_name = value;
            }
        }
        public HideFlags hideFlags { get; set; }

        public Object()
        {
            m_instanceId = ++s_nextId;
            name = "";
            s_live.Add(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && m_destroyed;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = (T)Cloner.Clone(original, parent);
            var t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
            if (t != null)
            {
                // Position and rotation are set only after the clone's Awake and OnEnable have
                // run, unlike Unity, which places the object before calling them.
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        /// <summary>Destroys at the end of the current frame, as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                Host.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
                obj.DestroyNow();
        }

        /// <summary>
        /// Empty in this stub. Unity moves the object's root into a scene that survives scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal virtual void DestroyNow()
        {
            m_destroyed = true;
            s_live.Remove(this);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        /// <summary>Components and GameObjects count only while active in the hierarchy (unless includeInactive).</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return s_live.OfType<T>().Where(o => includeInactive || IsActive(o)).ToArray();
        }

        /// <summary>The array is of the given type, as Unity makes it.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = s_live.Where(o => type.IsInstanceOfType(o) && IsActive(o)).ToArray();
            var result = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }

        private static bool IsActive(Object o)
        {
            if (o is GameObject g)
                return g.activeInHierarchy;
            if (o is Component c)
                return c.gameObject.activeInHierarchy;
            return true;
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }
}
