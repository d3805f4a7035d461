/*
 * Custom view that draws a circular progress indicator: a full grey ring with a colored arc on
 * top, both starting at the top. A progress value is converted to a sweep angle against a maximum
 * read from the ProgressBar max attribute, which defaults to 1000. A ValueAnimator moves the shown
 * angle toward that target, and this view, as its update listener, stores each frame's value and
 * invalidates. OnDraw rereads the view size on every pass.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace JalsaNor.Objects
{
    class CircularRoundProgress : View, ValueAnimator.IAnimatorUpdateListener
    {
        /// <summary>
        /// -90 degrees puts the start at twelve o'clock, and positive sweeps run clockwise.
        /// </summary>
        private float mStartAngle = -90, mMaxSweepAngle = 360;
        private int mViewWidth, mViewHeight;
        private Paint mPaint;

        private int mStrokeWidth = 20, mAnimationDuration = 100, mMaxProgress = 1000; // 100% = mMaxProgress
        private bool mRoundedCorners = true;
        private int mProgressColor = (int)Color.Rgb(255, 87, 34);
        private float mSweepAngle;
        private int progressNO;

        public CircularRoundProgress(Context context) : base(context)
        {
            mPaint = new Paint(PaintFlags.AntiAlias);
        }

        public CircularRoundProgress(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Falls back to 1000 when the attribute is absent, while the single-argument
            // constructor keeps the field default.
            TypedArray ta = context.ObtainStyledAttributes(attrs, Resource.Styleable.ProgressBar, 0, 0);
            mMaxProgress = ta.GetInteger(Resource.Styleable.ProgressBar_max, 1000);
            mPaint = new Paint(PaintFlags.AntiAlias);
        }

        public CircularRoundProgress(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            TypedArray ta = context.ObtainStyledAttributes(attrs, Resource.Styleable.ProgressBar, 0, 0);
            mMaxProgress = ta.GetInteger(Resource.Styleable.ProgressBar_max, 1000);
            mPaint = new Paint(PaintFlags.AntiAlias);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            initMeasurments();
            // The grey ring is drawn first so the progress arc is painted over it.
            drawRing(canvas);
            drawOutlineArc(canvas);
        }

        private void initMeasurments()
        {
            mViewWidth = Width;
            mViewHeight = Height;
        }

        private void drawOutlineArc(Canvas canvas)
        {
            // Both shapes use the smaller dimension, so they fit a square anchored at the top-left
            // corner. They are inset by half the stroke width so the stroke stays inside the view,
            // using integer division: a width of 20 gives 10.
            int diameter = Math.Min(mViewWidth, mViewHeight);

            float offset = mStrokeWidth / 2; // mStrokeWidth is the width of the progress arc
            RectF outlineArc = new RectF(offset, offset, diameter - offset, diameter - offset);
            // The shared paint is fully reconfigured on each draw, so setter changes show on the
            // next invalidate.
            mPaint.Color = new Color(mProgressColor);
            mPaint.StrokeWidth = mStrokeWidth;
            mPaint.AntiAlias = true;
            mPaint.StrokeCap = mRoundedCorners ? Paint.Cap.Round : Paint.Cap.Butt;
            mPaint.SetStyle(Paint.Style.Stroke);

            canvas.DrawArc(outlineArc, mStartAngle, mSweepAngle, false, mPaint);
        }

        private void drawRing(Canvas canvas)
        {
            int diameter = Math.Min(mViewWidth, mViewHeight);
            float offset = mStrokeWidth / 2;

            RectF outlineArc = new RectF(offset, offset, diameter - offset, diameter - offset);

            Paint greyArc = new Paint(PaintFlags.AntiAlias);
            greyArc.Color = Color.Rgb(204, 204, 204);

            greyArc.StrokeWidth = mStrokeWidth;
            greyArc.AntiAlias = true;
            greyArc.SetStyle(Paint.Style.Stroke);
            canvas.DrawArc(outlineArc, -90, 360, false, greyArc);
        }

        public void setProgress(int progress)
        {
            progressNO = progress;
            // Animates from the angle currently shown, so a new call continues from wherever the
            // last one left off. With a max of 1000, progress 250 targets 90 degrees over 100 ms.
            ValueAnimator buttonColorAnimator = ValueAnimator.OfFloat(mSweepAngle, calcSweepAngleFromProgress(progress));
            buttonColorAnimator.SetInterpolator(new DecelerateInterpolator());
            buttonColorAnimator.SetDuration(mAnimationDuration);
            buttonColorAnimator.AddUpdateListener(this);
            buttonColorAnimator.Start();
        }

        public void SetDuration(int progress)
        {
            progressNO = progress;
            ValueAnimator buttonColorAnimator = ValueAnimator.OfFloat(mSweepAngle, calcSweepAngleFromProgress(progress));
            buttonColorAnimator.SetInterpolator(new DecelerateInterpolator());
            // A zero duration makes the arc jump straight to the target, though the value still
            // arrives through OnAnimationUpdate.
            buttonColorAnimator.SetDuration(0);
            buttonColorAnimator.AddUpdateListener(this);
            buttonColorAnimator.Start();
        }

        private float calcSweepAngleFromProgress(int progress)
        {
            // mMaxSweepAngle is a float, so the division is not truncated: 360 / 1000 * 500 = 180.
            return (mMaxSweepAngle / mMaxProgress) * progress;
        }

        #region Setter Method<

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            mSweepAngle = (float)animation.AnimatedValue;
            // Schedules OnDraw, which draws the arc with the new mSweepAngle.
            Invalidate();
        }

        public void useRoundedCorners(bool roundedCorners)
        {
            mRoundedCorners = roundedCorners;
            Invalidate();
        }

        public void setProgressColor(int color)
        {
            mProgressColor = color;
            Invalidate();
        }

        public void setProgressWidth(int width)
        {
            mStrokeWidth = width;
            Invalidate();
        }
        #endregion
    }
}
