/*
 * Shows HTML content in a WebView under a toolbar whose title depends on the "WebView" extra: the
 * privacy policy or one of two device help texts. For the privacy policy, it reads a
 * language-specific body from the app assets, merges it into a shared page template by replacing
 * placeholder comments, and hands the page to MyWebClient. For the help texts, it loads the HTML
 * passed in the "Url" extra. The loader panel is hidden at start, and hidden again two seconds
 * after MyWebClient reports that the policy finished loading.
 */
using System.IO;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Objects;
using Debug = System.Diagnostics.Debug;

namespace JalsaNor.Controller
{
    [Activity(Label = "PrivacyPolicyActivity", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class PrivacyPolicyActivity : BaseActivity, CustomToolbar.IOnToolbarClick
    {
        private WebView wv;
        private string urlOrHtml;
        private string clickSource;
        /// <summary>
        /// Wraps wv, and its load events drive the loader panel.
        /// </summary>
        private MyWebClient webClient;
        private LinearLayout llLoader;
        private LinearLayout llToolbar;
        private CustomToolbar toolbar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.PrivacyPolicy);
            // clickSource has to be read before ToolbarInit, which picks the title from it, and
            // ToolbarInit has to run before FindView, which adds the toolbar.
            clickSource = Intent.GetStringExtra("WebView");
            ToolbarInit();
            FindView();
            llLoader.Visibility = ViewStates.Gone;
            webClient = new MyWebClient(wv, this, "Privacy Policy");
            webClient.finisLoadurlEvent += WebClient_finisLoadurlEvent;
            // Read before ChangeViewByClickSource, which loads it for the two help sources.
            urlOrHtml = Intent.GetStringExtra("Url");


            ChangeViewByClickSource(clickSource);
        }

        private void ToolbarInit()
        {
            // A source matching none of the three cases leaves toolbar null.
            switch (clickSource)
            {
                case ("privacyPolicy"):
                    toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back,
                        Resource.String.privacyPolicyTitle);
                    break;
                case ("DeviceHelpDescription"):
                    toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back,
                        Resource.String.devicePlugHelp);
                    break;
                case ("DeviceApHelpDescription"):
                    toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back,
                        Resource.String.deviceApPlugHelp);
                    break;
            }
        }

        private void WebClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            var info = e.GetInfo();
            // Reacts only to this exact info text, so other load events are ignored.
            if (info == "Finish Loading Privacy Policy")
            {
                // Sleeps on a background thread so the UI thread is not blocked, then switches
                // back through RunOnUiThread to change the view.
                new Thread(() =>
                {
                    Thread.Sleep(2000);
                    RunOnUiThread(() => { llLoader.Visibility = ViewStates.Gone; });
                }).Start();
            }
        }

        private void ChangeViewByClickSource(string source)
        {
            switch (source)
            {
                case "privacyPolicy":
                    string privacyContent, mainContent, Address, CssSrc;
                    // Every language other than "fa" gets the English body and stylesheet.
                    if (StorageHelper.GetLanguage()!="fa")
                    {
                        Address = "layout/privacy_policy_en.html";
                        CssSrc = "privacy_policy_en.css";
                    }
                    else
                    {
                        Address = "layout/privacy_policy.html";
                        CssSrc = "privacy_policy.css";
                    }
                    using (StreamReader sr = new StreamReader(Assets.Open(Address)))
                    {
                        privacyContent = sr.ReadToEnd();
                    }
                    
                    using (StreamReader sr2 = new StreamReader(Assets.Open("layout/main_layout.html")))
                    {
                        mainContent = sr2.ReadToEnd();
                    }
                    mainContent = mainContent.Replace("<!--body-->", privacyContent);
                    //font
                    mainContent = mainContent.Replace("<!--fontCss-->",
                        " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
                    //style
                    mainContent = mainContent.Replace("<!--css-->",
                        $" <link href=\"file:///android_asset/css/{CssSrc}\" rel=\"stylesheet\" />");
                    webClient.LoadHtml(mainContent);
                    break;
                case "DeviceHelpDescription":
                    // Help sources are loaded from the extra as given, and an unknown source loads
                    // nothing.
                    webClient.LoadHtml(urlOrHtml);
                    break;
                case "DeviceApHelpDescription":
                    webClient.LoadHtml(urlOrHtml);
                    break;
            }
        }

        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);
            wv = FindViewById<WebView>(Resource.Id.wv);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {
        }

        public void rightIcon2Clicked()
        {
        }
    }
}
