/*
 * Exposes methods that script in a WebView can call to drive device setup. They open
 * DeviceActivity, PrivacyPolicyActivity or DialogActivity, open the Wi-Fi settings, or store Wi-Fi
 * details in SmartJoin.Instance. Help pages are built by filling placeholders in an HTML template
 * from assets with text from the selected device type's record. Dialog settings reach
 * DialogActivity through DBContext.SetObjectKeeper, not through the intent.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Webkit;
using Java.Interop;
using JalsaNor.Controller;
using JalsaNor.Handlers;
using JalsaNor.Models;
using MelsaLix;
using MelsaLix.Models.DbModel;
using System.IO;

namespace JalsaNor.Helpers
{
    class WebAppInterface : Java.Lang.Object
    {
        Activity mActivity;

        /** Instantiate the interface and set the context */
        public WebAppInterface(Activity activity)
        {
            mActivity = activity;
        }

        /// <summary>
        /// Together, JavascriptInterface and Export make this method callable from page script
        /// under the exported name. Only an exact "AP" takes the first path; any other value,
        /// including null, goes to the progress screen and is forwarded as ConnectionMode.
        /// </summary>
        [JavascriptInterface]
        [Export("ConfirmIndicatorBlink")]
        public void ConfirmIndicatorBlink(string connectionMode)
        {
            if (connectionMode == "AP")
            {
                // The current activity is finished before the next one starts, so it does not stay
                // on the back stack.
                mActivity.Finish();
                Intent intent = new Intent(mActivity, typeof(DeviceActivity));
                intent.PutExtra("DeviceActivityCalled", "Ap");
                mActivity.StartActivity(intent);
            }

            else
            {
                mActivity.Finish();
                var intent = new Intent(mActivity, typeof(DeviceActivity));
                intent.PutExtra("DeviceActivityCalled", "DeviceInitializeProgress");
                intent.PutExtra("ConnectionMode", connectionMode);
                mActivity.StartActivity(intent);
            }
        }

        [JavascriptInterface]
        [Export("GoToWifiSetting")]
        public void GoToWifiSetting()
        {
            mActivity.StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
        }

        [JavascriptInterface]
        [Export("startNewActivity")]
        public void startNewActivity()
        {
            // Reads the reset instruction for SmartJoin.Instance.SelectedType; when it is empty,
            // no Url extra is added and only the WebView tag is sent.
            T_DeviceTypes type = DB_DeviceType.DeviceTypeInfo(SmartJoin.Instance.SelectedType);

            Intent intent = new Intent(mActivity, typeof(PrivacyPolicyActivity));
            AssetManager assetManager = mActivity.Assets;
            string html;

            if (!string.IsNullOrEmpty(type.F_ResetInstruction))
            {
                string body = type.F_ResetInstruction;
                using (StreamReader sr = new StreamReader(assetManager.Open("layout/main_layout.html")))
                {
                    html = sr.ReadToEnd();
                }

                // The body is inserted first, so any placeholder text inside it is also replaced
                // by the later Replace calls, and each Replace changes every occurrence.
                html = html.Replace("<!--body-->", body);

                html = html.Replace("<!--css-->", " <link href=\"file:///android_asset/css/device_help_ez_style.css\" rel=\"stylesheet\" />");

                html = html.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");

                html = html.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/device_help_ez_script.js\"></script>");

                // The extra named Url carries the full HTML text, not an address.
                intent.PutExtra("Url", html);
            }
            intent.PutExtra("WebView", "DeviceHelpDescription");
            mActivity.StartActivity(intent);
        }

        [JavascriptInterface]
        [Export("startDeviceHelp_AP")]
        public void startDeviceHelp_AP()
        {
            T_DeviceTypes type = DB_DeviceType.DeviceTypeInfo(SmartJoin.Instance.SelectedType);

            Intent intent = new Intent(mActivity, typeof(PrivacyPolicyActivity));
            AssetManager assetManager = mActivity.Assets;
            string html;

            // Uses the same template steps as startNewActivity, with the AP instruction body, the
            // AP stylesheet and script, and the tag DeviceApHelpDescription.
            if (!string.IsNullOrEmpty(type.F_APInstructionBody))
            {
                string body = type.F_APInstructionBody;
                using (StreamReader sr = new StreamReader(assetManager.Open("layout/main_layout.html")))
                {
                    html = sr.ReadToEnd();
                }

                html = html.Replace("<!--body-->", body);

                html = html.Replace("<!--css-->", " <link href=\"file:///android_asset/css/device_help_ap_style.css\" rel=\"stylesheet\" />");

                html = html.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");

                html = html.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/device_help_a_script.js\"></script>");

                intent.PutExtra("Url", html);
            }
            intent.PutExtra("WebView", "DeviceApHelpDescription");
            mActivity.StartActivity(intent);
        }

        [JavascriptInterface]
        [Export("SetWifiInformation")]
        public void SetWifiInformation(string wifiname, string password)
        {
            // Finishes the activity first and then stores the SSID and password in
            // SmartJoin.Instance; nothing else is started here.
            mActivity.Finish();
            SmartJoin.Instance.SSID = wifiname;
            SmartJoin.Instance.Password = password;
        }

        [JavascriptInterface]
        [Export("ShowDialog")]
        public void ShowDialog(string tag, int btnNo)
        {
            // Only btnNo 1 opens a dialog, a centered floating one with a Cancel button and the
            // cancel confirmation text; any other value does nothing.
            if (btnNo == 1)
            {
                Intent intent = new Intent(mActivity, typeof(DialogActivity));
                NordaDor.DialogPosition dialogPosition = NordaDor.DialogPosition.centerDialog;
                NordaDor.ButtonType buttonSetResource = NordaDor.ButtonType.Cancel;
                var content = mActivity.Resources.GetString(Resource.String.CancelConfirmation);
                bool floatMode = true;
                DialogModel model = new DialogModel { F_DialogPosition = dialogPosition, F_ButtonType = buttonSetResource, F_Content = content, F_FloatingMode = floatMode };
                // The model is stored before StartActivity, so it is already in place when
                // DialogActivity starts; the intent itself carries no extras.
                DBContext.SetObjectKeeper(model);
                mActivity.StartActivity(intent);
            }
        }

        [JavascriptInterface]
        [Export("WifiPassEmpty")]
        public void WifiPassEmpty(string tag, string wifi)
        {
            Intent intent = new Intent(mActivity, typeof(DialogActivity));
            NordaDor.DialogPosition dialogPosition = NordaDor.DialogPosition.centerDialog;
            NordaDor.ButtonType buttonSetResource = NordaDor.ButtonType.Continue_Back;
            var content = mActivity.Resources.GetString(Resource.String.PasswordWifiIsEmptyMeg);
            bool floatMode = true;
            // The tag travels in F_AddistionalData, and the SSID is saved before the dialog opens,
            // so it is set whichever button is chosen.
            DialogModel model = new DialogModel { F_DialogPosition = dialogPosition, F_ButtonType = buttonSetResource, F_Content = content, F_AddistionalData = tag, F_FloatingMode = floatMode };
            DBContext.SetObjectKeeper(model);
            SmartJoin.Instance.SSID = wifi;
            // Started for a result with request code 23, so the outcome comes back to this
            // activity's OnActivityResult under that code.
            mActivity.StartActivityForResult(intent, 23);
        }

        [JavascriptInterface]
        [Export("StartEzHelp")]
        public void StartEzHelp()
        {
            // Unlike ConfirmIndicatorBlink, this leaves the current activity open beneath
            // DeviceActivity.
            Intent intent = new Intent(mActivity, typeof(DeviceActivity));
            intent.PutExtra("DeviceActivityCalled", "GridDevice");
            mActivity.StartActivity(intent);
        }
    }
}
