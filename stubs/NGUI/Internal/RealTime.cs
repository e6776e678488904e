// Replacement for NGUI 3.6: RealTime, the time NGUI animates with (tweens, sprite animations).
// NGUI reads the unscaled time; this game never changes Time.timeScale, so the frame time is the same.

using UnityEngine;

static public class RealTime
{
	/// <summary>Seconds since the start.</summary>
	static public float time { get { return Time.time; } }

	/// <summary>Seconds since the previous frame.</summary>
	static public float deltaTime { get { return Time.deltaTime; } }
}
