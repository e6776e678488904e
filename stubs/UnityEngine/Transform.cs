// Stand-in for the Unity engine: Transform (hierarchy, local and world position/rotation/scale, matrices,
// Find/FindChild by name or "a/b" path, foreach over the children).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition = Vector3.zero;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        // ---- hierarchy ----

        // Setting parent keeps the world values, as in Unity.
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (m_Destroyed) { Engine.MissingReference(this); return; }
            if (ReferenceEquals(newParent, null) || newParent.m_Destroyed) newParent = null;
            if (newParent == m_Parent) return;
            for (var p = newParent; p != null; p = p.m_Parent)
                if (p == this) { Debug.LogError("SetParent: a transform cannot be its own ancestor (" + name + ")"); return; }

            Vector3 wp = Vector3.zero, ws = Vector3.one;
            Quaternion wr = Quaternion.identity;
            if (worldPositionStays) { wp = position; wr = rotation; ws = lossyScale; }

            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = newParent;
            if (newParent != null) newParent.m_Children.Add(this);

            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            Engine.Refresh(m_GameObject);
        }

        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        // A child name, or a path "a/b/c" of child names. Inactive children are found too.
        public Transform Find(string name)
        {
            if (name == null) return null;
            Transform cur = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in cur.m_Children)
                    if (!c.m_Destroyed && c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        [Obsolete("FindChild has been deprecated. Use Find instead.")]
        public Transform FindChild(string name) { return Find(name); }

        public IEnumerator GetEnumerator() { return new ChildEnumerator(this); }

        // Walks the live child list by index, as Unity does.
        sealed class ChildEnumerator : IEnumerator
        {
            readonly Transform outer;
            int index = -1;
            public ChildEnumerator(Transform outer) { this.outer = outer; }
            public object Current { get { return outer.m_Children[index]; } }
            public bool MoveNext() { return ++index < outer.m_Children.Count; }
            public void Reset() { index = -1; }
        }

        // ---- local values ----

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        // ---- world values ----

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        // Product of the local scales up the chain (rotation ignored, as an approximation like Unity's).
        public Vector3 lossyScale
        {
            get
            {
                var s = m_LocalScale;
                for (var p = m_Parent; p != null; p = p.m_Parent)
                    s = new Vector3(s.x * p.m_LocalScale.x, s.y * p.m_LocalScale.y, s.z * p.m_LocalScale.z);
                return s;
            }
        }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }

        // copies the local values (used by Instantiate)
        internal void CopyLocalFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
