/*
 * Shows a device's activity log in a RecyclerView, choosing both the request and the adapter by
 * the device's F_DeviceType, read through DB_Device. OnCreate subscribes to events on the
 * APIClient singleton, builds the toolbar, loader and list, then starts one request on a worker
 * thread. The matching handler either fills the adapter on the UI thread or shows a server error
 * in the loader. Type 17 first loads two user lists through DeviceExtra and only then the log, so
 * the door-lock adapter can combine all three; type 18 uses the M log with TimeLineAdapterM; every
 * other type uses the plain log. The toolbar's right action sends a clear request, and OnDestroy
 * detaches the handlers.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using JalsaNor.Adapter;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;

namespace JalsaNor.Controller
{
    [Activity(Label = "TimeLineActivtiy", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TimeLineActivtiy : BaseActivity, Objects.CustomToolbar.IOnToolbarClick
    {
        /// <summary>
        /// Comes from the "deviceUid" intent extra; every request and both DB_Device lookups are
        /// keyed by it.
        /// </summary>
        private string deviceUID;

        /// <summary>
        /// Latest result of the plain log request; it is replaced each time a non-null list
        /// arrives.
        /// </summary>
        private System.Collections.Generic.List<SMDLModel> logList = null;
        /// <summary>
        /// Latest result of the M log request, which is sent only for type 18.
        /// </summary>
        private System.Collections.Generic.List<SMDLMModel> logMList = null;
        private RecyclerView rvTimeline;
        private LinearLayout llToolbar, llLoader;
        private Objects.CustomToolbar toolbar;
        /// <summary>
        /// FillRecyclerView creates only one of adapter and adapterM, depending on device type; the
        /// other stays null.
        /// </summary>
        private TimeLineAdapter adapter;
        private TimeLineAdapterM adapterM;
        private Objects.CustomLoader loader;
        private Button btn1;
        /// <summary>
        /// These door-lock user lists are filled by the type 17 DeviceExtra chain. They start
        /// empty, and a null parse result is replaced with an empty list, so UpdateListForDoorLock
        /// always receives lists rather than null.
        /// </summary>
        private System.Collections.Generic.List<AccessControlScheduleUsersModel> scheduleUsers = new System.Collections.Generic.List<AccessControlScheduleUsersModel>();
        private System.Collections.Generic.List<AccessControlLockUsersModel> lockUsers = new System.Collections.Generic.List<AccessControlLockUsersModel>();

        int counter = 0;
        /// <summary>
        /// Both FillRecyclerView and the handlers branch on this record's F_DeviceType, so it must
        /// be set before either of them runs.
        /// </summary>
        T_Device deviceInfo;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Intent
            deviceUID = Intent.GetStringExtra("deviceUid");

            SetContentView(Resource.Layout.activity_timeline);

            // Events
            APIClient.Instance.ServerSmartDeviceLogListEvent += Instance_ServerSmartDeviceLogListEvent;
            // The handlers are attached to the shared APIClient before any request is sent further
            // down, so a quick response cannot be missed.
            APIClient.Instance.ServerSmartDeviceLogMListEvent += Instance_ServerSmartDeviceLogMListEvent;

            // Built before FindView, which adds it to llToolbar. Its right-hand text becomes the
            // clear action handled in rightIconClicked.
            toolbar = new Objects.CustomToolbar(this, this, NordaDor.toolbarType.back_save, false, false, DB_Device.DeviceInfo(deviceUID).F_DeviceName);
            toolbar.SetRightText(Resources.GetString(Resource.String.clear_str));

            //loader
            loader = new Objects.CustomLoader(this);
            // The loader stays visible until a handler hides it or replaces it with an error.
            loader.ShowLoader();

            // Method Call

            FindView();

            TypefaceUtil util = new TypefaceUtil(this);
            util.setFontTest(false);

            // Must be assigned before FillRecyclerView, which reads F_DeviceType.
            deviceInfo = DB_Device.DeviceInfo(deviceUID);

            FillRecyclerView();

            // The requests start on a background thread, so the handlers route every view change
            // through RunOnUiThread.
            new System.Threading.Thread(() =>
            {
                // Type 17 attaches the extra handler only here and starts a chain:
                // load_custom_list, then load_custom_schedule_list, then ListSmartDeviceLog, with
                // each request sent from the previous response's handler. For example, type 18
                // goes straight to the M log and type 5 straight to the plain log.
                if (deviceInfo.F_DeviceType == 17)
                {
                    APIClient.Instance.ServerDeviceExtraItemEvent += Instance_ServerDeviceExtraItemEvent;
                    // Action List

                    APIClient.Instance.DeviceExtra(HomeActivity.mobile, deviceUID, false, (int)MelsaLix.NordaDor.ServerSmartDeviceExtra.load_custom_list, "");
                }
                else if (deviceInfo.F_DeviceType == 18)
                {
                    APIClient.Instance.ListSmartDeviceLogM(HomeActivity.mobile, deviceUID);
                }
                else
                {
                    APIClient.Instance.ListSmartDeviceLog(HomeActivity.mobile, deviceUID);
                }

            }).Start();


        }

        /// <summary>
        /// Handles both steps of the type 17 chain, telling them apart by e.ExtraID; any other
        /// ExtraID is ignored. Fail and Not_Connected_To_Server show a server error, and the next
        /// request in the chain is not sent.
        /// </summary>
        private void Instance_ServerDeviceExtraItemEvent(object source, ServerSmartDeviceExtraResponseEvent e)
        {
            ServerMessageModel info = e.GetInfo();
      if(e.ExtraID == (int)MelsaLix.NordaDor.ServerSmartDeviceExtra.load_custom_list)
            {
                switch (info.ResponseCode)
                {
                    case ServerMessageModel.ServerResponseCode.Success:
                        if (e.ActionType == ServerSmartDeviceExtraResponseEvent.ExtraActionType.Load)
                        {
                            try
                            {
                                lockUsers = new System.Collections.Generic.List<AccessControlLockUsersModel>();
                                // The response Description carries the JSON list. The schedule
                                // request is sent only after this parse, so lockUsers is already
                                // set by the time the log arrives.
                                lockUsers = JsonConvert.DeserializeObject<System.Collections.Generic.List<AccessControlLockUsersModel>>(info.Description);
                                if (lockUsers == null)
                                {
                                    lockUsers = new System.Collections.Generic.List<AccessControlLockUsersModel>();
                                }
                                APIClient.Instance.DeviceExtra(HomeActivity.mobile, deviceUID, false, (int)MelsaLix.NordaDor.ServerSmartDeviceExtra.load_custom_schedule_list, "");

                            }
                            catch (System.Exception e1) { }
                        }
                        break;
                    case ServerMessageModel.ServerResponseCode.Fail:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Not_Connected_To_Server:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    default:
                        break;
                }
            }
            else if (e.ExtraID == (int)MelsaLix.NordaDor.ServerSmartDeviceExtra.load_custom_schedule_list)
            {
                switch (info.ResponseCode)
                {
                    case ServerMessageModel.ServerResponseCode.Success:
                        // Only load responses are parsed. A Description equal to the update
                        // acknowledgment text is skipped, and in that case no log request follows.
                        if (e.ActionType == ServerSmartDeviceExtraResponseEvent.ExtraActionType.Load && info.Description != "Extra updated successfully")
                        {
                            try
                            {
                                scheduleUsers = new System.Collections.Generic.List<AccessControlScheduleUsersModel>();
                                scheduleUsers = JsonConvert.DeserializeObject<System.Collections.Generic.List<AccessControlScheduleUsersModel>>(info.Description);
                                if (scheduleUsers == null)
                                {
                                    scheduleUsers = new System.Collections.Generic.List<AccessControlScheduleUsersModel>();
                                }
                                // The log is requested only after both user lists are in place,
                                // because the log handler passes them to UpdateListForDoorLock.
                                APIClient.Instance.ListSmartDeviceLog(HomeActivity.mobile, deviceUID);

                            }
                            catch (System.Exception e1) { }
                        }
                        break;
                    case ServerMessageModel.ServerResponseCode.Fail:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Not_Connected_To_Server:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Handles the plain log result. With Success, a non-null list replaces the adapter
        /// contents, while a null list counts as an empty log and clears the adapter. Fail and
        /// Not_Connected_To_Server show a server error in either case.
        /// </summary>
        private void Instance_ServerSmartDeviceLogListEvent(object source, ServerSmartDeviceLogListResponseEvent e)
        {

            if (e.GetLogList() != null)
            {
                logList = e.GetLogList();

                // Update List
                switch (e.GetInfo().ResponseCode)
                {
                    case ServerMessageModel.ServerResponseCode.Success:
                        RunOnUiThread(() =>
                        {
                            bool itemExist = false;
                            // A list with a Count of 0 hides the RecyclerView.
                            if (logList.Count > 0)
                            {
                                itemExist = true;
                            }
                            if (!itemExist)
                                rvTimeline.Visibility = ViewStates.Gone;
                            loader.HideLoaderOrError();
                            
                            // Type 17 entries are shown together with the two user lists loaded
                            // earlier in the chain; other types use the log list alone.
                            if (deviceInfo.F_DeviceType != 17)
                            {
                                adapter.UpdateList(logList);
                            }
                            else
                            {
                                adapter.UpdateListForDoorLock(logList, scheduleUsers, lockUsers);

                            }
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Fail:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Not_Connected_To_Server:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // When no list came back, the RecyclerView is hidden for every response code,
                // before the code is examined.
                RunOnUiThread(() =>
                {
                    rvTimeline.Visibility = ViewStates.Gone;
                });
                switch (e.GetInfo().ResponseCode)
                {
                    case ServerMessageModel.ServerResponseCode.Success:
                        // Update and Display Msg
                        RunOnUiThread(() =>
                        {
                            loader.HideLoaderOrError();
                            // logList may still be null if no list has arrived yet, so it is
                            // created before being cleared and handed to the adapter.
                            if (logList == null)
                                logList = new System.Collections.Generic.List<SMDLModel>();
                            logList.Clear();
                            // adapter is null when the device is type 18, which is why the call is
                            // null-conditional.
                            adapter?.ClearList(logList);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Fail:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Not_Connected_To_Server:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    default:
                        break;
                }
            }


        }

        /// <summary>
        /// Follows the same branches as the plain log handler, but for the M log and adapterM.
        /// </summary>
        private void Instance_ServerSmartDeviceLogMListEvent(object source, ServerSmartDeviceLogMListResponseEvent e)
        {

            if (e.GetLogList() != null)
            {
                logMList = e.GetLogList();

                // Update List
                switch (e.GetInfo().ResponseCode)
                {
                    case ServerMessageModel.ServerResponseCode.Success:
                        RunOnUiThread(() =>
                        {
                            bool itemExist = false;
                            if (logMList.Count > 0)
                            {
                                itemExist = true;
                            }
                            if (!itemExist)
                                rvTimeline.Visibility = ViewStates.Gone;
                            loader.HideLoaderOrError();
                         
                            if (deviceInfo.F_DeviceType != 17)
                            {
                                adapterM.UpdateList(logMList);
                            }
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Fail:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Not_Connected_To_Server:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    default:
                        break;
                }
            }
            else
            {
                RunOnUiThread(() =>
                {
                    rvTimeline.Visibility = ViewStates.Gone;
                });
                switch (e.GetInfo().ResponseCode)
                {
                    case ServerMessageModel.ServerResponseCode.Success:
                        // Update and Display Msg
                        RunOnUiThread(() =>
                        {
                            loader.HideLoaderOrError();
                            if (logMList == null)
                                logMList = new System.Collections.Generic.List<SMDLMModel>();
                            logMList.Clear();
                            adapterM.ClearList(logMList);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Fail:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Not_Connected_To_Server:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                    default:
                        break;
                }
            }


        }
        /// <summary>
        /// Chooses TimeLineAdapterM for type 18 and TimeLineAdapter for every other type, 17
        /// included. It needs rvTimeline from FindView and deviceInfo to be set first.
        /// </summary>
        private void FillRecyclerView()
        {
            if (deviceInfo.F_DeviceType != 18)
            {
                adapter = new TimeLineAdapter(this);
                LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                rvTimeline.SetLayoutManager(layoutManager);
                rvTimeline.SetAdapter(adapter);
            }
            else
            {
                adapterM = new TimeLineAdapterM(this);
                LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                rvTimeline.SetLayoutManager(layoutManager);
                rvTimeline.SetAdapter(adapterM);
            }



        }

        /// <summary>
        /// Looks up the views and inserts the already constructed toolbar and loader into their
        /// containers.
        /// </summary>
        private void FindView()
        {
            rvTimeline = FindViewById<RecyclerView>(Resource.Id.rvTimeLine);

            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            llToolbar.AddView(toolbar);
            llLoader.AddView(loader);
        }

        private void Btn1_Click(object sender, System.EventArgs e)
        {
            loader.ShowLoader();
            APIClient.Instance.ClearSmartDeviceLog(HomeActivity.mobile, deviceUID);
        }

        /// <summary>
        /// The left toolbar icon closes the activity.
        /// </summary>
        public void leftIconClicked()
        {
            Finish();
        }

        /// <summary>
        /// The right toolbar text is "clear". The list handler then receives the result and empties
        /// the list; a touch panel (type 18) clears the log it lists, the M log.
        /// </summary>
        public void rightIconClicked()
        {

            loader.ShowLoader();
            if (deviceInfo.F_DeviceType == 18)
                APIClient.Instance.ClearSmartDeviceLogM(HomeActivity.mobile, deviceUID);
            else
                APIClient.Instance.ClearSmartDeviceLog(HomeActivity.mobile, deviceUID);

        }

        /// <summary>
        /// Detaches all three handlers from the APIClient singleton so it no longer calls into this
        /// activity after it is destroyed. Removing the extra handler has no effect for types that
        /// never attached it.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            APIClient.Instance.ServerSmartDeviceLogListEvent -= Instance_ServerSmartDeviceLogListEvent;
            APIClient.Instance.ServerDeviceExtraItemEvent -= Instance_ServerDeviceExtraItemEvent;
            APIClient.Instance.ServerSmartDeviceLogMListEvent -= Instance_ServerSmartDeviceLogMListEvent;
        }

        public void rightIcon2Clicked()
        {

        }
    }
}
