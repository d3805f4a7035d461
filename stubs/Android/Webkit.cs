// Part of the Android stand-in: Android.Webkit — a WebView that keeps the page it loaded, its JavaScript-interface objects and each script given to it (no script engine runs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public enum CacheModes
    {
        Default = -1,
        Normal = 0,
        CacheElseNetwork = 1,
        NoCache = 2,
        CacheOnly = 3
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Timeout = -8,
        FileNotFound = -14
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    /// <summary>Marks a method that a page's JavaScript may call (with Java.Interop.Export naming it).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public class WebChromeClient : Java.Lang.Object { }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }

        public virtual void OnPageFinished(WebView view, string url) { }

        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    public abstract class WebSettings : Java.Lang.Object
    {
        public abstract CacheModes CacheMode { get; set; }
        public abstract bool DomStorageEnabled { get; set; }
        public abstract bool JavaScriptEnabled { get; set; }
        public abstract bool LoadWithOverviewMode { get; set; }
        public abstract void SetLayoutAlgorithm(LayoutAlgorithm l);
        public abstract void SetRenderPriority(RenderPriority p);

        public enum LayoutAlgorithm
        {
            Normal = 0,
            SingleColumn = 1,
            NarrowColumns = 2
        }

        public enum RenderPriority
        {
            Normal = 0,
            High = 1,
            Low = 2
        }
    }

    sealed class PlainWebSettings : WebSettings
    {
        public override CacheModes CacheMode { get; set; } = CacheModes.Default;
        public override bool DomStorageEnabled { get; set; }
        public override bool JavaScriptEnabled { get; set; }
        public override bool LoadWithOverviewMode { get; set; }
        public LayoutAlgorithm Layout { get; private set; }
        public RenderPriority Priority { get; private set; }
        public override void SetLayoutAlgorithm(LayoutAlgorithm l) => Layout = l;
        public override void SetRenderPriority(RenderPriority p) => Priority = p;
    }

    /// <summary>
    /// A web view: keeps the URL or data it loaded, the JavaScript-interface objects by name and every script given to
    /// EvaluateJavascript or LoadUrl("javascript:…"); after a load it calls its client's OnPageStarted and OnPageFinished.
    /// </summary>
    public class WebView : ViewGroup
    {
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        readonly List<string> scripts = new List<string>();
        WebViewClient client;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual WebSettings Settings { get; } = new PlainWebSettings();
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public bool ScrollbarFadingEnabled { get; set; }
        public string Url { get; private set; }
        public string Data { get; private set; }
        public string BaseUrl { get; private set; }
        public bool IsDestroyed { get; private set; }
        public WebChromeClient ChromeClient { get; private set; }

        /// <summary>The JavaScript-interface objects, by the name the page knows them.</summary>
        public IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => new Dictionary<string, Java.Lang.Object>(interfaces);

        /// <summary>Every script the app ran in the page, oldest first.</summary>
        public IReadOnlyList<string> Scripts
        {
            get
            {
                lock (scripts)
                {
                    return scripts.ToList();
                }
            }
        }

        public virtual void AddJavascriptInterface(Java.Lang.Object obj, string name) => interfaces[name] = obj;

        public virtual void SetWebViewClient(WebViewClient c) => client = c;

        public virtual void SetWebChromeClient(WebChromeClient c) => ChromeClient = c;

        /// <summary>
        /// A "javascript:" URL is only recorded in Scripts and is never run here, whereas Android
        /// executes it in the current page.
        /// </summary>
        public virtual void LoadUrl(string url)
        {
            if (url != null && url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                AddScript(url.Substring("javascript:".Length));
                return;
            }
            Url = url;
            Data = null;
            BaseUrl = null;
            PageLoaded(url);
        }

        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Data = data;
            BaseUrl = baseUrl;
            Url = baseUrl ?? "about:blank";
            PageLoaded(Url);
        }

        /// <summary>
        /// The script is only recorded and the callback always gets the string "null" here, whereas
        /// Android runs the script and passes back its JSON result.
        /// </summary>
        public virtual void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            AddScript(script);
            if (resultCallback != null) HostDriver.Current.UiLoop.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String("null")), 0, this);
        }

        public virtual void Destroy()
        {
            IsDestroyed = true;
            HostDriver.Current.UiLoop.RemoveOwner(this);
        }

        void AddScript(string script)
        {
            lock (scripts)
            {
                scripts.Add(script);
            }
        }

        /// <summary>
        /// No page is fetched and no network error can arise, so OnReceivedError is never called,
        /// unlike on a failed load in Android; the client sees only OnPageStarted and then
        /// OnPageFinished on a later UI-loop turn.
        /// </summary>
        void PageLoaded(string url)
        {
            HostDriver.Current.UiLoop.Post(() =>
            {
                if (!IsDestroyed && Url == url)
                {
                    client?.OnPageStarted(this, url, null);
                    client?.OnPageFinished(this, url);
                }
            }, 0, this);
        }

        internal override string Describe()
        {
            string page = Url ?? "(nothing loaded)";
            if (Data != null) page += " (" + Data.Length + " chars of data)";
            return "url=" + page + (interfaces.Count > 0 ? " js=" + string.Join(",", interfaces.Keys) : "");
        }
    }
}
