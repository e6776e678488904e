// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (Invoke, coroutines, messages).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.m_Transform; } }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        [Obsolete("the active property is deprecated on components. Please use gameObject.active instead.")]
        public bool active
        {
            get { return m_GameObject.activeInHierarchy; }
            set { m_GameObject.SetActive(value); }
        }

        // legacy shortcuts (Unity 4)
        public Animation animation { get { return m_GameObject.GetComponent<Animation>(); } }
        public Rigidbody rigidbody { get { return m_GameObject.GetComponent<Rigidbody>(); } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                var mb = this as MonoBehaviour;
                if (mb != null) Engine.RefreshBehaviour(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // lifecycle state kept by the engine
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnabledActive;   // OnEnable has been called and OnDisable not since

        // ---- Invoke ----

        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            return Scheduler.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object result;
            if (!Messages.Call(this, m, value, out result)) return null;
            var routine = result as IEnumerator;
            if (routine == null) return null;
            return Scheduler.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { Scheduler.StopCoroutines(this, c => c.m_MethodName == methodName); }

        public void StopAllCoroutines() { Scheduler.StopCoroutines(this, c => true); }
    }
}
