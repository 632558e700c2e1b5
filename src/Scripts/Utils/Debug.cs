using UnityEngine;

namespace Scripts.Utils
{
    public class Debug
    {
        public static bool IsDebugVersion = false;
        public static bool IsResetPlayerData = false;

        /// <summary>
        /// Returns the text "null object" for null instead of serializing it.
        /// </summary>
        public static string ParseJson(object o)
        {
            if(o == null) return "null object";

            return Newtonsoft.Json.JsonConvert.SerializeObject(o);
        }
    }
}
