using UnityEngine;

/// <summary>
/// Game log through Debug; collectStatistics is accepted for the callers and not sent anywhere.
/// </summary>
public static class Log
{
    public static void Write(string message, bool collectStatistics = false)
    {
        Debug.Log(message);
    }

    public static void Warning(string message, bool collectStatistics = false)
    {
        Debug.LogWarning(message);
    }

    public static void Error(string message, bool collectStatistics = false)
    {
        Debug.LogError(message);
    }
}
