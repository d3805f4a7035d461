/*
 * Shows RGB, cold-light and warm-light switches for a device, plus a list of mood entries, and
 * keeps the switches in step with the device. Init shows the loader and requests the device's
 * share list from the server. The share-list handler decides ownership and calls ReadSetting, and
 * the device's RGB status reply fills the three switches and enables editing. After that, each
 * switch change writes all three flags back in one request. Event handlers are attached in
 * SetEvent and removed in DismissEvent.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using JalsaNor.Adapter;
using JalsaNor.Controller;
using JalsaNor.Controller.Device;
using JalsaNor.Helpers;
using JalsaNor.Objects.Base;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;

namespace JalsaNor.Objects.DeviceSetting
{
    public class RGBCWBaseSetting : BaseDeviceSetting
    {
        private Switch sRGB, SColdLight, SWarmLight;
        private LinearLayout llParent, llSettingFromDevice;
        private Android.Support.V7.Widget.RecyclerView rvMoodList;


        /// <summary>
        /// Last known device state for the three outputs; every write sends all three, so each must
        /// hold the current value, not just the one that changed.
        /// </summary>
        private bool rgb, clight, wlight;
        /// <summary>
        /// Stays false until the first read reply is applied, so switch changes before that only
        /// show the loader and send nothing.
        /// </summary>
        private bool canedit;
        public RGBCWBaseSetting(Activity activity, T_Device device) : base(activity, device)
        {
            LayoutInit();
        }

        private void LayoutInit()
        {
            View view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.view_setting_rgbcw_base_setting, this);
            FindView(view);
            typeface = new TypefaceUtil(activity);
            typeface.setFontTest(true, view);
            Init();
        }

        private void Init()
        {
            ((DeviceSettingActivity)activity).loader.ShowLoader();
            ((DeviceSettingActivity)activity).btnEdit.Visibility = ViewStates.Gone;
            // The reply arrives through ServerSmartDeviceShareListEvent, whose handler starts the
            // device read; no read is made here.
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);

            // Each entry pairs a mood key with its position 0 to 9, and the list is handed as-is
            // to the adapter.
            List<(string, int)> list = new List<(string, int)>();
            list.Add(("relaxmood", 0));
            list.Add(("studymood", 1));
            list.Add(("nightmood", 2));
            list.Add(("dancemood", 3));
            list.Add(("partymood", 4));
            list.Add(("custommode1", 5));
            list.Add(("custommode2", 6));
            list.Add(("custommode3", 7));
            list.Add(("custommode4", 8));
            list.Add(("custommode5", 9));
            FillRecyclerList(list);
        }


        public override void ReadSetting()
        {
            new System.Threading.Thread(delegate ()
            {

                RGBModel rGBModel = new RGBModel();
                rGBModel.deviceID = device.F_DeviceUID;
                rGBModel.modeOfSetting = RGBModel.ModeOfSetting.OutputParameter;
                rGBModel.typeOfSetting = RGBModel.TypeOfSetting.Read;

                // Reads page 0 of the output parameters; the three statuses come back through
                // DeviceRGBStatusEvent, and a result of 0 shows the not-responding error.
                rGBModel.page = 0;
                if (UAPClient.Instance.ReadModifyRGBOutputControl(rGBModel) == 0)
                {
                    UserNoOwnerOrServerNoReponse();
                }

            }).Start();
        }
        private void FindView(View view)
        {
            llParent = view.FindViewById<LinearLayout>(Resource.Id.llParent);
            llSettingFromDevice = view.FindViewById<LinearLayout>(Resource.Id.llSettingFromDevice);
            sRGB = view.FindViewById<Switch>(Resource.Id.sRGB);
            SColdLight = view.FindViewById<Switch>(Resource.Id.SColdLight);
            SWarmLight = view.FindViewById<Switch>(Resource.Id.SWarmLight);
            rvMoodList = FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.rvMoodList);

            SColdLight.CheckedChange += SColdLight_CheckedChange;
            SWarmLight.CheckedChange += SWarmLight_CheckedChange;
            sRGB.CheckedChange += SRGB_CheckedChange;

        }

        private void SRGB_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ((DeviceSettingActivity)activity).loader.ShowLoader();
            // The loader is shown even when editing is not yet allowed; in that case the read
            // handler hides it at the end of the same UI action.
            if (canedit)
            {
                rgb = sRGB.Checked;
                ModifySetting();
            }
        }

        private void SWarmLight_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ((DeviceSettingActivity)activity).loader.ShowLoader();
            if (canedit)
            {
                wlight = SWarmLight.Checked;
                ModifySetting();
            }
        }

        private void SColdLight_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ((DeviceSettingActivity)activity).loader.ShowLoader();
            if (canedit)
            {
                clight = SColdLight.Checked;
                ModifySetting();
            }
        }

        private void FillRecyclerList(List<(string, int)> moodList)
        {
            // Each row is built as an RGBCWDeviceMoodSetting, with "DeviceUID," followed by the
            // device id passed as the adapter's extra string.
            GenericListAdapter adapater = new GenericListAdapter(activity, moodList, typeof(RGBCWDeviceMoodSetting), "DeviceUID," + device.F_DeviceUID);


            Android.Support.V7.Widget.LinearLayoutManager layoutManager = new Android.Support.V7.Widget.LinearLayoutManager(
                activity, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
            rvMoodList.SetLayoutManager(layoutManager);

            rvMoodList.SetAdapter(adapater);
        }

        private void Instance_ServerSmartDeviceShareListEvent(
            object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel operating = e.GetInfo();
            switch (operating.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.OK:
                    userIsOwner = true;
                    ReadSetting();
                    break;
                case ServerMessageModel.ServerResponseCode.UserNotShared:
                    // UserNotShared and Other are both treated as owner when F_Extra11 is -1 and
                    // go on to read. Otherwise they show the no-owner error or the server error,
                    // and other codes are left unhandled.
                    if (device.F_Extra11 == -1)
                    {
                        userIsOwner = true;
                        ReadSetting();
                        break;
                    }
                    userIsOwner = false;
                    activity.RunOnUiThread(new Action(() =>
                    {
                        ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.NoOwner);
                    }));
                    break;
                case ServerMessageModel.ServerResponseCode.Other:
                    if (device.F_Extra11 == -1)
                    {
                        ReadSetting();
                        userIsOwner = true;
                        break;
                    }
                    activity.RunOnUiThread(() =>
                    {
                        ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                        ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.ServerError);
                    });
                    break;
                default:
                    break;
            }
        }

        public override void SetEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent +=
                Instance_ServerSmartDeviceShareListEvent;

            // Removing the RGB handler before adding it keeps repeated SetEvent calls from
            // registering it twice.
            UAPClient.Instance.DeviceRGBStatusEvent -=
                Instance_DeviceRGBStatusEvent;
            UAPClient.Instance.DeviceRGBStatusEvent +=
                Instance_DeviceRGBStatusEvent;
        }

        private void Instance_DeviceRGBStatusEvent(object source,
            RGBOperatingEvent e)
        {
            // Device ids are compared case-insensitively, and only OutputParameter Read replies
            // update the state.
            if (e.GetInfo().deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                RGBModel model = e.GetInfo();
                if (model.modeOfSetting == RGBModel.ModeOfSetting.OutputParameter &&
                    model.typeOfSetting == RGBModel.TypeOfSetting.Read)
                {
                    rgb = model.DeviceModeRGBStatus;
                    clight = model.DeviceModeColdLightStatus;
                    wlight = model.DeviceModeWarmLightStatus;

                    // canedit is set only after the switches are assigned, so the CheckedChange
                    // events raised by these assignments on the first read do not write back to
                    // the device.
                    activity.RunOnUiThread(new Action(() =>
                    {
                        sRGB.Checked = rgb;
                        SColdLight.Checked = clight;
                        SWarmLight.Checked = wlight;
                        canedit = true;
                        ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                    }));
                }
            }
        }

        public override void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -=
                Instance_ServerSmartDeviceShareListEvent;

            UAPClient.Instance.DeviceRGBStatusEvent -=
                Instance_DeviceRGBStatusEvent;
        }
        public override void ModifySetting()
        {
            new System.Threading.Thread(delegate ()
            {
                RGBModel m = new RGBModel();
                m.deviceID = device.F_DeviceUID;
                m.modeOfSetting = RGBModel.ModeOfSetting.OutputParameter;
                m.typeOfSetting = RGBModel.TypeOfSetting.Write;
                // All three flags go out together on page 0. A result of 0 shows the
                // not-responding error; any other result only hides the loader.
                m.page = 0;
                m.DeviceModeColdLightStatus = clight;
                m.DeviceModeRGBStatus = rgb;
                m.DeviceModeWarmLightStatus = wlight;

                if (UAPClient.Instance.ReadModifyRGBOutputControl(m) == 0)
                {
                    UserNoOwnerOrServerNoReponse();
                }
                else
                {
                    activity.RunOnUiThread(() =>
                    {
                        ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                    });
                }
            }).Start();
        }

        public override void ModifyValue()
        {

        }

        /// <summary>
        /// Used for both a failed read and a failed write; it always shows the
        /// device-not-responding error, not an ownership error.
        /// </summary>
        public override void UserNoOwnerOrServerNoReponse()
        {
            activity.RunOnUiThread(() =>
            {
                ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
            });
        }

        public override void EditButtonClicked()
        {

        }


    }
}
