/*
 * Shows and edits a dimmer's settings: a minimum-dim seek bar with a percent label, and a switch
 * that keeps the last on/off state. When the panel is built, it shows the loader and asks the
 * server for the device's share list. The reply decides whether the user is the owner. For an
 * owner, a read request goes to the device on a worker thread, and the values come back later
 * through the device action-button event, which fills the controls and the local record. Pressing
 * edit copies the slider into the device record, and for owners sends a write whose success saves
 * the record and opens a result dialog.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static JalsaNor.Helpers.NordaDor;
using JalsaNor.Helpers;

using MelsaLix.Models.DbModel;
using JalsaNor.Objects.Base;
using Newtonsoft.Json;
using System.Threading;
using MelsaLix;
using JalsaNor.Models;
using Com.Syncrase.Android.Wheelpicker;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.PropertyModel;
using JalsaNor.Controller;

namespace JalsaNor.Objects.DeviceSetting
{
    /// <summary>
    /// The panel is its own seek-bar and switch listener; Listener registers it with both controls
    /// once the views are found.
    /// </summary>
    public class DimmerSetting : BaseDeviceSetting, SeekBar.IOnSeekBarChangeListener, CompoundButton.IOnCheckedChangeListener
    {
        TextView tvSeekbarVal;
        SeekBar seekBar;
        Switch sSave;

        /// <summary>
        /// Building the panel also starts the server request, so the loader is visible as soon as
        /// the object exists.
        /// </summary>
        public DimmerSetting(Activity activity, T_Device device) :
            base(activity, device)
        {
            LayoutInit();
        }

        void LayoutInit()
        {
            // Inflating with this as the root attaches the dimmer layout as a child of this panel.
            View v = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.dimmer_setting, this);

            FindView(v);

            typeface = new Helpers.TypefaceUtil(activity);
            typeface.setFontTest(true, v);

            Listener();

            Init();
        }

        /// <summary>
        /// The loader shown here is hidden only further down the reply chain, in ReadSetting or
        /// Update, or replaced by an error.
        /// </summary>
        void Init()
        {
            ((DeviceSettingActivity)activity).loader.ShowLoader();

            // The answer comes back through ServerSmartDeviceShareListEvent, so SetEvent must
            // already be subscribed for anything to happen.
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
        }

        void Instance_DeviceActionButtonInterfaceEvent(object source, ActionButtonInterfaceModeEvent e)
        {
            ActionButtonInterfaceModeModel model;

            try
            {
                model = e.GetInfo();



                // The event is shared by the whole UAP client, so replies for other devices,
                // writes or other modes are dropped. IDs are compared in lower case, so "AB12"
                // matches "ab12".
                if ((model.deviceID.ToLower() == device.F_DeviceUID.ToLower()) &&
      (model.TypeOfSetting == ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Readable) &&
      (model.ModeOfSetting == ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Dimmer))
                {
                    // The event may be raised off the UI thread, and Android views may only be
                    // changed on the UI thread.
                    activity.RunOnUiThread(() =>
                    {

                        sSave.Checked = model.SaveLastStatus;
                        // A MinDimValue of 40 sets the slider to 40 and the label to "40 %".
                        // Setting Progress also fires OnProgressChanged, which writes the same
                        // label.
                        seekBar.Progress = model.MinDimValue;
                        tvSeekbarVal.Text = model.MinDimValue.ToString() + " %";
                        // Caching the value in F_Extra13 and saving it keeps the local record
                        // equal to what the device reported.
                        device.F_Extra13 = model.MinDimValue;
                        DB_Device.AddOrUpdate(device);

                    });

                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The request runs on its own thread. Its return value only says whether the device
        /// answered; the setting values themselves arrive through
        /// Instance_DeviceActionButtonInterfaceEvent.
        /// </summary>
        public override void ReadSetting()
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    ActionButtonInterfaceModeModel actionButtonInterfaceModel = new ActionButtonInterfaceModeModel()
                    {
                        TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Readable,
                        ModeOfSetting = ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Dimmer,
                        deviceID = device.F_DeviceUID,

                        PageNumber = 1
                    };

                    // The result is multiplied into readFlag, so a single 0 result leaves the flag
                    // at 0 for every later multiplication.
                    readFlag *= UAPClient.Instance.ReadModifyActionButtonInterface(actionButtonInterfaceModel);

                    // A zero flag hides the loader and reports that the device did not respond.
                    // Any other value just hides the loader and leaves the controls to the event
                    // handler.
                    if (readFlag == 0)
                        activity.RunOnUiThread(() =>
                        {

                            ((DeviceSettingActivity)activity).loader.HideLoaderOrError();

                            ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);

                        });
                    else
                    {
                        activity.RunOnUiThread(() =>
                        {
                            ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                        });
                    }

                }
                catch (Exception)
                {
                    // An exception during the read is shown to the user the same way as a read
                    // that returned 0.
                    activity.RunOnUiThread(() =>
                    {
                        ((DeviceSettingActivity)activity).loader.HideLoaderOrError();

                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                }


            });

            thread.Start();
        }

        void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel msg = e.GetInfo();

            // A share-list reply of Successful marks the user as owner and the read starts at once;
            // Unsuccessful and ServerNoResponse defer to F_Extra11, where -1 marks the device as the user's own.
            switch (msg.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Successful:

                    userIsOwner = true;

                    ReadSetting();

                    break;

                case ServerMessageModel.ServerResponseCode.Unsuccessful:


                    if (device.F_Extra11 == -1)
                    {
                        userIsOwner = true;

                        ReadSetting();
                    }
                    else
                    {
                        // A non-owner gets no read, and EditButtonClicked will not send a write
                        // for them.
                        userIsOwner = false;

                        activity.RunOnUiThread(() =>
                        {
                            ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.NoOwner);

                        });
                    }

                    break;

                case ServerMessageModel.ServerResponseCode.ServerNoResponse:

                    if (device.F_Extra11 == -1)
                    {
                        ReadSetting();

                        userIsOwner = true;
                    }
                    else
                    {
                        activity.RunOnUiThread(() =>
                        {
                            ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.ServerError);

                        });
                    }

                    break;

                default:

                    break;
            }

        }

        /// <summary>
        /// Runs on ModifySetting's worker thread after a successful write. It saves the device
        /// record and opens DialogActivity with a success or failure message, depending on the
        /// database result.
        /// </summary>
        void Update()
        {

            if (DB_Device.Update(device))
            {

                Intent intent = new Intent(activity, typeof(DialogActivity));

                DialogModel _dialogModel = new DialogModel()
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = this.Resources.GetString(Resource.String.devicUpdated_dialog_text)
                };

                // The dialog content is handed over through DBContext before the activity starts,
                // not through the intent.
                DBContext.SetObjectKeeper(_dialogModel);

                activity.StartActivity(intent);
            }
            else
            {

                Intent intent = new Intent(activity, typeof(DialogActivity));

                DialogModel _dialogModel = new DialogModel()
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = this.Resources.GetString(Resource.String.devicNotUpdated_dialog_text)
                };

                DBContext.SetObjectKeeper(_dialogModel);

                activity.StartActivity(intent);
            }


            // The loader is hidden whether or not the database update succeeded.
            activity.RunOnUiThread(() =>
            {

                ((DeviceSettingActivity)activity).loader.HideLoaderOrError();

            });


        }

        /// <summary>
        /// ModifyValue runs before the owner check, so the in-memory F_Extra13 changes even for
        /// non-owners, but only owners send anything to the device.
        /// </summary>
        public override void EditButtonClicked()
        {
            ModifyValue();

            if (userIsOwner)
            {
                ((DeviceSettingActivity)activity).loader.ShowLoader();

                ModifySetting();
            }

        }

        /// <summary>
        /// Sends the current slider value and switch state as a writeable dimmer setting. Only a
        /// result of exactly 1 counts as success; any other value shows a server error without
        /// touching the database.
        /// </summary>
        public override void ModifySetting()
        {
            Thread thread = new Thread(() =>
            {
                ActionButtonInterfaceModeModel actionButtonInterfaceModel = new ActionButtonInterfaceModeModel()
                {
                    TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Writeable,
                    ModeOfSetting = ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Dimmer,
                    deviceID = device.F_DeviceUID,

                    PageNumber = 1,

                    MinDimValue = seekBar.Progress,
                    SaveLastStatus = sSave.Checked
                };

                if (UAPClient.Instance.ReadModifyActionButtonInterface(actionButtonInterfaceModel) == 1)
                {
                    Update();



                }
                else
                {
                    activity.RunOnUiThread(() =>
                    {

                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.ServerError);

                    });
                }

            });

            thread.Start();
        }


        /// <summary>
        /// OnCheckedChanged does nothing, so the switch state is read only when a write is built.
        /// </summary>
        void Listener()
        {
            seekBar.SetOnSeekBarChangeListener(this);
            sSave.SetOnCheckedChangeListener(this);
        }

        void FindView(View view)
        {
            seekBar = view.FindViewById<SeekBar>(Resource.Id.seekerBar_dimmerSetting);
            sSave = view.FindViewById<Switch>(Resource.Id.switch_saveOfLastStatus);
            tvSeekbarVal = view.FindViewById<TextView>(Resource.Id.tvSeekbarVal_DimmerSetting);
        }

        /// <summary>
        /// Both handlers are on shared client instances, so each SetEvent needs a matching
        /// DismissEvent, or this panel keeps receiving replies meant for later screens.
        /// </summary>
        public override void SetEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceActionButtonInterfaceEvent += Instance_DeviceActionButtonInterfaceEvent;
        }

        public override void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceActionButtonInterfaceEvent -= Instance_DeviceActionButtonInterfaceEvent;
        }

        public override void UserNoOwnerOrServerNoReponse()
        {
        }

        #region listener

        /// <summary>
        /// The label follows every progress change, whether it comes from the user or from code.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            tvSeekbarVal.Text = seekBar.Progress.ToString()+" %";
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {

        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {

        }

        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
        }

        #endregion

        /// <summary>
        /// Only the slider value is kept in the record; the save-last-status switch is sent to the
        /// device but not stored locally.
        /// </summary>
        public override void ModifyValue()
        {
            device.F_Extra13 = seekBar.Progress;
        }
    }
}
