/*
 * Shows and edits the list of lock users (a numeric code with a name) stored for one device, using
 * the singleton APIClient and its events. OnStart shows the loader, subscribes both handlers and
 * asks for the device's share list. A successful share-list response triggers DeviceExtra with
 * false and an empty payload. The reply is parsed from JSON into LockUsers and shown in the
 * RecyclerView. Adding through the Done button and deleting through the dialog result both change
 * LockUsers locally, then send the whole list with DeviceExtra(true, ...). The acknowledgement of
 * that write triggers the false call again, and OnStop removes both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using JalsaNor.Adapter;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.OperatingModel;

namespace JalsaNor.Controller
{
    [Activity(Label = "LockSettingUserLockActivity", ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden, ScreenOrientation	= Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class LockSettingUserLockActivity : BaseActivity, Android.Views.View.IOnClickListener, ITextWatcher, CustomToolbar.IOnToolbarClick
    {
        LinearLayout llToolbar, llLoader;
        CustomToolbar toolbar;
        CustomLoader loader;
        EditText etName, etCode;
        Button btnDone;
        RecyclerView rvLockUsersList;
        TextView tvError, tvUserLocksTitle;

        /// <summary>
        /// mobile comes from HomeActivity's static field and deviceUID from the "DeviceUID" intent
        /// extra; both are passed on every APIClient call made here.
        /// </summary>
        string mobile, deviceUID;

        CloseKeyboard closeKeyboard;

        /// <summary>
        /// The toolbar and loader are created before FindView because FindView adds them to their
        /// container layouts, and Listener runs after FindView because it needs the found views.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.lock_settings_user_lock_layout);

            closeKeyboard = new CloseKeyboard(this);
            // Attaching to the root layout lets taps outside the edit fields close the soft
            // keyboard.
            closeKeyboard.setupUI(FindViewById<LinearLayout>(Resource.Id.llRoot));

            mobile = HomeActivity.mobile;
            deviceUID = this.Intent.GetStringExtra("DeviceUID");

            toolbar = new CustomToolbar(this, this, Helpers.NordaDor.toolbarType.back, Resource.String.user_lock);
            loader = new CustomLoader(this);

            FindView();
            Listener();
            TypefaceUtil fontUtil = new TypefaceUtil(this);
            fontUtil.setFontTest(false, null);
        }

        /// <summary>
        /// APIClient raises this event, so every view change is posted through RunOnUiThread;
        /// response codes other than these three leave the loader as it is.
        /// </summary>
        private void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {
            ServerMessageModel info = e.GetInfo();
            switch (info.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Success:
                    List<SMDSModel> responseUsers = e.GetUserList();
                    // The title is shown and the loader hidden first, then the loader is shown
                    // again while the device's extra data is requested on a background thread.
                    RunOnUiThread(() => {
                        tvUserLocksTitle.Visibility = ViewStates.Visible;
                        loader.HideLoaderOrError();
                    });
                    new Thread(() =>
                    {
                        RunOnUiThread(() => 
                        {
                            loader.ShowLoader();
                        });
                        APIClient.Instance.DeviceExtra(mobile, deviceUID, false, 10, "");
                    }).Start();
                    break;
                case ServerMessageModel.ServerResponseCode.NoOwnerSubUser:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(Helpers.NordaDor.ErrorType.NoOwner);
                    });
                    break;
                case ServerMessageModel.ServerResponseCode.ServerError:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(Helpers.NordaDor.ErrorType.ServerError);
                    });
                    break;
            }
        }


        /// <summary>
        /// Read a list of user and code from server
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        List<AccessControlLockUsersModel> LockUsers;
        /// <summary>
        /// Handles both kinds of extra response: a JSON list of users, or the plain acknowledgement
        /// text after a write.
        /// </summary>
        private void Instance_ServerDeviceExtraItemEvent(object source, ServerSmartDeviceExtraResponseEvent e)
        {
            ServerMessageModel message = e.GetInfo();
            switch (message.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Success:
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                    });
                    // The exact acknowledgement text is the only thing that tells a write reply
                    // from a read reply; any other description is treated as the user list.
                    if (message.Description != "Extra updated successfully")
                    {
                        try
                        {
                            List<AccessControlLockUsersModel> users = JsonConvert.DeserializeObject<List<AccessControlLockUsersModel>>(message.Description);
                            // A description of "null" deserializes to null, so an empty list is
                            // used to keep LockUsers non-null for OnClick and the adapter.
                            if (users == null)
                                users = new List<AccessControlLockUsersModel>();
                            // Sorting by ID shows codes in ascending order, for example IDs 9, 2,
                            // 5 are listed as 2, 5, 9.
                            LockUsers = users.OrderBy(x => x.ID).ToList();
                            RunOnUiThread(() =>
                            {
                                FillRecyclerList(LockUsers);
                            });
                        }
                        catch(Exception)
                        {
                            RunOnUiThread(() =>
                            {
                                loader.ShowError(Helpers.NordaDor.ErrorType.ServerError);
                            });
                        }
                    }
                    else
                    {
                        // After a successful write the list is read back, so the screen shows what
                        // the server now holds.
                        RunOnUiThread(() =>
                        {
                            loader.ShowLoader();
                        });
                        new Thread(() =>
                        {
                            APIClient.Instance.DeviceExtra(mobile, deviceUID, false, 10, "");
                        }).Start();
                    }
                    break;
                case ServerMessageModel.ServerResponseCode.NoOwnerSubUser:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(Helpers.NordaDor.ErrorType.NoOwner);
                    });
                    break;
                case ServerMessageModel.ServerResponseCode.ServerError:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(Helpers.NordaDor.ErrorType.ServerError);
                    });
                    break;
            }
        }

        /// <summary>
        /// Builds a new adapter and layout manager on every call, replacing the previous list;
        /// callers run it on the UI thread.
        /// </summary>
        private void FillRecyclerList(List<AccessControlLockUsersModel> lusers)
        {
            LockUserAdapter adapter = new LockUserAdapter(this, lusers);
            LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            rvLockUsersList.SetLayoutManager(layoutManager);
            rvLockUsersList.SetAdapter(adapter);
        }

        /// <summary>
        /// One TextWatcher instance (this activity) serves both edit fields.
        /// </summary>
        private void Listener()
        {
            btnDone.SetOnClickListener(this);
            etName.AddTextChangedListener(this);
            etCode.AddTextChangedListener(this);
        }

        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            etName = FindViewById<EditText>(Resource.Id.etName);
            etCode = FindViewById<EditText>(Resource.Id.etPassword);
            btnDone = FindViewById<Button>(Resource.Id.btnDone);
            rvLockUsersList = FindViewById<RecyclerView>(Resource.Id.rvUserList);
            tvError = FindViewById<TextView>(Resource.Id.tvError);
            tvUserLocksTitle = FindViewById<TextView>(Resource.Id.tvUserLocksTitle);
            llToolbar.AddView(toolbar);
            llLoader.AddView(loader);
        }

        /// <summary>
        /// The Done work runs on a background thread, and only view changes are posted back to the
        /// UI thread.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnDone:
                    new Java.Lang.Thread(() =>
                    {
                        try
                        {
                            // A code is accepted only from 1 to 300 with a name of at least two
                            // characters; for example, code "15" with name "Al" passes.
                            // Non-numeric or empty code text makes Convert.ToInt32 throw, and the
                            // outer catch then ends the click silently.
                            if (Convert.ToInt32(etCode.Text) > 0 && Convert.ToInt32(etCode.Text) <= 300 && etName.Text.Length > 1)
                            {
                                // A code already in LockUsers is rejected; for example, adding 15
                                // when an entry with ID 15 exists shows the duplicate-code error.
                                AccessControlLockUsersModel lockuser = LockUsers.Where(x => x.ID == Convert.ToInt32(etCode.Text)).SingleOrDefault();
                                if (lockuser == null)
                                {
                                    // The user is added to the local list first, and then the
                                    // entire list is serialized and sent, so the server copy is
                                    // replaced as a whole.
                                    LockUsers.Add(new AccessControlLockUsersModel { ID = Convert.ToInt32(etCode.Text), Name = etName.Text });
                                    RunOnUiThread(() =>
                                    {
                                        loader.ShowLoader();
                                    });
                                    new Thread(() =>
                                    {
                                        APIClient.Instance.DeviceExtra(mobile, deviceUID, true, 10, JsonConvert.SerializeObject(LockUsers));
                                    }).Start();
                                }
                                else
                                {
                                    RunOnUiThread(() =>
                                    {
                                        tvError.Visibility = ViewStates.Visible;
                                        tvError.Text = Resources.GetString(Resource.String.add_user_code_error);
                                        // The error text stays visible for two seconds and is then
                                        // hidden from the UI thread; the inner catch ignores a
                                        // failure to hide it.
                                        new Thread(() =>
                                        {
                                            Thread.Sleep(2000);
                                            RunOnUiThread(() =>
                                            {
                                                try
                                                {
                                                    tvError.Visibility = ViewStates.Invisible;
                                                }
                                                catch(Exception)
                                                {
                                                }
                                            });
                                        }).Start();
                                    });
                                }
                            }
                            else
                            {
                                // Shown when the code is out of range or the name is too short.
                                RunOnUiThread(() =>
                                {
                                    tvError.Visibility = ViewStates.Visible;
                                    tvError.Text = Resources.GetString(Resource.String.add_user_code_error_2);
                                    new Thread(() =>
                                    {
                                        Thread.Sleep(2000);
                                        RunOnUiThread(() =>
                                        {
                                            try
                                            {
                                                tvError.Visibility = ViewStates.Invisible;
                                            }
                                            catch(Exception)
                                            {
                                            }
                                        });
                                    }).Start();
                                });
                            }
                        }
                        catch(Exception)
                        {
                        }
                    }).Start();
                    break;
            }
        }


        /// <summary>
        /// Both fields report here, but only the code is checked: 0 or anything above 300 becomes
        /// "1", and text that cannot be converted, such as "abc" or a number too large for int,
        /// also becomes "1". For example, "301" turns into "1". Setting the text fires this method
        /// again, but "1" is valid, so it stops there. Empty text is left alone so the field can be
        /// cleared. Negative values pass here and are refused by OnClick's check for a value above
        /// 0.
        /// </summary>
        public void AfterTextChanged(IEditable s)
        {
            try
            {
                if (!string.IsNullOrEmpty(etCode.Text.Trim()) || !string.IsNullOrWhiteSpace(etCode.Text.Trim()))
                    if (Convert.ToInt32(etCode.Text) > 300 || Convert.ToInt32(etCode.Text) == 0)
                        etCode.Text = "1";
            }
            catch(Exception)
            {
                etCode.Text = "1";
            }
        }
        
        /// <summary>
        /// Required by ITextWatcher; only AfterTextChanged does any work.
        /// </summary>
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            
        }


        /// <summary>
        /// APIClient is a shared instance, so the handlers are removed here to stop a stopped
        /// activity from reacting to later responses.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            MelsaLix.APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            APIClient.Instance.ServerDeviceExtraItemEvent -= Instance_ServerDeviceExtraItemEvent;
        }

        /// <summary>
        /// Handlers are subscribed before the request is sent so the response is not missed; each
        /// return to the screen loads the list again.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            loader.ShowLoader();
            MelsaLix.APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            APIClient.Instance.ServerDeviceExtraItemEvent += Instance_ServerDeviceExtraItemEvent;
            MelsaLix.APIClient.Instance.ListShareSmartDeviceWithUser(mobile, deviceUID);
        }

        /// <summary>
        /// Get value from popup (keyboard or acceptation)
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="resultCode"></param>
        /// <param name="data"></param>
        public int deletednumber;

        /// <summary>
        /// The delete dialog leaves its choice in the DialogModel kept by DBContext; only an Ok
        /// result for DeleteLockUser acts, and any other result is ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            DialogModel dialogModel = DBContext.GetObjectKeeper<DialogModel>();
            Helpers.NordaDor.RequestCode item = (Helpers.NordaDor.RequestCode)requestCode;
            switch (item)
            {
                case Helpers.NordaDor.RequestCode.DeleteLockUser:
                    if (resultCode == Result.Ok)
                    {
                        deletednumber = Convert.ToInt32(dialogModel.F_ItemID);

                        RunOnUiThread(() => 
                        {
                            loader.ShowLoader();
                        });
                        new Thread(() =>
                        {
                            // Every entry with that ID is removed and the rest is sent; for
                            // example, list 2, 5, 9 with 5 deleted sends [2, 9], and the
                            // acknowledgement then triggers a fresh read.
                            LockUsers = LockUsers.Where(x => x.ID != deletednumber).ToList();
                            APIClient.Instance.DeviceExtra(mobile, deviceUID, true, 10, JsonConvert.SerializeObject(LockUsers));
                        }).Start();
                    }
                    break;
            }
        }

        /// <summary>
        /// The toolbar's back icon closes the activity, after which OnStop removes the event
        /// handlers.
        /// </summary>
        public void leftIconClicked()
        {
            Finish();
        }

        /// <summary>
        /// The toolbar's right icons have no action on this screen.
        /// </summary>
        public void rightIconClicked()
        {
            
        }

        public void rightIcon2Clicked()
        {
            
        }
    }
}
