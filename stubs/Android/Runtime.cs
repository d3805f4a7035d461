// Part of the Android stand-in: Android.Runtime, Android.OS, Android.Util, and the framework's own ids and permission names.
using System;
using System.Collections.Generic;
using Android.Host;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    /// <summary>Called by the generated Resource classes; the ids here are the generated constants, so nothing is to be updated.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    public static class Extensions
    {
        /// <summary>
        /// A plain C# cast here, so it throws InvalidCastException when the object is not a T.
        /// Xamarin.Android's JavaCast checks the Java type instead, and can wrap the same Java
        /// object in a new peer of T, such as an interface.
        /// </summary>
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => (T)(object)instance;
    }
}

namespace Android
{
    /// <summary>The framework's own resources (android.R).</summary>
    public static class Resource
    {
        public static class Attribute
        {
            public const int StateChecked = 0x010100a0;
            public const int StateFocused = 0x0101009c;
            public const int StateSelected = 0x010100a1;
        }

        public static class Id
        {
            public const int Content = 0x01020002;
            public const int Text1 = 0x01020014;
        }

        public static class Layout
        {
            public const int SimpleExpandableListItem1 = 0x01090006;
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Util
{
    /// <summary>Logcat: one line per call on stderr.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            string line = level + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }

    public class AndroidRuntimeException : Exception
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A new object here holds a fixed 1080×1920 screen at density 3. On Android a freshly
        /// constructed DisplayMetrics is all zeros until it is filled in.
        /// </summary>
        public float Density { get; set; } = 3f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    /// <summary>The attributes of one element of a layout file.</summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string ns, string name);
        int GetAttributeIntValue(string ns, string attribute, int defaultValue);
        bool GetAttributeBooleanValue(string ns, string attribute, bool defaultValue);
        int GetAttributeResourceValue(string ns, string attribute, int defaultValue);
    }
}

namespace Android.OS
{
    public interface IBinder { }

    public interface IParcelable { }

    public class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        public bool ContainsKey(string key) => Map.ContainsKey(key);
        public ICollection<string> KeySet() => Map.Keys;
        public void PutString(string key, string value) => Map[key] = value;
        public void PutInt(string key, int value) => Map[key] = value;
        public void PutBoolean(string key, bool value) => Map[key] = value;
        public string GetString(string key) => Map.TryGetValue(key, out object v) ? v as string : null;
        public int GetInt(string key, int defaultValue = 0) => Map.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Map.TryGetValue(key, out object v) && v is bool b ? b : defaultValue;
    }

    public class Bundle : BaseBundle
    {
        public Bundle() { }

        public Bundle(Bundle other)
        {
            foreach (var pair in other.Map) Map[pair.Key] = pair.Value;
        }

        public Java.Lang.Object Get(string key)
        {
            if (!Map.TryGetValue(key, out object v) || v == null) return null;
            return v as Java.Lang.Object ?? (v is string s ? new Java.Lang.String(s) : v is int i ? new Java.Lang.Integer(i) : new Java.Lang.Object(v));
        }

        public void PutAll(Bundle other)
        {
            foreach (var pair in other.Map) Map[pair.Key] = pair.Value;
        }
    }

    public sealed class PersistableBundle : BaseBundle { }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>Setting ANDROID_SDK_INT; 28 (Android 9) when unset.</summary>
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)(int.TryParse(System.Environment.GetEnvironmentVariable("ANDROID_SDK_INT"), out int v) ? v : 28);
        }
    }

    public static class Environment
    {
        /// <summary>The shared storage: the folder sdcard under ANDROID_DATA.</summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(DataStore.Folder("sdcard"));
    }

    /// <summary>The message loop of a thread; only the UI thread has one here.</summary>
    public sealed class Looper : Java.Lang.Object
    {
        internal readonly UiLoop Loop;

        internal Looper(UiLoop loop) => Loop = loop;

        public static Looper MainLooper => HostDriver.Current.UiLoop.Looper;

        public static Looper MyLooper() => HostDriver.Current.UiLoop.IsCurrentThread ? MainLooper : null;

    }

    /// <summary>Posts work to the UI thread's queue, now or after a delay.</summary>
    public class Handler : Java.Lang.Object
    {
        readonly UiLoop loop;

        /// <summary>
        /// This constructor always binds to the main looper here. Android's parameterless Handler
        /// takes the calling thread's looper, and throws when that thread has none.
        /// </summary>
        public Handler() : this(Looper.MainLooper) { }

        public Handler(Looper looper) => loop = looper.Loop;

        public bool Post(Action action)
        {
            loop.Post(action, 0, this);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            loop.Post(action, delayMillis, this);
            return true;
        }

    }
}

namespace Android.Annotation
{
    internal static class NamespaceMarker { }
}
