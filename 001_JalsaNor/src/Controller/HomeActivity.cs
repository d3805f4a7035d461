/*
 * Hosts the main three-tab screen (home, smart, me) and keeps the local device database in step
 * with the server after sign-in. OnCreate builds the pager and tabs, then signs in on a background
 * thread. A passing sign-in sends every device whose F_Extra11 is -1 to the server. Once those add
 * replies have counted down to zero, or when no add was sent, a full device sync runs. The sync
 * reply adds server-only devices locally, deletes local-only ones, reports the counts in a dialog
 * and starts CheckOnlineDevice, which probes each device and marks unreachable ones offline. The
 * static searchFlag, the pending-add counter and the sync flags are shared between these handlers
 * and the worker threads they start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Firebase.Messaging;
using Newtonsoft.Json;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using JalsaNor.Adapter;
using JalsaNor.Fragments;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using UpdateHandler;
using ServerResponseEvent = MelsaLix.ServerResponseEvent;
using Xamarin.Essentials;
using static Android.Support.Design.Widget.TabLayout;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using static JalsaNor.Helpers.NordaDor;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Portrait only; layout direction, orientation and locale changes are declared in
    /// ConfigurationChanges, so Android does not recreate the activity for them and OnCreate does
    /// not run again.
    /// </summary>
    [Activity(Label = "HomeActivity", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.LayoutDirection | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.Locale, ScreenOrientation = ScreenOrientation.Portrait)]
    public class HomeActivity : FragmentActivity, IOnTabSelectedListener, View.IOnClickListener, View.IOnTouchListener
    {

        #region Variables
        /// <summary>
        /// Paging is switched off in FindView, so pages change only through the tabs.
        /// </summary>
        DisableSwipViewPager viewPager;
        TabLayout tabLayout;
        RelativeLayout rlToolbar;

        /// <summary>
        /// Set in OnTabSelected; OnClick and ChangeLayout read it to decide what the add button
        /// does and which toolbar items show.
        /// </summary>
        Home_TabLayout tabMode;
        HomeFragment homeFragment;
        SmartFragment smartFragment;

        TextView tvPlaceName;
        CustomLoader loader;
        LinearLayout llLoader, llAddDevice, llRefresh, llSort;
        ImageView ivAdd, ivSort, ivSearch;

        /// <summary>
        /// True only until the first OnResume finishes; it separates the first resume, which checks
        /// for updates, from later ones, which reload the selected place.
        /// </summary>
        bool firstTime = true;
        /// <summary>
        /// Place shown last; OnResume compares it with the stored selection to detect a place
        /// change, and AddDeviceToLocal files new devices under it.
        /// </summary>
        int currentplaceID;
        /// <summary>
        /// Static and written from both the sign-in thread and GetSecureStorageValue; every server
        /// request in this class passes it as the account key.
        /// </summary>
        public static string mobile;
        string password;
        /// <summary>
        /// Last dialog model built by the sync handler; DialogActivity receives it through
        /// DBContext.SetObjectKeeper.
        /// </summary>
        DialogModel model;
        /// <summary>
        /// Toggled by the sort button and reset to false on every OnResume.
        /// </summary>
        bool sortMode;
        AnimationClass animationClass;
        /// <summary>
        /// Add requests still waiting for a reply; set in AddDeviceToServer and decremented by the
        /// add/delete handler, which starts a sync when it reaches zero.
        /// </summary>
        int unSyncDeviceCount;

        TypefaceUtil typefaceUtil;

        /// <summary>
        /// Static gate for the CheckOnlineDevice loop: AddDeviceToServer sets it true, and a place
        /// change in OnResume sets it false, which ends a running probe loop before its next
        /// device.
        /// </summary>
        public static bool searchFlag;
        /// <summary>
        /// Becomes true once AddDeviceToServer sends at least one add request; callers then skip
        /// the direct sync because the add replies start it. Cleared after each sync reply.
        /// </summary>
        bool addDeviceToServerFlag;
        /// <summary>
        /// Set by a sync timeout; it stops AddDeviceToServer from sending further adds and makes a
        /// repeated timeout skip CheckOnlineDevice. AddDeviceToServer clears it at the start of
        /// each round.
        /// </summary>
        bool timeOutSync;
        bool ondestroyCalled = false;

        /// <summary>
        /// Extras from the launching intent; when present, ReceiveNotificationFromBAckground
        /// forwards to the screen chosen for the notified device.
        /// </summary>
        string deviceNotiType, deviceNotiUID;

        #endregion
        /// <summary>
        /// Order matters here: layout direction is set before SetContentView; the loader is created
        /// before FindView adds it to the layout; and the pager is bound to the tabs before
        /// SetupTabIcons, which fills tabs 0 to 2 created by SetupWithViewPager.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            deviceNotiType = Intent.GetStringExtra("deviceNotiType");
            deviceNotiUID = Intent.GetStringExtra("deviceNotiUID");

            // Farsi and Arabic get a right-to-left layout and English left-to-right; any other
            // language keeps the default direction.
            if ((StorageHelper.GetLanguage()) == "fa" || (StorageHelper.GetLanguage()) == "ar")
            {
                Window.DecorView.LayoutDirection = LayoutDirection.Rtl;
            }
            else if ((StorageHelper.GetLanguage()) == "en")
            {
                Window.DecorView.LayoutDirection = LayoutDirection.Ltr;
            }

            GetSecureStorageValue();
            
            SetContentView(Resource.Layout.homeactivity_layout);

            animationClass = new AnimationClass();

            // Must exist before FindView, which adds this view into the loader container.
            loader = new CustomLoader(this);

            FindView();
            // Null removes the ripple shown when a tab is touched.
            tabLayout.TabRippleColor = null;

            // Fragment order fixes tab order: home at 0, smart at 1, me at 2. OnTabSelected,
            // OnTabUnselected and SetupTabIcons depend on these positions.
            HomeAdapter adapter = new HomeAdapter(SupportFragmentManager);

            homeFragment = new HomeFragment(this);
            adapter.AddFragment(homeFragment);
            smartFragment = new SmartFragment(this);
            adapter.AddFragment(smartFragment);
            adapter.AddFragment(new MeFragment(this));
            viewPager.Adapter = adapter;

            tabLayout.SetupWithViewPager(viewPager);
            SetupTabIcons();

            // Remembers the selected place so that OnResume can tell whether the user switched
            // place while away.
            currentplaceID = StorageHelper.SetSpinnerItemSelected(null).F_ID;

            Listener();
            FillSpinnerItem();

            // Subscribed before the request so a quick answer is not missed; OnStart subscribes it once again.
            APIClient.Instance.ServerSignInResponseEvent += Instance_ServerSignInResponseEvent;
            // Runs off the UI thread because .Result blocks on the storage reads. If a read
            // throws, the exception is swallowed and sign-in goes ahead with whatever mobile and
            // password already hold.
            new Thread(new ThreadStart(delegate
            {
                try
                {
                    mobile = SecureStorage.GetAsync("MobileNumber").Result;
                    password = SecureStorage.GetAsync("Password").Result;
                }
                catch (Exception) { }
                APIClient.Instance.SignInRequest(mobile, password);
            })).Start();

            // The search handler updates device status for the whole life of the activity, so it
            // is detached in OnDestroy rather than OnStop.
            UAPClient.Instance.SearchOnlineEvent += Instance_SearchOnlineEvent;
            AppUpdateChecker.Instance.OnUpdateResponse += Instance_OnUpdateResponse;
            typefaceUtil = new TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);

            // Runs last, so the home screen is fully built before any activity it forwards to
            // starts on top of it.
            ReceiveNotificationFromBAckground();
        }
        /// <summary>
        /// When the activity was opened from a notification, starts the intent returned by
        /// NotificationClicked with ClearTop added; a null intent starts nothing.
        /// </summary>
        void ReceiveNotificationFromBAckground()
        {
            Log.Error("**********************************************HomeActivtiy:", deviceNotiType + "," + deviceNotiUID);
            // True when either extra is non-null and non-empty, whitespace-only text included; the
            // second check on each extra adds nothing to the first.
            if (!string.IsNullOrEmpty(deviceNotiUID) || !string.IsNullOrWhiteSpace(deviceNotiUID)
                    || !string.IsNullOrWhiteSpace(deviceNotiType) || !string.IsNullOrEmpty(deviceNotiType))
            {
                Intent intent = NotificationClicked.Notification(this, deviceNotiUID, deviceNotiType);
                if (intent != null)
                {
                    intent.AddFlags(ActivityFlags.ClearTop);
                    StartActivity(intent);
                }
               
            }
           
        }
        #region Events

        /// <summary>
        /// Handles the sign-in reply. On pass it awaits the code sync and then starts two threads:
        /// one pushes unsynced devices or syncs directly, the other renews the Firebase topic
        /// subscriptions. On a rejected sign-in it clears the stored credentials and returns to
        /// login in a new task. A timeout changes nothing.
        /// </summary>
        private async void Instance_ServerSignInResponseEvent(object source, ServerResponseEvent e)
        {
            ServerMessageModel response = e.GetInfo();

            switch (response.ResponseCode)
            {
                case ServerResponseCode.Pass:
                    // Awaited so the device work below starts only after this request completes.
                    await APIClient.Instance.SyncUAPCodeRequest(mobile);

                    UAPClient.FilterMyPacket = true;

                    new Thread(new ThreadStart(delegate
                    {
                        AddDeviceToServer();
                        // Same rule as the refresh button: when no add request was sent, no add
                        // reply will start the sync, so it is requested here.
                        if (!addDeviceToServerFlag)
                        {
                            APIClient.Instance.SyncSmartDeviceWithServer(mobile);
                        }
                    })).Start();

                    new Thread(new ThreadStart(delegate
                    {
                        try
                        {
                            // Each topic is unsubscribed before it is subscribed again, first the
                            // account's own topic and then a shared general one; any Firebase
                            // exception is caught and ignored.
                            FirebaseMessaging.Instance.UnsubscribeFromTopic(mobile);
                            FirebaseMessaging.Instance.SubscribeToTopic(mobile);
                            FirebaseMessaging.Instance.UnsubscribeFromTopic("RalroNiaGeneral");
                            FirebaseMessaging.Instance.SubscribeToTopic("RalroNiaGeneral");
                        }
                        catch (Exception)
                        {
                        }
                    })).Start();

                    break;

                case ServerResponseCode.NotPass:
                    FirebaseMessaging.Instance.UnsubscribeFromTopic(mobile);
                    // ClearTask with NewTask removes this activity and its back stack, so Back
                    // does not return to the home screen. Login receives the extra Login = 0.
                    Intent intent = new Intent(this, typeof(LoginActivity));
                    intent.PutExtra("Login", 0);
                    intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    StartActivity(intent);
                    // Empty strings are written rather than the keys removed, and the writes are
                    // not awaited.
                    SecureStorage.SetAsync("MobileNumber", "");
                    SecureStorage.SetAsync("Password", "");

                    UAPClient.FilterMyPacket = true;
                    break;

                case ServerResponseCode.Timeout:
                    break;
            }
        }

        /// <summary>
        /// Starts a sync round: it re-enables the online probe, clears the timeout flag and sends
        /// one add request per device whose F_Extra11 is -1. For example, three devices with two at
        /// -1 give unSyncDeviceCount 2, two requests, and addDeviceToServerFlag true. With no such
        /// device nothing is sent and the flag keeps its previous value, which callers check before
        /// syncing directly.
        /// </summary>
        private void AddDeviceToServer()
        {
            searchFlag = true;
            timeOutSync = false;

            List<T_Device> devices = DB_Device.GetAllDevices();

            // Counted before any request is sent so the reply handler can count down to zero.
            unSyncDeviceCount = devices.Where(x => x.F_Extra11 == -1).ToList().Count;

            foreach (T_Device device in devices)
            {
                // A sync timeout that arrives while this loop runs stops the remaining adds.
                if (device.F_Extra11 == -1 && !timeOutSync)
                {
                    addDeviceToServerFlag = true;
                    APIClient.Instance.AddSmartDeviceToServer(mobile, device.F_DeviceUID, device.F_ProductCode, device.F_HardwareVersion.ToString(), device.F_HardwareRevision.ToString(), device.F_SoftwareVersion.ToString(), device.F_SoftwareRevision.ToString());
                }
            }
        }

        /// <summary>
        /// Reply to one add request. The countdown checks only the description, before the response
        /// code is looked at. On pass, the second comma-separated part of the description is taken
        /// as the device UID, and that row gets F_Extra11 = 1 so it is not sent again. A timeout
        /// syncs at once; otherwise the sync waits for zero, e.g. with two pending adds the first
        /// reply takes the count from 2 to 1 and the second from 1 to 0, which starts the sync.
        /// </summary>
        private void Instance_ServerAddDeleteSmartDeviceEvent(object source, ServerResponseEvent e)
        {
            ServerMessageModel response = e.GetInfo();

            if (response.Description.Contains("Added"))
            {
                unSyncDeviceCount -= 1;
            }

            switch (e.GetInfo().ResponseCode)
            {
                case ServerResponseCode.Pass:

                    if (response.Description.Contains("Added"))
                    {
                        string[] temp = response.Description.Split(',');

                        T_Device device = DB_Device.DeviceInfo(temp[1]);
                        device.F_Extra11 = 1;
                        DB_Device.AddOrUpdate(device);
                    }

                    break;

                case ServerResponseCode.Timeout:
                    // Returns before the zero check, so a timeout starts this one sync even while
                    // other adds are still pending.
                    APIClient.Instance.SyncSmartDeviceWithServer(mobile);
                    return;
            }

            // Reached for every reply code except timeout.
            if (unSyncDeviceCount == 0)
            {
                APIClient.Instance.SyncSmartDeviceWithServer(mobile);
            }
        }

        /// <summary>
        /// Sync reply. On pass, server devices missing locally are added and local devices missing
        /// on the server are deleted, each step returning its count. A centred OK dialog reports
        /// both counts, only the nonzero one, or nothing when both are zero; then device status is
        /// probed and the add flag cleared. On timeout only the first timeout of a round probes
        /// status, and it sets timeOutSync, which halts any adds still being sent.
        /// </summary>
        private void Instance_ServerSmartDeviceSyncEvent(object source, ServerSmartSeviceSyncResponseEvent e)
        {
            ServerMessageModel response = e.GetInfo();

            switch (response.ResponseCode)
            {
                case ServerResponseCode.Pass:
                    int serverToLocalCount = 0;
                    int localToServerCount = 0;

                    var serverDeviceList = e.GetDeviceList();
                    var localDeviceList = DB_Device.GetAllDevices();

                    // The local list was read before these adds, so the delete pass below never
                    // treats a device added here as a deletion candidate.
                    serverToLocalCount = AddDeviceToLocal(serverDeviceList);
                    localToServerCount = DeleteDeviceFromLocal(serverDeviceList, localDeviceList);

                    // Both counts nonzero: one message holds the new-device count with its text
                    // followed by the deleted-device count with its text.
                    if (serverToLocalCount != 0 && localToServerCount != 0)
                    {
                        Intent dialogIntent = new Intent(this, typeof(DialogActivity));
                        model = new DialogModel()
                        {
                            F_DialogPosition = DialogPosition.centerDialog,
                            F_ButtonType = ButtonType.Ok,
                            F_FloatingMode= true,
                            F_Content = serverToLocalCount.ToString() + Resources.GetString(Resource.String.StringNewDevices) + localToServerCount.ToString() + Resources.GetString(Resource.String.StringDeletedDevices)
                        };
                        // DialogActivity gets its model from this holder, not from the intent, so
                        // the holder must be set before the activity starts.
                        DBContext.SetObjectKeeper(model);
                        StartActivity(dialogIntent);
                    }
                    else if (serverToLocalCount != 0)
                    {
                        Intent dialogIntent = new Intent(this, typeof(DialogActivity));
                        model = new DialogModel()
                        {
                            F_DialogPosition = DialogPosition.centerDialog,
                            F_ButtonType = ButtonType.Ok,
                            F_Content = serverToLocalCount.ToString() + Resources.GetString(Resource.String.StringDevicesAdded),
                            F_FloatingMode=true
                        };
                        DBContext.SetObjectKeeper(model);
                        StartActivity(dialogIntent);
                    }
                    else if (localToServerCount != 0)
                    {
                        Intent dialogIntent = new Intent(this, typeof(DialogActivity));
                        model = new DialogModel()
                        {
                            F_DialogPosition = DialogPosition.centerDialog,
                            F_ButtonType = ButtonType.Ok,
                            F_Content = localToServerCount.ToString() + Resources.GetString(Resource.String.StringDeletedDevices),
                            F_FloatingMode=true
                        };
                        DBContext.SetObjectKeeper(model);
                        StartActivity(dialogIntent);
                    }

                    break;

                case ServerResponseCode.Timeout:
                    // Only the first timeout after AddDeviceToServer reset timeOutSync probes
                    // devices; later timeouts in the same round just return.
                    if (!timeOutSync)
                    {
                        CheckOnlineDevice(false);
                    }
                    timeOutSync = true;
                    addDeviceToServerFlag = false;
                    return;
            }

            CheckOnlineDevice(false);

            // The flag is cleared after every sync reply, including a timeout, so the next refresh
            // starts a sync by itself when no device is unsynced.
            addDeviceToServerFlag = false;
        }

        /// <summary>
        /// Spins the search icon, detaches the refresh click, hides the loader and, on a worker
        /// thread, probes each device of the selected place. A device that does not answer with 1
        /// gets both status fields zeroed in the database and its views marked offline. When the
        /// loop finishes, the icon stops and refresh is clickable again.
        /// </summary>
        public void CheckOnlineDevice(bool showLoader)
        {
            RotateAnimation();
            llRefresh.SetOnClickListener(null);

            new Thread(new ThreadStart(delegate
            {
                RunOnUiThread(() =>
                {
                    loader.HideLoaderOrError();
                });

                // Only types up to 4, 8 to 16 and 18 are probed; a device of type 6 or 17, for
                // example, keeps its last stored status.
                var devices = DB_Device.GetDevicesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).Where(x => (x.F_DeviceType <= 4) || (x.F_DeviceType > 7 && x.F_DeviceType <= 16) || (x.F_DeviceType == 18)).ToList();

                foreach (var item in devices)
                {
                    // Checked before each device, so clearing searchFlag from OnResume ends the
                    // loop. The return also skips the block after the loop, leaving the icon
                    // rotating and refresh without a listener until a later run completes.
                    if (searchFlag)
                    {
                        int result = UAPClient.Instance.SearchForOnlineDevices(item.F_DeviceUID, false);

                        if (result != 1)
                        {
                            // Zeroes the same two fields in which Instance_SearchOnlineEvent
                            // stores RSSI and ping quality.
                            item.F_Extra12 = 0;
                            item.F_Extra20 = 0;
                            DB_Device.Update(item);

                            // Every view entry whose key equals this UID is updated, each on the
                            // UI thread.
                            var device = Fragments.RoomFragmnet.DevicesInFragments.Where(m => m.Key == item.F_DeviceUID).ToArray();

                            foreach (var d in device)
                            {
                                RunOnUiThread(() =>
                                {
                                    d.Value.SetOfflineOrOnline(false);
                                    d.Value.SetServerConnection(0);
                                });
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                RunOnUiThread(() =>
                {
                    ivSearch.ClearAnimation();
                    llRefresh.SetOnClickListener(this);
                });
            })).Start();
        }

        /// <summary>
        /// Answer for one device from UAPClient: stores ping quality in F_Extra20 and RSSI in
        /// F_Extra12, then passes both to each matching view. Answers for UIDs not in the database
        /// are ignored.
        /// </summary>
        private void Instance_SearchOnlineEvent(object source, SearchOnlineDeviceEvent e)
        {
            OnlineDevicesModel model = e.GetInfo();

            T_Device device = DB_Device.DeviceInfo(model.deviceID);

            if (device != null)
            {
                device.F_Extra20 = model.ServerPingQuality;
                device.F_Extra12 = model.RSSI;
                DB_Device.Update(device);

                var item = Fragments.RoomFragmnet.DevicesInFragments.Where(m => m.Key == device.F_DeviceUID).ToArray();

                foreach (var d in item)
                {
                    RunOnUiThread(() =>
                    {
                        d.Value.SetOfflineOrOnline(model.RSSI);
                        d.Value.SetServerConnection(model.ServerPingQuality);
                    });
                }
            }
        }

        /// <summary>
        /// Deletes every local device whose UID is absent from the server list and, when the delete
        /// succeeds, removes that device's scene commands; returns how many devices were deleted.
        /// An empty server list deletes all local devices. The scene command table is read again
        /// for each deleted device.
        /// </summary>
        public int DeleteDeviceFromLocal(List<SMDModel> serverDeviceList, List<T_Device> localDeviceList)
        {
            List<T_Device> removedDevice = new List<T_Device>();
            foreach (T_Device localDevice in localDeviceList)
            {
                SMDModel serverDevice = serverDeviceList.Where(c => c.F_UID == localDevice.F_DeviceUID).FirstOrDefault();

                if (serverDevice == null)
                {
                    if (DB_Device.DeleteDevice(localDevice.F_ID))
                    {
                        List<T_SceneCommands> sceneCommands = DB_SceneCommands.GetAllSceneCommands();
                        foreach (T_SceneCommands command in sceneCommands)
                        {
                            if (command.F_DeviceUID == localDevice.F_DeviceUID)
                            {
                                DB_SceneCommands.DeleteSceneCommand(command.F_ID);
                            }
                        }
                        removedDevice.Add(localDevice);
                    }
                }
            }
            return removedDevice.Count;
        }

        /// <summary>
        /// Inserts each server device whose UID is not yet stored, with default name, category,
        /// image and type taken from DeviceModelChecker for its product code. New rows go to the
        /// current place and SmartJoin's room with F_Extra11 = 1, so AddDeviceToServer does not
        /// send them back. Returns the number inserted.
        /// </summary>
        public int AddDeviceToLocal(List<SMDModel> serverDeviceList)
        {
            List<SMDModel> temp = new List<SMDModel>();
            foreach (var smartDevice in serverDeviceList)
            {
                if (!DB_Device.CheckDeviceUID(smartDevice.F_UID))
                {
                    temp.Add(smartDevice);

                    T_Device device = new T_Device();
                    DeviceModel model = DeviceModelChecker.CheckDeviceModel(ProductionCodeModel.ProductCodeInformation(smartDevice.F_ProductCode), this);

                    device.F_DeviceUID = smartDevice.F_UID;
                    device.F_ProductCode = smartDevice.F_ProductCode;
                    device.F_PlaceID = currentplaceID;
                    device.F_RoomID = SmartJoin.Instance.RoomID;
                    device.F_DeviceName = model.defaultName;
                    device.F_DeviceCategory = model.deviceCategory;
                    device.F_ImageFromResource = 1;
                    device.F_ImageResourceID = model.deviceImage;
                    device.F_DeviceType = model.deviceType;
                    device.F_Extra11 = 1;

                    DB_Device.AddOrUpdate(device);
                }
            }
            return temp.Count;
        }

        /// <summary>
        /// This is async void, so OnCreate does not wait for it. The sign-in thread therefore
        /// reads both values again itself before signing in. Any storage failure is ignored, and both
        /// values are left as they were.
        /// </summary>
        public async void GetSecureStorageValue()
        {
            try { 
            string mobiletemp = await SecureStorage.GetAsync("MobileNumber");
            mobile = mobiletemp;

            password = await SecureStorage.GetAsync("Password");
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Makes tab 1 ignore touches: the first child of the TabLayout holds the tab views, and
        /// OnTouch consumes every event given to it.
        /// </summary>
        private void DisableSmartTab()
        {
            LinearLayout tabs = (LinearLayout)tabLayout.GetChildAt(0);
            tabs.GetChildAt(1).SetOnTouchListener(this);
        }
        #endregion
        #region methods
        /// <summary>
        /// The full place list is passed to SpinnerActivity as JSON in the AllPlaces extra;
        /// OnResume later rereads the selected place from StorageHelper.
        /// </summary>
        private void CreateSpinner()
        {
            List<T_Place> allplaces = DB_Place.GetAllPlaces();

            Intent spinnerIntent = new Intent(this, typeof(SpinnerActivity));
            spinnerIntent.PutExtra("AllPlaces", JsonConvert.SerializeObject(allplaces));
            StartActivity(spinnerIntent);

            OverridePendingTransition(Resource.Animation.dialog_enter, Resource.Animation.dialog_exit);
        }

        /// <summary>
        /// Shows the localized text for the place name when resources have one, otherwise the
        /// stored name unchanged.
        /// </summary>
        public void FillSpinnerItem()
        {
            string newName = ResourceManager.getTextViewStringFromResources(StorageHelper.SetSpinnerItemSelected(null).F_Name, this, JalsaNor.Helpers.LocaleHelper.GetLanguage());

            if (string.IsNullOrEmpty(newName) || string.IsNullOrWhiteSpace(newName))
            {
                tvPlaceName.Text = StorageHelper.SetSpinnerItemSelected(null).F_Name;
            }
            else
            {
                tvPlaceName.Text = newName;
            }
        }

        private void Listener()
        {
            tabLayout.AddOnTabSelectedListener(this);
            llAddDevice.SetOnClickListener(this);
            tvPlaceName.SetOnClickListener(this);
            llRefresh.SetOnClickListener(this);
            llSort.SetOnClickListener(this);
        }

        /// <summary>
        /// Inflates one custom view per tab from the same layout; only the home tab starts with the
        /// selected colour and icon, matching the initial selection at position 0.
        /// </summary>
        private void SetupTabIcons()
        {
            View homeTab = LayoutInflater.From(this).Inflate(Resource.Layout.hometab_layout, null);
            TextView tabOneText = homeTab.FindViewById<TextView>(Resource.Id.tv_tabText);
            ImageView imageviewone = homeTab.FindViewById<ImageView>(Resource.Id.iv_tab);

            tabOneText.SetText(Resource.String.StringHome);
            tabOneText.SetTextColor(Color.ParseColor("#FF5722"));
            imageviewone.SetBackgroundResource(Resource.Drawable.tab_selected_home);

            tabLayout.GetTabAt(0).SetCustomView(homeTab);

            View smartTab = LayoutInflater.From(this).Inflate(Resource.Layout.hometab_layout, null);
            TextView tabTwoText = smartTab.FindViewById<TextView>(Resource.Id.tv_tabText);
            ImageView imageviewTwo = smartTab.FindViewById<ImageView>(Resource.Id.iv_tab);

            tabTwoText.SetText(Resource.String.StringSmart);

            imageviewTwo.SetBackgroundResource(Resource.Drawable.tab_unselected_smart);

            tabLayout.GetTabAt(1).SetCustomView(smartTab);

            View meTab = LayoutInflater.From(this).Inflate(Resource.Layout.hometab_layout, null);
            TextView threeTabText = meTab.FindViewById<TextView>(Resource.Id.tv_tabText);
            ImageView imageviewThree = meTab.FindViewById<ImageView>(Resource.Id.iv_tab);

            threeTabText.SetText(Resource.String.StringMe);

            imageviewThree.SetBackgroundResource(Resource.Drawable.tab_unselected_me);

            tabLayout.GetTabAt(2).SetCustomView(meTab);
        }

        /// <summary>
        /// Looks up the views used everywhere else and adds the loader to its container. An
        /// OffscreenPageLimit of 3 keeps all three pages in memory.
        /// </summary>
        void FindView()
        {
            viewPager = FindViewById<DisableSwipViewPager>(Resource.Id.vp_homeactivity);
            viewPager.setPagingEnabled(false);

            viewPager.OffscreenPageLimit = 3;

            tabLayout = FindViewById<TabLayout>(Resource.Id.tablayout_homeactivity);
            rlToolbar = FindViewById<RelativeLayout>(Resource.Id.rl_home);

            llAddDevice = FindViewById<LinearLayout>(Resource.Id.ll_homeAddDevice);
            
            tvPlaceName = FindViewById<TextView>(Resource.Id.tv_homeplaceName);

            llLoader = FindViewById<LinearLayout>(Resource.Id.ll_home_Loader);
            llLoader.AddView(loader);

            llRefresh = FindViewById<LinearLayout>(Resource.Id.ll_home_Refresh);
            ivAdd = FindViewById<ImageView>(Resource.Id.iv_home_add);

            llSort = FindViewById<LinearLayout>(Resource.Id.ll_home_Sort);
            ivSort = FindViewById<ImageView>(Resource.Id.imageView_home_sort);

            ivSearch = FindViewById<ImageView>(Resource.Id.imageView_home_search);
        }
        #endregion

        #region TabChange
        public void OnTabReselected(TabLayout.Tab tab)
        {
        }

        /// <summary>
        /// Positions 0 and 1 show the toolbar, position 2 hides it. Icon and text get a press
        /// effect from two scale steps, 1.0 to 0.9 and 0.9 to 1.1; OnTabUnselected scales them back
        /// from 1.1 to 1.0.
        /// </summary>
        public void OnTabSelected(TabLayout.Tab tab)
        {
            View view = tab.CustomView;
            TextView textView = view.FindViewById<TextView>(Resource.Id.tv_tabText);
            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.iv_tab);
            
            if (tab.Position == 0)
            {
                imageView.SetBackgroundResource(Resource.Drawable.tab_selected_home);
                textView.SetTextColor(Color.ParseColor("#FF5722"));
                rlToolbar.Visibility = ViewStates.Visible;
                tabMode = Home_TabLayout.home;
            }
            else if (tab.Position == 1)
            {
                imageView.SetBackgroundResource(Resource.Drawable.tab_unselected_smart_alt);
                textView.SetTextColor(Color.ParseColor("#FF5722"));
                rlToolbar.Visibility = ViewStates.Visible;
                tabMode = Home_TabLayout.smart;
            }
            else
            {
                imageView.SetBackgroundResource(Resource.Drawable.tab_unselected_me_alt);
                textView.SetTextColor(Color.ParseColor("#FF5722"));
                rlToolbar.Visibility = ViewStates.Gone;
                tabMode = Home_TabLayout.me;
            }
            animationClass.scaleView(imageView, 1.0f, 0.9f);
            animationClass.scaleView(imageView, 0.9f, 1.1f);
            animationClass.scaleView(textView, 1.0f, 0.9f);
            animationClass.scaleView(textView, 0.9f, 1.1f);

            ChangeLayout(tabMode);
        }

        /// <summary>
        /// Invisible keeps the sort button's space in the home toolbar, while Gone removes the
        /// refresh button from the smart toolbar.
        /// </summary>
        private void ChangeLayout(Home_TabLayout tabMode)
        {
            switch (tabMode)
            {
                case Home_TabLayout.home:
                    tvPlaceName.Visibility = ViewStates.Visible;
                    llRefresh.Visibility = ViewStates.Visible;
                    llSort.Visibility= ViewStates.Invisible;
                    break;

                case Home_TabLayout.smart:
                    tvPlaceName.Visibility = ViewStates.Visible;
                    llRefresh.Visibility = ViewStates.Gone;
                    llSort.Visibility = ViewStates.Visible;
                    break;

                case Home_TabLayout.me:
                    rlToolbar.Visibility = ViewStates.Gone;
                    break;
            }
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {
            View view = tab.CustomView;

            TextView textView = view.FindViewById<TextView>(Resource.Id.tv_tabText);
            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.iv_tab);

            if (tab.Position == 0)
            {
                imageView.SetBackgroundResource(Resource.Drawable.tab_unselected_home_alt);
                textView.SetTextColor(Color.ParseColor("#3c3c3c"));
            }
            else if (tab.Position == 1)
            {
                imageView.SetBackgroundResource(Resource.Drawable.tab_unselected_smart);
                textView.SetTextColor(Color.ParseColor("#3c3c3c"));
            }
            else
            {
                imageView.SetBackgroundResource(Resource.Drawable.tab_unselected_me);
                textView.SetTextColor(Color.ParseColor("#3c3c3c"));
            }
            animationClass.scaleView(imageView, 1.1f, 1.0f);
            animationClass.scaleView(textView, 1.1f, 1.0f);
        }

        #endregion
        #region Touches

        /// <summary>
        /// The add button depends on the tab: home opens device pairing with the SmartJoin flags
        /// reset; smart opens scenario creation only when the current place has devices and
        /// otherwise shows a warning; the me tab hides the toolbar, so it has no case. Place name,
        /// refresh and sort follow.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.ll_homeAddDevice:
                    switch (tabMode)
                    {
                        case Home_TabLayout.home:
                            SmartJoin.Instance.YWay = false;
                            SmartJoin.Instance.IsHidden = false;

                            Intent intent = new Intent(this, typeof(AddDeviceActivity));
                            StartActivity(intent);
                            break;

                        case Home_TabLayout.smart:
                            if (DB_Device.GetDevicesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).Count != 0)
                            {
                                Intent senarioIntent = new Intent(this, typeof(SenarioActivity));
                                StartActivity(senarioIntent);
                            }
                            else
                            {
                                Intent dialogIntent = new Intent(this, typeof(DialogActivity));
                                var model = new DialogModel()
                                {
                                    F_DialogPosition = DialogPosition.centerDialog,
                                    centerDialogType = CenterDialogType.Warning,
                                    F_ButtonType = ButtonType.Ok,
                                    F_Content = Resources.GetString(Resource.String.StringNoDeviceYet)
                                };
                                DBContext.SetObjectKeeper(model);
                                StartActivity(dialogIntent);
                            }
                            break;
                    }
                    break;

                case Resource.Id.tv_homeplaceName:
                    CreateSpinner();
                    break;

                case Resource.Id.ll_home_Refresh:
                    // CheckOnlineDevice hides this loader again once the sync reply arrives.
                    loader.ShowLoader();

                    AddDeviceToServer();
                    // Syncs directly only when no add request was sent; otherwise the add replies
                    // start the sync.
                    if (!addDeviceToServerFlag)
                    {
                        APIClient.Instance.SyncSmartDeviceWithServer(mobile);
                    }
                    break;

                case Resource.Id.ll_home_Sort:
                    // Flips sortMode, passes it to the smart fragment, and swaps the icon to show
                    // the current state.
                    if (!sortMode)
                    {
                        sortMode = true;
                        smartFragment.SetSortMode(sortMode);
                        ivSort.SetBackgroundResource(Resource.Drawable.ic_reorder_purple);
                    }
                    else
                    {
                        sortMode = false;
                        smartFragment.SetSortMode(sortMode);
                        ivSort.SetBackgroundResource(Resource.Drawable.ic_reorder_black);
                    }
                    break;
            }
        }

        /// <summary>
        /// Turns the search icon endlessly about its centre, one full turn per second;
        /// CheckOnlineDevice clears it when its loop finishes.
        /// </summary>
        private void RotateAnimation()
        {
            RotateAnimation rotateAnimation1 = new RotateAnimation(0, 360, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f)
            {
                RepeatCount = -1,
                RepeatMode = RepeatMode.Restart,
                Duration = 1000,
                Interpolator = new LinearInterpolator()
            };
            ivSearch.StartAnimation(rotateAnimation1);
        }

        /// <summary>
        /// Consumes every touch on the views it is attached to; DisableSmartTab attaches it.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return true;
        }
        #endregion
        #region LifeCycle
        /// <summary>
        /// The first resume checks for an app update. Later resumes reload the selected place,
        /// redraw the home pager and place name, refresh scenarios, reconnect to the cloud, and
        /// reset sorting to off.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            sortMode = false;

            if (!firstTime)
            {
                // The stored selection is looked up again by ID and saved back, so changes made to
                // the place on other screens appear here.
                T_Place temp = StorageHelper.SetSpinnerItemSelected(DB_Place.PlaceInfo(StorageHelper.SetSpinnerItemSelected(null).F_ID));

                if (temp != null)
                {
                    homeFragment.FillViewPager(temp.F_ID);

                    string newName = ResourceManager.getTextViewStringFromResources(temp.F_Name, this, JalsaNor.Helpers.LocaleHelper.GetLanguage());

                    if (string.IsNullOrEmpty(newName) || string.IsNullOrWhiteSpace(newName))
                    {
                        tvPlaceName.Text = temp.F_Name;
                    }
                    else
                    {
                        tvPlaceName.Text = newName;
                    }

                    // A place change clears searchFlag, ending any probe loop for the old place,
                    // then waits 3 seconds on a worker thread before adding and syncing;
                    // AddDeviceToServer sets searchFlag true again.
                    if (temp.F_ID != currentplaceID)
                    {
                        searchFlag = false;
                        new Thread(new ThreadStart(delegate
                        {
                            llRefresh.SetOnClickListener(null);

                            Thread.Sleep(3000);
                            AddDeviceToServer();
                            if (!addDeviceToServerFlag)
                            {
                                APIClient.Instance.SyncSmartDeviceWithServer(mobile);
                            }
                        })).Start();
                    }

                    // Updated after the comparison, so the next resume compares against this
                    // place.
                    currentplaceID = temp.F_ID;
                }

                smartFragment.FillSenarioList();
                UAPClient.Instance.ReConnectToCloud(false);

                smartFragment.SetSortMode(sortMode);
                ivSort.SetBackgroundResource(Resource.Drawable.ic_reorder_black);
			}
            else
            {
                AppUpdateChecker.Instance.CheckUpdate();
                StorageHelper.SetSpinnerItemSelected(null);
            }

            firstTime = false;
        }

        /// <summary>
        /// Detaches itself first, so only the first update answer is acted on. When an update
        /// exists, a Yes/No warning dialog is started with request code 46, which OnActivityResult
        /// matches.
        /// </summary>
        private void Instance_OnUpdateResponse(object sender, bool e)
        {
            AppUpdateChecker.Instance.OnUpdateResponse -= Instance_OnUpdateResponse;

            if (e)
            {
                var model = new DialogModel()
                {
                    centerDialogType = CenterDialogType.Warning,
                    F_DialogPosition = DialogPosition.centerDialog,
                    F_ButtonType = ButtonType.Yes_No,
                    F_Content = Resources.GetString(Resource.String.StringUpdateNow)
                };
                DBContext.SetObjectKeeper(model);

                Intent intent = new Intent(this, typeof(DialogActivity));
                StartActivityForResult(intent, 46);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Code 46 is the update dialog; an OK result opens the update page with ActionView.
            if (requestCode == 46)
            {
                if (resultCode == Result.Ok)
                {
                    Intent intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("http://app.example"));
                    StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// Wraps the loader calls in RunOnUiThread so this can be called from any thread.
        /// </summary>
        public void Loader(bool show)
        {
            if (show)
            {
                RunOnUiThread(() =>
                {
                    loader.ShowLoader();
                });
            }
            else
            {
                RunOnUiThread(() =>
                {
                    loader.HideLoaderOrError();
                });
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // These handlers are subscribed in OnStart and removed in OnStop, so server replies
            // that arrive while the activity is hidden are not handled here. The search and update
            // handlers are subscribed in OnCreate and removed in OnDestroy.
            APIClient.Instance.ServerSmartDeviceSyncEvent += Instance_ServerSmartDeviceSyncEvent;
            // OnCreate already subscribed this handler; removing it before adding leaves a single
            // subscription, so one sign-in reply is not handled twice.
            APIClient.Instance.ServerSignInResponseEvent -= Instance_ServerSignInResponseEvent;
            APIClient.Instance.ServerSignInResponseEvent += Instance_ServerSignInResponseEvent;
            APIClient.Instance.ServerAddDeleteSmartDeviceEvent += Instance_ServerAddDeleteSmartDeviceEvent;
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnStop()
        {
            base.OnStop();
            // Mirrors OnStart; a sign-in, sync or add reply that arrives after the activity stops
            // is not handled.
            APIClient.Instance.ServerSignInResponseEvent -= Instance_ServerSignInResponseEvent;
            APIClient.Instance.ServerSmartDeviceSyncEvent -= Instance_ServerSmartDeviceSyncEvent;
            APIClient.Instance.ServerAddDeleteSmartDeviceEvent -= Instance_ServerAddDeleteSmartDeviceEvent;
        }

        /// <summary>
        /// Removes the handlers attached in OnCreate and cancels every notification this app has
        /// posted.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            UAPClient.Instance.SearchOnlineEvent -= Instance_SearchOnlineEvent;
            AppUpdateChecker.Instance.OnUpdateResponse -= Instance_OnUpdateResponse;

            NotificationManager nManager = (NotificationManager)GetSystemService(Context.NotificationService);
            nManager.CancelAll();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }
        #endregion
    }
}
