/*
 * Shows a curtain motor page with a percentage position and links it to the UAPClient curtain
 * motor event. OnCreate loads the page and sends a read request. A matching Read reply becomes a
 * progress value on the page, and its direction is saved in F_Extra1. When the page finishes
 * loading, the activity sends labels and the device JSON, then checks whether the device is
 * online. Commands from the page return through WebAppInterface, which sends either a target
 * percentage or a plain motor command, both using the direction stored in F_Extra1.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.Interop;
using JalsaNor.Controller.Base;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "CurtainDevice" , ScreenOrientation =ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class CurtainDevice : BaseWebActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoadingPage("curtain.html", "curtain.css", null, "curtain.js", null, false);
            ReadStatus();
        }

        #region Custom


        /// <summary>
        /// Requests a Read for OpenOrClose on page 0 from a worker thread. The position reaches the
        /// page only through Instance_DeviceCurtainMotorEvent. Exceptions are caught and ignored.
        /// </summary>
        private void ReadStatus()
        {
            new System.Threading.Thread(() =>
            {
                try
                {
                    var model = new MelsaLix.Models.OperatingModel.CurtainMotorModel();
                    model.typeOfSetting = MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Read;
                    model.deviceID = device.F_DeviceUID;
                    model.page = 0;
                    model.CommandMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.CommandModeType.OpenOrClose;
                    var result = MelsaLix.UAPClient.Instance.ReadModifyCurtainMotorItems(model);
                }
                catch (Exception ex)
                {}
            }

            ).Start();
        }

        public override void SetEvent()
        {
            base.SetEvent();
            // Removing before adding keeps at most one subscription of this handler, even if
            // SetEvent runs more than once; removing a handler that is not attached does nothing.
            MelsaLix.UAPClient.Instance.DeviceCurtainMotorEvent -= Instance_DeviceCurtainMotorEvent;
            MelsaLix.UAPClient.Instance.DeviceCurtainMotorEvent += Instance_DeviceCurtainMotorEvent;
        }
        public override void DismissEvent()
        {
            base.DismissEvent();
            MelsaLix.UAPClient.Instance.DeviceCurtainMotorEvent -= Instance_DeviceCurtainMotorEvent;
        }
        public override bool HasWebPage()
        {
            return true;
        }

        #endregion

        #region Device Setting

        /// <summary>
        /// Sends labels in the order Curtain, Open, Close, then direction last ("rtl" for fa or ar,
        /// otherwise "ltr"). It then sends Init with the device JSON and checks online status on a
        /// worker thread.
        /// </summary>
        public override void MyWebViewClient_finisLoadurlEvent(object source, Helpers.LoadUrlEvent e)
        {
            var dir = "ltr";
            if (Helpers.StorageHelper.GetLanguage() == "en")
            {
                dir = "ltr";

            }
            else if (Helpers.StorageHelper.GetLanguage() == "fa" || Helpers.StorageHelper.GetLanguage() == "ar")
            {
                dir = "rtl";
            }

            var lang =  this.Resources.GetString(Resource.String.Curtain) + ";" + this.Resources.GetString(Resource.String.Open) + ";" + this.Resources.GetString(Resource.String.Close) + ";" + dir;
            myWebViewClient.Jsfunction("HandleLanguage('" + lang + "');");
            myWebViewClient.Jsfunction("Init("+json+");");

            new System.Threading.Thread(() =>
            {
                // A search result of 1 hides the loader. Any other result resets F_Extra12 and
                // F_Extra20 to 0 and saves them before the error is shown; if saving throws, no
                // error is shown.
                if (MelsaLix.UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false) == 1)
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
                        device.F_Extra12 = 0;
                        device.F_Extra20 = 0;
                        MelsaLix.Models.DbModel.DB_Device.Update(device);
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(Helpers.NordaDor.ErrorType.DevicNotResponse);
                        });
                    }
                    catch (Exception ex)
                    { }
                }
            }).Start();

        }

        #endregion

        #region Event

        /// <summary>
        /// Accepts only OpenOrClose Read replies from this device, matched ignoring case, whose
        /// Percentage is not 255. CurtainAction sends 255, and CurtainSwitchDevice handles only
        /// that value.
        /// </summary>
        private void Instance_DeviceCurtainMotorEvent(object source, MelsaLix.CurtainMotorOperatingModeEvent e)
        {
            try
            {
                var model = e.GetInfo();
                if (model.deviceID.ToLower() == device.F_DeviceUID.ToLower() && model.typeOfSetting == MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Read
                    && model.CommandMode == MelsaLix.Models.OperatingModel.CurtainMotorModel.CommandModeType.OpenOrClose && model.Percentage != 255)
                {

                    switch (model.DirectionMode)
                    {
                        case MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Right:
                            {
                                // The direction is stored as "1" for Right and "0" for Left. Both
                                // send methods convert it back to an integer and cast it to
                                // Direction.
                                device.F_Extra1 = "1";
                                RunOnUiThread(() =>
                                {
                                    // Turns the animation off first. SetProgress follows 500 ms
                                    // later from a helper thread, so the sleep does not block the
                                    // UI thread.
                                    myWebViewClient.Jsfunction("setAnimationValue('false');");
                                    new System.Threading.Thread(() =>
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        RunOnUiThread(() =>
                                        {
                                            myWebViewClient.Jsfunction("SetProgress(" + model.Percentage + ");");
                                        });


                                    }).Start();
                                });
                                break;
                            }
                        case MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Left:
                            {
                                device.F_Extra1 = "0";
                                RunOnUiThread(() =>
                                {
                                    myWebViewClient.Jsfunction("setAnimationValue('false');");
                                    new System.Threading.Thread(() =>
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        RunOnUiThread(() =>
                                        {
                                            // Left shows the complement: a Percentage of 30
                                            // becomes SetProgress(70).
                                            myWebViewClient.Jsfunction("SetProgress(" + (100 - model.Percentage) + ");");
                                        });


                                    }).Start();
                                });
                                break;
                            }
                    }




                    // Saved at once, before the delayed SetProgress calls run. A reply with any
                    // other direction still reaches this save.
                    MelsaLix.Models.DbModel.DB_Device.Update(device);
                }

            }
            catch (Exception ex)
            { }
        }

        #endregion

        #region WebApp Interface

        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this, device.F_DeviceUID);
        }

        public class WebAppInterface : Java.Lang.Object
        {
            private readonly CurtainDevice context;
            private readonly string deviceUID;

            public WebAppInterface(CurtainDevice context, string uuid)
            {
                this.context = context;
                deviceUID = uuid;
            }

            /// <summary>
            /// Sends a Modify request in Handle motor mode with the given percentage. The direction
            /// comes from F_Extra1 of the record looked up by the deviceUID argument. The request
            /// runs on a new thread.
            /// </summary>
            [JavascriptInterface]
            [Export("OpenCurtainByPercent")]
            public void OpenCurtainByPercent(String deviceUID, int percent)
            {
                var device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(deviceUID);

                new System.Threading.Thread(() =>
                {
                    var model = new MelsaLix.Models.OperatingModel.CurtainMotorModel();
                    model.typeOfSetting = MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Modify;
                    model.CommandMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.CommandModeType.OpenOrClose;
                    model.MotorMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Handle;
                    model.Percentage = percent;
                    model.page = 0;
                    model.deviceID = deviceUID;
                    model.DirectionMode = (MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction)Convert.ToInt32(device.F_Extra1);
                    var result = MelsaLix.UAPClient.Instance.ReadModifyCurtainMotorItems(model);
                }).Start();
            }

            /// <summary>
            /// Casts mode straight to MotorStatus and sets Percentage to 255, so Read replies
            /// carrying that value are skipped by the handler above.
            /// </summary>
            [JavascriptInterface]
            [Export("CurtainAction")]
            public void CurtainAction(String deviceUID, int mode)
            {
                var device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(deviceUID);

                new System.Threading.Thread(() =>
                {
                    var model = new MelsaLix.Models.OperatingModel.CurtainMotorModel();
                    model.typeOfSetting = MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Modify;
                    model.CommandMode = MelsaLix.Models.OperatingModel.CurtainMotorModel.CommandModeType.OpenOrClose;
                    model.MotorMode = (MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus)mode;
                    model.Percentage = 255;
                    model.page = 0;
                    model.deviceID = deviceUID;
                    model.DirectionMode = (MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction)Convert.ToInt32(device.F_Extra1);
                    var result = MelsaLix.UAPClient.Instance.ReadModifyCurtainMotorItems(model);
                }).Start();
            }

        }
        #endregion
    }
}
