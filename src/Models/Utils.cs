/*
 * Shared helpers: the Languages enum read by MultiLangText, a plain Shift model, the static
 * Version sent with ticket cancels, the static Language, two-digit time formatting and navigation
 * bar colouring.
 */
using System;
using Xamarin.Forms;

namespace IxnoDex.Models
{
    public enum Languages
    {
        Vie,
        Eng
    }

    public class Shift
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int FreeSeat { get; set; }
        public float Price { get; set; }
    }

    public class Utils
    {
        public static string Version;
        public static Languages Language;


        /// <summary>
        /// 5 gives 05 and 12 gives 12.
        /// </summary>
        public static string AddZero(int number)
        {
            if (number > 9)
                return number.ToString();

            return "0" + number.ToString();
        }

        public static string TimeSpanToString(TimeSpan? t)
        {
            if (!t.HasValue)
                return "";
            // Only hours and minutes are used, so 7 hours 5 minutes gives 07:05 and any days are
            // dropped.
            return AddZero(t.Value.Hours) + ":" + AddZero(t.Value.Minutes);
        }

        public static void SetNavigationBarColor(Color barColor, Color textColor)
        {
            // Does nothing unless the main page is a NavigationPage.
            if (Application.Current.MainPage is NavigationPage page)
            {
                page.BarBackgroundColor = barColor;
                page.BarTextColor = textColor;
            }
        }
    }
}
