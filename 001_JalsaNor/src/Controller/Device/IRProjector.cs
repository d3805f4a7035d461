/*
 * Shows the projector control page in a web view with white toolbar items. Once loading finishes
 * it initialises the page script with json and hides the loader. SetEvent and DismissEvent only
 * call the base class, and OnPause calls DismissEvent before the base pause. The script interface
 * it returns is an empty Java object with no exported methods.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using Android.Webkit;
using MelsaLix.Models.OperatingModel;
using MelsaLix;
using JalsaNor.Helpers;
using JalsaNor.Models;
using Newtonsoft.Json.Linq;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "IRProjector", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class IRProjector : BaseWebActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            toolbar.ChangeColor(NordaDor.ToolbarItems.Header, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.LeftIcon, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.RightIcon, "#ffffff");
            LoadingPage("ir_projector.html", "ir_projector.css", null, "ir_projector.js", null,false);
        }
        public override void SetEvent()
        {
            base.SetEvent();
        }
        public override void DismissEvent()
        {
            base.DismissEvent();
           
        }
        protected override void OnPause()
        {
            // Event teardown happens on each pause, before the base class's own OnPause work.
            DismissEvent();
            base.OnPause();
        }
        public override bool HasWebPage()
        {
            return true;
        }

        public override void MyWebViewClient_finisLoadurlEvent(object source, Helpers.LoadUrlEvent e)
        {
            // Jsfunction is called here directly, while only the loader change is posted to the UI
            // thread.
            myWebViewClient.Jsfunction("Init(" + json + ");");
            RunOnUiThread(() =>
            {
                loader.HideLoaderOrError();
                 
            });
        }
        protected override void OnResume()
        {
            base.OnResume();
          
        }
       
        public override Java.Lang.Object GetWebAppInterface()
        {
            // The returned object declares no JavascriptInterface methods, so script on this page
            // has nothing it can call through it.
            return new WebAppInterface();
        }
        public class WebAppInterface : Java.Lang.Object
        {
           
            IRProjector context;
            string deviceUID;

            public WebAppInterface()
            {
                
            }

           
        }
    }
    
}
