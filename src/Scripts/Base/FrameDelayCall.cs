using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a call on the main thread after a number of frames (Add) or of seconds (AddTime).
/// The calls are run by the Update of one object, "_FrameDelayCall", made on first use and kept across scenes.
/// </summary>
public class FrameDelayCall : MonoBehaviour
{
    public delegate void DelayCall();

    /// <summary>
    /// Handle of a call added with Add. Calling call() runs the delayed call at once and takes it off
    /// the schedule: a delayed call runs at most once.
    /// </summary>
    public class CallObj
    {
        public DelayCall call;

        internal DelayCall target;
        internal object owner;
        internal bool done = false;
        internal int dueFrame;

        internal CallObj(DelayCall target, object owner)
        {
            this.target = target;
            this.owner = owner;
            this.call = Run;
        }

        internal virtual bool IsDue(int frame, float time)
        {
            return frame >= dueFrame;
        }

        private void Run()
        {
            if (done)
            {
                return;
            }
            done = true;
            if (target != null)
            {
                target();
            }
        }
    }

    /// <summary>
    /// Handle of a call added with AddTime.
    /// </summary>
    public class CallTimeObj : CallObj
    {
        internal float dueTime;

        internal CallTimeObj(DelayCall target, object owner) : base(target, owner)
        {
        }

        internal override bool IsDue(int frame, float time)
        {
            return time >= dueTime;
        }
    }

    private static FrameDelayCall _driver = null;
    private static List<CallObj> _calls = new List<CallObj>();
    private static List<CallObj> _running = new List<CallObj>();
    private static int _frame = 0;

    /// <summary>
    /// Runs call after the given number of frames.
    /// owner: when it is a UnityEngine.Object that has been destroyed by then, the call is dropped.
    /// isUnique: a call of the same method and owner still waiting is dropped for this one.
    /// The last flag is accepted and not used (no caller sets it).
    /// </summary>
    public static CallObj Add(DelayCall call, int frames, object owner = null, bool isUnique = false, bool reserved = false)
    {
        CallObj callObj = new CallObj(call, owner);
        callObj.dueFrame = _frame + Mathf.Max(0, frames);
        Schedule(callObj, isUnique);
        return callObj;
    }

    /// <summary>
    /// Runs call after the given number of seconds (real time); the other arguments are as for Add.
    /// </summary>
    public static CallTimeObj AddTime(DelayCall call, float seconds, object owner = null, bool isUnique = false, bool reserved = false)
    {
        CallTimeObj callObj = new CallTimeObj(call, owner);
        callObj.dueTime = Time.realtimeSinceStartup + Mathf.Max(0f, seconds);
        Schedule(callObj, isUnique);
        return callObj;
    }

    public static void remove(CallObj callObj)
    {
        if (callObj != null)
        {
            callObj.done = true;
        }
    }

    public static void removeTime(CallTimeObj callObj)
    {
        remove(callObj);
    }

    private static void Schedule(CallObj callObj, bool isUnique)
    {
        if (isUnique && callObj.target != null)
        {
            foreach (CallObj other in _calls)
            {
                if (!other.done && other.owner == callObj.owner && other.GetType() == callObj.GetType()
                    && other.target != null && other.target.Method == callObj.target.Method)
                {
                    other.done = true;
                }
            }
        }

        _calls.Add(callObj);

        if (_driver == null)
        {
            GameObject obj = new GameObject("_FrameDelayCall");
            DontDestroyOnLoad(obj);
            _driver = obj.AddComponent<FrameDelayCall>();
        }
    }

    private static bool IsOwnerDestroyed(object owner)
    {
        UnityEngine.Object unityObj = owner as UnityEngine.Object;
        return !object.ReferenceEquals(unityObj, null) && unityObj == null;
    }

    void Update()
    {
        if (_driver != this)
        {
            return;
        }

        ++_frame;
        float now = Time.realtimeSinceStartup;

        // calls added while these run wait for a later Update
        _running.Clear();
        _running.AddRange(_calls);
        for (int i = 0; i < _running.Count; i++)
        {
            CallObj callObj = _running[i];
            if (callObj.done)
            {
                continue;
            }
            if (IsOwnerDestroyed(callObj.owner))
            {
                callObj.done = true;
                continue;
            }
            if (!callObj.IsDue(_frame, now))
            {
                continue;
            }

            try
            {
                callObj.call();
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }
        _running.Clear();

        _calls.RemoveAll(c => c.done);
    }

    void OnDestroy()
    {
        if (_driver == this)
        {
            _driver = null;
        }
    }
}
