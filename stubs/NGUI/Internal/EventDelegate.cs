// Replacement for NGUI 3.6: EventDelegate, a callback that is either a plain C# delegate (closures included)
// or, as set up in the inspector, a target MonoBehaviour and the name of one of its methods (with optional
// parameters). An EventDelegate without either executes as a no-op.

using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	/// <summary>An inspector-set argument: the object itself, or one of its fields/properties.</summary>
	[System.Serializable]
	public class Parameter
	{
		public Object obj;
		public string field;

		public Parameter () { }
		public Parameter (Object obj, string field) { this.obj = obj; this.field = field; }

		public object value
		{
			get
			{
				if (obj == null) return null;
				if (string.IsNullOrEmpty(this.field)) return obj;

				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				System.Type type = obj.GetType();
				FieldInfo fi = type.GetField(this.field, flags);
				if (fi != null) return fi.GetValue(obj);
				PropertyInfo pi = type.GetProperty(this.field, flags);
				if (pi != null) return pi.GetValue(obj, null);
				return null;
			}
		}
	}

	public delegate void Callback ();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[SerializeField] Parameter[] mParameters;

	/// <summary>Whether the delegate is removed from its list after it has run once.</summary>
	public bool oneShot = false;

	[System.NonSerialized] Callback mCachedCallback;
	[System.NonSerialized] bool mRawDelegate = false;

	public EventDelegate () { }
	public EventDelegate (Callback call) { Set(call); }
	public EventDelegate (MonoBehaviour target, string methodName) { Set(target, methodName); }

	/// <summary>Whether executing this delegate does anything.</summary>
	public bool isValid
	{
		get
		{
			if (mRawDelegate) return mCachedCallback != null;
			return mTarget != null && !string.IsNullOrEmpty(mMethodName);
		}
	}

	void Set (Callback call)
	{
		mCachedCallback = null;
		mRawDelegate = false;
		mTarget = null;
		mMethodName = null;

		if (call == null) return;

		mCachedCallback = call;
		mTarget = call.Target as MonoBehaviour;

		if (mTarget == null)
		{
			// A closure or a static method: kept as the delegate itself.
			mRawDelegate = true;
		}
		else
		{
			mMethodName = call.Method.Name;
		}
	}

	public void Set (MonoBehaviour target, string methodName)
	{
		mCachedCallback = null;
		mRawDelegate = false;
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Runs the callback. Returns whether something was called.</summary>
	public bool Execute ()
	{
		if (mRawDelegate)
		{
			if (mCachedCallback == null) return false;
			mCachedCallback();
			return true;
		}

		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;

		if (mCachedCallback != null && (mParameters == null || mParameters.Length == 0))
		{
			mCachedCallback();
			return true;
		}

		// Inspector-set target and method name: find the method by name, whatever its access.
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		int argCount = (mParameters != null) ? mParameters.Length : 0;

		for (System.Type type = mTarget.GetType(); type != null; type = type.BaseType)
		{
			foreach (MethodInfo method in type.GetMethods(flags | BindingFlags.DeclaredOnly))
			{
				if (method.Name != mMethodName || method.GetParameters().Length != argCount) continue;

				object[] args = null;
				if (argCount > 0)
				{
					args = new object[argCount];
					for (int i = 0; i < argCount; ++i)
						args[i] = (mParameters[i] != null) ? mParameters[i].value : null;
				}
				method.Invoke(mTarget, args);
				return true;
			}
		}
		Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + " taking " + argCount + " argument(s)");
		return false;
	}

	/// <summary>Whether this delegate stands for the given callback.</summary>
	public override bool Equals (object obj)
	{
		if (obj == null) return !isValid;

		Callback callback = obj as Callback;
		if (callback != null)
		{
			if (callback.Equals(mCachedCallback)) return true;
			MonoBehaviour mb = callback.Target as MonoBehaviour;
			return mb != null && mTarget == mb && string.Equals(mMethodName, callback.Method.Name);
		}

		EventDelegate del = obj as EventDelegate;
		if (del != null)
		{
			if (mRawDelegate || del.mRawDelegate) return mRawDelegate == del.mRawDelegate && Equals(mCachedCallback, del.mCachedCallback);
			return mTarget == del.mTarget && string.Equals(mMethodName, del.mMethodName);
		}
		return false;
	}

	public override int GetHashCode () { return 0; }

	public override string ToString ()
	{
		if (mRawDelegate) return mCachedCallback != null ? "[delegate]" : null;
		if (mTarget == null) return null;
		return mTarget.GetType() + "/" + mMethodName;
	}

	/// <summary>
	/// Runs every delegate of the list in order. The list may change while it runs; one-shot delegates
	/// are removed after running.
	/// </summary>
	static public void Execute (List<EventDelegate> list)
	{
		if (list == null) return;

		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];

			if (del != null)
			{
				del.Execute();

				if (i >= list.Count) break;
				if (list[i] != del) continue;

				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	/// <summary>Replaces the list's content with this callback.</summary>
	static public EventDelegate Set (List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	static public EventDelegate Add (List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	/// <summary>Appends the callback unless the list already holds it.</summary>
	static public EventDelegate Add (List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;

		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.Equals(callback)) return del;
		}

		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	static public void Add (List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;

		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.Equals(ev)) return;
		}

		EventDelegate copy = new EventDelegate();
		copy.mTarget = ev.mTarget;
		copy.mMethodName = ev.mMethodName;
		copy.mParameters = ev.mParameters;
		copy.mCachedCallback = ev.mCachedCallback;
		copy.mRawDelegate = ev.mRawDelegate;
		copy.oneShot = oneShot;
		list.Add(copy);
	}
}
