/*
 * Shows a settings menu for one device that arrives as JSON in the "DeviceInfo_Edit" intent extra:
 * it fills in the name, room, place and picture, and opens a separate activity for each menu row.
 * OnCreate has to create the toolbar and loader before FindView, because FindView adds them to
 * their layouts, and Init and Listener use the views that FindView looks up. Deleting starts with
 * a confirmation dialog whose result comes back to OnActivityResult. Depending on F_Extra11, the
 * device and its scene commands are then removed from the local database at once, or only after
 * the server answers in Instance_ServerAddDeleteSmartDeviceEvent. The toolbar's right icon asks
 * the server for the device's share list; its handler is attached in OnResume and removed in
 * OnPause, and every dialog gets its content through DBContext.SetObjectKeeper before
 * DialogActivity starts.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using Android.Graphics;
using MelsaLix.Models;
using static Java.Util.Jar.Attributes;
using JalsaNor.Helpers;
using JalsaNor.Controller.Base;
using Java.Lang.Reflect;
using JalsaNor.Handlers;
using JalsaNor.Objects;
using static JalsaNor.Objects.CustomToolbar;
using JalsaNor.Models;
using static Android.Graphics.ImageDecoder;
using static JalsaNor.Helpers.NordaDor;

namespace JalsaNor.Controller
{
    [Activity(Label = "EditDeviceInfoActivity", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation)]
    public class EditDeviceInfoActivity : BaseActivity, View.IOnClickListener, IOnToolbarClick
    {
        /// <summary>
        /// Raw JSON from the intent, passed unchanged to child screens; OnStart rebuilds it from
        /// the reloaded record so later child screens get current data.
        /// </summary>
        String deviceJson;
        T_Device device;
        /// <summary>
        /// Set only in Init, and only when the device's room is found; otherwise it stays null and
        /// OnClick serializes that null into the "Place" extra.
        /// </summary>
        T_Place place;

        TextView tvDeviceName;
        TextView tvRomeName;
        TextView tvPlaceName;
        ImageView ivDevicePic;

        RelativeLayout rlDeviceEdit;
        RelativeLayout rlDeviceHardwareInfo;
        RelativeLayout rlDeviceSetting;
        RelativeLayout rlDeviceSharing;
        RelativeLayout rlNotificationSetting;
        RelativeLayout rlYwaYSetting;
        RelativeLayout rlDeviceScene;

        Button btnDelete;

        /// <summary>
        /// Lets OnStart skip the reload on the first start, since OnCreate has just run Init, and
        /// reload on every later start, such as when coming back from a child screen.
        /// </summary>
        private bool shouldExcuteOnResume;

        LinearLayout llToolbar;
        LinearLayout llLoader;
        LinearLayout llPlaceName;

        CustomToolbar toolbar;
        /// <summary>
        /// Copied from HomeActivity.mobile in OnCreate and sent with the server delete request.
        /// </summary>
        string mobile;
        CustomLoader loader;
        /// <summary>
        /// Written only by WifiSettings when the toolbar's right icon is clicked; the share list
        /// handler reads it to choose between the timeout text and the network error text.
        /// </summary>
        bool internetConnection;

        /// <summary>
        /// The steps run in a fixed order: the content view first, then the toolbar and loader
        /// (FindView inserts them), then FindView, and only then Init and Listener, which both use
        /// the views FindView stored.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mobile = HomeActivity.mobile;
            SetContentView(Resource.Layout.layout_edit_device_info);

            shouldExcuteOnResume = false;

            // Both the JSON string and the object made from it are kept, because child screens get
            // the string while the rest of the class reads fields from the object.
            deviceJson = Intent.GetStringExtra("DeviceInfo_Edit");
            device = JsonConvert.DeserializeObject<T_Device>(deviceJson);

            // This activity also serves as the toolbar's click target through IOnToolbarClick, so
            // leftIconClicked and rightIconClicked below receive the icon taps.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_qrCode, 0);
            loader = new CustomLoader(this);

            FindView();

            Init();

            Listener();

            TypefaceUtil tp = new TypefaceUtil(this);
            tp.setFontTest(false, null);
        }

        #region RegisterService
        /// <summary>
        /// Called from OnResume and undone by DismissEvent in OnPause, so the share list handler is
        /// attached only while the screen is in the foreground and is not added twice after
        /// repeated resumes.
        /// </summary>
        private void setEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
        }

        private void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
        }
        #endregion

        /// <summary>
        /// One listener handles the delete button and all seven rows; OnClick tells them apart by
        /// view id.
        /// </summary>
        private void Listener()
        {
            rlDeviceEdit.SetOnClickListener(this);
            rlDeviceHardwareInfo.SetOnClickListener(this);
            rlDeviceSetting.SetOnClickListener(this);
            btnDelete.SetOnClickListener(this);
            rlDeviceSharing.SetOnClickListener(this);
            rlNotificationSetting.SetOnClickListener(this);
            rlYwaYSetting.SetOnClickListener(this);
            rlDeviceScene.SetOnClickListener(this);
        }

        /// <summary>
        /// Sets row visibility from category and type, then fills in text and image; it runs from
        /// OnCreate and again from OnStart after a reload. The category test comes first, so the
        /// type 12, 14 and 18 branches apply only when F_DeviceCategory is not 2. Example: category
        /// 2 with type 17 shows both the notification and the device setting rows, while category 2
        /// with any other type shows notification and hides device setting. Rows not touched by the
        /// matching branch keep their earlier visibility.
        /// </summary>
        private void Init()
        {
            if (device.F_DeviceCategory == 2)
            {
                rlNotificationSetting.Visibility = ViewStates.Visible;
                rlDeviceSetting.Visibility = ViewStates.Gone;

                if (device.F_DeviceType == 17)
                {
                    rlNotificationSetting.Visibility = ViewStates.Visible;
                    rlDeviceSetting.Visibility = ViewStates.Visible;
                }
            }
            else if (device.F_DeviceType == 12)
            {
                rlDeviceSetting.Visibility = ViewStates.Gone;
            }
            else if (device.F_DeviceType == 14)
            {
                rlNotificationSetting.Visibility = ViewStates.Visible;
                rlDeviceSetting.Visibility = ViewStates.Gone;
            }
            else if (device.F_DeviceType == 18)
            {
                rlNotificationSetting.Visibility = ViewStates.Visible;
                rlDeviceSetting.Visibility = ViewStates.Gone;
                rlYwaYSetting.Visibility = ViewStates.Gone;
                rlDeviceScene.Visibility = ViewStates.Gone;
            }

            tvDeviceName.Text = device.F_DeviceName;

            // When no room is found, the place row's visibility is left as it was and place keeps
            // its earlier value.
            T_Room room = DB_Room.RoomInfo(device.F_RoomID);
            if(room != null)
            {
                llPlaceName.Visibility = ViewStates.Visible;
                place = DB_Place.PlaceInfo(room.F_PlaceID);

                // The stored name is used as a key for a localized string. When the lookup returns
                // null, empty or only whitespace, the stored name is shown as it is.
                string placeName = ResourceManager.getTextViewStringFromResources(place.F_Name, this, LocaleHelper.GetLanguage());
                if (string.IsNullOrEmpty(placeName) || string.IsNullOrWhiteSpace(placeName))
                {
                    tvPlaceName.Text = place.F_Name;
                }
                else
                {
                    tvPlaceName.Text = placeName;
                }

                // The room name gets the same fallback: the localized text if there is any, else
                // the stored F_Name.
                string romeName = ResourceManager.getTextViewStringFromResources(room.F_Name, this, LocaleHelper.GetLanguage());
                if (string.IsNullOrEmpty(romeName) || string.IsNullOrWhiteSpace(romeName))
                {
                    tvRomeName.Text = room.F_Name;
                }
                else
                {
                    tvRomeName.Text = romeName;
                }
               

            }

            // A value of 1 means the picture is a bundled drawable looked up by its resource name;
            // any other value decodes F_ImageBlob over its full length as an encoded bitmap.
            if(device.F_ImageFromResource == 1)
            {
                ivDevicePic.SetImageResource(GetResourceIDByName.GetResource(device.F_ImageResourceID));
            }
            else
            {
                ivDevicePic.SetImageBitmap(BitmapFactory.DecodeByteArray(device.F_ImageBlob, 0, device.F_ImageBlob.Length));
            }
        }

        /// <summary>
        /// Besides looking up views, this inserts the toolbar and loader made in OnCreate into
        /// their containers, so those two objects must exist before it runs.
        /// </summary>
        private void FindView()
        {
            tvDeviceName = FindViewById<TextView>(Resource.Id.tv_device_name_info);
            tvRomeName = FindViewById<TextView>(Resource.Id.tv_room_name);
            tvPlaceName = FindViewById<TextView>(Resource.Id.tv_place_name);
            ivDevicePic = FindViewById<ImageView>(Resource.Id.iv_device_image);

            rlDeviceEdit = FindViewById<RelativeLayout>(Resource.Id.rl_device_edit);
            rlDeviceHardwareInfo = FindViewById<RelativeLayout>(Resource.Id.rl_device_hardware_info);
            rlDeviceSetting = FindViewById<RelativeLayout>(Resource.Id.rl_device_setting);
            rlDeviceSharing = FindViewById<RelativeLayout>(Resource.Id.rl_device_sharing);
            rlNotificationSetting = FindViewById<RelativeLayout>(Resource.Id.rl_notification_setting);
            rlYwaYSetting = FindViewById<RelativeLayout>(Resource.Id.rl_ywaY_setting);
            rlDeviceScene = FindViewById<RelativeLayout>(Resource.Id.rl_device_scene);

            btnDelete = FindViewById<Button>(Resource.Id.btn_delete);

            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_toolbar_edit_device_info);
            llToolbar.AddView(toolbar);
            llLoader.AddView(loader);
            llPlaceName = FindViewById<LinearLayout>(Resource.Id.ll_place_name);
        }


        /// <summary>
        /// Each target screen gets the device in a different form: edit and hardware info get the
        /// full JSON, device setting gets F_DeviceUID or F_ID depending on type, and sharing,
        /// notification, ywaY and scene get F_DeviceUID.
        /// </summary>
        public void OnClick(View v)
        {
           switch (v.Id)
            {
                case Resource.Id.rl_device_edit:
                    Intent editDevice = new Intent(this, typeof(EditDeviceDetailActivity));
                    editDevice.PutExtra("DeviceInfo", deviceJson);
                    editDevice.PutExtra("Place", JsonConvert.SerializeObject(place));
                    StartActivity(editDevice);
                    break;
                case Resource.Id.rl_device_hardware_info:
                    Intent hardwareInfo = new Intent(this, typeof(DeviceInfoActivity));
                    hardwareInfo.PutExtra("DeviceInfo", deviceJson);
                    StartActivity(hardwareInfo);
                    break;
                case Resource.Id.rl_device_setting:
                    // Type 17 opens LockSettingCategoryActivity keyed by UID; every other type
                    // opens DeviceSettingActivity keyed by the local F_ID.
                    if (device.F_DeviceType == 17) {
                        var settingEditDevice = new Intent(this, typeof(LockSettingCategoryActivity));
                        settingEditDevice.PutExtra("DeviceUID", device.F_DeviceUID);
                        StartActivity(settingEditDevice);
                        break;
                    }
                    else
                    {
                        var settingEditDevice = new Intent(this, typeof(DeviceSettingActivity));
                        settingEditDevice.PutExtra("DeviceID", device.F_ID);
                        StartActivity(settingEditDevice);
                        break;
                    }
                case Resource.Id.btn_delete:
                    // The button does not delete by itself. It stores a bottom delete/cancel
                    // dialog model through DBContext.SetObjectKeeper and starts DialogActivity for
                    // a result; the deletion runs in OnActivityResult under
                    // EditDeviceInfo_deleteDevice.
                    Intent intent = new Intent(this, typeof(DialogActivity));
                    DialogModel dialog = new DialogModel();
                    dialog.F_DialogPosition = NordaDor.DialogPosition.bottomDialog;
                    dialog.F_BottomDialogType = NordaDor.BottomDialogType.Delete;
                    dialog.F_ButtonType = NordaDor.ButtonType.Delete_Cancel;
                    dialog.F_Content = Resources.GetString(Resource.String.str_confirm_delete);
                    DBContext.SetObjectKeeper(dialog);
                    StartActivityForResult(intent, (int)RequestCode.EditDeviceInfo_deleteDevice);
                    OverridePendingTransition(Resource.Animation.fadeInFast, Resource.Animation.slideOutLinear);
                    break;
                case Resource.Id.rl_device_sharing:
                    var sharing = new Intent(this, typeof(DeviceSharingSettingActivity));
                    sharing.PutExtra("DeviceUID", device.F_DeviceUID);
                    StartActivity(sharing);
                    break;
                case Resource.Id.rl_notification_setting:
                    var notificationSetting = new Intent(this, typeof(NotificationSettingActivtiy));
                    notificationSetting.PutExtra("DeviceUID", device.F_DeviceUID);
                    StartActivity(notificationSetting);
                    break;
                case Resource.Id.rl_ywaY_setting:
                    var ywaySetting = new Intent(this, typeof(DeviceYwaySettingActivity));
                    ywaySetting.PutExtra("DeviceUID", device.F_DeviceUID);
                    StartActivity(ywaySetting);
                    break;
                case Resource.Id.rl_device_scene:
                    var deviceSceneSetting = new Intent(this, typeof(DeviceSceneSettingActivity));
                    deviceSceneSetting.PutExtra("DeviceUID", device.F_DeviceUID);
                    StartActivity(deviceSceneSetting);
                    break;
            }
        }

        /// <summary>
        /// After the first start, each start reloads the device by F_ID, rebuilds deviceJson and
        /// reruns Init so that edits made in child screens show up. If the record no longer exists
        /// (null), the data already in memory stays on screen.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (shouldExcuteOnResume)
            {
                T_Device reloaded = DB_Device.DeviceInfo(device.F_ID);
                if (reloaded != null)
                {
                    device = reloaded;
                    deviceJson = JsonConvert.SerializeObject(device);
                    Init();
                }
            }
            else
            {
                shouldExcuteOnResume = true;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Attaching here, paired with DismissEvent in OnPause, limits share list responses to
            // the time the screen is visible.
            setEvent();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // The delete handler is attached only when a server delete is sent; removing it here
            // also detaches it if no response arrived before the pause.
            APIClient.Instance.ServerAddDeleteSmartDeviceEvent -= Instance_ServerAddDeleteSmartDeviceEvent;

            DismissEvent();
        }

        /// <summary>
        /// Handles two results: the delete confirmation, and the success dialog opened after a
        /// server-side delete.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch ((RequestCode)requestCode)
            {
                case RequestCode.EditDeviceInfo_deleteDevice:

                    // Only Ok from the confirmation dialog starts a deletion; any other result
                    // does nothing.
                    if (resultCode == Result.Ok)
                    {
                        RunOnUiThread(() =>
                        {
                            loader.ShowLoader();
                        });

                        // When F_Extra11 is -1 the device is removed only locally, with no server
                        // request. Otherwise the server delete is sent, and local removal waits
                        // for the response handler.
                        if (device.F_Extra11 == -1)
                        {
                            // Scene cleanup and the success dialog happen only when the local
                            // delete returns true.
                            if (DB_Device.DeleteDevice(device.F_ID))
                            {
                                // All scene commands are scanned, and each one whose F_DeviceUID
                                // matches this device is deleted by its own F_ID.
                                List<T_SceneCommands> sceneCommands = DB_SceneCommands.GetAllSceneCommands();

                                foreach (T_SceneCommands item in sceneCommands)
                                {
                                    if (item.F_DeviceUID == device.F_DeviceUID)
                                    {
                                        DB_SceneCommands.DeleteSceneCommand(item.F_ID);
                                    }
                                }

                                Intent intent = new Intent(this, typeof(DialogActivity));
                                DialogModel dialog = new DialogModel();
                                dialog.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                                dialog.F_ButtonType = NordaDor.ButtonType.Ok;
                                dialog.F_Content = Resources.GetString(Resource.String.str_success);
                                dialog.F_FloatingMode = true;
                                DBContext.SetObjectKeeper(dialog);
                                // Started with plain StartActivity rather than for a result, so
                                // this local path never reaches the
                                // EditDeviceInfo_DeleteDeviceSuccess branch that returns to
                                // HomeActivity.
                                StartActivity(intent);

                                RunOnUiThread(() =>
                                {
                                    loader.HideLoaderOrError();
                                });
                            }
                        }
                        else
                        {
                            try
                            {
                                // The handler is attached before the request is sent, so it is in
                                // place when the response event is raised.
                                APIClient.Instance.ServerAddDeleteSmartDeviceEvent += Instance_ServerAddDeleteSmartDeviceEvent;
                                APIClient.Instance.DeleteSmartDeviceToServer(mobile, device.F_DeviceUID);
                            }
                            catch (Exception)
                            {

                            }
                        }

                    }
                    break;
                // Comes from the success dialog of the server delete path. A Canceled result
                // starts HomeActivity with ClearTop, which closes the activities above an existing
                // HomeActivity in the task, this one included.
                case RequestCode.EditDeviceInfo_DeleteDeviceSuccess:
                    if (resultCode == Result.Canceled)
                    {
                        Intent intent = new Intent(this, typeof(HomeActivity));
                        intent.SetFlags(ActivityFlags.ClearTop);
                        StartActivity(intent);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the server's answer to the delete request sent from OnActivityResult. Only Ok
        /// removes the device locally; Timeout and Fail show a failure dialog and leave the local
        /// record in place.
        /// </summary>
        private void Instance_ServerAddDeleteSmartDeviceEvent(object source, ServerResponseEvent e)
        {
            ServerMessageModel result = e.GetInfo();

            switch (result.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Ok:

                    // Same cleanup as the local-only path, but the success dialog is started for a
                    // result so that closing it can lead back to HomeActivity.
                    if (DB_Device.DeleteDevice(device.F_ID))
                    {
                        List<T_SceneCommands> sceneCommands = DB_SceneCommands.GetAllSceneCommands();

                        foreach (T_SceneCommands item in sceneCommands)
                        {
                            if (item.F_DeviceUID == device.F_DeviceUID)
                            {
                                DB_SceneCommands.DeleteSceneCommand(item.F_ID);
                            }
                        }

                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel();
                        dialog.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                        dialog.F_ButtonType = NordaDor.ButtonType.Ok;
                        dialog.F_Content = Resources.GetString(Resource.String.str_success);
                        dialog.F_FloatingMode = true;
                        DBContext.SetObjectKeeper(dialog);
                        StartActivityForResult(intent, ((int)RequestCode.EditDeviceInfo_DeleteDeviceSuccess));
                        RunOnUiThread(() =>
                        {
                            loader.HideLoaderOrError();
                        });
                    }
                    break;
                // Timeout and Fail build the same dialog with the str_fail text; they differ only
                // in the response code.
                case ServerMessageModel.ServerResponseCode.TimeOut:

                    Intent intent1 = new Intent(this, typeof(DialogActivity));
                    DialogModel dialog1 = new DialogModel();
                    dialog1.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                    dialog1.F_ButtonType = NordaDor.ButtonType.Ok;
                    dialog1.F_Content = Resources.GetString(Resource.String.str_fail);
                    dialog1.F_FloatingMode = true;
                    DBContext.SetObjectKeeper(dialog1);
                    StartActivity(intent1);
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                    });
                    break;
                case ServerMessageModel.ServerResponseCode.Fail:

                    Intent intent2 = new Intent(this, typeof(DialogActivity));
                    DialogModel dialog2 = new DialogModel();
                    dialog2.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                    dialog2.F_ButtonType = NordaDor.ButtonType.Ok;
                    dialog2.F_Content = Resources.GetString(Resource.String.str_fail);
                    dialog2.F_FloatingMode = true;
                    DBContext.SetObjectKeeper(dialog2);
                    StartActivity(intent2);
                    RunOnUiThread(() => {
                        loader.HideLoaderOrError();
                    });
                    break;
                default:
                    break;
            }
        }

        #region HeaderToolbarMethod
        /// <summary>
        /// The back icon only finishes this screen; handlers are detached through OnPause as the
        /// activity leaves.
        /// </summary>
        public void leftIconClicked()
        {
            Finish();
        }

        /// <summary>
        /// Refreshes internetConnection first, so the handler can choose the right warning text,
        /// then asks the server for the share list of this device's UID. The answer is handled only
        /// while the handler is attached between OnResume and OnPause.
        /// </summary>
        public void rightIconClicked()
        {
            WifiSettings();

            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
        }


        /// <summary>
        /// Only the response code is read. Ok opens the QR generator dialog with the device
        /// attached; Timeout and Fail open the same QR dialog when F_Extra11 is -1, and a warning
        /// otherwise.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel result = e.GetInfo();

            switch (result.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Ok:

                    Intent intent = new Intent(this, typeof(DialogActivity));
                    DialogModel dialogSave = new DialogModel();
                    dialogSave.centerDialogType = NordaDor.CenterDialogType.QrGenerator;
                    dialogSave.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                    dialogSave.F_Content = Resources.GetString(Resource.String.str_notifyTransferOwn);
                    dialogSave.F_ButtonType = NordaDor.ButtonType.NOButton;
                    dialogSave.device = device;
                    dialogSave.F_FloatingMode = true;
                    DBContext.SetObjectKeeper(dialogSave);

                    StartActivity(intent);
                    break;
                case ServerMessageModel.ServerResponseCode.TimeOut:
                    // With F_Extra11 at -1, a timeout still leads to the QR dialog, the same one
                    // Ok shows.
                    if (device.F_Extra11 == -1)
                    {
                        Intent intent2 = new Intent(this, typeof(DialogActivity));
                        DialogModel dialogSave2 = new DialogModel();
                        dialogSave2.centerDialogType = NordaDor.CenterDialogType.QrGenerator;
                        dialogSave2.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                        dialogSave2.F_Content = Resources.GetString(Resource.String.str_notifyTransferOwn);
                        dialogSave2.F_ButtonType = NordaDor.ButtonType.NOButton;
                        dialogSave2.device = device;
                        dialogSave2.F_FloatingMode = true;
                        DBContext.SetObjectKeeper(dialogSave2);

                        StartActivity(intent2);
                    }
                    else
                    {
                        Intent intent1 = new Intent(this, typeof(DialogActivity));
                        DialogModel dialogDelete = new DialogModel();
                        dialogDelete.centerDialogType = CenterDialogType.Warning;
                        dialogDelete.F_DialogPosition = DialogPosition.centerDialog;
                        dialogDelete.F_ButtonType = ButtonType.Ok;
                        dialogDelete.F_FloatingMode = true;

                        // This flag comes from the WifiSettings check made just before the
                        // request: when a connection was active the timeout text is shown,
                        // otherwise the network error text.
                        if (internetConnection)
                        {
                            dialogDelete.F_Content = Resources.GetString(Resource.String.str_timeOut);
                        }
                        else
                        {
                            dialogDelete.F_Content = Resources.GetString(Resource.String.str_network_error);
                        }
                        DBContext.SetObjectKeeper(dialogDelete);
                        StartActivity(intent1);
                    }
                    break;
                case ServerMessageModel.ServerResponseCode.Fail:
                    // Fail follows the same split as Timeout: the QR dialog when F_Extra11 is -1,
                    // otherwise a warning that uses the same timeout or network error choice.
                    if (device.F_Extra11 == -1)
                    {
                        Intent intent1 = new Intent(this, typeof(DialogActivity));
                        DialogModel dialogSave1 = new DialogModel();
                        dialogSave1.centerDialogType = NordaDor.CenterDialogType.QrGenerator;
                        dialogSave1.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                        dialogSave1.F_Content = Resources.GetString(Resource.String.str_notifyTransferOwn);
                        dialogSave1.F_ButtonType = NordaDor.ButtonType.NOButton;
                        dialogSave1.device = device;
                        dialogSave1.F_FloatingMode = true;
                        DBContext.SetObjectKeeper(dialogSave1);

                        StartActivity(intent1);
                    }
                    else
                    {
                        Intent intent2 = new Intent(this, typeof(DialogActivity));
                        DialogModel dialogDelete1 = new DialogModel();
                        dialogDelete1.centerDialogType = CenterDialogType.Warning;
                        dialogDelete1.F_DialogPosition = DialogPosition.centerDialog;
                        dialogDelete1.F_ButtonType = ButtonType.Ok;
                        dialogDelete1.F_FloatingMode = true;

                        if (internetConnection)
                        {
                            dialogDelete1.F_Content = Resources.GetString(Resource.String.str_timeOut);
                        }
                        else
                        {
                            dialogDelete1.F_Content = Resources.GetString(Resource.String.str_network_error);
                        }

                        DBContext.SetObjectKeeper(dialogDelete1);
                        StartActivity(intent2);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets internetConnection to true whenever ConnectivityManager reports any active network,
        /// whatever its type; ActiveNetworkInfo is null when there is no default network, and then
        /// the flag becomes false.
        /// </summary>
        void WifiSettings()
        {
            var connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            if ((activeConnection != null))
            {
                internetConnection = true;
            }
            else
            {
                internetConnection = false;
            }
        }

        /// <summary>
        /// The second right icon has no action on this screen; the method exists because
        /// IOnToolbarClick requires it.
        /// </summary>
        public void rightIcon2Clicked()
        {
           
        }
        #endregion
    }
}
