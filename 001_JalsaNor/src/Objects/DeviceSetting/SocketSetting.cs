/*
 * Builds the settings panel for a socket device, which shows a compatibility link and checks
 * access before reading from the device. The constructor inflates the layout, wires the link's
 * click and asks the server for the device's share list while a loader is shown. The server's
 * answer arrives through the share-list event subscribed in SetEvent. Its handler records
 * ownership in userIsOwner and, for an owner, starts ReadSetting on a worker thread. That thread
 * queries the device's button interface and relay, then hides the loader or shows a not-responding
 * error.
 */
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
using Newtonsoft.Json;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;
namespace JalsaNor.Objects.DeviceSetting
{
    public class SocketSetting : BaseDeviceSetting,View.IOnClickListener
    {
        TextView tvCompatible;
        public SocketSetting(Activity activity, T_Device device) : base(activity, device)
        {

            // Inflating with this as root attaches the layout to this view, so FindView has to run
            // before Listener, which dereferences tvCompatible.
            LayoutInit();
        }
        private void LayoutInit()
        {
            View view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.adapter_socket_setting,this);
            FindView(view);
            Listener();
            Init();
        }
        private void Listener()
        {
            tvCompatible.SetOnClickListener(this);
        }
        private void Init()
        {
            ((DeviceSettingActivity)activity).loader.ShowLoader();
            // The request only starts the ownership check; the result comes back later through
            // Instance_ServerSmartDeviceShareListEvent, and the loader stays up until that path
            // ends.
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
        }
        public override void ReadSetting()
        {
            // Runs off the UI thread because the device calls block; every UI change in here is
            // posted back with RunOnUiThread.
            new Thread(() =>
            {
                ActionButtonInterfaceModeModel readActionButtonInterfaceModeModel = new ActionButtonInterfaceModeModel();
                readActionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Read;
                readActionButtonInterfaceModeModel.ModeOfSetting = ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Rest;
                readActionButtonInterfaceModeModel.deviceID = device.F_DeviceUID;
                readActionButtonInterfaceModeModel.PageNumber = 1;

                // A return of 1 counts as success; the relay is read only after the button
                // interface read succeeds.
                if (UAPClient.Instance.ReadModifyActionButtonInterface(readActionButtonInterfaceModeModel) == 1)
                {
                    DigitalOutputRelaySetting readDigitalOutputRelaySetting = new DigitalOutputRelaySetting();
                    readDigitalOutputRelaySetting.TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read;
                    readDigitalOutputRelaySetting.ModeOfSetting = DigitalOutputRelaySetting.DigitalOutputModeOfSetting.Rest;
                    readDigitalOutputRelaySetting.deviceID = device.F_DeviceUID;
                    // readFlag is multiplied by the relay read's result, so a 0 from that read
                    // forces readFlag to 0 whatever it held before.
                    readFlag *= UAPClient.Instance.ReadModifyDigitalOutputRelay(readDigitalOutputRelaySetting);
                }
                else
                {
                    readFlag = 0;
                }
                // On failure the error screen replaces the loader, and the early return skips
                // HideLoaderOrError.
                if (readFlag == 0)
                {
                    UserNoOwnerOrServerNoReponse();
                    return;
                }
                activity.RunOnUiThread(() =>
                {
                    ((DeviceSettingActivity)activity).loader.HideLoaderOrError();
                });
            }).Start();
        }



        /// <summary>
        /// Success makes the user the owner. NoPrivilege and Error also count as owner when
        /// device.F_Extra11 is -1. Otherwise NoPrivilege shows a no-owner error and Error a server
        /// error, and neither reads the device. Other codes are ignored, which leaves the loader
        /// up.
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
                        activity.RunOnUiThread(() =>
                        {
                            ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.NoOwner);
                        });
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

        private void FindView(View view)
        {
            tvCompatible = view.FindViewById<TextView>(Resource.Id.adapter_socket_setting_compatible);
        }

        /// <summary>
        /// Empty because the socket panel has no editable value to copy into the device record.
        /// </summary>
        public override void ModifyValue()
        {

        }

        /// <summary>
        /// Posted to the UI thread because ReadSetting calls it from its worker thread.
        /// </summary>
        public override void UserNoOwnerOrServerNoReponse()
        {
            activity.RunOnUiThread(() =>
            {
                ((DeviceSettingActivity)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
            });
        }

        public override void SetEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
        }

        public override void DismissEvent()
        {
            // Removes the same delegate SetEvent added, so APIClient.Instance stops calling into
            // this view.
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
        }
        public void OnClick(View v)
        {
            if (v.Id == tvCompatible.Id)
            {
                CompatibleClick();
            }
        }
        /// <summary>
        /// Nothing is written for a socket, so this and EditButtonClicked do nothing here.
        /// </summary>
        public override void ModifySetting()
        {
        }

        public override void EditButtonClicked()
        {
        }
    }
}
