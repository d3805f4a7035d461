/*
 * A minutes-and-seconds picker built from two NumberPickers, each ranging from 0 to 59, with a
 * text line describing the chosen delay. The control serves as the formatter for both pickers,
 * showing digits in Persian or English according to the stored language. It is also their change
 * listener and rewrites the text after each change. SetTimeValue fills it from a total number of
 * seconds, and GetTimerValue reads it back as a TimeSpan.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Text;
using JalsaNor.Helpers;
using JalsaNor.Controller;
using System;

namespace JalsaNor.Objects
{
    public class CustomTimePicker : LinearLayout, NumberPicker.IOnValueChangeListener, NumberPicker.IFormatter
    {
        private NumberPicker minuteNumberPicker;
        private NumberPicker secondNumberPicker;
        private TextView tvTime;
        private Context context;

        public CustomTimePicker(Context mContext) : base(mContext)
        {
            context = mContext;
            Init();
        }

        public CustomTimePicker(Context mContext, IAttributeSet attrs) : base(mContext, attrs)
        {
            context = mContext;
            Init();
        }

        public CustomTimePicker(Context mContext, IAttributeSet attrs, int defStyleAttr) : base(mContext, attrs, defStyleAttr)
        {
            context = mContext;
            Init();
        }

        private void Init()
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            var v = inflater.Inflate(Resource.Layout.customTimePicker, this);
            minuteNumberPicker = v.FindViewById<NumberPicker>(Resource.Id.minutePicker);
            secondNumberPicker = v.FindViewById<NumberPicker>(Resource.Id.secondPicker);
            tvTime = v.FindViewById<TextView>(Resource.Id.tvTime);
            minuteNumberPicker.MinValue = 0;
            minuteNumberPicker.MaxValue = 59;
            secondNumberPicker.MinValue = 0;
            secondNumberPicker.MaxValue = 59;
            minuteNumberPicker.SetFormatter(this);
            secondNumberPicker.SetFormatter(this);
            minuteNumberPicker.SetOnValueChangedListener(this);
            secondNumberPicker.SetOnValueChangedListener(this);

        }

        /// <summary>
        /// Reads both pickers instead of newVal, so the text is right whichever picker changed.
        /// With 0 minutes the sentence states the seconds only.
        /// </summary>
        public void OnValueChange(NumberPicker picker, int oldVal, int newVal)
        {
            int min = minuteNumberPicker.Value;
            int sec = secondNumberPicker.Value;
            if (min > 0)
                tvTime.Text = "مدت زمان تاخیر در اجرا " + min.ToString() + " دقیقه و " + sec.ToString() + " ثانیه می باشد.";
            else
                tvTime.Text = "مدت زمان تاخیر در اجرا " + sec.ToString() + " ثانیه می باشد.";
        }

        public TimeSpan GetTimerValue()
        {
            // Hours are always 0, so the largest value is 59 minutes 59 seconds.
            return new TimeSpan(0, minuteNumberPicker.Value, secondNumberPicker.Value);
        }

        public string Format(int value)
        {
            // Called for every number the pickers display. Only language "fa" gets Persian digits;
            // any other value gets English digits.
            if (StorageHelper.GetLanguage() == "fa")
            {
                return value.ToString().toPersianNumber();
            }
            return value.ToString().ToEnglishNumber();
        }

        public void SetTimeValue(int value)
        {
            // Example: 125 seconds gives 125 / 60 = 2 minutes and 125 % 60 = 5 seconds. The value
            // should stay below 3600 to fit the 0 to 59 minute range.
            minuteNumberPicker.Value = value / 60; //minutes;
            secondNumberPicker.Value = value % 60;//seconds
        }

    }
}
