/*
 * A ViewPager that takes the height of its tallest child instead of filling its parent: each child
 * is measured with unconstrained height, and the largest measured height is passed to ViewPager as
 * an exact height.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Support.V4.View;

namespace JalsaNor.Objects
{
    class WrapContentHeightViewPager : ViewPager
    {
        public WrapContentHeightViewPager(Context context) : base(context) { }
        public WrapContentHeightViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int height = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // Unspecified mode lets each page report its natural height.
                child.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                var h = child.MeasuredHeight;
                if (h > height) height = h;
            }
            heightMeasureSpec = MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly);

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
