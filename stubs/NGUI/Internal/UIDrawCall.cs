// Replacement for NGUI 3.6: UIDrawCall, of which the game only uses the panel clipping modes.
// Nothing is drawn here.

using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping : int
	{
		None = 0,
		SoftClip = 3,				// Clip with soft edges
		ConstrainButDontClip = 4,	// Only constrain the content (scroll views), don't clip
	}
}
