/*
 * Animated loading indicator that draws six single characters in a row and bounces them one after
 * another. onCreateAnimators makes one repeating ValueAnimator per character. Each animator writes
 * its current vertical position into translateFloats and asks for a redraw. draw then paints
 * character i at vertical position translateFloats[i], using the size and redraw helpers from the
 * Indicator base.
 */
using Android.Animation;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Collections.Generic;

namespace JalsaNor.Objects
{
    public class RalroniaLoader : Indicator, ValueAnimator.IAnimatorUpdateListener
    {
        public static float SCALE = 1.0f;

        private Activity mActivity;

        public float[] translateFloats = { SCALE, SCALE, SCALE, SCALE, SCALE, SCALE, SCALE,SCALE };

        public RalroniaLoader(Activity activity) : base(activity)
        {
            mActivity = activity;
        }

        public override int Opacity => (int)Format.Unknown;

        public override void draw(Canvas canvas, Paint paint)
        {
            Paint paint1 = new Paint();
            paint1.TextSize = 100.0f;

            paint1.Color = Color.Orange;

            paint1.SetTypeface(Typeface.CreateFromAsset(mActivity.Assets, "fonts/arial.ttf"));

            float strokeLineMargin = 5;

            float strokeLineSpace = 3;

            // Each character gets a horizontal slot of a fifth of the width minus twice the
            // spacing. For width 300 this is 54, which puts character 0 at x 8 and character 1 at
            // x 62.
            float strokeLineWidth = getWidth() / 5 - strokeLineSpace * 2;

            for (int i = 0; i < (5 + 1); i++)
            {
                canvas.Save();

                float left = strokeLineMargin + (strokeLineWidth * i + strokeLineSpace);

                switch (i)
                {
                    case 0:
                        canvas.DrawText("N".ToCharArray(), 0, 1, left, translateFloats[i], paint);



                        break;
                    case 1:
                        canvas.DrawText("E".ToCharArray(), 0, 1, left, translateFloats[i], paint);



                        break;
                    case 2:
                        canvas.DrawText("X".ToCharArray(), 0, 1, left, translateFloats[i], paint);

                        break;
                    case 3:
                        // Characters 3 and 4 use paint1 (orange, text size 100, asset font); the
                        // others use the paint passed in. Character 4 sits half a slot into slot
                        // 3, and character 5 four slots plus the spacing from the left. For width
                        // 300 they land at x 194 and 219.
                        canvas.DrawText("i".ToCharArray(), 0, 1, left, translateFloats[i], paint1);

                        break;
                    case 4:
                        canvas.DrawText("i".ToCharArray(), 0, 1, strokeLineMargin + strokeLineWidth * (i - 1) + strokeLineWidth / 2, translateFloats[i], paint1);

                        break;
                    case 5:
                        canvas.DrawText("O".ToCharArray(), 0, 1, strokeLineWidth * (i - 1) + strokeLineSpace, translateFloats[i], paint);

                        break;

                }

                canvas.Restore();

            }


        }

        public override List<ValueAnimator> onCreateAnimators()
        {
            List<ValueAnimator> animators = new List<ValueAnimator>();

            float strokeLineMargin = 5;

            // The bounce height is derived from the width: for width 300 it is (300 - 10) / 6,
            // about 48.
            float strokeLineWidth = (getWidth() - strokeLineMargin * 2) / 6;

            int[] delays = { 70, 140, 210, 280, 350, 420 };

            for (int i = 0; i < (5 + 1); i++)
            {
                // Copies the loop variable so each Update handler writes its own slot. Capturing i
                // directly would share one variable across all handlers.
                int index = i;

                // Each animator moves from half the height up by strokeLineWidth and back, over
                // 600 ms, repeating forever (RepeatCount -1). Start delays 70 ms apart make the
                // characters rise in sequence.
                ValueAnimator translateAnim = ValueAnimator.OfFloat(new float[] { getHeight() / 2, getHeight() / 2 - strokeLineWidth / 2 * 2, getHeight() / 2 });

                translateAnim.SetDuration(600);

                translateAnim.RepeatCount = -1;

                translateAnim.StartDelay = delays[i];

                AddUpdateListener(translateAnim, this);

                translateAnim.Update += (sender, e) =>
                 {
                     float value = (float)translateAnim.AnimatedValue;

                     translateFloats[index] = (float)translateAnim.AnimatedValue;

                     postInvalidate();
                 };

                animators.Add(translateAnim);
            }

            return animators;
        }

        public override void SetAlpha(int alpha)
        {

        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {

        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
        }
    }
}
