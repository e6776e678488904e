/*
 * A UIFrame subclass whose Start is empty, so it adds no behaviour of its own.
 */
using UnityEngine;

public class ErrorChangeName : UIFrame
{
    void Start()
    {
    
    }
	
}
