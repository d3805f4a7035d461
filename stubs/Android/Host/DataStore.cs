// Part of the Android stand-in: the phone's storage (folder ANDROID_DATA), shared preferences kept there, and the installed package's data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;

namespace Android.Host
{
    /// <summary>The app's data folder: setting ANDROID_DATA, ./android-data when unset.</summary>
    public static class DataStore
    {
        public static string Root => Path.GetFullPath(Environment.GetEnvironmentVariable("ANDROID_DATA") ?? "android-data");

        public static string Folder(string name)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A value made once and then read back from the file of that name.</summary>
        public static string KeptValue(string name, Func<string> make)
        {
            lock (typeof(DataStore))
            {
                Directory.CreateDirectory(Root);
                string path = Path.Combine(Root, name);
                if (File.Exists(path)) return File.ReadAllText(path).Trim();
                string value = make();
                File.WriteAllText(path, value);
                return value;
            }
        }
    }

    /// <summary>A preferences file shared_prefs/&lt;name&gt;.xml in Android's own format.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();

        readonly string path;
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        SharedPreferences(string path)
        {
            this.path = path;
            if (!File.Exists(path)) return;
            foreach (var e in XDocument.Load(path).Root.Elements())
            {
                string key = (string)e.Attribute("name");
                string value = (string)e.Attribute("value");
                // Only string, int, long and boolean entries are read here. Float and string-set
                // entries, which Android also writes in this file, are skipped without a word, so
                // their keys read as absent.
                switch (e.Name.LocalName)
                {
                    case "string": map[key] = e.Value; break;
                    case "int": map[key] = int.Parse(value); break;
                    case "long": map[key] = long.Parse(value); break;
                    case "boolean": map[key] = bool.Parse(value); break;
                }
            }
        }

        public static SharedPreferences Open(string name)
        {
            string path = Path.Combine(DataStore.Folder("shared_prefs"), name + ".xml");
            lock (Open_)
            {
                if (!Open_.TryGetValue(path, out var prefs)) Open_[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        /// <summary>Forgets the files read so far (a new host reads them again).</summary>
        internal static void Reset()
        {
            lock (Open_)
            {
                Open_.Clear();
            }
        }

        T Get<T>(string key, T defValue)
        {
            lock (map)
            {
                // A key holding a value of another type gives defValue in this stub, unlike
                // Android, where getString on a value that is not a string throws
                // ClassCastException.
                return map.TryGetValue(key, out object v) && v is T t ? t : defValue;
            }
        }

        public string GetString(string key, string defValue) => Get(key, defValue);

        public bool Contains(string key)
        {
            lock (map)
            {
                return map.ContainsKey(key);
            }
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Save()
        {
            var root = new XElement("map");
            foreach (var pair in map)
            {
                switch (pair.Value)
                {
                    case string s: root.Add(new XElement("string", new XAttribute("name", pair.Key), s)); break;
                    case int i: root.Add(new XElement("int", new XAttribute("name", pair.Key), new XAttribute("value", i))); break;
                    case long l: root.Add(new XElement("long", new XAttribute("name", pair.Key), new XAttribute("value", l))); break;
                    case bool b: root.Add(new XElement("boolean", new XAttribute("name", pair.Key), new XAttribute("value", b ? "true" : "false"))); break;
                }
            }
            // written whole under another name and moved over the file, so that a reader never finds it half written
            string part = path + "." + Guid.NewGuid().ToString("N");
            new XDocument(root).Save(part);
            File.Move(part, path, true);
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            bool clear;

            public Editor(SharedPreferences prefs) => this.prefs = prefs;

            public ISharedPreferencesEditor Clear() { clear = true; return this; }
            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor Remove(string key) { changes[key] = null; return this; }

            public bool Commit()
            {
                lock (prefs.map)
                {
                    if (clear) prefs.map.Clear();
                    foreach (var pair in changes)
                    {
                        if (pair.Value == null) prefs.map.Remove(pair.Key);
                        else prefs.map[pair.Key] = pair.Value;
                    }
                    prefs.Save();
                }
                // Commit returns true whenever it returns; a failed write throws from Save
                // instead, unlike Android, where commit returns false when the write fails.
                return true;
            }

        }
    }

    /// <summary>
    /// The installed package: package name and versions from the app's Properties/AndroidManifest.xml (copied beside the program),
    /// overridden by the settings ANDROID_PACKAGE_NAME, ANDROID_VERSION_NAME, ANDROID_VERSION_CODE; its certificate is setting ANDROID_SIGNATURE
    /// (hex), by default the subject of Android's debug certificate.
    /// </summary>
    internal sealed class PackageData
    {
        static PackageData installed;

        public string PackageName = "";
        public string VersionName = "";
        public int VersionCode;
        public readonly List<byte[]> Certificates = new List<byte[]>();
        /// <summary>Authority of each declared provider → the file of its FILE_PROVIDER_PATHS meta-data (null when none).</summary>
        public readonly Dictionary<string, string> Providers = new Dictionary<string, string>();

        public static PackageData Installed => installed ?? (installed = LoadInstalled());

        internal static void Reset() => installed = null;

        static PackageData LoadInstalled()
        {
            string manifest = FindManifest();
            var data = manifest != null ? FromManifest(XDocument.Load(manifest), Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(manifest)), "Resources")) : new PackageData { PackageName = "com." + (HostDriver.AppAssembly?.GetName().Name ?? "app").ToLowerInvariant(), VersionName = "1.0", VersionCode = 1 };
            data.PackageName = Environment.GetEnvironmentVariable("ANDROID_PACKAGE_NAME") ?? data.PackageName;
            data.VersionName = Environment.GetEnvironmentVariable("ANDROID_VERSION_NAME") ?? data.VersionName;
            if (int.TryParse(Environment.GetEnvironmentVariable("ANDROID_VERSION_CODE"), out int code)) data.VersionCode = code;
            string signature = Environment.GetEnvironmentVariable("ANDROID_SIGNATURE");
            // Without ANDROID_SIGNATURE the signature bytes are the UTF-8 text of a subject name,
            // unlike Android, where a Signature holds the encoded certificate, so hashes of them
            // differ from those of a real debug build.
            data.Certificates.Add(signature != null ? Convert.FromHexString(signature) : Encoding.UTF8.GetBytes("CN=Android Debug,O=Android,C=US"));
            return data;
        }

        static string FindManifest()
        {
            string name = HostDriver.AppAssembly?.GetName().Name;
            if (name != null)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name, "Properties", "AndroidManifest.xml");
                if (File.Exists(path)) return path;
            }
            return Directory.GetDirectories(AppContext.BaseDirectory).Select(d => Path.Combine(d, "Properties", "AndroidManifest.xml")).FirstOrDefault(File.Exists);
        }

        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>resources: the part's Resources folder, where a provider's @xml/… paths file is found.</summary>
        public static PackageData FromManifest(XDocument manifest, string resources = null)
        {
            var root = manifest.Root;
            int.TryParse((string)root.Attribute(AndroidNs + "versionCode"), out int code);
            var data = new PackageData
            {
                PackageName = (string)root.Attribute("package") ?? "",
                VersionName = (string)root.Attribute(AndroidNs + "versionName") ?? "",
                VersionCode = code
            };
            foreach (var provider in root.Descendants("provider"))
            {
                string paths = (string)provider.Elements("meta-data").FirstOrDefault(m => ((string)m.Attribute(AndroidNs + "name") ?? "").EndsWith(".FILE_PROVIDER_PATHS"))?.Attribute(AndroidNs + "resource");
                foreach (string authority in ((string)provider.Attribute(AndroidNs + "authorities") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                    data.Providers[authority] = paths != null && resources != null && paths.StartsWith("@xml/") ? Path.Combine(resources, "xml", paths.Substring(5) + ".xml") : null;
            }
            return data;
        }

        /// <summary>
        /// Whether the declared provider of this authority shares the file: it lies under one of the roots of the provider's paths file
        /// (external-path, files-path, cache-path), as FileProvider requires.
        /// </summary>
        public bool SharesFile(string authority, string path)
        {
            if (!Providers.TryGetValue(authority, out string paths) || paths == null || !File.Exists(paths)) return false;
            string full = Path.GetFullPath(path);
            foreach (var root in XDocument.Load(paths).Root.Elements())
            {
                // Only these three roots are known here. The other roots that FileProvider
                // accepts, such as external-files-path, external-cache-path and
                // external-media-path, map to null and so never share a file.
                string dir = root.Name.LocalName switch
                {
                    "external-path" => Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                    "files-path" => DataStore.Folder("files"),
                    "cache-path" => DataStore.Folder("cache"),
                    _ => null
                };
                if (dir != null && full.StartsWith(Path.GetFullPath(Path.Combine(dir, (string)root.Attribute("path") ?? "")).TrimEnd('/') + "/", StringComparison.Ordinal)) return true;
            }
            return false;
        }

        public PackageInfo ToPackageInfo(PackageInfoFlags flags) => new PackageInfo
        {
            PackageName = PackageName,
            VersionName = VersionName,
            VersionCode = VersionCode,
            Signatures = (flags & PackageInfoFlags.Signatures) != 0 ? Certificates.Select(c => new Signature(c)).ToList() : null
        };
    }
}
