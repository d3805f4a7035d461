/*
 * Shows a TV remote page for an IR device and passes each button press to the device as an IR
 * command. OnCreate loads the page; when loading finishes the page receives the list of function
 * numbers it should offer. OnResume asks the device for its TV IR settings on a background thread
 * and shows a not-responding error if that read returns 0. Button presses arrive from JavaScript
 * through WebAppInterface, which sends the command on its own thread and tells the page to stop
 * flashing once the send returns 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Content;
using JalsaNor.Controller.Base;
using MelsaLix;
using JalsaNor.Helpers;
using Newtonsoft.Json;
using System.Threading;
using Java.Interop;
using MelsaLix.Models.APIModel;
using Android.Widget;
using MelsaLix.Models.DbModel.IRDB;
using MelsaLix.Models.OperatingModel;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "IRTV",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize)]
    public class IRTV : BaseWebActivity
    {
        public int currentCodeIndex = 0;
        public List<T_TVBrandCode> CurrentTVCodes = new List<T_TVBrandCode>(); 
        
        /// <summary>
        /// Recolours the three toolbar items white before loading the TV remote page; the page's
        /// Init call happens later, in the load-finished handler.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            toolbar.ChangeColor(NordaDor.ToolbarItems.Header, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.LeftIcon, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.RightIcon, "#ffffff");
            LoadingPage("ir_tv.html", "ir_tv.css", null, "ir_tv.js", null, false);
        }

        public override void SetEvent()
        {
            base.SetEvent();
        }

        public override void DismissEvent()
        {
            base.DismissEvent();
        }

        /// <summary>
        /// Event handlers are detached before the base pause runs, mirroring OnResume, which
        /// attaches them only after the base resume.
        /// </summary>
        protected override void OnPause()
        {
            DismissEvent();
            base.OnPause();
        }

        public override bool HasWebPage()
        {
            return true;
        }

        /// <summary>
        /// Runs on the UI thread because it both calls into the WebView and hides the loader.
        /// </summary>
        public override void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            this.RunOnUiThread(() =>
            {
                // Despite the name, this is a plain semicolon-separated string of 24 integers in a
                // fixed order, not JSON; the page receives it as a single quoted string argument,
                // so the order here is the order the page sees.
                string json = 6.ToString() + ";" + 5.ToString() + ";" + 4.ToString() + ";" + 0.ToString() + ";" + 19.ToString() + ";" + 18.ToString() + ";" + 1.ToString() + ";" + 3.ToString()
                           + ";" + 20.ToString() + ";" + 21.ToString() + ";" + 24.ToString() + ";" + 22.ToString() + ";" + 23.ToString() + ";" + 2.ToString() + ";" + 7.ToString() + ";" + 8.ToString()
                           + ";" + 9.ToString() + ";" + 10.ToString() + ";" + 11.ToString() + ";" + 12.ToString() + ";" + 13.ToString() + ";" + 14.ToString() + ";" + 15.ToString() + ";" + 17.ToString();
                myWebViewClient.Jsfunction("Init('" + json + "');");
                loader.HideLoaderOrError();
            });

        }

        protected override void OnResume()
        {
            base.OnResume();
            // SetEvent runs before ReadStatus, so any handlers are attached by the time the device
            // could answer the read.
            SetEvent();
            ReadStatus();

        }

        /// <summary>
        /// Opens the IR settings screen with IRType 1 and the device's database ID (F_ID), unlike
        /// the JavaScript bridge, which is keyed by F_DeviceUID.
        /// </summary>
        public override void rightIconClicked()
        {
            Intent intent = new Intent(this, typeof(DeviceSettingIRActivtiy));
            intent.PutExtra("IRType", 1);
            intent.PutExtra("DeviceID", device.F_ID);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Blocking network call, so it runs on a new thread; a result of 0 replaces the loader
        /// with a device-not-responding error, and any other result changes nothing on screen here.
        /// </summary>
        void ReadStatus()
        {
            new Thread(new ThreadStart(() =>
            {
                IRDeviceModel modifyModel = new IRDeviceModel()
                {
                    deviceID = device.F_DeviceUID,
                    typeOfSetting = IRDeviceModel.TypeOfSetting.IR,
                    modeOfSetting = IRDeviceModel.ModeOfSetting.READ,
                    parameterModeType = IRDeviceModel.ParameterModeType.SETTING,
                    subDeviceType = IRDeviceModel.SubDeviceType.TV
                };
                var result = UAPClient.Instance.ReadModifyIR(modifyModel);
                if (result == 0)
                {
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                }
            })).Start();
        }

        /// <summary>
        /// The bridge captures the device UID now, so later button presses keep targeting this
        /// device.
        /// </summary>
        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this,device.F_DeviceUID);
        }

        /// <summary>
        /// JavaScript bridge for the TV page; it keeps the activity so it can call back into the
        /// page on the UI thread.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            IRTV context;
            string deviceUID;

            public WebAppInterface(IRTV context,string uuid)
            {
                this.context = context;
                this.deviceUID = uuid;
            }

            [Export]
            [JavascriptInterface]
            public void TVButtonClicked(int functionType)
            {
                new Thread(new ThreadStart(() =>
                {
                    var cmc = IRDeviceModel.IRCommand(500, 0, IRDeviceModel.SubDeviceType.TV,(IRDeviceModel.TVFunctions)functionType);
                    var irModel = new MelsaLix.Models.OperatingModel.IRDeviceModel()
                    {
                        deviceID = deviceUID,
                        typeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.TypeOfSetting.COMMAND,
                        modeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.ModeOfSetting.CONTROL,
                        subDeviceType = IRDeviceModel.SubDeviceType.TV,
                        commandCode = cmc
                    };

                    var result = UAPClient.Instance.ReadModifyIR(irModel);
                    // Only a result of 1 tells the page to remove the button flash; any other
                    // result leaves the flash showing.
                    if(result == 1)
                    {
                        context.RunOnUiThread(() =>
                        {
                            context.myWebViewClient.Jsfunction("RemoveFlash();");
                        });
                        
                    }
                })).Start();
            }
            
        }
    }
}
