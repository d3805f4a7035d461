/*
 * Arithmetic for converting between Persian dates and day numbers on a 2820-year cycle.
 * persianToJulian takes a month counted from zero. julianToPersian inverts it by calling
 * persianToJulian for year starts and packs year, month and day into one long.
 */
using System;

namespace JalsaNor.Handlers.PersianDatePicker
{
    public class PersianCalendarUtils
    {
        public PersianCalendarUtils()
        {
        }

        /// <summary>
        /// Months before the seventh have 31 days and later ones 30, so days before month m are
        /// 31·m or 30·m + 6. For example, m = 6 gives 186 either way.
        /// </summary>
        public static long persianToJulian(long year, int month, int day)
        {

            return 365 * (ceil(year - 474L, 2820L) +
                474L - 1L) + (long)Math.Floor(
                ((682L * (ceil(year - 474L, 2820L) + 474L) -
                110L) / 2816.0)) +
                (PersianCalendarConstants.PERSIAN_EPOCH - 1L) + 1029983L * (long)Math.Floor(((year - 474L) / 2820.0))
                + (month < 7 ? 31 * month : 30 * month + 6)
                + day;

        }


        public static bool isPersianLeapYear(int persianYear)
        {
            var value = ceil(((38 + (ceil(persianYear - 474L, 2820L) +
                474L)) * 682.0), 2816L);
            return value < 682;
        }


        public static long julianToPersian(long julianDate)
        {
            var depoch = julianDate - persianToJulian(475, 0, 1);
            var cycle = ceil(depoch, 1029983);
            var cyear = cycle != (1029983 - 1) ? (long)Math.Floor(((double)(2816 * cycle + 1031337) / 1028522)) : 2820;
            var ycycle = cyear + (2820 * (long)Math.Floor((double)depoch / 1029983)) + 474;
            var yday = (julianDate - persianToJulian(ycycle, 0, 1)) + 1;
            // Day 186 of the year and earlier falls in the 31-day months; later days subtract 6
            // and divide by 30.
            var month = (int)(yday > 186 ? Math.Ceiling((yday - 6) / 30.0) - 1 : Math.Ceiling(yday / 31.0) - 1);
            var day = (int)(julianDate - (persianToJulian(ycycle, month, 1) - 1));
            // The layout is year << 16 | month << 8 | day, which
            // PersianCalendar.calculatePersianDate unpacks.
            return ((ycycle << 16) | (month << 8) | day);
        }

        /// <summary>
        /// Returns double1 − double2·floor(double1 / double2), a remainder with the sign of
        /// double2. For example, ceil(−1, 2820) = 2819.
        /// </summary>
        public static long ceil(double double1, double double2)
        {
            return (long)((double1 - double2 * Math.Floor(double1 / double2)));
        }
    }
}
