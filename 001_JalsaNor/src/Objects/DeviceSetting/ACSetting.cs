/*
 * Builds the settings panel for a thermostat device, then fills and saves it through two client
 * singletons. The constructor inflates the layout and presets the controls from the cached device
 * record. It then asks the API client whether the user may manage the device. The ownership reply
 * triggers a settings read and a status read, and their events fill the controls on the UI thread.
 * An edit tap copies the slider limits back into the record and checks them against the last
 * cached status. If they pass, it sends a full setting model and shows a result dialog. Event
 * handlers are attached by SetEvent and removed by DismissEvent.
 */
using System;
using System.Threading;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;

namespace JalsaNor.Objects.DeviceSetting
{
    /// <summary>
    /// Settings screen for one thermostat, which acts as its own listener for the radio groups and
    /// the seekbar. Temperature limits and calibration are kept in tenths of a degree throughout.
    /// </summary>
    public class ACSetting : Base.BaseDeviceSetting, Android.Widget.CompoundButton.IOnCheckedChangeListener, Android.Widget.RadioGroup.IOnCheckedChangeListener, Android.Widget.SeekBar.IOnSeekBarChangeListener
    {
        private LinearLayout llParent;

        private LinearLayout llSettingFromDevice;
        private LinearLayout llPowerState;

        /// <summary>
        /// Dual-thumb slider that shows the lower and upper limits in whole degrees, so stored
        /// tenths are divided by 10 on display and multiplied by 10 on save.
        /// </summary>
        private Xamarin.RangeSlider.RangeSliderControl rangeSlider;

        private RadioGroup rgMode;
        private RadioGroup rgThreshold;
        private RadioGroup rgPowerState;

        private RadioButton rbAlwaysOn;
        private RadioButton rbAlwaysOff;
        private RadioButton rbPrevious;
        private RadioButton rbHVAC;
        private RadioButton rbFloorHeating;
        private RadioButton rbOne;
        private RadioButton rbHalf;

        /// <summary>
        /// Calibration control whose progress is the calibration value plus 50, so progress 0 maps
        /// to -50 tenths.
        /// </summary>
        private SeekBar seekbar;
        /// <summary>
        /// Offset that turns seekbar progress back into signed calibration tenths for the on-screen
        /// label.
        /// </summary>
        private int minCalibration = -50;

        private Switch sResetFactory;
        private Switch sChildLock;
        private Switch sDefrost;

        private TextView tvCalibrationVal;

        /// <summary>
        /// Last status received from the status event, read by EditButtonClicked to check the set
        /// point against the limits; it stays null until a status arrives.
        /// </summary>
        private ThermostatStatusModel statusModel;

        private Helpers.TypefaceUtil typeface;

        public ACSetting(Activity activity, T_Device device) : base(activity, device)
        {
            LayoutInit();
        }

        private void LayoutInit()
        {
            // Inflates straight into this view, so the returned view is the root used to look up
            // every child control.
            View view = LayoutInflater.FromContext(activity)
                .Inflate(Resource.Layout.layoutThermostat, this);

            FindView(view);
            // Listeners are attached before Init so that Init's preset radio checks also run
            // OnCheckedChanged and update the button drawables.
            Listener();
            typeface = new TypefaceUtil(activity);
            typeface.setFontTest(true, view);

            Init();

            // Moves the seekbar in steps of 5 tenths, which matches the rounding to multiples of 5
            // in OnProgressChanged.
            seekbar.IncrementProgressBy(5);

            // The mode button is laid out left to right only for English and right to left for
            // every other language.
            if (LocaleHelper.GetLanguage() == "en")
            {
                rbHVAC.TextDirection = Android.Views.TextDirection.Ltr;
            }
            else
            {
                rbHVAC.TextDirection = Android.Views.TextDirection.Rtl;
            }
        }

        private void Init()
        {
            ((DeviceSettingActivity)activity).loader.ShowLoader();
            // F_Extra15 holds the function mode: 1 means floor heating and any other value falls
            // back to HVAC.
            if (device.F_Extra15 == 1)
            {
                rbFloorHeating.Checked = true;
            }
            else
            {
                rbHVAC.Checked = true;
            }

            // F_Extra14 and F_Extra13 hold the lower and upper limits in tenths, so a stored 185
            // shows as 18.5 before any device data arrives.
            rangeSlider.SetSelectedMinValue(device.F_Extra14 / 10f, false);
            rangeSlider.SetSelectedMaxValue(device.F_Extra13 / 10f, false);
            // Starts the ownership check. Its reply comes back through
            // Instance_ServerSmartDeviceShareListEvent, which decides whether ReadSetting runs.
            // The loader shown above stays up until a status event or an error hides it.
            APIClient.Instance.ListShareSmartDeviceWithUser(
               HomeActivity.mobile, device.F_DeviceUID);
        }

        public override void ReadSetting()
        {
            // Runs the two device reads off the UI thread. A zero return means the read failed, so
            // the status read is attempted only after the settings read succeeds. Either failure
            // shows the no-response error.
            new Thread(new ThreadStart(delegate
            {
                if (UAPClient.Instance.ReadThermostatSetting(device.F_DeviceUID, 0) == 0)
                {
                    UserNoOwnerOrServerNoReponse();
                    return;
                }
                if (UAPClient.Instance.ReadThermostatStatus(device.F_DeviceUID, 0) == 0)
                {
                    UserNoOwnerOrServerNoReponse();
                }
            })).Start();
        }

        /// <summary>
        /// Applies a settings reply to this device only, comparing IDs without regard to case,
        /// because the event is shared across all devices.
        /// </summary>
        private void Instance_DeviceHVACSettingEvent(object source, HVACSettingOperatingEvent e)
        {
            ThermostatSettingModel model = e.GetInfo();
            if (model.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                // Writes the reported limits and function mode into the cached record and the
                // database on a worker thread, while the controls update separately on the UI
                // thread.
                new Thread(new ThreadStart(delegate
                {

                    device.F_Extra13 = model.LimitUp;
                    device.F_Extra14 = model.LimitDown;
                    device.F_Extra15 = (int)model.DeviceFunctionMode;

                    DB_Device.Update(device);
                })).Start();


                activity.RunOnUiThread(delegate
                {
                    rangeSlider.SetSelectedMinValue(model.LimitDown / 10f, false);
                    rangeSlider.SetSelectedMaxValue(model.LimitUp / 10f, false);

                    // A power mode outside the three known values leaves the power radio group
                    // unchanged.
                    switch (model.PowerMode)
                    {
                        case ThermostatSettingModel.PowerState.alwaysOff:
                            rbAlwaysOff.Checked = true;
                            break;
                        case ThermostatSettingModel.PowerState.alwaysOn:
                            rbAlwaysOn.Checked = true;
                            break;
                        case ThermostatSettingModel.PowerState.previousMode:
                            rbPrevious.Checked = true;
                            break;
                    }

                    if (model.ResetFactory == 1)
                    {
                        sResetFactory.Checked = true;
                    }
                    else
                    {
                        sResetFactory.Checked = false;
                    }

                    if (model.ChildMode == ThermostatSettingModel.ChildLock.lock_unLock)
                    {
                        sChildLock.Checked = true;

                    }
                    else
                    {
                        sChildLock.Checked = false;
                    }
                    // Threshold is in tenths: 10 selects the one-degree button and 5 the
                    // half-degree button. Any other value leaves the previous choice.
                    if (model.Threshold == 10)
                    {
                        rbOne.Checked = true;
                    }
                    else if (model.Threshold == 5)
                    {
                        rbHalf.Checked = true;
                    }

                    // Reverses the -50 offset, so a calibration of -15 tenths sets progress to 35.
                    seekbar.Progress = model.TempCalibration + 50;

                    if (model.DeviceFunctionMode == ThermostatSettingModel.FunctionMode.floorHeating)
                    {
                        rbFloorHeating.Checked = true;
                    }
                    else
                    {
                        rbHVAC.Checked = true;
                    }
                });
            }
        }

        /// <summary>
        /// Decides from the share-list reply whether this user may edit. A device whose F_Extra11
        /// is -1 counts as owned even on a notOwner or error reply. Every owner path starts
        /// ReadSetting.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            MelsaLix.Models.APIModel.ServerMessageModel model = e.GetInfo();
            switch (model.ResponseCode)
            {
                case MelsaLix.Models.APIModel.ServerMessageModel.ServerResponseCode.success:
                    userIsOwner = true;
                    ReadSetting();
                    break;
                case MelsaLix.Models.APIModel.ServerMessageModel.ServerResponseCode.notOwner:
                    // Non-owners get a NoOwner error instead of a settings read, and userIsOwner
                    // becomes false, so EditButtonClicked will do nothing.
                    if (device.F_Extra11 == -1)
                    {
                        userIsOwner = true;
                        ReadSetting();
                    }
                    else
                    {
                        userIsOwner = false;
                        activity.RunOnUiThread(delegate
                        {
                            ((DeviceSettingActivity)(activity)).loader.HideLoaderOrError();
                            ((DeviceSettingActivity)(activity))
                            .loader.ShowError(NordaDor.ErrorType.NoOwner);
                        });

                    }

                    break;
                case MelsaLix.Models.APIModel.ServerMessageModel.ServerResponseCode.error:
                    // On a server error the user stays editable only for the F_Extra11 == -1 case.
                    // Otherwise a server error is shown and userIsOwner keeps its previous value.
                    if (device.F_Extra11 == -1)
                    {
                        ReadSetting();
                        userIsOwner = true;
                    }
                    else
                    {
                        activity.RunOnUiThread(delegate
                        {
                            ((DeviceSettingActivity)(activity)).loader.HideLoaderOrError();
                            ((DeviceSettingActivity)(activity)).loader
                            .ShowError(NordaDor.ErrorType.ServerError);
                        });
                    }

                    break;
            }
        }

        /// <summary>
        /// Only the radio groups and the seekbar get listeners; the switches are read directly when
        /// saving.
        /// </summary>
        private void Listener()
        {
            rgMode.SetOnCheckedChangeListener(this);
            rgPowerState.SetOnCheckedChangeListener(this);
            rgThreshold.SetOnCheckedChangeListener(this);
            seekbar.SetOnSeekBarChangeListener(this);
        }

        private void FindView(View view)
        {
            llParent = view.FindViewById<LinearLayout>(Resource.Id.llParent);

            llSettingFromDevice = view.FindViewById<LinearLayout>(Resource.Id.llSettingFromDevice);
            llPowerState = view.FindViewById<LinearLayout>(Resource.Id.llPowerState);

            rgMode = view.FindViewById<RadioGroup>(Resource.Id.rgMode);
            rgThreshold = view.FindViewById<RadioGroup>(Resource.Id.rgThreshold);
            rgPowerState = view.FindViewById<RadioGroup>(Resource.Id.rgPowerState);


            rbAlwaysOn = view.FindViewById<RadioButton>(Resource.Id.rbAlwaysOn);
            rbAlwaysOff = view.FindViewById<RadioButton>(Resource.Id.rbAlwaysOff);
            rbPrevious = view.FindViewById<RadioButton>(Resource.Id.rbPrevious);
            rbHVAC = view.FindViewById<RadioButton>(Resource.Id.rbHVAC);
            rbFloorHeating = view.FindViewById<RadioButton>(Resource.Id.rbFloorHeating);
            rbOne = view.FindViewById<RadioButton>(Resource.Id.rbOne);
            rbHalf = view.FindViewById<RadioButton>(Resource.Id.rbHalf);

            seekbar = view.FindViewById<SeekBar>(Resource.Id.seekbar);

            sResetFactory = view.FindViewById<Android.Widget.Switch>(Resource.Id.sResetFactory);
            sChildLock = view.FindViewById<Android.Widget.Switch>(Resource.Id.sChildLock);
            sDefrost = view.FindViewById<Android.Widget.Switch>(Resource.Id.sDefrost);

            tvCalibrationVal = view.FindViewById<TextView>(Resource.Id.tvCalibrationVal);

            rangeSlider = view.FindViewById<Xamarin.RangeSlider.RangeSliderControl>(Resource.Id.rangeSlider);
        }

        /// <summary>
        /// Each UAP handler is removed before it is added, so calling this more than once still
        /// leaves one subscription of each.
        /// </summary>
        public override void SetEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent +=
              Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceHVACSettingEvent -= Instance_DeviceHVACSettingEvent;
            UAPClient.Instance.DeviceHVACSettingEvent += Instance_DeviceHVACSettingEvent;
            UAPClient.Instance.DeviceHVACStatusEvent -= Instance_DeviceHVACStatusEvent;
            UAPClient.Instance.DeviceHVACStatusEvent += Instance_DeviceHVACStatusEvent;
        }

        /// <summary>
        /// Caches the status before the device ID check. The defrost switch and loader update only
        /// for this device. Hiding the loader here ends the loading that Init started.
        /// </summary>
        private void Instance_DeviceHVACStatusEvent(object source, HVACStatusOperatingEvent e)
        {
            statusModel = e.GetInfo();
            if (statusModel.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                activity.RunOnUiThread(delegate
                {
                    if (statusModel.FrostProtection == 1)
                    {
                        sDefrost.Checked = true;
                    }
                    else
                    {
                        sDefrost.Checked = false;
                    }
                    ((DeviceSettingActivity)(activity)).loader.HideLoaderOrError();
                });
            }
        }

        /// <summary>
        /// Removes the handlers added in SetEvent so the shared clients stop calling into this
        /// view.
        /// </summary>
        public override void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceHVACSettingEvent -=
                Instance_DeviceHVACSettingEvent;
            UAPClient.Instance.DeviceHVACStatusEvent -= Instance_DeviceHVACStatusEvent;
        }

        /// <summary>
        /// Builds a full save-mode setting model from the current controls and sends it
        /// synchronously. A return of 1 means success and leads to Update; any other value shows a
        /// no-response error.
        /// </summary>
        public override void ModifySetting()
        {
            ThermostatSettingModel model = new ThermostatSettingModel();
            model.deviceID = device.F_DeviceUID;
            model.ChildMode = sChildLock.Checked ? ThermostatSettingModel.ChildLock.lock_unLock
                             : ThermostatSettingModel.ChildLock.unLock_unLock;
            // Rounds each limit to a whole degree before scaling. Math.Round rounds halves to
            // even, so 18.5 becomes 18 and is sent as 180, while 19.5 becomes 20 and is sent as
            // 200.
            model.LimitDown = (int)Math.Round(rangeSlider.GetSelectedMinValue()) * 10;
            model.LimitUp = (int)Math.Round(rangeSlider.GetSelectedMaxValue()) * 10;
            model.ModeOfSetting = ThermostatSettingModel.StatusMode.save;
            model.Page = 0;
            model.DeviceTempUnit = ThermostatSettingModel.Unit.centigrade;
            model.FrostProtection = sDefrost.Checked ? 1 : 0;

            if (rbAlwaysOn.Checked)
            {
                model.PowerMode = ThermostatSettingModel.PowerState.alwaysOn;
            }
            else if (rbAlwaysOff.Checked)
            {
                model.PowerMode = ThermostatSettingModel.PowerState.alwaysOff;
            }
            else
            {
                // Previous mode is also the fallback when no power button is checked.
                model.PowerMode = ThermostatSettingModel.PowerState.previousMode;
            }

            model.ResetFactory = sResetFactory.Checked ? 1 : 0;
            // Removes the +50 progress offset, so progress 35 sends a calibration of -15 tenths.
            model.TempCalibration = (short)(seekbar.Progress - 50);

            model.DeviceFunctionMode = rbFloorHeating.Checked ? ThermostatSettingModel.FunctionMode.floorHeating :
                                        ThermostatSettingModel.FunctionMode.hvac;

            // If neither threshold button is checked, Threshold keeps the model's default value.
            if (rbOne.Checked)
            {
                model.Threshold = 10;
            }
            else if (rbHalf.Checked)
            {
                model.Threshold = 5;
            }

            if (UAPClient.Instance.ModifyThermostatSetting(model) == 1)
            {
                Update();
            }
            else
            {
                ((DeviceSettingActivity)(activity)).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
            }
        }

        /// <summary>
        /// Saves the cached device record and reports the result in a dialog, then hides the
        /// loader.
        /// </summary>
        private void Update()
        {
            // The success and failure dialogs differ only in their text.
            if (DB_Device.AddOrUpdate(device))
            {
                var intent = new Android.Content.Intent(activity, typeof(DialogActivity));
                DialogModel dialogModel = new DialogModel()
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.device_setting_operation_successfull),
                };
                // The dialog model is handed over through DBContext before DialogActivity starts,
                // so that activity can pick it up.
                DBContext.SetObjectKeeper(dialogModel);
                activity.StartActivity(intent);
            }
            else
            {
                var intent = new Android.Content.Intent(activity, typeof(DialogActivity));
                DialogModel dialogModel = new DialogModel()
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.device_setting_operation_fail),
                };
                DBContext.SetObjectKeeper(dialogModel);
                activity.StartActivity(intent);
            }

            ((DeviceSettingActivity)(activity)).loader.HideLoaderOrError();
        }

        /// <summary>
        /// Copies the slider limits into the record in tenths, cutting off any fraction rather than
        /// rounding. For example, 18.5 is stored as 185.
        /// </summary>
        public override void ModifyValue()
        {
            device.F_Extra13 = (int)(rangeSlider.GetSelectedMaxValue() * 10);
            device.F_Extra14 = (int)(rangeSlider.GetSelectedMinValue() * 10);
        }

        /// <summary>
        /// Marshals the device-not-responding error onto the UI thread because the reads in
        /// ReadSetting call it from a worker thread.
        /// </summary>
        public override void UserNoOwnerOrServerNoReponse()
        {
            activity.RunOnUiThread(delegate
            {
                ((DeviceSettingActivity)(activity)).loader.HideLoaderOrError();
                ((DeviceSettingActivity)(activity))
                .loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
            });
        }

        /// <summary>
        /// Handles all three radio groups. A checkedId of -1 means the group was cleared and is
        /// ignored. Only the function mode changes the record here, and only in memory until Update
        /// saves it.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            if (checkedId != -1)
            {
                // Looks up the checked button inside the group that fired so the switch can branch
                // on its resource ID.
                RadioButton radioButton = (RadioButton)group.FindViewById(checkedId);
                switch (radioButton.Id)
                {
                    case Resource.Id.rbFloorHeating:
                        device.F_Extra15 = 1;
                        animation.ChangeRadioButtonDrawable(this.rbFloorHeating, true);
                        animation.ChangeRadioButtonDrawable(this.rbHVAC, false);
                        break;
                    case Resource.Id.rbHVAC:
                        device.F_Extra15 = 0;
                        animation.ChangeRadioButtonDrawable(this.rbFloorHeating, false);
                        animation.ChangeRadioButtonDrawable(this.rbHVAC, true);
                        break;
                    case Resource.Id.rbOne:
                        animation.ChangeRadioButtonDrawable(this.rbOne, true);
                        animation.ChangeRadioButtonDrawable(this.rbHalf, false);
                        break;
                    case Resource.Id.rbHalf:
                        animation.ChangeRadioButtonDrawable(this.rbOne, false);
                        animation.ChangeRadioButtonDrawable(this.rbHalf, true);
                        break;

                    case Resource.Id.rbAlwaysOn:
                        animation.ChangeRadioButtonDrawable(this.rbAlwaysOn, true);
                        animation.ChangeRadioButtonDrawable(this.rbAlwaysOff, false);
                        animation.ChangeRadioButtonDrawable(this.rbPrevious, false);
                        break;
                    case Resource.Id.rbAlwaysOff:
                        animation.ChangeRadioButtonDrawable(this.rbAlwaysOn, false);
                        animation.ChangeRadioButtonDrawable(this.rbAlwaysOff, true);
                        animation.ChangeRadioButtonDrawable(this.rbPrevious, false);
                        break;
                    case Resource.Id.rbPrevious:
                        animation.ChangeRadioButtonDrawable(this.rbAlwaysOn, false);
                        animation.ChangeRadioButtonDrawable(this.rbAlwaysOff, false);
                        animation.ChangeRadioButtonDrawable(this.rbPrevious, true);
                        break;

                }
            }
        }

        /// <summary>
        /// The switches never register this listener, so their changes are only read at save time.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
        }

        /// <summary>
        /// Updates the calibration label from the seekbar field, not the passed-in seekBar
        /// argument. Progress 73 gives 23, which is 4.6 steps of 5, rounded to 5 steps and shown as
        /// 2.5.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            int num = (int)Math.Round(((seekbar.Progress + ((double)minCalibration)) / 5d)) * 5;
            tvCalibrationVal.Text = (num / 10f).ToString();
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
        }

        /// <summary>
        /// Does nothing for non-owners. Otherwise it shows the loader and copies the slider limits
        /// into the record. It saves only when a cached status exists and its set point falls
        /// within those limits.
        /// </summary>
        public override void EditButtonClicked()
        {
            if (userIsOwner)
            {
                ((DeviceSettingActivity)activity).loader.ShowLoader();

                ModifyValue();
                if (statusModel != null)
                {
                    // The set point is compared directly against the stored tenths limits. With
                    // limits of 18.0 and 26.0, that means 180 and 260, so a set point of 220
                    // passes and 270 does not.
                    if (statusModel.SetPointTemp >= device.F_Extra14 && statusModel.SetPointTemp <= device.F_Extra13)
                    {
                        ModifySetting();
                    }
                    else
                    {
                        ((DeviceSettingActivity)activity).loader.HideLoaderOrError();

                        // Shows a fixed message instead of saving when the set point is outside
                        // the chosen limits.
                        var intent = new Android.Content.Intent(activity, typeof(DialogActivity));
                        DialogModel dialogModel = new DialogModel()
                        {
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_Content = "دمای فعلی دستگاه شما بین حداقل و حداکثر تعیین شده نمی باشد"
                        };
                        DBContext.SetObjectKeeper(dialogModel);
                        activity.StartActivity(intent);
                    }
                }
                else
                {
                    ((DeviceSettingActivity)activity).loader.HideLoaderOrError();

                    // With no status yet, shows a status error and starts a new status read in the
                    // background. Once a status arrives, statusModel is set, and a later tap can
                    // reach the limit check.
                    var intent = new Android.Content.Intent(activity, typeof(DialogActivity));
                    DialogModel dialogModel = new DialogModel()
                    {
                        F_ButtonType = NordaDor.ButtonType.Ok,
                        F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                        F_Content = Resources.GetString(Resource.String.device_setting_status_error),
                    };
                    DBContext.SetObjectKeeper(dialogModel);
                    activity.StartActivity(intent);

                    new Thread(new ThreadStart(delegate
                    {
                        UAPClient.Instance.ReadThermostatStatus(device.F_DeviceUID, 0);
                    })).Start();
                }
            }
        }
    }
}
