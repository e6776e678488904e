// Stand-in for the Unity engine: GameObject (components, active state, tag/layer, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsTemplate;          // a Resources prefab asset: never live, never awake
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        public int layer { get { return m_Layer; } set { m_Layer = value; } }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        // ---- active state ----

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    var go = t.m_GameObject;
                    if (!go.m_ActiveSelf || go.m_IsTemplate) return false;
                }
                return true;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed) { Engine.MissingReference(this); return; }
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.Refresh(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) { Engine.MissingReference(this); return null; }
            return Engine.AddComponent(this, componentType);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        // Unity 4: only components on active GameObjects are returned.
        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var child in m_Transform.m_Children.ToArray())
            {
                c = child.m_GameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                var c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (var child in m_Transform.m_Children)
                child.m_GameObject.CollectInChildren(type, includeInactive, list);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = GetComponentsInChildren(typeof(T), includeInactive);
            var result = new T[found.Length];
            for (int i = 0; i < found.Length; i++) result[i] = (T)(object)found[i];
            return result;
        }

        // ---- legacy component shortcuts (Unity 4) ----

        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        // ---- messages ----

        public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }

        // ---- finding ----

        // A name, or a path "a/b/c" (a leading '/' means a root). Only active objects are found.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var go in Engine.LiveGameObjects())
                    if (go.name == name && go.activeInHierarchy) return go;
                return null;
            }
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (var go in Engine.LiveGameObjects())
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (rooted && go.m_Transform.m_Parent != null) continue;
                if (rest == null) return go;
                var t = go.m_Transform.Find(rest);
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.LiveGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }
    }
}
