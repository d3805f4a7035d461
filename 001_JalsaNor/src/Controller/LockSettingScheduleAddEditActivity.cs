using Android.App;
using Android.Content.PM;
using Android.OS;
using JalsaNor.Controller.Base;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Adds or edits one door-lock schedule (extras "DeviceUID", "ScheduleModel", and
    /// "ScheduleList" when adding). So far it only shows its layout.
    /// </summary>
    [Activity(Label = "LockSettingScheduleAddEditActivity", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class LockSettingScheduleAddEditActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_lock_setting_schedule_add_edit);
        }
    }
}
