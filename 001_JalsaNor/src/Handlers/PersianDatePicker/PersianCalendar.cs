/*
 * A Java GregorianCalendar that keeps a Persian (Solar Hijri) date in step with its time. Setting
 * TimeInMillis or TimeZone runs calculatePersianDate, which turns the millisecond time into a day
 * number and then into Persian year, month and day through PersianCalendarUtils. setPersianDate
 * goes the other way: it builds a day number, turns it into milliseconds while keeping the time of
 * day, and assigns TimeInMillis, which recomputes the fields. The month is stored from zero and
 * shown from one, and there is no year zero: stored years below 1 are shifted by one.
 */
using System;
using Java.Util;

namespace JalsaNor.Handlers.PersianDatePicker
{
    public class PersianCalendar : GregorianCalendar
    {
        private int persianYear;
        private int persianMonth;
        private int persianDay;

        #region Constructors [ Public ] : PersianCalendar()
        public PersianCalendar()
            : base()
        {
            // The default zone is GMT. Setting it through the overridden property also fills the
            // Persian fields.
            TimeZone = Java.Util.TimeZone.GetTimeZone("GMT");
        }
        /// <summary>
        /// The base constructor runs implicitly. Assigning the zone then computes the Persian
        /// fields for the current time.
        /// </summary>
        public PersianCalendar(Java.Util.TimeZone timezone)
        {
            TimeZone = timezone;
        }
        #endregion

        #region Private methods : calculatePersianDate, convertToMilis

        protected void calculatePersianDate()
        {
            // Counts whole days since the Julian epoch: (TimeInMillis − MILLIS_JULIAN_EPOCH) /
            // MILLIS_OF_A_DAY with long division. For example, TimeInMillis 0 gives
            // 210866803200000 / 86400000 = 2440588.
            var gregorianDate = (long)Java.Lang.Math.Floor(this.TimeInMillis - PersianCalendarConstants.MILLIS_JULIAN_EPOCH) / PersianCalendarConstants.MILLIS_OF_A_DAY;
            var persian = PersianCalendarUtils.julianToPersian(gregorianDate);
            // The packed value holds the year above bit 16, the zero-based month in bits 8–15 and
            // the day in bits 0–7. For example, (1399 << 16) | (0 << 8) | 1 unpacks to year 1399,
            // month 0, day 1.
            var yearPart = persian >> 16;
            var monthPart = (int)(persian & 0xFF00L) >> 8;
            var dayPart = (int)(persian & 0xFF);

            // A computed year of 0 or less is moved down by one, so 0 becomes −1. setPersianDate
            // undoes this when it converts back.
            persianYear = (int)(yearPart > 0 ? yearPart : (yearPart - 1));
            persianMonth = monthPart;
            persianDay = dayPart;
        }

        /// <summary>
        /// Starts from midnight of the given day and adds the current time of day. The utils' ceil
        /// gives the remainder of the elapsed millis modulo one day, so a calendar at 12:00 keeps
        /// 43200000 ms past midnight.
        /// </summary>
        private long convertToMilis(long julianDate)
        {
            var gregorianDate = PersianCalendarConstants.MILLIS_JULIAN_EPOCH + julianDate * PersianCalendarConstants.MILLIS_OF_A_DAY;
            return gregorianDate + PersianCalendarUtils.ceil(this.TimeInMillis - PersianCalendarConstants.MILLIS_JULIAN_EPOCH, PersianCalendarConstants.MILLIS_OF_A_DAY);
        }
        #endregion

        #region Public methods : setPersianDate

        /// <summary>
        /// Takes a month counted from one, which is why one is subtracted before conversion. Year
        /// −1 becomes 0 here, the reverse of calculatePersianDate.
        /// </summary>
        public void setPersianDate(int persianYear, int persianMonth, int persianDay)
        {
            this.persianYear = persianYear;
            this.persianMonth = persianMonth;
            this.persianDay = persianDay;
            var PerDate = persianYear > 0 ? persianYear : persianYear + 1;
            // Assigning TimeInMillis runs calculatePersianDate, which replaces the three fields
            // just stored with values derived from the new time, including the zero-based month.
            TimeInMillis = convertToMilis(PersianCalendarUtils.persianToJulian(PerDate, this.persianMonth - 1, this.persianDay));
        }
        #endregion

        #region Public methods : getPersianYear, getPersianMonth, getPersianDay

        /// <summary>
        /// Gets the Solar Hejri Year
        /// </summary>
        public int getPersianYear()
        {
            return persianYear;
        }

        /// <summary>
        /// Gets the Solar Hejri Month, the first month is 1
        /// </summary>
        public int getPersianMonth()
        {
            // The stored month starts at zero, so the first month is returned as 1.
            return persianMonth + 1;
        }
        /// <summary>
        /// Gets Persian month name
        /// </summary>
        /// <returns>month name according to mont value</returns>
        public string getPersianMonthName()
        {
            // Indexed by the zero-based stored month, so month 0 gives the first name in the
            // table.
            return PersianCalendarConstants.persianMonthNames[persianMonth];
        }


        /// <summary>
        /// Return the day of month value of Shamsi date
        /// </summary>
        public int getPersianDay()
        {
            return persianDay;
        }

        public string getPersianLongDate()
        {
            var day = persianDay.ToString();
            var monthName = this.getPersianMonthName();
            var year = persianYear.ToString();
            return day + "  " + monthName + "  " + year;
        }

        /// <summary>
        /// Here the month string counts from one: "1" gives the first month name. Convert.ToInt32
        /// throws on text that is not a number.
        /// </summary>
        public static string getPersianLongDate(string year, string month, string day)
        {
            var monthName = PersianCalendarConstants.persianMonthNames[Convert.ToInt32(month) - 1];
            return day + "  " + monthName + "  " + year;
        }

        /// <summary>
        /// Produces year/month/day with two-digit month and day, for example 1399/01/05.
        /// </summary>
        public string getPersianShortDate()
        {
            return FormatToMilitary(persianYear) + delimiter + FormatToMilitary(this.getPersianMonth()) + delimiter + FormatToMilitary(persianDay);
        }


        /// <summary>
        /// Pads only single digits with one zero: 5 becomes "05" and 12 stays "12". Years are never
        /// padded beyond that.
        /// </summary>
        private string FormatToMilitary(int i)
        {
            if (i > 9)
                return Java.Lang.String.ValueOf(i);
            else
                return "0" + i.ToString();
        }
        #endregion

        #region overrided methods : TimeInMillis, TimeZone
        /// <summary>
        /// Overriding the setter keeps the Persian fields current whenever the time is assigned
        /// through this property.
        /// </summary>
        public override long TimeInMillis
        {
            get
            {
                return base.TimeInMillis;
            }
            set
            {
                base.TimeInMillis = value;
                calculatePersianDate();
            }
        }
        public override Java.Util.TimeZone TimeZone
        {
            get
            {
                return base.TimeZone;
            }
            set
            {
                base.TimeZone = value;
                calculatePersianDate();
            }
        }

        #endregion
        private static long serialVersionUID = 5541422440580682494L;
        /// <summary>
        /// Separator used by getPersianShortDate between year, month and day.
        /// </summary>
        private string delimiter = "/";
    }
}
