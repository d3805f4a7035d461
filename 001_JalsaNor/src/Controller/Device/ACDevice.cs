/*
 * Shows an air-conditioner control page in a web view and links it to the shared UAPClient events
 * for HVAC setting and status. When the page finishes loading, the activity sends it localized
 * labels, checks that the device is online, and then reads the device's setting and status. The
 * replies come back as events, are matched to this device's UID, and become JavaScript calls on
 * the page. The flag field decides whether a status reply initializes the page or only refreshes
 * it. OnResume reloads the page and sets flag back, so each freshly loaded page gets one init
 * call. Commands from the page return through WebAppInterface, which sends at most one status
 * change per second.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.Interop;
using Newtonsoft.Json;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "ACDevice", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class ACDevice : BaseWebActivity
    {
        /// <summary>
        /// Latest status for this device. It starts as power off with the device UID, and each
        /// matching status event replaces it; it is sent to the page as JSON.
        /// </summary>
        ThermostatStatusModel statusModel;

        /// <summary>
        /// True until the first status reply after a page load has been sent as RangeInit or
        /// RangeIRInit. While it is true, setting replies skip ReInitTemperatureGrades.
        /// </summary>
        bool flag = true;

        /// <summary>
        /// Limits from the latest setting reply, passed to the page through SetMaxTemp and
        /// SetMinTemp.
        /// </summary>
        int maxTemp;
        int minTemp;

        /// <summary>
        /// True after OnPause has dropped the handlers, until OnResume subscribes them again.
        /// </summary>
        bool eventsDismissed;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            statusModel = new ThermostatStatusModel
            {
                deviceID = device.F_DeviceUID,
                DevicePower = ThermostatStatusModel.Power.Off
            };
        }

        #region Set ,Dismiss, Event
        /// <summary>
        /// Adds both HVAC handlers to the shared UAPClient instance. DismissEvent removes the same
        /// pair, and OnResume calls this method again after OnPause.
        /// </summary>
        public override void SetEvent()
        {
            base.SetEvent();
            UAPClient.Instance.DeviceHVACStatusEvent += Instance_DeviceHVACStatusEvent;
            UAPClient.Instance.DeviceHVACSettingEvent += Instance_DeviceHVACSettingEvent;
        }
        /// <summary>
        /// Removing the handlers here stops device events from reaching a paused activity.
        /// eventsDismissed tells OnResume to subscribe them again.
        /// </summary>
        protected override void OnPause()
        {
            DismissEvent();
            eventsDismissed = true;
            base.OnPause();
        }
        /// <summary>
        /// Handles a setting reply for this device; the ID match ignores case. It records the
        /// limits, saves them with the device record on a worker thread, and posts them to the page
        /// on the UI thread. Any exception is caught and ignored.
        /// </summary>
        private void Instance_DeviceHVACSettingEvent(object source, HVACSettingOperatingEvent e)
        {
            try
            {
                var info = e.GetInfo();
                if (device.F_DeviceUID.ToLower() == info.deviceID.ToLower())
                {
                    maxTemp = info.LimitUp;
                    minTemp = info.LimitDown;

                    // The worker thread and the UI-thread post below start independently, so the
                    // database work and the page update can finish in either order.
                    new System.Threading.Thread(() =>
                    {
                        // F_Extra15 holds the function mode, and OnResume loads the floor-heating
                        // page when it is 1. A new mode from the device is stored, and a dialog is
                        // opened with request code 38. If that dialog returns Canceled,
                        // OnActivityResult finishes this activity.
                        if (device.F_Extra15 != (int)info.DeviceFunctionMode)
                        {
                            device.F_Extra15 = (int)info.DeviceFunctionMode;
                            var intent = new Intent(this, typeof(DialogActivity));
                            var dialogModel = new DialogModel()
                            {
                                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                                F_Content = Resources.GetString(Resource.String.RestartApplicationRequested),
                                F_ButtonType = NordaDor.ButtonType.Ok,
                                F_Header = Resources.GetString(Resource.String.Attention),
                                F_FloatingMode = false

                            };
                            DBContext.SetObjectKeeper(dialogModel);
                            StartActivityForResult(intent, 38);
                        }
                        // The limits are saved on every matching setting reply, whether or not the
                        // mode changed.
                        device.F_Extra13 = info.LimitUp;
                        device.F_Extra14 = info.LimitDown;
                        MelsaLix.Models.DbModel.DB_Device.Update(device);

                    }).Start();

                    this.RunOnUiThread(() =>
                    {
                        myWebViewClient.Jsfunction("SetMaxTemp(" + maxTemp + ");");
                        myWebViewClient.Jsfunction("SetMinTemp(" + minTemp + ");");
                        // Only a page that has already been initialized by a status reply is asked
                        // to rebuild its grades.
                        if (flag == false)
                        {
                            myWebViewClient.Jsfunction("ReInitTemperatureGrades();");
                        }
                    });



                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Handles a status reply for this device: it stores the reply, then on the UI thread sends
        /// it to the page as JSON and hides the loader.
        /// </summary>
        private void Instance_DeviceHVACStatusEvent(object source, HVACStatusOperatingEvent e)
        {
            try
            {
                if (device.F_DeviceUID.ToLower() == e.GetInfo().deviceID.ToLower())
                {
                    statusModel = e.GetInfo();
                    this.RunOnUiThread(() =>
                    {
                        if (flag)
                        {
                            // Device type 10 uses RangeInit and RefreshUi. Every other type uses
                            // RangeIRInit and RefreshIRUi.
                            if (device.F_DeviceType == 10)
                            {
                                myWebViewClient.Jsfunction("RangeInit(" + JsonConvert.SerializeObject(statusModel) + ");");
                            }
                            else
                            {
                                myWebViewClient.Jsfunction("RangeIRInit(" + JsonConvert.SerializeObject(statusModel) + ");");
                            }
                            flag = false;
                        }
                        else
                        {
                            if (device.F_DeviceType == 10)
                            {
                                myWebViewClient.Jsfunction("RefreshUi(" + JsonConvert.SerializeObject(statusModel) + ");");
                            }
                            else
                            {
                                myWebViewClient.Jsfunction("RefreshIRUi(" + JsonConvert.SerializeObject(statusModel) + ");");
                            }
                        }
                        // The loader stays up until a status reply for this device arrives.
                        loader.HideLoaderOrError();
                    });
                }
            }
            catch (Exception) {}
        }
        public override void DismissEvent()
        {
            base.DismissEvent();

            UAPClient.Instance.DeviceHVACStatusEvent -= Instance_DeviceHVACStatusEvent;
            UAPClient.Instance.DeviceHVACSettingEvent -= Instance_DeviceHVACSettingEvent;
        }
        #endregion

        #region Device Setting
        public override bool HasWebPage()
        {
            return true;
        }
        /// <summary>
        /// Runs when the page finishes loading. The label string is split by semicolons, with the
        /// direction first ("rtl" for fa or ar, "ltr" otherwise), followed by the Mode, fanSpeed,
        /// Power, Auto, High, Low and Medium strings.
        /// </summary>
        public override void MyWebViewClient_finisLoadurlEvent(object source, Helpers.LoadUrlEvent e)
        {
            this.RunOnUiThread(() =>
            {
                var dir = "ltr";
                if (Helpers.StorageHelper.GetLanguage() == "fa" || Helpers.StorageHelper.GetLanguage() == "ar")
                {
                    dir = "rtl";
                }
                else
                {
                    dir = "ltr";

                }
                var lang = dir + ";" + this.Resources.GetString(Resource.String.Mode) + ";" + this.Resources.GetString(Resource.String.fanSpeed) + ";" + this.Resources.GetString(Resource.String.Power) + ";" + this.Resources.GetString(Resource.String.Auto) + ";" + this.Resources.GetString(Resource.String.High) + ";" + this.Resources.GetString(Resource.String.Low) + ";" + this.Resources.GetString(Resource.String.Medium);
                myWebViewClient.Jsfunction("HandleLanguage('" + lang + "')");
            });


            // Makes blocking calls on worker threads in this order: online search, setting read,
            // status read. The code goes ahead on 1 from the search and from the setting read, and
            // shows an error when the status read returns 0. Successful reads answer through the
            // HVAC events above.
            new System.Threading.Thread(() =>
            {
                if (UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false) == 1)
                {
                    new System.Threading.Thread(() =>
                    {
                        if (UAPClient.Instance.ReadThermostatSetting(device.F_DeviceUID, 0) == 1)
                        {
                            if (UAPClient.Instance.ReadThermostatStatus(device.F_DeviceUID, 0) == 0)
                            {
                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                            }
                        }
                        else
                        {
                            RunOnUiThread(() =>
                            {
                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);

                            });
                        }

                    }).Start();



                }
                else
                {


                    // An offline device gets F_Extra12 and F_Extra20 reset to 0 and saved before
                    // the error is shown. If saving throws, no error is shown.
                    try
                    {
                        device.F_Extra12 = 0;
                        device.F_Extra20 = 0;
                        MelsaLix.Models.DbModel.DB_Device.Update(device);
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                    }
                    catch (Exception ex)
                    { }
                }
            }).Start();

        }
        #endregion

        #region Life Cycel
        protected override void OnResume()
        {
            // Reloads the record first, so that a mode saved by the setting handler decides which
            // page is loaded.
            device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(device.F_ID);
            // The handlers are subscribed again whenever OnPause dropped them.
            if (eventsDismissed)
            {
                SetEvent();
                eventsDismissed = false;
            }
            if (device.F_Extra15 == 1)
            {
                LoadingPage("ac_floor_heating.html", "ac.css", null, "ac_floor_heating.js", "vue.js/TweenMax.min.js", true);
            }
            else
            {
                LoadingPage("ac.html", "ac.css", null, "ac.js", "vue.js/TweenMax.min.js", true);

            }
            base.OnResume();
            // Set after the page is requested, so the first status reply for the new page is sent
            // as an init call.
            flag = true;
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Code 38 is the mode-change dialog opened in the setting handler; cancelling it
            // closes this activity.
            if (requestCode == 38 && resultCode == Result.Canceled)
            {
                Finish();

            }

        }

        #endregion

        #region Event Handler

        public override void rightIconClicked()
        {
            // Type 12 opens the IR settings screen with IRType 0 and the database ID. Type 10
            // opens the info editor with json. Any other type does nothing.
            if (device.F_DeviceType == 12)
            {
                var intent = new Intent(this, typeof(DeviceSettingIRActivtiy));
                intent.PutExtra("IRType", 0);
                intent.PutExtra("DeviceID", device.F_ID);
                this.StartActivity(intent);
            }
            else if (device.F_DeviceType == 10)
            {
                var i = new Intent(this, typeof(EditDeviceInfoActivity));
                i.PutExtra("DeviceInfo_Edit", json);
                this.StartActivity(i);
            }
        }

        #endregion

        #region WebApp Interface

        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this, device.F_DeviceUID);
        }

        public class WebAppInterface : Java.Lang.Object
        {
            private readonly ACDevice context;
            private readonly string deviceUID;
            /// <summary>
            /// Time of the last command that was actually sent; it is null until the first one.
            /// </summary>
            private DateTime? lastCommadTime;

            public WebAppInterface(ACDevice context, string uuid)
            {
                this.context = context;
                deviceUID = uuid;
            }

            /// <summary>
            /// Throttles commands. The first call is sent. A later call is sent only if more than
            /// one second has passed since the last sent command; otherwise it is dropped, not
            /// queued. Example: calls at 0 s, 0.6 s and 1.3 s send the first and third. The
            /// integers are cast straight to the model's enums, and the deviceUID argument is used.
            /// </summary>
            [JavascriptInterface]
            [Export("ModifyThermostat")]
            public void ModifyThermostat(String deviceUID, int mode, int power, int tempUnit, int speed, int setPoint, int roomTemp)
            {
                if (lastCommadTime == null)
                {
                    var device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(deviceUID);

                    new Thread(() =>
                    {
                        var model = new ThermostatStatusModel()
                        {
                            deviceID = deviceUID,
                            DeviceMode = (ThermostatStatusModel.Mode)mode,
                            DevicePower = (ThermostatStatusModel.Power)power,
                            DeviceTempUnit = (ThermostatStatusModel.Unit)tempUnit,
                            DevieFan = (ThermostatStatusModel.FAN)speed,
                            SetPointTemp = setPoint,
                            RoomTemp = roomTemp,
                            Page = 0

                        };
                        MelsaLix.UAPClient.Instance.ModifyThermostatStatus(model);
                    }).Start();
                    // Recorded when the send thread starts, not when the send completes.
                    lastCommadTime = DateTime.Now;
                }
                else
                {
                    if (lastCommadTime.Value.AddSeconds(1) < DateTime.Now)
                    {
                        var device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(deviceUID);

                        new Thread(() =>
                        {
                            var model = new ThermostatStatusModel()
                            {
                                deviceID = deviceUID,
                                DeviceMode = (ThermostatStatusModel.Mode)mode,
                                DevicePower = (ThermostatStatusModel.Power)power,
                                DeviceTempUnit = (ThermostatStatusModel.Unit)tempUnit,
                                DevieFan = (ThermostatStatusModel.FAN)speed,
                                SetPointTemp = setPoint,
                                RoomTemp = roomTemp,
                                Page = 0
                            };
                            MelsaLix.UAPClient.Instance.ModifyThermostatStatus(model);
                        }).Start();
                        lastCommadTime = DateTime.Now;

                    }
                }
            }

        }
        #endregion

    }
}
