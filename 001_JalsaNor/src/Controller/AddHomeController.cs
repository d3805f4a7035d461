/*
 * Lets the user create a new home: the name typed into etHomeName is saved as a T_Place when the
 * toolbar's save icon is pressed, and the screen closes once DB_Place.AddPlace reports success.
 * While the activity is started it listens to DBContext table events. On a T_Place insert it adds
 * one T_Room per entry of tempRooms, tied to the new place's F_ID. defaultRooms drives the room
 * rows drawn on every resume, and the add-room row opens AddRoomActivity. Both lists are public
 * and static, so OnCreate resets them, but other classes can also read and change them.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Objects;
using static JalsaNor.Objects.CustomToolbar;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using System.Collections.Generic;
using static JalsaNor.Helpers.NordaDor;

namespace JalsaNor.Controller
{
    [Activity(Label = "HomeManagementController",
        WindowSoftInputMode = SoftInput.StateHidden,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddHomeController : BaseActivity, View.IOnClickListener, IOnToolbarClick
    {
        LinearLayout llDefaultRoom, llToolbar;
        public EditText etHomeName;
        RelativeLayout rlAddRoom;
        DefaultRoom defaultRoom;
        CustomToolbar toolbar;
        CloseKeyboard closeKeyboard;
        /// <summary>
        /// Names drawn as DefaultRoom rows in OnResume; being static, the list is shared by every
        /// instance of this activity.
        /// </summary>
        public static List<string> defaultRooms;
        /// <summary>
        /// A separate list object from defaultRooms with the same starting names, so changing one
        /// does not change the other.
        /// </summary>
        public static List<string> tempRooms;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.AddHomeActivity);
            closeKeyboard = new CloseKeyboard(this);
            closeKeyboard.setupUI(FindViewById<LinearLayout>(Resource.Id.ll_parent));
            etHomeName = FindViewById<EditText>(Resource.Id.et_add_home_name);
            toolbar = new CustomToolbar(this, this, toolbarType.cancel_save, Resource.String.NavBar_Add_Home);

            FindView();
            defaultRooms = new List<string>() { "__kitchen", "__livingroom", "__bedroom" };
            tempRooms = new List<string>() { "__kitchen", "__livingroom", "__bedroom" };

            var typeFace = new TypefaceUtil(this);
            typeFace.setFontTest(false, null);
            Listener();
        }

        /// <summary>
        /// Runs only between OnStart and OnStop, and ignores other tables and other actions. For
        /// each index i the room gets F_ID and F_SortIndex equal to i, so three names give rooms 0,
        /// 1 and 2, in that order, under the inserted place's F_ID.
        /// </summary>
        private void Instance_DbContextEvent(object source, TableChangeEvent e)
        {
            if (e.GetInfo().ValutType == typeof(T_Place) &&
                e.GetInfo().actionType == DbActionType.INSERT)
            {
                var tempHome = (T_Place)e.GetInfo().Value;

                for (int i = 0; i < tempRooms.Count; i++)
                {
                    var room = new T_Room();
                    room.F_ID = i;
                    room.F_Name = tempRooms[i];
                    room.F_PlaceID = tempHome.F_ID;
                    room.F_SortIndex = i;
                    DB_Room.AddRoom(room);
                }
            }
        }

        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_add_home_toolbar);
            llToolbar.AddView(toolbar);
            llDefaultRoom = FindViewById<LinearLayout>(Resource.Id.ll_default_room);
            rlAddRoom = FindViewById<RelativeLayout>(Resource.Id.rl_add_device);
        }

        private void Listener()
        {
            rlAddRoom.SetOnClickListener(this);
        }

        public void OnClick(View v)
        {

            switch (v.Id)
            {
                case Resource.Id.rl_add_device:
                    var intent = new Intent(this, typeof(AddRoomActivity));
                    intent.PutExtra("AddRoomControllerOrigin", "AddRoomFromPlace");
                    StartActivity(intent);
                    break;
            }
        }

        /// <summary>
        /// Clearing llDefaultRoom before redrawing keeps rows from being duplicated when the user
        /// returns from AddRoomActivity; the defaultRoom field ends up holding only the last row
        /// built.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            Window.SetSoftInputMode(SoftInput.StateHidden);
            llDefaultRoom.RemoveAllViews();
            foreach (string room in defaultRooms)
            {

                defaultRoom = new DefaultRoom(this, room);
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                llDefaultRoom.AddView(defaultRoom, layoutParams);
            }

        }

        protected override void OnStart()
        {
            base.OnStart();
            // Attaching here and detaching in OnStop keeps the handler live only while the screen
            // is visible, so a place inserted elsewhere while this screen is stopped gets no
            // default rooms from it.
            DBContext.Instance.DbContextEvent += Instance_DbContextEvent;
        }

        protected override void OnStop()
        {
            base.OnStop();
            DBContext.Instance.DbContextEvent -= Instance_DbContextEvent;
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {
            // Emptiness is judged on the trimmed text, but F_Name stores the text as typed, spaces
            // included; if AddPlace returns false, the screen stays open.
            if (!string.IsNullOrEmpty(etHomeName.Text.Trim()))
            {
                var place = new T_Place();
                place.F_Name = etHomeName.Text;
                if (DB_Place.AddPlace(place))
                {
                    Finish();
                }
            }
            else
            {
                new FieldErrorNotification(etHomeName, Resources.GetString(Resource.String.Home_Name_Error), this);
            }


        }

        public void rightIcon2Clicked()
        {

        }

    }
}
