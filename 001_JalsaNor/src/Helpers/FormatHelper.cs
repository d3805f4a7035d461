/*
 * String extensions that swap digits between ASCII and the Persian forms in pn; pn[i] and en[i]
 * are the same digit, so one index maps each way.
 */
using Android.Text;
using Org.W3c.Dom;

namespace JalsaNor.Helpers
{
    public static class FormatHelper
    {
        static string[] pn = { "۰", "۱", "۲", "۳", "۴", "۵", "۶", "۷", "۸", "۹" };
        static string[] en = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

        public static string ToEnglishNumber(this string input)
        {
            string output = input;
            // Ten Replace passes, one per digit pair; every other character, including digits of
            // other scripts, passes through unchanged.
            for (int i = 0; i < 10; i++)
            {
                output = output.Replace(pn[i], en[i]);
            }
            return output;
        }
        public static string toPersianNumber(this string input)
        {
            // Null and empty input both give an empty string.
            if (string.IsNullOrEmpty(input))
                return "";

            int length = input.Length;
            string output = "";

            for (int i = 0; i < length; i++)
            {
                char ch = input[i];
                if ('0' <= ch && ch <= '9')
                {
                    // The ASCII digit's value indexes pn, so "12:30" becomes the Persian digits of
                    // 12 and 30 with the colon kept.
                    int number = Java.Lang.Integer.ParseInt(ch.ToString());
                    output = output + pn[number];
                }
                else if (ch == 1643)
                {
                    // Reached only for character code 1643, which is swapped for the mark in this
                    // literal.
                    output = output + "،";
                }
                else
                {
                    output = output + ch.ToString();
                }

            }
            return output;
        }

    }
}
