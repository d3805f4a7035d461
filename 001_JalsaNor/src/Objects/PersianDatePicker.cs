/*
 * Persian calendar date picker built from three NumberPickers and configured from XML attributes.
 * The constructor reads the PersianDatePicker styleable attributes, falling back to today's date
 * from PersianCalendar in the given time zone. It checks year, month and day, then trims the day
 * to the month's length. Each later value change re-derives the day range from the month and leap
 * year, then reports the date to an optional OnDateChangedListener. All three pickers display
 * their numbers through Format.
 */
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;
using JalsaNor.Handlers.PersianDatePicker;
using JalsaNor.Helpers;

namespace JalsaNor.Objects
{
    public class PersianDatePicker : LinearLayout, NumberPicker.IOnValueChangeListener, NumberPicker.IFormatter
    {

        NumberPicker yearNumberPicker, monthNumberPicker, dayNumberPicker;

        int minYear, maxYear, yearRange;

        string timezone;

        OnDateChangedListener mListener;

        public PersianDatePicker(Context context) : this(context, null, -1)
        {
        }

        public PersianDatePicker(Context context, IAttributeSet attrs) : this(context, attrs, -1)
        {
        }

        public PersianDatePicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {

            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            View view = inflater.Inflate(Resource.Layout.PersianDatePicker, this);

            yearNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.yearNumberPicker);

            monthNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.monthNumberPicker);

            dayNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.dayNumberPicker);

            // The TypedArray must be recycled once all reads are done, which happens at the end of
            // this constructor.
            TypedArray arr = context.ObtainStyledAttributes(attrs, Resource.Styleable.PersianDatePicker, 0, 0);

            yearNumberPicker.SetFormatter(this);

            monthNumberPicker.SetFormatter(this);

            dayNumberPicker.SetFormatter(this);

            // A missing or empty timeZone attribute uses the PersianCalendar default constructor.
            // Otherwise the zone is resolved by Java TimeZone.GetTimeZone, which returns GMT for
            // IDs it does not recognise.
            timezone = arr.GetString(Resource.Styleable.PersianDatePicker_timeZone);

            PersianCalendar persiancalendar;

            if (timezone == null || string.IsNullOrEmpty(timezone))
            {

                persiancalendar = new PersianCalendar();

            }
            else
            {

                persiancalendar = new PersianCalendar(TimeZone.GetTimeZone(timezone));

            }

            // yearRange defaults to 0, so without minYear or maxYear the picker offers only the
            // current Persian year. With yearRange 10 and current year Y, it spans Y-10 to Y+10,
            // and explicit minYear or maxYear override either end.
            yearRange = arr.GetInteger(Resource.Styleable.PersianDatePicker_yearRange, 0);

            minYear = arr.GetInteger(Resource.Styleable.PersianDatePicker_minYear, persiancalendar.getPersianYear() - yearRange);

            maxYear = arr.GetInteger(Resource.Styleable.PersianDatePicker_maxYear, persiancalendar.getPersianYear() + yearRange);

            yearNumberPicker.MinValue = minYear;

            yearNumberPicker.MaxValue = maxYear;

            // The start year defaults to the current Persian year and must lie within [minYear,
            // maxYear]; otherwise construction throws IllegalArgumentException.
            int year = (arr.GetInteger(Resource.Styleable.PersianDatePicker_year, persiancalendar.getPersianYear()));

            if (year > maxYear || year < minYear)
            {

                throw new IllegalArgumentException(string.Format("Selected year ({0:D}) must be between minYear({1:D}) and maxYear({2:D})", year, minYear, maxYear));

            }

            yearNumberPicker.Value = year;

            yearNumberPicker.SetOnValueChangedListener(this);

            bool showMonthName = (arr.GetBoolean(Resource.Styleable.PersianDatePicker_showMonthName, false));

            monthNumberPicker.MinValue = 1;

            monthNumberPicker.MaxValue = 12;

            if (showMonthName)
            {

                // Displayed values take precedence over the formatter, so the month picker then
                // shows names instead of formatted digits.
                monthNumberPicker.SetDisplayedValues(PersianCalendarConstants.persianMonthNames);

            }

            int month = (arr.GetInteger(Resource.Styleable.PersianDatePicker_month, persiancalendar.getPersianMonth()));

            if (month < 1 || month > 12)
            {

                throw new IllegalArgumentException(string.Format("Selected month ({0:D}) must be between 1 and 12", month));

            }

            monthNumberPicker.Value = month;

            monthNumberPicker.SetOnValueChangedListener(this);

            dayNumberPicker.MinValue = 1;

            dayNumberPicker.MaxValue = 31;

            int day = (arr.GetInteger(Resource.Styleable.PersianDatePicker_day, persiancalendar.getPersianDay()));

            if (day > 31 || day < 1)
            {

                throw new IllegalArgumentException(string.Format("Selected day ({0:D}) must be between 1 and 31", day));

            }


            // Months 7 to 11 have 30 days, so a start day of 31 becomes 30. Month 12 has 30 days
            // in a leap year and 29 otherwise, so in a common year a day of 30 or 31 becomes 29.
            // Only the value is trimmed here; the picker's range is narrowed in OnValueChange.
            if (month > 6 && month < 12 && day == 31)
            {

                day = 30;

            }
            else if (month == 12)
            {

                bool isLeap = PersianCalendarUtils.isPersianLeapYear(year);

                if (isLeap && day == 31)
                {

                    day = 30;

                }
                else if (day > 29)
                {

                    day = 29;

                }

            }

            dayNumberPicker.Value = day;

            dayNumberPicker.SetOnValueChangedListener(this);

            arr.Recycle();

        }

        /// <summary>
        /// Called for any of the three pickers. Months 1 to 6 allow 31 days and months 7 to 11
        /// allow 30. Month 12 allows 30 in a leap year and 29 otherwise, as decided by
        /// PersianCalendarUtils.isPersianLeapYear. The day value is lowered before MaxValue, so
        /// moving from month 6 day 31 to month 7 leaves day 30.
        /// </summary>
        public void OnValueChange(NumberPicker picker, int oldVal, int newVal)
        {
            int year = yearNumberPicker.Value;

            bool isLeap = PersianCalendarUtils.isPersianLeapYear(year);

            int month = monthNumberPicker.Value;

            int day = dayNumberPicker.Value;


            if (month < 7)
            {

                dayNumberPicker.MinValue = 1;

                dayNumberPicker.MaxValue = 31;

            }
            else if (month > 6 && month < 12)
            {

                if (day == 31)
                {

                    dayNumberPicker.Value = 30;

                }


                dayNumberPicker.MinValue = 1;

                dayNumberPicker.MaxValue = 30;

            }
            else if (month == 12)
            {

                if (isLeap)
                {

                    if (day == 31)
                    {

                        dayNumberPicker.Value = 30;

                    }

                    dayNumberPicker.MinValue = 1;

                    dayNumberPicker.MaxValue = 30;

                }
                else
                {

                    if (day > 29)
                    {

                        dayNumberPicker.Value = 29;

                    }

                    dayNumberPicker.MinValue = 1;

                    dayNumberPicker.MaxValue = 29;

                }

            }

            // The listener is called after the day correction, so it receives a day that fits the
            // chosen month.
            if (mListener != null)
            {

                mListener.onDateChanged(yearNumberPicker.Value, monthNumberPicker.Value, dayNumberPicker.Value);

            }

        }

        public void setOnDateChangedListener(OnDateChangedListener onDateChangedListener)
        {
            mListener = onDateChangedListener;
        }

        public interface OnDateChangedListener
        {
            void onDateChanged(int newYear, int newMonth, int newDay);
        }

        /// <summary>
        /// Returns a fresh PersianCalendar set to the displayed year, month and day. It does not
        /// use the timeZone attribute.
        /// </summary>
        public PersianCalendar getDisplayPersianDate()
        {
            PersianCalendar persianCalendar = new PersianCalendar();

            persianCalendar.setPersianDate(yearNumberPicker.Value, monthNumberPicker.Value, dayNumberPicker.Value);

            return persianCalendar;
        }

        /// <summary>
        /// Sets values in year, month, day order. NumberPicker clamps each into its current range,
        /// and these assignments do not call OnValueChange or the listener.
        /// </summary>
        public void fillwithspesialDate(int year, int month, int day)
        {
            yearNumberPicker.Value = year;

            monthNumberPicker.Value = month;

            dayNumberPicker.Value = day;
        }

        /// <summary>
        /// Formatter for all three pickers: turns the number into its decimal string and passes
        /// that to FormatHelper.toPersianNumber for display.
        /// </summary>
        public string Format(int value)
        {
            return FormatHelper.toPersianNumber(value + "");
        }
    }
}
