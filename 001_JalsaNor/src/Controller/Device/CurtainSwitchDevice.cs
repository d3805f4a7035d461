/*
 * Shows a curtain switch page whose position is only ever set to 0 or 100, and links it to the
 * UAPClient curtain motor event. OnCreate loads the page and sends a read request. A matching Read
 * reply with Percentage 255 moves the page to an end based on motor mode and direction, and the
 * direction is saved in F_Extra1. When the page finishes loading, the activity sends labels and
 * the device JSON and checks whether the device is online. Commands from the page return through
 * WebAppInterface.CurtainAction, which sends Percentage 255 with the stored direction.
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
    [Activity(Label = "CurtainSwitchDevice", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class CurtainSwitchDevice : BaseWebActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoadingPage("curtain_switch.html", "curtain.css", null, "curtain_switch.js", null, false);
            ReadStatus();
        }

        /// <summary>
        /// Same read as the curtain page, except a result of 0 shows the not-responding error. That
        /// call is made from the worker thread.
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
                    if (result == 0)
                    {
                        loader.ShowError(Helpers.NordaDor.ErrorType.DevicNotResponse);
                    }
                }
                catch (Exception)
                { }
            }

            ).Start();
        }

        public override void SetEvent()
        {
            base.SetEvent();
            // Remove-then-add leaves a single subscription even when SetEvent is called
            // repeatedly.
            MelsaLix.UAPClient.Instance.DeviceCurtainMotorEvent -= Instance_DeviceCurtainMotorEvent;
            MelsaLix.UAPClient.Instance.DeviceCurtainMotorEvent += Instance_DeviceCurtainMotorEvent;
        }
        public override void DismissEvent()
        {
            MelsaLix.UAPClient.Instance.DeviceCurtainMotorEvent -= Instance_DeviceCurtainMotorEvent;
        }
        public override bool HasWebPage()
        {
            return true;
        }

        /// <summary>
        /// The label order is Curtain, Open, Close, then direction ("rtl" for fa or ar, otherwise
        /// "ltr"), followed by Init with the device JSON.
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

            var lang = this.Resources.GetString(Resource.String.Curtain) + ";" + this.Resources.GetString(Resource.String.Open) + ";" + this.Resources.GetString(Resource.String.Close) + ";" + dir;
            myWebViewClient.Jsfunction("HandleLanguage('" + lang + "');");
            myWebViewClient.Jsfunction("Init(" + json + ");");

            new System.Threading.Thread(() =>
            {
                // A search result of 1 hides the loader. Otherwise F_Extra12 and F_Extra20 are
                // reset to 0 and saved before the error is shown; if saving throws, no error is
                // shown.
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


        /// <summary>
        /// Accepts only OpenOrClose Read replies from this device, matched ignoring case, whose
        /// Percentage is 255, the value CurtainAction sends. It ignores all others.
        /// </summary>
        private void Instance_DeviceCurtainMotorEvent(object source, MelsaLix.CurtainMotorOperatingModeEvent e)
        {
            try
            {
                var model = e.GetInfo();
                if (model.deviceID.ToLower() == device.F_DeviceUID.ToLower() && model.typeOfSetting == MelsaLix.Models.OperatingModel.CurtainMotorModel.TypeOfSetting.Read
                    && model.CommandMode == MelsaLix.Models.OperatingModel.CurtainMotorModel.CommandModeType.OpenOrClose && model.Percentage == 255)
                {

                    switch (model.DirectionMode)
                    {
                        case MelsaLix.Models.OperatingModel.CurtainMotorModel.Direction.Right:
                            {
                                device.F_Extra1 = "1";
                                RunOnUiThread(() =>
                                {
                                    myWebViewClient.Jsfunction("setAnimationValue('false');");
                                    // The 500 ms wait after turning the animation off runs on a
                                    // helper thread, and the progress call is posted back to the
                                    // UI thread.
                                    new System.Threading.Thread(() =>
                                    {
                                        System.Threading.Thread.Sleep(500);
                                        RunOnUiThread(() =>
                                        {
                                            // Right direction: Open sets progress 0 and Close sets
                                            // 100. Any other motor mode sends no progress.
                                            if (model.MotorMode == MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Open)
                                            {
                                                myWebViewClient.Jsfunction("SetProgress(0);");
                                            }
                                            else if (model.MotorMode == MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Close)
                                            {
                                                myWebViewClient.Jsfunction("SetProgress(100);");

                                            }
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
                                            // Left reverses the mapping: Open sets 100 and Close
                                            // sets 0.
                                            if (model.MotorMode == MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Open)
                                            {
                                                myWebViewClient.Jsfunction("SetProgress(100);");
                                            }
                                            else if (model.MotorMode == MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.Close)
                                            {
                                                myWebViewClient.Jsfunction("SetProgress(0);");

                                            }


                                        });


                                    }).Start();
                                });
                                break;
                            }
                    }




                    // F_Extra1 ("1" for Right, "0" for Left) is saved right away, so the next
                    // CurtainAction reads the latest direction.
                    MelsaLix.Models.DbModel.DB_Device.Update(device);
                }

            }
            catch (Exception ex)
            { }
        }

        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this, device.F_DeviceUID);
        }

        public class WebAppInterface : Java.Lang.Object
        {
            private readonly CurtainSwitchDevice context;
            private readonly string deviceUID;


            public WebAppInterface(CurtainSwitchDevice context, string uuid)
            {
                this.context = context;
                deviceUID = uuid;
            }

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
    }
}
