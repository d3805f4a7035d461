/*
 * Shows a page of 30 learned IR buttons for one device, lets the user fire or edit them, and keeps
 * their names in the device's F_Extra1 as JSON. PrepareNameForDIYInit builds the names into one
 * semicolon-joined string, which is sent on page load and on later resumes. The toolbar's right
 * icons open Yes/No dialogs whose results return to OnActivityResult. Code 43 re-reads all 30
 * names, which the IR status handler collects into DIYNameModel. Code 45 sends one SendAll
 * request, waits out a progress count and clears the stored names. Page script calls into
 * WebAppInterface.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using MelsaLix;
using MelsaLix.Models.OperatingModel;
using JalsaNor.Controller.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JalsaNor.Helpers;
using MelsaLix.Models.DbModel;
using Java.Lang.Annotation;

using Android.Webkit;
using Newtonsoft.Json;
using JalsaNor.Models;
using MelsaLix.Models;

namespace JalsaNor.Controller.Device
{
    [Activity(Label = "IRDiy", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class IRDiy : BaseWebActivity
    {
        /// <summary>
        /// True until the first OnResume, which follows OnCreate; at that point the page-load
        /// handler already sends the names.
        /// </summary>
        bool firstTime = true;
        /// <summary>
        /// Names gathered from device replies, one per Page and Index pair. PrepareNameForDIYInit
        /// also refills it with defaults, and it is serialized into F_Extra1.
        /// </summary>
        List<DIYNameModel> DIYNameModel = new List<DIYNameModel>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            toolbar.SetIcon(false,Resource.Drawable.ic_time_clock_1);
            toolbar.ChangeColor(NordaDor.ToolbarItems.Header, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.LeftIcon, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.RightIcon, "#ffffff");
            toolbar.ChangeVisibilityIconText(toolbar.tvLeft, Android.Views.ViewStates.Invisible);
            toolbar.VisibleRight2Icon(Resource.Drawable.ic_iv_clear_1);
            LoadingPage("ir_diy.html", "ir_diy.css",null, "ir_diy.js",null,false);
        }
        public override void SetEvent()
        {
            base.SetEvent();
            MelsaLix.UAPClient.Instance.DeviceIRStatusEvent += Instance_DeviceIRStatusEvent;
        }
        private void Instance_DeviceIRStatusEvent(object source, MelsaLix.IROperatingEvent e)
        {
            var Res = e.GetInfo();
            // Only DIY name-read replies for this device are collected. Other IR
            // traffic is ignored.
            if (Res.deviceID == device.F_DeviceUID &&
                Res.subDeviceType == IRDeviceModel.SubDeviceType.Other &&
                Res.typeOfSetting == IRDeviceModel.TypeOfSetting.Read &&
                Res.modeOfSetting == IRDeviceModel.ModeOfSetting.CommitCommand &&
                Res.dIYModeType == IRDeviceModel.DIYModeType.Read)
            {
                var itm = new DIYNameModel();
                itm.Index = Res.DIYCommandID;
                itm.Page = Res.page;
                itm.Name = Res.DIYCommandName;
                // A reply repeated for the same page and index is kept only once; the first name
                // received wins.
                if (!DIYNameModel.Any(item => (item.Page == Res.page) && item.Index == Res.DIYCommandID))
                {
                    DIYNameModel.Add(itm);
                }
            }
        }
        public override void DismissEvent()
        {
            base.DismissEvent();
            MelsaLix.UAPClient.Instance.DeviceIRStatusEvent -= Instance_DeviceIRStatusEvent;
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
        /// <summary>
        /// Handlers are removed on destroy rather than on pause, so name replies are still
        /// collected while the progress dialog activity is in front.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            DismissEvent();

        }
        public override bool HasWebPage()
        {
            return true;
        }

        public override void MyWebViewClient_finisLoadurlEvent(object source, Helpers.LoadUrlEvent e)
        {
            // Init receives the names inside single quotes, which is why PrepareNameForDIYInit
            // escapes each name for script.
            RunOnUiThread(() =>
            {
                var str = PrepareNameForDIYInit();
                myWebViewClient.Jsfunction("Init('" + str + "');");
                loader.HideLoaderOrError();
            });
        }

        protected override void  OnResume()
        {
            base.OnResume();
            // Later resumes send names built again from the activity's current device object.
            if (!firstTime)
            {
                RunOnUiThread(() =>
                {
                    var str = PrepareNameForDIYInit();
                    myWebViewClient.Jsfunction("Init('" + str + "');");
                    loader.HideLoaderOrError();
                });
            }
            firstTime = false;
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // 43 is the request code of the search dialog that rightIconClicked opens; only an Ok
            // result starts the read.
            if (requestCode == 43 && resultCode == Result.Ok)
            {
                // The progress dialog's model is passed through DBContext.SetObjectKeeper rather
                // than the intent, and it is set before DialogActivity starts.
                var DialogModel = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType =NordaDor.ButtonType.NOButton,
                    centerDialogType=NordaDor.CenterDialogType.ProgressBar,
                    F_FloatingMode=false,
                    F_Content=Resources.GetString(Resource.String.PleaseWaitShort)
                };
                DBContext.SetObjectKeeper(DialogModel);
                Intent i = new Intent(this, typeof(DialogActivity));
                this.StartActivity(i);
                new System.Threading.Thread(() =>
                {
                    // Old names are dropped so that only replies from this pass are saved; the IR
                    // status handler adds to the list while this loop runs.
                    DIYNameModel.Clear();
                    IRDeviceModel req = new IRDeviceModel();
                    // One read per index from 0 to 29, each after a 500 ms pause, so a full pass
                    // takes at least 15 seconds. The same request object is reused and only
                    // DIYCommandID changes.
                    for (int index = 0; index < 30; index++)
                    {
                        System.Threading.Thread.Sleep(500);
                      
                        req.deviceID = device.F_DeviceUID;
                        req.modeOfSetting = IRDeviceModel.ModeOfSetting.CommitCommand;
                        req.typeOfSetting = IRDeviceModel.TypeOfSetting.Read;
                        req.dIYModeType = IRDeviceModel.DIYModeType.Read;
                        req.DIYCommandID = index;
                        req.subDeviceType = IRDeviceModel.SubDeviceType.TV;
                        // Any result other than 1 ends the pass at once; nothing is saved and the
                        // page keeps its earlier names.
                        if (MelsaLix.UAPClient.Instance.ReadModifyIR(req) != 1)
                        {
                            RunOnUiThread(() =>
                            {
                                EventPooler.Instance.EventIdentifier = "FailProgress";
                                EventPooler.Instance.InvokeEvent(new PoolerEventInfo());
                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                            });
                            break;
                        }
                        else
                        {
                            EventPooler.Instance.EventIdentifier = "UpdateProgress";
                            // Progress is (index + 1) * 3.3 truncated to int: index 0 gives 3,
                            // index 14 gives 49 and index 29 gives 99.
                            EventPooler.Instance.InvokeEvent(new PoolerEventInfo { Value = (int)((index + 1) * (3.3)) });
                        }
                        // After the last read, a further 500 ms lets late replies arrive before
                        // the gaps are filled.
                        if(index==29)
                        {
                            System.Threading.Thread.Sleep(500);
                            for (int j = 0; j < 30; j++)
                            {
                                // Each missing index gets a "NO NAME" entry on page 0. This gap
                                // check matches on Index alone, ignoring Page.
                                if (!DIYNameModel.Any(item => item.Index == j))
                                {
                                    DIYNameModel.Add(new JalsaNor.Models.DIYNameModel { Page = 0, Name = "NO NAME", Index = j });
                                }
                            }
                            var namesJson = Newtonsoft.Json.JsonConvert.SerializeObject(DIYNameModel);
                            // The device is reloaded by F_ID before F_Extra1 is written, so the
                            // update starts from the stored record and not from the activity's
                            // copy.
                            device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(device.F_ID);
                            device.F_Extra1 = namesJson;

                            MelsaLix.Models.DbModel.DB_Device.Update(device);
                            // Built on this worker thread and captured by the UI lambda; it reads
                            // the F_Extra1 value that was just written.
                            var str = PrepareNameForDIYInit();
                            RunOnUiThread(() =>
                            {
                                myWebViewClient.Jsfunction("Init('" + str + "');");
                                // The success path raises FailProgress too, the same event the
                                // error path raises.
                                EventPooler.Instance.EventIdentifier = "FailProgress";
                                EventPooler.Instance.InvokeEvent(new PoolerEventInfo());
                            });
                        }
                    }
                }).Start();
            }
            else if (requestCode == 45 && resultCode == Result.Ok)
            {
                var DialogModel = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.NOButton,
                    centerDialogType = NordaDor.CenterDialogType.ProgressBar,
                    F_FloatingMode = false,
                    F_Content = Resources.GetString(Resource.String.PleaseWaitShort)
                };
                DBContext.SetObjectKeeper(DialogModel);
                Intent i = new Intent(this, typeof(DialogActivity));
                this.StartActivity(i);

              

                   
                new System.Threading.Thread(() =>
                {
                IRDeviceModel req = new IRDeviceModel();
                req.deviceID = device.F_DeviceUID;
                req.modeOfSetting = IRDeviceModel.ModeOfSetting.CommitCommand;
                req.typeOfSetting = IRDeviceModel.TypeOfSetting.Read;
                // A single SendAll request with no DIYCommandID. Unlike the read pass, no
                // per-index replies are awaited, and the status handler ignores replies that are
                // not DIY reads.
                req.dIYModeType = IRDeviceModel.DIYModeType.SendAll;
                req.subDeviceType = IRDeviceModel.SubDeviceType.TV;
                if (MelsaLix.UAPClient.Instance.ReadModifyIR(req) != 1)
                    {
                        RunOnUiThread(() =>
                        {
                            EventPooler.Instance.EventIdentifier = "FailProgress";
                            EventPooler.Instance.InvokeEvent(new PoolerEventInfo());
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                        
                    }
                    else
                    {
                        // The count runs from 0 to 100 with a 1 s sleep after each step, so the
                        // reset ends about 101 seconds after the request succeeds. No device reply
                        // is checked during this wait.
                        for (int ii = 0; ii <= 100; ii += 1)
                        {
                            EventPooler.Instance.EventIdentifier = "UpdateProgress";
                            EventPooler.Instance.InvokeEvent(new PoolerEventInfo { Value = ii });
                            System.Threading.Thread.Sleep(1000);
                        if (ii == 100)
                        {
                            RunOnUiThread(() =>
                            {
                                // An empty F_Extra1 sends PrepareNameForDIYInit down its default
                                // path, which stores and returns 30 "NO NAME" entries.
                                device.F_Extra1 = "";
                                DB_Device.AddOrUpdate(device);
                                System.Threading.Thread.Sleep(1000);
                                var str = PrepareNameForDIYInit();
                                myWebViewClient.Jsfunction("Init('" + str + "');");
                                EventPooler.Instance.EventIdentifier = "FailProgress";
                                EventPooler.Instance.InvokeEvent(new PoolerEventInfo());
                            });
                        }

                    }
                    }
                }).Start();
            }
        }
        /// <summary>
        /// Returns the stored names ordered by Index, each followed by ";", so a list of 30 gives
        /// 30 names with a trailing semicolon. A stored list of any other length gives an empty
        /// string and is left as stored. A null result or a parse failure refills DIYNameModel with
        /// 30 defaults, saves them and returns "NO NAME;" thirty times.
        /// </summary>
        private string PrepareNameForDIYInit()
        {
            var str = "";
            try
            {
                var storedNames = JsonConvert.DeserializeObject<List<DIYNameModel>>(device.F_Extra1);
                if (storedNames != null)
                {
                    if (storedNames.Count == 30)
                    {
                        foreach (var item in storedNames.OrderBy(o => o.Index))
                        {
                            str += EscapeForScript(item.Name) + ";";
                        }
                    }
                }
                else
                {
                    DIYNameModel.Clear();
                    for (int j = 0; j < 30; j++)
                    {
                        var itm = new JalsaNor.Models.DIYNameModel();
                        itm.Page = 0;
                        itm.Name = "NO NAME";
                        itm.Index = j;
                        DIYNameModel.Add(itm);
                        str += "NO NAME;";
                    }
                    var namesJson = Newtonsoft.Json.JsonConvert.SerializeObject(DIYNameModel);
                    // The device is reloaded by F_ID before saving, so the activity's device is
                    // replaced by the stored copy that holds the new default names.
                    device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(device.F_ID);
                    device.F_Extra1 = namesJson;
                    MelsaLix.Models.DbModel.DB_Device.Update(device);
                }
            }
            catch (Exception ex)
            {
                // The catch also covers failures inside the default branch above, and it repeats
                // the same rebuild and save.
                str = "";
                DIYNameModel.Clear();
                for (int j = 0; j < 30; j++)
                {
                    var itm = new JalsaNor.Models.DIYNameModel();
                    itm.Page = 0;
                    itm.Name = "NO NAME";
                    itm.Index = j;
                    DIYNameModel.Add(itm);
                    str += "NO NAME;";
                }
                var namesJson = Newtonsoft.Json.JsonConvert.SerializeObject(DIYNameModel);
                device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(device.F_ID);
                device.F_Extra1 = namesJson;
                MelsaLix.Models.DbModel.DB_Device.Update(device);
            }
            return str;
        }
        /// <summary>
        /// JsonConvert.ToString with a single-quote delimiter escapes quotes, backslashes and
        /// control characters, and then the outer quotes are cut off. For example, it's becomes
        /// it\'s, which fits inside Init('...').
        /// </summary>
        private static string EscapeForScript(string s)
        {
            var quoted = JsonConvert.ToString(s, '\'');
            return quoted.Substring(1, quoted.Length - 2);
        }
        /// <summary>
        /// Asks for confirmation before a name search; only an Ok result with request code 43
        /// starts the read in OnActivityResult.
        /// </summary>
        public override void rightIconClicked()
        {
            var DialogModel = new DialogModel
            {
                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                F_ButtonType =  NordaDor.ButtonType.Yes_No,
                F_Content = Resources.GetString(Resource.String.SearchForIRDevices),
                F_FloatingMode = true
            };
            DBContext.SetObjectKeeper(DialogModel);
            Intent i = new Intent(this, typeof(DialogActivity));
            StartActivityForResult(i, 43);
        }
        /// <summary>
        /// Asks for confirmation before a reset; only an Ok result with request code 45 starts
        /// SendAll in OnActivityResult.
        /// </summary>
        public override void rightIcon2Clicked()
        {
            var DialogModel = new DialogModel
            {
                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                F_ButtonType = NordaDor.ButtonType.Yes_No,
                F_Content = Resources.GetString(Resource.String.ResetSelcetedPageList),
                F_FloatingMode = true

            };
            DBContext.SetObjectKeeper(DialogModel);
            Intent i = new Intent(this, typeof(DialogActivity));
            StartActivityForResult(i, 45);
        }
      
        public override Java.Lang.Object GetWebAppInterface()
        {
            // Hands over the current device object. The interface keeps that reference, so later
            // reassignments of the activity's device field don't reach it; only F_DeviceUID and
            // F_ID are read there.
            return new WebAppInterface(this, device);
        }

        public class WebAppInterface : Java.Lang.Object
        {
            IRDiy context;
            T_Device device;
            public WebAppInterface(IRDiy context, T_Device device)
            {
                this.context = context;
                this.device = device;
            }

          
            [JavascriptInterface]
            [Java.Interop.Export("DIYButtonClicked")]
            public void DIYButtonClicked(int functionType)
            {
                // Builds the command code for the pressed button from functionType and sends it on
                // a new thread as a HexaCommit write. Only a result of 1 clears the button's flash
                // through RemoveFlash.
                new System.Threading.Thread(() =>
                {
                    var ql = IRDeviceModel.IRCommand(500, 0, IRDeviceModel.SubDeviceType.Other, functionType);

                    IRDeviceModel req = new IRDeviceModel
                    {
                        deviceID = device.F_DeviceUID,
                        typeOfSetting = IRDeviceModel.TypeOfSetting.Write,
                        modeOfSetting = IRDeviceModel.ModeOfSetting.HexaCommit,
                        subDeviceType = IRDeviceModel.SubDeviceType.TV,
                        commandCode = ql

                    };
                    if (MelsaLix.UAPClient.Instance.ReadModifyIR(req) == 1)
                    {
                        context.RunOnUiThread(() =>
                        {
                            context.myWebViewClient.Jsfunction("RemoveFlash();");
                        });
                    }
                    return;
                }).Start();
            }
            [JavascriptInterface]
            [Java.Interop.Export("DIYEditButtonClicked")]
            public void DIYEditButtonClicked(int val)
            {
                // Opens the IR settings activity for this button, passing the device's database
                // id, an IRType of 2 and the button value from the page.
                Android.Content.Intent interv = new Android.Content.Intent(context, typeof(DeviceSettingIRActivtiy));
                interv.PutExtra("DeviceID", device.F_ID);
                interv.PutExtra("IRType", 2);
                interv.PutExtra("ButtonVal", val);
                context.StartActivity(interv);

            }
        }
    }
}
