/*
 * Builds the settings panel for an IR-controlled air conditioner. It inflates native brand, Next
 * and Save buttons, then shows an HTML test page in a WebView that is assembled from asset
 * templates. The user picks a brand and steps through that brand's AC code list with Next. Page
 * scripts send test commands through a JavaScript bridge that reads the code at the current
 * position. Save runs a chain of device writes on a worker thread, each sent only after the
 * previous one returns 1. The device's reply to a brand read arrives through UAPClient's IR status
 * event, which is subscribed during init and removed on detach; the code list and its index are
 * shared between UI handlers and worker threads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.DbModel.IRDB;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using JalsaNor.Controller;
using JalsaNor.Fragments;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;
using static JalsaNor.Helpers.NordaDor;

namespace JalsaNor.Objects.DeviceSetting
{
    /// <summary>
    /// The view assumes its host is DeviceSettingIRActivtiy. Every loader call casts activity to
    /// that type, so any other host throws InvalidCastException on the first loader call.
    /// </summary>
    public class IRACSetting : BaseIRSetting, View.IOnClickListener
    {

        #region Fields

        #region Control 

        Button btnSelectBrand, btnSave, btnNext;
        TextView tvBrandName;
        WebView webView;
        MyWebClient myWebViewClient;
        Activity activity;
        T_Device device;
        /// <summary>
        /// Code records of the selected brand. SetBrandName and the brand-read reply replace the
        /// whole list rather than editing it, and OnClick and WebAppInterface read it from worker
        /// threads.
        /// </summary>
        public List<T_ACBrandCode> CurrentACCodes = new List<T_ACBrandCode>();
        /// <summary>
        /// Zero-based position in CurrentACCodes, shown one-based on the Next label: index 2 of 7
        /// codes reads "( 3 / 7 )". It becomes -1 when a brand read reports a record that is not in
        /// the loaded list.
        /// </summary>
        public int currentCodeIndex;
        TypefaceUtil typeface;
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// The device must be stored before LayoutInit, because LoadingPage passes
        /// device.F_DeviceUID to the JavaScript bridge it creates.
        /// </summary>
        public IRACSetting(Activity activity, T_Device device) : base(activity)
        {
            this.device = device;
            this.activity = activity;
            LayoutInit();
        }
        #endregion

        #region Method

        #region Init

        void LayoutInit()
        {
            // Inflating with this view as root attaches the layout to the panel itself, so
            // FindView searches the panel's own children.
            var view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.settingIrAC, this);
            FindView(view);
            Listener();
            // Uses the shared template with one stylesheet and one script, no numbered extras, and
            // with the Bootstrap tags removed.
            LoadingPage("setting_ir_ac.html", "setting_ir_ac.css", null, "setting_ir_ac.js", null, false);
            SetEvent();
            ((DeviceSettingIRActivtiy)activity).loader.ShowLoader();
            typeface = new TypefaceUtil(activity);
            typeface.setFontTest(true, view);
        }

        #endregion

        #region Function

        #region Setting

        /// <summary>
        /// Subscribes on the UAPClient singleton, which keeps a reference to this panel until
        /// DismissEvent removes it. OnDetachedFromWindow calls DismissEvent for that reason.
        /// </summary>
        public override void SetEvent()
        {
            UAPClient.Instance.DeviceIRStatusEvent += Instance_DeviceIRStatusEvent;
        }
        public override void DismissEvent()
        {
            UAPClient.Instance.DeviceIRStatusEvent -= Instance_DeviceIRStatusEvent;
        }
        /// <summary>
        /// Send read Setting command
        /// </summary>
        public override void ReadSetting()
        {
            // Sends the brand read off the UI thread. A return of 0 counts as no response and
            // shows the error. Any other value leaves the loader up and waits for the reply in
            // Instance_DeviceIRStatusEvent.
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                var irInfo = new IRDeviceModel
                {
                    deviceID = device.F_DeviceUID,
                    typeOfSetting = IRDeviceModel.TypeOfSetting.read,
                    modeOfSetting = IRDeviceModel.ModeOfSetting.ac,
                    parameterModeType = IRDeviceModel.ParameterModeType.brand,
                    subDeviceType = IRDeviceModel.SubDeviceType.AC
                };
                var model = UAPClient.Instance.ReadModifyIR(irInfo);
                if (model == 0)
                {
                    activity.RunOnUiThread(() =>
                    {
                        ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                        ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                }
            })).Start();

        }
        /// <summary>
        /// Device Response for IR properties
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void Instance_DeviceIRStatusEvent(object source, IROperatingEvent e)
        {
            // Only the reply to ReadSetting passes: same device, AC sub-device, a read of the ac
            // mode's brand parameter. Every other IR event is ignored.
            if (e.GetInfo().deviceID == device.F_DeviceUID)
            {
                if (e.GetInfo().subDeviceType == IRDeviceModel.SubDeviceType.AC)
                {
                    if (e.GetInfo().typeOfSetting == IRDeviceModel.TypeOfSetting.read)
                    {
                        if (e.GetInfo().modeOfSetting == IRDeviceModel.ModeOfSetting.ac)
                        {
                            if (e.GetInfo().parameterModeType == IRDeviceModel.ParameterModeType.brand)
                            {
                                activity.RunOnUiThread(() =>
                                {
                                    ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                });
                                // A DbCodeIndex of 0 is treated as no stored code. The loader is
                                // hidden, and the labels and list stay as they were.
                                if (e.GetInfo().DbCodeIndex != 0)
                                {
                                    // The reported value is a brand-code record ID. It leads to
                                    // its brand, whose full list replaces CurrentACCodes, and the
                                    // record's position becomes current. Example: codes with IDs
                                    // [11, 14, 20] and a reported 14 give index 1 and the label "(
                                    // 2 / 3 )".
                                    var code = IRDBModel.GetBrandCodeInfo(e.GetInfo().DbCodeIndex);
                                    if (code != null)
                                    {
                                        var brand = IRDBModel.GetBrandInfo(code.F_BrandID);
                                        // The list is replaced here on the event's thread, before
                                        // the UI update below is posted.
                                        CurrentACCodes = IRDBModel.GetACBrandCode(brand.F_ID);
                                        var index = CurrentACCodes.FindIndex(a => a.F_ID == code.F_ID);
                                        activity.RunOnUiThread(() =>
                                        {
                                            if (CurrentACCodes.Count > 0)
                                            {
                                                currentCodeIndex = index;
                                                btnNext.Text = Resources.GetString(Resource.String.Next) + " ( " + (currentCodeIndex + 1).ToString() + " / " + CurrentACCodes.Count.ToString() + " ) ";
                                                tvBrandName.Text = Resources.GetString(Resource.String.BrandName) + brand.F_Name;
                                            }
                                            else
                                            {
                                                btnNext.Text = "";
                                            }
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        void Listener()
        {
            // All three buttons route to OnClick, which switches on the view ID.
            btnSelectBrand.SetOnClickListener(this);
            btnSave.SetOnClickListener(this);
            btnNext.SetOnClickListener(this);
        }
        /// <summary>
        /// Set brand and WebView states
        /// </summary>
        /// <param name="name"></param>
        /// <param name="brandID"></param>
        public void SetBrandName(string name, int brandID)
        {
            // Both the label and the code list come from brandID; the label shows the brand
            // record's stored name.
            var brand = IRDBModel.GetBrandInfo(brandID);
            CurrentACCodes = IRDBModel.GetACBrandCode(brandID);

            // With no codes, only the Next label is cleared. The old index then fails every range
            // check against a count of 0, so Save and the test bridge do nothing.
            if (CurrentACCodes.Count > 0)
            {
                currentCodeIndex = 0;
                btnNext.Text = Resources.GetString(Resource.String.Next) + " ( " + (currentCodeIndex + 1).ToString() + " / " + CurrentACCodes.Count.ToString() + " ) ";
                tvBrandName.Text = Resources.GetString(Resource.String.BrandName) + brand.F_Name;

            }
            else
            {
                btnNext.Text = "";
            }
        }
        /// <summary>
        /// Load the HTM pages 
        /// </summary>
        /// <param name="html"></param>
        /// <param name="css"></param>
        /// <param name="css1"></param>
        public virtual void LoadingPage(String html, String css, String css1, String js, String js1 , bool suportBootstrap)
        {
            #region WebView

            // Each call creates a new client and subscribes it, so the page's language setup and
            // Init run when that client reports the load finished.
            myWebViewClient = new MyWebClient(webView, activity, null);
            myWebViewClient.finisLoadurlEvent += MyWebViewClient_finisLoadurlEvent;
            var assets = activity.Assets;
            string htmlBody;
            string htmlPage;
            using (var reader = new System.IO.StreamReader(assets.Open("layout/" + html)))
            {
                htmlBody = reader.ReadToEnd();
            }

            using (var reader = new System.IO.StreamReader(assets.Open("layout/main_layout.html")))
            {
                htmlPage = reader.ReadToEnd();
            }
            // Each Replace fills one marker comment. A marker missing from the template matches
            // nothing, and its tag is simply not inserted.
            htmlPage = htmlPage.Replace("<!--body-->", htmlBody);
            htmlPage = htmlPage.Replace("<!--fontCss-->", " <link href=" + "\"file:///android_asset/css/fontStyle.css\"" + " rel=\"stylesheet\" />");
            htmlPage = htmlPage.Replace("<!--css-->", " <link href=" + "\"file:///android_asset/css/" + css + "\"" + " rel=\"stylesheet\" />");
            htmlPage = htmlPage.Replace("<!--script-->", "<script src=" + "\"file:///android_asset/js_script/" + js + "\">" + "</script>");
            if (js1 != null)
            {
                // js1 and css1 are slash-separated lists mapped to numbered markers: "a.js/b.js"
                // puts a.js at <!--script1--> and b.js at <!--script2-->.
                string[] scripts = js1.Split("/");
                for (int i = 0; i < scripts.Length; i++)
                {
                    htmlPage = htmlPage.Replace("<!--script" + (i + 1) + "-->", "<script src=" + "\"file:///android_asset/js_script/" + scripts[i] + "\">" + "</script>");
                }
            }
            if (css1 != null)
            {
                string[] stylesheets = css1.Split("/");
                for (int i = 0; i < stylesheets.Length; i++)
                {
                    htmlPage = htmlPage.Replace("<!--css" + (i + 1) + "-->", " <link href=" + "\"file:///android_asset/css/" + stylesheets[i] + "\"" + " rel=\"stylesheet\" />");
                }
            }

            // Only tags spelled exactly like these strings, single quotes included, are removed.
            if (!suportBootstrap)
            {
                htmlPage = htmlPage.Replace("<link rel='stylesheet' href='file:///android_asset/css/bootstrap.css' />", "");
                htmlPage = htmlPage.Replace("<script src='file:///android_asset/js_script/bootstrap.js'></script>", "");
            }

            this.myWebViewClient.LoadHtml(htmlPage);
            // Exposes the bridge to page scripts as the global JSInvoker. It is added before the
            // page is loaded because Android makes injected objects visible only to pages loaded
            // after the call.
            this.webView.AddJavascriptInterface(new WebAppInterface(this, device.F_DeviceUID), "JSInvoker");
            this.webView.LoadDataWithBaseURL(null, htmlPage, "text/html", "UTF-8", null);
            this.webView.SetWebViewClient(myWebViewClient);
            this.webView.SetWebChromeClient(new WebChromeClient
            {
            });
            #endregion
        }
        /// <summary>
        /// Setting Finish load WebView pages
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        public void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            // Sends the text direction and three localized labels as one semicolon-joined string,
            // such as "rtl;<Cooling>;<FanMode>;<Temparature>" for Persian or Arabic.
            activity.RunOnUiThread(() =>
            {
                string dir;
                if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
                    dir = "rtl";
                else
                    dir = "ltr";

                var msg = dir + ";" + Resources.GetString(Resource.String.Cooling) + ";" + Resources.GetString(Resource.String.FanMode) + ";" + Resources.GetString(Resource.String.Temparature);

                myWebViewClient.Jsfunction("HandleLanguage('" + msg + "')");
            });


            // RunOnUiThread runs its block at once when called on the UI thread, so HandleLanguage
            // then precedes Init. From another thread, the order of the two calls is not fixed.
            myWebViewClient.Jsfunction("Init();");
        }
        /// <summary>
        /// find views
        /// </summary>
        /// <param name="view"></param>
        private void FindView(View view)
        {

            // Must run before Listener, which sets click handlers on these fields.
            btnSelectBrand = view.FindViewById<Button>(Resource.Id.btnSelectbrand);
            btnNext = view.FindViewById<Button>(Resource.Id.btnNext);
            btnSave = view.FindViewById<Button>(Resource.Id.btnSave);
            webView = view.FindViewById<WebView>(Resource.Id.webViewIRAC);
            tvBrandName = view.FindViewById<TextView>(Resource.Id.tvBrandName);
        }

        #endregion

        #region Listener

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnNext:
                    // Next stops at the last code and does not wrap. With 3 codes at index 2, the
                    // press does nothing.
                    if (CurrentACCodes != null && CurrentACCodes.Count > 0
                        && currentCodeIndex < CurrentACCodes.Count - 1)
                    {
                        currentCodeIndex++;
                        // Tells the page to reset before the next code is tried.
                        myWebViewClient.Jsfunction("Reset();");
                        btnNext.Text = Resources.GetString(Resource.String.Next) + " ( " + (currentCodeIndex + 1).ToString() + " / " + CurrentACCodes.Count.ToString() + " ) ";
                    }
                    break;
                case Resource.Id.btnSave:
                    // Covers the empty list and the -1 index before the loader is shown.
                    if (CurrentACCodes == null || currentCodeIndex < 0 || currentCodeIndex >= CurrentACCodes.Count)
                        break;
                    ((DeviceSettingIRActivtiy)activity).loader.ShowLoader();

                    // The try covers creating and starting the thread. Exceptions thrown inside
                    // the thread body are not caught by it.
                    try
                    {
                        new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                        {
                            // Four writes go in a fixed order: the code's command, the brand
                            // record ID, a thermostat setting, then a thermostat status. The first
                            // return other than 1 hides the loader and shows the no-response
                            // error.
                            var codeInfo = new IRDeviceModel
                            {
                                deviceID = device.F_DeviceUID,
                                typeOfSetting = IRDeviceModel.TypeOfSetting.modify,
                                modeOfSetting = IRDeviceModel.ModeOfSetting.ac,
                                parameterModeType = IRDeviceModel.ParameterModeType.code,
                                subDeviceType = IRDeviceModel.SubDeviceType.AC,
                                commandCode = IRDeviceModel.CommandMakerForACParameter(IRDBModel.GetACCode(CurrentACCodes[currentCodeIndex].F_CodeID).F_Code)
                            };
                            var codeModel = UAPClient.Instance.ReadModifyIR(codeInfo);
                            if (codeModel == 1)
                            {
                                // DbCodeIndex is the brand-code record ID, the same value a brand
                                // read reports. A later ReadSetting therefore restores this brand
                                // and position.
                                var brandInfo = new IRDeviceModel
                                {
                                    deviceID = device.F_DeviceUID,
                                    typeOfSetting = IRDeviceModel.TypeOfSetting.modify,
                                    modeOfSetting = IRDeviceModel.ModeOfSetting.ac,
                                    parameterModeType = IRDeviceModel.ParameterModeType.brand,
                                    subDeviceType = IRDeviceModel.SubDeviceType.AC,
                                    DbCodeIndex = CurrentACCodes[currentCodeIndex].F_ID,
                                };

                                var brandmodel = UAPClient.Instance.ReadModifyIR(brandInfo);
                                if (brandmodel == 1)
                                {
                                    // These defaults are fixed and do not depend on which code was
                                    // chosen.
                                    var settingInfo = new ThermostatSettingModel
                                    {
                                        LimitDown = 150,
                                        LimitUp = 300,
                                        DeviceFunctionMode = ThermostatSettingModel.FunctionMode.fan,
                                        ChildMode = ThermostatSettingModel.ChildLock.off,
                                        deviceID = device.F_DeviceUID,
                                        DeviceTempUnit = ThermostatSettingModel.Unit.cel,
                                        FrostProtection = 0,
                                        Page = 0,
                                        ModeOfSetting = ThermostatSettingModel.StatusMode.AC,
                                        PowerMode = ThermostatSettingModel.PowerState.Seter,
                                    };
                                    var model = UAPClient.Instance.ModifyThermostatSetting(settingInfo);
                                    if (model == 1)
                                    {
                                        var statusInfo = new ThermostatStatusModel
                                        {
                                            deviceID = device.F_DeviceUID,
                                            DeviceMode = ThermostatStatusModel.Mode.cool,
                                            DevicePower = ThermostatStatusModel.Power.on,
                                            DevieFan = ThermostatStatusModel.FAN.min,
                                            FrostProtection = 0,
                                            ModeOfSetting = ThermostatStatusModel.StatusMode.AC,
                                            SetPointTemp = 250,
                                            Page = 0
                                        };

                                        var model1 = UAPClient.Instance.ModifyThermostatStatus(statusInfo);
                                        if (model1 == 1)
                                        {
                                            // The dialog model is kept through
                                            // DBContext.SetObjectKeeper before StartActivity, so
                                            // DialogActivity can pick it up when it starts.
                                            activity.RunOnUiThread(() =>
                                            {
                                                ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                                var intent = new Intent(activity, typeof(DialogActivity));
                                                DialogModel dialogModel = new DialogModel
                                                {
                                                    F_DialogPosition = DialogPosition.centerDialog,
                                                    F_ButtonType = ButtonType.Ok,
                                                    F_Content = Resources.GetString(Resource.String.SaveDone)
                                                };
                                                MelsaLix.Models.DbModel.DBContext.SetObjectKeeper(dialogModel);
                                                activity.StartActivity(intent);
                                            });
                                        }
                                        else
                                        {
                                            activity.RunOnUiThread(() =>
                                            {
                                                ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                                ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                            });

                                        }
                                    }
                                    else
                                    {
                                        activity.RunOnUiThread(() =>
                                        {
                                            ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                            ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                        });
                                    }
                                }
                                else
                                {
                                    activity.RunOnUiThread(() =>
                                    {
                                        ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                        ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                    });
                                }
                            }
                            else
                            {
                                activity.RunOnUiThread(() =>
                                {
                                    ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                    ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                });
                            }
                        })).Start();

                    }
                    catch (Exception)
                    {
                        return;
                    }
                    break;
                
                case Resource.Id.btnSelectbrand:

                    // Opens the brand search for type AC. Its result returns to the host activity
                    // under request code 40, not to this view.
                    Intent i = new Intent(activity, typeof(SearchActivity));
                    i.PutExtra("Type", "AC");
                    activity.StartActivityForResult(i, 40);

                    break;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Removes the singleton's reference to this panel once it leaves the window.
            DismissEvent();
        }

        #endregion

        #endregion

        #region Class

        #region webview interface

        /// <summary>
        /// Bridge object for page scripts. It keeps the owning panel, whose code list it reads, and
        /// the device UID it sends commands for.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            IRACSetting context;
            string deviceUID;
            public WebAppInterface(IRACSetting context, string uuid)
            {
                this.context = context;
                deviceUID = uuid;
            }
            /// <summary>
            /// JavascriptInterface and Export together let Xamarin expose this method to JavaScript
            /// under this name. Android runs bridge calls on a WebView worker thread, not the UI
            /// thread.
            /// </summary>
            [JavascriptInterface]
            [Export("IRACSettingBrandTest")]
            public void IRACSettingBrandTest(int mode, int power, int fan, int temp)
            {

                new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {

                    // mode, power and fan are cast straight to the status enums, so the page must
                    // send their numeric values. RoomTemp is fixed.
                    var acStatus = new ThermostatStatusModel
                    {
                        deviceID = deviceUID,
                        DeviceMode = (ThermostatStatusModel.Mode)mode,
                        DevicePower = (ThermostatStatusModel.Power)power,
                        DeviceTempUnit = ThermostatStatusModel.Unit.cel,
                        DevieFan = (ThermostatStatusModel.FAN)fan,
                        SetPointTemp = temp,
                        RoomTemp = 250,
                        Page = 0
                    };
                    // This reads the owner's list and index from a background thread. An empty
                    // list, or an index of -1, sends nothing.
                    var codes = context.CurrentACCodes;
                    var index = context.currentCodeIndex;
                    if (codes == null || index < 0 || index >= codes.Count)
                        return;
                    // Builds the test command from the current code's raw text and the requested
                    // status. It is sent as a test-mode modify, and the return value is ignored.
                    var acDevice = IRDBModel.GetACCode(codes[index].F_CodeID);
                    string code = IRDeviceModel.CommandMakerForACTest(acDevice.F_Code, acStatus);
                    var irInfo = new IRDeviceModel
                    {
                        deviceID = deviceUID,
                        typeOfSetting = IRDeviceModel.TypeOfSetting.modify,
                        modeOfSetting = IRDeviceModel.ModeOfSetting.test,
                        subDeviceType = IRDeviceModel.SubDeviceType.AC,
                        testModeType = IRDeviceModel.TestModeType.test,
                        commandCode = code
                    };

                    UAPClient.Instance.ReadModifyIR(irInfo);
                })).Start();
            }

        }

        #endregion

        #endregion
    }
}
