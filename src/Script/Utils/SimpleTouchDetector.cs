/*
 * Watches the first touch, or the left mouse button when no touch is present. It raises the static
 * onSwipe event when a press and release are at least minDistance screen pixels apart. On press it
 * records the start point and raycasts through UICamera; if a collider is hit, it keeps that
 * object for the gesture and emits one particle at the press point. On release, ProcessSwipe turns
 * the movement angle into one of eight directions.
 */
using UnityEngine;

public class SimpleTouchDetector : MonoBehaviour
{
	public enum SwipDirection
	{
		NONE, UP, LEFT, RIGHT, DOWN, UP_LEFT, UP_RIGHT, DOWN_LEFT, DOWN_RIGHT
	}
	
	public class SwipGesture
	{
		public GameObject gameObject; //should only be checked against NGUI UI collider.
		public SwipDirection direction;
		public float distance;
	}
	
	public delegate void SwipeListener(SwipGesture gesture);
	public static event SwipeListener onSwipe;

	public float minDistance = 300f;
	
	/// <summary>
	/// Collider hit at press time, or null. It is passed on as the gesture's gameObject.
	/// </summary>
	GameObject mSwipedObj;
	
	/// <summary>
	/// Set on press and cleared on release, so a release counts only after a press this component
	/// saw.
	/// </summary>
	bool mStartTouch;
	private Vector2 beginTouchOrClickPos;
	public ParticleSystem touchParticle;

	/// <summary>
	/// Diagnostic only: logs whether onSwipe has subscribers and how many.
	/// </summary>
	public static void DetectSwipHook()
	{
		if(onSwipe == null)
		{
			Log.Error("SimpleTouchDetector.onSwip is none.");
			return;
		}
		Log.Error("SimpleTouchDetector.onSwip:" + onSwipe.GetInvocationList().Length);
		
	}


	private void LateUpdate()
	{
		if (Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);
			bool isToucnNow = t.phase == TouchPhase.Began;
			bool isTouchUpNow = (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			
			if (isToucnNow)
			{
				mStartTouch = true;
				mSwipedObj = null;
				beginTouchOrClickPos = t.position;
				Ray ray = UICamera.mainCamera.ScreenPointToRay(t.position);

				RaycastHit hit;
				if (UICamera.Raycast(t.position, out hit))
				{
					mSwipedObj = hit.collider.gameObject;
					ProcessTouch(UICamera.mainCamera.ScreenToWorldPoint(t.position));
				}
				
			}
			else if (isTouchUpNow && onSwipe != null && mStartTouch)
			{
				// Releases are ignored when no one listens to onSwipe. In that case mStartTouch
				// stays set until the next press resets the state.
				ProcessSwipe(beginTouchOrClickPos,t.position);
				mStartTouch = false;
			}
		}
		else if (Input.GetMouseButtonDown(0))
		{
			mStartTouch = true;
			mSwipedObj = null;
			beginTouchOrClickPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			Ray ray = UICamera.mainCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (UICamera.Raycast(Input.mousePosition, out hit))
			{
				mSwipedObj = hit.collider.gameObject;
				ProcessTouch(UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition));
			}
		}
		else if (Input.GetMouseButtonUp(0) && onSwipe != null && mStartTouch)
		{
			ProcessSwipe(beginTouchOrClickPos, new Vector2(Input.mousePosition.x,Input.mousePosition.y));
			mStartTouch = false;
		}
	}
	
	void ProcessSwipe(Vector2 beginPos, Vector2 endPos)
	{
		Vector2 delta = endPos - beginPos;
		float distance = Vector2.Distance(beginPos, endPos);
		// Shorter movements are treated as taps and raise nothing.
		if (distance < minDistance)
			return;
		SwipGesture gesture = new SwipGesture();
		
		gesture.gameObject = mSwipedObj;
		gesture.distance = distance;
		
		// Atan2 gives -180 to 180, with 0 pointing right and 90 pointing up in screen space;
		// adding 360 to negatives yields 0 to 360. Example: a drag from (100,100) to (-200,-200)
		// is a delta of (-300,-300). Its angle of -135 becomes 225, which falls in 195-255 and
		// gives DOWN_LEFT.
		float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
		if (angle < 0)
		{
			angle += 360;
		}
		
		angle %= 360; //normalize angle to [0, 360]
		
		// Each cardinal direction gets a 30-degree band (75 to 105 is UP), and each diagonal gets
		// the 60 degrees between. A boundary angle goes to the band whose upper limit it equals,
		// so exactly 165 is UP_LEFT.
		if (angle >= 75f && angle <= 105f)
		{
			gesture.direction = SwipDirection.UP;
		}
		else if (angle > 105f && angle <= 165f) 
		{
			gesture.direction = SwipDirection.UP_LEFT;
		}
		else if (angle > 165f && angle <= 195f) 
		{
			gesture.direction = SwipDirection.LEFT;
		}
		else if (angle > 195f && angle <= 255f) 
		{
			gesture.direction = SwipDirection.DOWN_LEFT;
		}
		else if (angle > 255f && angle <= 285f)
		{
			gesture.direction = SwipDirection.DOWN;
		}
		else if (angle > 285f && angle <= 345f) 
		{
			gesture.direction = SwipDirection.DOWN_RIGHT;
		}
		else if ((angle > 345f && angle <= 375f ) || (angle > -15 && angle <= 15))
		{
			gesture.direction = SwipDirection.RIGHT;
		}
		else if (angle > 15f && angle <= 75f) 
		{
			gesture.direction = SwipDirection.UP_RIGHT;
		}
		
		if (onSwipe != null)
		{
			onSwipe(gesture);
		}
	}
	/// <summary>
	/// touchParticle must be assigned in the inspector. The caller converts the press point to
	/// world space with the UI camera.
	/// </summary>
	private void ProcessTouch(Vector3 position)
	{
		touchParticle.transform.position = position;
		touchParticle.Emit(1);
	}
}
