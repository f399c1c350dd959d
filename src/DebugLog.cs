using UnityEngine;

/// Static class for controlling the debug log, rather than the old method of handling the defines directly.
/// The manager toggles the visibility of debug logs and warnings; errors are always logged.
public static class DebugLog
{
    // Internal members
    private static bool m_debugLogsEnabled = true;

    // Public methods -----------------------------------------

    /// Toggle the debug logs.
    public static void SetLogging(bool logging)
    {
        // Only normal logs and warnings depend on this flag; errors always log.
        m_debugLogsEnabled = logging;
    }

    public static void Log(object message)
    {
        if (m_debugLogsEnabled)
        {
            Debug.Log(message);
        }
    }

    public static void Log(object message, Object context)
    {
        if (m_debugLogsEnabled)
        {
           Debug.Log(message, context);
        }
    }

    public static void LogWarning(object message)
    {
        if (m_debugLogsEnabled)
        {
            Debug.LogWarning(message);
        }
    }

    public static void LogWarning(object message, Object context)
    {
        if (m_debugLogsEnabled)
        {
            Debug.LogWarning(message, context);
        }
    }

    /// <summary>
    /// Errors bypass the logging flag so they are never silenced.
    /// </summary>
    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    public static void LogError(object message, Object context)
    {
        Debug.LogError(message, context);
    }
}
