/*
 * Builds the settings panel for a two-channel switch device: it edits two channel names and, for
 * an owner, the relay's logic (normally open or closed), its function (light or motor) and a
 * curtain time for motor use. Init loads the saved names and asks the server for the share list;
 * the share-list handler decides ownership and either reads the relay settings or hides the relay
 * controls. Relay reads and writes run on background threads through
 * UAPClient.ReadModifyDigitalOutputRelay, each step starting only after the previous returned 1,
 * and values read back reach the radio buttons and seek bar through the relay operating event
 * handler. Saving always ends in Update, which stores the names in the local device table and
 * shows a result dialog.
 */
using System.Threading;
using Android.Content;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.DbModel;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;

namespace JalsaNor.Objects.DeviceSetting
{
    public class Switch2Setting : BaseDeviceSetting, RadioGroup.IOnCheckedChangeListener, View.IOnClickListener, SeekBar.IOnSeekBarChangeListener
    {
        /// <summary>
        /// Name fields for the two channels; their text is copied into device.F_Extra1 and
        /// device.F_Extra2 by ModifyValue.
        /// </summary>
        CustomEdittext etSwitch1;
        CustomEdittext etSwitch2;

        /// <summary>
        /// Function group (light or motor) and logic group (normally close or open); this class
        /// listens to both for check changes.
        /// </summary>
        RadioGroup rgFuncion;
        RadioGroup rgOperator;

        RadioButton rbLight;
        RadioButton rbMotor;

        RadioButton rbNormalOpen;
        RadioButton rbNormalClose;

        /// <summary>
        /// Holds the curtain time seek bar; OnCheckedChanged shows it for motor and makes it
        /// invisible for light.
        /// </summary>
        LinearLayout llSeekbar;

        TextView tvSeekbarVal;
        TextView tvCompatible;

        SeekBar seekBar;

        /// <summary>
        /// The base constructor runs first, so activity and device are set before LayoutInit
        /// inflates the layout and reads from device.
        /// </summary>
        public Switch2Setting(Android.App.Activity activity, T_Device device) : base(activity, device)
        {
            LayoutInit();
        }

        private void LayoutInit()
        {
            // The layout is inflated with this view as its root, so the panel's children become
            // part of this control.
            View mainView = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.LayoutSettingSwitch2, this);
            // The order matters: FindView fills the fields that Listener and Init then use, and
            // calling either earlier would hit unassigned views.
            FindView(mainView);
            Listener();
            Init();
        }

        private void Listener()
        {
            rgFuncion.SetOnCheckedChangeListener(this);
            rgOperator.SetOnCheckedChangeListener(this);
            tvCompatible.SetOnClickListener(this);
            seekBar.SetOnSeekBarChangeListener(this);
        }

        private void Init()
        {
            ((DeviceSettingActivity)activity).loader.ShowLoader();

            // Names are only pushed into the edit fields when stored, so a null extra leaves the
            // layout's own text.
            if (device.F_Extra1 != null)
            {
                etSwitch1.SetEditTextVal(device.F_Extra1);
            }

            if (device.F_Extra2 != null)
            {
                etSwitch2.SetEditTextVal(device.F_Extra2);
            }

            // The answer is not returned here; it is handled by
            // Instance_ServerSmartDeviceShareListEvent once SetEvent has subscribed it, and that
            // handler hides the loader or starts ReadSetting.
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);

        }

        private void FindView(View view)
        {
            etSwitch1 = view.FindViewById<CustomEdittext>(Resource.Id.etSwitch1);
            etSwitch2 = view.FindViewById<CustomEdittext>(Resource.Id.etSwitch2);

            rbLight = view.FindViewById<RadioButton>(Resource.Id.rbLight);
            rbMotor = view.FindViewById<RadioButton>(Resource.Id.rbMotor);
            rbNormalClose = view.FindViewById<RadioButton>(Resource.Id.rbNormalClose);
            rbNormalOpen = view.FindViewById<RadioButton>(Resource.Id.rbNormalOpen);

            rgFuncion = view.FindViewById<RadioGroup>(Resource.Id.rgFunction);
            rgOperator = view.FindViewById<RadioGroup>(Resource.Id.rgOperator);

            // llFunction and llOperator are not declared in this class; ModifySetting later checks
            // their visibility to tell whether the relay controls were shown.
            llFunction = view.FindViewById<LinearLayout>(Resource.Id.llFunction);
            llOperator = view.FindViewById<LinearLayout>(Resource.Id.llOperator);
            tvSeekbarVal = view.FindViewById<TextView>(Resource.Id.tvSeekbarVal);
            llSeekbar = view.FindViewById<LinearLayout>(Resource.Id.llSeekbar);
            seekBar = view.FindViewById<SeekBar>(Resource.Id.seekBar);

            tvCompatible = view.FindViewById<TextView>(Resource.Id.tvCompatible);
        }

        /// <summary>
        /// Only copies the two names into the device object; nothing is saved until Update passes
        /// device to DB_Device.AddOrUpdate.
        /// </summary>
        public override void ModifyValue()
        {
            device.F_Extra1 = etSwitch1.GetEditTextVal();
            device.F_Extra2 = etSwitch2.GetEditTextVal();
        }

        /// <summary>
        /// Runs the relay writes on a new thread, since each ReadModifyDigitalOutputRelay call
        /// returns its result directly; a result of 1 is treated as success.
        /// </summary>
        public override void ModifySetting()
        {
            new Thread(new ThreadStart(() =>
            {
                //init relay
                MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting doSetting = new MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting();
                // A single setting object is reused for every step: the Write type and device ID
                // stay fixed while ModeOfSetting is switched before each call.
                doSetting.TypeOfSetting = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Write;
                doSetting.ModeOfSetting = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.RelayStatus;
                doSetting.deviceID = device.F_DeviceUID;
                // If neither logic button is checked, RelayLogicOperation keeps whatever value the
                // new object starts with.
                if (rbNormalClose.Checked)
                {
                    doSetting.RelayLogicOperation = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputLogicOperation.NormalClose;
                }
                else if (rbNormalOpen.Checked)
                {
                    doSetting.RelayLogicOperation = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputLogicOperation.NormalOpen;
                }

                //write relay
                if (MelsaLix.UAPClient.Instance.ReadModifyDigitalOutputRelay(doSetting) == 1)
                {
                    // The function is written only after the logic write returned 1; a failure
                    // there sets writeFlag to 0 and skips all later steps.
                    doSetting.ModeOfSetting = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.RelayFunction;
                    if (rbMotor.Checked)
                    {
                        // Motor takes two writes: the CurtainLimt working mode, then the curtain
                        // time taken from the seek bar, for example progress 30 sends CurtainTime
                        // 30.
                        doSetting.RelayWorkingMode = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputWorkingMode.CurtainLimt;
                        if (MelsaLix.UAPClient.Instance.ReadModifyDigitalOutputRelay(doSetting) == 1)
                        {
                            doSetting.ModeOfSetting = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime;
                            doSetting.CurtainTime = seekBar.Progress;
                            // writeFlag is multiplied by the result, so a 0 from this write forces
                            // it to 0, while a 1 keeps its earlier value.
                            writeFlag *= MelsaLix.UAPClient.Instance.ReadModifyDigitalOutputRelay(doSetting);
                        }
                        else
                        {
                            writeFlag = 0;
                        }
                    }
                    else if (rbLight.Checked)
                    {
                        // Light needs only one further write with the Normal working mode and no
                        // curtain time.
                        doSetting.RelayWorkingMode = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputWorkingMode.Normal;
                        writeFlag *= MelsaLix.UAPClient.Instance.ReadModifyDigitalOutputRelay(doSetting);
                    }
                }
                else
                {
                    writeFlag = 0;
                }

                //update info 
                if (writeFlag == 1)
                {
                    Update();
                }
                else
                {
                    // When both relay sections are visible the failure concerns settings the user
                    // could edit, so an error is shown and nothing is saved; when they are hidden
                    // the names are still saved.
                    if (llFunction.Visibility == ViewStates.Visible && llOperator.Visibility == ViewStates.Visible)
                    {
                        ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.ServerError);
                    }
                    else
                    {
                        Update();
                    }
                }

            })).Start();
        }

        /// <summary>
        /// Saves the edited names, then reports the outcome in a centered dialog with an OK button;
        /// the success and failure branches differ only in the message string.
        /// </summary>
        private void Update()
        {
            ModifyValue();
            if (MelsaLix.Models.DbModel.DB_Device.AddOrUpdate(device))
            {
                Intent intent = new Intent(activity, typeof(DialogActivity));
                DialogModel model = new DialogModel()
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.confirm_setting_edit_success),
                };
                // The dialog content is handed to DialogActivity through DBContext.SetObjectKeeper
                // rather than the intent, so it is stored before StartActivity.
                DBContext.SetObjectKeeper(model);
                activity.StartActivity(intent);
            }
            else
            {
                Intent intent = new Intent(activity, typeof(DialogActivity));
                DialogModel model = new DialogModel()
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.confirm_update_device_fail),
                };
                DBContext.SetObjectKeeper(model);
                activity.StartActivity(intent);
            }
            ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
        }

        /// <summary>
        /// Hides the function, logic, curtain time and compatibility views on the UI thread,
        /// leaving only the name fields; it is called from background threads and event handlers.
        /// </summary>
        public override void UserNoOwnerOrServerNoReponse()
        {
            activity.RunOnUiThread(() =>
            {
                llFunction.Visibility = ViewStates.Gone;
                llOperator.Visibility = ViewStates.Gone;
                llSeekbar.Visibility = ViewStates.Gone;
                tvCompatible.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// Shared by both radio groups; the checked ID selects which button pair has its drawables
        /// swapped through animation.ChangeRadioButtonDrawable.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            var checkedRadioButton = (RadioButton)group.FindViewById(checkedId);

            activity.RunOnUiThread(() =>
            {
                switch (checkedRadioButton.Id)
                {
                    //one, L
                    case Resource.Id.rbLight:
                        // Light needs no curtain time, so the seek bar area is made invisible
                        // while still taking its space.
                        llSeekbar.Visibility = ViewStates.Invisible;
                        animation.ChangeRadioButtonDrawable(rbLight, true);
                        animation.ChangeRadioButtonDrawable(rbMotor, false);
                        break;
                    //op1 N.C
                    case Resource.Id.rbNormalClose:
                        animation.ChangeRadioButtonDrawable(rbNormalClose, true);
                        animation.ChangeRadioButtonDrawable(rbNormalOpen, false);
                        break;
                    //op1 N.O
                    case Resource.Id.rbNormalOpen:
                        animation.ChangeRadioButtonDrawable(rbNormalOpen, true);
                        animation.ChangeRadioButtonDrawable(rbNormalClose, false);
                        break;
                    //two M
                    case Resource.Id.rbMotor:
                        // Motor uses a curtain time, so the seek bar area is shown again.
                        llSeekbar.Visibility = ViewStates.Visible;
                        animation.ChangeRadioButtonDrawable(rbLight, false);
                        animation.ChangeRadioButtonDrawable(rbMotor, true);
                        break;

                    default:
                        break;
                }
            });

        }

        /// <summary>
        /// Sends three reads in order (relay status, function, curtain time) on a background
        /// thread; the returned values are not used here, since the radio buttons and seek bar are
        /// set by Instance_DeviceDigitalOutputRelayOperatingEvent when it handles Read events for
        /// this device.
        /// </summary>
        public override void ReadSetting()
        {
            new Thread(new ThreadStart(() =>
            {
                MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting doSetting = new MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting();
                doSetting.TypeOfSetting = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read;
                doSetting.ModeOfSetting = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.RelayStatus;
                doSetting.deviceID = device.F_DeviceUID;

                if (MelsaLix.UAPClient.Instance.ReadModifyDigitalOutputRelay(doSetting) == 1)
                {
                    doSetting.ModeOfSetting = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.RelayFunction;
                    if (MelsaLix.UAPClient.Instance.ReadModifyDigitalOutputRelay(doSetting) == 1)
                    {
                        doSetting.ModeOfSetting = MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime;
                        // readFlag is multiplied by the last result, so a 0 here forces it to 0
                        // like the explicit assignments in the other branches.
                        readFlag *= MelsaLix.UAPClient.Instance.ReadModifyDigitalOutputRelay(doSetting);
                    }
                    else
                    {
                        readFlag = 0;
                    }
                }
                else
                {
                    readFlag = 0;
                }

                // Any failed read is treated like a non-owner: userIsOwner becomes false, so
                // EditButtonClicked will then only save the names, and the relay controls are
                // hidden.
                if (readFlag == 0)
                {
                    userIsOwner = false;
                    UserNoOwnerOrServerNoReponse();
                }
                activity.RunOnUiThread(() =>
                {
                    ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                });
            })).Start();
        }

        /// <summary>
        /// Subscribes both handlers; DismissEvent removes the same two, and calling SetEvent twice
        /// without it would run each handler twice per event.
        /// </summary>
        public override void SetEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent += Instance_DeviceDigitalOutputRelayOperatingEvent;
        }

        /// <summary>
        /// Decides ownership from the server's share-list answer; response codes other than the
        /// three handled here leave the loader and views unchanged.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, MelsaLix.ServerSmartDeviceShareListResponseEvent e)
        {
            var response = e.GetInfo();
            switch (response.ResponseCode)
            {
                case MelsaLix.Models.APIModel.ServerMessageModel.ServerResponseCode.Owner:
                    userIsOwner = true;
                    ReadSetting();
                    break;
                case MelsaLix.Models.APIModel.ServerMessageModel.ServerResponseCode.NotOwner:
                    // A device whose F_Extra11 is -1 is handled as owned even when the server says
                    // NotOwner, and ReadSetting then hides the loader.
                    if (device.F_Extra11 == -1)
                    {
                        userIsOwner = true;
                        ReadSetting();
                        return;
                    }
                    userIsOwner = false;
                    UserNoOwnerOrServerNoReponse();

                    ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                    break;
                case MelsaLix.Models.APIModel.ServerMessageModel.ServerResponseCode.Empty:
                    if (device.F_Extra11 == -1)
                    {
                        userIsOwner = true;
                        ReadSetting();
                        return;
                    }
                    // For an empty answer on other devices only a server error is shown;
                    // userIsOwner is not changed.
                    activity.RunOnUiThread(() =>
                    {
                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.ServerError);
                    });
                    break;
            }
        }


        public override void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent -= Instance_DeviceDigitalOutputRelayOperatingEvent;
        }

        /// <summary>
        /// Applies relay values reported for this device; the device IDs are compared in lower
        /// case, and events of the Write type are ignored.
        /// </summary>
        public void Instance_DeviceDigitalOutputRelayOperatingEvent(object source, MelsaLix.DigitalOutputRelayOperatingModeEvent e)
        {

            MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting deviceInfo = e.GetInfo();
            if (deviceInfo.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                if (deviceInfo.TypeOfSetting == MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read)
                {
                    if (deviceInfo.ModeOfSetting == MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.RelayStatus)
                    {
                        // Any logic value other than NormalClose checks the normally open button.
                        if (deviceInfo.RelayLogicOperation == MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputLogicOperation.NormalClose)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                // Checking a button from code also raises OnCheckedChanged, which
                                // updates the drawables and the seek bar visibility.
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
                    else if (deviceInfo.ModeOfSetting == MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.RelayFunction)
                    {
                        // Working modes other than Normal and CurtainLimt leave the function
                        // buttons as they are.
                        if (deviceInfo.RelayWorkingMode == MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputWorkingMode.Normal)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                rbLight.Checked = true;
                            });
                        }
                        else if (deviceInfo.RelayWorkingMode == MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputWorkingMode.CurtainLimt)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                rbMotor.Checked = true;
                            });
                        }
                    }
                    else if (deviceInfo.ModeOfSetting == MelsaLix.Models.PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            tvSeekbarVal.Text = Resources.GetString(Resource.String.setting_switch2_seconds) + " " + deviceInfo.CurtainTime.ToString();
                            // Setting Progress from code also raises OnProgressChanged, which
                            // rebuilds the label from seekBar.Progress.
                            seekBar.Progress = deviceInfo.CurtainTime;
                        });
                    }
                }
            }

        }

        /// <summary>
        /// Only the compatibility text has a click listener; its click is passed to
        /// CompatibleClick.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == tvCompatible.Id)
            {
                CompatibleClick();
            }
        }

        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            // The seekBar parameter hides the field of the same name, so the label uses the bar
            // that raised the event.
            tvSeekbarVal.Text = seekBar.Progress.ToString() + " " + Resources.GetString(Resource.String.setting_switch2_seconds);
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
        }

        /// <summary>
        /// Owners get the loader and the relay writes, which end in Update; others, including users
        /// whose reads failed, only have the names saved locally.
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
