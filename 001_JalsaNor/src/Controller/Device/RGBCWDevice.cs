/*
 * Drives the control page for an RGB plus cold/warm light through a web view. After each page
 * load, a delayed UI task calls InitRGB and HandleLanguage once per creation. A background thread
 * checks that the device is online, then requests two reads in sequence: ReadAll, then
 * ReadCurrentPowerWithExtra. The status handler routes each reply by its modeOfSetting to the
 * page's UpdateStatus or HideExtra as JSON. The nested WebAppInterface turns colour and mood
 * changes from the page into Modify requests sent on background threads.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Java.Interop;
using Newtonsoft.Json;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "RGBCWDevice", 
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Keyboard)]
    public class RGBCWDevice : BaseWebActivity
    {
        /// <summary>
        /// Static, so every instance of this activity shares it. OnCreate resets it to false, and
        /// the first delayed UI task after a page load sets it, so later page-load events skip the
        /// page initialization.
        /// </summary>
        public static bool first;
        /// <summary>
        /// Reused for both startup reads; its fields are overwritten in place between the ReadAll
        /// and ReadCurrentPowerWithExtra requests.
        /// </summary>
        public RGBModel rgbcwModel = new RGBModel(); 
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoadingPageViewPort("rgbcw.html", "rgbmain.css", "swiperbundle.css/rangesliderstyles.css",
                "iro.js","rangeslider.js/swiperbundle.js/rgb.js", true);

            toolbar.ChangeColor(NordaDor.ToolbarItems.Header, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.LeftIcon, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.RightIcon, "#ffffff");
            first = false;

        }
        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this, device.F_DeviceUID);
        }
        public override bool HasWebPage()
        {
            return true;
        }
        #region Implement of interface
        public override void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            string direction = "ltr";
            // Persian and Arabic switch the page to right-to-left; every other language stays
            // left-to-right.
            if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
            {
                direction = "rtl";
            }
            else
            {
                direction = "ltr";

            }
            // Direction followed by thirteen labels, semicolon-joined. The page receives them in
            // this order, so the list must stay in step with the script that reads it.
            var language = direction + ";" +
            Resources.GetString(Resource.String.working_text) + ";" +
            Resources.GetString(Resource.String.reset_text) + ";" +
            Resources.GetString(Resource.String.userguide_text) + ";" +
            Resources.GetString(Resource.String.rgbcw_mood_settings) + ";" +
            Resources.GetString(Resource.String.rgb_watch_cold) + ";" +
            Resources.GetString(Resource.String.rgb_fade) + ";" +
            Resources.GetString(Resource.String.rgb_gentle) + ";" +
            Resources.GetString(Resource.String.rgb_flashing) + ";" +
            Resources.GetString(Resource.String.rgb_change_timer) + ";" +
            Resources.GetString(Resource.String.rgb_day_light) + ";" +
            Resources.GetString(Resource.String.rgb_candle_light) + ";" +
            Resources.GetString(Resource.String.rgb_dim_red_candle_light) + ";" +
            Resources.GetString(Resource.String.rgb_night_light);
            // This delayed task runs on every page-load event, but only the first pass after
            // OnCreate calls the page functions.
            new Thread(new ThreadStart(delegate
            {
                Thread.Sleep(500);
                RunOnUiThread(() =>
                {
                    if (!first)
                    {
                        first = true;
                        myWebViewClient.Jsfunction("InitRGB();");
                        myWebViewClient.Jsfunction("HandleLanguage('" + language + "');");
                    }
                });
            })).Start();
            // The online check runs 1 s after every page-load event, unlike the one-time
            // initialization above.
            new Thread(new ThreadStart(delegate
            {

                Thread.Sleep(1000);
                var res = UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false);


                if (res == 1)
                {
                    new Thread(new ThreadStart(delegate
                    {
                        
                        // First read: ReadAll on page 0. The status handler passes its reply to
                        // UpdateStatus.
                        rgbcwModel.deviceID = device.F_DeviceUID;
                        rgbcwModel.modeOfSetting = RGBModel.ModeOfSetting.ReadAll;
                        rgbcwModel.typeOfSetting = RGBModel.TypeOfSetting.SingleItem;
                        rgbcwModel.page = 0;
                        var responseoperating = UAPClient.Instance.ReadModifyRGBOutputControl(rgbcwModel);
                        // 0 means the request failed and shows the error; any other value lets the
                        // second read go ahead.
                        if (responseoperating == 0)
                        {
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        }
                        else
                        {
                            // The second read reuses the same model and changes only the mode; its
                            // reply goes to HideExtra.
                            rgbcwModel.modeOfSetting = RGBModel.ModeOfSetting.ReadCurrentPowerWithExtra;
                            rgbcwModel.typeOfSetting = RGBModel.TypeOfSetting.SingleItem;
                            var secretResponse = UAPClient.Instance.ReadModifyRGBOutputControl(rgbcwModel);
                            if(secretResponse == 0)
                            {
                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                            }
                        }

                    })).Start();

                }
                else
                {
                    try
                    {
                        // Reloads the device record by F_ID before clearing F_Extra12 and
                        // F_Extra20. The saved row therefore starts from the stored values, and
                        // the reloaded record replaces the activity's device field.
                        device = DB_Device.DeviceInfo(device.F_ID);
                        device.F_Extra12 = 0;
                        device.F_Extra20 = 0;
                        DB_Device.Update(device);

                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);

                        });
                    }
                    catch (Exception)
                    {

                    }
                }


            })).Start();

        }
        #endregion
        #region Implementation of UAP Event
        public override void SetEvent()
        {
            base.SetEvent();
            UAPClient.Instance.DeviceRGBStatusEvent += Instance_DeviceRGBStatusEvent;
        }

        private void Instance_DeviceRGBStatusEvent(object source, RGBOperatingEvent e)
        {
            // Events for other devices are dropped; the IDs are compared in lower case.
            if (e.GetInfo().deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                var info = e.GetInfo();

                // Replies are routed by modeOfSetting. A mode that matches neither branch, such as
                // ReadCurrentPower, is not forwarded to the page.
                if(info.modeOfSetting == RGBModel.ModeOfSetting.ReadAll)
                {
                    // Json.NET output is inlined as a JavaScript object literal in the
                    // UpdateStatus call.
                    var updateinfo = JsonConvert.SerializeObject(info);
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        myWebViewClient.Jsfunction("UpdateStatus(" + updateinfo + ");");
                    });
                    


                }
                if (info.modeOfSetting == RGBModel.ModeOfSetting.ReadCurrentPowerWithExtra)
                {
                    var updateinfo = JsonConvert.SerializeObject(info);
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        myWebViewClient.Jsfunction("HideExtra(" + updateinfo + ");");
                    });


                }
            }
        }

        public override void DismissEvent()
        {
            base.DismissEvent();
            UAPClient.Instance.DeviceRGBStatusEvent -= Instance_DeviceRGBStatusEvent;

        }
        #endregion
        /// <summary>
        /// Each call from the page script builds a fresh Modify request and sends it on a new
        /// thread; the return value is not read.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            RGBCWDevice context;
            string deviceUID;
            public WebAppInterface(RGBCWDevice context, string uuid)
            {
                this.context = context;
                deviceUID = uuid;
            }
            [JavascriptInterface]
            [Export("SingleItemChange")]
            public void SingleItemChange(int red, int green,int blue,int coldlight,int warmlight)
            {
                var model = new RGBModel();
                model.deviceID = deviceUID;
                model.typeOfSetting = RGBModel.TypeOfSetting.Modify;
                // Tagged ReadAll; the status handler sends replies in that mode to UpdateStatus.
                model.modeOfSetting = RGBModel.ModeOfSetting.ReadAll;
                model.CurrentStatusRed = red;
                model.CurrentStatusGreen = green;
                model.CurrentStatusBlue = blue;
                model.CurrentStatusColdLight = coldlight;
                model.CurrentStatusWarmLight = warmlight;
                new Thread(new ThreadStart(delegate
                {
                    UAPClient.Instance.ReadModifyRGBOutputControl(model);
                })).Start();
            }
            [JavascriptInterface]
            [Export("ChangeMood")]
            public void ChangeMood(int moodnumber)
            {
                var model = new RGBModel();
                model.deviceID = deviceUID;
                model.typeOfSetting = RGBModel.TypeOfSetting.Modify;
                model.modeOfSetting = RGBModel.ModeOfSetting.ReadCurrentPower;
                // Sets only the mood number and uses ReadCurrentPower, a mode the status handler
                // above does not forward to the page.
                model.FunctionStateMoodNumber = moodnumber;

                new Thread(new ThreadStart(delegate
                {
                    UAPClient.Instance.ReadModifyRGBOutputControl(model);
                })).Start();
            }
        }
    }
}
