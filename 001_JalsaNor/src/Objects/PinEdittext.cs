/*
 * Draws a PIN-style input: the EditText background is made transparent, and OnDraw paints one
 * underline per character slot with each typed character centred above its slot. init converts the
 * dp sizes to pixels and takes the slot count from the android:maxLength attribute, defaulting to
 * 6. Line colour and thickness come from a ColorStateList keyed by the selected, focused and
 * unfocused states, applied slot by slot through UpdateColorForLines, while setting hasError turns
 * every line red.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using JalsaNor.Helpers;

namespace JalsaNor.Objects
{
    class PinEdittext : EditText
    {
        /// <summary>
        /// Namespace used to read the standard android:maxLength attribute from the layout XML.
        /// </summary>
        public static string XML_NAMESPACE_ANDROID = "http://schemas.android.com/apk/res/android";

        /// <summary>
        /// Gap between slots, in dp until init multiplies it by the display density; a negative
        /// value switches OnDraw to gaps as wide as the slots.
        /// </summary>
        float mSpace = 20f;
        /// <summary>
        /// Width of one slot in pixels, recomputed on every draw from the current view width.
        /// </summary>
        float mCharSize = 0;
        float mNumChars = 6f;
        float mLineSpacing = 8f; //8dp
        int mMaxLength = 6;
        float mLineStroke = 1f; //1dp
        float mLineStrokeSelected = 2f; //2dp
        public Boolean hasError { get; set; }
        Paint mLinesPaint;
        private static int[][] states;
        private static int[] colors;
        private Context mcontext;
        private ColorStateList mColorStates;

        /// <summary>
        /// This overload runs init without attrs, so the slot count falls back to the default.
        /// </summary>
        public PinEdittext(Context context) : base(context)
        {
            mcontext = context;
            init(context, null);
        }

        public PinEdittext(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            mcontext = context;
            init(context, attrs);
        }

        public PinEdittext(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            mcontext = context;
            init(context, attrs);
        }

        public PinEdittext(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            mcontext = context;
            init(context, attrs);
        }

        private void init(Context context, IAttributeSet attrs)
        {
            states = new int[][]{
        new int[] { Android.Resource.Attribute.StateSelected },
        new int[] { Android.Resource.Attribute.StateFocused },
        new int[] {-Android.Resource.Attribute.StateFocused}
      };

            colors = new int[] {        
         Resource.Color.myd1,
         Resource.Color.myd,
         Resource.Color.qs
        };
            mColorStates = new ColorStateList(states, colors);
            var multi = context.Resources.DisplayMetrics.Density;
            mLineStroke = multi * mLineStroke;
            mLineStrokeSelected = multi * mLineStrokeSelected;
            // Copies the EditText's own paint, so the lines start from its settings while their
            // colour and stroke change without touching the Paint used for text.
            mLinesPaint = new Paint(Paint);
            mLinesPaint.StrokeWidth = mLineStroke;
            SetBackgroundColor(Color.Transparent);
            mSpace = multi * mSpace;
            mLineSpacing = multi * mLineSpacing;
            // A layout with android:maxLength="4" yields four slots; without the attribute
            // GetAttributeIntValue returns the default 6.
            mMaxLength = attrs == null ? 6 : attrs.GetAttributeIntValue(XML_NAMESPACE_ANDROID, "maxLength", 6);
            mNumChars = mMaxLength;
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Example with no padding, width 600 px and density 2: mSpace is 40, so mCharSize =
            // (600 - 40*5) / 6 ≈ 66.7, and each slot starts Convert.ToInt32(106.7) = 107 px after
            // the previous one.
            var availableWidth = Width - PaddingRight - PaddingLeft;
            if (mSpace < 0)
            {
                // Slots and gaps share the width equally, so n slots plus n-1 gaps of the same
                // size make 2n-1 parts.
                mCharSize = availableWidth / (mNumChars * 2 - 1);
            }
            else
            {
                mCharSize = (availableWidth - (mSpace * (mNumChars - 1))) / mNumChars;
            }
            int startX = PaddingLeft;
            int bottom = Height - PaddingBottom;
            //Text Width
            var text = Text;
            var textLength = text.Length;
            var textWidths = new float[textLength];
            // Per-character widths let each glyph be centred in its slot instead of drawn from the
            // slot's left edge.
            Paint.GetTextWidths(Text, 0, textLength, textWidths);
            for (int i = 0; i < mNumChars; i++)
            {
                // The slot where i equals the text length is the one the next character will fill,
                // so it is passed as next and gets the selected colour.
                if (hasError)
                {
                    if (i == textLength)
                        UpdateColorForLines(true, true);
                    else
                        UpdateColorForLines(false, true);
                }
                else
                {
                    if (i == textLength)
                        UpdateColorForLines(true, false);
                    else
                        UpdateColorForLines(false, false);

                }
                canvas.DrawLine(startX, bottom, startX + mCharSize, bottom, mLinesPaint);
                if (Text.Length > i)
                {
                    float middle = startX + mCharSize / 2.0f;
                    // Draws only the i-th character, centred horizontally and raised mLineSpacing
                    // above the underline; base.OnDraw is not called, so these lines and
                    // characters are all the view paints.
                    canvas.DrawText(text, i, i + 1, middle - textWidths[i] / 2, bottom - mLineSpacing, Paint);
                }
                if (mSpace < 0)
                {
                    startX += (int)mCharSize * 2;
                }
                else
                {
                    startX += Convert.ToInt32(mCharSize + mSpace);
                }
            }
        }

        /// <summary>
        /// Looks up the colour resource id mapped to the given state in mColorStates, with
        /// Color.Gray as the fallback; callers resolve the returned id through Resources.GetColor.
        /// </summary>
        private int getColorForState(params int[] states)
        {
            return mColorStates.GetColorForState(states, Color.Gray);
        }

        /// <summary>
        /// Sets mLinesPaint for one slot. The hasError parameter, not the property, decides the red
        /// case, which leaves the stroke width as the previous slot set it. Focused slots use the
        /// thicker stroke, and next replaces the focused colour with the selected one; unfocused
        /// slots go back to the thin stroke.
        /// </summary>
        private void UpdateColorForLines(bool next, bool hasError)
        {
            if (hasError)
            {
                mLinesPaint.Color = Color.Red;
                return;
            }
            else if (IsFocused)
            {
                mLinesPaint.StrokeWidth = mLineStrokeSelected;
                mLinesPaint.Color = Resources.GetColor(getColorForState(Android.Resource.Attribute.StateFocused));
                if (next)
                {
                    mLinesPaint.Color = Resources.GetColor(getColorForState(Android.Resource.Attribute.StateSelected));
                }
            }
            else
            {
                mLinesPaint.StrokeWidth = mLineStroke;
                mLinesPaint.Color = Resources.GetColor(getColorForState(-Android.Resource.Attribute.StateFocused));
            }
        }
    }
}
