/*
 * Loads and shows the schedule users stored for one lock, and lets the user delete one entry or
 * open the add screen. OnStart subscribes to two APIClient events, shows the loader and, after a
 * one-second pause on a worker thread, requests the device's share list. A successful share-list
 * reply starts two DeviceExtra loads: the Schedule extra is deserialized, sorted by PassowrdId and
 * bound to the RecyclerView, and the ScheduleSynced extra sets the sync banner. A confirmed delete
 * filters and renumbers the list, stores it back as extras, sends it through UAPClient and then
 * reloads through the same share-list path, while OnStop removes both handlers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Content.PM;

using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.OperatingModel;

using JalsaNor.Adapter;
using JalsaNor.Helpers;
using JalsaNor.Controller.Base;
using JalsaNor.Models;
using JalsaNor.Objects;
using Newtonsoft.Json;
using static JalsaNor.Helpers.NordaDor;
using static MelsaLix.Models.OperatingModel.AccessControlModel;
using static MelsaLix.ServerSmartDeviceExtraResponseEvent;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Fixed to portrait; keyboard changes are declared as handled so Android does not recreate the
    /// activity for them, and AdjustResize shrinks the layout when the soft keyboard opens.
    /// </summary>
    [Activity(Label = "LockSettingScheduleUserListActivity", WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Keyboard, ScreenOrientation = ScreenOrientation.Portrait)]
    public class LockSettingScheduleUserListActivity : BaseActivity, View.IOnClickListener, CustomToolbar.IOnToolbarClick
    {
        #region "***** Variable Declaration *****"
        /// <summary>
        /// Empty containers that FindView fills with the toolbar and loader views built in code.
        /// </summary>
        LinearLayout llToolbar;
        LinearLayout llLoader;

        CustomToolbar toolbar;
        RecyclerView rvScheduleUserList;

        /// <summary>
        /// Banner for the ScheduleSynced value; it stays hidden until a matching reply arrives.
        /// </summary>
        TextView tvSyncState;

        /// <summary>
        /// Copied from HomeActivity in OnCreate and passed with deviceUID to every APIClient
        /// request.
        /// </summary>
        public string mobile;
        public string deviceUID;
        CustomLoader loader;

        /// <summary>
        /// PassowrdId of the entry the user confirmed for deletion, read from the dialog model in
        /// OnActivityResult.
        /// </summary>
        public int deletednumber = 0;
        public bool offline = false;

        /// <summary>
        /// Null until the first Schedule load succeeds; replaced on every load and after each
        /// delete, and written from worker threads as well as read on the UI thread.
        /// </summary>
        private List<AccessControlScheduleUsersModel> ScheduleUsers;

        #endregion

        #region "***** Override Method *****"

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The toolbar and loader must exist before FindView runs, because FindView inserts
            // them into their containers.
            SetContentView(Resource.Layout.lock_setting_schedule_user_list);

            mobile = HomeActivity.mobile;
            deviceUID = Intent.GetStringExtra("DeviceUID");
            // The back_add toolbar sends its back icon to leftIconClicked and its add text to
            // rightIconClicked. Its last argument is a header string; it has none.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_add);
            loader = new CustomLoader(this);
            FindView();
            Listener();

            TypefaceUtil Typeface = new TypefaceUtil(this);
            Typeface.setFontTest(false, null);
        }

        /// <summary>
        /// Raised by APIClient off the UI thread, so every view change is posted with
        /// RunOnUiThread. Only the response code is used; the share list itself is not read here.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel Response = e.GetInfo();
            switch (Response.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Success:

                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                    });

                    // The outer thread posts ShowLoader again right after the hide above; the
                    // inner thread issues both loads, whose replies arrive in
                    // Instance_ServerDeviceExtraItemEvent.
                    new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                    {
                        RunOnUiThread(() =>
                        {
                            loader.ShowLoader();
                        });
                        new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                        {
                            // These loads pass false with an empty payload, while OnActivityResult
                            // passes true with a payload to store new values.
                            APIClient.Instance.DeviceExtra(mobile, deviceUID, false, (int)APIClient.MessageExtraType.Schedule, "");
                            APIClient.Instance.DeviceExtra(mobile, deviceUID, false, (int)APIClient.MessageExtraType.ScheduleSynced, "");
                        })).Start();
                    })).Start();

                    
                    break;
                // The same FileNotFound and Failed mapping to NoOwner and ServerError is repeated
                // in both branches of the extra handler below.
                case ServerMessageModel.ServerResponseCode.FileNotFound:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(NordaDor.ErrorType.NoOwner);
                    });
                    break;
                case ServerMessageModel.ServerResponseCode.Failed:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(NordaDor.ErrorType.ServerError);
                    });
                    break;
            }
        }

        /// <summary>
        /// The two ExtraID blocks are independent, and each reply matches at most one. Only Success
        /// replies with the Load action are acted on, and a Description equal to "Extra updated
        /// successfully" is skipped, so only other Description text is treated as stored content.
        /// </summary>
        private void Instance_ServerDeviceExtraItemEvent(object source, ServerSmartDeviceExtraResponseEvent e)
        {
            ServerMessageModel Response = e.GetInfo();
            if (e.ExtraID == (int)APIClient.MessageExtraType.Schedule)
            {
                switch (Response.ResponseCode)
                {
                    case ServerMessageModel.ServerResponseCode.Success:
                        switch (e.ActionType)
                        {
                            case ExtraActionType.Load:
                                if (Response.Description != "Extra updated successfully")
                                {
                                    try
                                    {
                                        // Description holds the stored JSON array. A JSON "null"
                                        // deserializes to null and is replaced by an empty list,
                                        // so sorting and binding still work. Any exception is
                                        // caught with no action, leaving the loader showing and
                                        // the list unchanged.
                                        ScheduleUsers = new List<AccessControlScheduleUsersModel>();
                                        ScheduleUsers = JsonConvert.DeserializeObject<List<AccessControlScheduleUsersModel>>(Response.Description);
                                        if (ScheduleUsers == null)
                                        {
                                            ScheduleUsers = new List<AccessControlScheduleUsersModel>();
                                        }
                                        // Sorting by PassowrdId makes list order match the ids,
                                        // which OnActivityResult later renumbers from 0; for
                                        // example, ids 2, 0, 1 are shown as 0, 1, 2.
                                        ScheduleUsers = ScheduleUsers.OrderBy(x => x.scheduleModel.PassowrdId).ToList();

                                        RunOnUiThread(() =>
                                        {
                                            loader.HideLoaderOrError();
                                            FillRecyclerList(ScheduleUsers);
                                        });

                                    }
                                    catch (Exception)
                                    {

                                    }

                                }
                                break;
                        }

                        break;
                    case ServerMessageModel.ServerResponseCode.FileNotFound:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.NoOwner);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Failed:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                }
            }

            if (e.ExtraID == (int)APIClient.MessageExtraType.ScheduleSynced)
            {
                switch (Response.ResponseCode)
                {
                    case ServerMessageModel.ServerResponseCode.Success:
                        switch (e.ActionType)
                        {
                            case ExtraActionType.Load:
                                if (Response.Description != "Extra updated successfully")
                                {
                                    
                                    // "Synced" shows a green banner, "Pending" a deep orange one,
                                    // and any other text hides it.
                                    if (Response.Description == "Synced" )
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            tvSyncState.Visibility = ViewStates.Visible;
                                            tvSyncState.Text = Resources.GetString(Resource.String.GENERAL_SYNCED);
                                            tvSyncState.SetBackgroundColor(Color.Argb(255, 101, 195, 102));
                                        });
                                    }
                                    else if (Response.Description == "Pending")
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            tvSyncState.Visibility = ViewStates.Visible;
                                            tvSyncState.Text = Resources.GetString(Resource.String.GENERAL_PENDING);
                                            tvSyncState.SetBackgroundColor(Color.Rgb(255, 87, 34));
                                        });
                                    }
                                    else
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            // Invisible keeps the banner's layout space, so the
                                            // list below does not shift.
                                            tvSyncState.Visibility = ViewStates.Invisible;
                                        });
                                    }
                                }
                                break;
                        }
                        break;
                    case ServerMessageModel.ServerResponseCode.FileNotFound:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.NoOwner);
                        });
                        break;
                    case ServerMessageModel.ServerResponseCode.Failed:
                        RunOnUiThread(() =>
                        {
                            loader.ShowError(NordaDor.ErrorType.ServerError);
                        });
                        break;
                }
            }
        }
        #endregion

        #region "***** Custom Method *****"

        /// <summary>
        /// A new adapter and layout manager are built on every call, so each reload replaces the
        /// whole list instead of updating rows in place.
        /// </summary>
        private void FillRecyclerList(List<AccessControlScheduleUsersModel> susers)
        {
            ScheduleUsersAdapter adapter = new ScheduleUsersAdapter(this, susers);

            LinearLayoutManager layoutManager = new LinearLayoutManager(this);
            layoutManager.Orientation = LinearLayoutManager.Vertical;
            rvScheduleUserList.SetLayoutManager(layoutManager);
            rvScheduleUserList.SetAdapter(adapter);
        }

        void Listener()
        {
        }

        /// <summary>
        /// Called from OnCreate after toolbar and loader are constructed. Views missing from
        /// lock_setting_schedule_user_list would leave these fields null.
        /// </summary>
        void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            rvScheduleUserList = FindViewById<RecyclerView>(Resource.Id.rvScheduleUserList);
            tvSyncState = FindViewById<TextView>(Resource.Id.tvSyncState);
            llToolbar.AddView(toolbar);
            llLoader.AddView(loader);
            tvSyncState.Visibility = ViewStates.Invisible;
        }

        #endregion

        #region "***** Event Method *****"
        public void OnClick(View v)
        {
        }
        #endregion

        /// <summary>
        /// Pairs with OnStart, which subscribes again, so there is one subscription while started.
        /// Replies that arrive after this point are not handled.
        /// </summary>
        protected override void OnStop()
        {
            
            base.OnStop();
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            APIClient.Instance.ServerDeviceExtraItemEvent -= Instance_ServerDeviceExtraItemEvent;
        }

        /// <summary>
        /// Runs on first start and on each return to the foreground, so the list reloads every
        /// time. The handlers are attached before the request starts, so its reply cannot arrive
        /// unhandled.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            loader.ShowLoader();
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent; ;
            APIClient.Instance.ServerDeviceExtraItemEvent += Instance_ServerDeviceExtraItemEvent; ;
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                System.Threading.Thread.Sleep(1000);
                APIClient.Instance.ListShareSmartDeviceWithUser(mobile, deviceUID);
            })).Start();

        }

        /// <summary>
        /// Acts only on an Ok result for DeleteScheduleUser. The dialog's choice is read from the
        /// DialogModel kept by DBContext, whose F_ItemID holds the id of the entry to delete.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            DialogModel popUpModel = DBContext.GetObjectKeeper<DialogModel>();
            switch ((RequestCode)requestCode)
            {
                case RequestCode.DeleteScheduleUser:
                    if (resultCode == Result.Ok)
                    {
                        deletednumber = Convert.ToInt32(popUpModel.F_ItemID);

                        RunOnUiThread(() =>
                        {
                            loader.ShowLoader();
                        });

                        new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                        {
                            // Removes every entry with that id, then renumbers the rest from 0 in
                            // their current sorted order. Example: ids 0, 1, 2, 3 with 1 deleted
                            // become 0, 2, 3 and then 0, 1, 2.
                            ScheduleUsers = ScheduleUsers.Where(x => x.scheduleModel.PassowrdId != deletednumber).ToList();

                            int changeddeviceid = 0;
                            foreach (var item in ScheduleUsers)
                            {
                                item.scheduleModel.PassowrdId = changeddeviceid;
                                changeddeviceid++;
                            }

                            // The new list is stored and the state set to "Pending" before the
                            // lock is updated, so the banner reads Pending until the update below
                            // reports success.
                            APIClient.Instance.DeviceExtra(mobile, deviceUID, true, (int)APIClient.MessageExtraType.Schedule, JsonConvert.SerializeObject(ScheduleUsers));
                            APIClient.Instance.DeviceExtra(mobile, deviceUID, true, (int)APIClient.MessageExtraType.ScheduleSynced, "Pending");

                            // Describes the whole remaining list as a DynamicPassword Add with an
                            // 8-character password length.
                            AccessControlModel accessmodel = new AccessControlModel();
                            accessmodel.deviceID = deviceUID;
                            accessmodel.typeOfSetting = TypeOfSetting.DynamicPassword;
                            accessmodel.modeOfSetting = ModeOfSetting.Add;
                            accessmodel.IsSuccess = 1;
                            accessmodel.PasswordLenght = 8;
                            accessmodel.AccessList = new List<AccessControlScheduleModel>();
                            foreach (AccessControlScheduleUsersModel a in ScheduleUsers)
                            {
                                AccessControlScheduleModel b = new AccessControlScheduleModel();
                                b = a.scheduleModel;
                                // Times are converted to UTC only after the JSON above was
                                // serialized, so the stored extra keeps the values as they were
                                // before conversion.
                                b.StartTime = b.StartTime.ToUniversalTime();
                                b.EndTime = b.EndTime.ToUniversalTime();
                                accessmodel.AccessList.Add(b);
                            }

                            // An empty list is still sent, but with IsSuccess set to 0 instead of
                            // 1.
                            if (ScheduleUsers.Count == 0)
                            {
                                accessmodel.IsSuccess = 0;
                            }

                            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                            {
                                // Only a return of 1 marks the extra "Synced"; any other value
                                // leaves it "Pending".
                                int Response = UAPClient.Instance.ReadModifyAccessControl(accessmodel);
                                if (Response == 1)
                                {
                                    APIClient.Instance.DeviceExtra(mobile, deviceUID, true, (int)APIClient.MessageExtraType.ScheduleSynced, "Synced");
                                }

                                // After a half-second pause the share list is requested again,
                                // which triggers the same reload chain as OnStart and shows the
                                // renumbered list.
                                System.Threading.Thread.Sleep(500);

                                APIClient.Instance.ListShareSmartDeviceWithUser(mobile, deviceUID);

                            })).Start();
                        })).Start();

                    }
                    break;

            }
        }
        #region "***** Delegates Method *****"
        public void leftIconClicked()
        {
            // Closes this screen and returns to the previous activity.
            Finish();
        }
        public void rightIconClicked()
        {
            // Opens the add screen with "null" JSON as ScheduleModel and the current list as
            // ScheduleList; before the first load, that list is also "null". No result is awaited;
            // the list reloads in OnStart when this screen returns.
            Intent In = null;
            In = new Intent(this, typeof(LockSettingScheduleAddEditActivity));
            In.PutExtra("DeviceUID", deviceUID);
            In.PutExtra("ScheduleModel", JsonConvert.SerializeObject(null));
            In.PutExtra("ScheduleList", JsonConvert.SerializeObject(ScheduleUsers));
            StartActivity(In);
        }
        public void rightIcon2Clicked()
        {
        }



        #endregion
    }
}
