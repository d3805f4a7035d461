/*
 * A ViewPager whose swiping can be switched off with setPagingEnabled. When paging is disabled,
 * both touch hooks return false, so drags never reach the paging logic and the page stays put.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;


namespace JalsaNor.Objects
{
    class DisableSwipViewPager : ViewPager
    {
        private bool pagingEnabled = true;
        public DisableSwipViewPager(Context context) : base(context)
        {
        }

        public DisableSwipViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void setPagingEnabled(bool pagingEnabled)
        {
            this.pagingEnabled = pagingEnabled;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Asks ancestors not to intercept this gesture, so the pager keeps its touches even
            // inside another scrolling parent.
            RequestDisallowInterceptTouchEvent(true);
            return this.pagingEnabled && base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return this.pagingEnabled && base.OnTouchEvent(e);
        }
    }
}
