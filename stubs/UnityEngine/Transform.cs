// Engine stand-in (Unity is not rebuilt): Transform hierarchy and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal List<Transform> ChildrenSnapshot() { lock (Engine.Sync) return new List<Transform>(m_Children); }

        // This transform and all below it, depth first.
        internal List<Transform> Descendants()
        {
            var list = new List<Transform>();
            lock (Engine.Sync) Collect(this, list);
            return list;
        }
        static void Collect(Transform t, List<Transform> list)
        {
            list.Add(t);
            foreach (Transform c in t.m_Children) Collect(c, list);
        }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { lock (Engine.Sync) return m_Children.Count; } }
        public Transform GetChild(int index) { lock (Engine.Sync) return m_Children[index]; }
        public IEnumerator GetEnumerator() => ChildrenSnapshot().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            var before = Descendants().Select(t => (t.m_GameObject, t.m_GameObject.activeInHierarchy)).ToList();
            Attach(p, worldPositionStays);
            if (p != null && p.m_GameObject.m_InScene && !m_GameObject.m_InScene) Engine.AddToScene(m_GameObject);
            else
                foreach (var (go, was) in before)
                    if (go.activeInHierarchy != was) Engine.ActiveChanged(go, !was);
        }

        // Moves this transform under p without any message.
        internal void Attach(Transform p, bool worldPositionStays)
        {
            lock (Engine.Sync)
            {
                Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
                m_Parent?.m_Children.Remove(this);
                m_Parent = p;
                p?.m_Children.Add(this);
                if (worldPositionStays)
                {
                    position = pos;
                    rotation = rot;
                    Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                    m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                }
            }
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                lock (Engine.Sync)
                    foreach (Transform c in t.m_Children)
                        if (c.m_GameObject.name == part) { next = c; break; }
                if (next == null)
                {
                    // Blank placeholder: the child an editor-made object would have is added on demand.
                    if (!t.m_GameObject.m_Placeholder) return null;
                    // Unity's Find returns null for a missing child, but under a placeholder this
                    // stub creates the child instead.
                    next = GameObject.Placeholder(part, false).m_Transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetSiblingIndex(int index)
        {
            lock (Engine.Sync)
            {
                // A root transform keeps its place here, where Unity would reorder the scene's
                // root objects.
                if (m_Parent == null) return;
                List<Transform> list = m_Parent.m_Children;
                list.Remove(this);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
            }
        }

        // ---- space ----
        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? v : m_Parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void LookAt(Vector3 worldPosition) { if (worldPosition != position) rotation = Quaternion.LookRotation(worldPosition - position); }
        public void LookAt(Transform target) => LookAt(target.position);
    }

    public partial class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        // Anchors are taken as centred, so the anchored position is the local position.
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        internal void CopyRect(RectTransform other) { sizeDelta = other.sizeDelta; pivot = other.pivot; }
    }
}
