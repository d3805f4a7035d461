using Android.App;
using Android.Content.PM;
using Android.OS;
using JalsaNor.Controller.Base;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Edits the user's profile; opened from the personal center. So far it only shows its layout.
    /// </summary>
    [Activity(Label = "ProfileSettingActivity", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class ProfileSettingActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_profile_setting);
        }
    }
}
