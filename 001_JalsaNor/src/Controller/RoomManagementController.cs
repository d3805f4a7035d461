/*
 * Shows the rooms of one place in a list. The user can add rooms, queue rooms for deletion,
 * reorder them by dragging, or, when the screen is opened to place a device, pick the room the
 * device belongs to. OnCreate loads the rooms for the place ID from the intent, results of the
 * add, delete and warning dialogs come back through OnActivityResult, and OnResume then pushes the
 * changed list to the adapter. Queued deletions and new sort indices reach the database only when
 * the toolbar's right icon takes the screen out of sort mode. In device-placement mode the device
 * and the calling activity come from DBContext's object keeper, and scene commands for the device
 * that sit in other places are moved into same-named scenes of this place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Content.PM;
using Android.Support.V4.Widget;
using Android.Support.V4.Content;
using MelsaLix.Models.DbModel;
using Android.Runtime;
using Android.Content;
using JalsaNor.Adapter;
using JalsaNor.Objects;
using JalsaNor.Models;
using Android.Support.V7.Widget.Helper;
using JalsaNor.Helpers;
using JalsaNor.Controller.Base;
using MelsaLix;
using static JalsaNor.Helpers.NordaDor;
using Newtonsoft.Json;
using System.Threading;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Portrait only, and orientation changes are declared as handled, so a rotation does not
    /// recreate the activity and reset its fields.
    /// </summary>
    [Activity(Label = "RoomManagementController",ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class RoomManagementController : BaseActivity, View.IOnClickListener, CustomToolbar.IOnToolbarClick
    {
        private RecyclerView rvRooms;
        private CustomToolbar toolbar;
        private TextView tvAddRoom;
        /// <summary>
        /// Public static, so code outside this instance can read the current list; OnCreate
        /// replaces both lists, so their content belongs to the most recently created instance.
        /// </summary>
        public static List<T_Room> rooms;
        /// <summary>
        /// Rooms confirmed for deletion but not yet removed from the database; OnResume hides them
        /// from the list, and leaving sort mode deletes them and clears this list.
        /// </summary>
        public static List<T_Room> deleteRooms;
        RoomsListAdapter adapter;
        MyItemTouchHelper myItemTouchHelper;
        ItemTouchHelper touchHelper;
        /// <summary>
        /// Activity that started the placement flow, taken from the object keeper in
        /// SetDevicePosition and finished together with this one once the device is saved.
        /// </summary>
        Activity activity;
        T_Device device;
        bool sortMode = false;
        /// <summary>
        /// Public static flag; when it is set before OnResume, the list is reloaded from the
        /// database instead of edited in memory, and the flag is then reset.
        /// </summary>
        public static bool activityFinished = false;
        int currentPlaceID;
        string ChangeViewTag;
        /// <summary>
        /// True only in device-placement mode; passed to the adapter and returned by
        /// IsForDevicePosition.
        /// </summary>
        bool setDevicePosition = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_room_management);
            rooms = new List<T_Room>();
            deleteRooms = new List<T_Room>();
            // Falls back to 0 when the extra is absent.
            currentPlaceID = Intent.GetIntExtra("CurrentPlaceID", 0);
            ChangeViewTag = Intent.GetStringExtra("ChangeView");
            FindView();
            // Must come after FindView, because it touches tvAddRoom and toolbar, and before
            // FillingRoomList, which hands sortMode and setDevicePosition to the adapter.
            if (ChangeViewTag == "SpecifyDeviceLocation") InitForDeviceLocation();
            toolbar.SetInterfaceListener(this);
            Listener();
            FillingRoomList();

            TypefaceUtil typefaceUtil = new Helpers.TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);
        }

        private void InitForDeviceLocation()
        {
            sortMode = false;
            tvAddRoom.Visibility = ViewStates.Gone;
            setDevicePosition = true;
            toolbar.ChangeHeader(Resources.GetString(Resource.String.SpecifyDeviceLocation));
            toolbar.ChnageItemVisibility(ViewStates.Visible, ViewStates.Gone, ViewStates.Gone, ViewStates.Gone, ViewStates.Visible);
        }

        private void FillingRoomList()
        {
            rooms = DB_Room.GetRoomByPlace(currentPlaceID);
            // When the query gives null, no adapter or touch helper is created.
            if (rooms != null)
            {
                adapter = new RoomsListAdapter(this, rooms);
                adapter.SortMode(sortMode, setDevicePosition);
                myItemTouchHelper = new MyItemTouchHelper(adapter);
                touchHelper = new ItemTouchHelper(myItemTouchHelper);
                // Created detached, so dragging stays off until sort mode attaches it to rvRooms.
                touchHelper.AttachToRecyclerView(null);
                LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                rvRooms.SetLayoutManager(layoutManager);
                rvRooms.SetAdapter(adapter);
            }
        }

        private void FindView()
        {
            rvRooms = FindViewById<RecyclerView>(Resource.Id.rvRooms);
            tvAddRoom = FindViewById<TextView>(Resource.Id.tvAddRoom);
            toolbar = FindViewById<CustomToolbar>(Resource.Id.toolbar);
        }

        private void Listener()
        {
            tvAddRoom.SetOnClickListener(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // A set flag means the stored rooms may have changed elsewhere, so the whole list is
            // read again.
            if (activityFinished)
            {
                rooms = DB_Room.GetRoomByPlace(currentPlaceID);
                adapter.UpdateRoomList(rooms);
                rvRooms.SetAdapter(adapter);
                activityFinished = false;
            }
            else
            {
                // Attaching to null detaches the helper; outside sort mode dragging stays off,
                // except in device-placement mode, where the current attachment is left as it is.
                if (!sortMode) 
                {
                    if (ChangeViewTag != "SpecifyDeviceLocation") touchHelper.AttachToRecyclerView(null);
                }
                else touchHelper.AttachToRecyclerView(rvRooms);

                if (deleteRooms.Count != 0)
                {
                    foreach (T_Room deleteRoom in deleteRooms)
                    {
                        // SingleOrDefault gives null when the room is no longer in the list, and
                        // removing null leaves the list unchanged, so rooms already removed on an
                        // earlier resume cause no change.
                        T_Room room = rooms.SingleOrDefault(m => m.F_ID == deleteRoom.F_ID);
                        rooms.Remove(room);
                    }
                }

                // This also shows rooms added by OnActivityResult, which Android runs before
                // OnResume when returning from AddRoomActivity.
                adapter.UpdateRoomList(rooms);
                rvRooms.SetAdapter(adapter);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Read before the branches; for request 20 its F_ItemID holds the ID of the room
            // chosen for deletion.
            DialogModel dialogModel = DBContext.GetObjectKeeper<DialogModel>();
            if (requestCode == 6 && resultCode == Result.Ok && data != null)
            {
                // Request 6 comes from OnClick; the new room arrives as JSON in the NewRoom extra
                // and is only added to the in-memory list here.
                T_Room room = JsonConvert.DeserializeObject<T_Room>(data.GetStringExtra("NewRoom"));
                rooms.Add(room);
            }
            else if (requestCode == 20 && resultCode == Result.Ok)
            {
                // A room that still has devices is not queued; an OK-only dialog shows the
                // RalroniaRoom_Delete message instead.
                if (DB_Device.GetDevicesByRoom(Convert.ToInt32(dialogModel.F_ItemID)).Count > 0)
                {
                    Intent intent = new Intent(this, typeof(DialogActivity));
                    DialogModel dialogModel2 = new DialogModel
                    {
                        F_DialogPosition = DialogPosition.centerDialog,
                        F_ButtonType = ButtonType.Ok,
                        F_Content = Resources.GetString(Resource.String.RalroniaRoom_Delete)
                    };
                    DBContext.SetObjectKeeper(dialogModel2);
                    this.StartActivity(intent);
                }
                else deleteRooms.Add(DB_Room.RoomInfo(Convert.ToInt32(dialogModel.F_ItemID)));
            }
            else if (requestCode == 34 && resultCode == Result.Ok)
            {
                // Request 34 is the Yes answer to the warning from SetDevicePosition; the device,
                // carrying its new place and room, is saved first.
                if(DB_Device.AddOrUpdate(device))
                {
                    // Blocks the UI thread for one second before the scene commands are read.
                    Thread.Sleep(1000);
                    foreach (T_SceneCommands command in DB_SceneCommands.GetAllSceneCommands())
                    {
                        T_Scene scene = DB_Scene.SceneInfo(command.F_SceneID);
                        // Same test as SceneAlert: commands of this device whose scene lies in
                        // another place.
                        if (scene.F_PlaceID != currentPlaceID && command.F_DeviceUID == device.F_DeviceUID)
                        {
                            if(CreateTransferSceneCommand(command, scene.F_SceneName))
                            {
                                // After its command has moved, an origin scene left with no
                                // commands is deleted.
                                if (DB_SceneCommands.GetSceneCommandsBySceneID(scene.F_ID).Count == 0)
                                    DB_Scene.DeleteScene(scene.F_ID);
                            }
                        }
                    }
                    // Both this screen and the activity that started the placement are closed.
                    Finish();
                    activity.Finish();
                }
            }
        }

        /// <summary>
        /// Moves one scene command into the scene of the current place named sceneName, and creates
        /// that scene when none matches. The loop keeps the last matching scene in list order. A
        /// new scene takes the highest F_Index of the place plus one, so indices 0, 3 and 1 give 4;
        /// in a place without scenes F_Index keeps its default. When the scene cannot be saved, it
        /// returns false and leaves the command untouched; otherwise the command gets the scene's
        /// F_ID, read after the save, and is saved.
        /// </summary>
        private bool CreateTransferSceneCommand(T_SceneCommands command, string sceneName)
        {
            List<T_Scene> scenes = DB_Scene.GetScenesByPlace(currentPlaceID);
            T_Scene s = null;
            foreach (T_Scene scene in scenes)
            {
                if (scene.F_SceneName == sceneName)
                {
                    s = scene;
                }
            }
            if (s == null)
            {
                s = new T_Scene();
                if (DB_Scene.GetScenesByPlace(currentPlaceID).Count != 0)
                    s.F_Index = DB_Scene.GetScenesByPlace(currentPlaceID).OrderByDescending(x => x.F_Index).FirstOrDefault().F_Index + 1;
                s.F_PlaceID = currentPlaceID;
                s.F_SceneName = sceneName;
            }
            if (DB_Scene.AddOrUpdate(s))
            {
                command.F_SceneID = s.F_ID;
                DB_SceneCommands.AddOrUpdate(command);
                return true;
            }
            else return false;
        }

        public bool IsForDevicePosition()
        {
            return setDevicePosition;
        }

        /// <summary>
        /// Called with the room the user picked. The object keeper list must hold the device at
        /// index 0 and the calling activity at index 1; when the keeper is empty or holds other
        /// types, indexing or casting throws and the catch below ends the call without effect. The
        /// device is given this place and room. If SceneAlert finds commands for it in other
        /// places, the dialog model is appended as a third element and a Yes/No warning is started
        /// with request 34; otherwise the device is saved and both activities finish.
        /// </summary>
        public void SetDevicePosition(int roomID)
        {
            List<object> objectKeeper = new List<object>(); ;
            List<object> objects = DBContext.GetObjectKeeper<List<object>>();
            if (objects != null) objectKeeper = objects;

            try
            {
                if (objectKeeper != null)
                {
                    device = (T_Device)objectKeeper[0];
                    activity = (Activity)objectKeeper[1];
                    if (device != null)
                    {
                        device.F_PlaceID = currentPlaceID;
                        device.F_RoomID = roomID;
                        if (SceneAlert(device))
                        {
                            Intent intent = new Intent(this, typeof(DialogActivity));
                            DialogModel dialogModel = new DialogModel
                            {
                                F_DialogPosition = DialogPosition.centerDialog,
                                centerDialogType = CenterDialogType.Warning,
                                F_ButtonType = ButtonType.Yes_No,
                                F_Content = this.Resources.GetString(Resource.String.DevicePosition_Alert)
                            };
                            objectKeeper.Add(dialogModel);
                            DBContext.SetObjectKeeper(objectKeeper);
                            this.StartActivityForResult(intent, 34);
                        }
                        else
                        {
                            if (DB_Device.AddOrUpdate(device))
                            {
                                Finish();
                                activity.Finish();
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true as soon as one scene command for this device's UID belongs to a scene whose
        /// place differs from currentPlaceID, and false when there are no scene commands at all.
        /// </summary>
        public bool SceneAlert(T_Device device)
        {
            var check = false;
            foreach (T_SceneCommands command in DB_SceneCommands.GetAllSceneCommands())
            {
                T_Scene scene = DB_Scene.SceneInfo(command.F_SceneID);
                if (scene.F_PlaceID != currentPlaceID && command.F_DeviceUID == device.F_DeviceUID)
                {
                    check = true;
                    break;
                }
            }
            return check;
        }

        /// <summary>
        /// Only closes the screen; deletions and reordering not yet confirmed by leaving sort mode
        /// are not written here.
        /// </summary>
        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {
            // True enters sort mode: the add button hides and the touch helper is attached so
            // rooms can be dragged. False leaves it: pending deletions go to the database and the
            // list is cleared, then each remaining room is stored with its list position as
            // F_SortIndex, so the third room gets 2.
            if (toolbar.CheckClickInOneSide(false))
            {
                tvAddRoom.Visibility = ViewStates.Gone;
                sortMode = true;
                if (rooms != null)
                {
                    adapter.SortMode(sortMode, setDevicePosition);
                    touchHelper.AttachToRecyclerView(rvRooms);
                }
            }
            else
            {
                tvAddRoom.Visibility = ViewStates.Visible;
                sortMode = false;
                if (rooms != null)
                {
                    adapter.SortMode(sortMode, setDevicePosition);
                    touchHelper.AttachToRecyclerView(null);

                    if (deleteRooms.Count != 0)
                    {
                        foreach(T_Room room in deleteRooms)
                        {
                            DB_Room.DeleteRoom(room.F_ID);
                        }
                        deleteRooms.Clear();
                    }

                    for (var i = 0; i < rooms.Count; i++)
                    {
                        rooms[i].F_SortIndex = i;
                        DB_Room.UpdateRoom(rooms[i]);
                    }
                }
            }
        }

        public void OnClick(View v)
        {
            Intent intent;
            switch (v.Id)
            {
                // Request code 6 is matched in OnActivityResult, which adds the returned room to
                // the list.
                case Resource.Id.tvAddRoom:
                    intent = new Intent(this, typeof(AddRoomActivity));
                    intent.PutExtra("AddRoomControllerOrigin", "AddRoom");
                    intent.PutExtra("ID", currentPlaceID);
                    this.StartActivityForResult(intent, 6);
                    break;
            }
        }

        public void rightIcon2Clicked()
        {
        }
    }
}
