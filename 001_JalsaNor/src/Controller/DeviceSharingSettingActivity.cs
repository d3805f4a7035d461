/*
 * Lists the users a device is shared with and lets the owner share it with another mobile number.
 * Event handlers are attached in OnStart and removed in OnStop, and each OnStart requests the
 * share list again. A successful share also requests the list again, so the RecyclerView is
 * rebuilt. The number typed by the user is rewritten into one local form before it is sent. A
 * confirmed delete result from a dialog sends the share call with its last argument set to true.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models;
using MelsaLix.Models.APIModel;
using JalsaNor.Adapter;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Models;
using JalsaNor.Objects;
using static Android.Views.View;
using static JalsaNor.Helpers.NordaDor;
using static JalsaNor.Objects.CustomToolbar;

namespace JalsaNor.Controller
{
    /// <summary>
    /// StateHidden keeps the soft keyboard closed when the screen opens, even though etMobile can
    /// take focus.
    /// </summary>
    [Activity(Label = "DeviceSharingSettingActivity", ConfigurationChanges = ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DeviceSharingSettingActivity : BaseActivity, IOnClickListener, ITextWatcher, IOnToolbarClick
    {
        LinearLayout llToolbar;
        LinearLayout llRemove;
        LinearLayout llLoader;
        CustomToolbar toolbar;
        EditText etMobile;
        Button btnDone;
        RecyclerView rvSharingList;
        TextView tvError;
        TextView tvSharingTitle;
        /// <summary>
        /// The current user's number, taken from HomeActivity.mobile. It is the first argument of
        /// every share and list call.
        /// </summary>
        string mobile;
        string deviceUID;
        /// <summary>
        /// The normalized form of etMobile's text. It is written on the background thread in
        /// OnClick just before sending.
        /// </summary>
        string FinalPhoneNumber = "";
        CustomLoader loader;
        CloseKeyboard closeKeyboard;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.device_sharing_activity);

            closeKeyboard = new CloseKeyboard(this);
            // Tapping inside llDeviceSharingParent goes through CloseKeyboard's setup.
            closeKeyboard.setupUI(FindViewById<LinearLayout>(Resource.Id.llDeviceSharingParent));
            mobile = HomeActivity.mobile;
            deviceUID = Intent.GetStringExtra("DeviceUID");
            // The toolbar is built in code, and FindView then adds it to llToolbar, so this must
            // come before FindView.
            toolbar = new CustomToolbar(this, this, toolbarType.back, Resource.String.BK_KBShare_Title);

            loader = new CustomLoader(this);
            FindView();
            Listener();
			var typeface = new Helpers.TypefaceUtil(this);
			typeface.setFontTest(false, null);
        }

        /// <summary>
        /// On Success the list is shown and the title is hidden when the list is empty.
        /// UserNotExist and Error swap the loader for the NoOwner or ServerError screen.
        /// </summary>
        void Instance_ServerSmartDeviceShareListEvent(object source, ServerSmartDeviceShareListResponseEvent e)
        {

            var info = e.GetInfo();
            switch (info.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Success:
                    {
                        var sharedList = e.GetUserList();
                        RunOnUiThread(() =>
                        {
                            if (sharedList.Count == 0)
                                tvSharingTitle.Visibility = ViewStates.Invisible;
                            else
                                tvSharingTitle.Visibility = ViewStates.Visible;

                            // A new adapter and layout manager are created for each response, so
                            // every refresh replaces the whole list.
                            FillRecyclerList(sharedList);
                            loader.HideLoaderOrError();
                        });
                    }
                    break;


                case ServerMessageModel.ServerResponseCode.UserNotExist:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(ErrorType.NoOwner);

                    });
                    break;



                case ServerMessageModel.ServerResponseCode.Error:

                    RunOnUiThread(() =>
                    {
                        loader.ShowError(ErrorType.ServerError);

                    });
                    break;
            }
        }

        /// <summary>
        /// Handles the answer to both sharing and deletion. Success clears the error text and asks
        /// for the list again, and that second answer hides the loader.
        /// </summary>
        void Instance_ServerSmartDeviceShareEvent(object source, ServerResponseEvent e)
        {
            var info = e.GetInfo();
            switch (info.ResponseCode)
            {

                case ServerMessageModel.ServerResponseCode.Success:
                    {
                        RunOnUiThread(() =>
                        {
                            tvError.Visibility = ViewStates.Invisible;
                        });
                        
                        APIClient.Instance.ListShareSmartDeviceWithUser(mobile, deviceUID);

                    }
                    break;


                case ServerMessageModel.ServerResponseCode.UserNotExist:

                    RunOnUiThread(() =>
                    {
                        tvError.Visibility = ViewStates.Visible;
                        
                        // Description is compared to exact server strings. Any other text leaves
                        // tvError visible with whatever text it held before.
                        if (info.Description == "User is not exist")
                        {
                            tvError.Text = Resources.GetString(Resource.String.BK_SharingDevice_Error5);
                        }
                        else if (info.Description == "Your are not owner of the device")
                        {
                            tvError.Text = Resources.GetString(Resource.String.BK_SharingDevice_Error2);
                        }
                        else if (info.Description == "Error in sharing device")
                        {
                            tvError.Text = Resources.GetString(Resource.String.BK_SharingDevice_Error);
                        }
                        
                        // Only the UserNotExist branch hides the loader here. The Error branch
                        // replaces it with the ServerError screen.
                        loader.HideLoaderOrError();
                       
                    });

                    break;


                case ServerMessageModel.ServerResponseCode.Error:

                    RunOnUiThread(() =>
                    {
                        loader.ShowError(ErrorType.ServerError);

                    });
                    break;
            }


        }

        void FillRecyclerList(List<SMDSModel> sharedList)
        {
            var deviceShareAdapter = new DeviceShareAdapter(this, sharedList);

            // The list is laid out vertically and not reversed.
            LinearLayoutManager horizontalLayout = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            rvSharingList.SetLayoutManager(horizontalLayout);
            rvSharingList.SetAdapter(deviceShareAdapter);
        }

        void Listener()
        {
            btnDone.SetOnClickListener(this);
            etMobile.AddTextChangedListener(this);
            llRemove.SetOnClickListener(this);
        }

        void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llRemove = FindViewById<LinearLayout>(Resource.Id.llRemove);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            etMobile = FindViewById<EditText>(Resource.Id.etMobile);
            btnDone = FindViewById<Button>(Resource.Id.btnDone);
            rvSharingList = FindViewById<RecyclerView>(Resource.Id.rvSharingList);
            tvError = FindViewById<TextView>(Resource.Id.tvError);
            tvSharingTitle = FindViewById<TextView>(Resource.Id.tvSharingTitle);
            llToolbar.AddView(toolbar);

            llLoader.AddView(loader);
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnDone:

                    // Work runs off the UI thread, so showing the loader is posted back with
                    // RunOnUiThread.
                    new Java.Lang.Thread(new Action(() =>
                    {

                        RunOnUiThread(() =>
                        {
                            loader.ShowLoader();
                        });

                        FinalPhoneNumber = etMobile.Text;


                        // This exact 11-digit string is sent as typed. Text matching none of the
                        // cases below is also sent unchanged, apart from Trim.
                        if (etMobile.Text == "11111111111")
                        {
                            FinalPhoneNumber = etMobile.Text;
                        }
                        else if (etMobile.Text.StartsWith("+989") && etMobile.Text.Length == 13)
                        {
                            FinalPhoneNumber = "0" + etMobile.Text.Substring(3);
                        }
                        else if (etMobile.Text.StartsWith("+9809") && etMobile.Text.Length == 14)
                        {
                            FinalPhoneNumber = etMobile.Text.Substring(3);
                        }
                        else if (etMobile.Text.StartsWith("00989") && etMobile.Text.Length == 14)
                        {
                            FinalPhoneNumber = "0" + etMobile.Text.Substring(4);
                        }
                        else if (etMobile.Text.StartsWith("009809") && etMobile.Text.Length == 15)
                        {
                            FinalPhoneNumber = etMobile.Text.Substring(4);
                        }
                        else if (etMobile.Text.StartsWith("+"))
                        {
                            FinalPhoneNumber = etMobile.Text.Replace("+", "00");
                        }

                        // The result arrives through ServerSmartDeviceShareEvent. The last
                        // argument is false here and true in the delete path.
                        APIClient.Instance.ShareSmartDeviceWithUser(mobile, FinalPhoneNumber.Trim(), deviceUID, false);

                    })).Start();


                    break;

                case Resource.Id.llRemove:
                    etMobile.Text = "";
                    break;


            }
        }

        /// <summary>
        /// The clear button shows whenever the trimmed text is not empty. Done is enabled only when
        /// the trimmed text has at least 11 characters, so "0912345678" (10) keeps it disabled.
        /// </summary>
        public void AfterTextChanged(IEditable s)
        {

            if (!string.IsNullOrEmpty(etMobile.Text.Trim()) || !string.IsNullOrWhiteSpace(etMobile.Text.Trim()))
            {
                llRemove.Visibility = ViewStates.Visible;
            }
            else
            {
                llRemove.Visibility = ViewStates.Invisible;
            }


            if (etMobile.Text.Trim().Length >= 11)
            {
                btnDone.Enabled = true;
            }
            else
            {
                btnDone.Enabled = false;

            }



        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {

        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {

        }

        /// <summary>
        /// Paired with OnStart, so the handlers exist only while the activity is visible.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            APIClient.Instance.ServerSmartDeviceShareEvent -= Instance_ServerSmartDeviceShareEvent;
        }

        /// <summary>
        /// Also runs when returning from a dialog, so the list is fetched again each time.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            loader.ShowLoader();
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            APIClient.Instance.ServerSmartDeviceShareEvent += Instance_ServerSmartDeviceShareEvent;

            APIClient.Instance.ListShareSmartDeviceWithUser(mobile, deviceUID);
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The keeper is read before the request code is checked. Its F_ItemID is used as the
            // number to act on when the delete is confirmed.
            DialogModel ReceivedModel = DBContext.GetObjectKeeper<DialogModel>();

            switch ((RequestCode)requestCode)
            {
                case RequestCode.DeviceSharing_DeleteDevice:

                    if (resultCode == Result.Ok)
                    {
                        // Same call as sharing, but with true as the last argument. The Success
                        // answer then refreshes the list.
                        APIClient.Instance.ShareSmartDeviceWithUser(mobile, ReceivedModel.F_ItemID, deviceUID, true);
                    }
                    break;


            }
        }


        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {
        }

        public void rightIcon2Clicked()
        {
        }
    }
}
