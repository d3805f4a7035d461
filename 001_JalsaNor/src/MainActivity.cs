/*
 * Entry screen reached from the splash. On create it applies the saved language and reads the
 * stored mobile number and password. If either one is present it goes straight to HomeActivity,
 * passing on any notification type and device id it was started with. Otherwise it shows the
 * register, sign-in and language controls. It also creates the notification channel and gives the
 * Firebase device token to APIClient.DeviceToken; MyFirebaseIIDService does the same whenever the
 * token changes. MyFirebaseMessagingService turns push messages into notifications, but only once
 * the static activity field has been set by OnCreate.
 */
using System;

using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using Android.Widget;
using Android.Content;
using Android.Webkit;
using Firebase.Messaging;
using Android.Util;
using Android.Gms.Common;
using Android.Gms.Tasks;
using Android.Support.V4.App;
using JalsaNor.Controller;
using static Android.App.ActionBar;
using SplashScreenTest;
using Xamarin.Essentials;

using MelsaLix;
using MelsaLix.Models.DbModel;
using JalsaNor.Helpers;
using JalsaNor.Handlers;
using System.Collections.Generic;
using JalsaNor.Models;
using Newtonsoft.Json;

namespace JalsaNor
{
    /// <summary>
    /// SingleInstance runs this activity alone in its own task, so a later start reuses the live
    /// instance and OnCreate, with the extras it reads, runs only when a new instance is made.
    /// Orientation changes do not recreate it, and the screen is locked to portrait.
    /// </summary>
    [Activity(Label = "MainActivity", Exported = true, LaunchMode = Android.Content.PM.LaunchMode.SingleInstance, Theme = "@style/AppTheme", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity, IOnSuccessListener
    {
        private static readonly string TAG = "MainActivity";
        /// <summary>
        /// MyFirebaseMessagingService uses the same channel id, partly as this field and partly as
        /// a literal string, so both post to one channel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "RalroNiaChannel";
        internal static readonly int NOTIFICATION_ID = 100;

        Button registerBtn;
        TextView tvLogin;
        FrameLayout flParent;
        RelativeLayout rlLanguage;

        public static String ApplicationToken;
        string mobile, password;
        string deviceNotiType, deviceNotiUID;
        
        /// <summary>
        /// Starts empty, so the first OnResume always differs from the stored language and
        /// recreates the activity once; the recreated OnResume then finds them equal.
        /// </summary>
        static string language = "";

        /// <summary>
        /// Set in OnCreate and never cleared here; MyFirebaseMessagingService shows nothing while
        /// it is null, that is, before this activity has been created in the process.
        /// </summary>
        public static Activity activity;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            JalsaNor.Handlers.LocationFinder.LocationInfo();
            activity = this;
            // Runs before SetContentView so the layout below is inflated with the stored locale.
            LanguageSetting();

            // Both are null unless SplashActivity matched a stored device and put them on the
            // intent.
            deviceNotiType = Intent.GetStringExtra("deviceNotiType");
            deviceNotiUID = Intent.GetStringExtra("deviceNotiUID");

            try
            {
                SetContentView(Resource.Layout.activity_main);

                // This reads mobile and password before the check further down runs.
                GetSecureStorageValue();
            }
            catch (Exception ex)
            {
                // An exception while inflating the layout sends the user to HomeActivity and skips
                // the channel, token and button setup below.
                StartActivity(typeof(HomeActivity));
                Finish();
                return;
            }

            StorageHelper.GetScreenDensity(Resources.DisplayMetrics.Density);
        
            // On an unresolvable error the method calls Finish, but OnCreate still runs to the end
            // because Finish only schedules the close.
            IsPlayServicesAvailable();

            CreateNotificationChannel();

            // The token arrives asynchronously; OnSuccess receives it later and stores it for API
            // calls.
            Firebase.Iid.FirebaseInstanceId.Instance.GetInstanceId().AddOnSuccessListener(this);

            FindView();
            TypefaceUtil typefaceUtil = new TypefaceUtil(this);
            typefaceUtil.setFontTest(false,null);

            rlLanguage.Click += RlLanguage_Click;
            registerBtn.Click += RegisterBtn_Click;
            tvLogin.Click += TvLogin_Click;
            // Either stored value is enough; for example, a saved mobile number with no saved
            // password still skips the login screen.
            if (!String.IsNullOrEmpty(mobile) || !String.IsNullOrEmpty(password))
            {
                Android.Util.Log.Error("**********************************************MainActivtiy:", deviceNotiType+","+deviceNotiUID);
                var intent = new Intent(this, typeof(HomeActivity));
                intent.PutExtra("deviceNotiType", deviceNotiType);
                intent.PutExtra("deviceNotiUID", deviceNotiUID);
                StartActivity(intent);
                Finish();
            }
            else
            {
                // With no saved credentials the database is flagged for replacement;
                // SplashActivity resets this flag to false on every resume.
                DBContext.forceReplaceDB = true;
            }
        }

        private void RlLanguage_Click(object sender, System.EventArgs e)
        {
            CreateSpinner();
        }
        /// <summary>
        /// The language list travels as a JSON string extra, so SpinnerActivity must deserialize
        /// the same LanguageModel shape. If the stored language changes while that screen is open,
        /// OnResume here recreates this activity.
        /// </summary>
        void CreateSpinner()
        {
         
            List<LanguageModel> languages = LanguageModel.GetAllLanguages();

            Intent intent = new Intent(this, typeof(SpinnerActivity));
            intent.PutExtra("AllLanguage", JsonConvert.SerializeObject(languages));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.Zoom, Resource.Animation.Zoom2);

        }
        /// <summary>
        /// A missing language is saved as "en". Values other than en, fa and ar skip
        /// LocaleHelper.SetLanguage but still reach updateResourcesLegacy below.
        /// </summary>
        private void LanguageSetting()
        {
            if (StorageHelper.GetLanguage() == null)
            {
                StorageHelper.SetLanguage("en");
                LocaleHelper.SetLanguage(this, "en");
            }
            else if(StorageHelper.GetLanguage() == "en")
            {
                LocaleHelper.SetLanguage(this, "en");
            }
            else if (StorageHelper.GetLanguage() == "fa")
            {
                LocaleHelper.SetLanguage(this, "fa");
            }
            else if (StorageHelper.GetLanguage() == "ar")
            {
                LocaleHelper.SetLanguage(this, "ar");
            }
            WebView webView = new WebView(this);
            webView.Destroy();
            LocaleHelper.updateResourcesLegacy(this, StorageHelper.GetLanguage());


        }
        private void FindView()
        {
            registerBtn = FindViewById<Button>(Resource.Id.registerButton);
            tvLogin = FindViewById<TextView>(Resource.Id.tVlogin);
            rlLanguage = FindViewById<RelativeLayout>(Resource.Id.rlLanguage);
            flParent = FindViewById<FrameLayout>(Resource.Id.flParent);
        }

        /// <summary>
        /// Blocks on the async SecureStorage calls. Any exception is swallowed, so the fields keep
        /// their previous values (null on first creation) and OnCreate shows the login controls.
        /// </summary>
        public void GetSecureStorageValue()
        {
            try
            {
                mobile = SecureStorage.GetAsync("MobileNumber").GetAwaiter().GetResult();
                password = SecureStorage.GetAsync("Password").GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Both login entry points open LoginActivity; the LoginPage value, passed as an int, picks
        /// the register or sign-in mode.
        /// </summary>
        private void RegisterBtn_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(LoginActivity));
            intent.PutExtra("Login", (int)LoginPage.Register);
            StartActivity(intent);
        }
        private void TvLogin_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(LoginActivity));
            intent.PutExtra("Login", (int)LoginPage.SignIn);
            StartActivity(intent);
        }


        /// <summary>
        /// Any result other than Success returns false. A user-resolvable error only reads its
        /// message text; any other error finishes the activity.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    var status = GoogleApiAvailability.Instance.GetErrorString(resultCode);
                }
                else
                {
                    Finish();
                }
                return false;
            }
            return true;
        }
        void CreateNotificationChannel()
        {
            // Notification channels exist only from Android 8.0 (API 26); older versions post
            // without one.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }
            // Once a channel exists, a later create call with the same id cannot change its
            // importance.
            var channel = new NotificationChannel(CHANNEL_ID, "RalroNia Notification", NotificationImportance.High)
            {
                Description = "RalroNia Notification appears on this channel"
            };
            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        public void OnSuccess(Java.Lang.Object result)
        {
            // The task result arrives as a plain Java object and must be cast to the Firebase
            // interface before Token can be read.
            var instanceIdResult = result.JavaCast<Firebase.Iid.IInstanceIdResult>();
            var newToken = instanceIdResult.Token;
            SetAPIToken(newToken);
        }
        private void SetAPIToken(string token)
        {
            APIClient.DeviceToken = token;
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Catches language changes made on other screens, such as SpinnerActivity; recreating
            // reruns OnCreate and LanguageSetting with the new locale.
            if (language != StorageHelper.GetLanguage())
            {
                language = StorageHelper.GetLanguage();
                this.Recreate();
            }
        }
    }

    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseIIDService";
        private void SetAPIToken(string token)
        {
          
            APIClient.DeviceToken = token;
        }

        // Called whenever Firebase issues a new token; it overwrites the same
        // APIClient.DeviceToken that MainActivity.OnSuccess sets.
        public override void OnNewToken(string p0)
        {
            base.OnNewToken(p0);
            SetAPIToken(p0);
        }
    }

    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";

        // Instance fields, so uid keeps the last message's value until the next message overwrites
        // it.
        string title, body, uid = "";

        // Any exception, including a missing data key, drops the message without a notification. A
        // uuid that matches a stored device gets a device-specific tap action; otherwise the tap
        // opens MainActivity.
        public override void OnMessageReceived(RemoteMessage message)
        {
            if (message.Data != null)
            {
                try
                {                  
                    // The dictionary indexer throws when the key is absent, so both uuid and
                    // notificationtype must be in the data payload.
                    uid = message.Data["uuid"];                    
                    string notificationtype = message.Data["notificationtype"];
                    if (MainActivity.activity != null)
                    {
                        // The whitespace check already covers empty strings; uid must contain a
                        // non-whitespace character.
                        if (!String.IsNullOrEmpty(uid) && !String.IsNullOrWhiteSpace(uid))
                        {
                            var device = DB_Device.DeviceInfo(uid);
                            if (device != null)
                            {
                                // GetNotification() is null for data-only messages, so these calls
                                // throw and the catch drops the message.
                                SendNotification(message.GetNotification().Body, message.GetNotification().Title, uid, notificationtype);
                            }
                            else
                            {
                                SendNotification(message.GetNotification().Body, message.GetNotification().Title);
                            }
                        }
                        else
                        {
                            SendNotification(message.GetNotification().Body, message.GetNotification().Title);
                        }

                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        void SendNotification(string body, string title,string uid,string type)
        {
            // NotificationClicked decides the tap target from uid and type; a null intent means
            // nothing is posted.
            Intent pushIntent = NotificationClicked.Notification(this,uid,type);;
            if(pushIntent != null)
            {
                // Request code 0 with UpdateCurrent replaces the extras of any pending intent
                // already issued with code 0, so an older notification's tap uses the latest uid
                // and type.
                PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, pushIntent, PendingIntentFlags.UpdateCurrent);
                try
                {
                    if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                    {
                        var notificationBuilder = new NotificationCompat.Builder(this)
                    .SetContentTitle(title)
                    .SetSmallIcon(Resource.Mipmap.icon_100)
                    .SetContentText(body)
                    .SetAutoCancel(true)
                    .SetPriority((int)NotificationPriority.High)
                    .SetContentIntent(pendingIntent);

                        var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
                        // Every notification here uses id 0, so each new one replaces the one
                        // shown before.
                        notificationManager.Notify(0, notificationBuilder.Build());
                    }
                    else
                    {
                        var notificationBuilder = new NotificationCompat.Builder(this, "RalroNiaChannel")
                   .SetContentTitle(title)
                   .SetSmallIcon(Resource.Mipmap.icon_100)
                   .SetContentText(body)
                   .SetAutoCancel(true)
                   .SetPriority((int)NotificationPriority.High)
                   .SetContentIntent(pendingIntent);

                        var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;

                        // Same id as MainActivity.CHANNEL_ID. If that channel already exists, this
                        // call can rename it but leaves its importance unchanged.
                        NotificationChannel notificationChannel = new NotificationChannel("RalroNiaChannel", "FCM Notifications", NotificationImportance.High);
                        notificationManager.CreateNotificationChannel(notificationChannel);

                        notificationManager.Notify(0, notificationBuilder.Build());

                    }
                }
                catch (Exception ex)
                {
                    Android.Util.Log.Error("**********************************************FirebaseCatch", "Errrrrrrrrrrrrrrrrrror");
                }
            }
           
        }
        // Fallback for messages without a matching device: tapping opens MainActivity. ClearTop
        // removes activities above an existing MainActivity in its task.
        void SendNotification(string messageBody,string title)
        {
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // OneShot lets the pending intent fire only once.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                var notificationBuilder = new NotificationCompat.Builder(this)
            .SetContentTitle(title)
            .SetSmallIcon(Resource.Mipmap.icon_100)
            .SetContentText(messageBody)
            .SetAutoCancel(true)
            .SetPriority((int)NotificationPriority.High)
            .SetContentIntent(pendingIntent);

                var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
                notificationManager.Notify(0, notificationBuilder.Build());
            }
            else
            {
                var notificationBuilder = new NotificationCompat.Builder(this,"RalroNiaChannel")
           .SetContentTitle(title)
           .SetSmallIcon(Resource.Mipmap.icon_100)
           .SetContentText(messageBody)
           .SetAutoCancel(true)
           .SetPriority((int)NotificationPriority.High)
           .SetContentIntent(pendingIntent);

                var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
               
                NotificationChannel notificationChannel = new NotificationChannel(MainActivity.CHANNEL_ID, "FCM Notifications", NotificationImportance.High);
                notificationManager.CreateNotificationChannel(notificationChannel);

                notificationManager.Notify(0, notificationBuilder.Build());

            }

        }
    }
}
