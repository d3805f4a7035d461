/*
 * Shows and edits a four-switch device's settings: the four switch names stored in the device's
 * F_Extra1 to F_Extra4, the relay logic (normally open or closed), the working mode (light, motor
 * or FCU) and a curtain time for motor. Construction inflates the layout, finds the views, wires
 * the listeners, fills in the names and asks APIClient for the device's share list. The share-list
 * reply decides userIsOwner and, where allowed, starts ReadSetting; read replies come back through
 * DeviceDigitalOutputRelayOperatingEvent and set the radio buttons and seek bar. EditButtonClicked
 * either writes the relay settings on a background thread or just saves the names, and Update then
 * stores the device and shows a result dialog.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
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
using ServerMessageModel = MelsaLix.Models.APIModel.ServerMessageModel;
using Switch = Android.Widget.Switch;

namespace JalsaNor.Objects.DeviceSetting
{
    /// <summary>
    /// Acts as the listener for both radio groups, the compatible link and the seek bar.
    /// </summary>
    public class Switch4Setting : BaseDeviceSetting, RadioGroup.IOnCheckedChangeListener ,View.IOnClickListener , SeekBar.IOnSeekBarChangeListener
    {
        private CustomEdittext etSwitch1;
        private CustomEdittext etSwitch2;
        private CustomEdittext etSwitch3;
        private CustomEdittext etSwitch4;

        private RadioGroup rgFuncion, rgOperator;

        private RadioButton rbLight, rbMotor, rbFcu, rbNormalOpen, rbNormalClose;

        private LinearLayout llSeekbar;

        private TextView tvSeekbarVal;
        private TextView tvCompatible;
        
        private SeekBar seekBar;

        /// <summary>
        /// The base constructor has already run SetEvent, so both event handlers are attached
        /// before LayoutInit finds any views.
        /// </summary>
        public Switch4Setting(Activity activity, T_Device device) : base(activity, device)
        {
            LayoutInit();
        }

        /// <summary>
        /// FindView must run first, because Listener and Init both use the views it assigns.
        /// </summary>
        private void LayoutInit()
        {
            View view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.deviceSetting_Switch4, this);
            FindView(view);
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

        /// <summary>
        /// Shows the loader, which stays up until the share-list reply path hides it or shows an
        /// error. A null F_Extra value leaves that name field as the layout set it.
        /// </summary>
        private void Init()
        {
            ((DeviceSettingActivity) activity).loader.ShowLoader();
            if (device.F_Extra1 != null)
            {
                etSwitch1.SetEditTextVal(device.F_Extra1);
            }

            if (device.F_Extra2 != null)
            {
                etSwitch2.SetEditTextVal(device.F_Extra2);
            }

            if (device.F_Extra3 != null)
            {
                etSwitch3.SetEditTextVal(device.F_Extra3);
            }

            if (device.F_Extra4 != null)
            {
                etSwitch4.SetEditTextVal(device.F_Extra4);
            }
            
            // The reply arrives through ServerSmartDeviceShareListEvent, handled by
            // Instance_ServerSmartDeviceShareListEvent.
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
        }

        private void FindView(View view)
        {
            etSwitch1 = view.FindViewById<CustomEdittext>(Resource.Id.etSwitch1);
            etSwitch2 = view.FindViewById<CustomEdittext>(Resource.Id.etSwitch2);
            etSwitch3 = view.FindViewById<CustomEdittext>(Resource.Id.etSwitch3);
            etSwitch4 = view.FindViewById<CustomEdittext>(Resource.Id.etSwitch4);

            rbLight = view.FindViewById<RadioButton>(Resource.Id.rbLight);
            rbMotor = view.FindViewById<RadioButton>(Resource.Id.rbMotor);
            rbFcu = view.FindViewById<RadioButton>(Resource.Id.rbFcu);

            rbNormalClose = view.FindViewById<RadioButton>(Resource.Id.rbNormalClose);
            rbNormalOpen = view.FindViewById<RadioButton>(Resource.Id.rbNormalOpen);

            rgFuncion = view.FindViewById<RadioGroup>(Resource.Id.rgFuncion);
            rgOperator = view.FindViewById<RadioGroup>(Resource.Id.rgOperator);

            llFunction = view.FindViewById<LinearLayout>(Resource.Id.llFunction);
            llOperator = view.FindViewById<LinearLayout>(Resource.Id.llOperator);

            tvSeekbarVal = view.FindViewById<TextView>(Resource.Id.tvSeekbarVal);
            llSeekbar = view.FindViewById<LinearLayout>(Resource.Id.llSeekbar);
            seekBar = view.FindViewById<SeekBar>(Resource.Id.seekBar);
            tvCompatible = view.FindViewById<TextView>(Resource.Id.tvCompatible);

        }

        /// <summary>
        /// Copies the four name fields back into the device; Update calls this just before the
        /// database save.
        /// </summary>
        public override void ModifyValue()
        {
            device.F_Extra1 =  etSwitch1.GetEditTextVal();
            device.F_Extra2 =  etSwitch2.GetEditTextVal();
            device.F_Extra3 =  etSwitch3.GetEditTextVal();
            device.F_Extra4 =  etSwitch4.GetEditTextVal();
        }
        
        /// <summary>
        /// Writes in up to three steps, each only after the previous call returned 1: output mode
        /// with the logic operation, then relay mode with the working mode, then, for motor only,
        /// the curtain time. The method returns at once; the outcome is shown later from the
        /// thread.
        /// </summary>
        public override void ModifySetting()
        {
            Thread thread = new Thread(() =>
            {
                // Reset on each run, because the field still holds the previous attempt's result.
                writeFlag = 1;
                DigitalOutputRelaySetting setting = new DigitalOutputRelaySetting
                {
                    TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Modify,
                    ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.OutputMode,
                    deviceID = device.F_DeviceUID
                };

                // If neither logic radio is checked, RelayLogicOperation keeps whatever default
                // the setting object has.
                if (rbNormalClose.Checked)
                {
                    setting.RelayLogicOperation =
                        DigitalOutputRelaySetting.DigitalOutputLogicOperation.NormalClose;
                }

                else if (rbNormalOpen.Checked)
                {
                    setting.RelayLogicOperation =
                        DigitalOutputRelaySetting.DigitalOutputLogicOperation.NormalOpen;
                }

                // The same setting object is reused, so only ModeOfSetting and the relevant field
                // change between calls.
                if (UAPClient.Instance.ReadModifyDigitalOutputRelay(setting) == 1)
                {
                    setting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.RelayMode;
                    // If no working-mode radio is checked, only the output-mode write is made and
                    // writeFlag stays 1.
                    if (rbMotor.Checked)
                    {
                        setting.RelayWorkingMode =
                            DigitalOutputRelaySetting.DigitalOutputWorkingMode.Motor;
                        if (UAPClient.Instance.ReadModifyDigitalOutputRelay(setting) == 1)
                        {
                            setting.ModeOfSetting =  DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime;
                            // Sends the seek bar position, the same number its label shows next to
                            // SECOND.
                            setting.CurtainTime = seekBar.Progress;
                            // Multiplying keeps writeFlag at 1 only while every result is 1, for
                            // example 1 * 1 = 1 but 1 * 0 = 0.
                            writeFlag *= UAPClient.Instance.ReadModifyDigitalOutputRelay(setting);
                        }
                        else
                        {
                            writeFlag = 0;
                        }
                    }
                    else if (rbLight.Checked)
                    {
                        setting.RelayWorkingMode =
                            DigitalOutputRelaySetting.DigitalOutputWorkingMode.Light;
                        writeFlag *= UAPClient.Instance.ReadModifyDigitalOutputRelay(setting);
                    }
                    else if (rbFcu.Checked)
                    {
                        setting.RelayWorkingMode =
                            DigitalOutputRelaySetting.DigitalOutputWorkingMode.FCU;
                        writeFlag *= UAPClient.Instance.ReadModifyDigitalOutputRelay(setting);
                    }
                }
                else
                {
                   writeFlag = 0;
                }

                // A full success saves the names and shows the success or failure dialog from
                // Update.
                if (writeFlag == 1)
                {
                    Update();
                }
                else if (llFunction.Visibility == ViewStates.Visible &&
                         llOperator.Visibility == ViewStates.Visible)
                {
                    ((DeviceSettingActivity) activity).loader.HideLoaderOrError();
                    ((DeviceSettingActivity) activity).loader.ShowError(NordaDor.ErrorType.ServerError);
                }
                else
                {
                    // If the panels are hidden, a failed write still saves the names; Update
                    // opens the dialog.
                    Update();
                }
               
            });
            
            // ModifySetting returns immediately after this; the loader shown by EditButtonClicked
            // covers the wait.
            thread.Start();
        }

        /// <summary>
        /// Saves the edited names with the device and reports the result in DialogActivity. The
        /// DialogModel goes through DBContext.SetObjectKeeper rather than the intent's extras.
        /// </summary>
        private void Update()
        {
            ModifyValue();
            // A true result shows SETTING_SUCCESSFUL and false shows SETTING_FAILED, each as a
            // centre dialog with one OK button.
            if (DB_Device.AddOrUpdate(device))
            {
                Intent intent = new Intent(activity, typeof(DialogActivity));
                DialogModel model = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.SETTING_SUCCESSFUL)
                };
                MelsaLix.Models.DbModel.DBContext.SetObjectKeeper(model);
                activity.StartActivity(intent);
            }
            else
            {
                Intent intent = new Intent(activity, typeof(DialogActivity));
                var model = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.SETTING_FAILED)
                };
                MelsaLix.Models.DbModel.DBContext.SetObjectKeeper(model);
                activity.StartActivity(intent);
            }

            ((DeviceSettingActivity) activity).loader.HideLoaderOrError();
        }

        /// <summary>
        /// Hides the function, operator, seek-bar and compatible sections on the UI thread, since
        /// callers include the ReadSetting thread and event handlers. With llFunction and
        /// llOperator hidden, a failed write in ModifySetting still saves the names.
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
        /// Marks only the checked button of its group as selected through
        /// ChangeRadioButtonDrawable, on the UI thread. Setting Checked from the read-event handler
        /// also lands here.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            RadioButton checkedRadioButton = (RadioButton) group.FindViewById(checkedId);
            activity.RunOnUiThread(() =>
            {
                switch (checkedRadioButton.Id)
                {
                    case Resource.Id.rbLight:
                        // Invisible rather than Gone keeps the seek bar's space in the layout, so
                        // the panel does not shift when switching modes.
                        llSeekbar.Visibility = ViewStates.Invisible;
                        animation.ChangeRadioButtonDrawable(rbLight, true);
                        animation.ChangeRadioButtonDrawable(rbMotor, false);
                        animation.ChangeRadioButtonDrawable(rbFcu, false);
                        break;
                    case Resource.Id.rbFcu:
                        llSeekbar.Visibility = ViewStates.Invisible;
                        animation.ChangeRadioButtonDrawable(rbFcu, true);
                        animation.ChangeRadioButtonDrawable(rbMotor, false);
                        animation.ChangeRadioButtonDrawable(rbLight, false);
                        break;
                    case Resource.Id.rbNormalClose:
                        animation.ChangeRadioButtonDrawable(rbNormalClose, true);
                        animation.ChangeRadioButtonDrawable(rbNormalOpen, false);
                        break;
                    case Resource.Id.rbNormalOpen:
                        animation.ChangeRadioButtonDrawable(rbNormalOpen, true);
                        animation.ChangeRadioButtonDrawable(rbNormalClose, false);
                        break;
                    case Resource.Id.rbMotor:
                        // Only motor uses a curtain time, so only motor shows the seek bar.
                        llSeekbar.Visibility = ViewStates.Visible;
                        animation.ChangeRadioButtonDrawable(rbLight, false);
                        animation.ChangeRadioButtonDrawable(rbMotor, true);
                        animation.ChangeRadioButtonDrawable(rbFcu, false);
                        break;
                }
            });
           
         
        }

        /// <summary>
        /// Sends three read requests in order, output mode, relay mode, then curtain time, each
        /// only after the previous one returned 1. The values themselves arrive through
        /// Instance_DeviceDigitalOutputRelayOperatingEvent, not from these calls.
        /// </summary>
        public override void ReadSetting()
        {
            Thread thread = new Thread(() =>
            {
                DigitalOutputRelaySetting setting = new DigitalOutputRelaySetting
                {
                    TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read,
                    ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.OutputMode,
                    deviceID = device.F_DeviceUID
                };

                if (UAPClient.Instance.ReadModifyDigitalOutputRelay(setting) == 1)
                {
                    setting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.RelayMode;
                    if (UAPClient.Instance.ReadModifyDigitalOutputRelay(setting) == 1)
                    {
                        setting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime;
                        // Multiplying in the last result leaves readFlag at 1 only if it was 1 and
                        // this call returned 1.
                        readFlag *= UAPClient.Instance.ReadModifyDigitalOutputRelay(setting);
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

                // Any failed read treats the user as not the owner and hides the relay controls.
                if (readFlag == 0)
                {
                    userIsOwner = false;
                    UserNoOwnerOrServerNoReponse();
                }
                // Runs whether the reads failed or not, so the loader from Init is always cleared
                // here.
                activity.RunOnUiThread(() =>
                {
                    ((DeviceSettingActivity) activity).loader.HideLoaderOrError();
                });
            });
            thread.Start();
        }

        /// <summary>
        /// Subscribes to events on the shared APIClient and UAPClient instances; the view stays
        /// subscribed until DismissEvent runs on detach.
        /// </summary>
        public override void SetEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent += Instance_DeviceDigitalOutputRelayOperatingEvent;
        }

        /// <summary>
        /// Success means owner, and the relay settings are read. For UserNoOwner and
        /// ServerNoResponse, a device whose F_Extra11 is -1 is still treated as owned and read.
        /// Otherwise UserNoOwner hides the controls and the loader, while ServerNoResponse shows a
        /// server error and leaves the controls visible. Any other response code changes nothing,
        /// so the loader stays up.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel model = e.GetInfo();
            switch (model.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Success:
                    userIsOwner = true;
                    ReadSetting();
                    break;
                case ServerMessageModel.ServerResponseCode.UserNoOwner:
                    if (device.F_Extra11 == -1)
                    {
                        userIsOwner = true;
                        ReadSetting();
                    }
                    else
                    {
                        userIsOwner = false;
                        UserNoOwnerOrServerNoReponse();
                        ((DeviceSettingActivity) activity).loader.HideLoaderOrError();
                    }

                    break;
                case ServerMessageModel.ServerResponseCode.ServerNoResponse:
                    if (device.F_Extra11 == -1)
                    {
                        userIsOwner = true;
                        ReadSetting();
                    }
                    else
                    {
                        activity.RunOnUiThread(() =>
                        {
                            ((DeviceSettingActivity) activity).loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                    }

                    break;
            }
        }

        /// <summary>
        /// Removes exactly the two handlers SetEvent added.
        /// </summary>
        public override void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent-= Instance_DeviceDigitalOutputRelayOperatingEvent;
        }

        /// <summary>
        /// Replies for every device come through this shared event, so only Read replies whose UID
        /// matches this device, ignoring case through ToLower, are applied. Setting a radio's
        /// Checked fires OnCheckedChanged, which updates the drawables and seek-bar visibility.
        /// </summary>
        public void Instance_DeviceDigitalOutputRelayOperatingEvent(object source,
            DigitalOutputRelayOperatingModeEvent e)
        {
            DigitalOutputRelaySetting deviceInfo = e.GetInfo();
            if (deviceInfo.deviceID.ToLower() == device.F_DeviceUID.ToLower() &&
                deviceInfo.TypeOfSetting == DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read)
            {
                if (deviceInfo.ModeOfSetting == DigitalOutputRelaySetting.DigitalOutputModeOfSetting.OutputMode)
                {
                    
                        // Any logic value other than NormalClose checks the normally-open button.
                        if (deviceInfo.RelayLogicOperation ==
                            DigitalOutputRelaySetting.DigitalOutputLogicOperation.NormalClose)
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
                else if (deviceInfo.ModeOfSetting == DigitalOutputRelaySetting.DigitalOutputModeOfSetting.RelayMode)
                {
                    // A working mode outside light, motor and FCU leaves the radios unchanged.
                    if (deviceInfo.RelayWorkingMode == DigitalOutputRelaySetting.DigitalOutputWorkingMode.Light)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            rbLight.Checked = true;
                        });
                    }
                    else if (deviceInfo.RelayWorkingMode == DigitalOutputRelaySetting.DigitalOutputWorkingMode.Motor)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            rbMotor.Checked = true;
                        });
                    }
                    else if (deviceInfo.RelayWorkingMode == DigitalOutputRelaySetting.DigitalOutputWorkingMode.FCU)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            rbFcu.Checked = true;
                        });
                    }
                }
                else if (deviceInfo.ModeOfSetting == DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime)
                {
                    activity.RunOnUiThread(() =>
                    {
                        // Setting Progress to a different value fires OnProgressChanged, which
                        // rewrites this label with the number first.
                        tvSeekbarVal.Text = Resources.GetString(Resource.String.SECOND) +" "+ deviceInfo.CurtainTime.ToString();
                        seekBar.Progress = deviceInfo.CurtainTime;
                    });
                }
            }
        }

        /// <summary>
        /// The only click target wired here is tvCompatible; it opens the compatible-settings
        /// screen.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == tvCompatible.Id)
            {
                CompatibleClick();
            }
        }

        /// <summary>
        /// Updates live while dragging; for example, progress 12 shows "12 " followed by the SECOND
        /// text.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            tvSeekbarVal.Text = seekBar.Progress.ToString() +" "+  Resources.GetString(Resource.String.SECOND);
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
        }

        /// <summary>
        /// Owners get the loader and a device write through ModifySetting. Anyone else skips the
        /// device entirely, and Update only saves the names and shows the dialog.
        /// </summary>
        public override void EditButtonClicked()
        {
            if ( userIsOwner)
            {
                ((DeviceSettingActivity) activity).loader.ShowLoader();
                ModifySetting();
            }
            else
            {
                Update();
            }
        }
    }
}
