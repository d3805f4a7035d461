/*
 * Builds a curtain switch settings panel with a standard/reverse direction choice and a travel
 * time chosen on a seek bar. As in the motor panel, construction requests the server share list.
 * The reply sets userIsOwner and, for owners, starts ReadSetting. Reading chains two device calls
 * on one background thread: the 2/3-way curtain items, then the digital-output CurtainTime. Their
 * values come back through DeviceCurtainMotorEvent and DeviceDigitalOutputRelayOperatingEvent,
 * which fill the radio buttons and the seek bar. Saving repeats the chain with Modify requests and
 * ends in Update, which persists the device and shows a result dialog.
 */
using System;
using System.Threading;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using Newtonsoft.Json;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;

namespace JalsaNor.Objects.DeviceSetting
{
    /// <summary>
    /// Serves as its own radio group and seek bar listener. The seek bar only drives the label; the
    /// value sent is read from Progress at save time.
    /// </summary>
    public class CurtainSwitchSetting : BaseDeviceSetting, RadioGroup.IOnCheckedChangeListener, SeekBar.IOnSeekBarChangeListener
    {
        private RadioGroup rgMode;
        private RadioButton rbStandard;
        private RadioButton rbReverse;
        /// <summary>
        /// Written both by the relay read reply and by OnProgressChanged, each with its own format.
        /// </summary>
        private TextView tvSeekbarVal;
        private SeekBar seekBar;

        public CurtainSwitchSetting(Activity activity, T_Device device) : base(activity, device) {
            LayoutInit();
        }

        private void LayoutInit() {
            // Attaches setting_curtain_switch to this panel, so the views exist before FindView
            // looks them up.
            View v = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.setting_curtain_switch, this);
            FindView(v);
            Listener();
            // Init comes after Listener so the widgets are wired before any reply can touch them.
            Init();
        }

        private void Init() {
            ((DeviceSettingActivity)activity).loader.ShowLoader();
            // The reply arrives through ServerSmartDeviceShareListEvent and decides whether
            // ReadSetting runs.
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
        }

        private void Listener() {
            seekBar.SetOnSeekBarChangeListener(this);
            rgMode.SetOnCheckedChangeListener(this);
        }

        private void FindView(View view) {
            tvSeekbarVal = view.FindViewById<TextView>(Resource.Id.tvSeekbarVal);
            rgMode = view.FindViewById<RadioGroup>(Resource.Id.rgMode);
            rbStandard = view.FindViewById<RadioButton>(Resource.Id.rbStandard);
            rbReverse = view.FindViewById<RadioButton>(Resource.Id.rbReverse);
            seekBar = view.FindViewById<SeekBar>(Resource.Id.seekBar);
        }

        public override void SetEvent() {
            // Nothing is removed first here, so each SetEvent call adds one more subscription to
            // each of the three events, and each DismissEvent removes one.
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent += Instance_DeviceDigitalOutputRelayOperatingEvent;
            UAPClient.Instance.DeviceCurtainMotorEvent += Instance_DeviceCurtainMotorEvent;
        }

        public override void DismissEvent() {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceDigitalOutputRelayOperatingEvent -= Instance_DeviceDigitalOutputRelayOperatingEvent;
            UAPClient.Instance.DeviceCurtainMotorEvent -= Instance_DeviceCurtainMotorEvent;
        }

        /// <summary>
        /// An F_Extra11 of -1 turns notOwner or bad into an owner read. A response code not listed
        /// does nothing, so the loader stays up.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e) {
            var info = e.GetInfo();
            switch (info.ResponseCode) {
                case ServerMessageModel.ServerResponseCode.success://success
                    userIsOwner = true;
                    ReadSetting();
                    break;
                case ServerMessageModel.ServerResponseCode.notOwner://no owner
                    if (device.F_Extra11 == -1) {
                        userIsOwner = true;
                        ReadSetting();
                        break;
                    }
                    userIsOwner = false;
                    activity.RunOnUiThread(() => { ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.NoOwner); });
                    break;
                case ServerMessageModel.ServerResponseCode.bad:
                    if (device.F_Extra11 == -1) {
                        userIsOwner = true;
                        ReadSetting();
                        break;
                    }
                    activity.RunOnUiThread(() => { ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.ServerError); });
                    break;
            }
        }

        /// <summary>
        /// Accepts only Read replies in CurtainTime mode for this device, compared
        /// case-insensitively by UID, so Modify replies never move the seek bar. This handler does
        /// not hide the loader; the curtain-motor handler does.
        /// </summary>
        private void Instance_DeviceDigitalOutputRelayOperatingEvent(object source, DigitalOutputRelayOperatingModeEvent e) {
            DigitalOutputRelaySetting deviceInfo = e.GetInfo();
            if (deviceInfo.deviceID.ToLower() == device.F_DeviceUID.ToLower() && deviceInfo.TypeOfSetting == DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read && deviceInfo.ModeOfSetting == DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime) {
                activity.RunOnUiThread(() => {
                    // Sets the label as text then value, e.g. "<setting_exp> 30" for a CurtainTime
                    // of 30. Setting Progress next fires OnProgressChanged when the value actually
                    // changes, and that rewrites the label as value then text.
                    tvSeekbarVal.Text = Resources.GetString(Resource.String.setting_exp) + " " + deviceInfo.CurtainTime.ToString();
                    seekBar.Progress = deviceInfo.CurtainTime;
                });
            }
        }

        /// <summary>
        /// Works like the motor panel's handler. This panel has no pull-start control, so PullStart
        /// in the reply is ignored. The loader is hidden after any reply, including replies for
        /// other devices.
        /// </summary>
        private void Instance_DeviceCurtainMotorEvent(object source, CurtainMotorOperatingModeEvent e) {
            try {
                var model = e.GetInfo();
                if (model.deviceID.ToLower() == device.F_DeviceUID.ToLower() && model.CommandMode == CurtainMotorModel.CommandModeType._2WayAnd3Way) {
                    activity.RunOnUiThread(() => {
                        if (model.DirectionMode == CurtainMotorModel.Direction._3Way) {
                            device.F_Extra1 = "1";
                            rbReverse.Checked = true;
                        }
                        else {
                            device.F_Extra1 = "0";
                            rbStandard.Checked = true;
                        }
                    });
                    // Saves the record on the event's thread without waiting for the posted UI
                    // block.
                    DB_Device.Update(device);
                }
                activity.RunOnUiThread(() => { ((DeviceSettingActivity)activity).loader.HideLoaderOrError(); });
            }
            catch (Exception ex) {
            }
        }

        /// <summary>
        /// Sends on a background thread. Direction is sent first, and the
        /// travel time goes out only if the device accepted the direction.
        /// </summary>
        public override void ModifySetting() {
            // The model and travel time are built on the calling thread, so the background thread
            // never reads the widgets.
            CurtainMotorModel model = new CurtainMotorModel();
            model.typeOfSetting = CurtainMotorModel.TypeOfSetting.Modify;
            model.CommandMode = CurtainMotorModel.CommandModeType._2WayAnd3Way;
            model.page = 0;
            model.deviceID = device.F_DeviceUID;
            if (rbReverse.Checked) {
                model.DirectionMode = CurtainMotorModel.Direction._3Way;
            }
            else if (rbStandard.Checked) {
                model.DirectionMode = CurtainMotorModel.Direction._2Way;
            }
            // Copied to a local so the click-time value is sent: a Progress of 45 goes out as
            // CurtainTime 45 even if the bar moves afterwards.
            int curtainTime = seekBar.Progress;
            new Thread(() => {
                // Success means a return of exactly 1; any other value skips the travel-time
                // request and shows the error.
                if (UAPClient.Instance.ReadModifyCurtainMotorItems(model) == 1) {
                    DigitalOutputRelaySetting setting = new DigitalOutputRelaySetting();
                    setting.deviceID = device.F_DeviceUID;
                    setting.TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Modify;
                    setting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime;
                    setting.CurtainTime = curtainTime;
                    // For the relay call only 0 counts as failure, so any nonzero return leads to
                    // Update.
                    if (UAPClient.Instance.ReadModifyDigitalOutputRelay(setting) == 0) {
                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    }
                    else {
                        // Reached only after both requests succeed; Update runs on this background
                        // thread.
                        Update();
                    }
                }
                else {
                    ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                }
            }).Start();
        }

        public override void ModifyValue() {
        }

        /// <summary>
        /// Runs both reads one after the other on one thread. The relay read is sent only if the
        /// curtain read returned nonzero, and a 0 from either call shows the error. The values
        /// themselves arrive later through the two event handlers.
        /// </summary>
        public override void ReadSetting() {
            new Thread(() => {
                try {
                    CurtainMotorModel model = new CurtainMotorModel();
                    model.typeOfSetting = CurtainMotorModel.TypeOfSetting.Read;
                    model.deviceID = device.F_DeviceUID;
                    model.page = 0;
                    model.CommandMode = CurtainMotorModel.CommandModeType._2WayAnd3Way;
                    if (UAPClient.Instance.ReadModifyCurtainMotorItems(model) == 0) {
                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    }
                    else {
                        DigitalOutputRelaySetting setting = new DigitalOutputRelaySetting();
                        setting.deviceID = device.F_DeviceUID;
                        setting.TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read;
                        setting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime;
                        if (UAPClient.Instance.ReadModifyDigitalOutputRelay(setting) == 0) {
                            ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        }
                    }
                }
                catch (Exception ex) {
                }
            }).Start();
        }

        /// <summary>
        /// Non-owners are ignored; for an owner, ModifySetting starts right after the
        /// loader is shown.
        /// </summary>
        public override void EditButtonClicked() {
            // The loader shown here stays up until Update hides it or an error replaces it.
            if (userIsOwner) {
                ((DeviceSettingActivity)activity).loader.ShowLoader();
                ModifySetting();
            }
        }

        /// <summary>
        /// Stores the device with DB_Device.AddOrUpdate and picks the success or failure text from
        /// its result. The dialog model goes through DBContext.SetObjectKeeper before
        /// DialogActivity starts, and the loader is hidden in both cases.
        /// </summary>
        private void Update() {
            if (DB_Device.AddOrUpdate(device)) {
                Intent dialogIntent = new Intent(activity, typeof(DialogActivity));
                DialogModel dialogModel = new DialogModel {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.settingSuccess)
                };
                DBContext.SetObjectKeeper(dialogModel);
                activity.StartActivity(dialogIntent);
            }
            else {
                Intent dialogIntent = new Intent(activity, typeof(DialogActivity));
                DialogModel dialogModel = new DialogModel {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = Resources.GetString(Resource.String.settingFailed)
                };
                DBContext.SetObjectKeeper(dialogModel);
                activity.StartActivity(dialogIntent);
            }
            ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
        }

        /// <summary>
        /// Has an empty body in this panel, whereas the motor panel shows device-not-responding
        /// here.
        /// </summary>
        public override void UserNoOwnerOrServerNoReponse() {
        }

        /// <summary>
        /// The switch is posted to the UI thread, so F_Extra1 changes just after the check event.
        /// "1" means reverse and "0" means standard, the same values the curtain-motor handler
        /// writes.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId) {
            var tmpCheckedRadioButton = (RadioButton)group.FindViewById(checkedId);
            activity.RunOnUiThread(() => {
                switch (tmpCheckedRadioButton.Id) {
                    case Resource.Id.rbReverse:
                        device.F_Extra1 = "1";
                        animation.ChangeRadioButtonDrawable(rbStandard, false);
                        animation.ChangeRadioButtonDrawable(rbReverse, true);
                        break;
                    case Resource.Id.rbStandard:
                        device.F_Extra1 = "0";
                        animation.ChangeRadioButtonDrawable(rbStandard, true);
                        animation.ChangeRadioButtonDrawable(rbReverse, false);
                        break;
                }
            });
        }

        /// <summary>
        /// Reads the bar's Progress rather than the progress argument and formats value then text,
        /// e.g. "45 &lt;setting_exp&gt;". fromUser is not checked, so it also runs for changes made
        /// in code.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser) {
            tvSeekbarVal.Text = seekBar.Progress.ToString() + " " + Resources.GetString(Resource.String.setting_exp);
        }

        /// <summary>
        /// Required by SeekBar.IOnSeekBarChangeListener; only the running value matters, so the
        /// start and end of a drag need no handling.
        /// </summary>
        public void OnStartTrackingTouch(SeekBar seekBar) {
        }

        public void OnStopTrackingTouch(SeekBar seekBar) {
        }
    }
}
