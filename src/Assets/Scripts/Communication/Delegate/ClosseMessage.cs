/*
 * Routes a close request to Messager based on the given object's name.
 */
using UnityEngine;

public class ClosseMessage : MonoBehaviour {

	public void Close(GameObject obg) {
	// A null object or an unmatched name does nothing.
	if (obg != null) 
	if(obg.name.Equals("Expression")){
	     Messager.CloseExpressPanel();
	   }
	else if(obg.name.Equals("Message")){
		 Messager.CloseChatMsgPanel();
	}
    }
}
