/*
 * Drives the home, room and backup screens through a host driver and checks both what the screens
 * show and what the database holds afterwards. Each test writes its own data straight to the
 * database with NewHome and NewLamp, then starts a screen or signs in, taps views by id name and
 * reads list rows back through Rows. Tests that add a lamp remove it in a finally block, so a
 * failed assertion leaves no device behind for the other tests in the Cloud collection. xUnit
 * makes a new instance for each test, so each test gets its own driver, which Dispose releases.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Android.Host;
using Android.Widget;
using JalsaNor.Controller;
using MelsaLix;
using MelsaLix.Models.DbModel;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// Homes and rooms through their screens (the home screen's home picker, home management, adding a home
    /// with its rooms, a home's settings, room management), and the database's backup to the cloud and back from the data
    /// management screen. A device that a refusal needs is put in the database as pairing would leave it.
    /// </summary>
    [Collection("Cloud")]
    public class HomesTests : IDisposable
    {
        readonly HostDriver host = new HostDriver { Output = null };

        public void Dispose()
        {
            host.Dispose();
        }

        string Text(string id) => host.FindView<TextView>(id).Text;

        /// <summary>
        /// Expected texts are resolved from the app's resources through the top activity rather
        /// than written out, so they follow whichever strings the app has.
        /// </summary>
        string Say(int resource) => host.TopActivity.Resources.GetString(resource);

        /// <summary>
        /// Reads, on the UI thread, the text of the child named id in each row of the view group
        /// named list, in row order. For example, Rows("ll_home_list", "tvHomeName") gives the home
        /// names as listed. The cast fails if that child is not a TextView.
        /// </summary>
        string[] Rows(string list, string id) => host.OnUi(() =>
            Enumerable.Range(0, host.FindView<Android.Views.ViewGroup>(list).ChildCount)
                .Select(n => ((TextView)host.FindView<Android.Views.ViewGroup>(list).GetChildAt(n).FindViewById(host.TopActivity.Resources.GetIdentifier(id, "id", null))).Text)
                .ToArray());

        /// <summary>
        /// Adds the place, then one room per name with F_SortIndex set to its position.
        /// NewHome("Lake house", "Dock", "Sauna") gives Dock at 0 and Sauna at 1. Each room takes
        /// home.F_ID as it stands once AddPlace has returned.
        /// </summary>
        static T_Place NewHome(string name, params string[] rooms)
        {
            var home = new T_Place { F_Name = name };
            DB_Place.AddPlace(home);
            for (int i = 0; i < rooms.Length; i++)
                DB_Room.AddRoom(new T_Room { F_PlaceID = home.F_ID, F_Name = rooms[i], F_SortIndex = i });
            return home;
        }

        /// <summary>Signed in to a new account: the app starts, and the home screen's silent sign-in fetches the UAP code.</summary>
        void SignIn()
        {
            // Register's result is the mobile number stored for sign-in, and the same password is
            // stored beside it.
            Xamarin.Essentials.SecureStorage.SetAsync("MobileNumber", TestCloud.Register("secret1"));
            Xamarin.Essentials.SecureStorage.SetAsync("Password", "secret1");
            // Clearing both the stored UAP code and its static copy means the wait below passes
            // only once sign-in has fetched a new code.
            Xamarin.Essentials.SecureStorage.Remove("UAPCode");
            UAPClient.UAPCodeString = null;
            host.StartMain();
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && UAPClient.UAPCodeString != null));
        }

        static T_Device NewLamp(int placeId, int roomId)
        {
            // The UID is the first 16 hex digits of a new GUID in upper case, so every call makes
            // a different one.
            var lamp = new T_Device { F_PlaceID = placeId, F_RoomID = roomId, F_DeviceType = 1, F_DeviceCategory = 1, F_DeviceName = "Lamp",
                F_DeviceUID = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), F_ImageFromResource = 1, F_ImageResourceID = "WifiSwitch1G" };
            DB_Device.AddOrUpdate(lamp);
            return lamp;
        }

        [Fact]
        public void B1_TheHomePickedFromTheToolbarBecomesCurrentWithItsRoomsAsTabs()
        {
            T_Place home = NewHome("Lake house", "Dock", "Sauna");
            SignIn();
            host.Click("tv_homeplaceName");
            // The picker row is found by the name's position among the listed names, so the test
            // does not depend on where the app sorts the home.
            host.Item("lvSpinnerItem", Array.IndexOf(Rows("lvSpinnerItem", "tvSpinner"), "Lake house"));

            Assert.IsType<HomeActivity>(host.TopActivity);
            Assert.Equal("Lake house", Text("tv_homeplaceName"));
            // The tabs are the fixed home tab first, then the place's rooms in their sort order.
            Assert.Equal(new[] { Say(Resource.String.home_t), "Dock", "Sauna" }, Rows("tabLayout", "tab_name"));
            // Reads back the place the app holds as current; the test expects
            // SetSpinnerItemSelected(null) to return it.
            Assert.Equal(home.F_ID, Helpers.StorageHelper.SetSpinnerItemSelected(null).F_ID);
        }

        [Fact]
        public void B2_AHomeIsAddedWithTwoDefaultRoomsAndACustomOne()
        {
            host.Start(typeof(HomeManagementController));
            host.Click("tv_add_home");
            host.Click("tvRight");
            Assert.IsType<AddHomeController>(host.TopActivity);
            Assert.Equal(Say(Resource.String.Home_Name_Error), host.FindView<EditText>("et_add_home_name").Hint);

            // Toggles the checkbox on the third default row. The rooms expected at the end keep
            // only __kitchen and __livingroom of the defaults.
            host.Item("ll_default_room", 2, "checkBoxShare");
            host.Click("rl_add_device");
            host.Type("etRoomName", "Garage");
            host.Click("tvRight");
            // The custom room is added as the fourth row, index 3, after the three default rows.
            Assert.Equal("Garage", Rows("ll_default_room", "textView")[3]);
            host.Item("ll_default_room", 3, "checkBoxShare");
            host.Type("et_add_home_name", "Beach house");
            host.Click("tvRight");

            Assert.IsType<HomeManagementController>(host.TopActivity);
            Assert.Equal("Beach house", Rows("ll_home_list", "tvHomeName").Last());
            // The new home is taken to be the last place, just as it is the last name in the home
            // list.
            T_Place home = DB_Place.GetAllPlaces().Last();
            Assert.Equal(new[] { "__kitchen", "__livingroom", "Garage" }, DB_Room.GetRoomByPlace(home.F_ID).Select(r => r.F_Name));
        }

        /// <summary>Home management → the home → delete → confirm.</summary>
        void DeleteHome(string name)
        {
            host.Item("ll_home_list", Array.IndexOf(Rows("ll_home_list", "tvHomeName"), name));
            // Checking the settings title makes sure the right home opened before anything is
            // deleted.
            Assert.Equal(name, Text("tv_user_name_mobile"));
            host.Click("tv_delete_user");
            host.Click("btn_delete");
        }

        [Fact]
        public void B3_AHomeIsRenamedButNotToAnEmptyName()
        {
            T_Place home = NewHome("Old barn");
            host.Start(typeof(HomeManagementController));
            host.Item("ll_home_list", Array.IndexOf(Rows("ll_home_list", "tvHomeName"), "Old barn"));
            host.Click("rl_name_user");
            Assert.Equal("Old barn", Text("etRoomName"));
            // Clearing the name and saving must leave the screen open with the empty-name hint and
            // the stored name unchanged.
            host.Click("ivRemove");
            host.Click("tvRight");
            Assert.IsType<AddRoomActivity>(host.TopActivity);
            Assert.Equal(Say(Resource.String.toastErrorEmpty), host.FindView<EditText>("etRoomName").Hint);
            Assert.Equal("Old barn", DB_Place.PlaceInfo(home.F_ID).F_Name);

            host.Type("etRoomName", "Red barn");
            host.Click("tvRight");
            Assert.IsType<HomeSettingController>(host.TopActivity);
            Assert.Equal("Red barn", Text("tv_user_name_mobile"));
            Assert.Equal("Red barn", DB_Place.PlaceInfo(home.F_ID).F_Name);
            host.Back();
            Assert.Contains("Red barn", Rows("ll_home_list", "tvHomeName"));
        }

        [Fact]
        public void B4_AHomeIsDeletedButNotOneWithDevicesNorTheOnlyOne()
        {
            T_Place full = NewHome("Full house", "Hall");
            T_Place empty = NewHome("Empty house");
            // A lamp in the home's first room is what makes the first delete below be refused.
            T_Device lamp = NewLamp(full.F_ID, DB_Room.GetRoomByPlace(full.F_ID)[0].F_ID);
            try
            {
                host.Start(typeof(HomeManagementController));
                DeleteHome("Full house");
                Assert.Equal(Say(Resource.String.Delete_Home_With_Device_Alert), Text("tvContent"));
                host.Click("tvDisAgree");
                // tvDisAgree closes the alert, and Back leaves the home's settings for the home
                // list.
                host.Back();

                DeleteHome("Empty house");
                Assert.IsType<HomeManagementController>(host.TopActivity);
                Assert.DoesNotContain("Empty house", Rows("ll_home_list", "tvHomeName"));
                Assert.Null(DB_Place.PlaceInfo(empty.F_ID));

                // With the lamp gone and every other place deleted, Full house is the only home.
                // The next delete therefore meets the only-home refusal instead of the device one.
                DB_Device.DeleteDevice(lamp.F_ID);
                foreach (T_Place other in DB_Place.GetAllPlaces().Where(p => p.F_ID != full.F_ID))
                    DB_Place.DeletePlace(other.F_ID);
                DeleteHome("Full house");
                Assert.Equal(Say(Resource.String.Delete_Place_Alert), Text("tvContent"));
                host.Click("tvDisAgree");
                Assert.IsType<HomeSettingController>(host.TopActivity);
                Assert.NotNull(DB_Place.PlaceInfo(full.F_ID));
            }
            finally
            {
                // The lamp is deleted again whatever happened, so a failure before the test's own
                // delete still leaves no device behind.
                DB_Device.DeleteDevice(lamp.F_ID);
            }
        }

        [Fact]
        public void B5_ARoomIsAddedButNotWithAnEmptyName()
        {
            T_Place home = NewHome("Room house", "Hall");
            // The extra gives the screen CurrentPlaceID as an int, so it opens on this home's
            // rooms.
            host.Start(typeof(RoomManagementController), new[] { "CurrentPlaceID:int=" + home.F_ID });
            host.Click("tvAddRoom");
            host.Click("tvRight");
            Assert.IsType<AddRoomActivity>(host.TopActivity);
            Assert.Equal(Say(Resource.String.toastErrorEmpty), host.FindView<EditText>("etRoomName").Hint);

            host.Type("etRoomName", "Pantry");
            host.Click("tvRight");
            Assert.Equal(new[] { "Hall", "Pantry" }, Rows("rvRooms", "tvName"));
            // The new room is saved after Hall, with sort index 1.
            Assert.Equal(new[] { ("Hall", 0), ("Pantry", 1) }, DB_Room.GetRoomByPlace(home.F_ID).Select(r => (r.F_Name, r.F_SortIndex)));
        }

        [Fact]
        public void B6_RoomsAreRenamedReorderedAndDeletedButNotOneWithDevices()
        {
            T_Place home = NewHome("Rooms house", "Hall", "Den", "Attic");
            var rooms = DB_Room.GetRoomByPlace(home.F_ID);
            T_Device lamp = NewLamp(home.F_ID, rooms[1].F_ID);
            try
            {
                host.Start(typeof(RoomManagementController), new[] { "CurrentPlaceID:int=" + home.F_ID });
                // Tapping the first row opens the rename screen for Hall.
                host.Item("rvRooms", 0);
                host.Type("etRoomName", "Lobby");
                host.Click("tvRight");
                Assert.Equal(new[] { "Lobby", "Den", "Attic" }, Rows("rvRooms", "tvName"));

                // Switches the list to the mode where rows are dragged and removed. The database
                // is checked only after tvRight saves these changes.
                host.Click("ivRight");
                // Dragging row 2 to the top gives Attic, Lobby, Den.
                host.Drag("rvRooms", 2, 0);
                Assert.Equal(new[] { "Attic", "Lobby", "Den" }, Rows("rvRooms", "tvName"));
                // Row 1 is Lobby, the renamed Hall. It has no devices, so the removal is allowed
                // once confirmed.
                host.Item("rvRooms", 1, "ivRemove");
                host.Click("tvAgree");
                Assert.Equal(new[] { "Attic", "Den" }, Rows("rvRooms", "tvName"));
                // Row 1 is now Den, which holds the lamp, so removing it is refused.
                host.Item("rvRooms", 1, "ivRemove");
                host.Click("tvAgree");
                Assert.Equal(Say(Resource.String.RalroniaRoom_Delete), Text("tvContent"));
                host.Click("tvDisAgree");
                // Hall is already gone from the list, but it is still in the database until the
                // changes are saved.
                Assert.NotNull(DB_Room.RoomInfo(rooms[0].F_ID));
                host.Click("tvRight");

                Assert.Equal(new[] { "Attic", "Den" }, Rows("rvRooms", "tvName"));
                // After saving, Attic has sort index 0 and Den has 1.
                Assert.Equal(new[] { (rooms[2].F_ID, 0), (rooms[1].F_ID, 1) }, DB_Room.GetRoomByPlace(home.F_ID).Select(r => (r.F_ID, r.F_SortIndex)));
                Assert.Null(DB_Room.RoomInfo(rooms[0].F_ID));
            }
            finally
            {
                DB_Device.DeleteDevice(lamp.F_ID);
            }
        }

        /// <summary>
        /// Confirms a backup or restore on the data management screen and waits for its outcome, then
        /// closes what it left open. The progress dialog opens just after the work starts; when the work
        /// ends before the dialog listens (loopback is fast), the dialog stays and the result dialog,
        /// launched over it, is folded into it (singleTop), so Back is what closes it either way.
        /// </summary>
        string Run(string row, BlockingCollection<string> said)
        {
            host.Click(row);
            host.Click("tvAgree");
            string outcome = null;
            // Takes events one at a time, waiting up to 15 s for each. Events mentioning "percent"
            // are progress reports and are skipped. The first other event is the outcome; 15 s of
            // silence ends the loop with null.
            while (outcome == null && said.TryTake(out string info, TimeSpan.FromSeconds(15)))
                if (!info.Contains("percent"))
                    outcome = info;
            host.WaitIdle();
            // Pressing Back until the data management screen is on top closes the progress and
            // result dialogs, whichever way they ended up.
            while (!(host.TopActivity is DataManagementActivity))
                host.Back();
            return outcome;
        }

        [Fact]
        public void G6_TheDatabaseIsBackedUpChangedAndRestoredFromTheMeTab()
        {
            T_Place home = NewHome("Backed up");
            // The event may be raised off the test thread, and the blocking collection lets Run
            // wait for it.
            var said = new BlockingCollection<string>();
            DBContextDatabaseCloudEvent heard = (s, e) => said.Add(e.GetInfo());
            // The home screen's silent sign-in fetches the UAP code that the backup is kept under,
            // while the Me tab asks for the profile.
            SignIn();
            host.Select("tablayout_homeactivity", 2);
            host.Click("rlData");
            // The handler is attached only once the data screen is open, so it collects events
            // from this test's backup and restore alone.
            DBContext.Instance.DbBackUpRestoreCloudEvent += heard;
            try
            {
                Assert.Equal("backup@success", Run("rlBackupDB", said));
                // Renaming the home after the backup means a successful restore must bring back
                // "Backed up".
                home.F_Name = "Changed";
                DB_Place.UpdatePlace(home);

                Assert.Equal("restore@success", Run("rlRestoreDB", said));
                host.Back();
                // Opens the home list so the restored name can be read from the screen.
                host.Click("rlCookHome");
                Assert.Contains("Backed up", Rows("ll_home_list", "tvHomeName"));
                Assert.DoesNotContain("Changed", Rows("ll_home_list", "tvHomeName"));
            }
            finally
            {
                // Detaching the handler keeps it off the shared DBContext instance that later
                // tests use.
                DBContext.Instance.DbBackUpRestoreCloudEvent -= heard;
            }
        }
    }
}
