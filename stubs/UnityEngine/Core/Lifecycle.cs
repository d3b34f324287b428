// Stand-in for Unity's component lifecycle: Awake, OnEnable, Start, OnDisable and OnDestroy messages by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<Component> s_awake = new HashSet<Component>();
        private static readonly HashSet<Component> s_enabled = new HashSet<Component>();
        private static readonly HashSet<Component> s_started = new HashSet<Component>();
        private static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static void Clear()
        {
            s_behaviours.Clear();
            s_awake.Clear();
            s_enabled.Clear();
            s_started.Clear();
        }

        /// <summary>The most derived declaration without parameters, or with one when an argument may be passed.</summary>
        private static MethodInfo Find(Type type, string name, bool allowArg)
        {
            if (s_methods.TryGetValue((type, name, allowArg), out var m))
                return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= (allowArg ? 1 : 0) && !mi.IsAbstract && !mi.ContainsGenericParameters);
            }
            s_methods[(type, name, allowArg)] = m;
            return m;
        }

        /// <summary>Calls the message if the object declares it; an IEnumerator result runs as a coroutine.</summary>
        internal static bool Send(Object target, string name, object arg, bool allowArg = false)
        {
            var m = Find(target.GetType(), name, allowArg);
            if (m == null)
                return false;
            object result;
            try
            {
                var ps = m.GetParameters();
                result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return true;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb)
                mb.StartCoroutine(routine);
            return true;
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
                s_behaviours.Add(mb);
        }

        internal static void Added(Component c)
        {
            Register(c);
            if (c.gameObject.activeInHierarchy)
                Activate(c);
        }

        private static void Activate(Component c)
        {
            if (s_awake.Add(c))
                Send(c, "Awake", null);
            if (c is Behaviour b && b.isActiveAndEnabled && s_enabled.Add(c))
                Send(c, "OnEnable", null);
        }

        private static void Deactivate(Component c)
        {
            if (s_enabled.Remove(c))
                Send(c, "OnDisable", null);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy)
                return;
            if (b.enabled)
                Activate(b);
            else
                Deactivate(b);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (var c in go.m_components.ToArray())
            {
                if (c.m_destroyed)
                    continue;
                if (active)
                    Activate(c);
                else
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb)
                        Coroutines.StopAll(mb);
                }
            }
            foreach (var child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    HierarchyActiveChanged(child.gameObject, active);
            }
        }

        internal static void Removed(Component c)
        {
            Deactivate(c);
            if (s_awake.Remove(c))
                Send(c, "OnDestroy", null);
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                s_behaviours.Remove(mb);
            }
            s_started.Remove(c);
        }

        internal static void RunStarts()
        {
            foreach (var b in s_behaviours.ToArray())
            {
                if (b.isActiveAndEnabled && s_started.Add(b))
                    Send(b, "Start", null);
            }
        }

        internal static void Run(string message)
        {
            foreach (var b in s_behaviours.ToArray())
            {
                if (b.isActiveAndEnabled && s_started.Contains(b))
                    Send(b, message, null);
            }
        }
    }
}
