/*
 * Edits one stored mood of an RGB plus cold/warm light device in a web-view page; the mood number
 * comes from the launching intent's "paramitem" extra. After the page loads, the script is
 * initialized once per creation, then the device is checked for being online. If it is, a
 * ReadCurrentPowerWithExtra read runs, followed by a ReadSetting read for that mood. Replies reach
 * the page through HideExtra and DrawAvalible, chosen by modeOfSetting. The page previews colours
 * through SingleItemChange and saves through SaveMood, which builds a ten-colour list from the
 * page's JSON and closes the activity when the device accepts it.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Java.Interop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "RGBCWDeviceMoodSetting",
        ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Keyboard)]
    public class RGBCWDeviceMoodSetting : BaseWebActivity
    {
        /// <summary>
        /// Static and shared by every instance. It is reset in OnCreate and set by the first
        /// delayed UI task, so the page is initialized once per creation.
        /// </summary>
        public static bool first;
        public RGBModel rgbcwModel = new RGBModel();
        /// <summary>
        /// Parsed from the "paramitem" string extra. A missing extra gives 0, because
        /// Convert.ToInt32 returns 0 for null; a non-numeric extra throws in OnCreate.
        /// </summary>
        public int moodnumber;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            moodnumber = Convert.ToInt32(Intent.GetStringExtra("paramitem"));

            LoadingPageViewPort("rgbcwmoodsetting.html", "rgbmain.css", "swiperbundle.css/rangesliderstyles.css",
                "iro.js", "rangeslider.js/swiperbundle.js/rgbcwmoodedit.js", true);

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
            if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
            {
                direction = "rtl";
            }
            else
            {
                direction = "ltr";

            }
            // Direction followed by ten labels, semicolon-joined, in the order the page receives
            // them.
            var language = direction + ";" +
            Resources.GetString(Resource.String.rgb_fade) + ";" +
            Resources.GetString(Resource.String.rgb_gentle) + ";" +
            Resources.GetString(Resource.String.rgb_flashing) + ";" +
            Resources.GetString(Resource.String.rgb_change_timer) + ";" +
            Resources.GetString(Resource.String.rgb_day_light) + ";" +
            Resources.GetString(Resource.String.rgb_candle_light) + ";" +
            Resources.GetString(Resource.String.rgb_dim_red_candle_light) + ";" +
            Resources.GetString(Resource.String.rgb_night_light) +";" +
            Resources.GetString(Resource.String.save_text) + ";" +
            Resources.GetString(Resource.String.rgb_mood_edit_text);
            // Waits 500 ms, then initializes the page on the UI thread, but only on the first pass
            // after OnCreate.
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
            // After 1 s, checks whether the device is online. 1 leads to the two reads; any other
            // value takes the offline branch.
            new Thread(new ThreadStart(delegate
            {

                Thread.Sleep(1000);
                var res = UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false);


                if (res == 1)
                {
                    new Thread(new ThreadStart(delegate
                    {

                        // First read: current power with extras. Its reply goes to HideExtra.
                        rgbcwModel.deviceID = device.F_DeviceUID;
                        rgbcwModel.modeOfSetting = RGBModel.ModeOfSetting.ReadCurrentPowerWithExtra;
                        rgbcwModel.typeOfSetting = RGBModel.TypeOfSetting.SingleItem;
                        rgbcwModel.page = 0;
                        var responseoperating = UAPClient.Instance.ReadModifyRGBOutputControl(rgbcwModel);
                        if (responseoperating == 0)
                        {
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        }
                        else
                        {
                            // Second read: the stored setting for this activity's mood number. Its
                            // reply goes to DrawAvalible, which also hides the loader.
                            rgbcwModel.modeOfSetting = RGBModel.ModeOfSetting.ReadSetting;
                            rgbcwModel.typeOfSetting = RGBModel.TypeOfSetting.SingleItem;
                            rgbcwModel.FunctionSettingMoodNumber = moodnumber;
                            var secretResponse = UAPClient.Instance.ReadModifyRGBOutputControl(rgbcwModel);
                            if (secretResponse == 0)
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
                        // Reloads the stored device by F_ID, clears F_Extra12 and F_Extra20, saves
                        // it, then shows the not-responding error. An exception anywhere here
                        // skips the error display.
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
            // Only events for this device are handled; the IDs are compared in lower case.
            if (e.GetInfo().deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                var info = e.GetInfo();

                if (info.modeOfSetting == RGBModel.ModeOfSetting.ReadSetting)
                {
                    var updateinfo = JsonConvert.SerializeObject(info);
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        myWebViewClient.Jsfunction("DrawAvalible(" + updateinfo + ");");

                    });



                }
         
                // This branch does not hide the loader; the loader clears when the ReadSetting
                // reply reaches DrawAvalible.
                if (info.modeOfSetting == RGBModel.ModeOfSetting.ReadCurrentPowerWithExtra)
                {
                    var updateinfo = JsonConvert.SerializeObject(info);
                    RunOnUiThread(() =>
                    {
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
        /// Called from the page script: SingleItemChange sends live colour previews, and SaveMood
        /// writes the edited mood back to the device.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            RGBCWDeviceMoodSetting context;
            string deviceUID;
            public WebAppInterface(RGBCWDeviceMoodSetting context, string uuid)
            {
                this.context = context;
                deviceUID = uuid;
            }
            [JavascriptInterface]
            [Export("SingleItemChange")]
            public void SingleItemChange(int red, int green, int blue, int coldlight, int warmlight)
            {
                var model = new RGBModel();
                model.deviceID = deviceUID;
                model.typeOfSetting = RGBModel.TypeOfSetting.Modify;
                // The same preview request as the main RGB page: a Modify of the current colour,
                // tagged ReadAll, whose replies this activity's handler does not forward.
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
            [Export("SaveMood")]
            public void SaveMood(string jsonmoodsettings)
            {
                var model = new RGBModel();
                model.deviceID = deviceUID;
                model.typeOfSetting = RGBModel.TypeOfSetting.Modify;
                model.modeOfSetting = RGBModel.ModeOfSetting.ReadSetting;
                model.page = 0;

                // Expects an items array with R, G, B, C and W on each entry, plus transitionType,
                // transitionTime and currenttotal at the top level.
                JObject json = (JObject)JsonConvert.DeserializeObject(jsonmoodsettings);
                model.FunctionSettingColorList = new System.Collections.Generic.List<(int, int, int, int, int)>();
                // Always reads exactly ten entries, items[0] through items[9], so fewer entries
                // throw. Each channel goes through Convert.ToInt16, so a value outside
                // -32768..32767 also throws.
                for (int a = 0; a < 10; a++)
                {
                    model.FunctionSettingColorList.Add((Convert.ToInt16(json["items"][a]["R"].ToString()), Convert.ToInt16(json["items"][a]["G"].ToString()), Convert.ToInt16(json["items"][a]["B"].ToString()), Convert.ToInt16(json["items"][a]["C"].ToString()), Convert.ToInt16(json["items"][a]["W"].ToString())));
                }
                // transitionType is parsed as an integer and cast straight to ChangeModeType, so
                // the page must send numbers that match that enum's values.
                model.FunctionSettingModeType = (RGBModel.ChangeModeType)Convert.ToInt32(json["transitionType"].ToString());
                model._FunctionSettingInterval = Convert.ToInt32(json["transitionTime"].ToString());
                model._FunctionSettingTotalColor = Convert.ToInt32(json["currenttotal"].ToString());
                // The setting is saved into the mood number this activity was opened with.
                model.FunctionSettingMoodNumber = context.moodnumber;
                new Thread(new ThreadStart(delegate
                {
                    var moodresult = UAPClient.Instance.ReadModifyRGBOutputControl(model);
                    // The activity closes, on the UI thread, only when the device returns 1;
                    // otherwise the page stays open with no message.
                    if(moodresult == 1)
                    {
                        context.RunOnUiThread(() =>
                        {
                            context.Finish();

                        });
                    }
                })).Start();
            }
        }
    }
}
