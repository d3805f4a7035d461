/*
 * Gregorian date picker made of three NumberPickers for year, month and day, reusing the
 * PersianDatePicker layout. Every constructor except the JNI one runs LayoutInit. LayoutInit fixes
 * the year range to 1900 through the current year and starts the day range at 1 to 31. Any later
 * value change narrows the day range to the length of the chosen month, and GetDisplayDate and
 * GetDisplayDateToString read the three pickers back.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Globalization;

namespace JalsaNor.Objects
{
    public class GregorianDatePicker : LinearLayout, NumberPicker.IOnValueChangeListener
    {

        NumberPicker yearNumberPicker, monthNumberPicker, dayNumberPicker;

        int minYear, maxYear;

        public GregorianDatePicker(Context context) : base(context)
        {

            LayoutInit(context);

        }

        public GregorianDatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {

            LayoutInit(context);

        }

        public GregorianDatePicker(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {

            LayoutInit(context);

        }

        public GregorianDatePicker(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {

            LayoutInit(context);

        }

        /// <summary>
        /// The constructor that takes a Java reference skips LayoutInit, so the picker fields are
        /// not set by it.
        /// </summary>
        protected GregorianDatePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void LayoutInit(Context context)
        {

            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            View view = inflater.Inflate(Resource.Layout.PersianDatePicker, this);

            yearNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.yearNumberPicker);

            monthNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.monthNumberPicker);

            dayNumberPicker = view.FindViewById<NumberPicker>(Resource.Id.dayNumberPicker);

            minYear = 1900;
            // The upper bound is read once, at construction, from the device clock.
            maxYear = System.DateTime.Now.Year;
            yearNumberPicker.MinValue = minYear;
            yearNumberPicker.MaxValue = maxYear;
            yearNumberPicker.SetOnValueChangedListener(this);

            monthNumberPicker.MinValue = 1;
            monthNumberPicker.MaxValue = 12;
            monthNumberPicker.SetOnValueChangedListener(this);

            dayNumberPicker.MinValue = 1;
            dayNumberPicker.MaxValue = 31;
            dayNumberPicker.SetOnValueChangedListener(this);
        }

        /// <summary>
        /// Runs for any of the three pickers and recomputes the day range from the current year and
        /// month. Lowering MaxValue makes NumberPicker pull a larger day down, so switching to
        /// April with day 31 leaves day 30. February uses DateTime.IsLeapYear: 1900 gives 28 and
        /// 2000 gives 29.
        /// </summary>
        public void OnValueChange(NumberPicker picker, int oldVal, int newVal)
        {

            int year = yearNumberPicker.Value;

            int month = monthNumberPicker.Value;


            switch (month)
            {
                case 4:

                case 6:

                case 9:

                case 11:
                    {
                        dayNumberPicker.MinValue = 1;

                        dayNumberPicker.MaxValue = 30;

                        break;
                    }
                case 2:
                    {
                        dayNumberPicker.MinValue = 1;

                        dayNumberPicker.MaxValue = DateTime.IsLeapYear(year) ? 29 : 28;

                        break;
                    }
                default:
                    {
                        dayNumberPicker.MinValue = 1;
                        dayNumberPicker.MaxValue = 31;
                        break;
                    }

            }

        }


        public DateTime GetDisplayDate()
        {
            // new DateTime throws ArgumentOutOfRangeException if the day does not exist in that
            // month. The day range kept by OnValueChange normally keeps the day valid.
            DateTime date = new DateTime(yearNumberPicker.Value, monthNumberPicker.Value, dayNumberPicker.Value);
            return (date);
        }

        public string GetDisplayDateToString()
        {
            DateTime date = new DateTime(yearNumberPicker.Value, monthNumberPicker.Value, dayNumberPicker.Value);
            // MMM with the invariant culture gives an English month abbreviation, so day 5, month
            // 3, year 2000 yields "5 Mar 2000".
            string dateMonth = date.ToString("MMM", CultureInfo.InvariantCulture);
            return (dayNumberPicker.Value.ToString() + " " + dateMonth + " " + yearNumberPicker.Value.ToString());
        }

        /// <summary>
        /// Sets year, then month, then day. NumberPicker clamps each value into its current range,
        /// and setting Value from code does not raise OnValueChange, so the day range is not
        /// recomputed here.
        /// </summary>
        public void fillwithspesialDate(int year, int month, int day)
        {

            yearNumberPicker.Value = year;

            monthNumberPicker.Value = month;

            dayNumberPicker.Value = day;
        }
    }


}
