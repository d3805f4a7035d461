/*
 * Shows the DVD IR remote page for a device. OnCreate recolours the toolbar and loads the page;
 * when loading finishes, the page's Init receives the base class's json and the loader is hidden.
 * Unlike the TV screen, resuming does no status read, and the JavaScript bridge only stores the
 * activity and device UID and exposes no callable methods.
 */
using System;
using System.Diagnostics;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Newtonsoft.Json;

using JalsaNor.Controller.Base;
using MelsaLix;
using MelsaLix.Models.OperatingModel;
using JalsaNor.Helpers;
using Java.Interop;
using Android.Content;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel.IRDB;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "IRTVBox",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize)]
    public class IRTVDVD : BaseWebActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            toolbar.ChangeColor(NordaDor.ToolbarItems.Header, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.LeftIcon, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.RightIcon, "#ffffff");
            // Same loading call as the TV screen, but with the DVD page assets.
            LoadingPage("ir_dvd.html", "ir_dvd.css", null, "ir_dvd.js", null, false);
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
        /// Handlers are detached before the base pause runs.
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

        public override void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            // json is inserted unquoted, so the page gets it as a JavaScript literal; this call is
            // made on the calling thread, while only the loader update is posted to the UI thread.
            myWebViewClient.Jsfunction("Init(" + json + ");");
            this.RunOnUiThread(() =>
            {
                loader.HideLoaderOrError();
            });

        }

        /// <summary>
        /// Only the base resume runs; no SetEvent call or device read here.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
        }


        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this, device.F_DeviceUID);
        }

        /// <summary>
        /// Holds the activity and UID but declares no [Export] methods, so the page has nothing it
        /// can call through this bridge.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            IRTVDVD context;
            string deviceUID;

            public WebAppInterface(IRTVDVD context, string uuid)
            {
                this.context = context;
                this.deviceUID = uuid;
            }
        }
    }
}
