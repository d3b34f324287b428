// Stand-in for UnityEngine.GameObject: components, activation with Awake/OnEnable/OnDisable, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        private bool m_activeSelf = true;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any int is kept here, while Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components.Any(t => typeof(RectTransform).IsAssignableFrom(t)))
        {
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.m_gameObject = this;
            m_components.Add(transform);
        }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == m_activeSelf)
                return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy)
                Lifecycle.HierarchyActiveChanged(this, !was);
        }

        internal void SetActiveSilently(bool value)
        {
            m_activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (r == typeof(RectTransform) && !(transform is RectTransform))
                        transform = transform.ReplaceWith(new RectTransform());
                    else if (r != null && GetComponent(r) == null && !typeof(Transform).IsAssignableFrom(r))
                        AddComponent(r);
                }
            }
            // DisallowMultipleComponent is not checked, so a second such component is added, while
            // Unity refuses it.
            var c = (Component)Activator.CreateInstance(type, true);
            SerializedFields.FillDefaults(c);
            Attach(c);
            Lifecycle.Added(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.m_children)
                CollectInChildren(child.gameObject, includeInactive, list);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                    list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        public bool CompareTag(string t)
        {
            // The tag is not checked against the defined tags, as Unity does; an unknown tag just
            // compares unequal.
            return tag == t;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Deliver("SendMessage", m_components.OfType<MonoBehaviour>().ToArray(), methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Deliver("BroadcastMessage", GetComponentsInChildren<MonoBehaviour>(), methodName, parameter, options);
        }

        private static void Deliver(string call, MonoBehaviour[] receivers, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in receivers)
                received |= Lifecycle.Send(c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError(call + " " + methodName + " has no receiver!");
        }

        internal override void DestroyNow()
        {
            if (m_destroyed)
                return;
            foreach (var child in transform.m_children.ToArray())
                child.gameObject.DestroyNow();
            if (activeInHierarchy)
                Lifecycle.HierarchyActiveChanged(this, false);
            foreach (var c in m_components.ToArray())
                c.DestroyNow();
            transform.SetParent(null);
            base.DestroyNow();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
