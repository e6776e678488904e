/*
 * Merges one Hashtable into another: values from the source overwrite matching keys, and keys not
 * yet present are added.
 */
using UnityEngine;
using System.Collections;

public static class HashtableExt {

    public static void AppendRange(this Hashtable toTable, Hashtable fromTable)
    {
        Assertor.Assert(fromTable != null);

        // Each key is cast to string, so a non-string key throws InvalidCastException.
        foreach (string key in fromTable.Keys)
        {
            if (toTable.ContainsKey(key))
            {
                toTable[key] = fromTable[key];
            }
            else
            {
                toTable.Add(key, fromTable[key]);
            }
        }
    }
}
