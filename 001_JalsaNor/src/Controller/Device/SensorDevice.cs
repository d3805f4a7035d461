/*
 * Shows a battery-powered sensor (motion, door or flood) in a web page and keeps its image,
 * battery level and timestamp current. After the page loads, a device log list is requested from
 * the server; the first response whose first entry matches this device paints the last known
 * state, and the handler then detaches itself. Live universal-status events from the local client
 * then overwrite that state as they arrive. The two timestamps hold back the motion image for 5
 * seconds after motion before the idle image returns. The JavaScript bridge lets the page open the
 * timeline screen for a device UID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.Interop;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.OperatingModel;
using Newtonsoft.Json;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "SensorDevice",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SensorDevice : BaseWebActivity
    {
        /// <summary>
        /// Time of the most recent TYPE_1 motion report from a PIR device; it is written only
        /// inside UI-thread callbacks, as is value2, so the comparison between them runs on a
        /// single thread.
        /// </summary>
        DateTime? value1  = null;
        /// <summary>
        /// Time of the latest TYPE_5 report with a value other than 1; it is compared against
        /// value1 to decide whether the idle image may return.
        /// </summary>
        DateTime? value2 = null;
        public override bool HasWebPage()
        {
            return true;
        }

        /// <summary>
        /// The loader is hidden and Init is sent before the log request, so the page is ready when
        /// the log response paints it; the request itself blocks and runs on its own thread.
        /// </summary>
        public override void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            this.RunOnUiThread(() =>
            {
                loader.HideLoaderOrError();
            });
            myWebViewClient.Jsfunction("Init(" + json + ");");
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                // The list comes back through ServerSmartDeviceLogListEvent, which OnResume
                // subscribes to; if the page finishes loading while no handler is attached, the
                // response is not shown.
                MelsaLix.APIClient.Instance.ListSmartDeviceLog(HomeActivity.mobile, device.F_DeviceUID);
            })).Start();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoadingPage("sensor.html", "sensor.css", null, "sensor.js", null, false);
        }

        public override void SetEvent()
        {
            base.SetEvent();
            // Live status is subscribed here, while the log-list handler is managed in OnResume,
            // OnPause and the handler itself.
            MelsaLix.UAPClient.Instance.DeviceUniversalStatusEvent += Instance_DeviceUniversalStatusEvent;
        }

        public override void DismissEvent()
        {
            base.DismissEvent();
            // The log-list handler is also removed here so a response arriving after the screen is
            // dismissed is not painted.
            MelsaLix.APIClient.Instance.ServerSmartDeviceLogListEvent -= Instance_ServerSmartDeviceLogListEvent;
            MelsaLix.UAPClient.Instance.DeviceUniversalStatusEvent -= Instance_DeviceUniversalStatusEvent;
        }

        /// <summary>
        /// Events for every device arrive here; only those whose UID matches this device, compared
        /// without regard to case, are handled.
        /// </summary>
        private void Instance_DeviceUniversalStatusEvent(object source, UniversalStatusEvent e)
        {
            var tmp = e.GetInfo();
            if (tmp.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                // StatusNumber picks the branch: TYPE_1 is the main sensor state, read according
                // to the device type; TYPE_3 is battery; TYPE_5 is the open and idle state for
                // motion; other numbers change no image but still update the time below.
                switch ((UniversalOperatingStatusModel.StatusType)tmp.StatusNumber)
                {
                    case UniversalOperatingStatusModel.StatusType.TYPE_1:
                        switch ((NordaDor.DeviceType)device.F_DeviceType)
                        {
                            case NordaDor.DeviceType.PIR:
                                // For a PIR, value 1 shows the motion image and records value1,
                                // which starts the 5-second hold checked in the TYPE_5 branch.
                                if (tmp.StatusValue == 1)
                                {
                                    RunOnUiThread(() =>
                                    {
                                        myWebViewClient.Jsfunction("ChangeSensorStatus( 'motion_sensor_ralronia_motionaed.png');");
                                        value1 = DateTime.Now;
                                    });
                                }
                                else
                                {
                                    RunOnUiThread(() =>
                                    {
                                        myWebViewClient.Jsfunction("ChangeSensorStatus( 'motion_sensor_ralronia.png');");
                                    });
                                }
                                break;
                            case NordaDor.DeviceType.DoorSensor:
                                // For a door sensor, value 1 maps to the disconnected image and
                                // anything else to the connected image.
                                if (tmp.StatusValue == 1)
                                {
                                    RunOnUiThread(() =>
                                    {
                                        myWebViewClient.Jsfunction("ChangeSensorStatus( 'Door-Sensor_disconnect.png');");
                                    });
                                }
                                else
                                {
                                    RunOnUiThread(() =>
                                    {
                                        myWebViewClient.Jsfunction("ChangeSensorStatus( 'Door-Sensor_connect.png');");
                                    });
                                }
                                break;
                            case NordaDor.DeviceType.FloodDetector:
                                // For a flood detector, value 1 maps to the dryness image and
                                // anything else to the water image.
                                if (tmp.StatusValue == 1)
                                {
                                    RunOnUiThread(() =>
                                    {
                                        myWebViewClient.Jsfunction("ChangeSensorStatus( 'Flood_detector_dryness.png');");
                                    });
                                }
                                else
                                {
                                    RunOnUiThread(() =>
                                    {
                                        myWebViewClient.Jsfunction("ChangeSensorStatus( 'Flood_detector_water.png');");
                                    });
                                }
                                break;
                        }
                        break;
                    //Battery
                    case UniversalOperatingStatusModel.StatusType.TYPE_3:
                        RunOnUiThread(() =>
                        {
                            // The raw value is passed as a quoted string, so the page does its own
                            // parsing.
                            myWebViewClient.Jsfunction("ChangeBatteryStatus( '" + tmp.StatusValue + "');");
                        });
                        break;
                    //PIR
                    case UniversalOperatingStatusModel.StatusType.TYPE_5:
                        if (tmp.StatusValue == 1)
                        {
                            RunOnUiThread(() =>
                            {
                                myWebViewClient.Jsfunction("ChangeSensorStatus( 'motion_sensor_open.png');");
                            });
                        }
                        else
                        {
                            RunOnUiThread(() =>
                            {
                                // Example: motion recorded at 10:00:00 (value1) and an idle report
                                // at 10:00:03 gives 10:00:05 < 10:00:03, which is false, so the
                                // motion image stays; a later report at 10:00:07 passes and shows
                                // the idle image.
                                value2 = DateTime.Now;
                                if (value1.HasValue && value2.HasValue)
                                {
                                    if (value1.Value.AddSeconds(5) < value2.Value)
                                    {
                                        myWebViewClient.Jsfunction("ChangeSensorStatus( 'motion_sensor_ralronia.png');");
                                    }
                                }
                                // With no motion ever recorded on this screen, there is nothing to
                                // hold, so the idle image is shown at once.
                                if(!value1.HasValue)
                                {
                                    myWebViewClient.Jsfunction("ChangeSensorStatus( 'motion_sensor_ralronia.png');");
                                }
                            });
                        }
                        break;
                }
                // Runs for every matching event, handled or not, stamping it with the phone's
                // current time, as a Persian date when the language is fa.
                RunOnUiThread(() =>
                {
                    if (StorageHelper.GetLanguage() == "fa")
                    {
                        myWebViewClient.Jsfunction("ChangeTime( '" + PersianDateConverter.ToPersianDate(DateTime.Now) + "');");
                    }
                    else
                    {
                        myWebViewClient.Jsfunction("ChangeTime( '" + DateTime.Now + "');");
                    }
                });
            }
        }

        protected override void OnResume()
        {
            // The subscription is made on each resume because the handler removes itself after its
            // first response.
            MelsaLix.APIClient.Instance.ServerSmartDeviceLogListEvent += Instance_ServerSmartDeviceLogListEvent;
            base.OnResume();
        }

        private void Instance_ServerSmartDeviceLogListEvent(object source, ServerSmartDeviceLogListResponseEvent e)
        {
            // The handler detaches itself first, so only one log response is painted per
            // subscription, even when the list is empty or belongs to another device.
            MelsaLix.APIClient.Instance.ServerSmartDeviceLogListEvent -= Instance_ServerSmartDeviceLogListEvent;
            List<SMDLModel> tmpModel = e.GetLogList();
            

            if (tmpModel != null)
            {
                // The first entry is taken as the current state, and it is used only if it belongs
                // to this device; otherwise nothing is painted.
                SMDLModel lastStatus = tmpModel.FirstOrDefault();
                if (lastStatus != null && lastStatus.F_UID.ToLower() == device.F_DeviceUID.ToLower())
                {
                    RunOnUiThread( () =>
                    {
                       // en gives ltr, fa or ar give rtl, and any other language keeps the ltr
                       // default.
                       var RTL = "ltr";
                       if (StorageHelper.GetLanguage() == "en")
                       {
                          RTL = "ltr";
                       }
                       else if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
                       {
                          RTL = "rtl";
                       }
                       myWebViewClient.Jsfunction("HandleLanguage( '" + RTL + "');");
                       myWebViewClient.Jsfunction("ChangeBatteryStatus( '" + lastStatus.F_BatteryStatus + "');");
                       if (StorageHelper.GetLanguage() == "fa")
                        {
                          // The server time is converted to local time before formatting, as a
                          // Persian date when the language is fa.
                          myWebViewClient.Jsfunction("ChangeTime( '" + PersianDateConverter.ToPersianDate(((DateTime)lastStatus.F_DateTime).ToLocalTime()) + "');");
                       }
                     else
                     {
                        myWebViewClient.Jsfunction("ChangeTime( '" + ((DateTime)lastStatus.F_DateTime).ToLocalTime() + "');");
                     }

                     // Each log type maps to one image; types not listed leave the page's default
                     // image in place.
                     switch (lastStatus.F_LogType)
                        {
                            case SMDLModel.LogType.DISCONNECTDOORSENSOR:
                                myWebViewClient.Jsfunction("ChangeSensorStatus( 'Door-Sensor_disconnect.png');");
                                break;
                            case SMDLModel.LogType.CONNECTDOORSENSOR:
                                myWebViewClient.Jsfunction("ChangeSensorStatus( 'Door-Sensor_connect.png');");
                                break;
                            case SMDLModel.LogType.FLOODWARNING:
                                myWebViewClient.Jsfunction("ChangeSensorStatus( 'Flood_detector_water.png');");
                                break;
                            case SMDLModel.LogType.DRYNESSWARNING:
                                myWebViewClient.Jsfunction("ChangeSensorStatus( 'Flood_detector_dryness.png');");
                                break;
                            case SMDLModel.LogType.MOTIONAED:
                                myWebViewClient.Jsfunction("ChangeSensorStatus( 'motion_sensor_ralronia_motionaed.png');");
                                break;
                            case SMDLModel.LogType.MODUPDATE:
                                // A null F_Value leaves the image unchanged; 1 shows the open
                                // image and any other value shows the idle image.
                                if(lastStatus.F_Value != null)
                                {
                                    if(lastStatus.F_Value == 1)
                                    {
                                        myWebViewClient.Jsfunction("ChangeSensorStatus( 'motion_sensor_open.png');");
                                    }
                                    else
                                    {
                                        myWebViewClient.Jsfunction("ChangeSensorStatus( 'motion_sensor_ralronia.png');");
                                    }
                                }
                                break;
                        }
                    });
                }
            }

        }

        /// <summary>
        /// Removes the log-list handler in case no response arrived while the screen was showing.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            MelsaLix.APIClient.Instance.ServerSmartDeviceLogListEvent -= Instance_ServerSmartDeviceLogListEvent;
        }

        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this);
        }

        public class WebAppInterface : Java.Lang.Object
        {
            SensorDevice context;

            public WebAppInterface(SensorDevice context)
            {
                this.context = context;
            }

            [Export]
            [JavascriptInterface]
            public void StartTimeLine( string deviceUID)
            {
                Intent intent = new Intent(context, typeof(TimeLineActivtiy));
                intent.PutExtra("deviceUid", deviceUID);
                context.StartActivity(intent);
            }

        }
    }
}
