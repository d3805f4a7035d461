/*
 * Builds a curtain motor settings panel where the user chooses a standard or reverse direction and
 * a pull-start switch, then sends them to the device. Construction inflates the layout, wires
 * listeners and asks the server for the device's share list. That reply sets userIsOwner and, for
 * an owner, starts a background read of the motor's 2/3-way items. The device answers through
 * DeviceCurtainMotorEvent, whose handler sets the radio buttons, switch and F_Extra1, then hides
 * the loader. EditButtonClicked sends a Modify request on a new thread; a result of 1 persists the
 * device and shows a dialog. Replies reach the panel only between SetEvent and DismissEvent.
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
using Newtonsoft.Json;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;

namespace JalsaNor.Objects.DeviceSetting
{
    /// <summary>
    /// Serves as its own listener for both the radio group and the pull-start switch, which is why
    /// two OnCheckedChanged overloads exist.
    /// </summary>
    public class CurtainSetting : BaseDeviceSetting, CompoundButton.IOnCheckedChangeListener, RadioGroup.IOnCheckedChangeListener
    {
        private RadioGroup rgMode;
        private RadioButton rbStandard;
        private RadioButton rbReverse;
        private Switch sPullStart;
        private RelativeLayout rlPullStart;
        private LinearLayout llMode;

        public CurtainSetting(Activity activity, T_Device device) : base(activity, device) {
            LayoutInit();
        }

        private void LayoutInit() {
            // Inflating with this panel as root attaches the setting_curtain views to it, so
            // FindView must run before any view field is used.
            View v = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.setting_curtain, this);
            FindView(v);
            // Listener depends on the fields FindView sets, and Init comes last so the loader is
            // visible while the server request is pending.
            Listener();
            Init();
        }

        private void Init() {
            ((DeviceSettingActivity)activity).loader.ShowLoader();
            // The answer comes back asynchronously through ServerSmartDeviceShareListEvent, not as
            // a return value.
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
        }

        /// <summary>
        /// Decides ownership from the server reply. An F_Extra11 of -1 on the device record
        /// overrides both notOwner and bad, so the user counts as owner and the read goes ahead. A
        /// response code not listed here changes nothing and leaves the loader showing.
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
                    // Non-owners get an error and no read, so the controls keep their layout
                    // defaults and a later EditButtonClicked does nothing.
                    userIsOwner = false;
                    activity.RunOnUiThread(() => { ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.NoOwner); });
                    break;
                case ServerMessageModel.ServerResponseCode.bad:
                    if (device.F_Extra11 == -1) {
                        userIsOwner = true;
                        ReadSetting();
                        break;
                    }
                    // Unlike the notOwner branch, this one leaves userIsOwner at whatever value it
                    // already had.
                    activity.RunOnUiThread(() => { ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.ServerError); });
                    break;
            }
        }

        public override void ReadSetting() {
            // The request runs on a new thread. A return of 0 is treated as no response; the
            // values themselves arrive later through DeviceCurtainMotorEvent.
            new Thread(() => {
                try {
                    CurtainMotorModel model = new CurtainMotorModel();
                    model.typeOfSetting = CurtainMotorModel.TypeOfSetting.Read;
                    model.deviceID = device.F_DeviceUID;
                    model.page = 0;
                    // Page 0 with the 2/3-way command mode is the same pair that ModifySetting
                    // sends and that the event handler checks for.
                    model.CommandMode = CurtainMotorModel.CommandModeType._2WayAnd3Way;
                    if (UAPClient.Instance.ReadModifyCurtainMotorItems(model) == 0) {
                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    }
                }
                catch (Exception ex) {
                }
            }).Start();
        }

        /// <summary>
        /// The event is shared by every subscriber, so replies for other devices or other command
        /// modes are filtered out by a case-insensitive UID comparison and the mode check. The
        /// loader is hidden after any reply, whether or not it matched.
        /// </summary>
        private void Instance_DeviceCurtainMotorEvent(object source, CurtainMotorOperatingModeEvent e) {
            try {
                var model = e.GetInfo();
                if (model.deviceID.ToLower() == device.F_DeviceUID.ToLower() && model.CommandMode == CurtainMotorModel.CommandModeType._2WayAnd3Way) {
                    activity.RunOnUiThread(() => {
                        // _3Way shows as reverse and is stored as "1"; any other direction shows
                        // as standard with "0". Setting Checked also fires OnCheckedChanged, which
                        // writes the same F_Extra1 and redraws the buttons.
                        if (model.DirectionMode == CurtainMotorModel.Direction._3Way) {
                            device.F_Extra1 = "1";
                            rbReverse.Checked = true;
                        }
                        else {
                            device.F_Extra1 = "0";
                            rbStandard.Checked = true;
                        }
                        if (model.PullStart)
                            sPullStart.Checked = true;
                        else
                            sPullStart.Checked = false;
                    });
                    // Persists the record on the event's thread without waiting for the block
                    // posted to the UI thread.
                    DB_Device.Update(device);
                }
                activity.RunOnUiThread(() => { ((DeviceSettingActivity)activity).loader.HideLoaderOrError(); });
            }
            catch (Exception ex) {
            }
        }

        /// <summary>
        /// Non-owners are ignored. For an owner, the loader stays up until Update or an error
        /// replaces it.
        /// </summary>
        public override void EditButtonClicked() {
            if (userIsOwner) {
                ((DeviceSettingActivity)activity).loader.ShowLoader();
                ModifySetting();
            }
        }

        /// <summary>
        /// Reports the save result in a centred OK dialog. The dialog model is handed over through
        /// DBContext.SetObjectKeeper rather than the intent, so it is set before DialogActivity
        /// starts. Success or failure here reflects only DB_Device.AddOrUpdate.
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
        /// Reads the widgets inside the background thread and sends a Modify request. Only a return
        /// of exactly 1 leads to Update; any other value shows the device-not-responding error.
        /// </summary>
        public override void ModifySetting() {
            new Thread(() => {
                CurtainMotorModel model = new CurtainMotorModel();
                model.typeOfSetting = CurtainMotorModel.TypeOfSetting.Modify;
                model.CommandMode = CurtainMotorModel.CommandModeType._2WayAnd3Way;
                model.page = 0;
                model.PullStart = sPullStart.Checked;
                model.deviceID = device.F_DeviceUID;
                // If neither radio button is checked, DirectionMode keeps whatever default
                // CurtainMotorModel gives it.
                if (rbReverse.Checked) {
                    model.DirectionMode = CurtainMotorModel.Direction._3Way;
                }
                else if (rbStandard.Checked) {
                    model.DirectionMode = CurtainMotorModel.Direction._2Way;
                }
                if (UAPClient.Instance.ReadModifyCurtainMotorItems(model) == 1) {
                    Update();
                }
                else {
                    activity.RunOnUiThread(() => {
                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                }
            }).Start();
        }

        private void Listener() {
            rgMode.SetOnCheckedChangeListener(this);
            // The switch handler has an empty body, so the switch only matters when ModifySetting
            // reads its Checked state.
            sPullStart.SetOnCheckedChangeListener(this);
        }

        private void FindView(View view) {
            rgMode = view.FindViewById<RadioGroup>(Resource.Id.rgMode);
            rbStandard = view.FindViewById<RadioButton>(Resource.Id.rbStandard);
            rbReverse = view.FindViewById<RadioButton>(Resource.Id.rbReverse);
            sPullStart = view.FindViewById<Switch>(Resource.Id.sPullStart);
            rlPullStart = view.FindViewById<RelativeLayout>(Resource.Id.rlPullStart);
            llMode = view.FindViewById<LinearLayout>(Resource.Id.llMode);
        }

        public override void SetEvent() {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            // Removing before adding keeps the curtain handler from being attached twice if
            // SetEvent runs again.
            UAPClient.Instance.DeviceCurtainMotorEvent -= Instance_DeviceCurtainMotorEvent;
            UAPClient.Instance.DeviceCurtainMotorEvent += Instance_DeviceCurtainMotorEvent;
        }

        public override void DismissEvent() {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceCurtainMotorEvent -= Instance_DeviceCurtainMotorEvent;
        }

        /// <summary>
        /// Clears any current loader or error before showing device-not-responding.
        /// </summary>
        public override void UserNoOwnerOrServerNoReponse() {
            activity.RunOnUiThread(() => {
                ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
            });
        }

        public override void ModifyValue() {
        }

        public void OnCheckedChanged(RadioGroup group, int checkedId) {
            // Keeps F_Extra1 in step with the selection ("0" standard, "1" reverse) and swaps the
            // two drawables, whether the change came from a tap or from the device reply.
            var tmpCheckedRadioButton = (RadioButton)group.FindViewById(checkedId);
            switch (tmpCheckedRadioButton.Id) {
                case Resource.Id.rbStandard:
                    device.F_Extra1 = "0";
                    animation.ChangeRadioButtonDrawable(rbStandard, true);
                    animation.ChangeRadioButtonDrawable(rbReverse, false);
                    break;
                case Resource.Id.rbReverse:
                    device.F_Extra1 = "1";
                    animation.ChangeRadioButtonDrawable(rbStandard, false);
                    animation.ChangeRadioButtonDrawable(rbReverse, true);
                    break;
            }
        }

        /// <summary>
        /// Required by CompoundButton.IOnCheckedChangeListener; switch changes need no immediate
        /// action.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked) {
        }
    }
}
