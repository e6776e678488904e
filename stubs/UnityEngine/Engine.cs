// Stand-in for the Unity engine: the internal core. It keeps the live objects, runs the MonoBehaviour
// lifecycle (Awake/OnEnable/Start/OnDisable/OnDestroy), destroys objects, finds message methods by name,
// and resolves component types by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();

        // > 0 while a scene, prefab or copy is being built: Awake/OnEnable wait until it is complete
        internal static int s_Suspend;
        static readonly List<GameObject> s_Deferred = new List<GameObject>();

        internal static void Suspend() { s_Suspend++; }

        // Ends a build; objects whose state changed meanwhile are brought up to date (Awake/OnEnable).
        internal static void Resume()
        {
            if (--s_Suspend > 0) return;
            s_Suspend = 0;
            while (s_Deferred.Count > 0)
            {
                var go = s_Deferred[0];
                s_Deferred.RemoveAt(0);
                Refresh(go);
            }
        }

        static void Defer(GameObject go)
        {
            if (!s_Deferred.Contains(go)) s_Deferred.Add(go);
        }

        sealed class PendingDestroy { public Object obj; public double due; }
        static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

        internal static void Register(GameObject go) { s_GameObjects.Add(go); }

        // All GameObjects not destroyed (templates included; callers check activeInHierarchy).
        internal static GameObject[] LiveGameObjects()
        {
            return s_GameObjects.FindAll(g => !g.m_Destroyed).ToArray();
        }

        // Live objects of a type on active GameObjects (GameObject or a Component type).
        internal static IEnumerable<Object> FindLive(Type type)
        {
            if (type == null) yield break;
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            foreach (var go in LiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (wantGo) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- components ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add '" + (type == null ? "null" : type.Name) + "' (not a concrete Component type)");
                return null;
            }
            if (type == typeof(Transform)) return go.transform;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            Attach(go, c);
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_Behaviours.Add(mb);
                RefreshBehaviour(mb);
            }
        }

        // ---- lifecycle ----

        // Brings every behaviour under go up to date with its active/enabled state.
        internal static void Refresh(GameObject go)
        {
            if (ReferenceEquals(go, null) || go.m_Destroyed || go.m_Destroying) return;
            if (s_Suspend > 0) { Defer(go); return; }
            foreach (var c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null) RefreshBehaviour(mb);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                Refresh(child.m_GameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            var go = mb.m_GameObject;
            if (mb.m_Destroyed || mb.m_Destroying || go.m_Destroying) return;
            if (s_Suspend > 0) { Defer(go); return; }
            if (!mb.m_Awoken && go.activeInHierarchy)
            {
                mb.m_Awoken = true;
                Messages.CallMessage(mb, "Awake");
                if (mb.m_Destroyed || mb.m_Destroying) return;
            }
            bool now = mb.m_Awoken && mb.m_Enabled && go.activeInHierarchy;
            if (now != mb.m_EnabledActive)
            {
                mb.m_EnabledActive = now;
                Messages.CallMessage(mb, now ? "OnEnable" : "OnDisable");
            }
            if (!go.activeInHierarchy) Scheduler.StopAll(mb);   // Unity 4: an inactive object's coroutines stop
        }

        static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb.m_Started) return;
            mb.m_Started = true;
            Messages.CallMessage(mb, "Start");
        }

        internal static void RunStarts()
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_EnabledActive && !mb.m_Started) EnsureStarted(mb);
        }

        internal static void RunUpdate(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_EnabledActive) continue;
                EnsureStarted(mb);
                if (mb.m_Destroyed || !mb.m_EnabledActive) continue;
                Messages.CallMessage(mb, message);
            }
        }

        // Sends a message to every behaviour on an active GameObject (OnApplicationPause, OnApplicationQuit).
        internal static void Broadcast(string message, object arg, bool hasArg)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
                if (hasArg) Messages.CallMessage(mb, message, arg); else Messages.CallMessage(mb, message);
            }
        }

        internal static void Quit()
        {
            if (Host.quit) return;
            Host.quit = true;
            Broadcast("OnApplicationQuit", null, false);
        }

        // ---- destroying ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new PendingDestroy { obj = obj, due = Time.s_Time + Math.Max(0f, delay) });
        }

        internal static void RunDestroys()
        {
            var due = s_Destroys.FindAll(d => Time.Reached(d.due));
            s_Destroys.RemoveAll(d => Time.Reached(d.due));
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj) || obj.m_Destroying) return;
            var go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
                return;
            }
            var c = obj as Component;
            if (c != null) { DestroyComponent(c); return; }
            obj.m_Destroyed = true;
        }

        static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            var stack = new Stack<GameObject>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                if (g.m_Destroyed) continue;
                list.Add(g);
                var ch = g.m_Transform.m_Children;
                for (int i = ch.Count - 1; i >= 0; i--) stack.Push(ch[i].m_GameObject);
            }
            return list;
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = Subtree(go);
            foreach (var g in all) g.m_Destroying = true;
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed && mb.m_EnabledActive)
                    {
                        mb.m_EnabledActive = false;
                        Messages.CallMessage(mb, "OnDisable");
                    }
                }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed && mb.m_Awoken) Messages.CallMessage(mb, "OnDestroy");
                }
            foreach (var g in Subtree(go))
            {
                foreach (var c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    var mb = c as MonoBehaviour;
                    if (mb != null) Scheduler.Forget(mb);
                }
                g.m_Destroyed = true;
            }
            var t = go.m_Transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
        }

        static void DestroyComponent(Component c)
        {
            c.m_Destroying = true;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_EnabledActive) { mb.m_EnabledActive = false; Messages.CallMessage(mb, "OnDisable"); }
                if (mb.m_Awoken) Messages.CallMessage(mb, "OnDestroy");
                Scheduler.Forget(mb);
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
            if (!ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Components.Remove(c);
        }

        internal static void MissingReference(Object o)
        {
            throw new MissingReferenceException("The object of type '" + o.GetType().Name +
                "' has been destroyed but you are still trying to access it.");
        }

        // Scene change: every root that is not a template and not DontDestroyOnLoad goes, immediately.
        internal static void DestroySceneObjects()
        {
            foreach (var go in LiveGameObjects())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_IsTemplate && !go.m_DontDestroyOnLoad)
                    DestroyNow(go);
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The method a message or an Invoke/StartCoroutine by name reaches: searched from the most-derived class
        // up (declared methods of each class, any access); the first class declaring the name wins. Within it, a
        // method taking argCount parameters is preferred, else one taking none. Engine classes are not searched.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            lock (s_Cache)
                if (s_Cache.TryGetValue(key, out found)) return found;
            found = null;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) break;
                bool declared = false;
                MethodInfo exact = null, none = null;
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    declared = true;
                    int n = m.GetParameters().Length;
                    if (n == argCount) exact = m;
                    else if (n == 0) none = m;
                }
                if (declared) { found = exact ?? none; break; }
            }
            lock (s_Cache) s_Cache[key] = found;
            return found;
        }

        // Calls m; an exception thrown by it is logged, as Unity does. Returns false if it threw.
        internal static bool Call(object target, MethodInfo m, object arg, out object result)
        {
            result = null;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                args = new[] { arg };
            }
            else if (ps.Length > 1) return false;
            try
            {
                result = m.Invoke(target, args);
                return true;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException)
            {
                Debug.LogError("Failed to call function " + m.Name + " of class " + m.DeclaringType.Name +
                    ": the argument does not match its parameter");
            }
            return false;
        }

        // A lifecycle message; a Start that returns IEnumerator runs as a coroutine.
        internal static void CallMessage(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m == null || m.GetParameters().Length != 0) return;
            object result;
            if (Call(mb, m, null, out result) && result is IEnumerator && name == "Start")
                Scheduler.StartCoroutine(mb, (IEnumerator)result, null);
        }

        internal static void CallMessage(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name, 1);
            if (m == null) return;
            object ignored;
            Call(mb, m, arg, out ignored);
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            if (go.m_Destroyed) Engine.MissingReference(go);
            bool found = SendTo(go, name, value, hasValue);
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // Calls the method on every MonoBehaviour of go (disabled ones too); nothing if go is inactive.
        internal static bool SendTo(GameObject go, string name, object value, bool hasValue)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return false;
            bool found = false;
            foreach (var c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                var m = FindMethod(mb.GetType(), name, hasValue ? 1 : 0);
                if (m == null) continue;
                found = true;
                object ignored;
                Call(mb, m, value, out ignored);
            }
            return found;
        }
    }

    // Finds the engine's and the game's types by simple name (global namespace or UnityEngine first).
    internal static class TypeIndex
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, Type> s_ByName = new Dictionary<string, Type>();
        static int s_IndexedAssemblies = -1;
        static bool s_TriedGameAssembly;

        internal static Type FindComponentType(string name) { return FindType(name, typeof(Component)); }

        internal static Type FindType(string name, Type baseType)
        {
            lock (s_Lock)
            {
                Type t = Lookup(name, baseType);
                if (t != null) return t;
                if (AppDomain.CurrentDomain.GetAssemblies().Length != s_IndexedAssemblies) { Build(); t = Lookup(name, baseType); }
                if (t == null && !s_TriedGameAssembly)
                {
                    s_TriedGameAssembly = true;
                    try { Assembly.Load("Assembly-CSharp"); } catch { }
                    Build();
                    t = Lookup(name, baseType);
                }
                return t;
            }
        }

        static Type Lookup(string name, Type baseType)
        {
            Type t;
            if (s_ByName.TryGetValue(name, out t) && (baseType == null || baseType.IsAssignableFrom(t))) return t;
            return null;
        }

        static void Build()
        {
            var index = new Dictionary<string, Type>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var asm in assemblies)
            {
                if (asm.IsDynamic) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                catch { continue; }
                foreach (var t in types)
                {
                    if (t == null || !typeof(Object).IsAssignableFrom(t)) continue;
                    string key = t.IsNested ? t.FullName.Substring(t.FullName.LastIndexOf('.') + 1).Replace('+', '.') : t.Name;
                    Type old;
                    bool preferred = string.IsNullOrEmpty(t.Namespace) || t.Namespace == "UnityEngine";
                    if (!index.TryGetValue(key, out old) || (preferred && !(string.IsNullOrEmpty(old.Namespace) || old.Namespace == "UnityEngine")))
                        index[key] = t;
                    if (t.FullName != key) index[t.FullName] = t;
                }
            }
            s_ByName = index;
            s_IndexedAssemblies = assemblies.Length;
        }
    }
}
