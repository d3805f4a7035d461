// Part of the Android stand-in: reads a part's generated Resource class (ids by reflection) and its Resources/ folder (values, layouts, drawables).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Color = Android.Graphics.Color;
using Android.Util;

namespace Android.Host
{
    /// <summary>
    /// The resources of one part (assembly): the const int fields of the nested classes of its Resource class
    /// (Layout, Id, String, Drawable, …) and the files under &lt;AssemblyName&gt;/Resources beside the program.
    /// </summary>
    internal sealed class ResourceTable
    {
        static readonly ConcurrentDictionary<Assembly, ResourceTable> Cache = new ConcurrentDictionary<Assembly, ResourceTable>();

        static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            ["layout"] = "Layout", ["id"] = "Id", ["string"] = "String", ["drawable"] = "Drawable", ["color"] = "Color",
            ["mipmap"] = "Mipmap", ["anim"] = "Animation", ["animator"] = "Animator", ["attr"] = "Attribute", ["style"] = "Style",
            ["dimen"] = "Dimension", ["array"] = "Array", ["raw"] = "Raw", ["xml"] = "Xml", ["font"] = "Font", ["menu"] = "Menu",
            ["bool"] = "Boolean", ["integer"] = "Integer", ["styleable"] = "Styleable"
        };

        readonly Dictionary<string, Dictionary<string, int>> ids = new Dictionary<string, Dictionary<string, int>>();
        readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
        readonly ConcurrentDictionary<string, Dictionary<string, string>> values = new ConcurrentDictionary<string, Dictionary<string, string>>();

        public readonly Assembly Assembly;
        public readonly string AssemblyName;
        public readonly Type ResourceType;

        ResourceTable(Assembly assembly)
        {
            Assembly = assembly;
            AssemblyName = assembly.GetName().Name;
            ResourceType = FindResourceType(assembly);
            if (ResourceType == null) return;
            foreach (var nested in ResourceType.GetNestedTypes())
            {
                var byName = new Dictionary<string, int>();
                var byId = new Dictionary<int, string>();
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.FieldType != typeof(int)) continue;
                    int id = (int)(field.IsLiteral ? field.GetRawConstantValue() : field.GetValue(null));
                    byName[field.Name] = id;
                    byId.TryAdd(id, field.Name);
                }
                ids[nested.Name] = byName;
                names[nested.Name] = byId;
            }
        }

        public bool HasResources => ResourceType != null;

        /// <summary>&lt;program folder&gt;/&lt;AssemblyName&gt;: where the part's Resources/ and Assets/ are copied.</summary>
        public string PartFolder => Path.Combine(AppContext.BaseDirectory, AssemblyName);

        public string ResourcesFolder => Path.Combine(PartFolder, "Resources");

        public static ResourceTable For(Assembly assembly) => Cache.GetOrAdd(assembly, a => new ResourceTable(a));

        /// <summary>The given part first, then the app, then every other part that has a Resource class.</summary>
        public static IEnumerable<ResourceTable> SearchOrder(Assembly first)
        {
            var seen = new HashSet<Assembly>();
            var order = new List<Assembly> { first };
            if (HostDriver.AppAssembly != null) order.Add(HostDriver.AppAssembly);
            order.AddRange(HostDriver.KnownAssemblies());
            foreach (var assembly in order)
            {
                if (assembly != null && seen.Add(assembly))
                {
                    var table = For(assembly);
                    if (table.HasResources) yield return table;
                }
            }
        }

        /// <summary>The nested class that holds a resource type: "string" → String, "anim" → Animation.</summary>
        public static string KindOf(string xmlType) => Kinds.TryGetValue(xmlType, out string kind) ? kind : xmlType;

        static Type FindResourceType(Assembly assembly)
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
            var candidates = types.Where(t => t.Name == "Resource" && t.DeclaringType == null && t.Namespace != "Android" && t.GetNestedTypes().Any(n => n.Name == "Id" || n.Name == "Layout" || n.Name == "String")).ToList();
            return candidates.FirstOrDefault(t => t.Namespace == assembly.GetName().Name) ?? candidates.FirstOrDefault();
        }

        public bool TryGetName(string kind, int id, out string name)
        {
            name = null;
            return names.TryGetValue(kind, out var map) && map.TryGetValue(id, out name);
        }

        public bool TryGetId(string kind, string name, out int id)
        {
            id = 0;
            return ids.TryGetValue(kind, out var map) && map.TryGetValue(name, out id);
        }

        /// <summary>A file named after the resource (any extension, any case) in Resources/&lt;folder&gt; or a qualified &lt;folder&gt;-* variant.</summary>
        public string FindFile(string folder, string name)
        {
            if (!Directory.Exists(ResourcesFolder)) return null;
            // Android chooses among qualified folders by the current configuration. Here the
            // folder with the shortest name that holds the file wins, so layout/ comes before
            // layout-land/ whatever the orientation.
            var dirs = Directory.GetDirectories(ResourcesFolder).Where(d =>
            {
                string n = Path.GetFileName(d);
                return n.Equals(folder, StringComparison.OrdinalIgnoreCase) || n.StartsWith(folder + "-", StringComparison.OrdinalIgnoreCase);
            }).OrderBy(d => d.Length);
            foreach (var dir in dirs)
            {
                var exact = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name + ".9.png");
                var file = exact ?? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase));
                if (file != null) return file;
            }
            return null;
        }

        /// <summary>Every &lt;string&gt;, &lt;color&gt;, &lt;dimen&gt;… of values/ (language null) or values-&lt;lang&gt;/, keyed "kind/name".</summary>
        Dictionary<string, string> Values(string language)
        {
            return values.GetOrAdd(language ?? "", lang =>
            {
                var map = new Dictionary<string, string>();
                if (!Directory.Exists(ResourcesFolder)) return map;
                foreach (var dir in Directory.GetDirectories(ResourcesFolder))
                {
                    string n = Path.GetFileName(dir);
                    bool wanted = lang.Length == 0 ? n == "values" : n.StartsWith("values-" + lang, StringComparison.Ordinal) && (n.Length == 7 + lang.Length || n[7 + lang.Length] == '-');
                    if (!wanted) continue;
                    foreach (var file in Directory.GetFiles(dir, "*.xml"))
                    {
                        foreach (var e in XDocument.Load(file).Root.Elements())
                        {
                            string name = (string)e.Attribute("name");
                            if (name != null)
                            {
                                string kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") ?? "item" : e.Name.LocalName;
                                map[kind + "/" + name] = kind == "string" ? Unescape(e) : e.Value.Trim();
                            }
                        }
                    }
                }
                return map;
            });
        }

        static string Unescape(XElement e)
        {
            string text = string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : ((XElement)n).Value));
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') text = text.Substring(1, text.Length - 2);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    sb.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        string Value(string kind, string name, string language)
        {
            if (!string.IsNullOrEmpty(language) && Values(language).TryGetValue(kind + "/" + name, out string v)) return v;
            return Values(null).TryGetValue(kind + "/" + name, out v) ? v : null;
        }

        public string GetString(string name, string language)
        {
            string v = Value("string", name, language);
            if (v != null && v.StartsWith("@string/", StringComparison.Ordinal)) return GetString(v.Substring(8), language);
            return v;
        }

        public Color? GetColor(string name)
        {
            string v = Value("color", name, null);
            if (v == null)
            {
                string file = FindFile("color", name);
                // For a color state list file, the last item's color is used whatever the view's
                // state. Android picks the first item that matches the current state.
                return file == null ? (Color?)null : GetColor(XDocument.Load(file).Root.Elements().LastOrDefault()?.Attributes().FirstOrDefault(a => a.Name.LocalName == "color")?.Value?.Replace("@color/", "") ?? "");
            }
            return v.StartsWith("@color/", StringComparison.Ordinal) ? GetColor(v.Substring(7)) : Color.ParseColor(v);
        }

        public string GetDimension(string name) => Value("dimen", name, null);
    }

    internal static class Dimensions
    {
        /// <summary>"12dp", "12sp", "12px", "12": the size in pixels.</summary>
        public static float? Parse(string raw, DisplayMetrics metrics)
        {
            if (string.IsNullOrEmpty(raw)) return null;
            string number = new string(raw.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            if (!float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) return null;
            string unit = raw.Substring(number.Length);
            // Android scales sp by the scaled density, which includes the user's font scale, and
            // converts pt, in and mm. Here sp uses Density, and those other units come back as the
            // bare number.
            return unit == "dp" || unit == "dip" || unit == "sp" ? v * metrics.Density : v;
        }
    }
}
