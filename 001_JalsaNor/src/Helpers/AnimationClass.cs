using Android.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace JalsaNor.Helpers
{
    /// <summary>
    /// Made with (view, expand, height) it is the animation that grows a panel from 1 px to
    /// height, or shrinks it from height and then hides it; the caller sets Duration and starts it
    /// on the view. Made without arguments it marks radio buttons and scales views.
    /// </summary>
    public class AnimationClass : Animation
    {
        private View view;
        private bool expand;
        private int height;

        public AnimationClass()
        {
        }

        /// <summary>
        /// The activity is not needed: the marks are set by resource id.
        /// </summary>
        public AnimationClass(Activity activity)
        {
        }

        public AnimationClass(View v, bool expand, int height)
        {
            view = v;
            this.expand = expand;
            this.height = height;
        }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            if (expand)
            {
                view.LayoutParameters.Height = interpolatedTime == 1 ? ViewGroup.LayoutParams.WrapContent : (int)(height * interpolatedTime);
            }
            else if (interpolatedTime == 1)
            {
                view.Visibility = ViewStates.Gone;
            }
            else
            {
                view.LayoutParameters.Height = height - (int)(height * interpolatedTime);
            }
            view.RequestLayout();
        }

        /// <summary>
        /// Puts the checked or unchecked mark at the button's end: the right, or the left for a
        /// right-to-left layout.
        /// </summary>
        public void ChangeRadioButtonDrawable(RadioButton radioButton, bool check, LayoutDirection direction = LayoutDirection.Ltr)
        {
            int mark = check ? Resource.Drawable.radio_checked : Resource.Drawable.radio_unchecked;
            if (direction == LayoutDirection.Rtl)
                radioButton.SetCompoundDrawablesWithIntrinsicBounds(mark, 0, 0, 0);
            else
                radioButton.SetCompoundDrawablesWithIntrinsicBounds(0, 0, mark, 0);
        }

        /// <summary>
        /// Puts the checked or unchecked mark under the button's text.
        /// </summary>
        public void ChangeRadioButtonBottomDrawable(RadioButton radioButton, bool check)
        {
            int mark = check ? Resource.Drawable.radio_checked : Resource.Drawable.radio_unchecked;
            radioButton.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, mark);
        }

        /// <summary>
        /// Scales the view about its centre from startScale to endScale in 100 ms and keeps the end
        /// size.
        /// </summary>
        public void scaleView(View v, float startScale, float endScale)
        {
            ScaleAnimation anim = new ScaleAnimation(startScale, endScale, startScale, endScale, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
            anim.FillAfter = true;
            anim.Duration = 100;
            v.StartAnimation(anim);
        }
    }
}
