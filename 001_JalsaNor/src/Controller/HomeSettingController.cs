/*
 * Settings page for one place, received as JSON in the "CurrentHome" extra. It shows the place's
 * name, localized when a resource text exists, and its room count, and it leads to renaming via
 * AddRoomActivity, to room management, or to deletion. Deletion goes through a DialogActivity
 * confirmation opened with request code 19, whose DialogModel is handed over through
 * DBContext.SetObjectKeeper. On OK the place is deleted only if other places exist and it has no
 * devices; otherwise an alert dialog is shown. Every resume except the first reloads the place
 * from the database, so edits made on the rename screen appear on return.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using static JalsaNor.Objects.CustomToolbar;
using MelsaLix;
using MelsaLix.Models;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace JalsaNor.Controller
{
    [Activity(Label = "HomeSettingController",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class HomeSettingController : BaseActivity, View.IOnClickListener, IOnToolbarClick
    {
        T_Place home;
        List<T_Room> placeAllRooms;

        LinearLayout llDeleteHome, llToolbar;
        RelativeLayout rlHomeName, rlRoomManagement;

        TextView tvHomeName, tvRoomCount, tvRoomTitle, tvDeleteHome;
        /// <summary>
        /// Stays false until the first OnResume, which works from the freshly deserialized place
        /// and skips the reload.
        /// </summary>
        bool shouldExcuteOnResume;

        CustomToolbar toolbar;

        

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Home_Setting_Activity);

            shouldExcuteOnResume = false;
            // Every later step reads home's F_ID or F_Name, so this copy must come from the
            // caller's extra.
            home = JsonConvert.DeserializeObject<T_Place>(Intent.GetStringExtra("CurrentHome"));
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, Resource.String.Mobile_9);
            FindView();
            Listener();
        }


        private void FindView()
        {
            rlHomeName = FindViewById<RelativeLayout>(Resource.Id.rl_name_user);
            rlRoomManagement = FindViewById<RelativeLayout>(Resource.Id.rl_room_management);
           
            tvHomeName = FindViewById<TextView>(Resource.Id.tv_user_name_mobile);
            tvDeleteHome = FindViewById<TextView>(Resource.Id.tv_delete_user);

            llToolbar = FindViewById<LinearLayout>(Resource.Id.llContainer1);

            tvRoomCount = FindViewById<TextView>(Resource.Id.tv_new_device_mobile);
            tvRoomTitle = FindViewById<TextView>(Resource.Id.tv_room);
            llToolbar.AddView(toolbar);
        }

        private void Listener()
        {
            rlHomeName.SetOnClickListener(this);
            rlRoomManagement.SetOnClickListener(this);
            tvDeleteHome.SetOnClickListener(this);
        }

        private void Init()
        {
            // Called on each resume, so the room count reflects rooms added or removed on
            // RoomManagementController.
            placeAllRooms = DB_Room.GetRoomByPlace(home.F_ID);
            string localeName = ResourceManager.getTextViewStringFromResources(home.F_Name, this, LocaleHelper.GetLanguage());

            // IsNullOrWhiteSpace already covers the empty case; in either case the stored F_Name
            // is shown when no localized text is found.
            if (string.IsNullOrEmpty(localeName) || string.IsNullOrWhiteSpace(localeName))
            {
                tvHomeName.Text = home.F_Name;
            }
            else
            {
                tvHomeName.Text = localeName;
            }

            // The count and its title are made visible and filled only when the place has at least
            // one room; with none, this code leaves them as they were.
            if (placeAllRooms.Count != 0)
            {
                tvRoomCount.Visibility = ViewStates.Visible;
                tvRoomTitle.Visibility = ViewStates.Visible;
                tvRoomCount.Text = placeAllRooms.Count.ToString();
            }
        }

        public void OnClick(View v)
        {

            switch (v.Id)
            {

                case Resource.Id.rl_name_user:
                    var intent = new Intent(this, typeof(AddRoomActivity));
                    intent.PutExtra("AddRoomControllerOrigin", "EditHome");
                    intent.PutExtra("Name", tvHomeName.Text);
                    // The "EditHome" origin, the displayed name and the place ID are what
                    // AddRoomActivity receives on this path.
                    intent.PutExtra("ID", home.F_ID);
                    StartActivity(intent);
                    break;

                case Resource.Id.rl_room_management:
                    var intent2 = new Intent(this, typeof(RoomManagementController));
                    intent2.PutExtra("CurrentPlaceID", home.F_ID);
                    StartActivity(intent2);
                    break;

                case Resource.Id.tv_delete_user:
                    Intent intent_DeleteHome = new Intent(this, typeof(DialogActivity));
                    var dialogModel = new DialogModel()
                    {
                        F_DialogPosition = NordaDor.DialogPosition.bottomDialog,
                        F_BottomDialogType = NordaDor.BottomDialogType.Delete,
                        F_ButtonType = NordaDor.ButtonType.Delete_Cancel,
                        F_Content = Resources.GetString(Resource.String.Home_Delete),
                    };
                    DBContext.SetObjectKeeper(dialogModel);
                    // Request code 19 links the confirmation's result to the check in
                    // OnActivityResult.
                    StartActivityForResult(intent_DeleteHome, 19);
                    OverridePendingTransition(Resource.Animation.show_dialog_activity_from_bottom, Resource.Animation.hide_dialog_activity);
                    break;
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == 19)
            {
                if (resultCode == Result.Ok)
                {

                    // Example: with two places and this one holding three devices, the device
                    // alert is shown and nothing is deleted; with no devices, DeletePlace runs and
                    // the screen closes only if it returns true. With a single place, the
                    // Delete_Place_Alert dialog appears in floating mode instead.
                    if (DB_Place.GetAllPlaces().Count > 1)
                    {
                        if (DB_Device.GetDevicesByPlace(home.F_ID).Count > 0)
                        {
                            Intent intent = new Intent(this, typeof(DialogActivity));
                            var dialogModel = new DialogModel()
                            {
                                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                                F_ButtonType = NordaDor.ButtonType.Ok,
                                F_Content = Resources.GetString(Resource.String.Delete_Home_With_Device_Alert),
                            };
                            DBContext.SetObjectKeeper(dialogModel);
                            // Started with plain StartActivity, so the alert's result is not read
                            // back.
                            StartActivity(intent);
                        }
                        else if (DB_Place.DeletePlace(home.F_ID))
                        {
                            Finish();
                        }
                    }
                    else
                    {
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        var dialogModel = new DialogModel()
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = Resources.GetString(Resource.String.Delete_Place_Alert),
                            F_FloatingMode = true,
                        };
                        DBContext.SetObjectKeeper(dialogModel);
                        StartActivity(intent);
                    }
                }
            }
            
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The first resume skips the database read and only sets the flag; each later resume
            // replaces home with the stored record.
            if (shouldExcuteOnResume) { home = DB_Place.PlaceInfo(home.F_ID);}
            else { shouldExcuteOnResume = true; }

            Init();
            var typeFace = new TypefaceUtil(this);
            typeFace.setFontTest(false, null);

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
