using System.Collections.Generic;
using Android.Animation;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace JalsaNor.Objects
{
    /// <summary>
    /// Base of a drawn loading indicator (after AVLoadingIndicatorView's Indicator): the subclass
    /// draws itself in its bounds with draw(canvas, paint) and makes its animators in
    /// onCreateAnimators; postInvalidate redraws it.
    /// </summary>
    public abstract class Indicator : Drawable
    {
        private Paint paint = new Paint();

        /// <summary>
        /// The activity is kept by the subclass; the indicator draws in its own bounds.
        /// </summary>
        protected Indicator(Activity activity)
        {
        }

        public abstract void draw(Canvas canvas, Paint paint);

        public abstract List<ValueAnimator> onCreateAnimators();

        public override void Draw(Canvas canvas)
        {
            draw(canvas, paint);
        }

        public int getWidth()
        {
            return Bounds.Width();
        }

        public int getHeight()
        {
            return Bounds.Height();
        }

        public void postInvalidate()
        {
            InvalidateSelf();
        }

        public void AddUpdateListener(ValueAnimator animator, ValueAnimator.IAnimatorUpdateListener listener)
        {
            animator.AddUpdateListener(listener);
        }
    }
}
