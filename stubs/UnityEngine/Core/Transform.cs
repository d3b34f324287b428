// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy with position, rotation and scale math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        private Transform m_parent;
        private Vector3 m_localPosition;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        public bool hasChanged { get; set; }

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value);
        }

        public int childCount => m_children.Count;

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent)
                return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject != null && gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            m_parent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = m_parent == null ? Vector3.one : m_parent.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (gameObject != null && !gameObject.m_destroyed && wasActive != gameObject.activeInHierarchy)
                Lifecycle.HierarchyActiveChanged(gameObject, !wasActive);
        }

        /// <summary>Moves this transform's place in the hierarchy to t, as Unity does when a UI part needs a RectTransform.</summary>
        internal Transform ReplaceWith(Transform t)
        {
            t.m_gameObject = m_gameObject;
            t.m_localPosition = m_localPosition;
            t.m_localRotation = m_localRotation;
            t.m_localScale = m_localScale;
            t.m_parent = m_parent;
            if (m_parent != null)
                m_parent.m_children[m_parent.m_children.IndexOf(this)] = t;
            foreach (var c in m_children)
                c.m_parent = t;
            t.m_children.AddRange(m_children);
            m_children.Clear();
            m_parent = null;
            var list = m_gameObject.m_components;
            list[list.IndexOf(this)] = t;
            return t;
        }

        internal void SetParentSilently(Transform p)
        {
            m_parent = p;
            p.m_children.Add(this);
        }

        /// <summary>
        /// A transform without a parent is left where it is. Unity's SetSiblingIndex also reorders
        /// root objects within their scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (m_parent == null)
                return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(Mathf.Clamp(index, 0, m_parent.m_children.Count), this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>
        /// This walks a copy of the child list taken when enumeration starts, so children added or
        /// removed during the loop don't change the walk. Unity's enumerator reads the live
        /// children by index.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(m_children).GetEnumerator();
        }

        public Vector3 localPosition
        {
            get => m_localPosition;
            set { m_localPosition = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get => m_localRotation;
            set { m_localRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get => m_localScale;
            set { m_localScale = value; hasChanged = true; }
        }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition;
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_localRotation) * (inParent - m_localPosition);
            return new Vector3(v.x / m_localScale.x, v.y / m_localScale.y, v.z / m_localScale.z);
        }

        public Vector3 TransformVector(Vector3 v)
        {
            return TransformPoint(v) - TransformPoint(Vector3.zero);
        }
    }

    /// <summary>
    /// A plain rect model: anchors meet at the parent's pivot, so anchoredPosition is the local position's x and y
    /// and sizeDelta is the rect's size around the pivot.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        /// <summary>The rect is computed when read, so there is nothing left to bring up to date.</summary>
        public void ForceUpdateRectTransforms()
        {
        }

        /// <summary>Bottom left, top left, top right, bottom right, as Unity orders them.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}
