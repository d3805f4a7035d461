using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang.Reflect;
using JalsaNor.Helpers;

namespace JalsaNor.Objects
{
    //I create this class to avoid the translucent color of numberPicker
    //When the numberPicker_divider color become translucent, the system will automatically change the divider height to 1f,
    //So, I add a function about set divider height to the original 1.5f.
    // And add the custom font style to the edit text
    public class CustomNNumberPicker : NumberPicker
    {
        public CustomNNumberPicker(Context context) : base(context)
        {
        }

        public CustomNNumberPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CustomNNumberPicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CustomNNumberPicker(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public CustomNNumberPicker(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public override void AddView(View child)
        {
            base.AddView(child);
            // The font is applied as each child is added, so the picker's inner EditText gets the
            // custom typeface.
            updateView(child);
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            updateView(child);
        }

        public override void AddView(View child, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, @params);
            updateView(child);
        }

        private void updateView(View view)
        {
            if (view is EditText)
            {
                ((EditText)view).SetTypeface(TypefaceUtil.GetTypeFace(((EditText)view).Text), TypefaceStyle.Normal);
            }
        }
        /// <summary>
        /// Writes the private NumberPicker field mSelectionDividerHeight through reflection; h is
        /// in pixels.
        /// </summary>
        public void SetDividerHeight(int h)
        {
            Field pf = null;

            try
            {
                var numberPickerClass = Java.Lang.Class.ForName("android.widget.NumberPicker");
                pf = numberPickerClass.GetDeclaredField("mSelectionDividerHeight");

            }
            catch (Exception)
            {

            }
            // If the lookup failed, pf is null and the resulting exception is swallowed, so this
            // call does nothing.
            try
            {
                pf.Accessible = true;
                pf.Set(this, h);
            }
            catch (Exception)
            {
            }
        }
    }
}
