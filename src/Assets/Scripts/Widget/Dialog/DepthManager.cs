using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the floating (top-most) UI objects, such as the progress dialogs.
/// </summary>
public class DepthManager
{
    private static List<GameObject> _floats = new List<GameObject>();

    public static void DEL_FLOAT(GameObject gObj)
    {
        _floats.Remove(gObj);
        _floats.RemoveAll(f => f == null);
    }
}
