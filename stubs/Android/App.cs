// Part of the Android stand-in: Android.App (activities, application, notifications) run by the host's activity stack on its UI thread.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public bool Exported { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    public class ActionBar : Java.Lang.Object { }

    /// <summary>The application object: a context on the app's resources. Application.Context is the host's one instance.</summary>
    public class Application : ContextWrapper
    {
        public Application() { }

        public static Context Context => HostDriver.Current.Application;

        /// <summary>The part of the activity in the foreground first, so that its ids are found before another part's equal names.</summary>
        internal override System.Reflection.Assembly ResourceAssembly => HostDriver.Current.ForegroundAssembly ?? HostDriver.AppAssembly ?? base.ResourceAssembly;

        public override Context ApplicationContext => this;
    }

    public class Service : ContextWrapper
    {
        public virtual void OnCreate() { }

        public virtual void OnDestroy() { }
    }

    /// <summary>
    /// An activity. The host creates it from an intent and runs OnCreate, OnStart, OnResume … OnDestroy on its UI thread;
    /// its views live in its Window under the content frame (Android.Resource.Id.Content).
    /// </summary>
    public class Activity : ContextThemeWrapper
    {
        Window window;

        public Activity() { }

        internal ActivityAttribute Attribute;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool Created, Started, Resumed, Stopped, Destroyed, Finishing;
        internal readonly List<Action> PendingResults = new List<Action>();

        public virtual Intent Intent { get; set; }
        public Application Application => HostDriver.Current.Application;
        public virtual Window Window => window ?? (window = new Window(this));
        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual View CurrentFocus => Window.DecorView.FindFocus();
        public bool IsFinishing => Finishing;
        public bool IsDestroyed => Destroyed;
        /// <summary>
        /// Always null here; on Android it gives the action bar that the activity's theme supplies.
        /// </summary>
        public ActionBar ActionBar => null;
        /// <summary>
        /// With no Label the class name becomes the title here, where Android falls back to the
        /// application's label.
        /// </summary>
        public string Title => Attribute?.Label ?? GetType().Name;
        public bool FinishOnTouchOutside { get; private set; }

        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public virtual View FindViewById(int id) => Window.FindViewById<View>(id);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(LayoutInflater.Inflate(layoutResID, Window.Content, false));

        public virtual void SetContentView(View view) => Window.SetContentView(view);

        public virtual void Finish()
        {
            Finishing = true;
            HostDriver.Current.FinishActivity(this);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) => OnCreate(savedInstanceState);

        protected virtual void OnStart() { }

        protected virtual void OnRestart() { }

        protected virtual void OnResume() { }

        protected virtual void OnPause() { }

        protected virtual void OnStop() { }

        protected virtual void OnDestroy() { }

        protected virtual void OnNewIntent(Intent intent) { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>Back: finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Does nothing here, whereas Android plays the two animations on the coming activity
        /// transition.
        /// </summary>
        public virtual void OverridePendingTransition(int enterAnim, int exitAnim) { }

        public virtual void Recreate() => HostDriver.Current.Recreate(this);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => HostDriver.Current.StartActivity(this, intent, requestCode);

        public void RequestPermissions(string[] permissions, int requestCode) => HostDriver.Current.RequestPermissions(permissions, (code, granted) => OnRequestPermissionsResult(code, permissions, granted), requestCode);

        /// <summary>Runs at once when called on the UI thread, otherwise queues to it.</summary>
        public void RunOnUiThread(Action action) => HostDriver.Current.UiLoop.Run(action);

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

        public void SetFinishOnTouchOutside(bool finish) => FinishOnTouchOutside = finish;

        public void SetResult(Result resultCode) => SetResult(resultCode, null);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        // The host's calls into the lifecycle (the On* methods are protected as on Android).
        internal void PerformCreate(Bundle state) { Created = true; OnCreate(state); Dispatch(Lifecycle.Create); }
        internal void PerformStart() { Started = true; Stopped = false; OnStart(); Dispatch(Lifecycle.Start); }
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() { Resumed = true; OnResume(); Dispatch(Lifecycle.Resume); Window.Attach(); }
        internal void PerformPause() { Resumed = false; Dispatch(Lifecycle.Pause); OnPause(); }
        internal void PerformStop() { Started = false; Stopped = true; Dispatch(Lifecycle.Stop); OnStop(); }
        internal void PerformDestroy() { Destroyed = true; Dispatch(Lifecycle.Destroy); OnDestroy(); Window.Detach(); }
        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        internal virtual void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal enum Lifecycle { Create, Start, Resume, Pause, Stop, Destroy }

        internal virtual void Dispatch(Lifecycle phase) { }
    }

    public enum NotificationImportance
    {
        Default = 3,
        High = 4
    }

    public enum NotificationPriority
    {
        Default = 0,
        High = 1
    }

    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x08000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        internal Intent Intent;

        /// <summary>
        /// The request code and flags are dropped here, unlike Android, where the request code
        /// tells apart pending intents for the same intent, UpdateCurrent updates an existing one's
        /// extras and OneShot limits it to one use.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
    }

    public class Notification : Java.Lang.Object
    {
        internal string ChannelId, Title, Text;
        internal int SmallIcon, Priority;
        internal bool AutoCancel;
        internal PendingIntent ContentIntent;

        public override string ToString() => Title + ": " + Text;
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    /// <summary>Posts notifications: each is printed and kept in the host's list.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// A channel with an existing id is replaced whole here; Android keeps the existing
        /// channel's importance and updates only fields such as its name and description.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) => Channels[channel.Id] = channel;

        public void Notify(int id, Notification notification) => HostDriver.Current.PostNotification(id, notification);

        public void CancelAll() => HostDriver.Current.CancelNotifications();
    }
}

namespace Android.Support.V4.App
{
    public class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);

        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    public class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Android.App.Notification notification = new Android.App.Notification();

            public Builder(Context context) { }

            public Builder(Context context, string channelId) => notification.ChannelId = channelId;

            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(Android.App.PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetPriority(int priority) { notification.Priority = priority; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Android.App.Notification Build() => notification;
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    public class FileProvider : Android.Content.ContentProvider
    {
        /// <summary>
        /// content://&lt;authority&gt;/files&lt;absolute path&gt;; the content resolver opens it as that file. As on Android, the
        /// authority must be a provider that the app's manifest declares, with a root in its paths file that holds the file.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!PackageData.Installed.SharesFile(authority, file.AbsolutePath))
                throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + file.AbsolutePath + " (provider " + authority + ")");
            return Android.Net.Uri.Parse("content://" + authority + "/files" + file.AbsolutePath);
        }
    }
}

namespace Android.Content
{
    public abstract class ContentProvider : Java.Lang.Object { }
}
