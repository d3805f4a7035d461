/*
 * Hosts the touch panel's HTML control page in an Android activity and keeps that page in step
 * with the physical panel through the UAPClient singleton. Requests go out through
 * ReadModifyTouchPanel on background threads. The panel's answers come back later through
 * DeviceTouchPanelEvent, where a single handler routes them by type, mode and Subtype, updates the
 * cached scene, security and schedule lists and calls JavaScript functions on the page. The page
 * drives actions through the nested WebAppInterface bridge, which forwards to this activity's
 * refresh, scene, security, schedule and call methods. The three lists are cached as JSON in
 * F_Extra1, F_Extra2 and F_Extra3 so that names stored on the phone persist, while the syncData
 * flag turns a General read into a chained read of every list and item.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Android.OS;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;
using JalsaNor.Helpers;
using JalsaNor.Controller.Base;
using Android.Widget;
using System.Timers;
using Newtonsoft.Json;
using System.Collections.Generic;
using Java.Interop;
using MelsaLix;
using MelsaLix.Models.OperatingModel;
using System.Threading;
using System.Linq;
using UpdateHandler.Helpers;
using Android.Views;
using Android.Content.Res;
using Android.Net.Wifi;
using GifImageView = Refractored.GifImageView;
using Exception = System.Exception;
using Color = Android.Graphics.Color;
using Timer = System.Threading.Timer;
using Android.Graphics.Drawables;
using Android.Graphics;
using MelsaLix.Models.DbModel;
using Java.Net;
using Java.IO;
using static MelsaLix.Models.OperatingModel.TouchpanelModel;
using Xamarin.Essentials;

namespace JalsaNor.Controller.Device
{
    /// <summary>
    /// The activity is locked to portrait. Because Orientation is listed in ConfigurationChanges, a
    /// rotation does not recreate the activity, so onetime, syncData and the cached lists keep
    /// their values.
    /// </summary>
    [Activity(Label = "TouchPanelDevice", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class TouchPanelDevice : BaseWebActivity
    {
        /// <summary>
        /// Set by the first page-finished callback so that the language push and the first device
        /// read run once per activity instance, even if the WebView reports another finished load.
        /// </summary>
        bool onetime = false;
        /// <summary>
        /// True while a full sync started from rightIcon2Clicked is running. The reply handler
        /// reads it to decide whether a list reply should trigger per-item reads and the next
        /// category. The watcher thread in rightIcon2Clicked polls it to know when to hide the
        /// loader.
        /// </summary>
        bool syncData = false;
        /// <summary>
        /// True while the incoming-call modal counts as open. It stops repeated ring signals
        /// (VideoDoorBell Subtype 1) from reopening the modal and vibrating again. A Subtype 0
        /// reply clears it, and so do HangUpCall and UnlockCall after 3 s.
        /// </summary>
        bool ShowIntercomUnlock = false;
        /// <summary>
        /// Cached lists restored from the device record in OnCreate and replaced by each list reply
        /// (Subtype 0). Their JSON is what updateLists(json, type) receives on the page, with type
        /// 0 for scenes, 1 for security and 2 for schedules.
        /// </summary>
        List<TouchPanelSceneItem> SceneList = new List<TouchPanelSceneItem>();
        List<TouchPanelScheduleItem> ScheduleList = new List<TouchPanelScheduleItem>();
        List<TouchPanelSecurityItem> SecurityList = new List<TouchPanelSecurityItem>();
        /// <summary>
        /// Last General reply from the panel. Its scene, security and schedule totals decide which
        /// lists the sync chain requests, and whether a failed list request in updateLists counts
        /// as an error.
        /// </summary>
        TouchpanelModel GeneralInfo = new TouchpanelModel();
        public override bool HasWebPage()
        {
            return true;
        }

        /// <summary>
        /// Runs after the page finishes loading. On the first call only, it sends the localized
        /// texts to the page, checks that the panel is online and requests its General settings.
        /// The answer arrives later in Instance_DeviceTouchPanelEvent, which hides the loader, so
        /// the loader shown here stays up until then or until an error is shown.
        /// </summary>
        public override void MyWebViewClient_finisLoadurlEvent(object source, LoadUrlEvent e)
        {
            if (!onetime)
            {
                onetime = true;
                RunOnUiThread(() =>
                {
                    loader.ShowLoader();
                });
                var language = "ltr";
                if (StorageHelper.GetLanguage() == "en")
                    language = "ltr";
                else if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
                    language = "rtl";
                // The localized texts are joined with ';' in a fixed order into one argument for
                // HandleLanguage. Reordering or adding entries shifts the position of every later
                // text, and a ';' inside a translation would look like one more separator.
                var data = Resources.GetString(Resource.String.Card_ReadCardOne) + ";" + Resources.GetString(Resource.String.ChangeName_lblTitle) + ";" + Resources.GetString(Resource.String.B_Ok) + ";" +
                    Resources.GetString(Resource.String.B_Cancel) + ";" + Resources.GetString(Resource.String.SL_BackLight) + ";" + Resources.GetString(Resource.String.SL_BackLight_SubTitle)
                    + ";" + Resources.GetString(Resource.String.SL_SceenOrientation) + ";" + Resources.GetString(Resource.String.SL_TimeOut) + ";" + Resources.GetString(Resource.String.SL_TimeOut_SubTitle) +
                    ";" + Resources.GetString(Resource.String.SL_Volume) + ";" + Resources.GetString(Resource.String.OR_PORTRIAT) + ";" + Resources.GetString(Resource.String.OR_LANDSCAPE) + ";" + Resources.GetString(Resource.String.OR_REVERSE)
                    + ";" + Resources.GetString(Resource.String.add) + ";" + Resources.GetString(Resource.String.MenuClockSetting) + ";" + Resources.GetString(Resource.String.Card_ReadCardTwo) + ";" + Resources.GetString(2131624388) + ";" + Resources.GetString(Resource.String.MultiOpenDoor_ClosDoorTxt) +
                    ";" + Resources.GetString(Resource.String.Loader_LoadingWait);
                // The device calls run off the UI thread, and every loader and page call is sent
                // back through RunOnUiThread.
                new Thread(() =>
                {
                    Thread.Sleep(1000);
                    RunOnUiThread(() =>
                    {
                        myWebViewClient.Jsfunction("HandleLanguage('" + data + "');");
                    });
                    // With no device, only the texts are sent and the loader is left showing.
                    if (device != null)
                    {
                        var res0 = UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false);
                        // A result of 1 means the panel was found online, and only then is the
                        // General read requested. Any result other than 1 from the read request
                        // shows the not-responding error here; otherwise the reply event finishes
                        // the job.
                        if (res0 == 1)
                        {
                            var touchpanel = new TouchpanelModel();
                            touchpanel.deviceID = device.F_DeviceUID;
                            touchpanel.modeOfSetting = ModeOfSetting.General;
                            touchpanel.typeOfSetting = TypeOfSetting.Read;
                        var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                            if (res != 1)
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
                            // When the panel is not found online, F_Extra20 and F_Extra12 on the
                            // device record are set to 0 and saved before the error is shown.
                            device.F_Extra20 = 0;
                            device.F_Extra12 = 0;
                            DB_Device.Update(device);
                            RunOnUiThread(() =>
                            {
                                loader.HideLoaderOrError();
                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                            });
                        }
                    }

                }).Start();
            }
        }


        /// <summary>
        /// Styles the toolbar white and adds a second right icon, whose click runs
        /// rightIcon2Clicked. Persian and Arabic load the page through LoadingPageViewPortGeneric,
        /// and every other language uses the En variant. The three cached lists are then restored
        /// from the device record's JSON columns.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            toolbar.SetIcon(false, Resource.Drawable.ic_refresh);
            toolbar.ChangeColor(NordaDor.ToolbarItems.Header, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.LeftIcon, "#ffffff");
            toolbar.ChangeColor(NordaDor.ToolbarItems.RightIcon, "#ffffff");
            toolbar.ChangeVisibilityIconText(toolbar.tvLeft, ViewStates.Invisible);
            toolbar.VisibleRight2Icon(Resource.Drawable.ic_live_camera);

            if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
                LoadingPageViewPortGeneric("touchpanel_layout.html", "touchpanel.css", "", "jquery.js", "", false);
            else
                LoadingPageViewPortGenericEn("touchpanel_layout.html", "touchpanel.css", "", "jquery.js", "", false);

            // A null column leaves the matching list at its empty initial value. JSON that does
            // not parse makes DeserializeObject throw.
            if (device.F_Extra1 != null)
                SceneList = JsonConvert.DeserializeObject<List<TouchPanelSceneItem>>(device.F_Extra1);
            if (device.F_Extra2 != null)
                SecurityList = JsonConvert.DeserializeObject<List<TouchPanelSecurityItem>>(device.F_Extra2);
            if (device.F_Extra3 != null)
                ScheduleList = JsonConvert.DeserializeObject<List<TouchPanelScheduleItem>>(device.F_Extra3);
        }

        /// <summary>
        /// Subscribes to the singleton client's events. DismissEvent has to remove the same
        /// handlers; otherwise the singleton keeps a reference to this activity and keeps calling
        /// into it.
        /// </summary>
        public override void SetEvent()
        {
            base.SetEvent();
            UAPClient.Instance.DeviceUniversalStatusEvent += Instance_DeviceUniversalStatusEvent;
            UAPClient.Instance.DeviceTouchPanelEvent += Instance_DeviceTouchPanelEvent;
        }

        /// <summary>
        /// Mirror of SetEvent: every handler added there is removed here.
        /// </summary>
        public override void DismissEvent()
        {
            base.DismissEvent();
            UAPClient.Instance.DeviceUniversalStatusEvent -= Instance_DeviceUniversalStatusEvent;
            UAPClient.Instance.DeviceTouchPanelEvent -= Instance_DeviceTouchPanelEvent;
        }

        /// <summary>
        /// Receives every touch panel reply and ignores those whose deviceID is not exactly
        /// F_DeviceUID. Processing moves to a new thread, so the raising code returns at once while
        /// this code sleeps and sends follow-up requests. For reads, Subtype 0 carries a whole list
        /// and Subtype 1 one item's details, except for VideoDoorBell, where 1 is a ring and 0 ends
        /// the call. Modify replies only report an unknown item or a wrong pass code.
        /// </summary>
        private void Instance_DeviceTouchPanelEvent(object source, TouchPanelEvent e)
        {
            TouchpanelModel answer = e.GetInfo();
            if (answer.deviceID == device.F_DeviceUID)
            {
                new Thread(() =>
                {
                    var info = answer;
                    switch (info.typeOfSetting)
                    {
                        case TouchpanelModel.TypeOfSetting.Read:
                            switch (info.modeOfSetting)
                            {
                                case TouchpanelModel.ModeOfSetting.General:
                                    // Stored first so the totals checked below, and by later list
                                    // replies in the chain, come from this reply.
                                    GeneralInfo = info;
                                    RunOnUiThread(() =>
                                    {
                                        // During a sync the loader stays up; the watcher in
                                        // rightIcon2Clicked hides it once syncData is cleared.
                                        if (!syncData)
                                        {
                                            loader.HideLoaderOrError();
                                        }
                                        // The whole General model goes to the page as one JSON
                                        // string literal.
                                        myWebViewClient.Jsfunction("UpdateMainPage(" + JsStringLiteral(JsonConvert.SerializeObject(GeneralInfo)) + ");");
                                    });
                                    // Start of the sync chain: only the first category with a
                                    // non-zero total is requested here, and that category's list
                                    // reply requests the next one. Example: with totals of 0
                                    // scenes, 2 security items and 1 schedule, the security list
                                    // is requested now, and the security reply later asks for
                                    // schedules.
                                    if (syncData)
                                    {
                                        if (GeneralInfo._GeneralStatusITotalScenes > 0)
                                        {
                                            var touchpanel = new TouchpanelModel();
                                            touchpanel.deviceID = device.F_DeviceUID;
                                            touchpanel.modeOfSetting = ModeOfSetting.Scenes;
                                            touchpanel.typeOfSetting = TypeOfSetting.Read;
                                            // Subtype 0 asks for a category's whole list.
                                            touchpanel.Subtype = 0;
                                            var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                                            if (res != 1)
                                            {
                                                syncData = false;
                                                RunOnUiThread(() =>
                                                {
                                                    loader.HideLoaderOrError();
                                                    loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                });
                                            }
                                        }
                                        else if (GeneralInfo._GeneratStatusTotalSecurity > 0)
                                        {
                                            TouchpanelModel touchpanel = new TouchpanelModel();
                                            touchpanel.deviceID = device.F_DeviceUID;
                                            touchpanel.modeOfSetting = ModeOfSetting.Security;
                                            touchpanel.typeOfSetting = TypeOfSetting.Read;
                                            touchpanel.Subtype = 0;
                                            var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                                            if (res != 1)
                                            {
                                                syncData = false;
                                                RunOnUiThread(() =>
                                                {
                                                    loader.HideLoaderOrError();
                                                    loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                });
                                            }
                                        }
                                        else if (GeneralInfo._GeneralStatusITotalSchedule > 0)
                                        {
                                            var touchpanel = new TouchpanelModel();
                                            touchpanel.deviceID = device.F_DeviceUID;
                                            touchpanel.modeOfSetting = ModeOfSetting.Schedules;
                                            touchpanel.typeOfSetting = TypeOfSetting.Read;
                                            touchpanel.Subtype = 0;
                                            var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                                            if (res != 1)
                                            {
                                                syncData = false;
                                                RunOnUiThread(() =>
                                                {
                                                    loader.HideLoaderOrError();
                                                    loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                });
                                            }
                                        }
                                        else
                                        {
                                            // No category has items, so the sync ends here with
                                            // the loader hidden.
                                            syncData = false;
                                            RunOnUiThread(() =>
                                            {
                                                loader.HideLoaderOrError();
                                            });
                                        }
                                    }

                                    break;
                                case TouchpanelModel.ModeOfSetting.Scenes:
                                    switch (info.Subtype)
                                    {
                                        case 0:
                                            // The received list replaces the cache after cached
                                            // names are copied onto matching IDs. Without a sync,
                                            // nothing is sent to the page here; updateLists sends
                                            // the lists at its end.
                                            SceneList = UpdateSceneList(info.sceneItemList);
                                            if (syncData)
                                            {
                                                // The detail reads run on another thread. Each
                                                // answer comes back as Subtype 1 and is handled by
                                                // UpdateSceneName, which stores the panel's name.
                                                // The first failed request stops the loop and sets
                                                // flag, so the chain does not continue.
                                                new Thread(() =>
                                                {
                                                    bool flag = false;
                                                    foreach (var item in SceneList)
                                                    {
                                                        TouchpanelModel t = new TouchpanelModel();
                                                        t.deviceID = device.F_DeviceUID;
                                                        t.modeOfSetting = ModeOfSetting.Scenes;
                                                        t.typeOfSetting = TypeOfSetting.Read;
                                                        // Subtype 1 asks for one item's details by its ID.
                                                        t.Subtype = 1;
                                                        t.singleSceneItem = new TouchPanelSceneItem();
                                                        t.singleSceneItem.sceneID = item.sceneID;
                                                        var res = UAPClient.Instance.ReadModifyTouchPanel(t);
                                                        if (res != 1)
                                                        {
                                                            syncData = false;
                                                            flag = true;
                                                            RunOnUiThread(() =>
                                                            {
                                                                loader.HideLoaderOrError();
                                                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                            });
                                                            break;
                                                        }
                                                    }
                                                    // syncData is false from here until the next
                                                    // category's request. That is why ShowLoader is
                                                    // called again before continuing: the watcher in
                                                    // rightIcon2Clicked may have seen the false value
                                                    // and hidden the loader.
                                                    syncData = false;
                                                    if (!flag)
                                                    {
                                                        // After scenes comes security if it has items,
                                                        // otherwise schedules; if neither has items, the
                                                        // sync ends with the loader hidden.
                                                        if (GeneralInfo._GeneratStatusTotalSecurity > 0)
                                                        {
                                                            TouchpanelModel touchpanel = new TouchpanelModel();
                                                            touchpanel.deviceID = device.F_DeviceUID;
                                                            touchpanel.modeOfSetting = ModeOfSetting.Security;
                                                            touchpanel.typeOfSetting = TypeOfSetting.Read;
                                                            touchpanel.Subtype = 0;
                                                            // Set again before the request so the next list
                                                            // reply continues the chain.
                                                            syncData = true;
                                                            RunOnUiThread(() =>
                                                            {
                                                                loader.ShowLoader();
                                                            });
                                                            var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                                                            if (res != 1)
                                                            {
                                                                syncData = false;
                                                                RunOnUiThread(() =>
                                                                {
                                                                    loader.HideLoaderOrError();
                                                                    loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                                });
                                                                return;
                                                            }
                                                        }
                                                        else if (GeneralInfo._GeneralStatusITotalSchedule > 0)
                                                        {
                                                            var touchpanel = new TouchpanelModel();
                                                            touchpanel.deviceID = device.F_DeviceUID;
                                                            touchpanel.modeOfSetting = ModeOfSetting.Schedules;
                                                            touchpanel.typeOfSetting = TypeOfSetting.Read;
                                                            touchpanel.Subtype = 0;
                                                            syncData = true;
                                                            RunOnUiThread(() =>
                                                            {
                                                                loader.ShowLoader();
                                                            });
                                                            var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                                                            if (res != 1)
                                                            {
                                                                syncData = false;
                                                                RunOnUiThread(() =>
                                                                {
                                                                    loader.HideLoaderOrError();
                                                                    loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                                });
                                                                return;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            syncData = false;
                                                            RunOnUiThread(() =>
                                                            {
                                                                loader.HideLoaderOrError();
                                                            });
                                                            return;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        syncData = false;
                                                        RunOnUiThread(() =>
                                                        {
                                                            loader.HideLoaderOrError();
                                                        });
                                                    }
                                                }).Start();
                                            }
                                            // This return ends the reply-handler thread, while the
                                            // detail loop keeps running on its own thread.
                                            return;
                                        case 1:
                                            // Subtype 1: one scene's details, whose name replaces
                                            // the cached one.
                                            UpdateSceneName(info.singleSceneItem);
                                            break;
                                    }
                                    break;
                                case TouchpanelModel.ModeOfSetting.Security:
                                    switch (info.Subtype)
                                    {
                                        case 0:
                                            // Same handling as the scene list: cached names are
                                            // kept for known IDs and the received set replaces the
                                            // cache.
                                            SecurityList = UpdateSecurityList(info.securityItemList);
                                            if (syncData)
                                            {
                                                new Thread(() =>
                                                {
                                                    bool flag = false;
                                                    // One Subtype 1 read per security item, stopping at
                                                    // the first failed request.
                                                    foreach (var item in SecurityList)
                                                    {
                                                        TouchpanelModel t = new TouchpanelModel();
                                                        t.deviceID = device.F_DeviceUID;
                                                        t.modeOfSetting = ModeOfSetting.Security;
                                                        t.typeOfSetting = TypeOfSetting.Read;
                                                        t.Subtype = 1;
                                                        t.singleSecurityItem = new TouchPanelSecurityItem();
                                                        t.singleSecurityItem.securityID = item.securityID;
                                                        var res = UAPClient.Instance.ReadModifyTouchPanel(t);
                                                        if (res != 1)
                                                        {
                                                            syncData = false;
                                                            flag = true;
                                                            RunOnUiThread(() =>
                                                            {
                                                                loader.HideLoaderOrError();
                                                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                            });
                                                            break;
                                                        }
                                                    }
                                                    syncData = false;
                                                    if (!flag)
                                                    {
                                                        // Only schedules can follow security; with no
                                                        // schedules, the sync ends and the loader is hidden.
                                                        if (GeneralInfo._GeneralStatusITotalSchedule > 0)
                                                        {
                                                            var touchpanel = new TouchpanelModel();
                                                            touchpanel.deviceID = device.F_DeviceUID;
                                                            touchpanel.modeOfSetting = ModeOfSetting.Schedules;
                                                            touchpanel.typeOfSetting = TypeOfSetting.Read;
                                                            touchpanel.Subtype = 0;
                                                            syncData = true;
                                                            RunOnUiThread(() =>
                                                            {
                                                                loader.ShowLoader();
                                                            });
                                                            var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                                                            if (res != 1)
                                                            {
                                                                syncData = false;
                                                                RunOnUiThread(() =>
                                                                {
                                                                    loader.HideLoaderOrError();
                                                                    loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                                });
                                                                return;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            syncData = false;
                                                            RunOnUiThread(() =>
                                                            {
                                                                loader.HideLoaderOrError();
                                                            });
                                                        }
                                                    }
                                                }).Start();
                                            }
                                            return;
                                        case 1:
                                            UpdateSecurityName(info.singleSecurityItem);
                                            break;
                                    }
                                    break;
                                case TouchpanelModel.ModeOfSetting.Schedules:
                                    switch (info.Subtype)
                                    {
                                        case 0:
                                            // Schedules are the last category in the chain.
                                            ScheduleList = UpdateScheduleList(info.scheduleItemList);
                                            if (syncData)
                                            {
                                                new Thread(() =>
                                                {
                                                    bool flag = false;
                                                    // Detail reads for each schedule. Afterwards
                                                    // syncData is cleared, which ends the chain and lets
                                                    // the rightIcon2Clicked watcher, if it is still
                                                    // polling, hide the loader.
                                                    foreach (var item in ScheduleList)
                                                    {
                                                        TouchpanelModel t = new TouchpanelModel();
                                                        t.deviceID = device.F_DeviceUID;
                                                        t.modeOfSetting = ModeOfSetting.Schedules;
                                                        t.typeOfSetting = TypeOfSetting.Read;
                                                        t.Subtype = 1;
                                                        t.singleScheduleItem = new TouchPanelScheduleItem();
                                                        t.singleScheduleItem.scheduleID = item.scheduleID;
                                                        var res = UAPClient.Instance.ReadModifyTouchPanel(t);
                                                        if (res != 1)
                                                        {
                                                            syncData = false;
                                                            flag = true;
                                                            RunOnUiThread(() =>
                                                            {
                                                                loader.HideLoaderOrError();
                                                                loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                                            });
                                                            break;
                                                        }
                                                    }
                                                    syncData = false;
                                                }).Start();
                                            }
                                            return;
                                        case 1:
                                            UpdateScheduleName(info.singleScheduleItem);
                                            break;
                                    }
                                    break;
                                case TouchpanelModel.ModeOfSetting.VideoDoorBell:
                                    // Subtype 1 signals an incoming doorbell call, and the flag
                                    // makes repeated signals open the modal once. The first signal
                                    // waits 2 s on this handler thread, vibrates for 5000 ms and
                                    // opens the modal. The caller text it shows has its "Incoming
                                    // call from:" prefix replaced by the localized incoming-call
                                    // string.
                                    if (info.Subtype == 1)
                                    {
                                        if (!ShowIntercomUnlock)
                                        {
                                            ShowIntercomUnlock = true;
                                            Thread.Sleep(2000);
                                            Vibration.Vibrate(5000);
                                            RunOnUiThread(() =>
                                            {
                                                myWebViewClient.Jsfunction("opencallmodal(" + JsStringLiteral(info.ExtraValue.Replace("Incoming call from:", Resources.GetString(Resource.String.incommingcall))) + ");");
                                            });
                                        }
                                    }
                                    // Subtype 0 closes the modal only if one was opened. The flag
                                    // is cleared first so a later ring can open it again.
                                    if (info.Subtype == 0)
                                    {
                                        if (ShowIntercomUnlock)
                                        {
                                            // Closing runs on its own thread, with the same 2 s
                                            // wait and 5000 ms vibration before closecallmodal is
                                            // called.
                                            new Thread(() =>
                                            {
                                                ShowIntercomUnlock = false;
                                                Thread.Sleep(2000);
                                                Vibration.Vibrate(5000);
                                                RunOnUiThread(() =>
                                                {
                                                    myWebViewClient.Jsfunction("closecallmodal();");
                                                });
                                            }).Start();
                                        }
                                    }
                                    break;
                            }
                            break;
                        case TouchpanelModel.TypeOfSetting.Modify:
                            // Modify replies only show these two modals. After a successful modify
                            // nothing is called here; the action methods refresh the page through
                            // updateLists.
                            if (info.ItemNotExist)
                            {
                                RunOnUiThread(() =>
                                {
                                    myWebViewClient.Jsfunction("ShowItemNotExistModal();");
                                });

                            }
                            else if (info.PassCodeError)
                            {
                                RunOnUiThread(() =>
                                {
                                    myWebViewClient.Jsfunction("ShowPassCodeErrorModal();");
                                });
                            }
                            break;
                    }
                }).Start();
            }
        }

        private void Instance_DeviceUniversalStatusEvent(object source, UniversalStatusEvent e)
        {

        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// The returned object is the bridge whose [JavascriptInterface] methods the page can call.
        /// </summary>
        public override Java.Lang.Object GetWebAppInterface()
        {
            return new WebAppInterface(this);
        }

        /// <summary>
        /// Bridge exposed to the page's JavaScript. Each method is exported under its Java name and
        /// forwards to the activity it was built with. WebView calls these methods on a background
        /// thread, not on the UI thread.
        /// </summary>
        public class WebAppInterface : Java.Lang.Object
        {
            TouchPanelDevice context;
            public WebAppInterface(TouchPanelDevice context)
            {
                this.context = context;
            }

            [JavascriptInterface]
            [Export("GetTimeLine")]
            public void GetTimeLine()
            {
                // Opens the timeline screen for this device and passes its UID as the deviceUid
                // extra.
                Intent intent = new Intent(context, typeof(TimeLineActivtiy));
                intent.PutExtra("deviceUid", context.device.F_DeviceUID);
                context.StartActivity(intent);
            }

            [JavascriptInterface]
            [Export("RefreshPage")]
            public void RefreshPage()
            {
                // Re-reads the General state and the three lists, then sends them to the page.
                context.updateLists();
            }

            [JavascriptInterface]
            [Export("StartScene")]
            public void StartScene(int id)
            {
                context.startScene(id);
            }

            [JavascriptInterface]
            [Export("StartSecActive")]
            public void StartSecActive(int id, string pass)
            {
                // The page's pass code is forwarded as is; activateSec sends it in the security
                // item's name field.
                context.activateSec(id, pass);
            }

            [JavascriptInterface]
            [Export("StartSecDeactive")]
            public void StartSecDeactive(int id, string pass)
            {
                context.deactivateSec(id, pass);
            }

            [JavascriptInterface]
            [Export("StartScheduleActive")]
            public void StartScheduleActive(int id)
            {
                context.activateSchedule(id);
            }


            [JavascriptInterface]
            [Export("StartScheduleDeactive")]
            public void StartScheduleDeactive(int id)
            {
                context.deactivateSchedule(id);
            }

            [JavascriptInterface]
            [Export("HangUpCall")]
            public void HangUpCall()
            {
                context.HangUpCall();
            }

            [JavascriptInterface]
            [Export("UnlockCall")]
            public void UnlockCall()
            {
                context.UnlockCall();
            }
        }

        /// <summary>
        /// Acts only on a RmeoteUnlockRequest that returned Result.Ok: it sends a Secondary Modify
        /// access-control request for this device. Other request codes and results only reach the
        /// base implementation.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode.GetEnum<NordaDor.RequestCode>())
            {
                case NordaDor.RequestCode.RmeoteUnlockRequest:
                    switch (resultCode)
                    {
                        case Result.Ok:
                            loader.ShowLoader();
                            new Thread(() =>
                            {
                                var accesscomtrol = new AccessControlModel();
                                accesscomtrol.deviceID = device.F_DeviceUID;
                                accesscomtrol.typeOfSetting = AccessControlModel.TypeOfSetting.Modify;
                                accesscomtrol.modeOfSetting = AccessControlModel.ModeOfSetting.Secondary;
                                // The result is not checked; the loader is hidden once the call
                                // returns.
                                var res = UAPClient.Instance.ReadModifyAccessControl(accesscomtrol);
                                RunOnUiThread(() =>
                                {
                                    loader.HideLoaderOrError();
                                });
                            }).Start();
                            break;
                    }
                    break;
            }
        }
        private static string JsStringLiteral(string value)
        {
            return JsonConvert.ToString(value, '\'', StringEscapeHandling.EscapeHtml);
        }

        /// <summary>
        /// Copies the cached name for each scene ID onto the received items and returns the
        /// received list. Once the caller stores it, the panel's set of IDs is kept, names known on
        /// the phone survive, new IDs keep the received name and IDs missing from the reply are
        /// gone. Example: cache {1:'Hall'} and reply {1:'S1', 2:'S2'} give {1:'Hall', 2:'S2'}.
        /// SingleOrDefault throws if the cache holds the same ID twice.
        /// </summary>
        public List<TouchPanelSceneItem> UpdateSceneList(List<TouchPanelSceneItem> synced)
        {
            foreach (var item in synced)
            {
                var analitciITems = SceneList.Where(x => x.sceneID == item.sceneID).SingleOrDefault();
                if (analitciITems != null)
                {
                    item.sceneName = analitciITems.sceneName;
                }
            }
            return synced;
        }

        /// <summary>
        /// Applies the panel's name for one scene to the cached entry with that ID, saves the whole
        /// list as JSON in F_Extra1 and sends it to the page as type 0. An unknown ID changes and
        /// saves nothing, but the page is still updated. Any exception is caught and the current
        /// list is returned.
        /// </summary>
        public List<TouchPanelSceneItem> UpdateSceneName(TouchPanelSceneItem singleitem)
        {
            try
            {
                var analitciITems = SceneList.Where(x => x.sceneID == singleitem.sceneID).SingleOrDefault();
                if (analitciITems != null)
                {
                    analitciITems.sceneName = singleitem.sceneName;
                    device.F_Extra1 = JsonConvert.SerializeObject(SceneList);
                    DB_Device.Update(device);

                }
                RunOnUiThread(() =>
                {
                    myWebViewClient.Jsfunction("updateLists(" + JsStringLiteral(JsonConvert.SerializeObject(SceneList)) + ",0);");
                });
                return SceneList;
            }
            catch (System.Exception)
            {
                return SceneList;
            }
        }

        /// <summary>
        /// Same merge as UpdateSceneList for security items, matched by securityID.
        /// </summary>
        public List<TouchPanelSecurityItem> UpdateSecurityList(List<TouchPanelSecurityItem> synced)
        {
            foreach (var item in synced)
            {
                var analitciITems = SecurityList.Where(x => x.securityID == item.securityID).SingleOrDefault();
                if (analitciITems != null)
                {
                    item.securityName = analitciITems.securityName;
                }
            }
            return synced;
        }

        /// <summary>
        /// Same as UpdateSceneName for security items, stored in F_Extra2 and sent as type 1, but
        /// with no exception guard.
        /// </summary>
        public List<TouchPanelSecurityItem> UpdateSecurityName(TouchPanelSecurityItem singleitem)
        {
            var analitciITems = SecurityList.Where(x => x.securityID == singleitem.securityID).SingleOrDefault();
            if (analitciITems != null)
            {
                analitciITems.securityName = singleitem.securityName;
                device.F_Extra2 = JsonConvert.SerializeObject(SecurityList);
                DB_Device.Update(device);
            }
            RunOnUiThread(() =>
            {
                myWebViewClient.Jsfunction("updateLists(" + JsStringLiteral(JsonConvert.SerializeObject(SecurityList)) + ",1);");
            });
            return SecurityList;
        }

        /// <summary>
        /// Same merge as UpdateSceneList for schedules, matched by scheduleID.
        /// </summary>
        public List<TouchPanelScheduleItem> UpdateScheduleList(List<TouchPanelScheduleItem> synced)
        {
            foreach (var item in synced)
            {
                var analitciITems = ScheduleList.Where(x => x.scheduleID == item.scheduleID).SingleOrDefault();
                if (analitciITems != null)
                {
                    item.scheduleName = analitciITems.scheduleName;
                }
            }
            return synced;
        }

        /// <summary>
        /// Same as UpdateSceneName for schedules, stored in F_Extra3 and sent as type 2.
        /// </summary>
        public List<TouchPanelScheduleItem> UpdateScheduleName(TouchPanelScheduleItem singleitem)
        {
            var analitciITems = ScheduleList.Where(x => x.scheduleID == singleitem.scheduleID).SingleOrDefault();
            if (analitciITems != null)
            {
                analitciITems.scheduleName = singleitem.scheduleName;
                device.F_Extra3 = JsonConvert.SerializeObject(ScheduleList);
            }
            // The record is saved outside the if, so an unknown ID still writes it, with F_Extra3
            // unchanged.
            DB_Device.Update(device);
            RunOnUiThread(() =>
            {
                myWebViewClient.Jsfunction("updateLists(" + JsStringLiteral(JsonConvert.SerializeObject(ScheduleList)) + ",2);");
            });
            return ScheduleList;
        }


        /// <summary>
        /// Refresh used by the page and after each security or schedule action. On a worker thread
        /// it shows the loader, waits 1 s, then requests General, the scene list, the security list
        /// and the schedule list in that order. syncData is not set, so list replies only replace
        /// the caches and trigger no per-item reads.
        /// </summary>
        public void updateLists()
        {
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    loader.ShowLoader();
                });
                Thread.Sleep(1000);
                var touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.modeOfSetting = ModeOfSetting.General;
                touchpanel.typeOfSetting = TypeOfSetting.Read;
                var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                // A failed General request always aborts with the not-responding error.
                if (res != 1)
                {
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                    return;
                }

                touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.modeOfSetting = ModeOfSetting.Scenes;
                touchpanel.typeOfSetting = TypeOfSetting.Read;
                touchpanel.Subtype = 0;
                res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                // A failed list request aborts only when GeneralInfo, as left by the last
                // processed General reply, reports items in that category. With a total of 0 the
                // refresh moves on.
                if (res != 1)
                {
                    if (GeneralInfo._GeneralStatusITotalScenes > 0)
                    {
                        RunOnUiThread(() =>
                        {
                            loader.HideLoaderOrError();
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                        return;
                    }
                }

                touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.modeOfSetting = ModeOfSetting.Security;
                touchpanel.typeOfSetting = TypeOfSetting.Read;
                touchpanel.Subtype = 0;
                res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                if (res != 1)
                {
                    if (GeneralInfo._GeneratStatusTotalSecurity > 0)
                    {
                        RunOnUiThread(() =>
                        {
                            loader.HideLoaderOrError();
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                        return;
                    }
                }
                touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.modeOfSetting = ModeOfSetting.Schedules;
                touchpanel.typeOfSetting = TypeOfSetting.Read;
                touchpanel.Subtype = 0;
                res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                if (res != 1)
                {
                    if (GeneralInfo._GeneralStatusITotalSchedule > 0)
                    {
                        RunOnUiThread(() =>
                        {
                            loader.HideLoaderOrError();
                            loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                        return;
                    }
                }
                // This block runs on the UI thread, so the 200 ms pauses hold that thread between
                // sends. The lists go out as security (1), schedules (2), then scenes (0), each
                // with whatever its cache holds at that moment.
                RunOnUiThread(() =>
                {
                    Thread.Sleep(200);
                    myWebViewClient.Jsfunction("updateLists(" + JsStringLiteral(JsonConvert.SerializeObject(SecurityList)) + ",1);");
                    Thread.Sleep(200);
                    myWebViewClient.Jsfunction("updateLists(" + JsStringLiteral(JsonConvert.SerializeObject(ScheduleList)) + ",2);");
                    Thread.Sleep(200);
                    myWebViewClient.Jsfunction("updateLists(" + JsStringLiteral(JsonConvert.SerializeObject(SceneList)) + ",0);");
                    loader.HideLoaderOrError();
                });
            }).Start();
        }

        /// <summary>
        /// Asks the panel to run one scene with a Modify request, Subtype 3, carrying the scene ID.
        /// Success only hides the loader; unlike the security and schedule actions, no refresh
        /// follows.
        /// </summary>
        public void startScene(int id)
        {
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    loader.ShowLoader();
                });
                TouchpanelModel touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.modeOfSetting = ModeOfSetting.Scenes;
                touchpanel.typeOfSetting = TypeOfSetting.Modify;
                touchpanel.singleSceneItem = new TouchPanelSceneItem();
                touchpanel.singleSceneItem.sceneID = id;
                touchpanel.Subtype = 3;
                var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                if (res != 1)
                {
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                    return;
                }
                RunOnUiThread(() =>
                {
                    loader.HideLoaderOrError();
                });
            }).Start();
        }

        /// <summary>
        /// Arms one security item: Modify, Subtype 3, isActive 1, with the item's ID.
        /// </summary>
        public void activateSec(int id, string pass)
        {
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    loader.ShowLoader();
                });
                TouchpanelModel touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID.ToUpper();
                touchpanel.modeOfSetting = ModeOfSetting.Security;
                touchpanel.typeOfSetting = TypeOfSetting.Modify;
                touchpanel.singleSecurityItem = new TouchPanelSecurityItem();
                touchpanel.singleSecurityItem.securityID = id;
                touchpanel.singleSecurityItem.isActive = 1;
                // The pass code is carried in securityName. A wrong code comes back as a Modify
                // reply with PassCodeError, which opens the pass-code modal.
                touchpanel.singleSecurityItem.securityName = pass;
                touchpanel.Subtype = 3;
                var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);

                if (res != 1)
                {
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                    return;
                }
                // On success the loader stays up through this 2 s wait and the refresh;
                // updateLists hides it at the end.
                Thread.Sleep(2000);

                updateLists();
            }).Start();
        }

        /// <summary>
        /// Same request as activateSec but with isActive 0; after success it waits 2 s and then
        /// refreshes.
        /// </summary>
        public void deactivateSec(int id, string pass)
        {
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    loader.ShowLoader();
                });
                TouchpanelModel touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.modeOfSetting = ModeOfSetting.Security;
                touchpanel.typeOfSetting = TypeOfSetting.Modify;
                touchpanel.singleSecurityItem = new TouchPanelSecurityItem();
                touchpanel.singleSecurityItem.securityID = id;
                touchpanel.singleSecurityItem.isActive = 0;
                touchpanel.singleSecurityItem.securityName = pass;
                touchpanel.Subtype = 3;

                var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);

                if (res != 1)
                {
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                    return;
                }
                Thread.Sleep(2000);

                updateLists();
            }).Start();
        }

        /// <summary>
        /// Turns one schedule on: Modify, Subtype 3, isActive 1. On success it waits 2 s and
        /// refreshes through updateLists, which hides the loader.
        /// </summary>
        public void activateSchedule(int id)
        {
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    loader.ShowLoader();
                });
                TouchpanelModel touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.modeOfSetting = ModeOfSetting.Schedules;
                touchpanel.typeOfSetting = TypeOfSetting.Modify;
                touchpanel.singleScheduleItem = new TouchPanelScheduleItem();
                touchpanel.singleScheduleItem.scheduleID = id;
                touchpanel.singleScheduleItem.isActive = 1;
                touchpanel.Subtype = 3;
                var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                if (res != 1)
                {
                    RunOnUiThread(() =>
                    {

                        loader.HideLoaderOrError();
                        loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                    return;
                }
                Thread.Sleep(2000);

                updateLists();
            }).Start();
        }

        /// <summary>
        /// Same as activateSchedule with isActive 0.
        /// </summary>
        public void deactivateSchedule(int id)
        {
            new Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    loader.ShowLoader();
                });
                TouchpanelModel touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.modeOfSetting = ModeOfSetting.Schedules;
                touchpanel.typeOfSetting = TypeOfSetting.Modify;
                touchpanel.singleScheduleItem = new TouchPanelScheduleItem();
                touchpanel.singleScheduleItem.scheduleID = id;
                touchpanel.singleScheduleItem.isActive = 0;
                touchpanel.Subtype = 3;
                var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);

                if (res != 1)
                {
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                    return;
                }
                Thread.Sleep(2000);

                updateLists();
            }).Start();
        }

        /// <summary>
        /// Ends the call with a VideoDoorBell Modify request, Subtype 4. The result is not checked,
        /// and the loader is hidden once the request returns.
        /// </summary>
        public void HangUpCall()
        {
            loader.ShowLoader();
            new Thread(() =>
            {
                var touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.typeOfSetting = TypeOfSetting.Modify;
                touchpanel.modeOfSetting = ModeOfSetting.VideoDoorBell;
                touchpanel.Subtype = 4;
                var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                RunOnUiThread(() =>
                {
                    loader.HideLoaderOrError();
                });
                // ShowIntercomUnlock stays true for another 3 s, so ring signals in that window do
                // not reopen the modal.
                Thread.Sleep(3000);
                ShowIntercomUnlock = false;
            }).Start();
        }

        /// <summary>
        /// Same flow as HangUpCall but sends Subtype 3, including the 3 s hold before the call flag
        /// is cleared.
        /// </summary>
        public void UnlockCall()
        {
            loader.ShowLoader();
            new Thread(() =>
            {
                var touchpanel = new TouchpanelModel();
                touchpanel.deviceID = device.F_DeviceUID;
                touchpanel.typeOfSetting = TypeOfSetting.Modify;
                touchpanel.modeOfSetting = ModeOfSetting.VideoDoorBell;
                touchpanel.Subtype = 3;
                var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                RunOnUiThread(() =>
                {
                    loader.HideLoaderOrError();
                });
                Thread.Sleep(3000);
                ShowIntercomUnlock = false;
            }).Start();
        }

        /// <summary>
        /// Starts the full sync. After 1 s it sets syncData and requests General, so the reply
        /// handler chains the list and item reads. A failed request clears syncData and shows
        /// DeviceNotSupport. With no device, syncData stays false and the watcher hides the loader
        /// at once.
        /// </summary>
        public override void rightIcon2Clicked()
        {
            loader.ShowLoader();
            new Thread(() =>
            {
                if (device != null)
                {
                    Thread.Sleep(1000);
                    // Set before the request so the General reply, whenever it arrives, sees that
                    // a sync is running.
                    syncData = true;
                    var touchpanel = new TouchpanelModel();
                    touchpanel.deviceID = device.F_DeviceUID;
                    touchpanel.modeOfSetting = ModeOfSetting.General;
                    touchpanel.typeOfSetting = TypeOfSetting.Read;
                    var res = UAPClient.Instance.ReadModifyTouchPanel(touchpanel);
                    if (res != 1)
                    {
                        RunOnUiThread(() =>
                        {
                            // Cleared on the UI thread, so the watcher may still see true once and
                            // wait another 5 s.
                            syncData = false;
                            loader.HideLoaderOrError();
                            loader.ShowError(NordaDor.ErrorType.DeviceNotSupport);
                        });
                    }
                }
                new Thread(() =>
                {
                    // The flag is checked before each 5 s sleep, so the loader is hidden at the
                    // first check after the chain ends. Example: if the chain finishes 12 s after
                    // the watcher starts, the loader goes away at the 15 s check.
                    while (syncData)
                    {
                        Thread.Sleep(5000);
                    }
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                    });
                }).Start();
            }).Start();
        }
    }
}
