// Part of the Android stand-in: the layout inflater — builds views from Resources/layout/<Name>.xml of the part that the id belongs to.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public class InflateException : Exception
    {
        public InflateException(string message, Exception inner = null) : base(message, inner) { }
    }

    internal static class Inflater
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        static readonly ConcurrentDictionary<string, Type> ViewTypes = new ConcurrentDictionary<string, Type>();

        static readonly (string From, string To)[] Packages =
        {
            ("android.support.constraint.", "android.support.constraints."),
            ("androidx.constraintlayout.widget.", "android.support.constraints."),
            ("androidx.recyclerview.widget.", "android.support.v7.widget."),
            ("androidx.cardview.widget.", "android.support.v7.widget."),
            ("androidx.viewpager.widget.", "android.support.v4.view."),
            ("androidx.core.widget.", "android.support.v4.widget."),
            ("com.google.android.material.tabs.", "android.support.design.widget."),
            ("com.felipecsl.gifimageview.library.", "felipecsl.gifimageviewlibrary."),
            ("com.aigestudio.wheelpicker.", "wheelpicker.")
        };

        public static View Inflate(Context context, int layoutId, ViewGroup root, bool attach)
        {
            if (layoutId == Android.Resource.Layout.SimpleExpandableListItem1)
            {
                var text = new TextView(context) { Id = Android.Resource.Id.Text1 };
                return Finish(text, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent), root, attach);
            }
            var table = context.Resources.Find("Layout", layoutId, out string name);
            return InflateFile(context, table, name, root, attach);
        }

        static View Finish(View view, ViewGroup.LayoutParams lp, ViewGroup root, bool attach)
        {
            if (root == null) return view;
            if (attach)
            {
                root.AddView(view, lp);
                return root;
            }
            view.LayoutParameters = lp;
            return view;
        }

        static XElement Load(ResourceTable table, string name, out string file)
        {
            file = table.FindFile("layout", name) ?? throw new InflateException("layout/" + name + ": there is no file " + table.AssemblyName + "/Resources/layout/" + name + ".xml");
            return XDocument.Load(file, LoadOptions.SetLineInfo).Root;
        }

        static View InflateFile(Context context, ResourceTable table, string name, ViewGroup root, bool attach)
        {
            var e = Load(table, name, out string file);
            if (e.Name.LocalName == "merge")
            {
                if (root == null || !attach)
                {
                    throw new InflateException(file + ": <merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                AddChildren(context, table, e, root, file);
                return root;
            }
            var view = Build(context, table, e, file);
            return Finish(view, root == null ? null : LayoutParamsFor(root, e, context), root, attach);
        }

        static void AddChildren(Context context, ResourceTable table, XElement parent, ViewGroup group, string file)
        {
            foreach (var e in parent.Elements())
            {
                string tag = e.Name.LocalName;
                if (tag == "requestFocus") continue;
                if (tag == "include")
                {
                    string layout = LayoutName(e, file);
                    var included = Load(table, layout, out string includedFile);
                    if (included.Name.LocalName == "merge")
                    {
                        AddChildren(context, table, included, group, includedFile);
                        continue;
                    }
                    var view = Build(context, table, included, includedFile);
                    // Android also lets the include tag override the included root's layout_*
                    // attributes. Here only id and visibility are copied onto the view, and the
                    // tag's own sizes and margins are used only when it sets layout_width.
                    ApplyIncludeOverrides(view, e, table, context);
                    group.AddView(view, LayoutParamsFor(group, e.Attribute(AndroidNs + "layout_width") != null ? e : included, context));
                    continue;
                }
                var child = Build(context, table, e, file);
                group.AddView(child, LayoutParamsFor(group, e, context));
            }
        }

        static string LayoutName(XElement include, string file)
        {
            string layout = (string)include.Attribute("layout") ?? throw new InflateException(file + ": <include /> without layout");
            return layout.Substring(layout.IndexOf('/') + 1);
        }

        static void ApplyIncludeOverrides(View view, XElement include, ResourceTable table, Context context)
        {
            string id = (string)include.Attribute(AndroidNs + "id");
            if (id != null) SetId(view, id, table, context);
            string visibility = (string)include.Attribute(AndroidNs + "visibility");
            if (visibility != null) view.Visibility = ParseVisibility(visibility);
        }

        static View Build(Context context, ResourceTable table, XElement e, string file)
        {
            string tag = e.Name.LocalName;
            int line = ((IXmlLineInfo)e).LineNumber;
            // Android's LayoutInflater throws when <include /> is the root element of a layout.
            // Here a root include is inflated as the layout it names.
            if (tag == "include")
            {
                var included = Load(table, LayoutName(e, file), out string includedFile);
                var view = Build(context, table, included, includedFile);
                ApplyIncludeOverrides(view, e, table, context);
                return view;
            }
            Type type = ViewType(tag) ?? throw new InflateException(file + " line #" + line + ": Error inflating class " + tag + " (no such view class)");
            var attrs = new XmlAttributeSet(e, context.Resources);
            View result;
            try
            {
                result = Create(type, context, attrs);
                Apply(result, e, table, context);
                if (result is ViewGroup group) AddChildren(context, table, e, group, file);
                result.PerformFinishInflate();
            }
            catch (InflateException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex;
                throw new InflateException(file + " line #" + line + ": Error inflating class " + tag + ": " + inner.Message, inner);
            }
            return result;
        }

        static View Create(Type type, Context context, IAttributeSet attrs)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var withAttrs = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            if (withAttrs != null) return (View)withAttrs.Invoke(new object[] { context, attrs });
            var plain = type.GetConstructor(flags, null, new[] { typeof(Context) }, null)
                ?? throw new InflateException(type.FullName + " has no (Context, IAttributeSet) constructor");
            return (View)plain.Invoke(new object[] { context });
        }

        /// <summary>A layout element's view class: a framework short name, a view's full name (Java package spelling accepted), or a unique class name.</summary>
        internal static Type ViewType(string tag)
        {
            return ViewTypes.GetOrAdd(tag, name =>
            {
                if (name == "view" || name == "View") return typeof(View);
                var views = HostDriver.AllTypes().Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
                if (!name.Contains('.'))
                {
                    return views.FirstOrDefault(t => t.Assembly == typeof(View).Assembly && t.Name == name && (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views" || t.Namespace == "Android.Webkit"));
                }
                // Android needs the exact class name for a custom view. Here names are compared
                // case-insensitively after package renaming, and if the last segment of a tag
                // names exactly one view class, the tag resolves to that class whatever its
                // package.
                string lower = name.ToLowerInvariant();
                foreach (var (from, to) in Packages)
                {
                    if (lower.StartsWith(from, StringComparison.Ordinal)) lower = to + lower.Substring(from.Length);
                }
                var match = views.FirstOrDefault(t => t.FullName.Replace('+', '.').ToLowerInvariant() == lower);
                if (match != null) return match;
                string simple = name.Substring(name.LastIndexOf('.') + 1);
                var bySimpleName = views.Where(t => t.Name == simple).ToList();
                return bySimpleName.Count == 1 ? bySimpleName[0] : null;
            });
        }

        static void SetId(View view, string raw, ResourceTable table, Context context)
        {
            string name = raw.Substring(raw.IndexOf('/') + 1);
            view.IdName = name;
            if (raw.StartsWith("@android:id/", StringComparison.Ordinal))
            {
                // Framework ids other than text1 and content get -1 here rather than their Android
                // values.
                view.Id = name == "text1" ? Android.Resource.Id.Text1 : name == "content" ? Android.Resource.Id.Content : -1;
                return;
            }
            if (table.TryGetId("Id", name, out int id))
            {
                view.Id = id;
                return;
            }
            int other = context.Resources.GetIdentifier(name, "id", null);
            if (other != 0) view.Id = other;
        }

        static ViewStates ParseVisibility(string value) => value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;

        /// <summary>The android: attributes the stand-in keeps: id, visibility, enabled, clickable, tag, text, hint, password, right drawable, checked, progress, max, src, background, orientation.</summary>
        static void Apply(View view, XElement e, ResourceTable table, Context context)
        {
            string A(string name) => (string)e.Attribute(AndroidNs + name);
            var resources = context.Resources;
            if (A("id") is string id) SetId(view, id, table, context);
            if (A("visibility") is string visibility) view.Visibility = ParseVisibility(visibility);
            if (A("enabled") == "false") view.Enabled = false;
            if (A("clickable") == "true") view.ExplicitlyClickable = true;
            if (A("tag") is string tag) view.Tag = resources.ResolveText(tag);
            if (A("background") is string background)
            {
                if (background.StartsWith("#", StringComparison.Ordinal)) view.SetBackgroundColor(Android.Graphics.Color.ParseColor(background));
                else view.BackgroundName = background.Substring(background.IndexOf('/') + 1);
            }
            if (view is TextView text)
            {
                if (A("text") is string t) text.Text = resources.ResolveText(t);
                if (A("hint") is string hint) text.Hint = resources.ResolveText(hint);
                // Android hides text for the password input types but not for textVisiblePassword.
                // Here any inputType containing "Password", that one included, gets the password
                // transformation.
                if (A("password") == "true" || (A("inputType") ?? "").Contains("Password")) text.TransformationMethod = new PasswordTransformationMethod();
                if ((A("drawableRight") ?? A("drawableEnd")) is string right) text.SetCompoundDrawablesWithIntrinsicBounds(0, 0, resources.GetIdentifier(right.TrimStart('@'), null, null), 0);
            }
            if (view is CompoundButton button && A("checked") == "true") button.Checked = true;
            if (view is ProgressBar progress)
            {
                if (int.TryParse(A("max"), out int max)) progress.Max = max;
                if (int.TryParse(A("progress"), out int p)) progress.Progress = p;
            }
            if (view is ImageView image && (A("src") ?? (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == "srcCompat")) is string src)
            {
                int resId = resources.GetIdentifier(src.TrimStart('@'), null, null);
                if (resId != 0) image.SetImageResource(resId);
            }
            if (view is LinearLayout linear && A("orientation") == "vertical") linear.Orientation = Orientation.Vertical;
            // Only a uniform android:padding is read. The per-side paddings such as paddingLeft
            // and paddingTop, which Android honours, are ignored here.
            if (A("padding") is string padding && Dimensions.Parse(padding, resources.DisplayMetrics) is float pad) view.SetPadding((int)pad, (int)pad, (int)pad, (int)pad);
        }

        static int Size(string raw, DisplayMetrics metrics)
        {
            if (raw == "match_parent" || raw == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            if (raw == null || raw == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            return (int)(Dimensions.Parse(raw, metrics) ?? 0);
        }

        static ViewGroup.LayoutParams LayoutParamsFor(ViewGroup parent, XElement e, Context context)
        {
            var metrics = context.Resources.DisplayMetrics;
            string A(string name) => (string)e.Attribute(AndroidNs + name);
            var lp = parent.MakeLayoutParams(Size(A("layout_width"), metrics), Size(A("layout_height"), metrics));
            if (lp is LinearLayout.LayoutParams linear && float.TryParse(A("layout_weight"), NumberStyles.Float, CultureInfo.InvariantCulture, out float weight))
            {
                linear.Weight = weight;
            }
            if (lp is ViewGroup.MarginLayoutParams margins)
            {
                int M(string side) => (int)(Dimensions.Parse(A("layout_margin" + side) ?? A("layout_margin"), metrics) ?? 0);
                margins.SetMargins(M("Left") + M("Start"), M("Top"), M("Right") + M("End"), M("Bottom"));
            }
            return lp;
        }
    }

    /// <summary>The attributes of a layout element, found by name in any namespace (android:, app:, …).</summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<XAttribute> attributes;
        readonly Resources resources;

        public XmlAttributeSet(XElement element, Resources resources)
        {
            attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
            this.resources = resources;
        }

        public string GetAttributeValue(string ns, string name)
        {
            var matches = attributes.Where(a => a.Name.LocalName == name).ToList();
            // Android's getAttributeValue looks only in the given namespace. Here, if no attribute
            // of that name is in a matching namespace, one is taken from any namespace, and a null
            // ns takes the first attribute of that name.
            return (matches.FirstOrDefault(a => ns != null && a.Name.NamespaceName == ns) ?? matches.FirstOrDefault())?.Value;
        }

        public int GetAttributeIntValue(string ns, string attribute, int defaultValue) => int.TryParse(resources.ResolveText(GetAttributeValue(ns, attribute)), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;

        public bool GetAttributeBooleanValue(string ns, string attribute, bool defaultValue) => bool.TryParse(GetAttributeValue(ns, attribute), out bool v) ? v : defaultValue;

        public int GetAttributeResourceValue(string ns, string attribute, int defaultValue)
        {
            string raw = GetAttributeValue(ns, attribute);
            int id = raw != null && raw.StartsWith("@", StringComparison.Ordinal) ? resources.GetIdentifier(raw.Substring(1).Replace("+", ""), null, null) : 0;
            return id == 0 ? defaultValue : id;
        }
    }
}
