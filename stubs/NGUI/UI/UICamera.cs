// Replacement for NGUI 3.6: UICamera, which turns presses on the screen into NGUI messages
// (OnPress(bool), OnSelect(bool), OnClick()) sent to the object touched, through SendMessage.
// There is no screen geometry: the host names the object under the pointer (UnityEngine.Host.pointerTarget),
// and a raycast hits it when it is active in the hierarchy and has an enabled Collider.
// Only the left mouse button is read; a second click within 0.35 s also sends OnDoubleClick, as NGUI does;
// hover, drag and keyboard events are not produced.

using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void OnScreenResize ();

	/// <summary>Every UICamera, in the order they woke up. The first enabled one delivers the events.</summary>
	static public List<UICamera> list = new List<UICamera>();

	/// <summary>Called when the screen size changes.</summary>
	static public OnScreenResize onScreenResize;

	/// <summary>The camera of the UICamera that handled the last event (set every frame by the event handler).</summary>
	static public Camera currentCamera = null;

	/// <summary>Screen position of the last touch or click.</summary>
	static public Vector2 lastTouchPosition = Vector2.zero;

	/// <summary>ID of the touch being processed: -1 for the left mouse button, -100 when none.</summary>
	static public int currentTouchID = -100;

	static GameObject mCurrentSelection = null;
	static GameObject mPressed = null;
	static GameObject mClicked = null;
	static float mClickTime = -1f;
	static bool mNotifying = false;
	static int mWidth = 0;
	static int mHeight = 0;

	Camera mCam;

	/// <summary>The Camera component on this object.</summary>
	public Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }

	/// <summary>The UICamera that delivers events: the first enabled one whose object is active.</summary>
	static public UICamera eventHandler
	{
		get
		{
			for (int i = 0; i < list.Count; ++i)
			{
				UICamera cam = list[i];
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy) return cam;
			}
			return null;
		}
	}

	/// <summary>The camera of the event-handling UICamera.</summary>
	static public Camera mainCamera
	{
		get
		{
			UICamera handler = eventHandler;
			return (handler != null) ? handler.cachedCamera : null;
		}
	}

	/// <summary>The selected object (the last one pressed). Changing it sends OnSelect(false) / OnSelect(true).</summary>
	static public GameObject selectedObject
	{
		get
		{
			if (mCurrentSelection == null) mCurrentSelection = null;
			return mCurrentSelection;
		}
		set
		{
			if (mCurrentSelection == value) return;
			GameObject previous = mCurrentSelection;
			mCurrentSelection = value;
			if (previous != null) Notify(previous, "OnSelect", false);
			if (mCurrentSelection != null) Notify(mCurrentSelection, "OnSelect", true);
		}
	}

	/// <summary>Whether this UICamera is the one delivering events.</summary>
	public bool handlesEvents { get { return eventHandler == this; } }

	/// <summary>
	/// Finds the UI object under the screen position: the host's pointer target when it is active and
	/// has an enabled Collider.
	/// </summary>
	static public bool Raycast (Vector3 inPos, out RaycastHit hit)
	{
		// 'inPos' is ignored here, unlike NGUI, which casts a ray through that screen position
		// from the event cameras.
		GameObject go = UnityEngine.Host.pointerTarget;

		if (go != null && go.activeInHierarchy)
		{
			Collider col = go.GetComponent<Collider>();

			if (col != null && col.enabled)
			{
				UICamera handler = eventHandler;
				if (handler != null) currentCamera = handler.cachedCamera;
				hit = new RaycastHit(col);
				return true;
			}
		}
		hit = new RaycastHit();
		return false;
	}

	/// <summary>Sends the message to every component of the object (if it is active), as NGUI does.</summary>
	static public void Notify (GameObject go, string funcName, object obj)
	{
		if (mNotifying) return;
		mNotifying = true;

		try
		{
			// NGUI also copies the message to genericEventHandler; this stub sends it only to
			// 'go'.
			if (NGUITools.GetActive(go))
			{
				if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
				else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			}
		}
		finally
		{
			mNotifying = false;
		}
	}

	void Awake ()
	{
		list.Add(this);
	}

	void OnDestroy ()
	{
		list.Remove(this);
	}

	void Update ()
	{
		if (!handlesEvents) return;

		currentCamera = cachedCamera;
		lastTouchPosition = Input.mousePosition;

		try
		{
			if (Input.GetMouseButtonDown(0)) ProcessPress();
			if (Input.GetMouseButtonUp(0)) ProcessRelease();
		}
		finally
		{
			currentTouchID = -100;
		}
	}

	void LateUpdate ()
	{
		if (!handlesEvents) return;

		int w = Screen.width;
		int h = Screen.height;

		if (w != mWidth || h != mHeight)
		{
			mWidth = w;
			mHeight = h;
			if (onScreenResize != null) onScreenResize();
		}
	}

	static GameObject RaycastPointer ()
	{
		RaycastHit hit;
		return Raycast(Input.mousePosition, out hit) ? hit.collider.gameObject : null;
	}

	void ProcessPress ()
	{
		currentTouchID = -1;
		GameObject go = RaycastPointer();

		// A press still held (a release that was never seen) ends first.
		if (mPressed != null) Notify(mPressed, "OnPress", false);

		mPressed = go;
		if (go != null) Notify(go, "OnPress", true);

		// Pressing elsewhere (or on nothing) moves the selection.
		if (go != selectedObject) selectedObject = go;
	}

	void ProcessRelease ()
	{
		currentTouchID = -1;
		GameObject go = RaycastPointer();

		GameObject pressed = mPressed;
		mPressed = null;

		if (pressed == null) return;

		Notify(pressed, "OnPress", false);

		// Released on the object it was pressed on: a click.
		if (pressed == go)
		{
			Notify(pressed, "OnClick", null);
			if (mClicked == pressed && mClickTime + 0.35f > Time.realtimeSinceStartup) Notify(pressed, "OnDoubleClick", null);
			mClicked = pressed;
			mClickTime = Time.realtimeSinceStartup;
		}
	}
}
