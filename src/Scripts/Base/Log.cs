/// <summary>
/// Levelled log, written through UnityEngine.Debug.
/// </summary>
public static class Log
{
    public static void Debug(string msg)
    {
        UnityEngine.Debug.Log(msg);
    }

    public static void Info(string msg)
    {
        UnityEngine.Debug.Log(msg);
    }

    public static void RichDebug(string msg)
    {
        UnityEngine.Debug.Log(msg);
    }

    public static void Error(string msg)
    {
        UnityEngine.Debug.LogError(msg);
    }

    public static void Error2(string msg)
    {
        UnityEngine.Debug.LogError(msg);
    }

    public static void Exception(System.Exception e)
    {
        UnityEngine.Debug.LogError(e == null ? "null exception" : e.ToString());
    }
}
