// Replacement for NGUI 3.6: UIRect, the base of widgets and panels (alpha, corners, the OnInit hook).
// Anchoring is not replaced (the game does not use widget anchors).

using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	protected Transform mTrans;
	protected bool mStarted = false;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>Alpha of this rectangle (a widget's colour alpha, a panel's own alpha).</summary>
	public abstract float alpha { get; set; }

	/// <summary>Corners in the local space of the transform: bottom-left, top-left, top-right, bottom-right.</summary>
	public abstract Vector3[] localCorners { get; }

	/// <summary>The same corners in world space.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			Transform wt = cachedTransform;
			for (int i = 0; i < 4; ++i) corners[i] = wt.TransformPoint(corners[i]);
			return corners;
		}
	}

	protected virtual void Awake ()
	{
		mStarted = false;
		mTrans = transform;
	}

	/// <summary>As in NGUI: OnInit runs at Start, and again each time the rectangle is enabled after that.</summary>
	protected virtual void OnEnable ()
	{
		if (mStarted) OnInit();
	}

	protected virtual void OnDisable () { }

	protected void Start ()
	{
		mStarted = true;
		OnInit();
		OnStart();
	}

	/// <summary>Initialisation hook, overridden by subclasses (which call base.OnInit()).</summary>
	protected virtual void OnInit () { }

	/// <summary>Called once after the first OnInit.</summary>
	protected virtual void OnStart () { }
}
