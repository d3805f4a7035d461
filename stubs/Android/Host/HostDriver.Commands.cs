// Part of the Android stand-in: the user's hand — start activities, find views by id name, click/type/check/seek/select/drag, run page scripts' calls, push messages, tap notifications, back, and print the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.Host
{
    public sealed partial class HostDriver
    {
        /// <summary>How long a command waits for the UI thread to become idle.</summary>
        public int IdleTimeoutMillis { get; set; } = 15000;

        // ---- starting ----

        /// <summary>Starts the MainLauncher activity; null (and a printed line) when the program has none.</summary>
        public Activity StartMain()
        {
            var type = FindMainLauncher();
            if (type == null)
            {
                Print("[host] no activity with MainLauncher = true in " + string.Join(", ", KnownAssemblies().Select(a => a.GetName().Name)));
                return null;
            }
            return Start(type);
        }

        /// <summary>Starts an activity by full class name, as "am start" does. Extras: key=value is a string, key:int=5, key:bool=true are typed.</summary>
        public Activity Start(string className, IEnumerable<string> extras = null)
        {
            var type = FindType(className);
            if (type == null || !typeof(Activity).IsAssignableFrom(type)) throw new ActivityNotFoundException("No activity class " + className);
            return Start(type, extras);
        }

        public Activity Start(Type activityType, IEnumerable<string> extras = null)
        {
            var intent = new Intent(Application, activityType);
            intent.AddFlags(ActivityFlags.NewTask);
            foreach (var extra in extras ?? Enumerable.Empty<string>()) AddExtra(intent, extra);
            if (appAssembly == null && FindMainLauncher() == null) appAssembly = activityType.Assembly;
            StartActivity(Application, intent, -1);
            WaitIdle();
            return TopActivity;
        }

        static void AddExtra(Intent intent, string extra)
        {
            int eq = extra.IndexOf('=');
            if (eq <= 0) throw new ArgumentException("extra must be key=value: " + extra);
            string key = extra.Substring(0, eq), value = extra.Substring(eq + 1);
            int colon = key.IndexOf(':');
            string type = colon > 0 ? key.Substring(colon + 1) : "string";
            key = colon > 0 ? key.Substring(0, colon) : key;
            switch (type)
            {
                case "int": intent.PutExtra(key, int.Parse(value, CultureInfo.InvariantCulture)); break;
                case "bool": intent.PutExtra(key, bool.Parse(value)); break;
                default: intent.PutExtra(key, value); break;
            }
        }

        // ---- the UI thread ----

        public void OnUi(Action action) => UiLoop.Invoke(action);

        public T OnUi<T>(Func<T> func)
        {
            T result = default;
            UiLoop.Invoke(() => result = func());
            return result;
        }

        /// <summary>Waits until the UI thread has nothing due (work posted for later is not waited for).</summary>
        public bool WaitIdle()
        {
            bool idle = UiLoop.WaitIdle(IdleTimeoutMillis);
            Thread.Sleep(30);
            return UiLoop.WaitIdle(IdleTimeoutMillis) && idle;
        }

        /// <summary>Waits until the condition (checked on the UI thread) holds; false after the timeout.</summary>
        public bool WaitUntil(Func<bool> condition, int timeoutMillis = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            while (DateTime.UtcNow < end)
            {
                if (OnUi(condition)) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>Lets the given time pass (delayed work runs), then waits for idle.</summary>
        public void Wait(int millis)
        {
            Thread.Sleep(millis);
            WaitIdle();
        }

        // ---- finding views ----

        /// <summary>The windows the user sees, top first: showing popups, then the top activity's window.</summary>
        IEnumerable<View> Windows()
        {
            foreach (var popup in Popups.AsEnumerable().Reverse())
            {
                if (popup.ContentView != null) yield return popup.ContentView;
            }
            var top = TopActivity;
            if (top != null) yield return top.Window.DecorView;
        }

        int ResolveId(string idName)
        {
            var top = TopActivity;
            int id = top != null ? top.Resources.GetIdentifier(idName, "id", null) : Application.Resources.GetIdentifier(idName, "id", null);
            if (id == 0 && int.TryParse(idName, out int number)) id = number;
            return id;
        }

        static IEnumerable<View> Walk(View view, bool shownOnly)
        {
            if (shownOnly && view.Visibility != ViewStates.Visible) yield break;
            yield return view;
            if (view is ViewGroup group)
            {
                var children = group.Children.ToList();
                if (shownOnly && view is ViewPager pager) children = children.Where(c => c == pager.CurrentPage).ToList();
                foreach (var child in children)
                {
                    foreach (var v in Walk(child, shownOnly)) yield return v;
                }
            }
        }

        static bool Matches(View v, int id, string idName) => (id != 0 && v.Id == id) || v.IdName == idName;

        /// <summary>The view with that Resource.Id name on screen (a shown one first); null when there is none.</summary>
        public View FindView(string idName) => OnUi(() => FindViewOnUi(idName, null));

        public T FindView<T>(string idName) where T : View => (T)FindView(idName);

        View FindViewOnUi(string idName, View within)
        {
            int id = ResolveId(idName);
            var roots = within != null ? new[] { within } : Windows().ToArray();
            return roots.SelectMany(r => Walk(r, true)).FirstOrDefault(v => Matches(v, id, idName))
                ?? roots.SelectMany(r => Walk(r, false)).FirstOrDefault(v => Matches(v, id, idName));
        }

        View Need(string idName, View within = null)
        {
            var view = FindViewOnUi(idName, within) ?? throw new InvalidOperationException("no view #" + idName + " on the screen");
            if (!view.IsShown) throw new InvalidOperationException("view #" + idName + " is not shown");
            return view;
        }

        static bool IsClickable(View v) => v.Clickable || v is Button || v is TabLayout.TabView;

        /// <summary>A tap: reaches the view, or the nearest ancestor that takes clicks (as a touch does); disabled views take none.</summary>
        static void Tap(View view, string what)
        {
            var target = view;
            while (target != null && !IsClickable(target)) target = target.ParentGroup;
            if (target == null) throw new InvalidOperationException(what + " does not take clicks");
            if (!target.Enabled) throw new InvalidOperationException(what + " is disabled");
            target.PerformClick();
        }

        T Act<T>(Func<T> action)
        {
            T result = OnUi(action);
            WaitIdle();
            return result;
        }

        void Act(Action action) => Act(() => { action(); return 0; });

        // ---- the user's actions ----

        public void Click(string id) => Act(() => Tap(Need(id), "#" + id));

        /// <summary>Clears the field and types the text one character at a time (filters and watchers see each key).</summary>
        public void Type(string id, string text) => Act(() =>
        {
            if (!(Need(id) is TextView field)) throw new InvalidOperationException("#" + id + " is not a text field");
            if (!field.Enabled) throw new InvalidOperationException("#" + id + " is disabled");
            field.RequestFocus();
            if (field.Text.Length > 0) field.Replace(0, field.Text.Length, "", false);
            foreach (char c in text) field.Replace(field.Text.Length, field.Text.Length, c.ToString(), false);
        });

        public void Check(string id) => Act(() =>
        {
            if (!(Need(id) is CompoundButton button)) throw new InvalidOperationException("#" + id + " is not a check box, switch or radio button");
            Tap(button, "#" + id);
        });

        public void Seek(string id, int value) => Act(() =>
        {
            switch (Need(id))
            {
                case SeekBar seek when seek.Enabled: seek.Drag(value); break;
                case Xamarin.RangeSlider.RangeSliderControl range: range.SetSelectedMaxValue(value, true); break;
                default: throw new InvalidOperationException("#" + id + " is not an enabled seek bar");
            }
        });

        /// <summary>Picks entry n: a spinner's row, a tab, a pager's page, a radio group's n-th button, a number picker's value n, a wheel's item.</summary>
        public void Select(string id, int n) => Act(() =>
        {
            switch (Need(id))
            {
                case Spinner spinner: spinner.SetSelection(n); break;
                case TabLayout tabs: (tabs.GetTabAt(n) ?? throw new InvalidOperationException("no tab " + n)).Select(); break;
                case ViewPager pager: pager.CurrentItem = n; break;
                case RadioGroup group: Tap(group.Children.OfType<RadioButton>().ElementAtOrDefault(n) ?? throw new InvalidOperationException("no radio button " + n), "radio button " + n); break;
                case NumberPicker picker: picker.Pick(n); break;
                case WheelPicker.WheelPicker wheel: wheel.Pick(n); break;
                default: throw new InvalidOperationException("#" + id + " has nothing to select");
            }
        });

        /// <summary>Taps row n of a list (RecyclerView, spinner), or the view with the given id inside that row.</summary>
        public void Item(string listId, int n, string id = null) => Act(() =>
        {
            var list = Need(listId);
            if (list is Spinner spinner && id == null)
            {
                spinner.SetSelection(n);
                return;
            }
            var row = (list as ViewGroup)?.GetChildAt(n) ?? throw new InvalidOperationException("#" + listId + " has no row " + n);
            if (id != null)
            {
                Tap(Need(id, row), "#" + id + " in row " + n);
                return;
            }
            var target = IsClickable(row) ? row : Walk(row, true).FirstOrDefault(IsClickable) ?? row;
            Tap(target, "row " + n + " of #" + listId);
        });

        /// <summary>
        /// Long-presses row <paramref name="from"/> of a list and drags it to row <paramref name="to"/>, past one row at a time
        /// (the attached ItemTouchHelper's callback is asked to move it at each row, as on Android); the list needs a drag helper
        /// whose movement flags let the row go that way.
        /// </summary>
        public void Drag(string listId, int from, int to) => Act(() =>
        {
            if (!(Need(listId) is RecyclerView list) || list.TouchHelper == null) throw new InvalidOperationException("#" + listId + " takes no drag");
            var callback = list.TouchHelper.TouchCallback;
            var dragged = list.HolderAt(from) ?? throw new InvalidOperationException("#" + listId + " has no row " + from);
            int step = Math.Sign(to - from);
            int direction = step < 0 ? Android.Support.V7.Widget.Helper.ItemTouchHelper.Up : Android.Support.V7.Widget.Helper.ItemTouchHelper.Down;
            if (step != 0 && ((callback.GetMovementFlags(list, dragged) >> 16) & direction) == 0) throw new InvalidOperationException("row " + from + " of #" + listId + " can't be dragged that way");
            for (int n = 0; n < Math.Abs(to - from); n++)
            {
                var target = list.HolderAt(dragged.AdapterPosition + step) ?? throw new InvalidOperationException("#" + listId + " has no row " + to);
                callback.OnMove(list, dragged, target);
            }
        });

        /// <summary>The page calls a method of its JavaScript interface (on the WebView's bridge thread, as on Android); returns its result.</summary>
        public object Js(string method, params string[] args) => Js(new[] { (method, args) });

        /// <summary>The page's script calls several methods in one go (as one script does, before the app's answers run); returns the last result.</summary>
        public object Js(IEnumerable<(string Method, string[] Args)> calls)
        {
            var web = OnUi(() => Windows().SelectMany(w => Walk(w, true)).OfType<WebView>().FirstOrDefault()) ?? throw new InvalidOperationException("no WebView on the screen");
            object result = null;
            foreach (var (method, args) in calls)
            {
                var found = web.JavascriptInterfaces.Values.Select(target => (target, m: target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => (m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name ?? m.Name) == method || m.Name == method)
                    .Where(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null || m.GetCustomAttribute<Java.Interop.ExportAttribute>() != null)
                    .FirstOrDefault(m => m.GetParameters().Length == args.Length))).FirstOrDefault(c => c.m != null);
                if (found.m == null) throw new InvalidOperationException("the page's JavaScript interface has no method " + method + " taking " + args.Length + " argument(s)");
                var values = found.m.GetParameters().Select((p, i) => ConvertArg(args[i], p.ParameterType)).ToArray();
                Task.Run(() => result = found.m.Invoke(found.target, values)).GetAwaiter().GetResult();
            }
            WaitIdle();
            return result;
        }

        static object ConvertArg(string arg, Type type)
        {
            if (type == typeof(string)) return arg;
            if (type == typeof(int)) return int.Parse(arg, CultureInfo.InvariantCulture);
            if (type == typeof(long)) return long.Parse(arg, CultureInfo.InvariantCulture);
            if (type == typeof(bool)) return bool.Parse(arg);
            if (type == typeof(double)) return double.Parse(arg, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(arg, CultureInfo.InvariantCulture);
            if (type.IsAssignableFrom(typeof(Java.Lang.String))) return new Java.Lang.String(arg);
            return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Delivers a push message: {"data":{…},"notification":{"title":…,"body":…}}, or a flat object that is all data.
        /// </summary>
        public void Push(string json)
        {
            using (var doc = JsonDocument.Parse(json))
            {
                var root = doc.RootElement;
                var data = new Dictionary<string, string>();
                string title = null, body = null;
                bool structured = root.TryGetProperty("data", out _) || root.TryGetProperty("notification", out _);
                if (root.TryGetProperty("notification", out var n))
                {
                    title = n.TryGetProperty("title", out var t) ? t.GetString() : null;
                    body = n.TryGetProperty("body", out var b) ? b.GetString() : null;
                }
                foreach (var p in (structured ? (root.TryGetProperty("data", out var d) ? d : default) : root).EnumerateObjectSafe())
                {
                    data[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                }
                Firebase.Messaging.FirebaseMessagingService.Deliver(new Firebase.Messaging.RemoteMessage(data, title, body));
            }
            WaitIdle();
        }

        /// <summary>The user joins another Wi-Fi in the phone's settings and comes back: the top activity is stopped and
        /// restarted around the change of ANDROID_WIFI_SSID (and ANDROID_WIFI_BSSID when given).</summary>
        public void Wifi(string ssid, string bssid = null) => Act(() =>
        {
            var top = TopActivity;
            if (top != null && top.Resumed) top.PerformPause();
            if (top != null && top.Started) top.PerformStop();
            Environment.SetEnvironmentVariable("ANDROID_WIFI_SSID", ssid);
            if (bssid != null) Environment.SetEnvironmentVariable("ANDROID_WIFI_BSSID", bssid);
            Print("[wifi] " + ssid);
            if (top != null) BringBack(top);
        });

        /// <summary>A picture of the image a view shows (as another phone's camera would take it), written as PNG.</summary>
        public void Photo(string id, string path) => Act(() =>
        {
            var bitmap = (Need(id) as ImageView)?.Drawable is Android.Graphics.Drawables.BitmapDrawable shown ? shown.Bitmap : null;
            if (bitmap == null) throw new InvalidOperationException("#" + id + " shows no picture");
            using (var file = File.Create(path)) bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, file);
            Print("[photo] #" + id + " → " + path);
        });

        /// <summary>Taps the posted notification with that id, as in the shade: its content intent starts in a new task.</summary>
        public void TapNotification(int id) => Act(() =>
        {
            var notification = TakeNotification(id) ?? throw new InvalidOperationException("no notification " + id);
            var intent = notification.ContentIntent?.Intent ?? throw new InvalidOperationException("notification " + id + " opens nothing");
            intent.AddFlags(ActivityFlags.NewTask);
            StartActivity(Application, intent, -1);
        });

        /// <summary>The back key: closes the top popup, or tells the top activity (OnBackPressed).</summary>
        public void Back() => Act(() =>
        {
            var popup = Popups.LastOrDefault();
            if (popup != null)
            {
                popup.Dismiss();
                return;
            }
            TopActivity?.OnBackPressed();
        });

        // ---- the screen ----

        /// <summary>The top activity (and popups over it) as an indented tree of views.</summary>
        public string Screen() => OnUi(() =>
        {
            var sb = new StringBuilder();
            var top = TopActivity;
            if (top == null)
            {
                sb.AppendLine("== no activity");
                return sb.ToString();
            }
            sb.Append("== ").Append(top.GetType().FullName);
            if (top.Attribute?.Label != null) sb.Append(" \"").Append(top.Resources.ResolveText(top.Attribute.Label)).Append('"');
            sb.Append("   (stack: ").Append(string.Join(" > ", Activities.Select(a => a.GetType().Name))).AppendLine(")");
            foreach (var child in top.Window.Content.Children) Dump(sb, child, 0, null, top);
            foreach (var popup in Popups)
            {
                sb.AppendLine("== popup");
                if (popup.ContentView != null) Dump(sb, popup.ContentView, 0, null, top);
            }
            return sb.ToString();
        });

        static string TypeName(View v)
        {
            var t = v.GetType();
            return t.Namespace != null && t.Namespace.StartsWith("Android.", StringComparison.Ordinal) ? t.Name : t.FullName;
        }

        static void Dump(StringBuilder sb, View v, int depth, string prefix, Activity activity)
        {
            sb.Append(' ', depth * 2);
            if (prefix != null) sb.Append(prefix).Append(' ');
            sb.Append(TypeName(v));
            string idName = v.IdName ?? (v.Id > 0 ? activity.Resources.NameOf("Id", v.Id) ?? v.Id.ToString(CultureInfo.InvariantCulture) : null);
            if (idName != null) sb.Append(" #").Append(idName);
            string state = v.Describe();
            if (state != null) sb.Append(' ').Append(state);
            if (v.Visibility != ViewStates.Visible) sb.Append(v.Visibility == ViewStates.Gone ? " (gone)" : " (invisible)");
            if (!v.Enabled) sb.Append(" (disabled)");
            if (v.IsFocused) sb.Append(" (focused)");
            if (v.Animation != null && !v.Animation.HasEnded) sb.Append(" animating ").Append(v.Animation.Describe());
            sb.AppendLine();
            if (v.Visibility != ViewStates.Visible) return;
            if (v is WebView web)
            {
                foreach (var script in web.Scripts.Skip(Math.Max(0, web.Scripts.Count - 5)))
                {
                    sb.Append(' ', depth * 2 + 2).Append("script: ").AppendLine(script.Length > 160 ? script.Substring(0, 160) + "…" : script);
                }
            }
            if (!(v is ViewGroup group)) return;
            var children = group.Children.ToList();
            for (int i = 0; i < children.Count; i++)
            {
                string childPrefix = null;
                if (v is RecyclerView || v is Spinner) childPrefix = "[row " + i + "]";
                else if (v is ViewPager pager)
                {
                    bool shown = children[i] == pager.CurrentPage;
                    childPrefix = "[page " + i + "]";
                    if (!shown)
                    {
                        sb.Append(' ', depth * 2 + 2).Append(childPrefix).Append(' ').Append(TypeName(children[i])).AppendLine(" (not shown)");
                        continue;
                    }
                }
                Dump(sb, children[i], depth + 1, childPrefix, activity);
            }
        }

        // ---- the console ----

        /// <summary>
        /// Runs one command line: screen, click &lt;id&gt;, type &lt;id&gt; &lt;text&gt;, check &lt;id&gt;, seek &lt;id&gt; &lt;n&gt;, select &lt;id&gt; &lt;n&gt;,
        /// item &lt;list-id&gt; &lt;n&gt; [&lt;id&gt;], drag &lt;list-id&gt; &lt;from&gt; &lt;to&gt;, js &lt;method&gt; [args…] [; &lt;method&gt; [args…]…], push &lt;json&gt;,
        /// notification &lt;id&gt;, back, wait &lt;ms&gt;, start &lt;class&gt; [extras…], wifi &lt;ssid&gt; [&lt;bssid&gt;], photo &lt;id&gt; &lt;file&gt;.
        /// Returns the screen after it (or the error), null for quit.
        /// </summary>
        public string Execute(string line)
        {
            var words = Split(line);
            if (words.Count == 0) return "";
            string command = words[0];
            string rest = line.Trim().Length > command.Length ? line.Trim().Substring(command.Length).Trim() : "";
            try
            {
                string note = null;
                switch (command)
                {
                    case "quit": return null;
                    case "screen": break;
                    case "click": Click(Arg(words, 1)); break;
                    case "type": Type(Arg(words, 1), rest.Length > words[1].Length ? rest.Substring(words[1].Length + 1) : ""); break;
                    case "check": Check(Arg(words, 1)); break;
                    case "seek": Seek(Arg(words, 1), int.Parse(Arg(words, 2), CultureInfo.InvariantCulture)); break;
                    case "select": Select(Arg(words, 1), int.Parse(Arg(words, 2), CultureInfo.InvariantCulture)); break;
                    case "item": Item(Arg(words, 1), int.Parse(Arg(words, 2), CultureInfo.InvariantCulture), words.Count > 3 ? words[3] : null); break;
                    case "drag": Drag(Arg(words, 1), int.Parse(Arg(words, 2), CultureInfo.InvariantCulture), int.Parse(Arg(words, 3), CultureInfo.InvariantCulture)); break;
                    case "js":
                        var calls = Split(rest.Replace(";", " ; ")).Aggregate(new List<List<string>> { new List<string>() }, (all, w) => { if (w == ";") all.Add(new List<string>()); else all.Last().Add(w); return all; })
                            .Where(c => c.Count > 0).Select(c => (c[0], c.Skip(1).ToArray())).ToList();
                        var result = Js(calls);
                        note = "js " + string.Join("; ", calls.Select(c => c.Item1)) + " returned " + (result == null ? "nothing" : "\"" + result + "\"");
                        break;
                    case "push": Push(rest); break;
                    case "notification": TapNotification(int.Parse(Arg(words, 1), CultureInfo.InvariantCulture)); break;
                    case "back": Back(); break;
                    case "wait": Wait(int.Parse(Arg(words, 1), CultureInfo.InvariantCulture)); break;
                    case "wifi": Wifi(Arg(words, 1), words.Count > 2 ? words[2] : null); break;
                    case "photo": Photo(Arg(words, 1), Arg(words, 2)); break;
                    case "start": Start(Arg(words, 1), words.Skip(2)); break;
                    default: return "unknown command: " + command;
                }
                return (note != null ? note + Environment.NewLine : "") + Screen();
            }
            catch (Exception e)
            {
                var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                return "error: " + inner.Message + Environment.NewLine + Screen();
            }
        }

        static string Arg(List<string> words, int index) => index < words.Count ? words[index] : throw new ArgumentException("missing argument " + index);

        /// <summary>Words separated by blanks; "double quotes" keep blanks inside a word.</summary>
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var current = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) words.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }
            if (any) words.Add(current.ToString());
            return words;
        }

        /// <summary>
        /// The console host: no arguments start the MainLauncher activity, "start &lt;class&gt; [key=value…]" that activity;
        /// then one command per input line, each echoed and followed by the screen. Returns the exit code.
        /// </summary>
        public static int RunConsole(string[] args, TextReader input, TextWriter output)
        {
            using (var host = new HostDriver())
            {
                host.Output = line => output.WriteLine(line);
                try
                {
                    if (args.Length >= 2 && args[0] == "start") host.Start(args[1], args.Skip(2));
                    else if (args.Length == 0) host.StartMain();
                    else
                    {
                        output.WriteLine("usage: AndroidHost [start <full class name> [key=value …]]");
                        return 2;
                    }
                }
                catch (Exception e)
                {
                    output.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
                output.Write(host.Screen());
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) continue;
                    output.WriteLine("> " + line);
                    string screen = host.Execute(line);
                    if (screen == null) break;
                    output.Write(screen);
                    output.Flush();
                }
            }
            return 0;
        }
    }

    static class JsonExtensions
    {
        public static IEnumerable<JsonProperty> EnumerateObjectSafe(this JsonElement e) => e.ValueKind == JsonValueKind.Object ? e.EnumerateObject() : Enumerable.Empty<JsonProperty>();
    }
}
