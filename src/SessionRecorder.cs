using UnityEngine;

public class SessionRecorder
{
	public const string ROOM_RECORD = "room_record";
	
	public static void RecordString(string key, string content)
	{
		// Overwrites any value already stored under the same key.
		PlayerPrefs.SetString(key, content);
	}
	
	public static string GetStringRecord(string key)
	{
		// A key that was never recorded yields an empty string.
		return PlayerPrefs.GetString(key);
	}
}
