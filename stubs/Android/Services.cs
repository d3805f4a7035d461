// Part of the Android stand-in: Xamarin.Essentials (device info, secure storage, vibration, main thread), Google Play services tasks, Firebase messaging.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Host;

namespace Xamarin.Essentials
{
    public enum DeviceType
    {
        Unknown = 0,
        Physical = 1,
        Virtual = 2
    }

    public readonly struct DevicePlatform
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public override string ToString() => name;
    }

    /// <summary>This device: a virtual Android device named after the machine; ANDROID_MANUFACTURER and ANDROID_MODEL name it.</summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceType DeviceType => DeviceType.Virtual;
        public static string Manufacturer => System.Environment.GetEnvironmentVariable("ANDROID_MANUFACTURER") ?? "Generic";
        public static string Model => System.Environment.GetEnvironmentVariable("ANDROID_MODEL") ?? "Android Host";
        public static string Name => System.Environment.MachineName;

        public static string VersionString
        {
            get
            {
                switch ((int)Android.OS.Build.VERSION.SdkInt)
                {
                    case 23: return "6.0";
                    case 24: return "7.0";
                    case 25: return "7.1";
                    case 26: return "8.0";
                    case 27: return "8.1";
                    case 28: return "9";
                    case 29: return "10";
                    default: return ((int)Android.OS.Build.VERSION.SdkInt).ToString();
                }
            }
        }
    }

    /// <summary>Kept, as Essentials does on Android, in the shared preferences file &lt;package&gt;.xamarinessentials (here in plain text).</summary>
    public static class SecureStorage
    {
        static Android.Content.ISharedPreferences Store => SharedPreferences.Open(PackageData.Installed.PackageName + ".xamarinessentials");

        public static System.Threading.Tasks.Task<string> GetAsync(string key) => System.Threading.Tasks.Task.FromResult(Store.GetString(key, null));

        public static System.Threading.Tasks.Task SetAsync(string key, string value)
        {
            Store.Edit().PutString(key, value).Commit();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            bool had = Store.Contains(key);
            Store.Edit().Remove(key).Commit();
            return had;
        }

    }

    public static class Vibration
    {
        /// <summary>
        /// Only prints the duration here. Essentials drives the device vibrator and needs the
        /// VIBRATE permission.
        /// </summary>
        public static void Vibrate(double duration) => HostDriver.Current.Print("[vibrate] " + duration + " ms");

        public static void Vibrate(TimeSpan duration) => Vibrate(duration.TotalMilliseconds);
    }

    public static class MainThread
    {
        public static bool IsMainThread => HostDriver.Current.UiLoop.IsCurrentThread;

        public static void BeginInvokeOnMainThread(Action action) => HostDriver.Current.UiLoop.Post(action, 0);
    }
}

namespace Android.Gms.Common
{
    public class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    /// <summary>Play services are present.</summary>
    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Android.Content.Context context) => ConnectionResult.Success;

        /// <summary>
        /// Always false here. Play services reports codes such as ServiceMissing as resolvable by
        /// the user.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => false;

        /// <summary>
        /// Every code other than Success gives SERVICE_MISSING here. Play services names each code,
        /// for example SERVICE_VERSION_UPDATE_REQUIRED for 2.
        /// </summary>
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "SERVICE_MISSING";
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    /// <summary>A task that is already done with a result; a success listener is called on the UI thread.</summary>
    public abstract class Task : Java.Lang.Object
    {
        public abstract bool IsSuccessful { get; }
        public abstract Java.Lang.Object Result { get; }
        public abstract Task AddOnSuccessListener(IOnSuccessListener listener);
    }

    sealed class DoneTask : Task
    {
        readonly Java.Lang.Object result;

        public DoneTask(Java.Lang.Object result) => this.result = result;

        public override bool IsSuccessful => true;
        public override Java.Lang.Object Result => result;

        public override Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            HostDriver.Current.UiLoop.Post(() => listener.OnSuccess(result), 0);
            return this;
        }
    }
}

namespace Firebase.Iid
{
    public interface IInstanceIdResult
    {
        string Id { get; }
        string Token { get; }
    }

    /// <summary>The token: random, made on first use and kept under ANDROID_DATA; the messaging services hear it with OnNewToken.</summary>
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Id => Android.Provider.Settings.Secure.GetString(null, Android.Provider.Settings.Secure.AndroidId);

        public string Token
        {
            get
            {
                bool made = false;
                string token = DataStore.KeptValue("firebase_token", () =>
                {
                    made = true;
                    return Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(105)).Replace('+', '-').Replace('/', '_');
                });
                // The getter here waits until each messaging service's OnNewToken has run, one
                // service after another. On Android, OnNewToken is delivered separately and the
                // getter does not wait for it.
                if (made) Firebase.Messaging.FirebaseMessagingService.NewToken(token);
                return token;
            }
        }

        public Android.Gms.Tasks.Task GetInstanceId() => new Android.Gms.Tasks.DoneTask(new Result(Id, Token));

        sealed class Result : Java.Lang.Object, IInstanceIdResult
        {
            public Result(string id, string token)
            {
                Id = id;
                Token = token;
            }

            public string Id { get; }
            public string Token { get; }
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>Topics this app is subscribed to.</summary>
        public static ISet<string> Topics { get; } = new HashSet<string>();

        public Android.Gms.Tasks.Task SubscribeToTopic(string topic)
        {
            lock (Topics)
            {
                Topics.Add(topic);
            }
            return new Android.Gms.Tasks.DoneTask(null);
        }

        public Android.Gms.Tasks.Task UnsubscribeFromTopic(string topic)
        {
            lock (Topics)
            {
                Topics.Remove(topic);
            }
            return new Android.Gms.Tasks.DoneTask(null);
        }
    }

    /// <summary>The app's messaging services ([Service] classes deriving this one) hear new tokens and push messages, on a worker thread as on Android.</summary>
    public class FirebaseMessagingService : Android.App.Service
    {
        static readonly Dictionary<Type, FirebaseMessagingService> Running = new Dictionary<Type, FirebaseMessagingService>();

        public FirebaseMessagingService() { }

        public virtual void OnMessageReceived(RemoteMessage message) { }

        public virtual void OnNewToken(string p0) { }

        internal static IEnumerable<FirebaseMessagingService> Services()
        {
            var types = HostDriver.AllTypes().Where(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t != typeof(FirebaseMessagingService) && !t.IsAbstract).ToList();
            lock (Running)
            {
                foreach (var type in types)
                {
                    if (!Running.TryGetValue(type, out var service))
                    {
                        service = (FirebaseMessagingService)Activator.CreateInstance(type);
                        service.OnCreate();
                        Running[type] = service;
                    }
                }
                return types.Select(t => Running[t]).ToList();
            }
        }

        static bool Handles(FirebaseMessagingService service, string action) => service.GetType().GetCustomAttributes<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(action));

        internal static void NewToken(string token)
        {
            foreach (var service in Services()) System.Threading.Tasks.Task.Run(() => service.OnNewToken(token)).Wait();
        }

        /// <summary>Delivers a message to the services that take com.google.firebase.MESSAGING_EVENT (to all when none says so).</summary>
        internal static void Deliver(RemoteMessage message)
        {
            var services = Services().ToList();
            var receivers = services.Where(s => Handles(s, "com.google.firebase.MESSAGING_EVENT")).ToList();
            foreach (var service in receivers.Count > 0 ? receivers : services)
            {
                System.Threading.Tasks.Task.Run(() => service.OnMessageReceived(message)).Wait();
            }
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> data, string title, string body)
        {
            Data = data ?? new Dictionary<string, string>();
            notification = title == null && body == null ? null : new Notification(title, body);
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }
            public string Body { get; }
        }
    }
}
