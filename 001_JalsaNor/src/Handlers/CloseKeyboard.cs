using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace JalsaNor.Handlers
{
    /// <summary>
    /// Touch listener that hides the soft keyboard when any non-EditText view is touched.
    /// </summary>
    public class CloseKeyboard : Java.Lang.Object, View.IOnTouchListener
    {
        private Activity activity;

        public CloseKeyboard(Activity mActivtiy)
        {
            this.activity = mActivtiy;
        }

        public void Close(Activity activity)
        {
            var imm = (Android.Views.InputMethods.InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            // With no focused view there is no window token to use, so nothing is hidden.
            if (activity.CurrentFocus != null)
            {
                imm.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            Close(activity);
            // Returns false so the touched view still gets its normal click and scroll handling.
            return false; // True if you want to consume the event, false if you don't.
        }

        public void setupUI(View view)
        {
            // EditText views are skipped so touching a field does not close the keyboard it opens.
            if (!(view is EditText))
            {
                view.SetOnTouchListener(this);
            }
            if (view is ViewGroup) // it is a group: allows executing code
            {
                for (int i = 0; i < ((ViewGroup)view).ChildCount; i++) // cycle all children: if this is the case assign OnTouchListener to each widget
                {
                    View innerView = ((ViewGroup)view).GetChildAt(i);
                    setupUI(innerView);
                }
            }
        }
    }
}
