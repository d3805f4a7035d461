/*
 * Marks an invalid EditText by turning its hint red and showing a message. The constructor also
 * shakes the field and, about one second later on a background thread, restores a gray hint.
 * FeildError leaves the red hint in place.
 */
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System.Threading;

namespace JalsaNor.Handlers
{
    public class FieldErrorNotification
    {
        public FieldErrorNotification(EditText editText, string hintMeg, Activity context)
        {
            editText.SetHintTextColor(Color.Red);
            editText.Hint = hintMeg;
            editText.StartAnimation(Android.Views.Animations.AnimationUtils.LoadAnimation(context, Resource.Animation.shake));
            new Thread(delegate ()
            {
                try
                {
                    Thread.Sleep(1000);
                    // The hint is reset to the UserName string, not to whatever hint the field had
                    // before.
                    context.RunOnUiThread(() =>
                    {
                        editText.SetHintTextColor(Color.ParseColor("#80808080"));//gray
                        editText.Hint = context.Resources.GetString(Resource.String.UserName);
                    });
                }
                catch (System.Exception)
                {
                }
            }).Start();
        }

        public static void FeildError(EditText editText, string hint)
        {
            editText.SetHintTextColor(Color.Red);
            editText.TextSize = (float)14.00;
            editText.Hint = hint;

        }
    }
}
