using UnityEngine;

/// <summary>
/// A log line that names the object it comes from.
/// </summary>
public static class Log
{
    public static void log(object sender, object message)
    {
        Debug.Log(string.Format("[{0}] {1}", sender == null ? "null" : sender.GetType().Name, message));
    }
}
