/*
 * Static helpers that map a world point to FairyGUI root coordinates, check whether a date is
 * today, convert between DateTime and millisecond timestamps counted from the Unix epoch, and quit
 * the application.
 */
using System;
using Scripts.SoundUnit;
using UnityEngine;

namespace Scripts.Utils
{
    public class Util
    {

        public static Vector2 TransformPositionWorldToUI(Vector3 worldPosition)
        {
            Vector3 v = Camera.main.WorldToScreenPoint(worldPosition);
            // Unity's screen y counts up from the bottom while FairyGUI's counts down from the
            // top, so y is flipped before GlobalToLocal maps the point into root space.
            v.y = Screen.height - v.y;
            return FairyGUI.GRoot.inst.GlobalToLocal(new Vector2(v.x, v.y));
        }

        /// <summary>
        /// 判断dt是否为今天
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static bool IsToday(DateTime dt)
        {
            // Compares year, month and day with the local clock. dt's Kind is not converted, so a
            // UTC value is judged by its UTC date.
            if (dt.Year == DateTime.Now.Year)
            {
                if (dt.Month == DateTime.Now.Month)
                {
                    if (dt.Day == DateTime.Now.Day)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        //时间转为时间戳
        public static long GetUtcTick(DateTime time)
        {
            DateTimeOffset newTime = new DateTimeOffset(time);
            // The constant is the tick count at the Unix epoch. Ticks are 100 ns, so dividing by
            // 10,000 gives milliseconds since the epoch in UTC.
            return (newTime.UtcTicks - 621355968000000000) / 10000;
        }
        public static long ConvertDateTimeToLong(DateTime time)
        {
            DateTime startTime = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1, 0, 0, 0, 0), TimeZoneInfo.Local);
            // Raw ticks are subtracted with no UTC conversion, so the count runs from the epoch as
            // read on the local clock. ConvertLongToDateTime reverses this result, not
            // GetUtcTick's.
            return (time.Ticks - startTime.Ticks) / 10000;
        }
        public static DateTime ConvertLongToDateTime(long timeStamp)
        {
            DateTime dtStart = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1, 0, 0, 0, 0), TimeZoneInfo.Local);
            // Converts milliseconds back to ticks by multiplying by 10,000.
            long lTime = timeStamp * 10000;
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        /// <summary>
        /// 退出游戏
        /// </summary>
        public static void ExitGame()
        {
            // Application.Quit has no effect while running inside the Unity editor.
            Application.Quit();
        }
    }
}
