/*
 * Controls a smart socket through a web page. When the page finishes loading, it receives Init
 * with the base class's json, and a background thread checks that the device is online and
 * requests its digital-output status. Success hides the loader; any other outcome zeroes two
 * fields on the device record, saves it, and shows a device-not-responding error. Output feedback
 * for this device is serialized and passed to the page's ChangeStatus, and toggles from the page
 * are sent as digital-output commands on new threads.
 */
using System;
using System.Diagnostics;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.Interop;

using Newtonsoft.Json;

using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using MelsaLix;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "SocketDevice",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SocketDevice : BaseWebActivity
    {
        public override bool HasWebPage()
        {
            return true;
        }

        public override void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            // Init runs before the online check, so the page is drawn even when the device later
            // turns out to be unreachable.
            myWebViewClient.Jsfunction("Init(" + json + ");");
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                var isOnline = MelsaLix.UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false);
                // Both the online search and the status request must return 1 to hide the loader;
                // if either returns anything else, the code falls through to the error path below.
                if (isOnline == 1)
                {
                    var receive = MelsaLix.UAPClient.Instance.GetDigitalOutputStatus(device.F_DeviceUID);
                    if (receive == 1)
                    {
                        RunOnUiThread(() =>
                        {
                            loader.HideLoaderOrError();
                        });
                        return;
                    }
                }
                try
                {
                    // The offline path clears F_Extra12 and F_Extra20 and saves them before the
                    // error is shown; if the database update throws, the exception is swallowed
                    // and the error is not shown at all.
                    device.F_Extra12 = 0;
                    device.F_Extra20 = 0;
                    MelsaLix.Models.DbModel.DB_Device.Update(device);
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

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoadingPage("socket.html", "socket.css", null, "socket.js", null, false);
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

        /// <summary>
        /// Status requested above and commands sent from the page both report back through this
        /// feedback event, which is the only place the page's switch state is updated.
        /// </summary>
        private void Instance_DeviceDigitalOutputFeedbackEvent(object source, DigitalOuputFeedbackEvent e)
        {
            var tmp = e.GetInfo();
            if (tmp.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                // The feedback object is serialized to JSON and inserted unquoted, so ChangeStatus
                // receives an object literal.
                string tmpString = JsonConvert.SerializeObject(tmp);
                RunOnUiThread(() =>
                {
                    myWebViewClient.Jsfunction("ChangeStatus(" + tmpString + ");");
                });
            }
        }

        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface();
        }

        /// <summary>
        /// Holds no activity reference, because it only sends commands and never calls back into
        /// the page.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            public WebAppInterface()
            {

            }

            [Export]
            [JavascriptInterface]
            public void ChangeSocketState(string deviceID, int channel, int state)
            {
                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    MelsaLix.UAPClient.Instance.SendDigitalOutputCommand(channel, state, 0, 0, deviceID);
                })).Start();
            }
        }
    }
}
