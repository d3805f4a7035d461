/*
 * Builds the settings panel for a single-button switch: a name field, a light/bell function choice
 * and a normal-open/normal-close relay choice. On construction it fills the name from
 * device.F_Extra1 and asks the server for the share list. The reply, handled once SetEvent has
 * subscribed, sets userIsOwner and then either reads the device or hides the device panels.
 * Reading runs on a worker thread, and the device's answers arrive separately through the
 * button-interface and relay events, which tick the matching radio buttons on the UI thread.
 * EditButtonClicked writes both settings for an owner, then Update saves the record and shows a
 * result dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;
namespace JalsaNor.Objects.DeviceSetting
{
    public class Switch1Setting : BaseDeviceSetting,RadioGroup.IOnCheckedChangeListener, View.IOnClickListener
    {
        /// <summary>
        /// Holds the name edited here; ModifyValue copies its value into device.F_Extra1.
        /// </summary>
        private CustomEdittext etSwitch1;
        private RadioGroup rgFuncion;
        private RadioGroup rgOperator;
        private RadioButton rbLight;
        private RadioButton rbBell;
        private RadioButton rbNormalOpen;
        private RadioButton rbNormalClose;
        private TextView tvCompatible;
        public Switch1Setting(Activity activity, T_Device device) : base(activity, device)
        {

            LayoutInit();
        }

        private void LayoutInit()
        {
            // Inflating with this as root attaches the layout to this view; FindView must fill the
            // fields before Listener and Init use them.
            View view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.adapter_switch1_setting, this);
            FindView(view);
            Listener();
            Init();
        }

        private void Listener()
        {
            rgFuncion.SetOnCheckedChangeListener(this);
            rgOperator.SetOnCheckedChangeListener(this);
            tvCompatible.SetOnClickListener(this);
        }

        private void Init()
        {
            ((DeviceSettingActivity)activity).loader.ShowLoader();

            // A null name is skipped, so the field keeps its layout default.
            if (device.F_Extra1 != null)
            {
                etSwitch1.SetEditTextVal(device.F_Extra1);
            }
            // The reply comes back later through Instance_ServerSmartDeviceShareListEvent, and the
            // loader shown above stays up until that path hides it.
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);

        }

        public override void ReadSetting()
        {

            // Runs on a worker thread because the device calls block. These calls only request the
            // values; the two device event handlers tick the light/bell and relay choices when the
            // answers arrive.
            new Thread(() =>
            {
                ActionButtonInterfaceModeModel readActionButtonInterfaceModeModel = new ActionButtonInterfaceModeModel();
                readActionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Read;
                readActionButtonInterfaceModeModel.ModeOfSetting = ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Rest;
                readActionButtonInterfaceModeModel.deviceID = device.F_DeviceUID;
                readActionButtonInterfaceModeModel.PageNumber = 1;

                if (UAPClient.Instance.ReadModifyActionButtonInterface(readActionButtonInterfaceModeModel) == 1)
                {
                    // readFlag starts at 1 and is multiplied by the relay result: 1 * 1 = 1 means
                    // both reads succeeded, and 1 * 0 = 0 means the relay read failed.
                    readFlag = 1;
                    DigitalOutputRelaySetting readDigitalOutputRelaySetting = new DigitalOutputRelaySetting();
                    readDigitalOutputRelaySetting.TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read;
                    readDigitalOutputRelaySetting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.Rest;
                    readDigitalOutputRelaySetting.deviceID = device.F_DeviceUID;
                    readFlag *= UAPClient.Instance.ReadModifyDigitalOutputRelay(readDigitalOutputRelaySetting);
                }
                else
                {
                    readFlag = 0;
                }
                // On failure the panels are hidden and the user is treated as not the owner, so
                // EditButtonClicked will only save the name. There is no return here, so the
                // loader is hidden in both cases.
                if (readFlag == 0)
                {
                    userIsOwner = false;
                    UserNoOwnerOrServerNoReponse();
                }
                activity.RunOnUiThread(() =>
                {
                    ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                });
            }).Start();
        }

        private void FindView(View view)
        {
            etSwitch1 = view.FindViewById<CustomEdittext>(Resource.Id.adapter_switch1_setting_etInput);

            rbLight = view.FindViewById<RadioButton>(Resource.Id.adapter_switch1_setting_rbLight);
            rbBell = view.FindViewById<RadioButton>(Resource.Id.adapter_switch1_setting_rbBell);
            rbNormalClose = view.FindViewById<RadioButton>(Resource.Id.adapter_switch1_setting_rbNormalClose);
            rbNormalOpen = view.FindViewById<RadioButton>(Resource.Id.adapter_switch1_setting_rbNormalOpen);

            rgFuncion = view.FindViewById<RadioGroup>(Resource.Id.adapter_switch1_setting_rgFunction);
            rgOperator = view.FindViewById<RadioGroup>(Resource.Id.adapter_switch1_setting_rgOperator);

            // ModifySetting later checks the visibility of these two panels to tell whether the
            // device settings were shown.
            llFunction = view.FindViewById<LinearLayout>(Resource.Id.adapter_switch1_setting_llFunction);
            llOperator = view.FindViewById<LinearLayout>(Resource.Id.adapter_switch1_setting_llOperator);
            tvCompatible = view.FindViewById<TextView>(Resource.Id.adapter_switch1_setting_compatible);
        }

        public override void ModifyValue()
        {
            // Only the name goes into the local record; the function and relay choices are kept on
            // the device.
            device.F_Extra1 = etSwitch1.GetEditTextVal();
        }

        /// <summary>
        /// Writes the function first and writes the relay logic only if that write returns 1. If
        /// neither light nor bell is checked, an empty mode list is sent.
        /// </summary>
        public override void ModifySetting()
        {
            ActionButtonInterfaceModeModel writeActionButtonInterfaceModeModel = new ActionButtonInterfaceModeModel();
            writeActionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Write;
            writeActionButtonInterfaceModeModel.ModeOfSetting = ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Rest;
            writeActionButtonInterfaceModeModel.deviceID = device.F_DeviceUID;
            writeActionButtonInterfaceModeModel.PageNumber = 1;
            List<ActionButtonInterfaceModeModel.ActionButtonMode> buttonModes = new List<ActionButtonInterfaceModeModel.ActionButtonMode>();
            if (rbLight.Checked)
            {
                buttonModes.Add(ActionButtonInterfaceModeModel.ActionButtonMode.light);
            }
            else if (rbBell.Checked)
            {
                buttonModes.Add(ActionButtonInterfaceModeModel.ActionButtonMode.bell);
            }
            writeActionButtonInterfaceModeModel.ButtonModes = buttonModes;

            // When the button write fails, the loader shown by EditButtonClicked is hidden and a
            // server error is shown.
            if (UAPClient.Instance.ReadModifyActionButtonInterface(writeActionButtonInterfaceModeModel) == 1)
            {
                DigitalOutputRelaySetting writeDigitalOutputRelaySetting = new DigitalOutputRelaySetting();
                writeDigitalOutputRelaySetting.TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Write;
                writeDigitalOutputRelaySetting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.Rest;

                // If neither relay button is checked, RelayLogicOperation keeps its default value.
                if (rbNormalClose.Checked)
                {
                    writeDigitalOutputRelaySetting.RelayLogicOperation = DigitalOutputRelaySetting.DigitalOutputLogicOperation.normalClose;
                }else if (rbNormalOpen.Checked)
                {
                    writeDigitalOutputRelaySetting.RelayLogicOperation = DigitalOutputRelaySetting.DigitalOutputLogicOperation.normalOpen;
                }

                writeDigitalOutputRelaySetting.deviceID = device.F_DeviceUID;
                if (UAPClient.Instance.ReadModifyDigitalOutputRelay(writeDigitalOutputRelaySetting) == 1)
                {
                    Update();
                }
                else
                {
                    // With both panels visible, a failed relay write shows a server error and
                    // nothing is saved. With a panel hidden, the name is still saved through
                    // Update.
                    if (llFunction.Visibility == ViewStates.Visible && llOperator.Visibility == ViewStates.Visible)
                    {
                        ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.ServerError);
                    }
                    else
                    {
                        // Update opens the success or error dialog.
                        Update();
                    }
                }
            }
            else
            {
                ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.ServerError);
            }
        }

        /// <summary>
        /// Copies the name into the record and saves it with DB_Device.AddOrUpdate; the dialog text
        /// depends on whether that save returned true.
        /// </summary>
        private void Update()
        {
            ModifyValue();
            if (DB_Device.AddOrUpdate(device))
            {
                Intent intent = new Intent(activity, typeof(DialogActivity));
                DialogModel dialogModel = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.Setting_Successfully)
                };
                // The dialog content is handed over through SetObjectKeeper, not the intent, so it
                // is stored before StartActivity launches DialogActivity.
                DBContext.SetObjectKeeper(dialogModel);
                activity.StartActivity(intent);
            }
            else
            {
                Intent intent = new Intent(activity, typeof(DialogActivity));
                DialogModel dialogModel = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.dialog_device_edit_error)
                };
                DBContext.SetObjectKeeper(dialogModel);
                activity.StartActivity(intent);
            }
            ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
        }

        /// <summary>
        /// Hides the function and relay panels and the compatibility link instead of showing an
        /// error, which leaves only the name editable. It is posted to the UI thread because
        /// ReadSetting calls it from its worker.
        /// </summary>
        public override void UserNoOwnerOrServerNoReponse()
        {
            activity.RunOnUiThread(() =>
            {
                llFunction.Visibility = ViewStates.Gone;
                llOperator.Visibility = ViewStates.Gone;

                tvCompatible.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// Both radio groups share this handler. The checked button's id picks which pair of
        /// drawables to swap, so the chosen button shows as selected and its partner as unselected.
        /// Setting Checked in the device event handlers also ends up here.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            RadioButton checkedRadioButton = (RadioButton)group.FindViewById(checkedId);
            activity.RunOnUiThread(() =>
            {
                switch (checkedRadioButton.Id)
                {
                    case Resource.Id.adapter_switch1_setting_rbLight:
                        animation.ChangeRadioButtonDrawable(rbLight, true);
                        animation.ChangeRadioButtonDrawable(rbBell, false);
                        break;
                    case Resource.Id.adapter_switch1_setting_rbNormalClose:
                        animation.ChangeRadioButtonDrawable(rbNormalClose, true);
                        animation.ChangeRadioButtonDrawable(rbNormalOpen, false);

                        break;
                    case Resource.Id.adapter_switch1_setting_rbNormalOpen:
                        animation.ChangeRadioButtonDrawable(rbNormalOpen,true);
                        animation.ChangeRadioButtonDrawable(rbNormalClose, false);
                        break;
                    case Resource.Id.adapter_switch1_setting_rbBell:
                        animation.ChangeRadioButtonDrawable(rbLight, false);
                        animation.ChangeRadioButtonDrawable(rbBell, true);
                        break;
                    default:
                        break;
                }

            });
        }

        /// <summary>
        /// All three subscriptions have to be in place before the share-list reply and the device
        /// reads arrive, or their results are never applied.
        /// </summary>
        public override void SetEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceActionButtonInterfaceEvent += Instance_DeviceActionButtonInterfaceEvent;
            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent += Instance_DeviceDigitalOutputRelayOperatingEvent;
        }

        /// <summary>
        /// Success, or NoPrivilege or Error when device.F_Extra11 is -1, counts as owner and starts
        /// ReadSetting. A non-owner under NoPrivilege gets the panels hidden and the loader
        /// removed. Under Error a server error is shown instead, and userIsOwner is left as it was.
        /// </summary>
        void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel msg = e.GetInfo();
            switch (msg.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.success:
                    userIsOwner = true;
                    ReadSetting();
                    break;
                case ServerMessageModel.ServerResponseCode.NoPrivilege:
                    if (device.F_Extra11 == -1)
                    {
                        userIsOwner = true;
                        ReadSetting();
                    }
                    else
                    {
                        userIsOwner = false;
                        UserNoOwnerOrServerNoReponse();
                        ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                    }
                    break;
                case ServerMessageModel.ServerResponseCode.Error:
                    if (device.F_Extra11 == -1)
                    {
                        userIsOwner = true;
                        ReadSetting();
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
        /// Removes the same three handlers SetEvent added, so the clients stop calling into this
        /// view.
        /// </summary>
        public override void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceActionButtonInterfaceEvent -= Instance_DeviceActionButtonInterfaceEvent;
            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent -= Instance_DeviceDigitalOutputRelayOperatingEvent;
        }

        /// <summary>
        /// Reacts only to a Read reply in Rest mode for this device, comparing ids without regard
        /// to letter case. Any value other than normalClose ticks normal open.
        /// </summary>
        public void Instance_DeviceDigitalOutputRelayOperatingEvent(object source, DigitalOutputRelayOperatingModeEvent e)
        {
            DigitalOutputRelaySetting digitalOutputRelaySetting = e.GetInfo();
            if (digitalOutputRelaySetting.deviceID.ToLower() == device.F_DeviceUID.ToLower() &&
                    digitalOutputRelaySetting.TypeOfSetting == DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read &&
                    digitalOutputRelaySetting.ModeOfSetting == DigitalOutputRelaySetting.DigitalOutputModeOfSetting.Rest)
            {
                if (digitalOutputRelaySetting.RelayLogicOperation == DigitalOutputRelaySetting.DigitalOutputLogicOperation.normalClose)
                {
                    activity.RunOnUiThread(() =>
                    {
                        rbNormalClose.Checked = true;
                    });
                }
                else
                {
                    activity.RunOnUiThread(() =>
                    {
                        rbNormalOpen.Checked = true;
                    });
                }
            }

        }

        /// <summary>
        /// Accepts Read replies for this device only when device.F_DeviceType is 1. Only the first
        /// entry of ButtonModes decides, and any mode other than light ticks bell.
        /// </summary>
        public void Instance_DeviceActionButtonInterfaceEvent(object source, ActionButtonInterfaceModeEvent e)
        {
            ActionButtonInterfaceModeModel actionButtonInterfaceModeModel = e.GetInfo();
            if (actionButtonInterfaceModeModel.deviceID.ToLower() == device.F_DeviceUID.ToLower() &&
                    actionButtonInterfaceModeModel.TypeOfSetting == ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Read &&
                    device.F_DeviceType == 1)
            {
                if (actionButtonInterfaceModeModel.ButtonModes[0] == ActionButtonInterfaceModeModel.ActionButtonMode.light)
                {
                    activity.RunOnUiThread(() =>
                    {
                        rbLight.Checked = true;
                    });
                }
                else
                {
                    activity.RunOnUiThread(() =>
                    {
                        rbBell.Checked = true;
                    });

                }
            }
        }

        public void OnClick(View v)
        {
            if (v.Id == tvCompatible.Id)
            {
                CompatibleClick();
            }
        }

        /// <summary>
        /// An owner gets the loader and a write to the device before the record is saved. Anyone
        /// else skips the device write and only saves the name through Update.
        /// </summary>
        public override void EditButtonClicked()
        {
            if (userIsOwner)
            {
                ((DeviceSettingActivity)activity).loader.ShowLoader();
                ModifySetting();
            }
            else
            {
                Update();
            }
        }
    }
}
