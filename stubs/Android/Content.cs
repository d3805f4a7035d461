// Part of the Android stand-in: Android.Content (contexts, intents, shared preferences, content resolver), Android.Database, Android.Provider.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        ClearTask = 0x00008000
    }

    /// <summary>
    /// A context: the resources, assets, preferences, services and activity starts of the part (assembly) it belongs to.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string WifiService = "wifi";

        Resources resources;

        /// <summary>The assembly whose Resource class, Resources/ and Assets/ this context reads first.</summary>
        internal virtual Assembly ResourceAssembly => GetType().Assembly;

        /// <summary>The configuration this context was made for; null means the host's current one.</summary>
        internal virtual Configuration OwnConfiguration => null;

        public virtual Resources Resources => resources ?? (resources = new Resources(this));
        public virtual AssetManager Assets => new AssetManager(ResourceTable.For(ResourceAssembly));
        public virtual ContentResolver ContentResolver => new ContentResolver();
        public virtual Context ApplicationContext => HostDriver.Current.Application;
        public virtual PackageManager PackageManager => new PackageManager();
        public virtual string PackageName => PackageData.Installed.PackageName;
        public virtual Java.IO.File FilesDir => new Java.IO.File(DataStore.Folder("files"));

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => ObtainStyledAttributes(set, attrs, 0, 0);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(Resources, set, attrs);

        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) => new ConfigurationContext(this, new Configuration(overrideConfiguration));

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual Java.Lang.Object GetSystemService(string name) => HostDriver.Current.GetSystemService(this, name);

        /// <summary>Every permission is granted.</summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

        public virtual void StartActivity(Intent intent) => HostDriver.Current.StartActivity(this, intent, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

    }

    public class ContextWrapper : Context
    {
        readonly Context baseContext;

        public ContextWrapper(Context baseContext) => this.baseContext = baseContext;

        protected ContextWrapper() { }

        public virtual Context BaseContext => baseContext ?? this;

        internal override Assembly ResourceAssembly => baseContext != null ? baseContext.ResourceAssembly : base.ResourceAssembly;

        internal override Configuration OwnConfiguration => baseContext?.OwnConfiguration;
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }

    }

    /// <summary>What CreateConfigurationContext returns: the same context read with another configuration (locale).</summary>
    sealed class ConfigurationContext : ContextWrapper
    {
        readonly Configuration configuration;

        internal ConfigurationContext(Context baseContext, Configuration configuration) : base(baseContext) => this.configuration = configuration;

        internal override Configuration OwnConfiguration => configuration;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionView = "android.intent.action.VIEW";

        Bundle extras;

        public Intent() { }

        /// <summary>
        /// The context is not kept here; Android takes the component's package from it.
        /// </summary>
        public Intent(Context packageContext, Type type) => ComponentType = type;

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }
        public virtual Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>The activity class this intent names, by type (typeof) or by class name (SetClassName).</summary>
        internal Type ComponentType;
        internal string ClassName;

        public virtual Bundle Extras => extras == null ? null : new Bundle(extras);

        internal Bundle Bag => extras ?? (extras = new Bundle());

        public Intent PutExtra(string name, bool value) { Bag.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, int value) { Bag.PutInt(name, value); return this; }
        public Intent PutExtra(string name, string value) { Bag.PutString(name, value); return this; }

        public string GetStringExtra(string name) => extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => extras == null ? defaultValue : extras.GetInt(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => extras == null ? defaultValue : extras.GetBoolean(name, defaultValue);

        /// <summary>
        /// The package name is dropped here, where Android builds the component from package and
        /// class together.
        /// </summary>
        public Intent SetClassName(string packageName, string className)
        {
            ClassName = className;
            ComponentType = null;
            return this;
        }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public virtual Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public virtual Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add(Action);
            if (ComponentType != null) parts.Add(ComponentType.FullName);
            if (ClassName != null) parts.Add(ClassName);
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add(Type);
            if (extras != null)
            {
                foreach (var pair in extras.Map) parts.Add(pair.Key + "=" + pair.Value);
            }
            return string.Join(" ", parts);
        }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        bool Contains(string key);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor Clear();
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>Files only: the cursor has the one row of a file: or content: uri, with the column _data holding its path.</summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // Projection, selection, its arguments and sort order are ignored and no provider is
            // asked, unlike Android, which hands them to the provider that owns the uri.
            return new Android.Database.FileCursor(uri.LocalPath);
        }

        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.LocalPath);
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        void Close();
    }

    sealed class FileCursor : Java.Lang.Object, ICursor
    {
        readonly string path;

        internal FileCursor(string path) => this.path = path;

        public bool MoveToFirst() => path != null;
        public int GetColumnIndex(string columnName) => columnName == "_data" ? 0 : -1;
        public string GetString(int columnIndex) => columnIndex == 0 ? path : null;
        public void Close() { }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
    }

    public static class Settings
    {
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>android_id: setting ANDROID_ID, otherwise a random 16-hex-digit id made once and kept under ANDROID_DATA.</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                // Names other than android_id give null here, while Android returns that setting's
                // stored value.
                if (name != AndroidId) return null;
                return System.Environment.GetEnvironmentVariable("ANDROID_ID") ?? DataStore.KeptValue("android_id", () => Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
            }
        }
    }
}
