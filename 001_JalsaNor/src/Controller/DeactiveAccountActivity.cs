/*
 * Confirms deactivation of the account. It shows a localized HTML explanation in a WebView, and
 * when Done is pressed it wipes local data and restarts at the main activity. The page is built by
 * reading a language-specific body fragment and splicing it, together with font and stylesheet
 * links, into a shared template. The cancel toolbar icon just closes the screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Firebase.Messaging;
using JalsaNor.Helpers;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.DbModel;
using System.IO;
using Xamarin.Essentials;

namespace JalsaNor.Controller
{
    [Activity(Label = "DeactiveAccountActivity", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class DeactiveAccountActivity : Base.BaseActivity, View.IOnClickListener, CustomToolbar.IOnToolbarClick
    {
        LinearLayout llToolbar;
        CustomToolbar toolbar;
        Button btnDone;
        string mobile;
        MyWebClient webClient;
        WebView wv;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.deactiveAccount);

            // Taken from HomeActivity's static field and later used as the messaging topic to
            // leave.
            mobile = HomeActivity.mobile;

            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.cancel);
            FindView();
            Listener();
            WebViewContent();

            btnDone.Typeface = TypefaceUtil.GetTypeFace(btnDone.Text);
        }

        private void WebViewContent()
        {
            webClient = new MyWebClient(wv, this, null);
            string layout, content, css;

            // Farsi and Arabic share sign_out.css, while any other language, including an unset
            // one, falls back to the English files.
            if (StorageHelper.GetLanguage() == "fa")
            {
                content = "layout/sign_out.html";
                css = "sign_out.css";
            }
            else if (StorageHelper.GetLanguage() == "ar")
            {
                content = "layout/sign_out_ar.html";
                css = "sign_out.css";
            }
            else
            {
                content = "layout/sign_out_en.html";
                css = "sign_out_en.css";
            }

            // content is reused: it holds the fragment path here and the full template text after
            // the next block.
            using (StreamReader r = new StreamReader(Assets.Open(content))) {
                layout = r.ReadToEnd();
            }

            using (StreamReader r = new StreamReader(Assets.Open("layout/main_layout.html")))
            {
                content = r.ReadToEnd();
            }
            // Each marker is an HTML comment in main_layout.html replaced by plain string
            // replacement, so a marker missing from the template leaves that part unchanged.
            content = content.Replace("<!--body-->", layout);
            content = content.Replace("<!--fontCss-->", $" <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
            content = content.Replace("<!--css-->", $" <link href=\"file:///android_asset/css/"+ css + "\" rel=\"stylesheet\" />");

            webClient.LoadHtml(content);
        }

        private void Listener()
        {
            btnDone.SetOnClickListener(this);
        }

        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);
            btnDone = FindViewById<Button>(Resource.Id.btnDone);
            wv = FindViewById<WebView>(Resource.Id.wv);
        }

        public void OnClick(View v)
        {
            int id = v.Id;
            if (id == Resource.Id.btnDone) {

                // Stops push messages for the topic named by the stored mobile number.
                FirebaseMessaging.Instance.UnsubscribeFromTopic(mobile);
                // Only when the local storage wipe reports success are credentials, cloud access
                // and the database reset; otherwise the screen stays open with no message.
                if (StorageHelper.DeleteAllLocalStorage())
                {
                    UAPClient.CloudEnable = false;
                    SecureStorage.Remove("MobileNumber");
                    SecureStorage.Remove("Password");
                    // The flag is raised just around ReInitilize and lowered right after, so later
                    // initializations see it false.
                    DBContext.forceReplaceDB = true;
                    DBContext.Instance.ReInitilize();
                    DBContext.forceReplaceDB = false;
                    Intent intent = new Intent(this, typeof(MainActivity));
                    // ClearTask with NewTask empties the back stack, so Back cannot return to
                    // screens of the removed account.
                    intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    intent.PutExtra("Login", 0);
                    StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// The cancel icon closes the screen without deactivating anything.
        /// </summary>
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
