/*
 * Drives an oven's web-view control page. OnCreate loads the page; the first page-load-finished
 * event sends localized labels to the page script and checks whether the oven is online. Status
 * packets from UAPClient's data-point event are parsed into a GeneralOvenModel and pushed to the
 * page's Init function on the UI thread. Button presses in the page come back through the nested
 * WebAppInterface, which shows the loader and writes one data point on a background thread. A
 * status that reports first setup opens a confirmation dialog once, and its OK result pulses data
 * point 6 and then reads the status.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.Interop;
using Newtonsoft.Json;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.Thirdparty.GeneralOven;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "OvenDevice", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Keyboard)]
    public class OvenDevice : BaseWebActivity
    {
        /// <summary>
        /// Set by the first page-load-finished event and never cleared, so later load events
        /// neither resend the labels nor repeat the online check for this activity instance.
        /// </summary>
        bool flag;
        /// <summary>
        /// Set when the first-setup dialog is opened, so later packets that still report firstSetup
        /// do not open more dialogs.
        /// </summary>
        bool SetTimeFlag;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            toolbar.ChangeColor(NordaDor.ToolbarItems.Header, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.LeftIcon, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.RightIcon, "#ffffff");

            LoadingPageJsBottom("generaloven.html","behinioven.css",null,"ovenjs.js", null, false);

        }
        public override void SetEvent()
        {
            base.SetEvent();
            // Attaches the handler to the shared UAPClient singleton. DismissEvent removes the
            // same delegate; until then, the singleton's event keeps a reference to this activity.
            UAPClient.Instance.DeviceDataPointStatusEvent += Instance_DeviceDataPointStatusEvent;
        }
        private void Instance_DeviceDataPointStatusEvent(object source, DataPointStatusEvent e)
        {
            // The first two info entries of the event go to the packet parser. The resulting model
            // is checked against this activity's device before anything reaches the page.
            GeneralOvenModel model = GeneralOvenModel.AnalyzeStatusPacket(e.GetInfo()[0], e.GetInfo()[1]);
            // Both IDs are lowered, so IDs that differ only in letter case still match.
            if (model.deviceID.ToLower() == device.F_DeviceUID.ToLower())
            {
                // The page gets the clock as total minutes and the cooking time as total seconds.
                // For example, 2 h 30 min gives 150, and 3 min 15 s gives 195.
                int totalminute = model.DeviceClockMinute + (model.DeviceClockHour * 60);
                int totalseconds = model.CookingSecond + (model.CookingMinute * 60);
                RunOnUiThread(() =>
                {
                    // Any matching status reply ends the loader that a button press or the setup
                    // sequence started.
                    DismissLoader();
                    if (model.firstSetup)
                    {
                        if (!SetTimeFlag)
                        {

                            Intent intent = new Intent(this, typeof(DialogActivity));
                            DialogModel mdl = new DialogModel(){
                                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                                F_Content = Resources.GetString(Resource.String.user_dialog_general_oven),
                                F_ButtonType = NordaDor.ButtonType.OK_Cancel,
                                F_Header = Resources.GetString(Resource.String.alert_text),
                                F_FloatingMode = false,
                            }; 
                            // The dialog's content is passed through DBContext.SetObjectKeeper
                            // rather than intent extras, and it is set just before DialogActivity
                            // starts.
                            DBContext.SetObjectKeeper(mdl);
                            // Request code 49 is matched in OnActivityResult, where an OK result
                            // starts the setup sequence.
                            StartActivityForResult(intent, 49);
                            SetTimeFlag = true;
                        }
                    }
                    // Builds an Init(...) call with ten arguments in a fixed order. Booleans
                    // become JavaScript literals after ToLower; for example, Power true becomes
                    // "true".
                    myWebViewClient.Jsfunction("Init(" + model.Power.ToString().ToLower() + "," + model.Lamp.ToString().ToLower() + "," + model.IsStarted.ToString().ToLower() + "," + model.ChildLock.ToString().ToLower()
                    + "," + model.ProgramType.ToString().ToLower() + "," + model.CookingTemp.ToString().ToLower() + "," + model.FastHeating.ToString().ToLower() + "," + model.PasueStatus.ToString().ToLower()
                    + "," + totalminute.ToString().ToLower() + "," + totalseconds.ToString().ToLower() + ",);");
                });
            }
        }

        public override void DismissEvent()
        {
            base.DismissEvent();
            UAPClient.Instance.DeviceDataPointStatusEvent -= Instance_DeviceDataPointStatusEvent;
        }
        /// <summary>
        /// Shows the loader on the UI thread and starts a thread that hides it after 5 seconds. The
        /// loader therefore clears even if no status reply arrives, and a reply can hide it sooner.
        /// </summary>
        public void ShowLoader()
        {
            RunOnUiThread(() =>
            {
                loader.ShowLoader();

            });

            new Thread(new ThreadStart(delegate
            {
                Thread.Sleep(5000);
                DismissLoader();
            })).Start();
        }
        /// <summary>
        /// Moves the hide onto the UI thread, so the timer thread and the bridge threads can call
        /// it.
        /// </summary>
        public void DismissLoader()
        {
            RunOnUiThread(() =>
            {
                loader.HideLoaderOrError();

            });
        }
        public override bool HasWebPage()
        {
            return true;
        }
        #region Implement of interface
        public override void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            if (!flag)
            {
                flag = true;
                RunOnUiThread(() =>
                {
                    string direction = "ltr";
                    // Persian and Arabic get right-to-left layout; every other language stays
                    // left-to-right.
                    if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
                    {
                        direction = "rtl";
                    }
                    else
                    {
                        direction = "ltr";

                    }
                    // The semicolon-joined payload carries the direction first, then four labels.
                    // The page receives them in exactly this order.
                    var language = direction + ";" +
                  Resources.GetString(Resource.String.save_text) + ";" +
                  Resources.GetString(Resource.String.start_working_text) + ";" +
                  Resources.GetString(Resource.String.working_text) + ";" +
                  Resources.GetString(Resource.String.music_end_text);
                    // Waits 2 seconds before HandleLanguage, then switches back to the UI thread,
                    // because a WebView must be called there.
                    new Thread(new ThreadStart(delegate
                    {
                        Thread.Sleep(2000);
                        RunOnUiThread(() =>
                        {
                            myWebViewClient.Jsfunction("HandleLanguage('" + language + "')");

                        });
                    })).Start();

                });
                new Thread(new ThreadStart(delegate
                {
                    // A blocking online check, run off the UI thread. 1 leads to a status read;
                    // any other value takes the offline branch.
                    var res = UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false);


                    if (res == 1)
                    {
                        new Thread(new ThreadStart(delegate
                        {
                            // The status itself arrives later through the data-point status event.
                            // Only a 0 result is handled here, by showing the not-responding
                            // error.
                            var responseoperating = UAPClient.Instance.ReadDataPointOperationStatus(device.F_DeviceUID);
                            if (responseoperating == 0)
                            {
                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                            }

                        })).Start();

                    }
                    else
                    {
                        try
                        {
                            // Offline: clears F_Extra12 and F_Extra20 on the in-memory device,
                            // saves it, then shows the error. An exception here also skips the
                            // error display.
                            device.F_Extra12 = 0;
                            device.F_Extra20 = 0;
                            DB_Device.Update(device);

                            RunOnUiThread(() =>
                            {
                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);

                            });
                        }
                        catch (Exception)
                        {

                        }
                    }


                })).Start();
            }

        }
        #endregion
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // 49 is the first-setup dialog's request code; Cancel or any other result does
            // nothing.
            if(requestCode == 49 && resultCode == Result.Ok)
            {
                ShowLoader();
                try
                {


                new Thread(new ThreadStart(delegate
                {


                    // Writes 1 to data point 6, waits 1.5 s, writes 0, waits another 1.5 s, then
                    // reads the status. Each step runs only if the previous call returned 1.
                    var pro = UAPClient.Instance.ModifyDataPointOperation(device.F_DeviceUID, 6, 1);
                    if (pro == 1)
                    {
                        Thread.Sleep(1500);
                        pro = UAPClient.Instance.ModifyDataPointOperation(device.F_DeviceUID, 6, 0);
                        if (pro == 1)
                        {
                            Thread.Sleep(1500);
                            var res = UAPClient.Instance.ReadDataPointOperationStatus(device.F_DeviceUID);
                            // On success, the loader is left to the status event or the 5-second
                            // timer from ShowLoader. Every failure path hides it and shows the
                            // not-responding error.
                            if (res == 1)
                            {
                                return;
                            }
                            else
                            {
                                RunOnUiThread(() =>
                                {
                                    loader.HideLoaderOrError();
                                    loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                });
                            }
                        }
                        else
                        {
                            RunOnUiThread(() =>
                            {
                                loader.HideLoaderOrError();
                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                            });

                        }
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            loader.HideLoaderOrError();
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });

                    }

                })).Start();
                }
                catch (Exception)
                {
                   
                }
            }
        }
        public override Java.Lang.Object GetWebAppInterface()
        {
            // The page script calls the exported methods through this object, which is bound to
            // this activity's device UID.
            return new WebAppInterface(this, device.F_DeviceUID);
        }
        /// <summary>
        /// Each exported method shows the loader, then parses the page's string with
        /// Convert.ToInt32 and writes it to one data point on a new thread. The write's return
        /// value is ignored, so the loader clears through a status event or the 5-second timer. A
        /// non-numeric string throws inside that thread.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            OvenDevice context;
            string deviceUID;
            public WebAppInterface(OvenDevice context, string uuid)
            {
                this.context = context;
                deviceUID = uuid;
            }
            /// <summary>
            /// Data points by method: LockPress 2, PowerPress 0, LampPress 1, ActionPress and
            /// ModePress both 3, CelciusPress 4. The setup sequence in OnActivityResult uses 6.
            /// </summary>
            [JavascriptInterface]
            [Export("LockPress")]
            public void LockPress(string value)
            {
                context.ShowLoader();
                new Thread(new ThreadStart(delegate
                {
                    UAPClient.Instance.ModifyDataPointOperation(deviceUID, 2, Convert.ToInt32(value));
                })).Start();
            }
            [JavascriptInterface]
            [Export("PowerPress")]
            public void PowerPress(string value)
            {
                context.ShowLoader();
                new Thread(new ThreadStart(delegate
                {
                    UAPClient.Instance.ModifyDataPointOperation(deviceUID, 0, Convert.ToInt32(value));
                })).Start();
            }
            [JavascriptInterface]
            [Export("LampPress")]
            public void LampPress(string value)
            {
                context.ShowLoader();
                new Thread(new ThreadStart(delegate
                {
                    UAPClient.Instance.ModifyDataPointOperation(deviceUID, 1, Convert.ToInt32(value));
                })).Start();
            }
            [JavascriptInterface]
            [Export("ActionPress")]
            public void ActionPress(string value)
            {
                context.ShowLoader();
                new Thread(new ThreadStart(delegate
                {
                    UAPClient.Instance.ModifyDataPointOperation(deviceUID, 3, Convert.ToInt32(value));
                })).Start();
            }
            [JavascriptInterface]
            [Export("ModePress")]
            public void ModePress(string value)
            {
                context.ShowLoader();
                new Thread(new ThreadStart(delegate
                {
                    UAPClient.Instance.ModifyDataPointOperation(deviceUID, 3, Convert.ToInt32(value));
                })).Start();
            }
            [JavascriptInterface]
            [Export("CelciusPress")]
            public void CelciusPress(string value)
            {
                context.ShowLoader();
                new Thread(new ThreadStart(delegate
                {
                    UAPClient.Instance.ModifyDataPointOperation(deviceUID, 4, Convert.ToInt32(value));
                })).Start();
            }

        }
    }
}
