/*
 * Shows one switch row for each channel of a device's scene setting. OnCreate subscribes to
 * APIClient's share-list event and UAPClient's scene event before Init runs, so replies to
 * requests sent from Init are not missed. Init loads the device named by the DeviceUID intent
 * extra. When the device's F_Extra11 is not -1, Init first asks the server for the device's share
 * list and reads the scene only after a Success reply; otherwise it reads at once. ReadSceneInfo
 * sends a channel-type query for channel 255 from a background thread, and the scene event handler
 * builds the rows from the matching reply, while the loader view shows the waiting and error
 * states.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Fragments;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;
using Refractored.Controls;
using System;
using System.Linq;
using System.Threading;

namespace JalsaNor.Controller
{
    [Activity(Label = "DeviceSceneSettingActivity", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class DeviceSceneSettingActivity : BaseActivity, CustomToolbar.IOnToolbarClick
    {
        #region View
        LinearLayout llToolbar;
        LinearLayout llParent;
        LinearLayout llSwitchScene;
        LinearLayout llLoader;
        #endregion
        #region CustomView
        CustomToolbar toolbar;
        public CustomLoader loader;
        #endregion
        /// <summary>
        /// Set in Init from the DeviceUID extra; every later step reads its UID or fields.
        /// </summary>
        T_Device device;
        #region OverrideEvents
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_deviceeventsetting);
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, 0);
            toolbar.UpdateHeader(this.Resources.GetString(Resource.String.sceneSetting));
            loader = new CustomLoader(this);
            // FindView adds the toolbar and the loader to their containers, so both must be
            // created first.
            FindView();
            // Subscribing before Init matters because Init can send a request at once, and a reply
            // raised before subscription would reach no handler.
            SetEvent();
            Init();
            TypefaceUtil tf = new TypefaceUtil(this);
            tf.setFontTest(false);
        }
        private void SetEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceSceneManagementEvent += Instance_DeviceSceneManagementEvent;
        }
        private void DismissEvent()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceSceneManagementEvent -= Instance_DeviceSceneManagementEvent;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Also removes the scene handler, which may already have removed itself; removing an
            // unsubscribed handler is a no-op.
            DismissEvent();
        }
        #endregion
        #region Event
        /// <summary>
        /// Handles only replies for this device, comparing IDs without regard to case. Any reply
        /// for the device hides the loader, but rows are built only for the channel-type read of
        /// channel 255 that ReadSceneInfo sends. A device ID of "notsupport" shows the
        /// not-supported error instead. Exceptions thrown directly in this handler are discarded.
        /// </summary>
        private void Instance_DeviceSceneManagementEvent(object source, SceneManagementPropertyEvent e)
        {
            try
            {
                DeviceScenarioModel sceneInfo = e.GetInfo();
                if (sceneInfo.deviceID.ToLower() == device.F_DeviceUID.ToLower())
                {
                    loader.HideLoaderOrError();
                    if (sceneInfo.TypeOfSetting == DeviceScenarioModel.ScenarioTypeOfSetting.HardwareSetting &&
                        sceneInfo.ModeOfSetting == DeviceScenarioModel.ScenarioModeOfSetting.ChannelType &&
                        sceneInfo.Channel == 255)
                    {
                        // The handler unsubscribes itself before building rows, so a second
                        // matching reply cannot add a duplicate set of rows.
                        UAPClient.Instance.DeviceSceneManagementEvent -= Instance_DeviceSceneManagementEvent;
                        RunOnUiThread(() =>
                        {
                            // AllChannelsType holds one entry per channel; entry i and its index
                            // go to row i.
                            for (int i = 0; i < sceneInfo.AllChannelsType.Count; i++)
                            {
                                // For device type 11, only the first two entries produce rows, and
                                // F_Extra1 decides their titles: "1" gives LR then MR, and "0"
                                // gives MR then LR. Any other F_Extra1 value adds no rows.
                                if (device.F_DeviceType == 11)
                                {
                                    if (device.F_Extra1 == "1")
                                    {
                                        if (i == 0)
                                        {
                                            string txtTitle = this.Resources.GetString(Resource.String.device_menu_title_different_scene_onoff_LR);
                                            llSwitchScene.AddView(new CustomSwitchScene(this, i, sceneInfo.AllChannelsType[i], txtTitle, device.F_DeviceUID));
                                        }
                                        if (i == 1)
                                        {
                                            string txtTitle = this.Resources.GetString(Resource.String.device_menu_title_different_scene_onoff_MR);
                                            llSwitchScene.AddView(new CustomSwitchScene(this, i, sceneInfo.AllChannelsType[i], txtTitle, device.F_DeviceUID));
                                        }
                                    }
                                    if (device.F_Extra1 == "0")
                                    {
                                        if (i == 0)
                                        {
                                            string txtTitle = this.Resources.GetString(Resource.String.device_menu_title_different_scene_onoff_MR);
                                            llSwitchScene.AddView(new CustomSwitchScene(this, i, sceneInfo.AllChannelsType[i], txtTitle, device.F_DeviceUID));
                                        }
                                        if (i == 1)
                                        {
                                            string txtTitle = this.Resources.GetString(Resource.String.device_menu_title_different_scene_onoff_LR);
                                            llSwitchScene.AddView(new CustomSwitchScene(this, i, sceneInfo.AllChannelsType[i], txtTitle, device.F_DeviceUID));
                                        }
                                    }
                                }
                                else
                                {
                                    // Other devices take the title from property F_Extra{i+1}:
                                    // channel 0 reads F_Extra1, and channel 2 reads F_Extra3.
                                    string txtTitle = GetPropValue(device, "F_Extra" + (i + 1).ToString()); ;
                                    llSwitchScene.AddView(new CustomSwitchScene(this, i, sceneInfo.AllChannelsType[i], txtTitle, device.F_DeviceUID));
                                }

                            }
                        });
                    }
                }
                else if (sceneInfo.deviceID.ToLower() == "notsupport")
                {
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(NordaDor.ErrorType.DeviceNotSupport);
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads a property by name through reflection and falls back to a generic channel label
        /// when the value is null, empty or whitespace. The property must exist on src's runtime
        /// type, because GetProperty returns null otherwise and the GetValue call then throws.
        /// </summary>
        public string GetPropValue(object src, string propName)
        {
            object ret = src.GetType().GetProperty(propName).GetValue(src, null);
            if (ret == null || string.IsNullOrEmpty(Convert.ToString(ret)) || string.IsNullOrWhiteSpace(Convert.ToString(ret)))
            {
               // Only the last character of the property name is appended: for F_Extra3 the result
               // is the channel_No text, a space, and "3".
               return this.Resources.GetString(Resource.String.channel_No) + " " + propName.Last();
            }

            return Convert.ToString(ret);

        }

        /// <summary>
        /// Gate for devices whose F_Extra11 is not -1: only a Success reply goes on to
        /// ReadSceneInfo. The two listed failure codes replace the loader with an error, and any
        /// other code leaves the loader as it was.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel eventInfo = e.GetInfo();
            switch (eventInfo.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Success:
                    ReadSceneInfo();
                    break;
                case ServerMessageModel.ServerResponseCode.errorResponseNoOwnerToApplyScanary:
                    loader.HideLoaderOrError();
                    loader.ShowError(NordaDor.ErrorType.NoOwner);
                    break;
                case ServerMessageModel.ServerResponseCode.OwnerDeviceMsgProtocolDismatch:
                    loader.HideLoaderOrError();
                    loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Sends the request on a new thread and checks only the send status here; the scene data
        /// arrives later through DeviceSceneManagementEvent. A return value other than 1, or any
        /// exception while sending, shows the device-not-responding error.
        /// </summary>
        private void ReadSceneInfo()
        {
            var thread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                try
                {
                    // These three settings form the query that the scene handler checks for, so a
                    // change here needs the same change there.
                    DeviceScenarioModel sceneInfo = new DeviceScenarioModel();
                    sceneInfo.deviceID = device.F_DeviceUID;
                    sceneInfo.TypeOfSetting = DeviceScenarioModel.ScenarioTypeOfSetting.HardwareSetting;
                    sceneInfo.ModeOfSetting = DeviceScenarioModel.ScenarioModeOfSetting.ChannelType;
                    sceneInfo.Channel = 255;
                    RunOnUiThread(() =>
                    {
                        // Loader calls are posted to the UI thread because this code runs on the
                        // background thread.
                        loader.ShowLoader();
                    });

                    if (UAPClient.Instance.ReadModifyDeviceSceneFeatures(sceneInfo) != 1)
                    {
                        RunOnUiThread(() =>
                        {
                            loader.HideLoaderOrError();
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                    }
                }
                catch (Exception)
                {
                    RunOnUiThread(() =>
                   {
                       loader.HideLoaderOrError();
                       loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                   });
                }
            }));
            thread.Start();
        }
        #endregion
        #region Init
        private void Init()
        {
            device = DB_Device.DeviceInfo(Intent.GetStringExtra("DeviceUID"));
            // A value of -1 skips the share-list step and reads the scene straight away.
            if (device.F_Extra11 != -1)
            {
                APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, device.F_DeviceUID);
            }
            else
            {
                ReadSceneInfo();
            }
        }
        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_toolbar);
            llParent = FindViewById<LinearLayout>(Resource.Id.ll_parent);
            llSwitchScene = FindViewById<LinearLayout>(Resource.Id.ll_switchScene);
            llLoader = FindViewById<LinearLayout>(Resource.Id.ll_loader);
            llToolbar.AddView(toolbar);
            llLoader.AddView(loader);
        }
        #endregion
        #region CustomToolar
        /// <summary>
        /// The back icon just closes the screen, and OnDestroy then removes the subscriptions.
        /// </summary>
        public void leftIconClicked()
        {
            this.Finish();
        }
        public void rightIcon2Clicked()
        {

        }
        public void rightIconClicked()
        {

        }
        #endregion
    }
}
