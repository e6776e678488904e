using System.Collections;

public class DataUtil
{
    /// <summary>
    /// Builds a Hashtable from alternating keys and values: Hash("k1", v1, "k2", v2, ...).
    /// </summary>
    public static Hashtable Hash(params object[] keyValues)
    {
        Hashtable table = new Hashtable();
        if (keyValues == null)
        {
            return table;
        }

        for (int i = 0; i < keyValues.Length; i += 2)
        {
            if (keyValues[i] == null)
            {
                continue;
            }
            table[keyValues[i]] = (i + 1 < keyValues.Length) ? keyValues[i + 1] : null;
        }
        return table;
    }
}
