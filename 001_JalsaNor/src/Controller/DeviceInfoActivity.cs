/*
 * Shows a stored device's ID and its hardware and software versions, and drives a firmware update
 * check and the update itself. OnResume subscribes to the search and server events, then Init
 * starts a one-shot online search whose answer fills deviceInfo and the labels. Tapping Check
 * Update first asks the server for the device's share list. That answer leads to
 * CheckDeviceUpdateAvalible, and its answer opens an Ok/Later or an information dialog. Accepting
 * forces a cloud update and opens a progress dialog, which UpdateErrorEvent and a timeout thread
 * close through EventPooler. Every dialog gets its DialogModel through DBContext.SetObjectKeeper
 * before DialogActivity starts.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;

using Newtonsoft.Json;

using MelsaLix;
using MelsaLix.Models.DbModel;

using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;

using static JalsaNor.Objects.CustomToolbar;
using System.Threading;
using MelsaLix.Models.PropertyModel;
using MelsaLix.Models;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.APIModel;

namespace JalsaNor.Controller
{
    [Activity(Label = "DeviceInfoActivity", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DeviceInfoActivity : BaseActivity, View.IOnClickListener , IOnToolbarClick
    {
        //UI
        TextView tvID, tvHardware, tvSoftware, tvCheckUpdate;
        /// <summary>
        /// Device row deserialized from the DeviceInfo JSON extra. Its F_DeviceUID is used to match
        /// search results and update reports, and its F_Extra11 decides what happens on share-list
        /// errors.
        /// </summary>
        MelsaLix.Models.DbModel.T_Device device;

        LinearLayout llToolbar;  
        LinearLayout llLoader;

        RelativeLayout rlCheckUpdate;

        CustomToolbar toolbar;

        CustomLoader loader;

        /// <summary>
        /// Update URL, taken from the Description of an Ok check-update answer and later handed to
        /// ForceDeviceToUpdateFromCloud if the user accepts.
        /// </summary>
        string updateUrl;
        /// <summary>
        /// True while the update progress dialog is open, and Init skips the online search during
        /// that time. It is set when the update starts and cleared when the progress dialog returns
        /// a result.
        /// </summary>
        bool dialogShow = false;

        /// <summary>
        /// Latest search result whose deviceID matched this device. It stays null until the search
        /// answers, and while it is null the share-list handler shows a server error instead of
        /// checking for updates.
        /// </summary>
        OnlineDevicesModel deviceInfo;

        /// <summary>
        /// Seconds counted by UpdateFailCounter. Every Start status resets it to 0, so the timeout
        /// measures silence since the last progress report rather than total update time.
        /// </summary>
        int failCount;
        /// <summary>
        /// Loop flag for UpdateFailCounter; Fail and Success statuses clear it so the counting
        /// thread ends.
        /// </summary>
        bool checkFailed;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_deviceinfo);

            // device info
            device = JsonConvert.DeserializeObject<MelsaLix.Models.DbModel.T_Device>(Intent.GetStringExtra("DeviceInfo"));

            // The toolbar and loader are built before FindView, because FindView adds both into
            // their layout slots.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, Resource.String.TXT_DEVICE_INFO_TOOLBARTITLE);

            loader = new CustomLoader(this);

            // UI
            FindView();

            // Listener
            Listener();
        }

        /// <summary>
        /// Handles the server's answer to CheckDeviceUpdateAvalible. On Ok, Description carries the
        /// update URL and an Ok/Later dialog is started for result. On ErrorSend, the exact
        /// Description text picks either the up-to-date dialog or the update-error dialog. On
        /// ErrorGet, the loader shows a server error. Loader changes are posted with RunOnUiThread,
        /// because the handler is raised by APIClient rather than by a view.
        /// </summary>
        private void Instance_ServerSmartDeviceCheckUpdateEvent(object source, ServerResponseEvent e)
        {
            ServerMessageModel message = e.GetInfo();

            switch (message.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Ok:
                    updateUrl = message.Description;

                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                    });

                    Intent intent = new Intent(this, typeof(DialogActivity));
                    DialogModel dialogModel = new DialogModel()
                    {
                        F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                        F_ButtonType = NordaDor.ButtonType.Ok_Later,
                        F_Content = Resources.GetString(Resource.String.TXT_DEVICEINFO_UPDATE_CENTER_DIALOG),
                        F_FloatingMode = true
                    };
                    // The dialog model is handed over through DBContext's object keeper rather
                    // than as an intent extra. It must therefore be stored before the activity
                    // starts, and each later dialog replaces it.
                    DBContext.SetObjectKeeper(dialogModel);

                    // Started for result so that OnActivityResult, under
                    // DeviceInfo_UpdateCheckDialog, can start the update only when the user
                    // answered Ok.
                    StartActivityForResult(intent, ((int)NordaDor.RequestCode.DeviceInfo_UpdateCheckDialog));
                    break;
                case ServerMessageModel.ServerResponseCode.ErrorSend:
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                    });

                    // Only these two exact strings lead to a dialog. Any other ErrorSend
                    // description only hides the loader.
                    if (message.Description == "Your device is up to date")
                    {
                        Intent macthVersionIntent = new Intent(this, typeof(DialogActivity));
                        
                        DialogModel dialogModel1 = new DialogModel()
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = Resources.GetString(Resource.String.TXT_DEVICEINFO_ALREADYUP_CENTER_DIALOG),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialogModel1);
                        StartActivity(macthVersionIntent);
                    }
                    else if(message.Description == "Error in action")
                    {
                        Intent macthVersionIntent = new Intent(this, typeof(DialogActivity));
                        
                        DialogModel dialogModel1 = new DialogModel()
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = Resources.GetString(Resource.String.TXT_DEVICEINFO_UPDATEERROR_CENTER_DIALOG),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialogModel1);
                        StartActivity(macthVersionIntent);
                    }
                    break;
                case ServerMessageModel.ServerResponseCode.ErrorGet:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(NordaDor.ErrorType.ServerError);
                    });
                    break;
            }
        }

        private void Listener()
        {
            // Only the Check Update row gets a click listener; the labels are display-only.
            rlCheckUpdate.SetOnClickListener(this);
        }

        /// <summary>
        /// Starts one online search for this device unless an update is in progress. The search
        /// runs on a new thread so the UI thread is not blocked. A return of 0 is shown as a server
        /// error; otherwise the answer arrives later through SearchOnlineEvent.
        /// </summary>
        private void Init()
        {
            if (!dialogShow)
            {
                RunOnUiThread(() =>
                {
                    tvCheckUpdate.Typeface = Helpers.TypefaceUtil.GetTypeFace(tvCheckUpdate.Text);
                    // The loader stays up until Instance_SearchOnlineEvent hides it on the first
                    // search result, or until a 0 return turns it into an error.
                    loader.ShowLoader();

                    new Thread(() =>
                    {
                        if (UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false) == 0) // false - dont want it to loop, only 1 time
                        {
                            RunOnUiThread(() =>
                            {
                                loader.ShowError(NordaDor.ErrorType.ServerError);
                            });
                        }
                    }).Start();
                });
            }
        }

        private void FindView()
        {
            // CheckUpdate Section
            tvID = FindViewById<TextView>(Resource.Id.tvDeviceInfoID);

            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);

            tvHardware = FindViewById<TextView>(Resource.Id.tvDeviceInfoHardware);
            tvSoftware = FindViewById<TextView>(Resource.Id.tvDeviceInfoSoftware);
            rlCheckUpdate = FindViewById<RelativeLayout>(Resource.Id.rlDeviceSettingCheckUpdate);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);

            llLoader.AddView(loader);

            tvCheckUpdate = FindViewById<TextView>(Resource.Id.tvDeviceSettingCheckUpdate);

        }

        /// <summary>
        /// UpdateErrorEvent is attached in OnActivityResult, not in OnResume, so it is detached
        /// here rather than in OnPause. This way update status keeps arriving while the progress
        /// dialog covers this activity and it is paused.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UAPClient.Instance.UpdateErrorEvent -= Instance_UpdateErrorEvent;
        }

        protected override void OnPause()
        {
            base.OnPause();
            // These removals mirror the additions in OnResume, so every resume leaves exactly one
            // subscription per event.
            UAPClient.Instance.SearchOnlineEvent -= Instance_SearchOnlineEvent;
            APIClient.Instance.ServerSmartDeviceCheckUpdateEvent -= Instance_ServerSmartDeviceCheckUpdateEvent;
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;


        }

        /// <summary>
        /// Handlers are attached before Init, so a fast search answer cannot arrive before its
        /// handler exists. Because this runs on every return to the screen, the search repeats
        /// after each dialog unless dialogShow is set.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            UAPClient.Instance.SearchOnlineEvent += Instance_SearchOnlineEvent;
            APIClient.Instance.ServerSmartDeviceCheckUpdateEvent += Instance_ServerSmartDeviceCheckUpdateEvent;
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;

            Init();
        }

        /// <summary>
        /// Answer to ListShareSmartDeviceWithUser, sent when Check Update is tapped. The update
        /// check needs deviceInfo's version numbers, so a missing search result is shown as a
        /// server error. Ok goes straight to the update check. On ErrorSend or ErrorGet the check
        /// still goes ahead only when device.F_Extra11 is -1. Otherwise ErrorSend shows NoOwner and
        /// ErrorGet shows a server error.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel message = e.GetInfo();

            if (deviceInfo == null)
            {
                RunOnUiThread(() =>
                {
                    loader.ShowError(NordaDor.ErrorType.ServerError);
                });
                return;
            }
            
            switch (message.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Ok:
                    // Version and revision numbers are sent as separate strings; for example,
                    // software 3.4 is sent as "3" and "4".
                    APIClient.Instance.CheckDeviceUpdateAvalible(HomeActivity.mobile, deviceInfo.deviceID, deviceInfo.HardwareVersion.ToString(), deviceInfo.HardwareRevision.ToString(), deviceInfo.SoftwareVersion.ToString(), deviceInfo.SoftwareRevision.ToString());
                    break;
                case ServerMessageModel.ServerResponseCode.ErrorSend:
                    if (device.F_Extra11 == -1)
                    {
                        APIClient.Instance.CheckDeviceUpdateAvalible(HomeActivity.mobile, deviceInfo.deviceID, deviceInfo.HardwareVersion.ToString(), deviceInfo.HardwareRevision.ToString(), deviceInfo.SoftwareVersion.ToString(), deviceInfo.SoftwareRevision.ToString());
                    }
                    else
                    {
                        loader.ShowError(NordaDor.ErrorType.NoOwner);
                    }
                    break;
                case ServerMessageModel.ServerResponseCode.ErrorGet:
                    if (device.F_Extra11 == -1)
                    {
                        APIClient.Instance.CheckDeviceUpdateAvalible(HomeActivity.mobile, deviceInfo.deviceID, deviceInfo.HardwareVersion.ToString(), deviceInfo.HardwareRevision.ToString(), deviceInfo.SoftwareVersion.ToString(), deviceInfo.SoftwareRevision.ToString());
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// A search result may describe another device. Only the one whose deviceID equals
        /// F_DeviceUID, ignoring case, is stored and shown. The loader is hidden for any result,
        /// matching or not.
        /// </summary>
        private void Instance_SearchOnlineEvent(object source, SearchOnlineDeviceEvent e)
        {
            RunOnUiThread(() =>
            {
                //UI
                OnlineDevicesModel info = e.GetInfo();

                if (info.deviceID.ToLower() == device.F_DeviceUID.ToLower())
                {
                    deviceInfo = info;
                    // The ID is shown upper-cased. Versions are shown as version.revision, so
                    // hardware version 2 with revision 1 reads 2.1.
                    tvID.Text = deviceInfo.deviceID.ToUpper();
                    tvHardware.Text = deviceInfo.HardwareVersion.ToString() + "." + deviceInfo.HardwareRevision.ToString();
                    tvSoftware.Text = deviceInfo.SoftwareVersion.ToString() + "." + deviceInfo.SoftwareRevision.ToString();
                }

                loader.HideLoaderOrError();
            });
        }

        /// <summary>
        /// The update flow starts with the share-list request. The loader stays up until the
        /// share-list or check-update handler hides it or shows an error.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.rlDeviceSettingCheckUpdate:
                    APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
                    loader.ShowLoader();
                    break;
            }
        }

        /// <summary>
        /// Acts on results from the two dialogs this screen starts for result. Other request codes
        /// are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch ((NordaDor.RequestCode)requestCode)
            {
                case NordaDor.RequestCode.DeviceInfo_UpdateCheckDialog:
                    // Removing the handler before adding it means a repeated update check never
                    // leaves two subscriptions, which would double every status report.
                    UAPClient.Instance.UpdateErrorEvent -= Instance_UpdateErrorEvent;
                    UAPClient.Instance.UpdateErrorEvent += Instance_UpdateErrorEvent;

                    // The && short-circuits, so the update command is sent only when the user
                    // pressed Ok. If ForceDeviceToUpdateFromCloud returns anything but 1, no
                    // progress dialog or timeout starts.
                    if (resultCode == Result.Ok && UAPClient.Instance.ForceDeviceToUpdateFromCloud(device.F_DeviceUID, updateUrl) == 1)
                    {

                        // setups fail counter
                        dialogShow = true;
                        new Thread(() =>
                        {
                            UpdateFailCounter();
                        }).Start();

                        Intent intent = new Intent(this, typeof(DialogActivity));
                        // Non-floating and without buttons, this dialog can only be closed by the
                        // pooler events that end the update.
                        DialogModel dialogModel = new DialogModel()
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            centerDialogType = NordaDor.CenterDialogType.ProgressBar,
                            F_ButtonType = NordaDor.ButtonType.NOButton,
                            F_Content = Resources.GetString(Resource.String.TXT_DEVICEINFO_UPDATING_CENTER_DIALOG),
                            F_FloatingMode = false
                        };
                        DBContext.SetObjectKeeper(dialogModel);


                        StartActivityForResult(intent, ((int)NordaDor.RequestCode.DeviceInfo_progressbar));
                    }
                    break;
                case NordaDor.RequestCode.DeviceInfo_progressbar:
                    // The progress dialog has closed, so the next OnResume runs the device search
                    // again.
                    dialogShow = false;
                    break;
            }
        }

        /// <summary>
        /// Timeout for the update, run on its own thread. It adds one per second while checkFailed
        /// is true. Start statuses reset failCount to 0, while Fail and Success clear checkFailed
        /// so the loop ends after its current sleep. If ten seconds pass with no status, failCount
        /// reaches 10, the progress dialog is closed and an error dialog is shown. For example, if
        /// a Start arrives at second 7, the count restarts and the timeout fires 10 seconds after
        /// that report.
        /// </summary>
        private void UpdateFailCounter()
        {
            checkFailed = true;
            failCount = 0;
            while (checkFailed)
            {
                failCount++;
                Thread.Sleep(1000);

                if (failCount == 10)
                {
                    // close progress bar
                    PoolerEventInfo closeProgbarEvent = new PoolerEventInfo();
                    // The identifier is set on the shared pooler just before InvokeEvent, because
                    // it tells the listener which action the event stands for. The two calls must
                    // stay in this order.
                    EventPooler.Instance.EventIdentifier = "FailProgress";
                    EventPooler.Instance.InvokeEvent(closeProgbarEvent);

                    // error dialog
                    RunOnUiThread(() =>
                    {
                        Intent intentDevice = new Intent(this, typeof(DialogActivity));
                        DialogModel dialogModel = new DialogModel()
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = Resources.GetString(Resource.String.TXT_DEVICEINFO_UPDATEERROR_CENTER_DIALOG),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialogModel);
                        StartActivity(intentDevice);
                    });
                    // The loop leaves here after the timeout, because checkFailed is still true at
                    // this point.
                    break;
                }
            }
        }
        /// <summary>
        /// Handles update status reports from the device. Fail and Success stop the timeout, close
        /// the progress dialog with FailProgress or SuccessProgress, and show an error or a success
        /// dialog. Start resets the timeout and forwards the percent as UpdateProgress.
        /// </summary>
        private void Instance_UpdateErrorEvent(object source, DeviceUpdateEventError e)
        {
            DeviceUpdateStatusModel deviceUpdateStatusModel = e.GetInfo();

            switch (deviceUpdateStatusModel.Status)
            {
                case DeviceUpdateStatus.Fail: // error
                    // resets fail counter
                    checkFailed = false;
                    // Resetting the count to 0 keeps the timeout thread from hitting 10 after it
                    // wakes, so it exits through the cleared checkFailed flag instead.
                    failCount = 0;

                    // close progress bar
                    PoolerEventInfo closeProgEvent = new PoolerEventInfo();
                    EventPooler.Instance.EventIdentifier = "FailProgress";
                    EventPooler.Instance.InvokeEvent(closeProgEvent);

                    // error dialog
                    RunOnUiThread(() =>
                    {
                        Intent intentDevice = new Intent(this, typeof(DialogActivity));
                        DialogModel dialogModel = new DialogModel()
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = Resources.GetString(Resource.String.TXT_DEVICEINFO_UPDATEERROR_CENTER_DIALOG),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialogModel);
                        StartActivity(intentDevice);
                    });
                    break;

                case DeviceUpdateStatus.Start: // ongoing
                    // resets fail counter
                    failCount = 0;

                    // show progress bar
                    PoolerEventInfo showProgbarEvent = new PoolerEventInfo();
                    EventPooler.Instance.EventIdentifier = "UpdateProgress";
                    // Progress is forwarded only for reports whose answerID matches this device,
                    // ignoring case. Reports for other devices still reset the timeout above.
                    if (!string.IsNullOrEmpty(deviceUpdateStatusModel.answerID) && deviceUpdateStatusModel.answerID.ToLower() == device.F_DeviceUID.ToLower())
                    {

                        showProgbarEvent.Value = deviceUpdateStatusModel.percent;
                        EventPooler.Instance.InvokeEvent(showProgbarEvent);
                    }
                    break;

                case DeviceUpdateStatus.Success: // done
                    // resets fail counter
                    checkFailed = false;
                    failCount = 0;

                    // close progress bar
                    PoolerEventInfo closeProgEvent2 = new PoolerEventInfo();
                    EventPooler.Instance.EventIdentifier = "SuccessProgress";
                    EventPooler.Instance.InvokeEvent(closeProgEvent2);

                    // success dialog
                    RunOnUiThread(() =>
                    {
                        // success
                        Intent intentDevice = new Intent(this, typeof(DialogActivity));
                        DialogModel dialogModel = new DialogModel()
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = Resources.GetString(Resource.String.TXT_DEVICEINFO_SUCCESS_CENTER_DIALOG),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialogModel);
                        StartActivity(intentDevice);
                    });
                    break;
            }
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {
        }

        public void rightIcon2Clicked()
        {
        }
    }
}
