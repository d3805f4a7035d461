/*
 * Sets fonts based on content. GetTypeFace picks the SFPro or IRANSans asset from a string's
 * direction, its letters and the current language. traverseView applies that font to each text
 * widget under a root chosen by setFontTest, loading a new Typeface on every call.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System.Text.RegularExpressions;

namespace JalsaNor.Helpers
{
    public class TypefaceUtil
    {
        private AssetManager mAssetManager;
        private Activity mActivity;

        public TypefaceUtil(Activity activity)
        {
            mAssetManager = activity.Assets;
            mActivity = activity;
        }

        public void setFontTest(bool isFragment, View fragmentLayout = null)
        {
            // For an activity, the root is the first child of the content frame; for a fragment,
            // the given layout is used, and a null layout makes the walk do nothing.
            View view = isFragment ? (ViewGroup)fragmentLayout : ((ViewGroup)mActivity.FindViewById(Android.Resource.Id.Content)).GetChildAt(0);
            traverseView(view);
        }

        void traverseView(View view)
        {
            if (view is ViewGroup)
            {
                ViewGroup parent = (ViewGroup)view;
                // Only children are styled; the root view itself is never given a font.
                for (int i = 0; i < parent.ChildCount; i++)
                {
                    View child = parent.GetChildAt(i);
                    if (child is TextView)
                        ((TextView)child).SetTypeface(GetTypeFace(((TextView)child).Text), TypefaceStyle.Normal);
                    // Button and EditText derive from TextView, so they were already given a font
                    // above, and these checks set the same font again.
                    if (child is Button)
                        ((Button)child).SetTypeface(GetTypeFace(((Button)child).Text), TypefaceStyle.Normal);
                    if (child is EditText)
                        ((EditText)child).SetTypeface(GetTypeFace(((EditText)child).Text), TypefaceStyle.Normal);
                    if (child is ViewGroup)
                        traverseView(child);
                }
            }
        }

        public static Typeface GetTypeFace(string text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
            {
                if (LocaleHelper.GetLanguage() == "en")
                    return Typeface.CreateFromAsset(Application.Context.Assets, "fonts/SFPro-Medium.ttf");
                else
                    return Typeface.CreateFromAsset(Application.Context.Assets, "fonts/IRANSans.ttf");
            }
            else
            {
                Java.Text.Bidi bidi = new Java.Text.Bidi(text, Java.Text.Bidi.DirectionDefaultLeftToRight);

                // IsLeftToRight is true only when the whole text runs left to right, so any
                // right-to-left run selects IRANSans. Example: "123" is left-to-right with no
                // Latin letter, so it gets IRANSans unless the language is "en".
                if (bidi.IsLeftToRight)
                {
                    if (!Regex.IsMatch(text, "[a-zA-Z]+"))
                    {
                        if (LocaleHelper.GetLanguage() == "en")
                            return Typeface.CreateFromAsset(Application.Context.Assets, "fonts/SFPro-Medium.ttf");
                        else
                            return Typeface.CreateFromAsset(Application.Context.Assets, "fonts/IRANSans.ttf");
                    }
                    else
                        return Typeface.CreateFromAsset(Application.Context.Assets, "fonts/SFPro-Medium.ttf");
                }
                else
                    return Typeface.CreateFromAsset(Application.Context.Assets, "fonts/IRANSans.ttf");
            }
        }
    }
}
