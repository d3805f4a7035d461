/*
 * Drives a dimmer page in a web view and keeps it in step with one device through the shared
 * UAPClient. SetEvent and DismissEvent add and remove handlers for output feedback and
 * action-button settings, which filter replies by device UID and forward values to page script on
 * the UI thread. Once the page loads it gets the serialized device, and a background thread reads
 * the gateway setting, checks the device is online and asks for its output status, then hides the
 * loader or records the failure. Script calls WebAppInterface to send levels and pause feedback
 * through the static eventFlag.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;
using Newtonsoft.Json;
using MelsaLix.Models.OperatingModel;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "DimmerDevice", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DimmerDevice : BaseWebActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoadingPage("dimmer.html", "dimmer.css", "jqx.base.css", "dimmer.js", "jqxcore.js/jqxdraw.js/jqxknob.js", true);
            // eventFlag is static and shared by every DimmerDevice, so it is reset here in case an
            // earlier page left feedback paused through UpdateDimmerEventValue.
            eventFlag= true;
        }
        public override void SetEvent()
        {
            base.SetEvent();
            MelsaLix.UAPClient.Instance.DeviceDigitalOutputFeedbackEvent += Instance_DeviceDigitalOutputFeedbackEvent;
            MelsaLix.UAPClient.Instance.DeviceActionButtonInterfaceEvent += Instance_DeviceActionButtonInterfaceEvent;
        }

        /// <summary>
        /// Acts only on gateway write replies for this activity's device, comparing UIDs without
        /// regard to case. The try covers only the filtering, because the save and the
        /// SetMinimumValue call inside RunOnUiThread run later on the UI thread.
        /// </summary>
        private void Instance_DeviceActionButtonInterfaceEvent(object source, MelsaLix.ActionButtonInterfaceModeEvent e)
        {
            try
            {
                var model = e.GetInfo();
                if (model.deviceID.ToLower() == device.F_DeviceUID.ToLower() && model.TypeOfSetting == MelsaLix.Models.PropertyModel.ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Gateway && model.ModeOfSetting == MelsaLix.Models.PropertyModel.ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Write)
                {
                    RunOnUiThread(() =>
                    {
                        MelsaLix.Models.DbModel.DB_Device.AddOrUpdate(device);
                        myWebViewClient.Jsfunction("SetMinimumValue("+model.MinDimValue.ToString()+");");
                    });
                    
                   
                }
            }
            catch (Exception ex)
            {
                
            }
        }
        /// <summary>
        /// Static, so the page's choice applies to all dimmer activities; while false, output
        /// feedback is dropped instead of being passed to ChangeValueFromDevice.
        /// </summary>
        public static bool eventFlag = true;
        private void Instance_DeviceDigitalOutputFeedbackEvent(object source, MelsaLix.DigitalOuputFeedbackEvent e)
        {
            try
            {
                if (eventFlag)
                {       
                     var info = e.GetInfo();
                
                     if (info.deviceID.ToLower() == device.F_DeviceUID.ToLower())
                     {
                        // ChannelsStatus carries several channels and only the first one is shown;
                        // ActChannelStatus carries a single value. Both go to the same
                        // ChangeValueFromDevice script call.
                        if(info.FeedbackType == DigitalOutputFeedbackType.ChannelsStatus)
                        {
                            RunOnUiThread(() =>
                            {  
                               myWebViewClient.Jsfunction("ChangeValueFromDevice(" + info.ChannelsStatus[0] + ");");
                            });
                        }
                         if (info.FeedbackType == DigitalOutputFeedbackType.ActChannelStatus)
                         {
                             RunOnUiThread(() =>
                             {
                                myWebViewClient.Jsfunction("ChangeValueFromDevice(" + info.ActChannelStatus + ");");
                             });
                         }
                     }
                }

            }
            catch (Exception ex)
            {
            }


        }

        /// <summary>
        /// Removes the same two handlers SetEvent added; without this the singleton client would
        /// keep a reference to this activity and keep calling into it.
        /// </summary>
        public override void DismissEvent()
        {
            base.DismissEvent();
            MelsaLix.UAPClient.Instance.DeviceDigitalOutputFeedbackEvent -= Instance_DeviceDigitalOutputFeedbackEvent;
            MelsaLix.UAPClient.Instance.DeviceActionButtonInterfaceEvent -= Instance_DeviceActionButtonInterfaceEvent;
        }

        public override bool HasWebPage()
        {
            return true;
        }

        public override void MyWebViewClient_finisLoadurlEvent(object source, Helpers.LoadUrlEvent e)
        {
            // Language text is sent before Init, and Init receives the whole device object as
            // JSON.
            myWebViewClient.Jsfunction("HandleLanguage('"+Resources.GetString(Resource.String.ReAdjustment)+"');");
            myWebViewClient.Jsfunction("Init(" + JsonConvert.SerializeObject(device) + ");");
            // The device round trips block, so they run on a new thread and only the loader
            // changes are posted back to the UI thread. Each call counts as successful only when
            // it returns 1.
            new System.Threading.Thread(() =>
            {
                if (ReadSetting() == 1)
                {
                    // The status request is sent only if the online search returned 1, because &&
                    // stops at the first failure.
                    if (MelsaLix.UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false) == 1 && MelsaLix.UAPClient.Instance.GetDigitalOutputStatus(device.F_DeviceUID) == 1)
                    {
                        RunOnUiThread(() =>
                 {
                     loader.HideLoaderOrError();
                 });
                    }
                    else
                    {
                        try
                        {
                            // If either the search or the status call fails, F_Extra12 and
                            // F_Extra20 are zeroed and saved before the error is shown.
                            device.F_Extra12 = 0;
                            device.F_Extra20 = 0;
                            MelsaLix.Models.DbModel.DB_Device.Update(device);
                            RunOnUiThread(() =>
                                                            {
                                                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                            });
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                else
                {
                    try
                    {
                        // When the settings read fails, the device is first reloaded from the
                        // database by F_ID, so only F_Extra12 changes on the stored record and
                        // F_Extra20 stays as stored.
                        device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(device.F_ID);
                        device.F_Extra12 = 0;
                      
                        MelsaLix.Models.DbModel.DB_Device.Update(device);
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                    }
                    catch (Exception ex)
                    {

                    }
                }
                return;
            }).Start();
        }

        /// <summary>
        /// Starts false, so the first OnResume, which follows OnCreate, does nothing more; the
        /// page-load handler already reads the setting then.
        /// </summary>
        bool firstTime = false;
        protected override void OnResume()
        {
            base.OnResume();
            if (!firstTime)
            {
                firstTime = true;
                return;
            }
               
            // Later resumes re-read the setting in the background. The return value is dropped, so
            // the page changes only if a matching reply reaches the action-button event handler.
            new System.Threading.Thread(() =>
            {

                ReadSetting();
                return;
            }).Start();
        }
        /// <summary>
        /// Builds a gateway write request for page 1 of this device's action-button interface and
        /// returns the client's result code, which callers treat as success only when it is 1.
        /// </summary>
        private int ReadSetting()
        {
            MelsaLix.Models.PropertyModel.ActionButtonInterfaceModeModel be = new MelsaLix.Models.PropertyModel.ActionButtonInterfaceModeModel();
            be.TypeOfSetting = MelsaLix.Models.PropertyModel.ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Gateway;
            be.ModeOfSetting = MelsaLix.Models.PropertyModel.ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Write;
            be.deviceID = device.F_DeviceUID;
            be.PageNumber = 1;
            return MelsaLix.UAPClient.Instance.ReadModifyActionButtonInterface(be);
        }

        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this,device.F_DeviceUID);
        }
        public class WebAppInterface : Java.Lang.Object
        {
            DimmerDevice context;
            string deviceUID;

            public WebAppInterface(DimmerDevice context, string uuid)
            {
                this.context = context;
                deviceUID = uuid;
            }

            
            /// <summary>
            /// The deviceUID parameter from script hides the field, so the command goes to whatever
            /// UID the page passes. The send runs on a new thread so the script call returns at
            /// once, and its result is not used.
            /// </summary>
            [JavascriptInterface]
            [Java.Interop.Export("ChangeDimmerState")]
            public void ChangeDimmerState(string deviceUID, int channel, int percent)
            {
                new System.Threading.Thread(() =>
                {

                    var val = MelsaLix.UAPClient.Instance.SendDigitalOutputCommand(channel, percent,0,0, deviceUID);
                    return;
                }).Start();
            }
            [JavascriptInterface]
            [Java.Interop.Export("UpdateDimmerEventValue")]
            public void UpdateDimmerEventValue(bool dimmerVal)
            {
                // Writes the static flag that the feedback handler reads; false keeps device
                // feedback away from the page until script sends true again.
                DimmerDevice.eventFlag = dimmerVal;
            }
        }

        /// <summary>
        /// Android creates activities through this public parameterless constructor.
        /// </summary>
        public DimmerDevice() { }
    }
}
