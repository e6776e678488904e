// Stand-in for the Unity engine: UnityEngine.Object (identity, "fake null" after Destroy, Instantiate,
// Destroy, FindObjectOfType) and the script attributes. Not the real Unity code.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        int m_InstanceID;
        string m_Name;
        internal bool m_Destroyed;
        internal bool m_Destroying;

        public Object()
        {
            m_InstanceID = Interlocked.Increment(ref s_NextId);
        }

        public string name
        {
            get
            {
                var c = this as Component;
                if (c != null && !ReferenceEquals(c.m_GameObject, null)) return c.m_GameObject.m_NameRaw;
                return m_Name ?? "";
            }
            set
            {
                var c = this as Component;
                if (c != null && !ReferenceEquals(c.m_GameObject, null)) { c.m_GameObject.m_NameRaw = value; return; }
                m_Name = value;
            }
        }

        internal string m_NameRaw { get { return m_Name ?? ""; } set { m_Name = value; } }

        public int GetInstanceID() { return m_InstanceID; }

        // A copy of an asset-like object (not a GameObject or Component) with its own identity.
        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = Interlocked.Increment(ref s_NextId);
            copy.m_Destroyed = false;
            copy.m_Destroying = false;
            return copy;
        }

        // For objects made without running a constructor (FormatterServices.GetUninitializedObject).
        internal void InitIdentity()
        {
            if (m_InstanceID == 0) m_InstanceID = Interlocked.Increment(ref s_NextId);
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object other)
        {
            if (other == null) return !IsAlive(this);
            var o = other as Object;
            if (ReferenceEquals(o, null)) return false;
            return CompareBaseObjects(this, o);
        }

        public override string ToString()
        {
            if (m_Destroyed) return "null";
            return name + " (" + GetType().FullName + ")";
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull && bNull) return true;
            if (aNull || bNull) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) { return CompareBaseObjects(a, b); }
        public static bool operator !=(Object a, Object b) { return !CompareBaseObjects(a, b); }
        public static implicit operator bool(Object o) { return IsAlive(o); }

        // ---- creation and destruction ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target)) return;
            GameObject go = target as GameObject;
            var c = target as Component;
            if (c != null) go = c.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        // ---- finding ----

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Engine.FindLive(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Engine.FindLive(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    // ---- attributes (no effect in the stand-in, except SerializeField) ----

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
