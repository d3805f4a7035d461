/*
 * Builds the scene editor panel for an air-conditioner device: power, mode and fan-speed radio
 * groups plus a seekbar for the set-point temperature. FindView binds the widgets, Init disables
 * everything but the power choices and sets the temperature range, and Listener wires the radio
 * groups; Init and Listener both depend on the fields FindView fills. Every choice lands in the
 * shared ThermostatStatusModel ac, and each committed change goes through AddItem, which
 * serialises ac as JSON into a T_SceneCommands and hands it to the hosting SenarioActivity.
 * PartialInit restores the controls from a saved command, and temperatures are kept in tenths of a
 * degree.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Objects.Base;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;
using Newtonsoft.Json;
using static MelsaLix.Models.PropertyModel.ThermostatStatusModel;

namespace JalsaNor.Objects.Scene
{
    public class AC_PowerMode : BaseDeviceScene_PowerMode, RadioGroup.IOnCheckedChangeListener, SeekBar.IOnSeekBarChangeListener
    {
        private RadioGroup rgPower, rgMode, rgSpeed;
        private RadioButton rbOn, rbOff, rbAuto, rbHeat, rbCool, rbDry, rbLow, rbMed, rbHigh;
        private TextView tvTempVal;
        private SeekBar seekBar;
        /// <summary>
        /// Lowest set point in tenths of a degree; seekbar progress is an offset from it, so
        /// temperature = progress + minVal.
        /// </summary>
        private int minVal;
        /// <summary>
        /// Thermostat state being edited; AddItem serialises it whole every time, so fields not yet
        /// set are sent as they stand.
        /// </summary>
        private ThermostatStatusModel ac;
        private TypefaceUtil typeface;
        public AC_PowerMode(Activity mActivity, T_Device mDevice, IOnCheckBoxCheck listener) : base(mActivity, mDevice, 0, listener) { }

        public override void FindView(View view)
        {
            rgPower = view.FindViewById<RadioGroup>(Resource.Id.rgPower);
            rgMode = view.FindViewById<RadioGroup>(Resource.Id.rgMode);
            rgSpeed = view.FindViewById<RadioGroup>(Resource.Id.rgSpeed);
            rbOn = view.FindViewById<RadioButton>(Resource.Id.rb_on);
            rbOff = view.FindViewById<RadioButton>(Resource.Id.rb_off);
            rbAuto = view.FindViewById<RadioButton>(Resource.Id.rb_auto);
            rbHeat = view.FindViewById<RadioButton>(Resource.Id.rb_heat);
            rbCool = view.FindViewById<RadioButton>(Resource.Id.rb_cool);
            rbDry = view.FindViewById<RadioButton>(Resource.Id.rb_dry);
            rbLow = view.FindViewById<RadioButton>(Resource.Id.rb_low);
            rbMed = view.FindViewById<RadioButton>(Resource.Id.rb_med);
            rbHigh = view.FindViewById<RadioButton>(Resource.Id.rb_high);
            tvTempVal = view.FindViewById<TextView>(Resource.Id.tvAcTempVal);
            seekBar = view.FindViewById<SeekBar>(Resource.Id.seekBarAc);
        }

        public override void Init()
        {
            base.Init();
            // Mode, speed and temperature stay disabled until a power option is chosen;
            // EnableRadioButtons turns them on from OnCheckedChanged.
            rbHeat.Enabled = false;
            rbCool.Enabled = false;
            rbDry.Enabled = false;
            rbLow.Enabled = false;
            rbMed.Enabled = false;
            rbHigh.Enabled = false;
            seekBar.Enabled = false;
            // With no range configured on the device (both extras zero) the range is 150 to 350
            // tenths, shown as 15 to 35 °c. Otherwise F_Extra14 is the minimum and F_Extra13 the
            // maximum in the same units, so 160 and 300 give progress 0 to 140.
            if ((device.F_Extra14 == 0) && (device.F_Extra13 == 0))
            {
                minVal = 150;
                seekBar.Max = 200;
            }
            else
            {
                minVal = device.F_Extra14;
                seekBar.Max = device.F_Extra13 - device.F_Extra14;
            }
            tvTempVal.Text = ((minVal / 10f).ToString() + " °c");
            // Seeds the model with the device id and the minimum temperature, so a scene item
            // saved before the seekbar moves still carries a set point.
            ac = new ThermostatStatusModel() { deviceID = device.F_DeviceUID, Page = 0, SetPointTemp = minVal };

            // Persian and Arabic use right-to-left; the direction goes into the inherited
            // layoutDirection field used by every drawable change below.
            if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
            {
                layoutDirection = LayoutDirection.Rtl;
            }
            else
            {
                layoutDirection = LayoutDirection.Ltr;
            }

            HandlingRtlLtrRadioButton(layoutDirection, rbOn);
            HandlingRtlLtrRadioButton(layoutDirection, rbOff);
            HandlingRtlLtrRadioButton(layoutDirection, rbAuto);
            HandlingRtlLtrRadioButton(layoutDirection, rbHeat);
            HandlingRtlLtrRadioButton(layoutDirection, rbCool);
            HandlingRtlLtrRadioButton(layoutDirection, rbDry);
            HandlingRtlLtrRadioButton(layoutDirection, rbLow);
            HandlingRtlLtrRadioButton(layoutDirection, rbMed);
            HandlingRtlLtrRadioButton(layoutDirection, rbHigh);
        }
        public override void HandlingRtlLtrRadioButton(LayoutDirection direction, RadioButton rb)
        {
            // Forwards the layoutDirection field set in Init instead of the direction argument;
            // for the calls made in Init the two are the same value.
            base.HandlingRtlLtrRadioButton(layoutDirection, rb);
        }
        public override void Listener()
        {
            rgPower.SetOnCheckedChangeListener(this);
            rgMode.SetOnCheckedChangeListener(this);
            rgSpeed.SetOnCheckedChangeListener(this);
            // The seekbar gets no listener here. EnableRadioButtons attaches this class once a
            // power option is picked, so until then dragging neither updates the label nor saves.
            seekBar.SetOnSeekBarChangeListener(null);
        }

        public override void PartialInit(T_SceneCommands sceneCommand)
        {
            // Restores only commands of device type 10, or type 12 whose F_Extra1 is 0, matching
            // the F_Extra1 = 0 that AddItem writes; other commands are ignored.
            if ((sceneCommand.F_DeviceType == 12 && sceneCommand.F_Extra1 == 0) || sceneCommand.F_DeviceType == 10)
            {
                seekBar.Enabled = false;
                string thermostat = sceneCommand.F_Extra11;
                // F_Extra11 holds the JSON that AddItem wrote, so it deserialises back into the
                // same model type.
                var myTemp = JsonConvert.DeserializeObject<ThermostatStatusModel>(thermostat);
                if (myTemp.DevicePower == Power.ON)
                {
                    rbOn.Checked = true;
                }
                else
                {
                    rbOff.Checked = true;
                }

                switch (myTemp.DeviceMode)
                {
                    case Mode.Cool: rbCool.Checked = true; break;
                    case Mode.Heat: rbHeat.Checked = true; break;
                    case Mode.Dry: rbDry.Checked = true; break;
                    default: break;
                }
                switch (myTemp.DevieFan)
                {
                    case FAN.Low: rbLow.Checked = true; break;
                    case FAN.Medium: rbMed.Checked = true; break;
                    case FAN.High: rbHigh.Checked = true; break;
                    case FAN.Auto: rbAuto.Checked = true; break;
                    default: break;
                }
                ac.SetPointTemp = myTemp.SetPointTemp;
                // Progress is the stored set point minus minVal: 240 with minVal 150 gives
                // progress 90 and the label "24 °c".
                seekBar.Progress = myTemp.SetPointTemp - minVal;
                tvTempVal.Text = ((myTemp.SetPointTemp / 10f).ToString() + " °c");
                // Saves the restored state again as a scene item, with the set point copied into
                // ac.
                AddItem();
            }
        }
        /// <summary>
        /// Builds a new scene command on every call. F_Extra10 is the next position (current item
        /// count + 1), F_Extra11 is the JSON of ac, and the scene id is kept only when an existing
        /// command has a non-zero one. activity is cast to SenarioActivity, so the panel must be
        /// hosted by one; afterwards the listener is told a checkbox is checked.
        /// </summary>
        private void AddItem()
        {
            T_SceneCommands _command = new T_SceneCommands();
            _command.F_DeviceUID = device.F_DeviceUID;
            _command.F_DeviceType = device.F_DeviceType;
            _command.F_Extra1 = 0;
            _command.F_Extra10 = (activity as SenarioActivity).GetSceneItemList().Count + 1;
            _command.F_Extra11 = JsonConvert.SerializeObject(ac);
            if (command != null && command.F_SceneID != 0)
                _command.F_SceneID = command.F_SceneID;
            (activity as SenarioActivity).AddSceneItem(_command);
            listener.CheckBoxChecked(true);
        }

        public override void SetFont(View view)
        {
            typeface = new TypefaceUtil(activity);
            typeface.setFontTest(true, view);
        }

        public override int SetLayoutResource()
        {
            return Resource.Layout.sence_ac_power_mode;
        }

        #region Listener
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            // myBool records whether the reported button is actually checked; only then is the
            // model changed and a scene item added at the end.
            bool myBool = false;
            // RadioGroup reports -1 when its selection is cleared, as rgSpeed.ClearCheck below
            // does, and that case is ignored.
            if (checkedId != -1)
            {
                var btn = (RadioButton)group.FindViewById(checkedId);
                if (btn.Checked)
                {
                    myBool = true;
                }
                switch (btn.Id)
                {
                    case Resource.Id.rb_on:
                        // Picking a power state ensures a fan speed and a mode are set. When the
                        // fan was Auto or no speed is checked, Low is forced; Heat is forced when
                        // no mode is checked. Checking those buttons raises this handler again for
                        // their own groups, which records Low or Heat in ac.
                        if (ac.DevieFan == FAN.Auto || (!rbLow.Checked && !rbMed.Checked && !rbHigh.Checked))
                        {
                            rgSpeed.ClearCheck();
                            rbLow.Checked = true;
                        }
                        if (!rbHeat.Checked && !rbCool.Checked && !rbDry.Checked)
                        {
                            rbHeat.Checked = true;
                        }
                        // Enables mode, speed and the seekbar now that power has a value.
                        EnableRadioButtons(true);
                        animation.ChangeRadioButtonDrawable(rbOn, true, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbOff, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbAuto, false, layoutDirection);
                        if (myBool)
                        {
                            ac.DevicePower = Power.ON;
                        }
                        break;
                    case Resource.Id.rb_off:
                        //OFF
                        if (ac.DevieFan == FAN.Auto || (!rbLow.Checked && !rbMed.Checked && !rbHigh.Checked))
                        {
                            rgSpeed.ClearCheck();
                            rbLow.Checked = true;
                        }
                        if (!rbHeat.Checked && !rbCool.Checked && !rbDry.Checked)
                        {
                            rbHeat.Checked = true;
                        }
                        EnableRadioButtons(true);
                        if (myBool)
                        {
                            ac.DevicePower = Power.OFF;
                        }
                        animation.ChangeRadioButtonDrawable(rbOn, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbAuto, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbOff, true, layoutDirection);
                        break;
                    case Resource.Id.rb_heat:
                        if (myBool)
                        {
                            ac.DeviceMode = Mode.Heat;
                        }
                        animation.ChangeRadioButtonDrawable(rbHeat, true, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbCool, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbDry, false, layoutDirection);
                        break;
                    case Resource.Id.rb_cool:
                        if (myBool)
                        {
                            ac.DeviceMode = Mode.Cool;
                        }
                        animation.ChangeRadioButtonDrawable(rbHeat, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbCool, true, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbDry, false, layoutDirection);
                        break;
                    case Resource.Id.rb_dry:
                        if (myBool)
                        {
                            ac.DeviceMode = Mode.Dry;
                        }
                        animation.ChangeRadioButtonDrawable(rbHeat, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbCool, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbDry, true, layoutDirection);
                        break;
                    case Resource.Id.rb_low:
                        if (myBool)
                        {
                            ac.DevieFan = FAN.Low;
                        }
                        animation.ChangeRadioButtonDrawable(rbLow, true, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbMed, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbHigh, false, layoutDirection);
                        break;
                    case Resource.Id.rb_med:
                        if (myBool)
                        {
                            ac.DevieFan = FAN.Medium;
                        }
                        animation.ChangeRadioButtonDrawable(rbLow, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbMed, true, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbHigh, false, layoutDirection);
                        break;
                    case Resource.Id.rb_high:
                        if (myBool)
                        {
                            ac.DevieFan = FAN.High;
                        }
                        animation.ChangeRadioButtonDrawable(rbLow, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbMed, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbHigh, true, layoutDirection);
                        break;
                    // Auto is a power option meaning power on with an automatic fan. All controls
                    // are enabled first, then the speed buttons are disabled again and drawn
                    // unselected, so mode and temperature stay adjustable.
                    case Resource.Id.rb_auto:
                        EnableRadioButtons(true);
                        //AUTO
                        if (myBool)
                        {
                            ac.DevicePower = Power.ON;
                            ac.DevieFan = FAN.Auto;
                        }
                        if (!rbHeat.Checked && !rbCool.Checked && !rbDry.Checked)
                        {
                            rbHeat.Checked = true;
                        }
                        rbLow.Enabled = false;
                        rbMed.Enabled = false;
                        rbHigh.Enabled = false;
                        animation.ChangeRadioButtonDrawable(rbLow, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbMed, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbHigh, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbOn, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbOff, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbAuto, true, layoutDirection);
                        break;
                    default:
                        break;
                }

                // Each committed click adds one scene entry through AddItem.
                if (myBool)
                {
                    AddItem();
                }
            }
        }

        /// <summary>
        /// Whatever enable is, the seekbar is enabled and gets this class as its listener, so the
        /// first power choice is what turns on temperature editing.
        /// </summary>
        private void EnableRadioButtons(bool enable)
        {
            if (enable)
            {
                rbHeat.Enabled = true;
                rbCool.Enabled = true;
                rbDry.Enabled = true;
                rbLow.Enabled = true;
                rbMed.Enabled = true;
                rbHigh.Enabled = true;
            }
            else
            {
                rbHeat.Enabled = false;
                rbCool.Enabled = false;
                rbDry.Enabled = false;
                rbLow.Enabled = false;
                rbMed.Enabled = false;
                rbHigh.Enabled = false;
            }
            seekBar.Enabled = true;
            seekBar.SetOnSeekBarChangeListener(this);
        }

        /// <summary>
        /// Updates only the label while dragging; the model changes in OnStopTrackingTouch. Type 10
        /// shows half-degree steps: progress 87 + 150 = 237, and 237 / 5 = 47.4 rounds to 47, times
        /// 5 gives 235, shown as "23.5°c". Other types show whole degrees: 237 / 10 = 23.7 is shown
        /// as "24°c".
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            if (device.F_DeviceType == 10)
            {
                var val = (int)(Math.Round((seekBar.Progress + minVal) / 5.0)) * 5;
                tvTempVal.Text = ((val / 10.0).ToString() + "°c");
            }
            else
            {
                var val = (seekBar.Progress + minVal);
                tvTempVal.Text = (Math.Round(val / 10.0).ToString() + "°c");
            }
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {

        }

        /// <summary>
        /// Commits the set point in tenths when the drag ends. Type 10 snaps to the nearest
        /// multiple of 5, as in OnProgressChanged. Other types round to a whole degree with halves
        /// going up: 237 has remainder 7, so 24 is stored as 240, while 234 stores 230.
        /// </summary>
        public void OnStopTrackingTouch(SeekBar seekBar)
        {
            if (device.F_DeviceType == 10)
            {
                ac.SetPointTemp = (int)(Math.Round((seekBar.Progress + minVal) / 5.0)) * 5;
            }
            else
            {
                int tval = seekBar.Progress + minVal;
                if (tval % 10 >= 5)
                {
                    tval = (tval / 10) + 1;
                }
                else
                {
                    tval = tval / 10;
                }
                ac.SetPointTemp = tval * 10;
            }
            // Each release adds a scene item with the new set point.
            AddItem();
        }
        #endregion
    }
}
