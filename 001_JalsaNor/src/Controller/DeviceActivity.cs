/*
 * Guides a user through adding a smart device and also runs the pairing itself, using one activity
 * class whose screen depends on the "DeviceActivityCalled" extra. Instruction, Wi-Fi check and
 * hotspot pages are HTML pieces placed into an asset template and shown in a WebView. The Confirm
 * button moves to the next stage by finishing this instance and starting a new DeviceActivity with
 * a different stage name. In the progress stage, pairing starts through SmartJoin (EZ) or a
 * hotspot search (AP), a 100 ms timer drives a percentage display, and UAPClient and APIClient
 * events fill in three check marks. A device reported by UAPClient is registered with the server,
 * saved through DB_Device and handed to the next screen; if no device is saved before the counter
 * reaches 1000, the error screen opens instead.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Support.Constraint;
using Newtonsoft.Json;
using MelsaLix;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using static MelsaLix.Models.OperatingModel.WiFiConnectionStatusModel;
using static MelsaLix.Models.PropertyModel.NetworkSettingModel;
using static JalsaNor.Helpers.NordaDor;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.APIModel;
using System;
using System.IO;
using System.Threading;
using Java.Interop;
using System.Globalization;
using System.Diagnostics;
using static Android.Provider.Settings;

namespace JalsaNor.Controller
{
    /// <summary>
    /// The activity stays in portrait. Because Orientation is listed in ConfigurationChanges, a
    /// rotation does not recreate the activity, so the running timer and the event subscriptions
    /// survive it. AdjustPan pans the window instead of resizing it when the soft keyboard opens.
    /// </summary>
    [Activity(Label = "DeviceActivity", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class DeviceActivity : BaseActivity, View.IOnClickListener, CustomToolbar.IOnToolbarClick

    {
        TextView tvProgressNO, tvLink;
        WebView wv;
        Button btnConfirm;
        LinearLayout llProgress, llFooter, llToolbar;
        RelativeLayout rlWebView;
        CircularRoundProgress progress;
        ImageView ivFound, ivRegister, ivInitialize;
        /// <summary>
        /// clickSource is the stage name from the intent extra. It selects the toolbar and the
        /// page, and it decides whether OnStart and OnStop attach the pairing events. body holds
        /// the HTML fragment for the current page, and htmlView holds the full page after that
        /// fragment is placed into main_layout.html; ChangeViewByTarget refills both.
        /// </summary>
        String clickSource, htmlView, body;
        MyWebClient myWebViewClient;
        /// <summary>
        /// Set by each WebView load-finished event. OnClick and OnRestart switch on it, so Confirm
        /// does nothing until a page has reported that it finished loading.
        /// </summary>
        string PageFinish;
        /// <summary>
        /// Progress counter in tenths of a percent, from 0 to 1000, advanced by one per timer tick.
        /// Once the device is stored it jumps to 980, so the bar finishes in about twenty more
        /// ticks.
        /// </summary>
        int ProgressNo;
        /// <summary>
        /// Created only in the progress stage by StartTimer and otherwise left null, which is why
        /// OnDestroy checks it before stopping it.
        /// </summary>
        System.Timers.Timer time;
        T_DeviceTypes deviceType;
        /// <summary>
        /// Becomes true once the device row is stored locally. When the counter reaches 1000, this
        /// flag decides between doing nothing and opening DeviceErrorActivity.
        /// </summary>
        bool CheckDeviceAdd;
        string mobile;
        /// <summary>
        /// Set by LanguageError so that OnPause stops the progress timer while the language dialog
        /// covers the screen.
        /// </summary>
        bool LanguageErrorCall;
        /// <summary>
        /// Value of the Mode extra. "EZ" selects SmartConfig pairing; "AP", or any other value
        /// including null, takes the hotspot path in ChangeViewByTarget, while only "AP" lets
        /// Instance_SearchOnlineEvent act.
        /// </summary>
        string mode;
        /// <summary>
        /// Built by Instance_ConnectionEvent on a worker thread. The server response handler and
        /// OnActivityResult read it later and rely on it having been set first.
        /// </summary>
        T_Device device;
        CustomToolbar toolbar;
        /// <summary>
        /// Static, so the value read from a GridDevice intent carries over into the later
        /// DeviceActivity instances this flow starts. After a successful save it sends the user to
        /// HomeActivity instead of EditDeviceInfoActivity.
        /// </summary>
        public static bool ywayFlag = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_device);
            // From here on, new threads without a culture of their own format numbers as en-US.
            // The worker threads below turn version numbers into strings with ToString before
            // sending them to the server.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
            // The phone number is read from HomeActivity's static field and sent with each server
            // registration.
            mobile = HomeActivity.mobile;
            clickSource = Intent.GetStringExtra("DeviceActivityCalled");
            mode = Intent.GetStringExtra("Mode");
            rlWebView = FindViewById<RelativeLayout>(Resource.Id.rlWebView);
            // Only the GridDevice stage reads the YwayFlag extra and builds the cancel_otherMethod
            // toolbar. Every other stage builds the plain cancel toolbar.
            if (clickSource == "GridDevice")
            {
                ywayFlag = Intent.GetBooleanExtra("YwayFlag", false);
                toolbar = new CustomToolbar(this, this, toolbarType.cancel_otherMethod, true, true, 0);

            }
            else if (clickSource == "DeviceInitializeProgress")
            {
                toolbar = new CustomToolbar(this, this, toolbarType.cancel, false, true, 0);
                // In the progress stage the left icon starts hidden. Time_Elapsed shows it again
                // when the counter reaches 600, about a minute after the timer starts.
                toolbar.IconVisiblity(toolbar.tvLeft, false);
            }
            else
                toolbar = new CustomToolbar(this, this, toolbarType.cancel, false, true, 0);
            // Order matters here. FindView adds the toolbar created above to llToolbar, and
            // ChangeViewByTarget and Listeners use the views that FindView looks up.
            FindView();
            ChangeViewByTarget(this.clickSource);
            Listeners();
            TypefaceUtil typefaceUtil = new TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);

            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                // On API 26 and later, the Wi-Fi check stage asks for fine location only when
                // neither fine nor coarse location is already granted. The answer comes back under
                // request code 7.
                if (clickSource == "ConfirmIndicatorBlinkButton")
                {
                    if (BaseContext.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Permission.Granted && BaseContext.CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
                    {
                        RequestPermissions(new string[] { Android.Manifest.Permission.AccessFineLocation }, 7);
                    }
                }
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, String[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Only request code 7, issued in OnCreate, is handled. If the first result is granted,
            // OnRestart is called directly so the page state is refreshed; for the Wi-Fi check
            // page that means looking up the SSID again. An empty or denied result returns to
            // AddDeviceActivity as a new task with ClearTop.
            if (requestCode == 7)
            {
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    OnRestart();
                }
                else
                {
                    Intent intent = new Intent(this, typeof(AddDeviceActivity));
                    intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                    this.StartActivity(intent);
                }

            }
        }
        /// <summary>
        /// شروع رخداد ها
        /// </summary>
        public void EventCreator()
        {
            // Attached from OnStart and removed by EventDisposer from OnStop, and in both cases
            // only for the progress stage. SearchOnlineEvent is not attached here; HotspotJoin
            // adds it for the AP path.
            UAPClient.Instance.ConnectionEvent += Instance_ConnectionEvent;
            APIClient.Instance.ServerAddDeleteSmartDeviceEvent += Instance_ServerAddDeleteSmartDeviceEvent;
        }
        /// <summary>
        /// رخداد معدوم سازی ایونت ها
        /// </summary>
        public void EventDisposer()
        {
            UAPClient.Instance.ConnectionEvent -= Instance_ConnectionEvent;
            // SearchOnlineEvent is also removed here, in case HotspotJoin attached it and no
            // device answered before the activity stopped.
            UAPClient.Instance.SearchOnlineEvent -= Instance_SearchOnlineEvent;
            APIClient.Instance.ServerAddDeleteSmartDeviceEvent -= Instance_ServerAddDeleteSmartDeviceEvent;
        }
        /// <summary>
        /// وقتی که دستگاه در حالت هات اسپات جدید پیدا میشود
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void Instance_SearchOnlineEvent(object source, MelsaLix.SearchOnlineDeviceEvent e)
        {

            // Ignored outside AP mode. In AP mode the first device found is told to join the
            // phone's Wi-Fi network as a station. The SSID comes from what WifiSettings stored,
            // and the password is the one held in SmartJoin.
            if (mode == "AP")
            {
                OnlineDevicesModel onlineDevices = e.GetInfo();
                NetworkSettingModel wifiSetting = new NetworkSettingModel();
                wifiSetting.deviceID = onlineDevices.deviceID;
                wifiSetting.Mode = NetworkSettingMode.Station;
                wifiSetting.Password = SmartJoin.Instance.Password;
                wifiSetting.SSID = SmartJoin.Instance.SSID;
                wifiSetting.TypeOfSetting = NetworkTypeOfSetting.Wireless;
                // The handler unsubscribes itself before sending, so later announcements from this
                // or another device do not cause a second settings write.
                UAPClient.Instance.SearchOnlineEvent -= Instance_SearchOnlineEvent;
                // The settings are sent on a new thread so the event's thread is not blocked. That
                // thread then sleeps six seconds before ending, and nothing in this class waits
                // for it.
                new Thread(() =>
                {

                    UAPClient.Instance.ModifyWiFiSettingsAP(wifiSetting);
                    Thread.Sleep(6000);
                }).Start();
            }
        }
        /// <summary>
        /// رخداد تغییر وضعیت بین اتصال دسنگاه نکسیو و تلفن همراه
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void Instance_ConnectionEvent(object source, WiFiConnectionStatusEvent e)
        {
            WiFiConnectionStatusModel connectionStatus = e.GetInfo();
            // Only the DeviceIsInState status is acted on; all other statuses from the connection
            // event are ignored.
            if (connectionStatus.Mode == WiFiConnectionStatusEnum.DeviceIsInState)
            {
                WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                string BSSID = wifiManager.ConnectionInfo.BSSID.Replace(":", "").ToLower();

                new Thread(() =>
                {
                    // DeviceModelChecker maps the reported product number to a category, type,
                    // default name and image. The record combines these with the versions, IP
                    // address and ID from the status, and takes the room from SmartJoin.
                    DeviceModel deviceModel = DeviceModelChecker.CheckDeviceModel(connectionStatus.ProductNumber, this);
                    device = new T_Device();
                    device.F_DeviceCategory = deviceModel.deviceCategory;
                    device.F_DeviceType = deviceModel.deviceType;
                    device.F_DeviceUID = connectionStatus.deviceID;
                    device.F_HardwareRevision = connectionStatus.HardwareRevision;
                    device.F_HardwareVersion = connectionStatus.HardwareVersion;
                    device.F_IPAddress = connectionStatus.IPAddress;
                    device.F_SoftwareVersion = connectionStatus.SoftwareVersion;
                    device.F_SoftwareRevision = connectionStatus.SoftwareRevision;
                    device.F_ProductCode = connectionStatus.ProductNumber.DeviceProductCode;
                    device.F_RoomID = SmartJoin.Instance.RoomID;
                    device.F_ImageFromResource = 1;
                    device.F_DeviceName = deviceModel.defaultName;
                    device.F_ImageResourceID = deviceModel.deviceImage;
                    // The device's place comes from StorageHelper.SetSpinnerItemSelected(null);
                    // its F_ID is stored on the device.
                    T_Place place = StorageHelper.SetSpinnerItemSelected(null);
                    device.F_PlaceID = place.F_ID;
                    // The device is answered before the found mark is drawn and before server
                    // registration begins.
                    UAPClient.Instance.AnswerConnectionStatus(connectionStatus.deviceID, connectionStatus.Mode);
                    RunOnUiThread(() =>
                    {
                        // This is the first of the three marks, "found". ImageViews may only be
                        // changed on the UI thread, so the change is posted with RunOnUiThread.
                        SetCheckSymbol(ivFound, true);

                    });
                    // Registration runs on a further thread. Its outcome arrives through
                    // ServerAddDeleteSmartDeviceEvent and is handled below. All four version
                    // values are sent as strings.
                    new Thread(() =>
                    {
                        APIClient.Instance.AddSmartDeviceToServer(mobile, device.F_DeviceUID,
                        device.F_ProductCode, device.F_HardwareVersion.ToString(),
                        device.F_HardwareRevision.ToString(), device.F_SoftwareVersion.ToString(), device.F_SoftwareRevision.ToString());
                    }).Start();

                }).Start();

            }
        }
        private void Instance_ServerAddDeleteSmartDeviceEvent(object source, ServerResponseEvent e)
        {
            // The stored Wi-Fi password is cleared as soon as any server answer arrives, whatever
            // the response code.
            SmartJoin.Instance.Password = "";
            ServerMessageModel serverMessage = e.GetInfo();
            // On success the registration mark turns blue and the device is saved with status
            // Successfull. Codes without a case fall through with no action.
            switch (serverMessage.ResponseCode)
            {
                case ServerResponseCode.AddDeviceSucessfully:
                    RunOnUiThread(() =>
                    {
                        SetCheckSymbol(ivRegister, true);

                    });
                    device.F_Extra11 = (int)ConnectionServerStatus.Successfull;
                    // DB_Device.AddOrUpdate reports whether the row was stored. Only when it was
                    // does the third mark turn blue and the flow move on.
                    if (DB_Device.AddOrUpdate(device))
                    {
                        RunOnUiThread(() =>
                        {
                            SetCheckSymbol(ivInitialize, true);

                        });
                        // Setting CheckDeviceAdd keeps the 1000 tick from opening the error
                        // screen. Jumping the counter to 980 lets the bar reach 100% in about two
                        // seconds, before the three-second wait below ends.
                        CheckDeviceAdd = true;
                        ProgressNo = 980;
                        new Thread(() =>
                        {
                            // The wait lets the bar and the marks finish showing. After it, the
                            // next screen is started: HomeActivity when ywayFlag is set, otherwise
                            // EditDeviceInfoActivity, which gets the stored device as compact JSON
                            // under DeviceInfo_Edit.
                            Thread.Sleep(3000);
                            if (ywayFlag)
                            {
                                Intent intent = new Intent(this, typeof(HomeActivity));
                                intent.SetFlags(ActivityFlags.ClearTop);
                                this.StartActivity(intent);
                            }
                            else
                            {
                                Intent intent = new Intent(this, typeof(EditDeviceInfoActivity));
                                intent.PutExtra("DeviceInfo_Edit", JsonConvert.SerializeObject(device, Newtonsoft.Json.Formatting.None));
                                intent.SetFlags(ActivityFlags.ClearTop);
                                this.StartActivity(intent);
                            }
                            // The join is cancelled and this instance finished only after the next
                            // screen has been started.
                            SmartJoin.Instance.CancelJoin();
                            this.Finish();
                        }).Start();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            SetCheckSymbol(ivInitialize, false);

                        });
                        // A storage failure shows a warning dialog. The dialog model is handed
                        // over through DBContext.SetObjectKeeper rather than the intent, and the
                        // result returns under AddDeviceError_MyWebViewClient.
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel();
                        dialog.F_DialogPosition = DialogPosition.centerDialog;
                        dialog.centerDialogType = CenterDialogType.Warning;
                        dialog.F_ButtonType = ButtonType.Ok;
                        dialog.F_Content = this.Resources.GetString(Resource.String.Error_storage);
                        DBContext.SetObjectKeeper(dialog);
                        this.StartActivityForResult(intent, (int)RequestCode.AddDeviceError_MyWebViewClient);
                    }
                    break;
                case ServerResponseCode.DeviceRegiteredByThisUser:
                    // No action here. The counter keeps running and, with CheckDeviceAdd still
                    // false, reaches 1000 and opens DeviceErrorActivity unless another server
                    // answer arrives first.
                    break;
                case ServerResponseCode.DeviceRegiteredByAnotherUser:
                    RunOnUiThread(() =>
                    {
                        // A device registered by another user gets a red registration mark, but
                        // the flow still saves it locally and continues exactly like the success
                        // case.
                        SetCheckSymbol(ivRegister, false);

                    });
                    // F_Extra11 records that server registration failed for this stored device.
                    device.F_Extra11 = (int)ConnectionServerStatus.Failed;
                    if (DB_Device.AddOrUpdate(device))
                    {
                        RunOnUiThread(() =>
                        {
                            SetCheckSymbol(ivInitialize, true);

                        });
                        CheckDeviceAdd = true;
                        ProgressNo = 980;
                        new Thread(() =>
                        {
                            Thread.Sleep(3000);
                            if (ywayFlag)
                            {
                                Intent intent = new Intent(this, typeof(HomeActivity));
                                intent.SetFlags(ActivityFlags.ClearTop);
                                this.StartActivity(intent);
                            }
                            else
                            {
                                Intent intent = new Intent(this, typeof(EditDeviceInfoActivity));
                                intent.PutExtra("DeviceInfo_Edit", JsonConvert.SerializeObject(device, Newtonsoft.Json.Formatting.None));
                                intent.SetFlags(ActivityFlags.ClearTop);
                                this.StartActivity(intent);
                            }
                            SmartJoin.Instance.CancelJoin();
                            this.Finish();
                        }).Start();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            SetCheckSymbol(ivInitialize, false);

                        });
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel();
                        dialog.F_DialogPosition = DialogPosition.centerDialog;
                        dialog.centerDialogType = CenterDialogType.Warning;
                        dialog.F_ButtonType = ButtonType.Ok;
                        dialog.F_Content = this.Resources.GetString(Resource.String.Error_storage);
                        DBContext.SetObjectKeeper(dialog);
                        this.StartActivityForResult(intent, (int)RequestCode.AddDeviceError_MyWebViewClient);
                    }
                    break;
            }
        }

        /// <summary>
        /// تغییر وضعیت نمایش دایره تیک زن مجاور هر مرحله از جفت سازی
        /// </summary>
        /// <param name="iv" که نمایش تیک است ></param>
        /// <param name="check" بودن وضعیت چک ></param>

        private void SetCheckSymbol(ImageView iv, bool check)
        {
            // Callers pass true for a blue animated check and false for a red one. Each call loads
            // a fresh drawable and starts its animation, and it must run on the UI thread.
            AnimatedVectorDrawable animatedVectorDrawable;
            if (check)
            {
                animatedVectorDrawable = (AnimatedVectorDrawable)GetDrawable(Resource.Drawable.blue_checkmark);
                iv.SetImageDrawable(animatedVectorDrawable);
                animatedVectorDrawable.Start();
            }
            else
            {
                AnimatedVectorDrawable animatedVectorDrawable2 = (AnimatedVectorDrawable)GetDrawable(Resource.Drawable.red_checkmark);
                iv.SetImageDrawable(animatedVectorDrawable2);
                animatedVectorDrawable2.Start();
            }
        }
        /// <summary>
        /// تغییر نمایش صفحه بر اساس تارگت
        /// </summary>
        /// <param name="source"></param>
        private void ChangeViewByTarget(string source)
        {
            AssetManager assetManager = Assets;
            // Each stage sets which panels are visible and loads its page. Pages are built by
            // placing a fragment into layout/main_layout.html, replacing its marker comments for
            // body, font CSS, page CSS and script; a marker that is missing from the template
            // leaves the page unchanged.
            switch (source)
            {
                #region بازنشانی تجهیزات
                // Reset instructions come from the selected device type: Persian for "fa", Arabic
                // for "ar", and English with the _en stylesheet for any other language. When the
                // chosen body is null or empty nothing is loaded, so PageFinish stays unset and
                // Confirm has no matching case.
                case "GridDevice":
                    llProgress.Visibility = ViewStates.Gone;
                    tvLink.Visibility = ViewStates.Gone;
                    // The third argument is the label of this page. OnClick expects "Finish
                    // Loading Reset Device" back for it.
                    myWebViewClient = new MyWebClient(wv, this, "Reset Device");
                    myWebViewClient.finisLoadurlEvent += MyWebViewClient_finisLoadurlEvent;
                    deviceType = DB_DeviceType.DeviceTypeInfo(SmartJoin.Instance.SelectedType);
                    if (StorageHelper.GetLanguage() == "fa")
                    {
                        if (!string.IsNullOrEmpty(deviceType.F_InstructionBody))
                        {
                            body = deviceType.F_InstructionBody;
                            using (StreamReader streamReader = new StreamReader(assetManager.Open("layout/main_layout.html")))
                            {
                                htmlView = streamReader.ReadToEnd();
                            }
                            htmlView = htmlView.Replace("<!--body-->", body);
                            htmlView = htmlView.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--css-->", " <link href=\"file:///android_asset/css/reset_device_style.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/reset_device_script.js\"></script>");
                            myWebViewClient.LoadHtml(htmlView);
                        }
                    }
                    else if (StorageHelper.GetLanguage() == "ar")
                    {
                        if (!string.IsNullOrEmpty(deviceType.F_InstructionBodyAR))
                        {
                            body = deviceType.F_InstructionBodyAR;
                            using (StreamReader streamReader = new StreamReader(assetManager.Open("layout/main_layout.html")))
                            {
                                htmlView = streamReader.ReadToEnd();
                            }
                            htmlView = htmlView.Replace("<!--body-->", body);
                            htmlView = htmlView.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--css-->", " <link href=\"file:///android_asset/css/reset_device_style.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/reset_device_script.js\"></script>");
                            myWebViewClient.LoadHtml(htmlView);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(deviceType.F_InstructionBodyEN))
                        {
                            body = deviceType.F_InstructionBodyEN;
                            using (StreamReader streamReader = new StreamReader(assetManager.Open("layout/main_layout.html")))
                            {
                                htmlView = streamReader.ReadToEnd();
                            }
                            htmlView = htmlView.Replace("<!--body-->", body);
                            htmlView = htmlView.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--css-->", " <link href=\"file:///android_asset/css/reset_device_style_en.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/reset_device_script.js\"></script>");
                            myWebViewClient.LoadHtml(htmlView);
                        }
                    }
                    break;
                #endregion

                #region پیدا کردن وای فای و اتصال به آن
                // The Wi-Fi check page takes its body from an asset file chosen by language, not
                // from the database. Persian and Arabic share wifi_style.css; every other language
                // uses wifi_style_en.css.
                case "ConfirmIndicatorBlinkButton":
                    llProgress.Visibility = ViewStates.Gone;
                    tvLink.Visibility = ViewStates.Gone;
                    string fileName;
                    string style;
                    if (StorageHelper.GetLanguage() == "fa")
                    {
                        fileName = "layout/wifi_layout.html";
                        style = "wifi_style.css";
                    }
                    else if (StorageHelper.GetLanguage() == "ar")
                    {
                        fileName = "layout/wifi_layout_ar.html";
                        style = "wifi_style.css";
                    }
                    else
                    {
                        fileName = "layout/wifi_layout_en.html";
                        style = "wifi_style_en.css";
                    }
                    // When this page reports "Finish Loading Wifi Check",
                    // MyWebViewClient_finisLoadurlEvent calls WifiSettings to fill in the network
                    // name.
                    myWebViewClient = new MyWebClient(wv, this, "Wifi Check");
                    myWebViewClient.finisLoadurlEvent += MyWebViewClient_finisLoadurlEvent;
                    using (StreamReader streamReader = new StreamReader(assetManager.Open(fileName)))
                    {
                        this.body = streamReader.ReadToEnd();

                    }
                    using (StreamReader streamReader = new StreamReader(assetManager.Open("layout/main_layout.html")))
                    {
                        htmlView = streamReader.ReadToEnd();
                    }
                    htmlView = htmlView.Replace("<!--body-->", body);
                    htmlView = htmlView.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
                    htmlView = htmlView.Replace("<!--css-->", " <link href=\"file:///android_asset/css/" + style + "\" rel=\"stylesheet\" />");
                    htmlView = htmlView.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/wifi_script.js\"></script>");
                    myWebViewClient.LoadHtml(htmlView);
                    break;
                #endregion

                #region درگیر فرایند جفت سازی
                // In the progress stage the WebView panel is hidden and the progress panel shown.
                case "DeviceInitializeProgress":
                    rlWebView.Visibility = ViewStates.Gone;
                    llProgress.Visibility = ViewStates.Visible;
                    tvLink.Visibility = ViewStates.Gone;
                    // The ring width is 5 scaled by the screen density; for example, a density of
                    // 3.0 gives 15.
                    progress.setProgressWidth((int)(5 * StorageHelper.GetScreenDensity()));
                    // EZ mode starts SmartConfig pairing through SmartJoin. Any other mode,
                    // including none, takes the AP path and searches for a device hotspot. The
                    // timer starts in both cases.
                    if (mode == "EZ")
                    {
                        SmartJoin.Instance.DeviceSmartJoinType = SmartJoinType.SmartConfig;
                        SmartJoin.Instance.StartPairing(this);
                    }
                    else
                    {
                        SmartJoin.Instance.DeviceSmartJoinType = SmartJoinType.ApConfig;
                        HotspotJoin();
                    }
                    StartTimer();
                    break;
                #endregion

                #region اتصال به هات اسپات دستگاه
                // Hotspot instructions use the device type's AP bodies and the _ap script, with
                // the same language choice and empty-body rule as the reset stage. tvLink keeps
                // its layout visibility here.
                case "ConnectMobileToDeviceHotspot":
                    llProgress.Visibility = ViewStates.Gone;
                    deviceType = DB_DeviceType.DeviceTypeInfo(SmartJoin.Instance.SelectedType);
                    myWebViewClient = new MyWebClient(wv, this, "Connect Mobile To Device Hotspot");
                    myWebViewClient.finisLoadurlEvent += MyWebViewClient_finisLoadurlEvent;
                    if (StorageHelper.GetLanguage() == "fa")
                    {
                        if (!string.IsNullOrEmpty(deviceType.F_APInstructionBody))
                        {
                            body = deviceType.F_APInstructionBody;
                            using (StreamReader streamReader = new StreamReader(assetManager.Open("layout/main_layout.html")))
                            {
                                htmlView = streamReader.ReadToEnd();
                            }
                            htmlView = htmlView.Replace("<!--body-->", body);
                            htmlView = htmlView.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--css-->", " <link href=\"file:///android_asset/css/reset_device_style.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/reset_device_script_ap.js\"></script>");
                            myWebViewClient.LoadHtml(htmlView);
                        }
                    }
                    else if (StorageHelper.GetLanguage() == "ar")
                    {
                        if (!string.IsNullOrEmpty(deviceType.F_APInstructionBodyAR))
                        {
                            body = deviceType.F_APInstructionBodyAR;
                            using (StreamReader streamReader = new StreamReader(assetManager.Open("layout/main_layout.html")))
                            {
                                htmlView = streamReader.ReadToEnd();
                            }
                            htmlView = htmlView.Replace("<!--body-->", body);
                            htmlView = htmlView.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--css-->", " <link href=\"file:///android_asset/css/reset_device_style.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/reset_device_script_ap.js\"></script>");
                            myWebViewClient.LoadHtml(htmlView);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(deviceType.F_APInstructionBodyEN))
                        {
                            body = deviceType.F_APInstructionBodyEN;
                            using (StreamReader streamReader = new StreamReader(assetManager.Open("layout/main_layout.html")))
                            {
                                htmlView = streamReader.ReadToEnd();
                            }
                            htmlView = htmlView.Replace("<!--body-->", body);
                            htmlView = htmlView.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--css-->", " <link href=\"file:///android_asset/css/reset_device_style_en.css\" rel=\"stylesheet\" />");
                            htmlView = htmlView.Replace("<!--script-->", "<script src=\"file:///android_asset/js_script/reset_device_script_ap.js\"></script>");
                            myWebViewClient.LoadHtml(htmlView);
                        }
                    }
                    break;
                #endregion

                #region راهنمای بلوتوث
                // The AP help page comes from an asset file chosen by language. No script marker
                // is replaced for this page, so the template's script marker stays in it.
                case "ApMode":
                    llProgress.Visibility = ViewStates.Gone;
                    tvLink.Visibility = ViewStates.Gone;
                    myWebViewClient = new MyWebClient(wv, this, "ApMode");
                    myWebViewClient.finisLoadurlEvent += MyWebViewClient_finisLoadurlEvent;
                    string fileName2;
                    string style2;
                    if (StorageHelper.GetLanguage() == "ar")
                    {
                        fileName2 = "layout/apmode_help_ar.html";
                        style2 = "apmode_help.css";
                    }
                    else if (StorageHelper.GetLanguage() == "fa")
                    {
                        fileName2 = "layout/apmode_help.html";
                        style2 = "apmode_help.css";
                    }
                    else
                    {
                        fileName2 = "layout/apmode_help_en.html";
                        style2 = "apmode_help_en.css";
                    }
                    using (StreamReader streamReader = new StreamReader(assetManager.Open(fileName2)))
                    {
                        body = streamReader.ReadToEnd();

                    }
                    using (StreamReader streamReader = new StreamReader(assetManager.Open("layout/main_layout.html")))
                    {
                        htmlView = streamReader.ReadToEnd();
                    }
                    htmlView = htmlView.Replace("<!--body-->", body);
                    htmlView = htmlView.Replace("<!--fontCss-->", " <link href=\"file:///android_asset/css/fontStyle.css\" rel=\"stylesheet\" />");
                    htmlView = htmlView.Replace("<!--css-->", " <link href=\"file:///android_asset/css/" + style2 + "\" rel=\"stylesheet\" />");
                    myWebViewClient.LoadHtml(htmlView);
                    break;
                    #endregion
            }


        }
        /// <summary>
        /// بهینه سازی سیستم برای اتصال به هات اسپات
        /// </summary>

        public void HotspotJoin()
        {
            // The search runs on its own thread. The handler is attached before
            // SearchForDeviceInApMode starts, so an early answer still reaches
            // Instance_SearchOnlineEvent.
            new Thread(() =>
            {
                UAPClient.Instance.SearchOnlineEvent += Instance_SearchOnlineEvent;
                UAPClient.Instance.SearchForDeviceInApMode();
            }).Start();
        }

        public void LanguageError()
        {
            // The work is posted to the UI thread, so LanguageError may be called from any thread.
            // The flag makes OnPause stop the timer. If the dialog is cancelled, OnActivityResult
            // opens the system language settings.
            RunOnUiThread(() =>
            {
                LanguageErrorCall = true;
                Intent intent = new Intent(this, typeof(DialogActivity));
                DialogModel dialog = new DialogModel();
                dialog.F_DialogPosition = DialogPosition.centerDialog;
                dialog.F_ButtonType = ButtonType.Ok;
                dialog.F_Content = this.Resources.GetString(Resource.String.LanguageIsNotSupport);
                dialog.F_FloatingMode = true;
                DBContext.SetObjectKeeper(dialog);
                this.StartActivityForResult(intent, (int)RequestCode.DeviceActivtiy_LanguageError);
            });
        }
        /// <summary>
        /// تنظیم شروع زمان نمایش پروسه جفت سازی و نمایش مجاور ان
        /// </summary>

        private void StartTimer()
        {
            // A System.Timers.Timer raises Elapsed on a pool thread every 100 ms, and each tick
            // posts the UI update. At one step per tick, 1000 steps take roughly 100 seconds.
            time = new System.Timers.Timer();
            time.Interval = 100;
            time.Elapsed += Time_Elapsed;
            time.Start();
        }
        /// <summary>
        /// اپدیت نمایش بر اساس زمان نمایش جفت سازی
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Time_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Once the counter passes 1000, the next tick stops the timer. Because the increment
            // happens inside the posted action, ticks queued before that action runs can see the
            // same value.
            if (ProgressNo <= 1000)
            {
                RunOnUiThread(() =>
                {
                    progress.setProgress(ProgressNo);
                    // Integer division gives whole percent; for example, a counter of 537 shows
                    // 53%.
                    tvProgressNO.Text = (ProgressNo / 10).ToString() + "%";
                    switch (ProgressNo)
                    {
                        // At 600, which is 60%, the hidden left icon reappears so the user can
                        // leave the pairing.
                        case 600:
                            toolbar.IconVisiblity(toolbar.tvLeft, true);
                            break;
                        // At 1000 without a stored device, the activity finishes, clears the
                        // password and opens DeviceErrorActivity. With a stored device nothing
                        // happens here, because the success thread leaves the screen.
                        case 1000:
                            if (!CheckDeviceAdd)
                            {
                                this.Finish();
                                SmartJoin.Instance.Password = "";
                                Intent intent = new Intent(this, typeof(DeviceErrorActivity));
                                this.StartActivity(intent);
                            }
                            break;
                    }
                    ProgressNo++;


                });
            }
            else
                time.Stop();
        }
        private void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            // The page label is stored for OnClick and OnRestart. Only the Wi-Fi check page needs
            // work as soon as it has loaded.
            PageFinish = e.GetInfo();

            switch (PageFinish)
            {
                case "Finish Loading Wifi Check":
                    WifiSettings();
                    break;
            }

        }

        /// <summary>
        ///بررسی وضیت وای فای و اتصال به آن
        /// </summary>
        private void WifiSettings()
        {
            // There are three outcomes. On Wi-Fi, the SSID is stored in SmartJoin and shown in the
            // page. On mobile data or with no active network, a dialog offers to open the Wi-Fi
            // settings and the page's name is cleared. Any other network type does nothing.
            ConnectivityManager connectivityManager = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);

            var active = connectivityManager.ActiveNetworkInfo;
            if (active != null)
            {
                if (active.Type == ConnectivityType.Wifi)
                {

                    WifiManager manager = (WifiManager)this.GetSystemService(Context.WifiService);
                    WifiInfo wifiInfo = manager.ConnectionInfo;
                    // The SSID often comes back wrapped in double quotes. They are stripped when
                    // present, so "\"Home\"" is stored as Home; shorter or unquoted values are
                    // kept as they are.
                    SmartJoin.Instance.SSID = wifiInfo.SSID != null && wifiInfo.SSID.Length >= 2 && wifiInfo.SSID.StartsWith("\"") && wifiInfo.SSID.EndsWith("\"") ? wifiInfo.SSID.Substring(1, wifiInfo.SSID.Length - 2) : wifiInfo.SSID;
                    // The name is passed as a JSON string literal, so quotes or backslashes in an
                    // SSID cannot break the script call. For example, Home becomes
                    // SetWifiName("Home").
                    myWebViewClient.Jsfunction("SetWifiName(" + WifiNameLiteral(SmartJoin.Instance.SSID) + ")");
                }
                else if (active.Type == ConnectivityType.Mobile)
                {

                    Intent intent = new Intent(this, typeof(DialogActivity));
                    DialogModel dialog = new DialogModel();
                    dialog.F_DialogPosition = DialogPosition.centerDialog;
                    dialog.F_ButtonType = ButtonType.GotoConnect_Disagree;
                    dialog.F_Content = this.Resources.GetString(Resource.String.NetworkConnectionIsNotWifi);
                    dialog.F_FloatingMode = true;
                    DBContext.SetObjectKeeper(dialog);
                    // A Result.Ok from this dialog opens the system Wi-Fi settings (see
                    // OnActivityResult), and OnRestart rechecks the network when the user returns.
                    this.StartActivityForResult(intent, (int)RequestCode.DeviceActivity_WifiCheck);
                    myWebViewClient.Jsfunction("SetWifiName('')");
                }
            }
            else
            {
                Intent intent = new Intent(this, typeof(DialogActivity));
                DialogModel dialog = new DialogModel();
                dialog.F_DialogPosition = DialogPosition.centerDialog;
                dialog.F_ButtonType = ButtonType.GotoConnect_Disagree;
                dialog.F_Content = this.Resources.GetString(Resource.String.NetworkConnectionIsNotWifi);
                dialog.F_FloatingMode = true;
                DBContext.SetObjectKeeper(dialog);
                this.StartActivityForResult(intent, (int)RequestCode.DeviceActivity_WifiCheck);
                myWebViewClient.Jsfunction("SetWifiName('')");
            }
        }
        /// <summary>
        /// Strips one pair of surrounding double quotes, then lets JsonConvert.ToString quote and
        /// escape the rest. This makes the value fit as a single argument inside a JavaScript call.
        /// </summary>
        private static string WifiNameLiteral(string ssid)
        {
            if (ssid != null && ssid.Length >= 2 && ssid.StartsWith("\"") && ssid.EndsWith("\""))
                ssid = ssid.Substring(1, ssid.Length - 2);
            return JsonConvert.ToString(ssid);
        }
        private void Listeners()
        {
            btnConfirm.SetOnClickListener(this);
            tvLink.SetOnClickListener(this);
        }
        private void FindView()
        {
            tvProgressNO = FindViewById<TextView>(Resource.Id.tvProgressNO);
            btnConfirm = FindViewById<Button>(Resource.Id.btnConfirm);
            wv = FindViewById<WebView>(Resource.Id.wvInstructionStep);
            llProgress = FindViewById<LinearLayout>(Resource.Id.llProgress);
            progress = FindViewById<CircularRoundProgress>(Resource.Id.progress);
            ivFound = FindViewById<ImageView>(Resource.Id.ivFound);
            ivRegister = FindViewById<ImageView>(Resource.Id.ivRegister);
            ivInitialize = FindViewById<ImageView>(Resource.Id.ivInitialize);
            tvLink = FindViewById<TextView>(Resource.Id.tvLink);
            llFooter = FindViewById<LinearLayout>(Resource.Id.llFooter);
            rlWebView = FindViewById<RelativeLayout>(Resource.Id.rlWebView);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            // The toolbar built in OnCreate is placed into the toolbar container here.
            llToolbar.AddView(toolbar);

        }
        #region OnClick
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                #region btnConfirm
                case Resource.Id.btnConfirm:
                    // Confirm acts on the last page that finished loading. Most pages finish this
                    // instance and start a new DeviceActivity with the next stage name.
                    switch (PageFinish)
                    {
                        #region Reset Device
                        case "Finish Loading Reset Device":
                            // Reset instructions lead to the progress stage in EZ mode.
                            this.Finish();
                            Intent intent1 = new Intent(this, typeof(DeviceActivity));
                            intent1.PutExtra("DeviceActivityCalled", "DeviceInitializeProgress");
                            intent1.PutExtra("Mode", "EZ");
                            this.StartActivity(intent1);
                            break;
                        #endregion

                        #region Wifi Checking
                        case "Finish Loading Wifi Check":
                            // The Wi-Fi page validates its own input in script. The current join
                            // type's name is passed as a quoted argument.
                            myWebViewClient.Jsfunction("CheckValidation('" + SmartJoin.Instance.DeviceSmartJoinType.ToString() + "')");
                            break;
                        #endregion

                        #region ConnectMobileToDeviceHotspot
                        case "Finish Loading Connect Mobile To Device Hotspot":
                            // Hotspot instructions lead to the AP help page.
                            this.Finish();
                            Intent intent2 = new Intent(this, typeof(DeviceActivity));
                            intent2.PutExtra("DeviceActivityCalled", "ApMode");
                            this.StartActivity(intent2);
                            break;
                        #endregion

                        #region Ap Mode
                        case "Finish Loading ApMode":
                            // The branch follows the text OnRestart last put on the button. OK
                            // starts the progress stage in AP mode, and ChangeWifiSetting opens
                            // the system Wi-Fi settings; any other text does nothing.
                            if (btnConfirm.Text == this.Resources.GetString(Resource.String.OK))
                            {
                                this.Finish();
                                Intent intent3 = new Intent(this, typeof(DeviceActivity));
                                intent3.PutExtra("Mode", "AP");
                                intent3.PutExtra("DeviceActivityCalled", "DeviceInitializeProgress");
                                this.StartActivity(intent3);
                            }
                            else if (btnConfirm.Text == this.Resources.GetString(Resource.String.ChangeWifiSetting))
                            {
                                this.StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
                            }
                            break;
                            #endregion
                    }
                    break;
                #endregion
                #region tvLink
                case Resource.Id.tvLink:
                    // tvLink starts the progress stage without a Mode extra. mode is therefore
                    // null and ChangeViewByTarget takes the hotspot path.
                    Intent intent = new Intent(this, typeof(DeviceActivity));
                    intent.PutExtra("DeviceActivityCalled", "DeviceInitializeProgress");
                    this.StartActivity(intent);
                    break;
                    #endregion
            }
        }
        #endregion
        protected override void OnRestart()
        {

            // Runs when the user comes back to this activity, for example from the system Wi-Fi
            // settings. It refreshes the state of the two pages that depend on the current
            // network.
            switch (PageFinish)
            {

                case "Finish Loading Wifi Check":
                    WifiSettings();
                    break;

                case "Finish Loading ApMode":
                    ConnectivityManager connectivity = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
                    var activeNetwork = connectivity.ActiveNetworkInfo;
                    if (activeNetwork != null)
                    {
                        WifiManager manager = (WifiManager)this.GetSystemService(Context.WifiService);
                        WifiInfo wifiInfo = manager.ConnectionInfo;
                        // The button reads OK only when the connected SSID contains "Ralronia". With
                        // no network or any other SSID, it asks the user to change Wi-Fi.
                        if (wifiInfo.SSID.Contains("Ralronia"))
                        {
                            btnConfirm.Text = this.Resources.GetString(Resource.String.OK);
                            // This break leaves the switch and skips the fallback text below.
                            break;
                        }
                    }
                    btnConfirm.Text = this.Resources.GetString(Resource.String.ChangeWifiSetting);
                    break;
            }
            base.OnRestart();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The timer exists only in the progress stage. Stopping it here ends the ticks that
            // would otherwise keep touching this activity's views.
            if (time != null)
                time.Stop();
        }
        /// <summary>
        /// فعال سازی رخداد ها پس از شروع فعالیت جفت سازی
        /// </summary>

        protected override void OnStart()
        {
            base.OnStart();
            // Handlers are attached only while a progress-stage instance is started, and OnStop
            // removes them again. A stopped instance therefore receives no device or server
            // events.
            if (clickSource == "DeviceInitializeProgress")
                EventCreator();
        }
        /// <summary>
        /// معدوم سازی رخداد بعد از رسیدن به حالت استاپ
        /// </summary>

        protected override void OnStop()
        {
            base.OnStop();
            if (clickSource == "DeviceInitializeProgress")
                EventDisposer();
        }
        /// <summary>
        /// مدیریت توقف پروسه بعد توقف
        /// </summary>

        protected override void OnPause()
        {
            base.OnPause();
            // Only the language-error case stops the timer on pause. Otherwise the pairing
            // progress keeps counting while another activity, such as a dialog, is in front.
            if (LanguageErrorCall)
                time.Stop();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {

            base.OnActivityResult(requestCode, resultCode, data);
            // The integer code is cast back to RequestCode; codes without a case below are
            // ignored.
            RequestCode result = (RequestCode)requestCode;
            switch (result)
            {
                #region LanguageErrorAlert
                case RequestCode.DeviceActivtiy_LanguageError:
                    // Cancelling the language dialog opens the system language settings by
                    // explicit component name. Its result returns as DeviceActivity_SendLanguge,
                    // which has no case here.
                    if (resultCode == Result.Canceled)
                    {
                        Intent intent = new Intent("android.intent.action.MAIN");
                        intent.SetClassName("com.android.settings", "com.android.settings.LanguageSettings");
                        StartActivityForResult(intent, (int)RequestCode.DeviceActivity_SendLanguge);

                    }
                    break;
                #endregion
                #region Wifi Check
                case RequestCode.DeviceActivity_WifiCheck:
                    // Ok from the dialog shown by WifiSettings opens the system Wi-Fi settings,
                    // and OnRestart refreshes the SSID on return.
                    if (resultCode == Result.Ok)
                    {
                        StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
                    }
                    break;
                #endregion

                #region WifiPass
                case RequestCode.DeviceActivity_WifiPassEmpty:
                    DialogModel dialog = DBContext.GetObjectKeeper<DialogModel>();
                    // Ok restarts the flow at the reset instructions stage (GridDevice).
                    if (resultCode == Result.Ok)
                    {
                        Finish();
                        Intent intent = new Intent(this, typeof(DeviceActivity));
                        intent.PutExtra("DeviceActivityCalled", "GridDevice");
                        this.StartActivity(intent);
                    }
                    break;
                #endregion
                #region Close Progress Alert
                case RequestCode.DeviceActivity_CloseProgressPage:
                    // Ok from the exit confirmation opened by leftIconClicked clears the password,
                    // cancels the join and returns to AddDeviceActivity, clearing the activities
                    // above it.
                    if (resultCode == Result.Ok)
                    {
                        SmartJoin.Instance.Password = "";
                        SmartJoin.Instance.CancelJoin();
                        Intent intent = new Intent(this, typeof(AddDeviceActivity));
                        intent.SetFlags(ActivityFlags.ClearTop);
                        this.StartActivity(intent);
                    }

                    break;
                #endregion
                case RequestCode.AddDeviceError_DeviceActivtiy:
                    // Finishes this instance and opens the edit screen with the device serialized
                    // as JSON.
                    Finish();
                    Intent intent2 = new Intent(this, typeof(EditDeviceInfoActivity));
                    intent2.PutExtra("DeviceInfo_Edit", JsonConvert.SerializeObject(device));
                    this.StartActivity(intent2);
                    break;
                case RequestCode.ChangeLanguage_deviceActivtiy:
                    // Returns to HomeActivity as a new task, clearing the activities above it.
                    Intent intent4 = new Intent(this, typeof(HomeActivity));
                    intent4.AddFlags(ActivityFlags.ClearTop |
                        ActivityFlags.NewTask);
                    this.StartActivity(intent4);
                    break;
            }
        }

        public void leftIconClicked()
        {
            // rlWebView is hidden only in the progress stage, so there the left icon asks for
            // confirmation first. On the instruction pages it simply finishes.
            if (rlWebView.Visibility == ViewStates.Gone)
            {
                Intent dialog = new Intent(this, typeof(DialogActivity));
                DialogModel dialogModel = new DialogModel();
                dialogModel.F_DialogPosition = DialogPosition.centerDialog;
                dialogModel.F_ButtonType = ButtonType.Yes_No;
                dialogModel.F_Content = this.Resources.GetString(Resource.String.exit_pairingDevice);
                dialogModel.F_FloatingMode = true;
                DBContext.SetObjectKeeper(dialogModel);
                // The dialog result comes back as DeviceActivity_CloseProgressPage.
                this.StartActivityForResult(dialog, (int)RequestCode.DeviceActivity_CloseProgressPage);
            }
            else
            {
                this.Finish();
            }
        }

        public void rightIconClicked()
        {
            // The right icon jumps to the hotspot instructions stage.
            this.Finish();
            Intent intent = new Intent(this, typeof(DeviceActivity));
            intent.PutExtra("DeviceActivityCalled", "ConnectMobileToDeviceHotspot");
            this.StartActivity(intent);
        }
        public override void OnBackPressed()
        {
            // Back is ignored on every stage. The toolbar icons and the flow's own navigation are
            // the only ways to leave this screen.
            return;
        }

        public void rightIcon2Clicked()
        {

        }
    }

}
