/*
 * Wraps Unity logging behind IsDebugVersion, so Log and LogFormat print nothing unless it is set,
 * and turns objects into JSON text for log output.
 */
using UnityEngine;

namespace Scripts.Utils
{
    public class Debug
    {
        public static bool IsDebugVersion = false;
        public static bool IsResetPlayerData = false;

        /// <summary>
        /// Logs only in a debug version.
        /// </summary>
        public static void Log(object message)
        {
            if (IsDebugVersion) UnityEngine.Debug.Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            if (IsDebugVersion) UnityEngine.Debug.LogFormat(format, args);
        }

        public static string ParseJson(object o)
        {
            // A null object yields the literal text "null object" instead of being passed to
            // Json.NET.
            if(o == null) return "null object";

            return Newtonsoft.Json.JsonConvert.SerializeObject(o);
        }
    }
}
