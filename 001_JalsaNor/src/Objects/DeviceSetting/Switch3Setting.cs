/*
 * Builds the settings panel for a three-switch device: it shows editable names for the three
 * switches plus two radio groups, one for the relay's function (light or three-speed motor) and
 * one for its logic (normally open or closed). On construction it fills the names from the stored
 * device and asks the server for the device's share list. That reply decides whether the user
 * counts as owner; owners then read the relay setup from the device on a worker thread, and the
 * device's read replies check the matching radio buttons. On edit, owners write both relay
 * settings to the device before the names are saved locally, while others only save the names;
 * each save ends in a result dialog.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.PropertyModel;

namespace JalsaNor.Objects.DeviceSetting
{
    public class Switch3Setting : BaseDeviceSetting, RadioGroup.IOnCheckedChangeListener, View.IOnClickListener
    {
        /// <summary>
        /// Name fields for the three switches, loaded from and saved back to F_Extra1, F_Extra2 and
        /// F_Extra3 of the device.
        /// </summary>
        private CustomEdittext etSwitch1;
        private CustomEdittext etSwitch2;
        private CustomEdittext etSwitch3;

        private RadioGroup rgFuncion;
        private RadioGroup rgOperator;

        private RadioButton rbLight;
        private RadioButton rbMotor3Speed;
        private RadioButton rbNormalOpen;
        private RadioButton rbNormalClose;
        private TextView tvCompatible;

        /// <summary>
        /// The base constructor runs first, so activity and device are already set when LayoutInit
        /// uses them.
        /// </summary>
        public Switch3Setting(Activity activity, MelsaLix.Models.DbModel.T_Device device) : base(activity, device)
        {
            LayoutInit();
        }

        /// <summary>
        /// The order matters: views must be found before listeners are attached, and Init writes
        /// into the found edit texts.
        /// </summary>
        private void LayoutInit()
        {
            View view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.device_setting_switch3, this);

            FindView(view);

            Listener();

            Init();
        }

        private void Init()
        {
            // The cast assumes this control is always hosted by a DeviceSettingActivity, since its
            // loader is used directly.
            var parentActivity = (DeviceSettingActivity)this.activity;
            parentActivity.loader.ShowLoader();
            // A null extra leaves that name field at its layout default instead of overwriting it.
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

            // The share-list reply arrives through ServerSmartDeviceShareListEvent, so it reaches
            // this control only while SetEvent's subscription is active; the loader shown above
            // stays up until that chain ends.
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
        }

        /// <summary>
        /// Turns a device read reply into a radio selection, on the UI thread because replies can
        /// arrive off it.
        /// </summary>
        public void Instance_DeviceDigitalOutputRelayOperatingEvent(object source, DigitalOutputRelayOperatingModeEvent e)
        {
            DigitalOutputRelaySetting setting = e.GetInfo();

            // Device IDs are compared case-insensitively, so replies for other devices on the
            // shared event are ignored.
            if (setting.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                // Only read replies change the radios; modify replies are ignored here.
                if (setting.TypeOfSetting == DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.ReadSetting)
                {
                    if (setting.ModeOfSetting == DigitalOutputRelaySetting.DigitalOutputModeOfSetting.FixOperation)
                    {
                        // Any logic value other than NormalClose is shown as normally open.
                        if (setting.RelayLogicOperation == DigitalOutputRelaySetting.DigitalOutputLogicOperation.NormalClose)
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
                    else if (setting.ModeOfSetting == DigitalOutputRelaySetting.DigitalOutputModeOfSetting.SpecialOperation)
                    {
                        // Working modes other than light or three-speed motor leave the function
                        // group unchanged.
                        if (setting.RelayWorkingMode == DigitalOutputRelaySetting.DigitalOutputWorkingMode.LightOperation)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                rbLight.Checked = true;
                            });
                        }
                        else if (setting.RelayWorkingMode == DigitalOutputRelaySetting.DigitalOutputWorkingMode.MotorOperation3Speed)
                        {
                            activity.RunOnUiThread(() =>
                            {
                                rbMotor3Speed.Checked = true;
                            });
                        }
                    }
                }
            }

        }

        public override void ReadSetting()
        {
            // Runs on a new thread because the device calls block; UI work is sent back through
            // RunOnUiThread.
            new Thread(() =>
            {
                DigitalOutputRelaySetting setting = new DigitalOutputRelaySetting();
                setting.TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.ReadSetting;
                setting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.FixOperation;
                setting.deviceID = device.F_DeviceUID;

                // One setting object is reused: the fixed-operation read goes first and the same
                // request, switched to special operation, is sent only if it returns 1.
                if (UAPClient.Instance.ReadModifyDigitalOutputRelay(setting) == 1)
                {
                    readFlag = 1;

                    setting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.SpecialOperation;
                    // Multiplying keeps readFlag at 1 only when both reads return 1; for example 1
                    // then 0 gives 0.
                    readFlag *= UAPClient.Instance.ReadModifyDigitalOutputRelay(setting);
                }
                else
                {
                    readFlag = 0;
                }

                // A failed read is treated like a non-owner, so the relay sections are hidden
                // rather than left showing stale choices.
                if (readFlag == 0)
                {
                    userIsOwner = false;
                    UserNoOwnerOrServerNoReponse();
                }

                // The loader is hidden whether the reads succeeded or not.
                activity.RunOnUiThread(() =>
                {
                    ((DeviceSettingActivity)this.activity).loader.HideLoaderOrError();
                });
            }).Start() ;
        }

        /// <summary>
        /// Decides ownership from the server's share-list reply and starts the device read for
        /// owners.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel messageModel = e.GetInfo();

            switch (messageModel.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.ACTION_SMART_DEVICE_SHARE_LIST_SUCCEEDED:
                    userIsOwner = true;
                    ReadSetting();
                    break;

                case ServerMessageModel.ServerResponseCode.ACTION_SMART_DEVICE_SHARE_LIST_FAILURE:
                    {
                        // When F_Extra11 is -1 the user is treated as owner even though the share
                        // list failed.
                        if(device.F_Extra11 == -1)
                        {
                            userIsOwner = true;
                            ReadSetting();
                        }
                        else
                        {
                            // The non-owner path hides the relay sections and closes the loader
                            // itself, since ReadSetting is not run.
                            userIsOwner = false;
                            UserNoOwnerOrServerNoReponse();
                            var parentActivity = (DeviceSettingActivity)this.activity;
                            parentActivity.loader.HideLoaderOrError();
                        }
                    }

                    break;

                case ServerMessageModel.ServerResponseCode.ACTION_SERVER_ERROR:
                    {
                        // A server error with F_Extra11 equal to -1 still falls through to a
                        // device read; otherwise an error is shown in place of the loader.
                        if(device.F_Extra11 == -1)
                        {
                            userIsOwner = true;
                            ReadSetting();
                        }
                        else
                        {
                            var parentActivity = (DeviceSettingActivity)this.activity;
                            parentActivity.loader.ShowError(NordaDor.ErrorType.ServerError);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Hides both relay sections and the compatible link so only the switch names remain
        /// editable.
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

        private void Listener()
        {
            rgFuncion.SetOnCheckedChangeListener(this);
            rgOperator.SetOnCheckedChangeListener(this);
            tvCompatible.SetOnClickListener(this);
        }

        private void FindView(View view)
        {
            etSwitch1 = view.FindViewById<CustomEdittext>(Resource.Id.et_switch1);
            etSwitch2 = view.FindViewById<CustomEdittext>(Resource.Id.et_switch2);
            etSwitch3 = view.FindViewById<CustomEdittext>(Resource.Id.et_switch3);

            rbLight = view.FindViewById<RadioButton>(Resource.Id.rb_light);
            rbMotor3Speed = view.FindViewById<RadioButton>(Resource.Id.rb_motor3speed);
            rbNormalClose = view.FindViewById<RadioButton>(Resource.Id.rb_normalclose);
            rbNormalOpen = view.FindViewById<RadioButton>(Resource.Id.rb_normalopen);

            rgFuncion = view.FindViewById<RadioGroup>(Resource.Id.rg_function);
            rgOperator = view.FindViewById<RadioGroup>(Resource.Id.rg_operator);

            llFunction = view.FindViewById<LinearLayout>(Resource.Id.ll_function);
            llOperator = view.FindViewById<LinearLayout>(Resource.Id.ll_operator);

            tvCompatible = view.FindViewById<TextView>(Resource.Id.tv_compatible);
        }

        /// <summary>
        /// Copies the three name fields into the device record; Update calls it just before saving.
        /// </summary>
        public override void ModifyValue()
        {
            device.F_Extra1 = etSwitch1.GetEditTextVal();
            device.F_Extra2 = etSwitch2.GetEditTextVal();
            device.F_Extra3 = etSwitch3.GetEditTextVal();
        }

        /// <summary>
        /// Writes the chosen relay setup to the device on a worker thread, then saves locally or
        /// shows an error.
        /// </summary>
        public override void ModifySetting()
        {
            new Thread(() =>
            {
                DigitalOutputRelaySetting setting = new DigitalOutputRelaySetting();
                setting.TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.ModifySetting;
                setting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.FixOperation;
                setting.deviceID = device.F_DeviceUID;

                // If neither logic button is checked, RelayLogicOperation keeps whatever value the
                // new setting object starts with.
                if (rbNormalClose.Checked)
                {
                    setting.RelayLogicOperation = DigitalOutputRelaySetting.DigitalOutputLogicOperation.NormalClose;
                }
                else if (rbNormalOpen.Checked)
                {
                    setting.RelayLogicOperation = DigitalOutputRelaySetting.DigitalOutputLogicOperation.NormalOpen;
                }

                if (UAPClient.Instance.ReadModifyDigitalOutputRelay(setting) == 1)
                {
                    writeFlag = 1;

                    // The special-operation write is sent only after the fixed-operation write
                    // returned 1; if no function button is checked it is skipped and writeFlag
                    // stays 1.
                    setting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.SpecialOperation;

                    if (rbMotor3Speed.Checked)
                    {
                        setting.RelayWorkingMode = DigitalOutputRelaySetting.DigitalOutputWorkingMode.MotorOperation3Speed;
                        // As in ReadSetting, the product gives 1 only when both writes return 1.
                        writeFlag *= UAPClient.Instance.ReadModifyDigitalOutputRelay(setting);
                    }
                    else if (rbLight.Checked)
                    {
                        setting.RelayWorkingMode = DigitalOutputRelaySetting.DigitalOutputWorkingMode.LightOperation;
                        writeFlag *= UAPClient.Instance.ReadModifyDigitalOutputRelay(setting);
                    }
                }
                else
                {
                    writeFlag = 0;
                }

                if (writeFlag == 1)
                {
                    Update();
                }
                else
                {
                    // Visible sections mean the user could have changed the relay setup, so a
                    // failed write is reported; with the sections hidden the names are still
                    // saved.
                    if (llFunction.Visibility == ViewStates.Visible && llOperator.Visibility == ViewStates.Visible)
                    {
                        activity.RunOnUiThread(() =>
                        {
                            ((DeviceSettingActivity)this.activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                    }
                    else
                    {
                        Update();
                    }
                }

            }).Start();

        }

        /// <summary>
        /// Saves the edited names, then opens a dialog telling whether the database save succeeded.
        /// </summary>
        private void Update()
        {
            ModifyValue();

            // AddOrUpdate returning true chooses the success message; false chooses the failure
            // message.
            if (MelsaLix.Models.DbModel.DB_Device.AddOrUpdate(device))
            {
                Intent intent = new Intent(activity, typeof(DialogActivity));
                DialogModel dialogModel = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.message_save_change),
                };
                // The dialog model is stored through SetObjectKeeper before the activity starts,
                // since the intent itself carries no content.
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
                    F_Content = Resources.GetString(Resource.String.message_save_change_fail),
                };
                DBContext.SetObjectKeeper(dialogModel);
                activity.StartActivity(intent);
            }

            // The loader shown by Init or EditButtonClicked is hidden after either outcome.
            activity.RunOnUiThread(() =>
            {
                ((DeviceSettingActivity)this.activity).loader.HideLoaderOrError();
            });
        }

        /// <summary>
        /// Keeps the custom drawables in step with the selection: the checked button gets the
        /// selected look and its partner in the same group gets the plain look.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            // The button is looked up before posting, so the posted block works on the button
            // checked at the time of the event.
            RadioButton checkedRadioButton = (RadioButton)group.FindViewById(checkedId);

            activity.RunOnUiThread(() =>
            {
                switch (checkedRadioButton.Id)
                {
                    case Resource.Id.rb_light:
                        {
                            animation.ChangeRadioButtonDrawable(rbLight, true);
                            animation.ChangeRadioButtonDrawable(rbMotor3Speed, false);
                        }
                        break;
                    case Resource.Id.rb_normalclose:
                        {
                            animation.ChangeRadioButtonDrawable(rbNormalClose, true);
                            animation.ChangeRadioButtonDrawable(rbNormalOpen, false);
                        }
                        break;
                    case Resource.Id.rb_normalopen:
                        {
                            animation.ChangeRadioButtonDrawable(rbNormalOpen, true);
                            animation.ChangeRadioButtonDrawable(rbNormalClose, false);
                        }
                        break;
                    case Resource.Id.rb_motor3speed:
                        {
                            animation.ChangeRadioButtonDrawable(rbLight, false);
                            animation.ChangeRadioButtonDrawable(rbMotor3Speed, true);
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// Attaches the server share-list and device relay handlers to the singleton clients;
        /// DismissEvent removes the same handlers.
        /// </summary>
        public override void SetEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;

            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent += Instance_DeviceDigitalOutputRelayOperatingEvent;
        }

        /// <summary>
        /// Removing the same method groups detaches this control; otherwise the singletons would
        /// keep calling it after the panel is gone.
        /// </summary>
        public override void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;

            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent -= Instance_DeviceDigitalOutputRelayOperatingEvent;
        }

        /// <summary>
        /// Only the compatible link is registered with this listener, so other clicks do nothing.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == tvCompatible.Id)
            {
                CompatibleClick();
            }
        }

        /// <summary>
        /// Owners push the relay setup to the device before saving; non-owners only save the names,
        /// with no loader shown.
        /// </summary>
        public override void EditButtonClicked()
        {
            if (userIsOwner)
            {
                ((DeviceSettingActivity)this.activity).loader.ShowLoader();
                ModifySetting();
            }
            else
            {
                Update();
            }
        }
    }
}
