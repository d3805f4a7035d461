/*
 * Converts between Persian-calendar values and DateTime: the ToEnglishDate methods parse a Persian
 * year, month and day into a DateTime, ToPersianDate formats one back with zero-padded fields, and
 * ConvertUtcToLocal shifts a UTC time into a named zone.
 */
using System;
using System.Globalization;
using System.Linq;

namespace JalsaNor.Helpers
{
    public class PersianDateConverter
    {
        
        public static DateTime ToEnglishDate(string input)
        {
            PersianCalendar persianCalendar = new PersianCalendar();
            // Expects year/month/day split by '/', with no padding needed; a non-number part
            // throws FormatException, and fewer than three parts throw IndexOutOfRangeException.
            int[] dateArray = input.Split('/').Select(d => int.Parse(d)).ToArray();
            var date = persianCalendar.ToDateTime(dateArray[0], dateArray[1], dateArray[2], 0, 0, 0, 0);
            return date;
        }
        public static DateTime ToEnglishDate1(string date)
        {
            PersianCalendar cal = new PersianCalendar();
            // Reads fixed positions rather than splitting: year at 0–3, month at 5–6 and day at
            // 8–9, so any one-character separator works, but months and days must be zero-padded.
            DateTime person1Time =  new DateTime(Convert.ToInt32(date.Substring(0, 4)), Convert.ToInt32(date.Substring(5, 2)), Convert.ToInt32(date.Substring(8, 2)),cal);
            return person1Time;
        }
        public static DateTime ConvertUtcToLocal(DateTime timeUtc, string zoneID)
        {
            // A timeUtc whose Kind is Local makes ConvertTimeFromUtc throw ArgumentException,
            // which neither catch handles.
            try
            {
                // standard cross-platform
                TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById(zoneID);

                // convert time
                return TimeZoneInfo.ConvertTimeFromUtc(timeUtc, tzi);
            }
            catch (TimeZoneNotFoundException)
            {
                Console.WriteLine("The registry does not define the Central Standard Time zone.");
                // An unknown or invalid zone gives the device's current local time, not a
                // conversion of timeUtc.
                return DateTime.Now;
            }
            catch (InvalidTimeZoneException)
            {
                Console.WriteLine("Registry data on the Central Standard Time zone has been corrupted.");
                return DateTime.Now;
            }
        }

        public static string ToPersianDate(DateTime EnglishDate)
        {
            PersianCalendar persianCalendar = new PersianCalendar();
            return $"{FormatToMilitary(persianCalendar.GetYear(EnglishDate))}/{FormatToMilitary(persianCalendar.GetMonth(EnglishDate))}/{FormatToMilitary(persianCalendar.GetDayOfMonth(EnglishDate))}        {FormatToMilitary(persianCalendar.GetHour(EnglishDate))}:{FormatToMilitary(persianCalendar.GetMinute(EnglishDate))}:{FormatToMilitary(persianCalendar.GetSecond(EnglishDate))}";
        }

        private static string FormatToMilitary(int i)
        {
            if (i >= 10)
                return Java.Lang.String.ValueOf(i);
            // Pads a single digit to two: 7 gives "07", while 12 stays "12".
            return "0" + i.ToString();
        }
    }
}
