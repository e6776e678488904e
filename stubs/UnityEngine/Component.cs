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

        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        [Obsolete("the active property is deprecated on components. Please use gameObject.active instead.")]
        public bool active
        {
            get { return m_GameObject.activeInHierarchy; }
            set { m_GameObject.SetActive(value); }
        }

        // legacy shortcuts (Unity 4)
        public Animation animation { get { return m_GameObject.GetComponent<Animation>(); } }
        public Rigidbody rigidbody { get { return m_GameObject.GetComponent<Rigidbody>(); } }
        public Collider collider { get { return m_GameObject.GetComponent<Collider>(); } }
        public Camera camera { get { return m_GameObject.GetComponent<Camera>(); } }
        public AudioSource audio { get { return m_GameObject.GetComponent<AudioSource>(); } }
        public ParticleSystem particleSystem { get { return m_GameObject.GetComponent<ParticleSystem>(); } }
        public Renderer renderer { get { return m_GameObject.GetComponent<Renderer>(); } }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public Component GetComponentInChildren(Type t) { return m_GameObject.GetComponentInChildren(t); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public Component GetComponentInParent(Type t) { return m_GameObject.GetComponentInParent(t); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public Component[] GetComponentsInChildren(Type t) { return m_GameObject.GetComponentsInChildren(t); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return m_GameObject.GetComponentsInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName) { m_GameObject.SendMessageUpwards(methodName); }
        public void SendMessageUpwards(string methodName, object value) { m_GameObject.SendMessageUpwards(methodName, value); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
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

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !ReferenceEquals(m_GameObject, null) && m_GameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // lifecycle state kept by the engine
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnabledActive;   // OnEnable has been called and OnDisable not since

        public bool useGUILayout { get; set; }

        public static void print(object message) { Debug.Log(message); }

        // ---- Invoke ----

        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Scheduler.AddInvoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }

        public bool IsInvoking() { return Scheduler.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return Scheduler.IsInvoking(this, methodName); }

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

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        public void StopCoroutine(string methodName) { Scheduler.StopCoroutines(this, c => c.m_MethodName == methodName); }

        public void StopCoroutine(IEnumerator routine) { Scheduler.StopCoroutines(this, c => c.m_Routine == routine); }

        public void StopCoroutine(Coroutine routine) { Scheduler.StopCoroutines(this, c => c == routine); }

        public void StopAllCoroutines() { Scheduler.StopCoroutines(this, c => true); }
    }
}
