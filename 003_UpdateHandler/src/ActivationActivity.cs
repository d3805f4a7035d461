/*
 * Android activity that only shows the activation layout when created; it keeps no state and
 * handles no events.
 */
using Android.App;
using Android.OS;

namespace UpdateHandler
{
    [Activity(Label = "ActivationMenu", Theme = "@style/AppThemeFullScreen")]
    public class ActivationActivity : Activity
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activationlayout);

        }
    }
}
