// Part of the Android stand-in: the host itself — UI thread, activity stack and lifecycle, system services, printed events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    /// <summary>
    /// The phone: one UI thread, the activity stack, popups, notifications and what the app printed.
    /// There is one current host per process (Current); making a new one ends the previous one.
    /// The console program and the tests drive the app through it (see HostDriver.Commands.cs).
    /// </summary>
    public sealed partial class HostDriver : IDisposable
    {
        static readonly object CurrentGate = new object();
        static readonly object KnownGate = new object();
        static HostDriver current;
        static Assembly appAssembly;
        static List<Assembly> known;
        static readonly HashSet<Assembly> seen = new HashSet<Assembly>();
        static Type mainLauncher;
        static bool mainLauncherSearched;

        readonly List<Activity> stack = new List<Activity>();
        readonly List<PopupWindow> popups = new List<PopupWindow>();
        readonly List<string> printed = new List<string>();
        readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();
        Application application;
        Activity launching;

        public HostDriver()
        {
            // The UI thread exists before the host is published as Current, where other threads may reach it at once.
            UiLoop = new UiLoop { OnCrash = Crash };
            HostDriver previous;
            lock (CurrentGate)
            {
                previous = current;
                current = this;
            }
            previous?.Dispose();
            SharedPreferences.Reset();
            PackageData.Reset();
        }

        /// <summary>The host of this process, made on first use.</summary>
        public static HostDriver Current
        {
            get
            {
                lock (CurrentGate)
                {
                    return current ?? new HostDriver();
                }
            }
        }

        internal UiLoop UiLoop { get; }

        /// <summary>Where printed lines go besides the Printed list; the console by default, null for none.</summary>
        public Action<string> Output { get; set; } = Console.WriteLine;

        /// <summary>Every line printed so far: toasts, notifications, opened URLs, calls, permissions, vibrations, crashes.</summary>
        public IReadOnlyList<string> Printed
        {
            get
            {
                lock (printed)
                {
                    return printed.ToList();
                }
            }
        }

        /// <summary>Exceptions that escaped the app's code on the UI thread (on a phone each would end the app).</summary>
        public List<Exception> Crashes { get; } = new List<Exception>();

        public Configuration Configuration { get; } = new Configuration();

        /// <summary>The language of the configuration the app last applied; null reads the default values/.</summary>
        public string AppliedLanguage { get; set; }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Application Application => application ?? (application = new Application());

        /// <summary>The app's part: the assembly of the MainLauncher activity, else the first part whose activity was started.</summary>
        public static Assembly AppAssembly
        {
            get => appAssembly ?? (appAssembly = FindMainLauncher()?.Assembly);
            set => appAssembly = value;
        }

        /// <summary>The part of the activity being started or on top.</summary>
        internal Assembly ForegroundAssembly => (launching ?? TopActivity)?.GetType().Assembly;

        public IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (stack)
                {
                    return stack.ToList();
                }
            }
        }

        public Activity TopActivity
        {
            get
            {
                lock (stack)
                {
                    return stack.LastOrDefault();
                }
            }
        }

        public IReadOnlyList<PopupWindow> Popups
        {
            get
            {
                lock (popups)
                {
                    return popups.ToList();
                }
            }
        }

        public void Print(string line)
        {
            lock (printed)
            {
                printed.Add(line);
            }
            Output?.Invoke(line);
        }

        internal void Crash(Exception e)
        {
            lock (Crashes)
            {
                Crashes.Add(e);
            }
            Print("[crash] " + e.GetType().FullName + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        public void Dispose()
        {
            try
            {
                UiLoop.Invoke(() =>
                {
                    foreach (var activity in Activities.Reverse()) Destroy(activity);
                });
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            UiLoop.Stop();
            lock (CurrentGate)
            {
                if (current == this) current = null;
            }
        }

        // ---- assemblies and types ----

        /// <summary>
        /// The program's own assemblies: the entry assembly, those loaded, all they reference, and every assembly beside the program
        /// that references this stand-in (so an app part is found even when no code names it); framework ones are left out.
        /// </summary>
        public static IReadOnlyList<Assembly> KnownAssemblies()
        {
            lock (KnownGate)
            {
                var loaded = AppDomain.CurrentDomain.GetAssemblies();
                if (known != null && loaded.All(seen.Contains)) return known;
                seen.UnionWith(loaded);
                var result = new List<Assembly>();
                var queue = new Queue<Assembly>(loaded.Where(a => !a.IsDynamic));
                if (Assembly.GetEntryAssembly() != null) queue.Enqueue(Assembly.GetEntryAssembly());
                foreach (var name in PartsBesideProgram())
                {
                    try
                    {
                        queue.Enqueue(Assembly.Load(name));
                    }
                    catch (Exception) { }
                }
                while (queue.Count > 0)
                {
                    var a = queue.Dequeue();
                    if (result.Contains(a) || IsFramework(a.GetName())) continue;
                    result.Add(a);
                    foreach (var reference in a.GetReferencedAssemblies())
                    {
                        if (IsFramework(reference)) continue;
                        try
                        {
                            queue.Enqueue(Assembly.Load(reference));
                        }
                        catch (Exception) { }
                    }
                }
                mainLauncherSearched = false;
                return known = result;
            }
        }

        /// <summary>The assemblies in the program's folder whose metadata references Android.Stub (read without loading them).</summary>
        static IEnumerable<AssemblyName> PartsBesideProgram()
        {
            string stub = typeof(HostDriver).Assembly.GetName().Name;
            foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                AssemblyName name = null;
                try
                {
                    using (var stream = File.OpenRead(path))
                    using (var pe = new System.Reflection.PortableExecutable.PEReader(stream))
                    {
                        if (!pe.HasMetadata) continue;
                        var md = System.Reflection.Metadata.PEReaderExtensions.GetMetadataReader(pe);
                        if (md.AssemblyReferences.Any(h => md.GetString(md.GetAssemblyReference(h).Name) == stub))
                        {
                            name = AssemblyName.GetAssemblyName(path);
                        }
                    }
                }
                catch (Exception) { }
                if (name != null) yield return name;
            }
        }

        static bool IsFramework(AssemblyName name)
        {
            string n = name.Name ?? "";
            return n.StartsWith("System", StringComparison.Ordinal) || n.StartsWith("Microsoft", StringComparison.Ordinal) || n == "netstandard" || n == "mscorlib"
                || n.StartsWith("xunit", StringComparison.Ordinal) || n.StartsWith("Newtonsoft", StringComparison.Ordinal) || n.StartsWith("NetMQ", StringComparison.Ordinal)
                || n.StartsWith("SQLite", StringComparison.OrdinalIgnoreCase) || n.StartsWith("BouncyCastle", StringComparison.Ordinal) || n.StartsWith("zxing", StringComparison.OrdinalIgnoreCase)
                || n.StartsWith("AsyncIO", StringComparison.Ordinal) || n.StartsWith("NaCl", StringComparison.Ordinal) || n.StartsWith("testhost", StringComparison.Ordinal);
        }

        internal static IEnumerable<Type> AllTypes()
        {
            foreach (var assembly in KnownAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var t in types) yield return t;
            }
        }

        /// <summary>A class by its full name (nested classes with '+' or '.'), case-insensitive when there is no exact match.</summary>
        public static Type FindType(string fullName)
        {
            var all = AllTypes().ToList();
            return all.FirstOrDefault(t => t.FullName == fullName || t.FullName?.Replace('+', '.') == fullName)
                ?? all.FirstOrDefault(t => string.Equals(t.FullName?.Replace('+', '.'), fullName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The activity with [Activity(MainLauncher = true)] among the program's assemblies; null when there is none.</summary>
        public static Type FindMainLauncher()
        {
            KnownAssemblies();
            if (!mainLauncherSearched)
            {
                mainLauncher = AllTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                mainLauncherSearched = true;
            }
            return mainLauncher;
        }

        // ---- system services ----

        internal Java.Lang.Object GetSystemService(Context context, string name)
        {
            if (name == Context.LayoutInflaterService) return LayoutInflater.From(context);
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    switch (name)
                    {
                        // Only these five services and the layout inflater are made. Any other
                        // name gives null here, even services Android provides, such as the alarm
                        // or clipboard service.
                        case Context.WifiService: service = new Android.Net.Wifi.WifiManager(); break;
                        case Context.ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
                        case Context.NotificationService: service = new NotificationManager(); break;
                        case Context.InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
                        case Context.LocationService: service = new Android.Locations.LocationManager(); break;
                        default: return null;
                    }
                    services[name] = service;
                }
                return service;
            }
        }

        /// <summary>Notifications posted and not cancelled, by id.</summary>
        public Dictionary<int, string> Notifications { get; } = new Dictionary<int, string>();
        readonly Dictionary<int, Notification> posted = new Dictionary<int, Notification>();

        internal void PostNotification(int id, Notification notification)
        {
            lock (Notifications)
            {
                Notifications[id] = notification.ToString();
                posted[id] = notification;
            }
            Print("[notification] " + notification);
        }

        internal void CancelNotifications()
        {
            lock (Notifications)
            {
                Notifications.Clear();
                posted.Clear();
            }
        }

        /// <summary>The posted notification with that id, taken out of the shade when it cancels itself on a tap; null when none is posted.</summary>
        internal Notification TakeNotification(int id)
        {
            lock (Notifications)
            {
                if (!posted.TryGetValue(id, out var notification)) return null;
                if (notification.AutoCancel)
                {
                    Notifications.Remove(id);
                    posted.Remove(id);
                }
                return notification;
            }
        }

        internal void RequestPermissions(string[] permissions, Action<int, Permission[]> answer, int requestCode)
        {
            foreach (var p in permissions) Print("[permission] " + p + " granted");
            // Every permission is granted at once and printed, and the answer is posted with all
            // Permission.Granted; on Android the user is asked and can deny any of them.
            UiLoop.Post(() => answer(requestCode, permissions.Select(p => Permission.Granted).ToArray()), 0);
        }

        internal void ShowPopup(PopupWindow popup)
        {
            lock (popups)
            {
                popups.Remove(popup);
                popups.Add(popup);
            }
            popup.ContentView?.DispatchAttached(true);
        }

        internal void DismissPopup(PopupWindow popup)
        {
            lock (popups)
            {
                popups.Remove(popup);
            }
            popup.ContentView?.DispatchAttached(false);
        }

        // ---- activity stack ----

        /// <summary>Starts what an intent names: an activity of the program, or an outside action (printed).</summary>
        internal void StartActivity(Context from, Intent intent, int requestCode)
        {
            Type type = intent.ComponentType ?? (intent.ClassName != null ? FindType(intent.ClassName) : null);
            Activity caller = from as Activity;
            if (caller == null && (intent.Flags & ActivityFlags.NewTask) == 0)
            {
                throw new AndroidRuntimeException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag. Is this really what you want?");
            }
            if (type == null)
            {
                Intent answer = StartOutside(intent);
                if (caller != null && requestCode >= 0) UiLoop.Post(() => caller.PerformActivityResult(requestCode, answer != null ? Result.Ok : Result.Canceled, answer), 0);
                return;
            }
            if (!typeof(Activity).IsAssignableFrom(type))
            {
                throw new ActivityNotFoundException("Unable to find explicit activity class " + type.FullName);
            }
            UiLoop.Post(() => Launch(type, intent, caller, requestCode), 0);
        }

        /// <summary>Prints what the outside app would show; the camera (ACTION_IMAGE_CAPTURE) answers with the picture in the
        /// file that setting ANDROID_CAMERA_PICTURE names, as the "data" extra, and the gallery's pick of an image
        /// (ACTION_PICK image/*) with that file's uri (none there: cancelled).</summary>
        Intent StartOutside(Intent intent)
        {
            string data = intent.Data?.ToString();
            bool gallery = intent.Action == Intent.ActionPick && intent.Type == "image/*";
            switch (intent.Action)
            {
                case Android.Provider.MediaStore.ActionImageCapture:
                case Intent.ActionPick when gallery:
                    string picture = Environment.GetEnvironmentVariable("ANDROID_CAMERA_PICTURE");
                    var bitmap = picture == null ? null : Android.Graphics.BitmapFactory.DecodeFile(picture);
                    Print((gallery ? "[gallery] " : "[camera] ") + (bitmap == null ? "no picture" : picture));
                    if (bitmap == null) return null;
                    var answer = new Intent();
                    if (gallery) answer.SetData(Android.Net.Uri.FromFile(new Java.IO.File(picture)));
                    else answer.Bag.Map["data"] = bitmap;
                    return answer;
                case Intent.ActionView when intent.Type == null:
                    Print("[open] " + data);
                    break;
                case Intent.ActionCall:
                    Print("[call] " + data);
                    break;
                default:
                    if (intent.Action == null && intent.ClassName != null)
                    {
                        throw new ActivityNotFoundException("Unable to find explicit activity class " + intent.ClassName);
                    }
                    // Any other action is only printed, and no answer comes back to a caller
                    // waiting for a result. On Android, such an intent starts whatever app handles
                    // it, or throws ActivityNotFoundException when none does.
                    Print("[intent] " + intent);
                    break;
            }
            return null;
        }

        void Launch(Type type, Intent intent, Activity caller, int requestCode)
        {
            var attribute = type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
            var flags = intent.Flags;
            if (appAssembly == null) appAssembly = AppAssembly ?? type.Assembly;
            if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
            {
                foreach (var old in Activities.Reverse())
                {
                    Remove(old);
                    Destroy(old);
                }
            }
            else
            {
                bool singleTop = (flags & ActivityFlags.SingleTop) != 0 || attribute.LaunchMode == LaunchMode.SingleTop;
                // SingleInstance is handled here like SingleTask, clearing the activities above an
                // existing instance in the one stack. On Android, a singleInstance activity lives
                // alone in a task of its own.
                bool clearTop = (flags & ActivityFlags.ClearTop) != 0 || attribute.LaunchMode == LaunchMode.SingleTask || attribute.LaunchMode == LaunchMode.SingleInstance;
                var existing = Activities.LastOrDefault(a => a.GetType() == type);
                if (existing != null && (clearTop || (singleTop && existing == TopActivity)))
                {
                    foreach (var above in Activities.SkipWhile(a => a != existing).Skip(1).Reverse())
                    {
                        Remove(above);
                        Destroy(above);
                    }
                    if (singleTop || attribute.LaunchMode != LaunchMode.Multiple)
                    {
                        existing.Intent = intent;
                        existing.PerformNewIntent(intent);
                        BringBack(existing);
                        return;
                    }
                    Remove(existing);
                    Destroy(existing);
                }
            }
            var previous = TopActivity;
            if (previous != null && previous.Resumed) previous.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Attribute = attribute;
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            lock (stack)
            {
                stack.Add(activity);
            }
            launching = activity;
            try
            {
                activity.PerformCreate(null);
                if (!activity.Finishing) activity.PerformStart();
                if (!activity.Finishing) activity.PerformResume();
            }
            finally
            {
                launching = null;
            }
            if (previous != null && !previous.Destroyed && previous.Started && !activity.Finishing && previous != TopActivity && !IsFloating(activity)) previous.PerformStop();
            if (previous != null && !previous.Destroyed && (previous.Attribute?.NoHistory == true || (previous.Intent?.Flags & ActivityFlags.NoHistory) != 0))
            {
                Remove(previous);
                Destroy(previous);
            }
        }

        /// <summary>Dialog and translucent themes leave the activity below visible (paused, not stopped).</summary>
        static bool IsFloating(Activity activity)
        {
            string theme = activity.Attribute?.Theme ?? "";
            return theme.IndexOf("Dialog", StringComparison.OrdinalIgnoreCase) >= 0 || theme.IndexOf("Floating", StringComparison.OrdinalIgnoreCase) >= 0
                || theme.IndexOf("Transl", StringComparison.OrdinalIgnoreCase) >= 0 || theme.IndexOf("Transparent", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        void Remove(Activity activity)
        {
            lock (stack)
            {
                stack.Remove(activity);
            }
        }

        void Destroy(Activity activity)
        {
            if (activity.Destroyed) return;
            if (activity.Resumed) activity.PerformPause();
            if (activity.Started) activity.PerformStop();
            activity.PerformDestroy();
            UiLoop.RemoveOwner(activity);
        }

        /// <summary>An activity comes back to the top: restart if stopped, results waiting for it, resume.</summary>
        void BringBack(Activity activity)
        {
            if (activity.Stopped)
            {
                activity.PerformRestart();
                activity.PerformStart();
            }
            foreach (var result in activity.PendingResults.ToArray()) result();
            activity.PendingResults.Clear();
            if (!activity.Resumed && !activity.Finishing) activity.PerformResume();
        }

        internal void FinishActivity(Activity activity) => UiLoop.Post(() => Finish(activity), 0);

        void Finish(Activity activity)
        {
            if (activity.Destroyed || !Activities.Contains(activity)) return;
            bool wasTop = activity == TopActivity;
            Remove(activity);
            if (activity.Resumed) activity.PerformPause();
            var caller = activity.Caller;
            if (caller != null && activity.RequestCode >= 0 && !caller.Destroyed)
            {
                int code = activity.RequestCode;
                var result = activity.ResultCode;
                var data = activity.ResultData;
                caller.PendingResults.Add(() => caller.PerformActivityResult(code, result, data));
            }
            var next = TopActivity;
            if (wasTop && next != null) BringBack(next);
            else if (caller != null && caller == next && caller.Resumed) BringBack(caller);
            Destroy(activity);
        }

        internal void Recreate(Activity activity)
        {
            UiLoop.Post(() =>
            {
                int index = Activities.ToList().IndexOf(activity);
                if (index < 0) return;
                bool wasResumed = activity.Resumed;
                Destroy(activity);
                var fresh = (Activity)Activator.CreateInstance(activity.GetType());
                fresh.Attribute = activity.Attribute;
                fresh.Intent = activity.Intent;
                fresh.Caller = activity.Caller;
                fresh.RequestCode = activity.RequestCode;
                lock (stack)
                {
                    stack[index] = fresh;
                }
                // The new instance is created with a null saved state, so nothing the old one
                // saved carries over. Android's recreate() passes the bundle from
                // onSaveInstanceState to the new onCreate.
                fresh.PerformCreate(null);
                fresh.PerformStart();
                if (wasResumed) fresh.PerformResume();
                else fresh.PerformStop();
            }, 0);
        }
    }
}

namespace Android.Content
{
    /// <summary>
    /// This class derives from System.Exception here, so a catch of Java.Lang.RuntimeException in
    /// the app does not catch it. In Xamarin.Android, this exception is a Java RuntimeException.
    /// </summary>
    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}
