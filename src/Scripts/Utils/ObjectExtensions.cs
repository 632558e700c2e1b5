/*
 * Each method only forwards its receiver and returns the helper's string unchanged; the three
 * FormatMoney overloads let a double, float or int amount call it without a cast.
 */
namespace Scripts.Utils
{
    /// <summary>
    /// Shorthands for Debug.ParseJson and StringFormat.FormatMoney.
    /// </summary>
    public static class ObjectExtensions
    {
        public static string ParseJson(this object o)
        {
            return Debug.ParseJson(o);
        }

        public static string FormatMoney(this double money)
        {
            return StringFormat.FormatMoney(money);
        }

        public static string FormatMoney(this float money)
        {
            return StringFormat.FormatMoney(money);
        }

        public static string FormatMoney(this int money)
        {
            return StringFormat.FormatMoney(money);
        }
    }
}
