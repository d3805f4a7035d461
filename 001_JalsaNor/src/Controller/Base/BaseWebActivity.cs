/*
 * Base class for screens that show one device's page inside a WebView, assembled from HTML, CSS
 * and script assets. OnCreate loads the device named by the DeviceUID intent extra, builds the
 * toolbar and loader, then calls FindView and SetEvent. One of the LoadingPage methods assembles
 * and loads the page, creating myWebViewClient and subscribing the finished-load handler to it.
 * OnResume rereads the device, pushes it to the page as JSON and takes a Wi-Fi multicast lock that
 * OnPause releases; OnDestroy unsubscribes the handler.
 */
using System;
using System.IO;
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;
using JalsaNor.Helpers;
using JalsaNor.Objects;
using MelsaLix.Models.DbModel;
using Java.Interop;
using JalsaNor.Interface;
using MelsaLix;
using Android.Content;
using static JalsaNor.Helpers.StorageHelper;
using Android.Net.Wifi;
using Android.Runtime;
using Android.Util;

namespace JalsaNor.Controller.Base
{
    [Activity(Label = "BaseWebActivity", Theme = "@style/AppTheme")]
    public abstract class BaseWebActivity : Activity, CustomToolbar.IOnToolbarClick
    {

        /// <summary>
        /// The device this screen shows, reloaded from the database on every resume.
        /// </summary>
        public T_Device device;
        public CustomToolbar toolbar;
        public CustomLoader loader;
        private WebView webView;
        public MyWebClient myWebViewClient;        
        /// <summary>
        /// Containers into which FindView adds the loader and toolbar views created in code.
        /// </summary>
        LinearLayout llLoader;
        LinearLayout llToolbar;
        /// <summary>
        /// JSON form of device, reserialized whenever device is reloaded. It is passed to the
        /// page's Init function and to the edit screen.
        /// </summary>
        public string json;
        /// <summary>
        /// Static, so it is shared by every instance of every subclass. OnResume overwrites it, and
        /// OnPause releases whichever lock it holds.
        /// </summary>
        public static WifiManager.MulticastLock mclock; 
       
        /// <summary>
        /// Object exposed to page scripts under the name JSInvoker.
        /// </summary>
        public abstract Java.Lang.Object GetWebAppInterface();
        /// <summary>
        /// When true, OnResume calls the page's Init function, which needs myWebViewClient to exist
        /// already.
        /// </summary>
        public abstract Boolean HasWebPage();
        /// <summary>
        /// Subscribed to myWebViewClient's finisLoadurlEvent by each LoadingPage method and removed
        /// by DismissEvent.
        /// </summary>
        public abstract void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e);

        /// <summary>
        /// Hook run at the end of OnCreate, after the views and font are set up.
        /// </summary>
        public virtual void SetEvent()
        {

        }

        /// <summary>
        /// Requires myWebViewClient, which only the LoadingPage methods create.
        /// </summary>
        public virtual void DismissEvent()
        {
            myWebViewClient.finisLoadurlEvent -= this.MyWebViewClient_finisLoadurlEvent;
        }


        /// <summary>
        /// Builds the page from assets/layout/main_layout.html. The body file under layout/
        /// replaces &lt;!--body--&gt;, and css and js become link and script tags for
        /// &lt;!--css--&gt; and &lt;!--script--&gt;. css1 and js1 are '/'-separated lists placed
        /// into numbered markers: js1 "a.js/b.js" fills &lt;!--script1--&gt; with a.js and
        /// &lt;!--script2--&gt; with b.js. A null list skips its step, and a marker absent from the
        /// template makes Replace do nothing for that entry.
        /// </summary>
        public virtual void LoadingPage(string html, string css, string css1, string js, string js1, Boolean suportBootstrap)
        {
            loader.ShowLoader(10);
            // Each call creates a new client and subscribes the handler to it; myWebViewClient
            // then refers to the newest one.
            myWebViewClient = new MyWebClient(this.webView, this, null);
            myWebViewClient.finisLoadurlEvent += this.MyWebViewClient_finisLoadurlEvent;
            var assets = this.Assets;

            string body, layout = "";
            // Both readers are disposed by their using blocks before any replacement starts. A
            // missing asset makes Open throw.
            using (StreamReader sr = new StreamReader(assets.Open("layout/" + html)))
            {
                body = sr.ReadToEnd();
            }
            using (StreamReader sr = new StreamReader(assets.Open("layout/main_layout.html")))
            {
                layout = sr.ReadToEnd();
            }
            layout = layout.Replace("<!--body-->", body);
            layout = layout.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--css-->", " <link href=\"file:///android_asset/css/" + css + "\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/" + js + "\"></script>");

            if (js1 != null)
            {

                // Splitting on "/" yields one entry per file name. An empty js1 gives one empty
                // entry, which fills <!--script1--> with a tag naming only the folder.
                var arrayJs = js1.Split("/");

                for (int i = 0; i < arrayJs.Length; i++)
                {
                    layout = layout.Replace("<!--script" + (i + 1) + "-->", "<script src=\"file:///android_asset/js_script/" + arrayJs[i] + "\"></script>");

                }
            }
            if (css1 != null)
            {
                var arrayCss = css1.Split("/");
                for (int j = 0; j < arrayCss.Length; j++)
                {
                    layout = layout.Replace("<!--css" + (j + 1) + "-->", " <link href=\"file:///android_asset/css/" + arrayCss[j] + "\" rel=\"stylesheet\" />");
                }

            }

            // Removal matches the exact tag text, single quotes included, so it strips only tags
            // written that way in the template.
            if (!suportBootstrap)
            {
                layout = layout.Replace("<link rel='stylesheet' href='file:///android_asset/css/bootstrap.css' />", "");
                layout = layout.Replace("<script src='file:///android_asset/js_script/bootstrap.js'></script>", "");
            }
            // The same HTML string goes to the client's LoadHtml and to LoadDataWithBaseURL with a
            // null base URL. The JSInvoker interface is added before the load call.
            myWebViewClient.LoadHtml(layout);
            webView.AddJavascriptInterface(GetWebAppInterface(), "JSInvoker");
            webView.LoadDataWithBaseURL(null, layout, "text/html", "UTF-8", null);
            webView.SetWebViewClient(myWebViewClient);

            webView.SetWebChromeClient(new WebChromeClient());


        }

        /// <summary>
        /// Same steps as LoadingPage, but the shell is layout/main_layout_viewport.html.
        /// </summary>
        public virtual void LoadingPageViewPort(string html, string css, string css1, string js, string js1, Boolean suportBootstrap)
        {
            loader.ShowLoader(10);
            myWebViewClient = new MyWebClient(this.webView, this, null);
            myWebViewClient.finisLoadurlEvent += this.MyWebViewClient_finisLoadurlEvent;
            var assets = this.Assets;

            string body, layout = "";
            using (StreamReader sr = new StreamReader(assets.Open("layout/" + html)))
            {
                body = sr.ReadToEnd();
            }
            using (StreamReader sr = new StreamReader(assets.Open("layout/main_layout_viewport.html")))
            {
                layout = sr.ReadToEnd();
            }
            layout = layout.Replace("<!--body-->", body);
            layout = layout.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--css-->", " <link href=\"file:///android_asset/css/" + css + "\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/" + js + "\"></script>");

            if (js1 != null)
            {

                var arrayJs = js1.Split("/");

                for (int i = 0; i < arrayJs.Length; i++)
                {
                    layout = layout.Replace("<!--script" + (i + 1) + "-->", "<script src=\"file:///android_asset/js_script/" + arrayJs[i] + "\"></script>");

                }
            }
            if (css1 != null)
            {
                var arrayCss = css1.Split("/");
                for (int j = 0; j < arrayCss.Length; j++)
                {
                    layout = layout.Replace("<!--css" + (j + 1) + "-->", " <link href=\"file:///android_asset/css/" + arrayCss[j] + "\" rel=\"stylesheet\" />");
                }

            }

            if (!suportBootstrap)
            {
                layout = layout.Replace("<link rel='stylesheet' href='file:///android_asset/css/bootstrap.css' />", "");
                layout = layout.Replace("<script src='file:///android_asset/js_script/bootstrap.js'></script>", "");
            }
            myWebViewClient.LoadHtml(layout);
            webView.AddJavascriptInterface(GetWebAppInterface(), "JSInvoker");
            webView.LoadDataWithBaseURL(null, layout, "text/html", "UTF-8", null);
            webView.SetWebViewClient(myWebViewClient);

            webView.SetWebChromeClient(new WebChromeClient());


        }

        /// <summary>
        /// Same steps, with the shell layout/man_layout_generic.html and fontStyle.css.
        /// </summary>
        public virtual void LoadingPageViewPortGeneric(string html, string css, string css1, string js, string js1, Boolean suportBootstrap)
        {
            loader.ShowLoader(10);
            myWebViewClient = new MyWebClient(this.webView, this, null);
            myWebViewClient.finisLoadurlEvent += this.MyWebViewClient_finisLoadurlEvent;
            var assets = this.Assets;

            string body, layout = "";
            using (StreamReader sr = new StreamReader(assets.Open("layout/" + html)))
            {
                body = sr.ReadToEnd();
            }
            using (StreamReader sr = new StreamReader(assets.Open("layout/man_layout_generic.html")))
            {
                layout = sr.ReadToEnd();
            }
            layout = layout.Replace("<!--body-->", body);
            layout = layout.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--css-->", " <link href=\"file:///android_asset/css/" + css + "\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/" + js + "\"></script>");

            if (js1 != null)
            {

                var arrayJs = js1.Split("/");

                for (int i = 0; i < arrayJs.Length; i++)
                {
                    layout = layout.Replace("<!--script" + (i + 1) + "-->", "<script src=\"file:///android_asset/js_script/" + arrayJs[i] + "\"></script>");

                }
            }
            if (css1 != null)
            {
                var arrayCss = css1.Split("/");
                for (int j = 0; j < arrayCss.Length; j++)
                {
                    layout = layout.Replace("<!--css" + (j + 1) + "-->", " <link href=\"file:///android_asset/css/" + arrayCss[j] + "\" rel=\"stylesheet\" />");
                }

            }

            if (!suportBootstrap)
            {
                layout = layout.Replace("<link rel='stylesheet' href='file:///android_asset/css/bootstrap.css' />", "");
                layout = layout.Replace("<script src='file:///android_asset/js_script/bootstrap.js'></script>", "");
            }
            myWebViewClient.LoadHtml(layout);
            webView.AddJavascriptInterface(GetWebAppInterface(), "JSInvoker");
            webView.LoadDataWithBaseURL(null, layout, "text/html", "UTF-8", null);
            webView.SetWebViewClient(myWebViewClient);

            webView.SetWebChromeClient(new WebChromeClient());


        }

        /// <summary>
        /// Differs from LoadingPageViewPortGeneric only in the font stylesheet, fontStyleEn.css.
        /// </summary>
        public virtual void LoadingPageViewPortGenericEn(string html, string css, string css1, string js, string js1, Boolean suportBootstrap)
        {
            loader.ShowLoader(10);
            myWebViewClient = new MyWebClient(this.webView, this, null);
            myWebViewClient.finisLoadurlEvent += this.MyWebViewClient_finisLoadurlEvent;
            var assets = this.Assets;

            string body, layout = "";
            using (StreamReader sr = new StreamReader(assets.Open("layout/" + html)))
            {
                body = sr.ReadToEnd();
            }
            using (StreamReader sr = new StreamReader(assets.Open("layout/man_layout_generic.html")))
            {
                layout = sr.ReadToEnd();
            }
            layout = layout.Replace("<!--body-->", body);
            layout = layout.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyleEn.css\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--css-->", " <link href=\"file:///android_asset/css/" + css + "\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/" + js + "\"></script>");

            if (js1 != null)
            {

                var arrayJs = js1.Split("/");

                for (int i = 0; i < arrayJs.Length; i++)
                {
                    layout = layout.Replace("<!--script" + (i + 1) + "-->", "<script src=\"file:///android_asset/js_script/" + arrayJs[i] + "\"></script>");

                }
            }
            if (css1 != null)
            {
                var arrayCss = css1.Split("/");
                for (int j = 0; j < arrayCss.Length; j++)
                {
                    layout = layout.Replace("<!--css" + (j + 1) + "-->", " <link href=\"file:///android_asset/css/" + arrayCss[j] + "\" rel=\"stylesheet\" />");
                }

            }

            if (!suportBootstrap)
            {
                layout = layout.Replace("<link rel='stylesheet' href='file:///android_asset/css/bootstrap.css' />", "");
                layout = layout.Replace("<script src='file:///android_asset/js_script/bootstrap.js'></script>", "");
            }
            myWebViewClient.LoadHtml(layout);
            webView.AddJavascriptInterface(GetWebAppInterface(), "JSInvoker");
            webView.LoadDataWithBaseURL(null, layout, "text/html", "UTF-8", null);
            webView.SetWebViewClient(myWebViewClient);

            webView.SetWebChromeClient(new WebChromeClient());


        }

        /// <summary>
        /// Uses main_layout.html like LoadingPage, but css goes into &lt;!--css3--&gt; and js into
        /// &lt;!--script5--&gt; instead of &lt;!--css--&gt; and &lt;!--script--&gt;. These two
        /// markers are filled before the lists, so the fifth js1 entry or the third css1 entry
        /// finds its marker already replaced and is not inserted.
        /// </summary>
        public virtual void LoadingPageJsBottom(string html, string css, string css1, string js, string js1, Boolean suportBootstrap)
        {
            loader.ShowLoader(10);
            myWebViewClient = new MyWebClient(this.webView, this, null);
            myWebViewClient.finisLoadurlEvent += this.MyWebViewClient_finisLoadurlEvent;
            var assets = this.Assets;

            string body, layout = "";
            using (StreamReader sr = new StreamReader(assets.Open("layout/" + html)))
            {
                body = sr.ReadToEnd();
            }
            using (StreamReader sr = new StreamReader(assets.Open("layout/main_layout.html")))
            {
                layout = sr.ReadToEnd();
            }
            layout = layout.Replace("<!--body-->", body);
            layout = layout.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--css3-->", " <link href=\"file:///android_asset/css/" + css + "\" rel=\"stylesheet\" />");
            layout = layout.Replace("<!--script5-->", "<script src=\"file:///android_asset/js_script/" + js + "\"></script>");
            if (js1 != null)
            {

                var arrayJs = js1.Split("/");
                for (int i = 0; i < arrayJs.Length; i++)
                {
                    layout = layout.Replace("<!--script" + (i + 1) + "-->", "<script src=\"file:///android_asset/js_script/" + arrayJs[i] + "\"></script>");

                }
            }
            if (css1 != null)
            {
                var arrayCss = css1.Split("/");
                for (int j = 0; j < arrayCss.Length; j++)
                {
                    layout = layout.Replace("<!--css" + (j + 1) + "-->", " <link href=\"file:///android_asset/css/" + arrayCss[j] + "\" rel=\"stylesheet\" />");
                }

            }

            if (!suportBootstrap)
            {
                layout = layout.Replace("<link rel='stylesheet' href='file:///android_asset/css/bootstrap.css' />", "");
                layout = layout.Replace("<script src='file:///android_asset/js_script/bootstrap.js'></script>", "");
            }
            myWebViewClient.LoadHtml(layout);
            webView.AddJavascriptInterface(GetWebAppInterface(), "JSInvoker");
            webView.LoadDataWithBaseURL(null, layout, "text/html", "UTF-8", null);
            webView.SetWebViewClient(myWebViewClient);

            webView.SetWebChromeClient(new WebChromeClient());


        }

        /// <summary>
        /// Requires loader and toolbar to exist, because both are added into their containers here;
        /// OnCreate creates them before calling it.
        /// </summary>
        public virtual void FindView()

        {

            webView = FindViewById<WebView>(Resource.Id.webView);
            llLoader = FindViewById<LinearLayout>(Resource.Id.ll_loader);
            llLoader.AddView(loader);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_toolbar);
            llToolbar.AddView(toolbar);
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Android.Util.Log.Error("**************************************OnCreateBaseWebActivity", "Errrrrrrrrrrrrrrrrrrrrrrrrrr");
            base.OnCreate(savedInstanceState);
            // The DeviceActivity layout supplies the webView, ll_loader and ll_toolbar that
            // FindView looks up.
            SetContentView(Resource.Layout.DeviceActivity);
            // The DeviceUID extra selects the device. The toolbar title reads device.F_DeviceName,
            // so the UID must match a stored device.
            String deviceUID = Intent.GetStringExtra("DeviceUID");
            Android.Util.Log.Error("**************************************OnCreateBaseWebActivity22", "Errrrrrrrrrrrrrrrrrrrrrrrrrr");
            device = DB_Device.DeviceInfo(deviceUID);
            Android.Util.Log.Error("**************************************OnCreateBaseWebActivity11", "Errrrrrrrrrrrrrrrrrrrrrrrrrr:" + device?.ToString());
            // Serialized here and again in OnResume, so the edit screen receives the state loaded
            // most recently.
            json = JsonConvert.SerializeObject(device);
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_Menu,false,true, device.F_DeviceName);
            

            loader = new CustomLoader(this);

            FindView();
            TypefaceUtil tfUtils = new TypefaceUtil(this);
                       
            tfUtils.setFontTest(false, null);
            SetEvent();

            Android.Util.Log.Error("**************************************OnCreateBaseWebActivity33", "Errrrrrrrrrrrrrrrrrrrrrrrrrr");
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public virtual void rightIconClicked()
        {
            // The edit screen gets the current JSON. On return, OnResume rereads the device, so
            // edits appear in the header and the page.
            Intent intent = new Intent(this, typeof(EditDeviceInfoActivity));
            intent.PutExtra("DeviceInfo_Edit", json);
            StartActivity(intent);

        }

        protected override void OnResume()
        {
            base.OnResume();

           
            // Reloads by F_ID rather than by the UID used in OnCreate, so device must already be
            // non-null.
            device = DB_Device.DeviceInfo(device.F_ID);
            json = JsonConvert.SerializeObject(device);
            toolbar.UpdateHeader(device.F_DeviceName);
            if (HasWebPage())
            {
                // Calls the page's Init with the device JSON as its argument, for example
                // Init({"F_ID":3,...}), after every resume.
                myWebViewClient.Jsfunction("Init(" + json + ");");
            }
            // The lock is reference-counted, so each Acquire here needs one matching Release in
            // OnPause. Without a multicast lock, Android may filter out incoming multicast
            // packets.
            var manager = Android.App.Application.Context.GetSystemService(Context.WifiService) as WifiManager;
            if (manager != null)
            { 
                mclock = manager.CreateMulticastLock("mC-RalroNia");
                mclock.SetReferenceCounted(true);
                mclock.Acquire();
            }
        }
        protected override void OnPause()
        {
            base.OnPause();
            // Any exception from Release is caught and ignored, including a null mclock when no
            // WifiManager was found. In that case mclock is left as it was.
            try
            {
                mclock.Release();
                mclock = null;
            }catch (System.Exception)
            {

            }
        }
        protected override void OnDestroy()
        {
            // The finished-load handler is unsubscribed after the base teardown.
            base.OnDestroy();
            DismissEvent();

        }

        /// <summary>
        /// Empty by default, so the second right icon does nothing unless a subclass overrides this
        /// method.
        /// </summary>
        public virtual void rightIcon2Clicked()
        {

        }
    }
}
