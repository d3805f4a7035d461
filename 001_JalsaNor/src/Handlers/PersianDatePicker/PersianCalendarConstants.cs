/*
 * Shared values for the Persian calendar conversion: the millisecond offset of the Julian epoch,
 * the length of a day, the Persian epoch day number, and the twelve month names and seven weekday
 * names, all indexed from zero.
 */
namespace JalsaNor.Handlers.PersianDatePicker
{
    public class PersianCalendarConstants
    {
        public PersianCalendarConstants()
        {
        }
        public static long MILLIS_JULIAN_EPOCH = -210866803200000L;
        /// <summary>
        /// 24 × 60 × 60 × 1000 milliseconds.
        /// </summary>
        public static long MILLIS_OF_A_DAY = 86400000L;
        public static long PERSIAN_EPOCH = 1948321L;

        public static string[] persianMonthNames = { "فروردین", "اردی‌بهشت", "خرداد", "تیر", "مرداد",
                                                   "شهریور", "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند" };

        public static string[] persianWeekDays = { "شنبه", "یک‌شنبه", "دوشنبه", "سه‌شنبه",
                                                 "چهارشنبه", "پنج‌شنبه", "جمعه" };
    }
}
