/*
 * Shows and changes a device's Ywave setting, lists the devices found on the network that device
 * shares, and shows which network the device itself is joined to. Startup runs OnCreate, then
 * Init, then an optional share-list API call, then CheckDeviceYWay, which sends a read request on
 * a worker thread. Replies come back later through Instance_DeviceNetworkSettingResponseEvent, a
 * single handler that picks its branch by reply mode and by fields stored from earlier replies
 * (SSID, BSSID, Password, ywayList, ywayconnectedssid). The switch writes the new state and then
 * reads it again. The add-device link passes the stored credentials to SmartJoin. Event
 * subscriptions are made in OnCreate and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;
using static Android.Widget.CompoundButton;
using Xamarin.Essentials;
using Android;
using static JalsaNor.Helpers.NordaDor;
using static MelsaLix.Models.PropertyModel.NetworkSettingModel;
using Android.Util;
using Newtonsoft.Json;
using MelsaLix.Models.APIModel;
using System.Text.RegularExpressions;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using System.Text;
using Java.Util;
using Android.Support.V4.View;
using static MelsaLix.Models.DbModel.T_Scene;
using Android.Animation;
using Android.Support.V4.App;
using Newtonsoft.Json.Linq;

namespace JalsaNor.Controller
{
    /// <summary>
    /// The activity is locked to portrait, and because orientation is listed in
    /// ConfigurationChanges, a rotation does not recreate the activity or repeat OnCreate.
    /// </summary>
    [Activity(Label = "DeviceYwaySettingActivity", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DeviceYwaySettingActivity : BaseActivity, View.IOnClickListener, CompoundButton.IOnCheckedChangeListener, CustomToolbar.IOnToolbarClick
    {
        /// <summary>
        /// The device-list container is filled at run time with one CustomYwayDevice view per
        /// device found on the shared network.
        /// </summary>
        LinearLayout llToolbar, llYwayStateOff, llYwayDeviceList, llLoader, llywaySupport;

        ImageView ivDeviceImage, ivWifi;
        TextView tvName, tvAccessPoint, tvConnetedDeviceCount, tvAddingYwayDevice, tvYwayList;
        Switch sYwayState;

        TypefaceUtil typeface;
        CustomToolbar toolbar;
        CustomLoader loader;
        T_Device device;

        /// <summary>
        /// Devices already shown in llYwayDeviceList, checked by F_DeviceUID so a repeated WiFi
        /// reply for the same device does not add a second row; cleared each time an enabled Ywave
        /// reply is handled.
        /// </summary>
        List<T_Device> ywayList = new List<T_Device>();
        /// <summary>
        /// SSID, Password and BSSID hold the shared network's credentials from the last enabled
        /// Ywave reply; they stay empty until then, and OnClick refuses to start adding a device
        /// while any is 4 characters or shorter.
        /// </summary>
        string SSID = "";
        string Password = "";
        string BSSID = "";

        /// <summary>
        /// SSID the device itself is joined to. It is empty until the device's WiFi reply arrives,
        /// and CheckDeviceYWay resets it so the first Ywave branch of the response handler can run
        /// again.
        /// </summary>
        string ywayconnectedssid = "";
        /// <summary>
        /// State to write in ChangeYWay, set by OnCheckedChanged; the response handler also sets it
        /// to match the device's reported state.
        /// </summary>
        bool YwaveStatus;

        /// <summary>
        /// The listener wiring and event subscription come before Init because Init can get an API
        /// or UAP reply, and replies are only handled once the handlers are subscribed.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_device_yway_setting);
            FindView();
            Listener();
            SetEvent();
            typeface = new TypefaceUtil(this);
            typeface.setFontTest(false);
            Init();
        }
        private void SetEvent()
        {
            // Both clients are shared singletons, so these handlers stay subscribed until
            // DismissEvent runs in OnDestroy.
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceNetworkSettingResponseEvent += Instance_DeviceNetworkSettingResponseEvent;
        }
        private void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceNetworkSettingResponseEvent -= Instance_DeviceNetworkSettingResponseEvent;
        }

        /// <summary>
        /// Callback for the share-list request sent from Init; only success goes on to read the
        /// Ywave setting, the two listed failures show an error, and any other response code is
        /// ignored and leaves the loader showing.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            var res = e.GetInfo();
            switch (res.ResponseCode)
            {
                case ServerResponseCode.OperationSuccessfull:
                    CheckDeviceYWay();
                    break;
                case ServerResponseCode.Not_Owner:
                    loader.HideLoaderOrError();
                    loader.ShowError(ErrorType.NoOwner);
                    break;
                case ServerResponseCode.Not_Found:
                    loader.HideLoaderOrError();
                    loader.ShowError(ErrorType.DevicNotResponse);
                    break;
            }
        }
        /// <summary>
        /// Looks up the device from the "DeviceUID" intent extra and fills the header, then starts
        /// the Ywave read, with or without the share-list check first.
        /// </summary>
        private void Init()
        {
            loader.ShowLoader();
            device = DB_Device.DeviceInfo(Intent.GetStringExtra("DeviceUID"));
            tvName.Text = device.F_DeviceName;
            // An F_ImageFromResource of 1 means the image is a named resource; any other value
            // decodes F_ImageBlob as a bitmap.
            if (device.F_ImageFromResource == 1)
            {
                ivDeviceImage.SetImageResource(GetResourceIDByName.GetResource(device.F_ImageResourceID));
            }
            else
            {
                ivDeviceImage.SetImageBitmap(BitmapFactory.DecodeByteArray(device.F_ImageBlob, 0,
                    device.F_ImageBlob.Length));
            }
            ivWifi.SetImageDrawable(new CustomWifi(device.F_Extra12, ivWifi.LayoutParameters.Width));
            // Any value other than -1 in F_Extra11 sends the share-list request first, and
            // CheckDeviceYWay then runs from its success callback; -1 skips that request.
            if (device.F_Extra11 != -1)
            {
                APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
            }
            else
            {
                CheckDeviceYWay();
            }
        }

        /// <summary>
        /// Sends a Ywave read request on a new thread so the blocking UAP call stays off the UI
        /// thread. The answer is not returned here; it arrives through
        /// Instance_DeviceNetworkSettingResponseEvent.
        /// </summary>
        private void CheckDeviceYWay()
        {
            Thread thread = new Thread(() =>
            {
                ywayconnectedssid = "";
                var setting = new NetworkSettingModel
                {
                    deviceID = device.F_DeviceUID,
                    Mode = NetworkSettingModel.NetworkSettingMode.Ywave,
                    TypeOfSetting = NetworkSettingModel.NetworkTypeOfSetting.read
                };

                // Only a return of 1 counts as sent; any other value shows the no-response error
                // straight away.
                var res = UAPClient.Instance.ReadWiFiSettings(setting);
                if (res != 1)
                {
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(ErrorType.DevicNotResponse);
                    });
                }
            });
            thread.Start();
        }

        /// <summary>
        /// Runs on whatever thread raises the event, so every view change is posted with
        /// RunOnUiThread. The four if blocks are checked one after another, not as else-if, so a
        /// single reply can match more than one of them.
        /// </summary>
        private void Instance_DeviceNetworkSettingResponseEvent(object source, NetworkSettingEvent e)
        {
            var setting = e.GetInfo();
            // Handles the first Ywave reply for this device after a read. The empty
            // ywayconnectedssid check and the case-insensitive UID match keep out replies from
            // other devices and replies that come after the device's own WiFi reply.
            if (setting.Mode == NetworkSettingMode.Ywave && string.IsNullOrEmpty(ywayconnectedssid) && setting.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                loader.HideLoaderOrError();
                if (setting.YwaveSupported == true)
                {
                   
                    RunOnUiThread(() =>
                        {
                            // The listener is removed before Checked is set in code, so the change
                            // does not call OnCheckedChanged and start a new ChangeYWay write; it
                            // is attached again once the views are updated.
                            sYwayState.SetOnCheckedChangeListener(null);
                            if (setting.YwaveEnabled)
                            {
                                YwaveStatus = true;

                                sYwayState.Checked = true;
                                llYwayStateOff.Visibility = ViewStates.Visible;
                                SSID = setting.YwaveSSID;
                                BSSID = setting.YwaveBSSID;
                                Password = setting.YwavePassword;
                                tvConnetedDeviceCount.Text = setting.YwaveConnectedUserCount.ToString();
                                // Clearing both the views and ywayList together lets a refresh
                                // list the joined devices again from nothing.
                                llYwayDeviceList.RemoveAllViews();
                                ywayList.Clear();
                                tvYwayList.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                YwaveStatus = false;
                                llYwayStateOff.Visibility = ViewStates.Gone;
                                tvConnetedDeviceCount.Text = "0";
                            }
                            sYwayState.SetOnCheckedChangeListener(this);

                        });
                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        // A device that reports no Ywave support gets the whole Ywave section
                        // hidden.
                        llywaySupport.Visibility = ViewStates.Gone;
                    });
                }
                // The search runs whether or not Ywave is supported; its WiFi-mode replies are
                // handled by the WiFi branches further down.
                Thread thread = new Thread(() =>
                {
                    UAPClient.Instance.SearchForDeviceWiFi(0);
                });
                thread.Start();

            }
            // This branch matches only after the WiFi branch below has stored a "ralronia_" SSID
            // for this device, meaning the device itself joins another device's shared network.
            // The Ywave reply whose SSID matches identifies the device that hosts that network.
            if (setting.Mode == NetworkSettingMode.Ywave && ywayconnectedssid.ToLower().Contains("ralronia_") && setting.YwaveSSID == ywayconnectedssid)
            {
              // The hosting device is looked up locally by the UID in the reply; a device that is
              // not in the local database is shown with the unknown label.
              var checkdevice = DB_Device.DeviceInfo(setting.deviceID);
                if(checkdevice != null)
                {
                    RunOnUiThread(()=> {
                        loader.HideLoaderOrError();
                        
                            tvAccessPoint.Text = Resources.GetString(Resource.String.now_connected_ayway_device) + checkdevice.F_DeviceName;
                    });
                }
                else
                {
                    RunOnUiThread(() => {
                        loader.HideLoaderOrError();

                        tvAccessPoint.Text = Resources.GetString(Resource.String.ywayunknown);
                    });
                }
            }
            // A WiFi reply whose SSID equals the shared SSID stored above comes from a device
            // joined to this device's network. It is added to the list once. If SSID is still
            // empty, this only matches replies whose SSID is also empty.
            if (setting.Mode == NetworkSettingMode.WiFi && setting.SSID == SSID)
            {
                var deviceinfo = DB_Device.DeviceInfo(setting.deviceID);
                if (deviceinfo != null)
                {
                    var checkdevice = ywayList.Where(x => x.F_DeviceUID == deviceinfo.F_DeviceUID).FirstOrDefault();
                    if (checkdevice == null)
                    {
                        // This second lookup uses the UID from the reply rather than from the
                        // database row.
                        var xadsd = ywayList.Where(x => x.F_DeviceUID == setting.deviceID).FirstOrDefault();
                        if(xadsd == null)
                        {
                            ywayList.Add(deviceinfo);
                            RunOnUiThread(() =>
                            {
                                tvYwayList.Visibility = ViewStates.Visible;
                                CustomYwayDevice customYwayDevice = new CustomYwayDevice(this, deviceinfo);
                                llYwayDeviceList.AddView(customYwayDevice);
                            });
                        }
                       
                    }
                }
                else
                {
                    // A device on the shared network that is not in the local database gets a
                    // placeholder T_Device: the unknown name, -1 for category and type, and a
                    // resource image, so CustomYwayDevice can still draw it.
                    var checkdevice = ywayList.Where(x => x.F_DeviceUID == setting.deviceID).FirstOrDefault();
                    if (checkdevice == null)
                    {
                        var ywayDevice = new T_Device
                        {
                            F_DeviceUID = setting.deviceID,
                            F_DeviceName = this.Resources.GetString(Resource.String.ywayunknown),
                            F_DeviceCategory = -1,
                            F_DeviceType = -1,
                            F_ImageResourceID = "img-RalroNiaLogo",
                            F_ImageFromResource = 1
                        };
                        ywayList.Add(ywayDevice);
                        RunOnUiThread(() =>
                        {
                            tvYwayList.Visibility = ViewStates.Visible;
                            CustomYwayDevice customYwayDevice = new CustomYwayDevice(this, ywayDevice);
                            llYwayDeviceList.AddView(customYwayDevice);
                        });
                    }
                }
            }
            // This is the device's own Wi-Fi reply. A plain SSID is shown directly. An SSID
            // containing "ralronia_" belongs to another device's shared network, so a second search
            // (mode 1) is started to find which device owns it.
            if (setting.Mode == NetworkSettingMode.WiFi)
            {
                if (setting.deviceID.ToLower() == device.F_DeviceUID.ToLower())
                {
                    if (!setting.SSID.ToLower().Contains("ralronia_"))
                    {
                        // Once this is non-empty, the first Ywave branch stops running until
                        // CheckDeviceYWay clears it again.
                        ywayconnectedssid = setting.SSID;
                        RunOnUiThread(() =>
                        {
                            tvAccessPoint.Text = Resources.GetString(Resource.String.now_connected_ayway_device) + setting.SSID;
                            loader.HideLoaderOrError();
                        });
                    }
                    else
                    {
                        ywayconnectedssid = setting.SSID;
                        Thread thread = new Thread(() =>
                        {
                            UAPClient.Instance.SearchForDeviceWiFi(1);
                        });
                        thread.Start();
                    }
                }
            }
        }

        private void Listener()
        {
            tvAddingYwayDevice.SetOnClickListener(this);
        }

        /// <summary>
        /// Besides finding the layout views, this builds the back-and-refresh toolbar and the
        /// loader and puts them into their containers; Init calls loader, so this must run before
        /// Init.
        /// </summary>
        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llYwayStateOff = FindViewById<LinearLayout>(Resource.Id.llYwayStateOff);
            llYwayDeviceList = FindViewById<LinearLayout>(Resource.Id.llYwayDeviceList);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            ivDeviceImage = FindViewById<ImageView>(Resource.Id.ivDeviceImage);
            llywaySupport = FindViewById<LinearLayout>(Resource.Id.llywaySupport);

            ivWifi = FindViewById<ImageView>(Resource.Id.ivWifi);

            tvName = FindViewById<TextView>(Resource.Id.tvName);
            tvAccessPoint = FindViewById<TextView>(Resource.Id.tvAccessPoint);
            tvConnetedDeviceCount = FindViewById<TextView>(Resource.Id.tvConnetedDeviceCount);
            tvAddingYwayDevice = FindViewById<TextView>(Resource.Id.tvAddingYwayDevice);
            tvYwayList = FindViewById<TextView>(Resource.Id.tvYwayList);
            sYwayState = FindViewById<Switch>(Resource.Id.sYwayState);

            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_Refresh, Resource.String.ywayTitle);

            llToolbar.AddView(toolbar);

            loader = new CustomLoader(this);
            llLoader.AddView(loader);
        }

        /// <summary>
        /// Only the Ywave switch is handled. Either state is stored in YwaveStatus and written
        /// through ChangeYWay.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            if (buttonView.Id == sYwayState.Id)
            {
                if (isChecked)
                {
                    YwaveStatus = true;
                    ChangeYWay();
                }
                else
                {
                    YwaveStatus = false;
                    ChangeYWay();
                }
            }
        }

        /// <summary>
        /// Writes the switch state on a worker thread. On a return of 1 it reads the setting again,
        /// so the screen shows what the device reports; any other return hides the loader and shows
        /// the no-response error.
        /// </summary>
        private void ChangeYWay()
        {
            loader.ShowLoader();
            Thread thread = new Thread(() =>
            {
                var NetworkSetting = new NetworkSettingModel
                {
                    deviceID = device.F_DeviceUID,
                    TypeOfSetting = NetworkSettingModel.NetworkTypeOfSetting.write,
                    Mode = NetworkSettingModel.NetworkSettingMode.Ywave,
                    YwaveEnabled = YwaveStatus
                };
                var res = UAPClient.Instance.ModifyWiFiSettings(NetworkSetting);
                if (res == 1)
                {
                    CheckDeviceYWay();
                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        loader.ShowError(ErrorType.DevicNotResponse);
                    });
                }
            });
            thread.Start();
        }

        public void OnClick(View v)
        {
            int id = v.Id;

            if (id == Resource.Id.tvAddingYwayDevice)
            {
                // Groups the first 12 characters into six pairs and joins them with colons, for
                // example "A1B2C3D4E5F6" becomes "A1:B2:C3:D4:E5:F6". A BSSID shorter than 12
                // characters does not match and is passed on unchanged.
                var pattern = @"(.{2})(.{2})(.{2})(.{2})(.{2})(.{2})";
                var substitution = @"$1:$2:$3:$4:$5:$6";
                var result = System.Text.RegularExpressions.Regex.Replace(BSSID, pattern, substitution);

                SmartJoin.Instance.BSID = result;
                SmartJoin.Instance.SSID = SSID;
                SmartJoin.Instance.Password = Password;
                SmartJoin.Instance.DeviceSmartJoinType = SmartJoinType.SmartConfig;


                SmartJoin.Instance.YWay = true;
                // A room ID of zero or below is passed to SmartJoin as 0.
                if (device.F_RoomID > 0)
                {
                    SmartJoin.Instance.RoomID = device.F_RoomID;
                }
                else
                {
                    SmartJoin.Instance.RoomID = 0;
                }
                
                SmartJoin.Instance.IsHidden = true;


                // Checks the active network type first. Wi-Fi opens AddDeviceActivity with the
                // YwaYFlag extra, another network type shows the go-to-connect dialog, and having
                // no active network does nothing.
                ConnectivityManager connectivityManager = (ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
                NetworkInfo activeNetwork = connectivityManager.ActiveNetworkInfo;
                if (activeNetwork != null)
                {
                    if (activeNetwork.Type == ConnectivityType.Wifi)
                    {
                        // If any of BSSID, SSID or Password is empty or 4 characters or shorter,
                        // nothing happens, even though SmartJoin has already been filled in above.
                        if (!string.IsNullOrEmpty(BSSID) && BSSID.Length > 4 && !string.IsNullOrEmpty(SSID) && SSID.Length > 4 && !string.IsNullOrEmpty(Password) && Password.Length > 4)
                        {
                           
                            Intent i = new Intent(this, typeof(AddDeviceActivity));
                            i.PutExtra("YwaYFlag", true);
                            StartActivity(i);
                        }
                    }
                    else
                    {
                        //wifi değil
                        Intent i = new Intent(this, typeof(DialogActivity));
                        DialogModel dm = new DialogModel
                        {
                            F_DialogPosition = DialogPosition.centerDialog,
                            F_ButtonType = ButtonType.GotoConnect_Disagree,
                            F_Content = this.Resources.GetString(Resource.String.yway_add_device_infomessage),
                            F_FloatingMode = true
                        };
                        // The dialog content is passed to DialogActivity through DBContext's
                        // object keeper, not through intent extras. Request code 36 links the
                        // dialog to OnActivityResult.
                        DBContext.SetObjectKeeper(dm);
                        StartActivityForResult(i, 36);
                    }
                }
            }
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only an OK result for request 36, the go-to-connect dialog, opens the system Wi-Fi
            // settings.
            if (resultCode == Result.Ok)
            {
                if (requestCode == 36)
                {
                    Intent intentsettings = new Intent(Android.Provider.Settings.ActionWifiSettings);
                    this.StartActivity(intentsettings);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing from the singleton clients stops them from calling into this
            // activity's views after it is destroyed.
            DismissEvent();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        /// <summary>
        /// The toolbar's back icon closes the activity.
        /// </summary>
        public void leftIconClicked()
        {
            Finish();
        }
        /// <summary>
        /// The refresh icon shows the loader and runs the Ywave read again, which resets
        /// ywayconnectedssid so the whole reply chain runs once more.
        /// </summary>
        public void rightIconClicked()
        {
            loader.ShowLoader();
            CheckDeviceYWay();
        }

        public void rightIcon2Clicked()
        {
        }
    }
}
