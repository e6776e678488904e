/*
 * Fires a notification when a new press lands outside this object and all of its descendants.
 * Start caches the instance IDs of the whole hierarchy. Update detects a press and raycasts
 * through UICamera. A hit on an object whose ID is not cached, or no hit at all, counts as outside
 * and calls Notify.
 */
using UnityEngine;

public class ClickOutSideMonitor : MonoBehaviour
{
    public bool needBroadcast;
    public EventDelegate onTouchOutside ;

    private BetterList<int> childrenId = new BetterList<int> ();

    private void Start()
    {
        // Passing true includes inactive children; objects parented after Start are never added,
        // so presses on them count as outside.
        Transform[] trans = GetComponentsInChildren<Transform> (true);
        foreach( Transform tran in trans )
        {
            childrenId.Add( tran.gameObject.GetInstanceID() );
        }
    }
    
    private void Update()
    {
        bool touchBegan = false;
        // When any touch exists, the mouse button is not checked for that frame.
        if( Input.touchCount > 0 )
        {
            Touch touch = Input.GetTouch(0);
            touchBegan = touch.phase == TouchPhase.Began;
        }
        else if( Input.GetMouseButtonDown(0) )
        {
            touchBegan = true;
        }
        if( touchBegan )
        {
            RaycastHit hit ;
            if( UICamera.Raycast( Input.mousePosition, out hit ) )
            {
                GameObject colidObj = hit.collider.gameObject;
                if( colidObj == null )
                {
                    return;
                }
                Log.RichDebug( "Click Obj: " + colidObj.name );
                if( ( colidObj.GetInstanceID() != gameObject.GetInstanceID() )
                    && !( childrenId.Contains( colidObj.GetInstanceID() ) ) )
                {
                    Notify() ;
                }
            }
            else
            {
                // No collider under the pointer means the press landed on empty space, which is
                // treated as outside.
                Notify() ;
            }
        }
    }

    private void Notify()
    {
        if( needBroadcast ) 
        {
            // SendMessage reaches only components on this same GameObject, and DontRequireReceiver
            // avoids an error when none handles it.
            gameObject.SendMessage( "OnTouchOutside", SendMessageOptions.DontRequireReceiver );
        }
        
        if( onTouchOutside != null ) 
        {
            onTouchOutside.Execute() ;
        }
    }
}
