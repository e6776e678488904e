using UnityEngine;

/// <summary>
/// Debug log of the platform and native calls, written through UnityEngine.Debug.
/// </summary>
public class Debuger
{
    public static void log(string msg)
    {
        Debug.Log(msg);
    }
}
