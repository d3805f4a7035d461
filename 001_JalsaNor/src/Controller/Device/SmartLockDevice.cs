/*
 * Hosts a Wi-Fi door lock's web page inside an Android activity and links the page's JavaScript to
 * native device, server and storage calls. When the page finishes loading, it receives its init
 * data and language labels, and the device log is requested from the server; the first log
 * response after OnResume fills in battery level and last-seen time. Access-control events from
 * UAPClient can raise a remote-unlock confirmation dialog, whose OK result sends a remote setting
 * back to the lock. Status events update battery and time on the page. One-time codes are kept as
 * JSON in the device record and reused for up to 300 seconds.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models;
using MelsaLix.Models.OperatingModel;
using CheckBox = Refractored.Controls.CircleCheckBox;
using JalsaNor.Models;
using MelsaLix.Models.PropertyModel;
using Newtonsoft.Json;
using System.Linq;
using System.Threading;
using MelsaLix.Models.APIModel;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "SmartLockDevice", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SmartLockDevice : BaseWebActivity
    {
        DateTime? value1;
        DateTime? value2;
        bool onetime = false;
        public bool remoteUnlockPrompt = false;
        /// <summary>
        /// Bridge object the page's JavaScript calls into; it holds the activity so each call can
        /// start activities or run activity methods.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            SmartLockDevice context;
            public WebAppInterface(SmartLockDevice context)
            {
                this.context = context;
            }
            [JavascriptInterface]
            [Export("StartTimeLine")]
            public void StartTimeLine(string deviceUID)
            {

                // Opens the timeline screen for the UID the page passed, under the extra key
                // "deviceUid".
                Intent intent = new Intent(context, typeof(TimeLineActivtiy));
                intent.PutExtra("deviceUid", deviceUID);
                context.StartActivity(intent);
            }


            [JavascriptInterface]
            [Export("GetOTP")]
            public void GetOTP()
            {
                // GenerateOTP switches to the UI thread itself, so calling it from the JavaScript
                // bridge thread is fine.
                context.GenerateOTP();
            }
        }

        /// <summary>
        /// Returning true makes the base activity treat this screen as web-backed.
        /// </summary>
        public override bool HasWebPage()
        {
            return true;
        }
        /// <summary>
        /// Runs once the page's URL has loaded, so the JavaScript functions called below already
        /// exist on the page.
        /// </summary>
        public override void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            RunOnUiThread(() =>
            {
                loader.HideLoaderOrError();
            });
            String dir = "ltr";
            // Persian ("fa") and Arabic ("ar") get right-to-left layout; every other language gets
            // left-to-right.
            if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
            {
                dir = "rtl";
            }
            else
            {
                dir = "ltr";
            }
            // Semicolon-separated string of direction, alarm label and padded battery label, e.g.
            // "rtl;<alarm>;       <battery>". It is sent inside single quotes, so the page must
            // split it on ';'.
            string initJson = dir + ";" + Resources.GetString(Resource.String.alarm) + ";" + "       " + Resources.GetString(Resource.String.batteryLevel);
            if (!onetime)
            {
                onetime = true;

            }
            // Both script calls are posted to the UI thread in this order, so Init runs before
            // HandleLanguage.
            new Thread(new ThreadStart(() =>
            {
                RunOnUiThread(() =>
                {
                    myWebViewClient.Jsfunction("Init(" + json + ");");
                    myWebViewClient.Jsfunction("HandleLanguage('" + initJson + "');");
                });
            })).Start();

            // The log request runs off the UI thread. Its result comes back through
            // ServerSmartDeviceLogListEvent, which OnResume subscribes to.
            new Thread(new ThreadStart(() =>
            {
                APIClient.Instance.ListSmartDeviceLog(HomeActivity.mobile, device.F_DeviceUID);
            })).Start();



        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            toolbar.ChangeColor(NordaDor.ToolbarItems.Header, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.LeftIcon, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.RightIcon, "#ffffff");
            // Loads the lock's HTML page with its stylesheet and scripts; the finished load
            // triggers MyWebViewClient_finisLoadurlEvent.
            LoadingPageViewPort("wifidoorlock.html", "wifidoorlock.css", "", "bounty.js", "progressbar.js/wifidoorlock.js", true);
        }

        /// <summary>
        /// Adds the UAPClient handlers. DismissEvent removes the same ones, so each subscription
        /// has a matching unsubscribe.
        /// </summary>
        public override void SetEvent()
        {
            base.SetEvent();
            UAPClient.Instance.DeviceUniversalStatusEvent += Instance_DeviceUniversalStatusEvent;
            UAPClient.Instance.DeviceAccessControlEvent += Instance_DeviceAccessControlEvent;
        }

        private void Instance_DeviceAccessControlEvent(object source, AccessControlEvent e)
        {
            // Only a read-access command for this lock with time still left counts as an unlock
            // request. UIDs are compared case-insensitively.
            if (e.GetInfo().deviceID.ToLower() == device.F_DeviceUID.ToLower() && e.GetInfo().typeOfSetting == AccessControlModel.TypeOfSetting.Command && e.GetInfo().modeOfSetting == AccessControlModel.ModeOfSetting.ReadAccessControl && e.GetInfo().SecondsLeft > 0)
            {
                Console.WriteLine(e.GetInfo().SecondsLeft);
                // remoteUnlockPrompt lets only one confirmation dialog open per request. It is
                // cleared again when the dialog returns and when the lock reports that the bolt
                // was operated remotely.
                if (remoteUnlockPrompt == false)
                {
                    
                    remoteUnlockPrompt = true;
                    // Waits one second on a worker thread so the UI thread is not blocked, then
                    // builds the dialog on the UI thread.
                    new Thread(new ThreadStart(() =>
                    {
                        System.Threading.Thread.Sleep(1000);
                        RunOnUiThread(() =>
                        {
                            Intent dialogIntent = new Intent(this, typeof(DialogActivity));
                            DialogModel model = new DialogModel();
                            model.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                            model.F_ButtonType = NordaDor.ButtonType.OK_Cancel;
                            model.F_Content = Resources.GetString(Resource.String.RemoteOpenDialogContent);
                                                      model.F_FloatingMode = true;
                            // DialogActivity gets its settings from this shared keeper, not from
                            // the intent, so the model must be stored before the activity starts.
                            DBContext.SetObjectKeeper(model);
                            // The answer comes back to OnActivityResult under RmeoteUnlockRequest.
                            StartActivityForResult(dialogIntent, (int)NordaDor.RequestCode.RmeoteUnlockRequest);
                           
                        });
                    })).Start();
                }
            }
        }
        /// <summary>
        /// Removes all three handlers. Without this, the singleton clients would keep calling into
        /// a dismissed activity.
        /// </summary>
        public override void DismissEvent()
        {
            base.DismissEvent();
         APIClient.Instance.ServerSmartDeviceLogListEvent -= Instance_ServerSmartDeviceLogListEvent;
            UAPClient.Instance.DeviceUniversalStatusEvent -= Instance_DeviceUniversalStatusEvent;
            UAPClient.Instance.DeviceAccessControlEvent -= Instance_DeviceAccessControlEvent;
        }


        private void Instance_DeviceUniversalStatusEvent(object source, UniversalStatusEvent e)
        {
            var model = e.GetInfo();
            if (model.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                switch (model.AccessControlItemType)
                {
                    // The lock confirms the bolt was operated remotely: show an OK-only notice and
                    // allow the next request to prompt again.
                    case UniversalOperatingStatusModel.AccessControlType.RemoteOperateLockBoltSymbol:
                        {
                            RunOnUiThread(() =>
                            {
                           
                                Intent dialogIntent = new Intent(this, typeof(DialogActivity));
                                DialogModel dialogModel = new DialogModel();
                                dialogModel.F_ButtonType = NordaDor.ButtonType.Ok;
                                dialogModel.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                                dialogModel.F_Content = this.Resources.GetString(Resource.String.RemoteOpen);
                                DBContext.SetObjectKeeper(dialogModel);
                                this.StartActivity(dialogIntent);
                                remoteUnlockPrompt = false;
                            });
                        }
                        break;
                    // Passes the raw battery value to the page as a quoted string.
                    case UniversalOperatingStatusModel.AccessControlType.BatteryVoltSymbol:
                        {
                            RunOnUiThread(() =>
                            {
                                myWebViewClient.Jsfunction("ChangeBatteryStatus( '" + model.AccessControlValue.ToString() + "');");
                            });
                        }
                        break;
                }

                // Any status event for this lock refreshes the displayed time to now. A
                // Persian-calendar date is used when the language is "fa".
                RunOnUiThread(() =>
                {

                    if (StorageHelper.GetLanguage() == "fa")
                        myWebViewClient.Jsfunction("ChangeTime( '" + PersianDateConverter.ToPersianDate(DateTime.Now) + "');");
                    else
                        myWebViewClient.Jsfunction("ChangeTime( '" + DateTime.Now.ToLocalTime().ToString() + "');");
                });
            }
        }
        protected override void OnResume()
        {
            // Subscribes before the base resume runs. The handler removes itself after one
            // response, so each resume applies at most one log list.
            APIClient.Instance.ServerSmartDeviceLogListEvent += Instance_ServerSmartDeviceLogListEvent;
            base.OnResume();
        }


        private void Instance_ServerSmartDeviceLogListEvent(object source, ServerSmartDeviceLogListResponseEvent e)
        {
            // Detaches first so later log responses for other requests are ignored.
            APIClient.Instance.ServerSmartDeviceLogListEvent -= Instance_ServerSmartDeviceLogListEvent;
            var LogList = e.GetLogList();
            if (LogList != null)
            {
                // The first entry is treated as the latest status. It is applied only when it
                // belongs to this lock.
                var lastStatus = LogList.FirstOrDefault();
                if (lastStatus != null && lastStatus.F_UID.ToLower() == device.F_DeviceUID.ToLower())
                {
                    RunOnUiThread(() =>
                    {
                        myWebViewClient.Jsfunction("ChangeBatteryStatus( '" + lastStatus.F_BatteryStatus.ToString() + "');");
                        if (StorageHelper.GetLanguage() == "fa")
                            myWebViewClient.Jsfunction("ChangeTime( '" + PersianDateConverter.ToPersianDate(lastStatus.F_DateTime.Value.ToLocalTime()) + "');");
                        else
                            myWebViewClient.Jsfunction("ChangeTime( '" + lastStatus.F_DateTime.Value.ToLocalTime().ToString() + "');");
                    });
                }
            }
        }
        /// <summary>
        /// Unsubscribes too, in case no response arrived while the activity was in the foreground.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            APIClient.Instance.ServerSmartDeviceLogListEvent -= Instance_ServerSmartDeviceLogListEvent;
        }

        /// <summary>
        /// The returned bridge is what the page's JavaScript can call, via its exported
        /// StartTimeLine and GetOTP methods.
        /// </summary>
        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this);
        }

        /// <summary>
        /// Reuses the stored code while it is under 300 seconds old and tells the page how many
        /// seconds remain. Otherwise it makes a new code with a full 300-second window. The result
        /// is saved back to the device record in every branch.
        /// </summary>
        public void GenerateOTP()
        {
            RunOnUiThread(() =>
            {
                // Reloads the device from the database so the stored code reflects the last save,
                // not the in-memory copy.
                device = DB_Device.DeviceInfo(device.F_ID);

                if (device.F_Extra1 != null)
                {
                    var OTP = JsonConvert.DeserializeObject<OTPModel>(device.F_Extra1);
                    if (OTP != null)
                    {
                        // Age in whole seconds, measured in UTC. E.g. a code generated 120 seconds
                        // ago gives diff = 120.
                        int diff = (int)(System.DateTime.UtcNow - OTP.UTCGenerate.ToUniversalTime()).TotalSeconds;
                        // E.g. diff = 400: the code has expired, so a new one is generated and the
                        // page counts down from 300.
                        if (diff > 300)
                        {
                            OTP.OTPCode = AccessControlModel.GenerateOTP(device.F_DeviceUID);
                            OTP.UTCGenerate = System.DateTime.Now;
                            device.F_Extra1 = JsonConvert.SerializeObject(OTP);
                            myWebViewClient.Jsfunction("startOTP( '" + OTP.OTPCode + "' , '" + "300" + "');");
                            DB_Device.Update(device);
                        }
                        else
                        {
                            // E.g. diff = 120 gives 180, so the page resumes the countdown with
                            // the existing code and 180 seconds left.
                            diff = 300 - diff;
                            device.F_Extra1 = JsonConvert.SerializeObject(OTP);
                            myWebViewClient.Jsfunction("startOTP( '" + OTP.OTPCode + "' , '" + diff + "');");
                            DB_Device.Update(device);
                        }
                    }
                    else
                    {
                        // Stored text that deserializes to null is handled like a device with no
                        // code yet.
                        OTP = new OTPModel();
                        OTP.OTPCode = AccessControlModel.GenerateOTP(device.F_DeviceUID);
                        OTP.UTCGenerate = DateTime.Now;
                        device.F_Extra1 = JsonConvert.SerializeObject(OTP);
                        myWebViewClient.Jsfunction("startOTP( '" + OTP.OTPCode + "' , '" + "300" + "');");
                        DB_Device.Update(device);
                    }
                }
                else
                {
                    // No stored code at all: create one, store it as JSON in F_Extra1, and start a
                    // full 300-second countdown.
                    OTPModel OTP = new OTPModel();
                    OTP.OTPCode = AccessControlModel.GenerateOTP(device.F_DeviceUID);
                    OTP.UTCGenerate = DateTime.Now;
                    device.F_Extra1 = JsonConvert.SerializeObject(OTP);
                    myWebViewClient.Jsfunction("startOTP( '" + OTP.OTPCode + "' , '" + "300" + "');");
                    DB_Device.Update(device);
                }
            });
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            NordaDor.RequestCode refelctId = (NordaDor.RequestCode)requestCode;
            switch (refelctId)
            {
                case NordaDor.RequestCode.RmeoteUnlockRequest:
                    {
                        // Only a confirmed dialog sends the command. A cancel sends nothing; either
                        // way the next request prompts again.
                        remoteUnlockPrompt = false;
                        if ((int)resultCode == (int)Result.Ok)
                        {
                            loader.ShowLoader();
                            // The command is sent off the UI thread. The loader is hidden on the
                            // UI thread once ReadModifyAccessControl returns.
                            new Thread(new ThreadStart(() =>
                            {
                                AccessControlModel model = new AccessControlModel();
                                model.deviceID = device.F_DeviceUID;
                                // A remote setting in read-access mode is the message sent to the
                                // lock when the user confirms.
                                model.typeOfSetting = AccessControlModel.TypeOfSetting.RemoteSetting;
                                model.modeOfSetting = AccessControlModel.ModeOfSetting.ReadAccessControl;
                                UAPClient.Instance.ReadModifyAccessControl(model);
                                RunOnUiThread(() =>
                                {
                                    loader.HideLoaderOrError();
                                });
                                
                            })).Start();
                        }
                    }
                    break;
            }
        }
    }
}
