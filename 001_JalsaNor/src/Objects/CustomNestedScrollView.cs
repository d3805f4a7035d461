using System;
using Android.Content;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;

namespace JalsaNor.Objects
{
    //I create this class because the HomePage Scrollview will intercept the child of its layout
    // I hope the child layout could handle its touch event, so i create this custom Scrollview
    class CustomNestedScrollView : NestedScrollView
    {
        private float xDistance, yDistance, lastX, lastY; //the distance will help indicate which direction the scrollview will go

        public CustomNestedScrollView(Context context) : base(context)
        {
          
        }

        public CustomNestedScrollView(Context context, IAttributeSet attr) : base(context, attr)
        {
        }

        // I override this function to re-enable the scorll feature
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            float curX, curY;
            switch (ev.Action)
            {
                case MotionEventActions.Down:
                    // Distances are reset on each Down, so the direction is judged for each
                    // gesture separately.
                    xDistance = yDistance = 0f;
                    lastX = ev.GetX();
                    lastY = ev.GetY();
                    break;
                case MotionEventActions.Move:
                    curX = ev.GetX();
                    curY = ev.GetY();
                    // Absolute steps are summed, so a back-and-forth movement counts its full
                    // path, not the net offset.
                    xDistance += Math.Abs(curX - lastX);
                    yDistance += Math.Abs(curY - lastY);
                    lastX = curX;
                    lastY = curY;
                    break;
            }
            // check whether it can swipe to left or right, if yes, return false
            //It will return false to child handle the scroll event
            // check whether it can swipe to up or down, if yes, return true
            //It will return true to scrollview handle the scroll event
            if (xDistance > yDistance)
            {
                return false;
            }
            // A two-finger gesture is always intercepted by the scroll view.
            return base.OnInterceptTouchEvent(ev) || ev.PointerCount == 2;
        }
    }
}
