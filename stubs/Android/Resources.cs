// Part of the Android stand-in: Android.Content.Res (resources, assets, configuration, styled attributes) and Android.Content.PM (package manager).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Content.Res
{
    /// <summary>
    /// The resources of a context: ids are resolved through the Resource class of the context's assembly first, then the other parts;
    /// values come from that part's Resources/ folder beside the program.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        readonly Context context;

        internal Resources(Context context) => this.context = context;

        internal IEnumerable<ResourceTable> Tables => ResourceTable.SearchOrder(context.ResourceAssembly);

        public Configuration Configuration => context.OwnConfiguration ?? HostDriver.Current.Configuration;

        public DisplayMetrics DisplayMetrics => HostDriver.Current.DisplayMetrics;

        /// <summary>The language strings are read in: the context's own configuration, else the one the app last applied (UpdateConfiguration).</summary>
        internal string Language => context.OwnConfiguration != null ? context.OwnConfiguration.Locale?.Language : HostDriver.Current.AppliedLanguage;

        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            var host = HostDriver.Current;
            if (config != null && config != host.Configuration) host.Configuration.SetTo(config);
            // The metrics argument is ignored, and only the locale of config is taken over,
            // whereas Android also applies the display metrics and the rest of the configuration.
            host.AppliedLanguage = config?.Locale?.Language;
        }

        internal bool TryFind(string kind, int id, out ResourceTable table, out string name)
        {
            foreach (var t in Tables)
            {
                if (t.TryGetName(kind, id, out name))
                {
                    table = t;
                    return true;
                }
            }
            table = null;
            name = null;
            return false;
        }

        internal ResourceTable Find(string kind, int id, out string name)
        {
            if (!TryFind(kind, id, out ResourceTable table, out name))
            {
                throw new NotFoundException(kind + " resource ID #0x" + id.ToString("x", CultureInfo.InvariantCulture));
            }
            return table;
        }

        public string GetString(int id)
        {
            var table = Find("String", id, out string name);
            return table.GetString(name, Language) ?? throw new NotFoundException("String resource " + name + " has no value in " + table.AssemblyName + "/Resources/values*/strings.xml");
        }

        /// <summary>Formats Java style (%s, %d, %1$s) with the given arguments.</summary>
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => JavaFormat(GetString(id), formatArgs);

        internal static string JavaFormat(string format, object[] args)
        {
            int next = 0;
            return Regex.Replace(format, @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfxXc%])", m =>
            {
                if (m.Groups[2].Value == "%") return "%";
                // Flags, width and precision are matched but ignored, so "%5d" gives the bare
                // number and "%.2f" gives the value's own text. A specifier with no matching
                // argument is left in the text as written, whereas Java throws
                // MissingFormatArgumentException. "%n" is not recognised.
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) - 1 : next++;
                return index < args.Length ? Convert.ToString(args[index], CultureInfo.InvariantCulture) : m.Value;
            });
        }

        public Color GetColor(int id)
        {
            var table = Find("Color", id, out string name);
            return table.GetColor(name) ?? throw new NotFoundException("Color resource " + name + " has no value");
        }

        /// <summary>
        /// The theme is ignored, whereas Android resolves theme attributes through it. The same
        /// holds for GetDrawable below.
        /// </summary>
        public Color GetColor(int id, Theme theme) => GetColor(id);

        public Drawable GetDrawable(int id)
        {
            if (TryFind("Drawable", id, out ResourceTable table, out string name)) return Drawable.FromResource(table, "drawable", name);
            table = Find("Mipmap", id, out name);
            return Drawable.FromResource(table, "mipmap", name);
        }

        public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);

        /// <summary>Name alone with a type, or "type/name", or "package:type/name"; 0 when there is no such resource.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // defPackage is never consulted, and every table in the search order is tried, so a
            // name in another part is found whatever package is passed.
            if (string.IsNullOrEmpty(name)) return 0;
            name = name.TrimStart('@', '?');
            int colon = name.IndexOf(':');
            if (colon >= 0) name = name.Substring(colon + 1);
            int slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            if (defType == null) return 0;
            string kind = ResourceTable.KindOf(defType);
            foreach (var t in Tables)
            {
                if (t.TryGetId(kind, name, out int id)) return id;
            }
            return 0;
        }

        internal string NameOf(string kind, int id) => TryFind(kind, id, out _, out string name) ? name : null;

        /// <summary>Resolves "@type/name" references; other text is returned as it is.</summary>
        internal string ResolveText(string raw)
        {
            if (raw == null || !raw.StartsWith("@string/", StringComparison.Ordinal)) return raw;
            int id = GetIdentifier(raw.Substring(1), null, null);
            return id == 0 ? raw : GetString(id);
        }

        internal Color? ResolveColor(string raw)
        {
            if (string.IsNullOrEmpty(raw)) return null;
            if (raw.StartsWith("#", StringComparison.Ordinal)) return Color.ParseColor(raw);
            int id = GetIdentifier(raw.TrimStart('@', '?'), null, null);
            return id == 0 ? (Color?)null : GetColor(id);
        }

        public sealed class Theme : Java.Lang.Object { }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    /// <summary>The files under the part's Assets/ folder (the app's part first, then the others).</summary>
    public sealed class AssetManager : Java.Lang.Object
    {
        readonly ResourceTable table;

        internal AssetManager(ResourceTable table) => this.table = table;

        internal string PathOf(string fileName)
        {
            foreach (var t in ResourceTable.SearchOrder(table.Assembly))
            {
                string path = System.IO.Path.Combine(t.PartFolder, "Assets", fileName);
                if (File.Exists(path)) return path;
            }
            return null;
        }

        public Stream Open(string fileName)
        {
            string path = PathOf(fileName) ?? throw new FileNotFoundException(fileName);
            return File.OpenRead(path);
        }

        public string[] List(string path)
        {
            string dir = System.IO.Path.Combine(table.PartFolder, "Assets", path ?? "");
            return Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(System.IO.Path.GetFileName).ToArray() : new string[0];
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }

        public Configuration(Configuration other) => SetTo(other);

        public Java.Util.Locale Locale { get; set; }

        public void SetLocale(Java.Util.Locale locale) => Locale = locale;

        public void SetTo(Configuration other) => Locale = other?.Locale;

        public LayoutDirection LayoutDirection
        {
            get
            {
                string lang = (Locale ?? Java.Util.Locale.Default).Language;
                // Only these four language codes give right-to-left. Android also treats others as
                // right-to-left, such as Yiddish ("yi") and the legacy Hebrew code "iw", which
                // give left-to-right here.
                return lang == "fa" || lang == "ar" || lang == "he" || lang == "ur" ? LayoutDirection.Rtl : LayoutDirection.Ltr;
            }
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        readonly int[][] states;
        readonly int[] colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            this.states = states;
            this.colors = colors;
        }

        public int DefaultColor => colors.Length > 0 ? colors[0] : 0;

        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });

        /// <summary>The colour of the first state spec that the state set satisfies.</summary>
        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (int i = 0; i < states.Length; i++)
            {
                bool match = states[i].All(s => s >= 0 ? stateSet != null && stateSet.Contains(s) : stateSet == null || !stateSet.Contains(-s));
                if (match) return colors[i];
            }
            return defaultColor;
        }
    }

    /// <summary>The values of a layout element's attributes that a styleable names, read by index into the styleable.</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly Resources resources;
        readonly string[] values;

        internal TypedArray(Resources resources, IAttributeSet set, int[] attrs)
        {
            this.resources = resources;
            values = new string[attrs?.Length ?? 0];
            for (int i = 0; i < values.Length && set != null; i++)
            {
                string name = resources.NameOf("Attribute", attrs[i]);
                if (name != null) values[i] = set.GetAttributeValue(null, name);
            }
        }

        string Raw(int index) => index >= 0 && index < values.Length ? values[index] : null;

        public int Length() => values.Length;

        public bool HasValue(int index) => Raw(index) != null;

        public string GetString(int index)
        {
            string raw = Raw(index);
            return raw == "@null" ? null : resources.ResolveText(raw);
        }

        public int GetInteger(int index, int defValue)
        {
            string raw = resources.ResolveText(Raw(index));
            if (raw == null) return defValue;
            if (raw.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return int.Parse(raw.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defValue;
        }

        public int GetInt(int index, int defValue) => GetInteger(index, defValue);

        public bool GetBoolean(int index, bool defValue) => bool.TryParse(Raw(index), out bool v) ? v : defValue;

        public int GetResourceId(int index, int defValue)
        {
            string raw = Raw(index);
            if (raw == null || !raw.StartsWith("@", StringComparison.Ordinal)) return defValue;
            int id = resources.GetIdentifier(raw.Substring(1).Replace("+", ""), null, null);
            return id == 0 ? defValue : id;
        }

        public int GetColor(int index, int defValue) => resources.ResolveColor(Raw(index))?.ToArgb() ?? defValue;

        public float GetDimension(int index, float defValue) => Dimensions.Parse(Raw(index), resources.DisplayMetrics) ?? defValue;

        /// <summary>
        /// Does nothing, so a second Recycle or a read after Recycle still works, whereas Android
        /// throws on recycling twice.
        /// </summary>
        public void Recycle() { }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        Signatures = 64
    }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x0004,
        Keyboard = 0x0010,
        KeyboardHidden = 0x0020,
        Orientation = 0x0080,
        ScreenSize = 0x0400,
        LayoutDirection = 0x2000
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    /// <summary>A signing certificate; ToCharsString gives its bytes in lower-case hex.</summary>
    public class Signature : Java.Lang.Object
    {
        readonly byte[] encoded;

        public Signature(byte[] encoded) => this.encoded = encoded;

        public Signature(string hex) => encoded = Convert.FromHexString(hex);

        public byte[] ToByteArray() => (byte[])encoded.Clone();

        public string ToCharsString() => Convert.ToHexString(encoded).ToLowerInvariant();
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public IList<Signature> Signatures { get; set; }
    }

    /// <summary>Knows the one installed package (this program, from the app's AndroidManifest.xml) and reads package archives.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";

        public virtual PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var installed = PackageData.Installed;
            if (packageName != installed.PackageName) throw new NameNotFoundException(packageName);
            return installed.ToPackageInfo(flags);
        }

        /// <summary>Any feature is present.</summary>
        public virtual bool HasSystemFeature(string name) => true;

        /// <summary>
        /// A package archive is a zip holding AndroidManifest.xml (as text) and its certificates under META-INF (*.RSA, *.DSA, *.EC);
        /// null when the file is not such an archive.
        /// </summary>
        public virtual PackageInfo GetPackageArchiveInfo(string archiveFilePath, PackageInfoFlags flags)
        {
            try
            {
                using (var zip = ZipFile.OpenRead(archiveFilePath))
                {
                    var manifest = zip.GetEntry("AndroidManifest.xml");
                    if (manifest == null) return null;
                    PackageData data;
                    using (var stream = manifest.Open())
                    {
                        data = PackageData.FromManifest(XDocument.Load(stream));
                    }
                    foreach (var entry in zip.Entries)
                    {
                        string ext = System.IO.Path.GetExtension(entry.Name).ToUpperInvariant();
                        if (entry.FullName.StartsWith("META-INF/", StringComparison.OrdinalIgnoreCase) && (ext == ".RSA" || ext == ".DSA" || ext == ".EC"))
                        {
                            using (var stream = entry.Open())
                            using (var buffer = new MemoryStream())
                            {
                                stream.CopyTo(buffer);
                                data.Certificates.Add(buffer.ToArray());
                            }
                        }
                    }
                    return data.ToPackageInfo(flags);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
