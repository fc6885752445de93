using UnityEngine;

/// <summary>
/// The game's log switch: writes through Debug only while Enable is set.
/// </summary>
public static class YZDebug
{
    public static bool Enable = true;

    public static void Log(string strLog)
    {
        if (Enable)
        {
            Debug.Log(strLog);
        }
    }

    public static void LogError(string strLog)
    {
        if (Enable)
        {
            Debug.LogError(strLog);
        }
    }
}
