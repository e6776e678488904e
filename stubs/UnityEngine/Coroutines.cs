// Stand-in for the Unity engine: yield instructions, Coroutine, and the scheduler that resumes coroutines and
// runs Invoke/InvokeRepeating on game time (driven by Host.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A running coroutine; yielding it from another coroutine waits until it has finished.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Scheduler.Wait m_Wait;
        internal int m_ResumeFrame;       // for Wait.NextFrame
        internal Func<bool> m_Until;      // for Wait.Until
        internal Coroutine m_WaitingFor;  // the coroutine it waits for (Wait.Until)

        internal Coroutine() { }
    }

    internal static class Scheduler
    {
        internal enum Wait { NextFrame, EndOfFrame, Until }

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;     // < 0: once
            public bool cancelled;
        }

        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { m_Owner = owner, m_MethodName = methodName };
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner ? owner.name : "?") + "' is inactive!");
                c.m_Done = true;
                return c;
            }
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Finish(c); ResumeWaiters(c); return; }
                var top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;                    // stopped from inside
                if (!more) { c.m_Stack.Pop(); continue; }  // a nested routine ended: its parent goes on now
                object y = top.Current;
                if (y is IEnumerator) { c.m_Stack.Push((IEnumerator)y); continue; }
                SetWait(c, y);
                return;
            }
        }

        static void SetWait(Coroutine c, object y)
        {
            c.m_Until = null;
            c.m_WaitingFor = null;
            if (y == null) { c.m_Wait = Wait.NextFrame; c.m_ResumeFrame = Time.frameCount + 1; return; }
            if (y is WaitForEndOfFrame) { c.m_Wait = Wait.EndOfFrame; return; }
            var other = y as Coroutine;
            if (other != null) { c.m_Wait = Wait.Until; c.m_Until = () => other.m_Done; c.m_WaitingFor = other; return; }
            var op = y as AsyncOperation;
            if (op != null) { c.m_Wait = Wait.Until; c.m_Until = () => op.isDone; return; }
            // WWW, Ping and the like: wait while their public bool isDone is false
            var p = y.GetType().GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.PropertyType == typeof(bool) && p.GetIndexParameters().Length == 0)
            {
                c.m_Wait = Wait.Until;
                c.m_Until = () => (bool)p.GetValue(y, null);
                return;
            }
            c.m_Wait = Wait.NextFrame;
            c.m_ResumeFrame = Time.frameCount + 1;
        }

        // coroutines that yielded c go on as soon as it ends
        static void ResumeWaiters(Coroutine done)
        {
            foreach (var w in s_Coroutines.ToArray())
                if (!w.m_Done && w.m_WaitingFor == done && !OwnerGone(w)) Step(w);
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Coroutines.Remove(c);
        }

        static bool OwnerGone(Coroutine c)
        {
            return !c.m_Owner || !c.m_Owner.gameObject || !c.m_Owner.gameObject.activeInHierarchy;
        }

        // after Update: coroutines waiting for the next frame or for something to be done
        internal static void ResumeCoroutines()
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (OwnerGone(c)) { Finish(c); continue; }
                bool ready;
                switch (c.m_Wait)
                {
                    case Wait.NextFrame: ready = Time.frameCount >= c.m_ResumeFrame; break;
                    case Wait.Until: ready = Ready(c); break;
                    default: ready = false; break;
                }
                if (ready) Step(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            try { return c.m_Until(); }
            catch (Exception e) { Debug.LogException(e); return true; }
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Wait != Wait.EndOfFrame) continue;
                if (OwnerGone(c)) { Finish(c); continue; }
                Step(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && match(c)) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner) { StopCoroutines(owner, c => true); }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            if (Messages.FindMethod(owner.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.s_Time + Math.Max(0f, delay), repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (var e in s_Invokes)
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        // Invokes keep running while the object is inactive or disabled (as in Unity); they end when it is destroyed.
        internal static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (!e.owner) { e.cancelled = true; continue; }
                if (!Time.Reached(e.due)) continue;
                if (e.repeat < 0f) e.cancelled = true;
                else e.due += Math.Max(e.repeat, 0.0001f);
                var m = Messages.FindMethod(e.owner.GetType(), e.method, 0);
                object ignored;
                if (m != null) Messages.Call(e.owner, m, null, out ignored);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        internal static void Forget(MonoBehaviour owner)
        {
            StopAll(owner);
            foreach (var e in s_Invokes) if (ReferenceEquals(e.owner, owner)) e.cancelled = true;
            s_Invokes.RemoveAll(e => e.cancelled);
        }
    }
}
