/*
 * Drives a WebView for an activity: LoadHtml or WebLoading configure the view, install this object
 * as its client and start loading, OnPageFinished then raises finisLoadurlEvent, and Jsfunction
 * runs script whose result comes back to OnReceiveValue.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.Interop;
using Java.Lang;
using System;

namespace JalsaNor.Helpers
{
    public class MyWebClient : WebViewClient, IValueCallback
    {
        private WebView webview;
        private Activity mActivity;
        private string page;
        /// <summary>
        /// Set only by the second constructor; it stays 0 with the first.
        /// </summary>
        public int deviceTypeID;

        public MyWebClient(WebView wv, Activity activity, string page = null)
        {
            webview = wv;
            mActivity = activity;
            this.page = page;
        }
        public MyWebClient(WebView wv, Activity activity,int id, string page = null)
        {
            webview = wv;
            mActivity = activity;
            this.page = page;
            this.deviceTypeID = id;
        }

        public void LoadHtml(string htmlString)
        {
            webview.Settings.JavaScriptEnabled = true;
            webview.Settings.LoadWithOverviewMode = true;
            webview.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
            webview.Settings.CacheMode = CacheModes.NoCache;
            webview.ScrollBarStyle = Android.Views.ScrollbarStyles.OutsideOverlay;
            webview.ScrollbarFadingEnabled = true;
            webview.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
            webview.Settings.DomStorageEnabled = true;
            // Page script can reach the WebAppInterface object under the JavaScript name
            // JSInvoker.
            webview.AddJavascriptInterface(new WebAppInterface(mActivity), "JSInvoker");
            // The markup is loaded from the string itself, with no base URL.
            webview.LoadDataWithBaseURL(null, htmlString, "text/html", "UTF-8", null);
            webview.SetWebViewClient(this);
            webview.SetWebChromeClient(new WebChromeClient());

        }

        public void WebLoading(string url)
        {
            webview.Settings.JavaScriptEnabled = true;
            webview.SetWebViewClient(this);

            webview.LoadUrl(url);
            webview.Invalidate();

        }
        public bool Jsfunction(string function)
        {
            // The script's result is delivered to OnReceiveValue, which ignores it; true is
            // returned whatever the script does.
            webview.EvaluateJavascript(function, this);
            return true;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // Keeps link navigation inside this WebView instead of handing it to another app.
            view.LoadUrl(url);
            return false;
        }
        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            // page only labels the event text: with page "login" subscribers get "Finish Loading
            // login", and with no page "Finish Loading ".
            finisLoadurlEvent?.Invoke(this, new LoadUrlEvent($"Finish Loading {page}"));
        }

        public void OnReceiveValue(Java.Lang.Object value)
        {
         
        }
        public override void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
        {
            base.OnReceivedError(view, errorCode, description, failingUrl);

        }
        public event FinishLoadUrlEvent finisLoadurlEvent;

    }
    /// <summary>
    /// Event data for finisLoadurlEvent, holding one text label read through GetInfo.
    /// </summary>
    public class LoadUrlEvent : EventArgs
    {
        private string info;

        public LoadUrlEvent(string inf)
        {
            info = inf;
        }

        public string GetInfo()
        {
            return info;
        }
    }
}
