/*
 * Shows and edits the notification settings of one device: an on/off switch and a title and body
 * for up to three device states. OnCreate loads the device from the local store using the
 * "DeviceUID" extra, shows a loader, and asks the API client for the device's share list. The
 * share-list response decides whether ReadSetting runs. ReadSetting fetches the switch state and
 * the three title/body pairs, and their response handlers fill the views and hide the loader.
 * Clicks on the switch or the edit button send the new values back through the same API client,
 * whose events are subscribed in OnCreate and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Controller
{
    [Activity(Label = "NotificationSettingActivtiy", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustNothing, ScreenOrientation = ScreenOrientation.Portrait)]
    public class NotificationSettingActivtiy : BaseActivity, CustomToolbar.IOnToolbarClick,View.IOnClickListener
    {
        /// <summary>
        /// llParent is the root passed to CloseKeyboard; llToolbar and llLoader host the toolbar
        /// and loader views built in code.
        /// </summary>
        LinearLayout llToolbar, llLoader,llParent;
        Switch sNotification;
        CustomToolbar toolbar;
        CustomLoader loader;
        /// <summary>
        /// Local record of the device, loaded once in OnCreate; it supplies the UID, the type that
        /// picks the state labels, and F_Extra11, which the share-list handler checks.
        /// </summary>
        T_Device device;
        TextView tvState1, tvState2, tvState3;
        /// <summary>
        /// Index n of the title and body fields maps to notification number n and to list entry n-1
        /// in the server responses.
        /// </summary>
        CustomEdittext etTitleState1, etTitleState2, etTitleState3, etBodyState1, etBodyState2, etBodyState3;
        Button btnEdit;
        CloseKeyboard closeKeyboard;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Views are not yet bound here, so only data lookups may come before FindView.
            string deviceUid = Intent.GetStringExtra("DeviceUID");
            device = DB_Device.DeviceInfo(deviceUid);
            SetContentView(Resource.Layout.activity_notfication_setting);
            // Toolbar and loader must exist before FindView, because FindView adds them to their
            // containers.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, Resource.String.notification_setting);
            loader = new CustomLoader(this);
            // The loader stays up until a notification response hides it or an error replaces it.
            loader.ShowLoader();

            FindView();
            closeKeyboard = new CloseKeyboard(this);
            // llParent is only assigned inside FindView, so this call must follow it.
            closeKeyboard.setupUI(llParent);
            Listener();
            Init();
            // Handlers are attached before the share-list request below, so its response event
            // finds a subscriber.
            SetEvent();
            TypefaceUtil typefaceUtil = new TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile,device.F_DeviceUID);
        }

        /// <summary>
        /// Every handler added here must have a matching removal in DismissEvent.
        /// </summary>
        private void SetEvent()
        {
            APIClient.Instance.ServerDeviceNotificationEvent += Instance_ServerDeviceNotificationEvent;
            APIClient.Instance.ServerDeviceNotificationListEvent += Instance_ServerDeviceNotificationListEvent;
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
        }

        /// <summary>
        /// Gates reading the settings on the share-list result. Valid always reads them. Invalid
        /// and ERROR read them only when F_Extra11 is -1; otherwise they replace the loader with a
        /// NoOwner or ServerError message. In that case ReadSetting is never called, so the form
        /// stays empty.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel serverMessageModel = e.GetInfo();
            ServerMessageModel.ServerResponseCode serverResponseCode = serverMessageModel.ResponseCode;
            switch(serverResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Valid:
                    ReadSetting();
                    break;
                case ServerMessageModel.ServerResponseCode.Invalid:
                    if (device.F_Extra11 == -1)
                    {
                        ReadSetting();
                    }
                    else
                    {
                        // The loader is a view, so it is changed on the UI thread.
                        RunOnUiThread(() => { 
                            loader.HideLoaderOrError();
                            loader.ShowError(NordaDor.ErrorType.NoOwner);
                        });
                    }
                    break;
                case ServerMessageModel.ServerResponseCode.ERROR:
                    if (device.F_Extra11 == -1)
                    {
                        ReadSetting();
                    }
                    else
                    {
                        RunOnUiThread(() => {
                            loader.HideLoaderOrError();
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Issues two independent reads whose answers come back through separate events, in no
        /// fixed order. Both read calls are the same APIs the click handler uses for writing:
        /// DeviceNotification with false where the switch passes true, and DeviceNotificationInfo
        /// with a null list where the edit button passes three entries.
        /// </summary>
        private void ReadSetting()
        {
            APIClient.Instance.DeviceNotification(HomeActivity.mobile, device.F_DeviceUID, false, false);
            APIClient.Instance.DeviceNotificationInfo(HomeActivity.mobile, device.F_DeviceUID, null);
        }

        /// <summary>
        /// Fills the three title/body pairs from the server list. A null list in a Valid response
        /// opens a warning dialog instead. Invalid and ERROR leave the fields unchanged.
        /// </summary>
        private void Instance_ServerDeviceNotificationListEvent(object source, ServerSmartDeviceNotificationListResponseEvent e)
        {
            ServerMessageModel serverMessageModel = e.GetInfo();
            ServerMessageModel.ServerResponseCode serverResponseCode = serverMessageModel.ResponseCode;
            switch(serverResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Valid:
                    // Indexes 0, 1 and 2 are read without a length check, so a Valid list must
                    // hold at least three entries in state order.
                    List<SMDNModel> list = e.GeNotificationList();
                    if(list == null)
                    {
                        Intent it = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel()
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_Content = this.Resources.GetString(Resource.String.request_error),
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            centerDialogType = NordaDor.CenterDialogType.Warning
                        };
                        // DialogActivity reads its content from this shared holder, so the model
                        // must be stored before the activity starts.
                        DBContext.SetObjectKeeper(dialog);
                        StartActivity(it);
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            etTitleState1.SetEditTextVal(list[0].F_NotificationTitle);
                            etTitleState2.SetEditTextVal(list[1].F_NotificationTitle);
                            etTitleState3.SetEditTextVal(list[2].F_NotificationTitle);

                            etBodyState1.SetEditTextVal(list[0].F_NotificationBody);
                            etBodyState2.SetEditTextVal(list[1].F_NotificationBody);
                            etBodyState3.SetEditTextVal(list[2].F_NotificationBody);
                        });
                    }
                    break;
                case ServerMessageModel.ServerResponseCode.Invalid:
                    break;
                case ServerMessageModel.ServerResponseCode.ERROR:
                    break;
            }
            // Runs after every branch, so the loader is hidden even when the list failed or was
            // null.
            RunOnUiThread(() => { loader.HideLoaderOrError(); });
        }

        /// <summary>
        /// Picks the state labels by numeric device type. Types 6, 7 and 5 set only the first two
        /// labels, so tvState3 keeps whatever the layout gives it. An unlisted type leaves all
        /// three labels unchanged.
        /// </summary>
        private void Init()
        {
            switch (device.F_DeviceType)
            {
                case 6://smartPlug
                    tvState1.Text = this.Resources.GetString(Resource.String.smartplug_on);
                    tvState2.Text = this.Resources.GetString(Resource.String.state_notification);
                    break;
                case 7://remoteController
                    tvState1.Text = this.Resources.GetString(Resource.String.switch_on);
                    tvState2.Text = this.Resources.GetString(Resource.String.switch_off);
                    break;
                case 5://SmartDimmer
                    tvState1.Text = this.Resources.GetString(Resource.String.dimmer_on);
                    tvState2.Text = this.Resources.GetString(Resource.String.dimmer_off);
                    break;
                case 14://SmartPlug3
                    tvState1.Text = this.Resources.GetString(Resource.String.smartplug3_on);
                    tvState2.Text = this.Resources.GetString(Resource.String.smartplug3_off);
                    tvState3.Text = this.Resources.GetString(Resource.String.smartplug3_down);
                    break;
                case 17://Electronic I
                    tvState1.Text = this.Resources.GetString(Resource.String.electronic_state_on);
                    tvState2.Text = this.Resources.GetString(Resource.String.electronic_state_off);
                    tvState3.Text = this.Resources.GetString(Resource.String.electronic_trial);
                    break;
                case 18://Electronic II
                    tvState1.Text = this.Resources.GetString(Resource.String.electronicII_state_on);
                    tvState2.Text = this.Resources.GetString(Resource.String.electronicII_state_off);
                    tvState3.Text = this.Resources.GetString(Resource.String.electronicII_alarm);
                    break;
            }
        }

        /// <summary>
        /// Sets the switch from the server's Description. Only the exact text "Enabled" checks it,
        /// and any other description unchecks it. For example, "enabled" in lower case would leave
        /// the switch off.
        /// </summary>
        private void Instance_ServerDeviceNotificationEvent(object source, ServerResponseEvent e)
        {
            ServerMessageModel serverMessageModel = e.GetInfo();
            ServerMessageModel.ServerResponseCode serverResponseCode = serverMessageModel.ResponseCode;
            switch(serverResponseCode) { 
                case ServerMessageModel.ServerResponseCode.Valid:
                    RunOnUiThread(() =>
                    {
                        if (serverMessageModel.Description == "Enabled")
                        {
                            sNotification.Checked = true;
                        }
                        else
                        {
                            sNotification.Checked = false;
                        }
                        loader.HideLoaderOrError();
                    });
                    break;
                case ServerMessageModel.ServerResponseCode.Invalid:
                    // The loader is not hidden first here, unlike the share-list error paths.
                    RunOnUiThread(() => { loader.ShowError(NordaDor.ErrorType.ServerError); });
                    break;
                case ServerMessageModel.ServerResponseCode.ERROR:
                    RunOnUiThread(() => { loader.ShowError(NordaDor.ErrorType.ServerError); });
                    break;
            }
        }
        void Listener()
        {
            sNotification.SetOnClickListener(this);
            btnEdit.SetOnClickListener(this);
        }
        void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_toolbar_container);
            llLoader = FindViewById<LinearLayout>(Resource.Id.ll_loader_container);
            
            sNotification = FindViewById<Switch>(Resource.Id.s_notification);
            tvState1 = FindViewById<TextView>(Resource.Id.tv_state1);
            tvState2 = FindViewById<TextView>(Resource.Id.tv_state2);
            tvState3 = FindViewById<TextView>(Resource.Id.tv_state3);

            etTitleState1 = FindViewById<CustomEdittext>(Resource.Id.et_title_state1);
            etTitleState2 = FindViewById<CustomEdittext>(Resource.Id.et_title_state2);
            etTitleState3 = FindViewById<CustomEdittext>(Resource.Id.et_title_state3);

            etBodyState1 = FindViewById<CustomEdittext>(Resource.Id.et_body_state1);
            etBodyState2 = FindViewById<CustomEdittext>(Resource.Id.et_body_state2);
            etBodyState3 = FindViewById<CustomEdittext>(Resource.Id.et_body_state3);

            btnEdit = FindViewById<Button>(Resource.Id.btn_edit);

            llToolbar.AddView(toolbar);
            llLoader.AddView(loader);
            llParent = FindViewById<LinearLayout>(Resource.Id.content);
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {            
        }
        /// <summary>
        /// Removing the handlers stops the shared APIClient instance from calling into this
        /// destroyed activity and keeps it from holding a reference to it.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            DismissEvent();
        }

        private void DismissEvent()
        {
            APIClient.Instance.ServerDeviceNotificationEvent -= Instance_ServerDeviceNotificationEvent;
            APIClient.Instance.ServerDeviceNotificationListEvent -= Instance_ServerDeviceNotificationListEvent;
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
        }

        /// <summary>
        /// Both buttons write to the server and do not update the views themselves. Any result
        /// arrives through the same event handlers used for the initial read.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btn_edit://change notification setting
                    // Builds one entry per state, numbered 1 to 3, from the current field text.
                    // All three are sent even for device types that label only two states.
                    List<SMDNModel> notification = new List<SMDNModel>();
                    notification.Add(new SMDNModel()
                    {
                        F_DeviceUID = device.F_DeviceUID,
                        F_NotificationNumber = 1,
                        F_NotificationTitle = etTitleState1.GetEditTextVal(),
                        F_NotificationBody = etBodyState1.GetEditTextVal()
                    });
                    notification.Add(new SMDNModel()
                    {
                        F_DeviceUID = device.F_DeviceUID,
                        F_NotificationNumber = 2,
                        F_NotificationTitle = etTitleState2.GetEditTextVal(),
                        F_NotificationBody = etBodyState2.GetEditTextVal()
                    });
                    notification.Add(new SMDNModel()
                    {
                        F_DeviceUID = device.F_DeviceUID,
                        F_NotificationNumber = 3,
                        F_NotificationTitle = etTitleState3.GetEditTextVal(),
                        F_NotificationBody = etBodyState3.GetEditTextVal()
                    });
                    APIClient.Instance.DeviceNotificationInfo(HomeActivity.mobile, device.F_DeviceUID, notification);
                    break;
                case Resource.Id.s_notification://enable or disable notification
                    // The switch has already toggled when this listener runs, so Checked is the
                    // requested new state. The UID comes from the launching Intent extra, the same
                    // value used to load device.
                    APIClient.Instance.DeviceNotification(HomeActivity.mobile, Intent.GetStringExtra("DeviceUID"), true, sNotification.Checked);
                    break;
            }
        }

        public void rightIcon2Clicked()
        {
        }
    }
}
