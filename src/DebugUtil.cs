/*
 * Logging and assertion helpers for the Unity editor. Every method marked
 * Conditional("UNITY_EDITOR") is removed along with its argument evaluation when that symbol is
 * not defined; only LogObject also runs in player builds.
 */
using Newtonsoft.Json;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine;

public class DebugUtil
{
    [Conditional("UNITY_EDITOR")]
    public static void Assert(bool comparison, string message)
    {
        if (!comparison)
        {
            Debug.Log("[ASSERTION FAILED] " + message);
            // After logging, this pauses the editor so the failed state can be inspected.
            Debug.Break();
        }
    }
    [Conditional("UNITY_EDITOR")]
    public static void Assert(bool comparison)
    {
        if (!comparison)
        {
            Debug.Log("[ASSERTION FAILED]");
            Debug.Break();
        }
    }
    [Conditional("UNITY_EDITOR")]
    public static void Warn(bool comparison, string message)
    {
        if (!comparison)
        {
            Debug.Log("[WARNING TRIGGERED] " + message);
        }
    }
    [Conditional("UNITY_EDITOR")]
    public static void ConditionalLog(bool doLogMessage, string message)
    {
        if (doLogMessage)
        {
            Debug.Log(message);
        }
    }
    [Conditional("UNITY_EDITOR")]
    public static void Log(string message)
    {
        Debug.Log(message);
    }
    public static void LogObject(object value)
    {
        // Pretty-prints the object as indented JSON using the shared converters from JsonUtil.
        Debug.Log(JsonConvert.SerializeObject(value, Formatting.Indented, JsonUtil.converters));
    }
}
