/*
 * Formats numbers for display. FormatMoney shortens amounts to one decimal place with a K, M or B
 * suffix, and TransformCountdown turns a count of seconds into mm:ss, or hh:mm:ss once an hour is
 * reached.
 */
using UnityEngine;

namespace Scripts.Utils
{
    public class StringFormat
    {

        private const int B = 1000000000;
        private const int M = 1000000;
        private const int K = 1000;
        /// <summary>
        /// Worked cases: 1,500,000 becomes 1.5 and prints "1.5M", while 2,000,000 prints "2.0M"
        /// before the ".0" strip below turns it into "2M". Amounts under 1,000 are truncated to an
        /// int, so 999.9 shows "999".
        /// </summary>
        public static string FormatMoney(double money)
        {
            float number;
            string value = "";
            if(money >= B)
            {
                number = (float)money / B;
                value = ((int)number + (number - (int)number)).ToString("#.0")+"B";
            }
            else if (money >= M)
            {
                number = (float)money / M;
                value = ((int)number + (number - (int)number)).ToString("#.0") + "M";
            }
            else if (money >= K)
            {
                number = (float)money / K;
                value = ((int)number + (number - (int)number)).ToString("#.0") + "K";
            }
            else
            {
                value += (int)money;
            }
            // Replace removes every ".0" in the string, so "12.0K" becomes "12K".
            if (value.Contains(".0"))
            {
                value = value.Replace(".0", "");  
            }
            // Only amounts strictly between -1 and 1 truncate to "0". They are still returned, but
            // the raw value is logged as a warning.
            if (value == "0") {
                UnityEngine.Debug.LogWarningFormat("FormatMoney => money:{0}", money);
            }
            return value;
        }

        /// <summary>
        /// 将倒计时转换为需要的字符串
        /// </summary>
        /// <param name="duration"></param>
        /// <returns></returns>
        public static string TransformCountdown(int duration)
        {
            string hourText = "";
            string minuteText;
            string secondText;
            // 3,725 seconds gives 1 hour, leaving 125 seconds, which is 2 minutes and 5 seconds:
            // "01:02:05". 125 seconds alone has no hour part and prints "02:05".
            int hours = Mathf.FloorToInt(duration / 60f / 60f);
            duration -= hours * 60 * 60;
            int minuteTemp = Mathf.FloorToInt(duration) / 60;
            int secondTemp = duration - minuteTemp * 60;

            // Minutes always fall in 0 to 59 here because whole hours were subtracted first, so
            // only hours can run past two digits.
            if (hours > 0)
            {
                if (hours < 10)
                {
                    hourText = "0" + hours;
                }
                else
                {
                    hourText = "" + hours;
                }
                hourText += ":";
            }
            if (minuteTemp < 10)
            {
                minuteText = "0" + minuteTemp;
            }
            else
            {
                minuteText = "" + minuteTemp;
            }
            if (secondTemp < 10)
            {
                secondText = "0" + secondTemp;
            }
            else
            {
                secondText = "" + secondTemp;
            }
            return hourText + minuteText + ":" + secondText;
        }

    }
}
