/*
 * Menu screen for a lock device identified by the "DeviceUID" extra, with a toolbar titled by its
 * F_DeviceName and two rows leading to lock users and scheduled users, both given the device's
 * UID. Each time the screen starts, it shows a loader, subscribes to the share-list response event
 * and asks APIClient for the share list of HomeActivity.mobile and this UID. The handler hides the
 * loader on a normal response or shows an error. OnStop removes the subscription, so responses
 * arriving while the screen is stopped are not handled here.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Objects;
using static JalsaNor.Objects.CustomToolbar;
using MelsaLix;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json;

namespace JalsaNor.Controller
{
    [Activity(Label = "LockSettingCategoryActivity")]
    public class LockSettingCategoryActivity : BaseActivity, View.IOnClickListener, IOnToolbarClick
    {
        RelativeLayout rlLockUsers, rlScheduleUsers;

        string deviceUID;
        T_Device device;
        LinearLayout llLoader, llToolbar;

        CustomToolbar toolbar;
        Helpers.TypefaceUtil typeface;
        CustomLoader loader;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            deviceUID = Intent.GetStringExtra("DeviceUID");
            // Loaded before the toolbar is built, because the toolbar's title is the device name.
            device = DB_Device.DeviceInfo(deviceUID);
            SetContentView(Resource.Layout.LockSetting_Category_Activity);

            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, false, false, device.F_DeviceName);
            loader = new CustomLoader(this);

            FindView();
            Listener();

            typeface = new Helpers.TypefaceUtil(this);
            typeface.setFontTest(false, null);
        }

        private void Listener()
        {
            rlLockUsers.SetOnClickListener(this);
            rlScheduleUsers.SetOnClickListener(this);
            toolbar.SetInterfaceListener(this);
        }

        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_lock_category_toolbar);
            rlLockUsers = FindViewById<RelativeLayout>(Resource.Id.rl_lock_users_category);
            rlScheduleUsers = FindViewById<RelativeLayout>(Resource.Id.rl_schedule_users_category);
            llLoader = FindViewById<LinearLayout>(Resource.Id.ll_loader);

            // The toolbar and loader are created in OnCreate before FindView runs, so they exist
            // when they are added to their containers here.
            llToolbar.AddView(toolbar);
            llLoader.AddView(loader);

        }

        public void OnClick(View v)
        {
            int id = v.Id;
            switch (id)
            {
                case Resource.Id.rl_lock_users_category:
                    Intent intent = new Intent(this, typeof(LockSettingUserLockActivity));                        
                    // Passes the loaded record's F_DeviceUID rather than the extra string.
                    intent.PutExtra("DeviceUID", device.F_DeviceUID);
                    StartActivity(intent);

                    break;

                case Resource.Id.rl_schedule_users_category:
                    Intent intent2 = new Intent(this, typeof(LockSettingScheduleUserListActivity));
                    intent2.PutExtra("DeviceUID", device.F_DeviceUID);
                    StartActivity(intent2);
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

        protected override void OnStop()
        {
            base.OnStop();
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
        }


        protected override void OnStart()
        {
            base.OnStart();
            loader.ShowLoader();
            // Subscribing before sending the request means a quick response cannot arrive before
            // the handler is attached.
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile, deviceUID);
        }

        private void Instance_ServerSmartDeviceShareListEvent(object source, MelsaLix.ServerSmartDeviceShareListResponseEvent e)
        {
            var result = e.GetInfo();

            // CheckConnection maps to the NoOwner error and APIProblem to ServerError; any other
            // code leaves the loader as it is. Each branch goes through RunOnUiThread because the
            // loader is a view and the event may be raised off the UI thread.
            switch (result.ResponseCode)
            {
                case MelsaLix.Models.APIModel.ServerMessageModel.ServerResponseCode.Normal:
                    RunOnUiThread(() => loader.HideLoaderOrError());
                    break;
                case MelsaLix.Models.APIModel.ServerMessageModel.ServerResponseCode.CheckConnection:
                    RunOnUiThread(() => loader.ShowError(NordaDor.ErrorType.NoOwner));
                    break;
                case MelsaLix.Models.APIModel.ServerMessageModel.ServerResponseCode.APIProblem:
                    RunOnUiThread(() => loader.ShowError(NordaDor.ErrorType.ServerError));
                    break;
            }
        }
    }
}
