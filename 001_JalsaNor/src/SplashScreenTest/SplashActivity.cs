/*
 * Launcher screen. On every resume it points the database at a file in the app's files directory
 * and reads the API client instance. It then opens MainActivity right away when the launch intent
 * carries both uuid and notificationtype extras, forwarding them when the uuid matches a stored
 * device. Without those extras it opens MainActivity after a one-second delay.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using JalsaNor;
using MelsaLix.Models.DbModel;

namespace SplashScreenTest
{
    /// <summary>
    /// NoHistory removes the splash from the back stack once the user leaves it.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, NoHistory = true, Theme = "@style/Splash", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            base.OnCreate(savedInstanceState, persistentState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Must run before DB_Device.DeviceInfo below, because it sets the database path that
            // the lookup reads.
            InitialRalronia();
            var UID = Intent.GetStringExtra("uuid");
            var type = Intent.GetStringExtra("notificationtype");
            // Both extras must be present; these keys match the data keys that
            // MyFirebaseMessagingService reads.
            if (UID != null && type != null)
            {
                MelsaLix.Models.DbModel.T_Device d = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(UID);
                Android.Content.Intent intent;
                if (d != null)
                {
                    Android.Util.Log.Error("**********************************************SplshScreen:device!=null", type+","+ UID);
                    intent = new Android.Content.Intent(this, typeof(MainActivity));
                    intent.PutExtra("deviceNotiType", type);
                    intent.PutExtra("deviceNotiUID", UID);
                    intent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                }
                else
                {
                    Android.Util.Log.Error("**********************************************SplshScreen:device==null", type + "," + UID);
                    intent = new Android.Content.Intent(this, typeof(MainActivity));
                    intent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                }
                StartActivity(intent);
            }
            else
            {
                // The delayed start runs off the UI thread. Because it is async void, the
                // surrounding task finishes at the first await, and the activity starts after the
                // one-second delay.
                var startupWork = new Task(() =>
                {
                    SimulateStartup();
                });
                startupWork.Start();
            }
        }
        private void InitialRalronia()
        {
            Android.Content.ContextWrapper contextWrapper = new Android.Content.ContextWrapper(Android.App.Application.Context);
            String dbpath;
            dbpath = contextWrapper.FilesDir.AbsolutePath + "/nexiiodb.db";
            MelsaLix.Models.DbModel.DBContext.dbpath = dbpath;
            // MainActivity sets this back to true when no credentials are stored.
            MelsaLix.Models.DbModel.DBContext.forceReplaceDB = false;
            MelsaLix.APIClient apiClient = MelsaLix.APIClient.Instance;
        }
        /// <summary>
        /// An empty override makes Back do nothing while the splash is shown.
        /// </summary>
        public override void OnBackPressed() { }
        async void SimulateStartup()
        {
            await Task.Delay(1000);
            Intent intent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            StartActivity(intent);
        }
    }
}
