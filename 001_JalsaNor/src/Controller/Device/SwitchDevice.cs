/*
 * Controls a multi-channel switch through a web page, in the same way as the socket screen. When
 * the page finishes loading, it is given a text direction from the stored language and then Init
 * with the base class's json; a background thread checks that the device is online and requests
 * its output status. Success hides the loader; any other outcome zeroes two device fields, saves
 * the record, and shows a not-responding error. Digital-output feedback for this device is passed
 * to the page as JSON, and taps on the page send output commands on new threads.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Newtonsoft.Json;

using JalsaNor.Controller.Base;
using MelsaLix;
using MelsaLix.Models.OperatingModel;
using JalsaNor.Helpers;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "SwitchDevice", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SwitchDevice : BaseWebActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoadingPage("switch3_layout.html", "switch3.css", null, "switch3.js", null, false);
            
        }

        public override void SetEvent()
        {
            base.SetEvent();
            MelsaLix.UAPClient.Instance.DeviceDigitalOutputFeedbackEvent += Instance_DeviceDigitalOutputFeedbackEvent;
        }

        public override void DismissEvent()
        {
            base.DismissEvent();
            MelsaLix.UAPClient.Instance.DeviceDigitalOutputFeedbackEvent -= Instance_DeviceDigitalOutputFeedbackEvent;
        }

        public override bool HasWebPage()
        {
            return true;
        }

        /// <summary>
        /// Feedback for every device arrives here; only events whose UID matches this device,
        /// compared without regard to case, are forwarded to the page.
        /// </summary>
        private void Instance_DeviceDigitalOutputFeedbackEvent(object source, DigitalOuputFeedbackEvent e)
        {
            var tmp = e.GetInfo();
            if (tmp.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                // The feedback is serialized and inserted unquoted, so ChangeStatus receives a
                // JavaScript object literal.
                string tmpString = JsonConvert.SerializeObject(tmp);
                RunOnUiThread(() =>
                {
                    myWebViewClient.Jsfunction("ChangeStatus(" + tmpString + ");");
                });
            }
        }

        public override void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            // en gives ltr, fa or ar give rtl, and any other language keeps the ltr default; the
            // direction is sent before Init so the page lays out in the right direction.
            var RTL = "ltr";
            if (StorageHelper.GetLanguage() == "en")
            {
                RTL = "ltr";
            }
            else if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
            {
                RTL = "rtl";
            }
            myWebViewClient.Jsfunction("HandleLanguage('" + RTL + "');");
            myWebViewClient.Jsfunction("Init(" + json + ");");
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    var isOnline = MelsaLix.UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID,false);
                    // The loader is hidden only when both the online search and the status request
                    // return 1; every other outcome reaches the error path below.
                    if (isOnline == 1)
                    {
                        var receive = MelsaLix.UAPClient.Instance.GetDigitalOutputStatus(device.F_DeviceUID);
                        if (receive == 1)
                        {
                            RunOnUiThread(() => loader.HideLoaderOrError());
                            return;
                        }
                    }
                    try
                    {
                        // Clears F_Extra12 and F_Extra20 on the stored device when it does not
                        // answer; if DB_Device.Update throws, the exception is swallowed and no
                        // error is shown.
                        device.F_Extra12 = 0;
                        device.F_Extra20 = 0;
                        DB_Device.Update(device);
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                    }
                    catch (Exception ex)
                    {

                    }
                    
                })).Start();
        }

        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this);
        }

        public class WebAppInterface : Java.Lang.Object
        {
            SwitchDevice context;

            public WebAppInterface(SwitchDevice context)
            {
                this.context = context;
            }

            [Export]
            [JavascriptInterface]
            public void ChangeSwitchState( string deviceID ,int channel, int state)
            {
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    MelsaLix.UAPClient.Instance.SendDigitalOutputCommand(channel, state, 0, 0, deviceID);
                })).Start();
            }

        }
    }
}
