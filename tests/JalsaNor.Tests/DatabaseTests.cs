/*
 * Tests the local database through the process-wide DBContext singleton: place and room changes,
 * the table change event, a forced reseed, the object keeper and a failed cloud restore. Every
 * test shares one database file, so handlers are detached in finally blocks, and the reseed flag
 * is set only around ReInitilize. The seed checked here has places 12 to 14, rooms 1 to 4,
 * categories 1 to 4 and device types 1 to 18.
 */
using System.Collections.Generic;
using System.Linq;
using MelsaLix.Models.DbModel;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// Homes and rooms in the local database file, and the change event that screens wait on.
    /// DBContext is one per process on one dbpath: tests that use it join the "DBContext" collection.
    /// </summary>
    [Collection("DBContext")]
    public class DatabaseTests
    {
        [Fact]
        public void PlacesAndRoomsAreAddedUpdatedAndDeletedWithTheChangeEvent()
        {
            // Each raised change is turned into a DbChangeInfo at once, so the order of events is
            // kept for the check at the end.
            var changes = new List<DbChangeInfo>();
            DBContextTableChangeEvent handler = (s, e) => changes.Add(e.GetInfo());
            DBContext.Instance.DbContextEvent += handler;
            try
            {
                var place = new T_Place { F_Name = "Villa" };
                Assert.True(DB_Place.AddPlace(place));
                // AddPlace writes the new key back into the same object, which the room then uses
                // as its F_PlaceID.
                Assert.True(place.F_ID > 0);
                var room = new T_Room { F_PlaceID = place.F_ID, F_Name = "Kitchen" };
                Assert.True(DB_Room.AddRoom(room));
                Assert.Contains(DB_Room.GetRoomByPlace(place.F_ID), r => r.F_Name == "Kitchen");

                place.F_Name = "Cottage";
                Assert.True(DB_Place.UpdatePlace(place));
                Assert.Equal("Cottage", DB_Place.PlaceInfo(place.F_ID).F_Name);

                Assert.True(DB_Room.DeleteRoom(room.F_ID));
                Assert.Null(DB_Room.RoomInfo(room.F_ID));
                Assert.True(DB_Place.DeletePlace(place.F_ID));
                Assert.Null(DB_Place.PlaceInfo(place.F_ID));
                // A second delete of the same id returns false, and the count of five events below
                // shows it raises no event.
                Assert.False(DB_Place.DeletePlace(place.F_ID));

                // Expected order: place insert, room insert, place update, room delete, place
                // delete.
                Assert.Equal(new[] { DbActionType.Insert, DbActionType.Insert, DbActionType.Update, DbActionType.Delete, DbActionType.Delete },
                    changes.ConvertAll(c => c.actionType));
                Assert.Equal(typeof(T_Place), changes[0].ValutType);
                // The update event carries the very object passed in, not a copy, so a handler
                // sees the caller's instance.
                Assert.Same(place, changes[2].Value);
            }
            finally
            {
                // Detaching here keeps this handler from collecting events raised by later tests
                // in the collection.
                DBContext.Instance.DbContextEvent -= handler;
            }
        }

        [Fact]
        public void ForcedReplaceStartsAgainFromTheSeed()
        {
            // A place added before the reseed must be gone afterwards, which shows the file was
            // replaced and not merged.
            DB_Place.AddPlace(new T_Place { F_Name = "Gone" });
            DBContext.forceReplaceDB = true;
            DBContext.Instance.ReInitilize();
            // The flag is static, so it is cleared at once; otherwise every later ReInitilize
            // would wipe the database again.
            DBContext.forceReplaceDB = false;

            Assert.Equal(new[] { 12, 13, 14 }, DB_Place.GetAllPlaces().Select(p => p.F_ID).OrderBy(id => id));
            // Rooms 1 to 4 belong to places 12, 12, 13 and 14, so the first home has two rooms.
            Assert.Equal(new[] { 12, 12, 13, 14 }, Enumerable.Range(1, 4).Select(id => DB_Room.RoomInfo(id).F_PlaceID));
            Assert.Equal(new[] { 1, 2, 3, 4 }, DB_DeviceCategory.GetAllCategory().Select(c => c.F_ID));
            List<T_DeviceTypes> types = DB_DeviceType.GetAllDeviceTypes();
            Assert.Equal(Enumerable.Range(1, 18), types.Select(t => t.F_ID));
            // Every seeded device type must have all nine text and resource fields filled,
            // including the instructions in each of the three languages.
            Assert.All(types, t => Assert.All(new[] { t.F_LocalName, t.F_ImageResourceID, t.F_InstructionBody, t.F_InstructionBodyEN,
                t.F_InstructionBodyAR, t.F_APInstructionBody, t.F_APInstructionBodyEN, t.F_APInstructionBodyAR, t.F_ResetInstruction },
                field => Assert.False(string.IsNullOrEmpty(field))));
            // Category 3 holds exactly one type, whose image resource is checked.
            Assert.Equal("wifiCurtain", DB_DeviceType.GetDevicesByCategory(3).Single().F_ImageResourceID);
        }

        [Fact]
        public void TheObjectKeeperHandsOneObjectToTheNextScreen()
        {
            var device = new T_Device();
            DBContext.SetObjectKeeper(device);
            // Asking for a type other than the kept object's gives null rather than a cast error.
            Assert.Null(DBContext.GetObjectKeeper<List<object>>());
            Assert.Same(device, DBContext.GetObjectKeeper<T_Device>());
            // Reading twice returns the same object, so a read does not clear the keeper.
            Assert.Same(device, DBContext.GetObjectKeeper<T_Device>());

            var objects = new List<object> { device, "caller" };
            DBContext.SetObjectKeeper(objects);
            // A new SetObjectKeeper replaces the earlier object, so the device can no longer be
            // read back.
            Assert.Null(DBContext.GetObjectKeeper<T_Device>());
            Assert.Same(objects, DBContext.GetObjectKeeper<List<object>>());
        }

        [Fact]
        public void RestoringACodeNeverBackedUpFailsAndKeepsTheDatabase()
        {
            var said = new List<string>();
            DBContextDatabaseCloudEvent handler = (s, e) => said.Add(e.GetInfo());
            var place = new T_Place { F_Name = "Kept" };
            DB_Place.AddPlace(place);
            DBContext.Instance.DbBackUpRestoreCloudEvent += handler;
            try
            {
                // A code with no backup in the cloud must end in a failure event, not an
                // exception.
                DBContext.Instance.RestoreDBFromCloud("NEVERBACKEDUP");
                // Exactly one event, "restore@fail", is raised; no success or progress message
                // comes before it.
                Assert.Equal(new[] { "restore@fail" }, said);
                // The place added before the restore is still there, so a failed restore leaves
                // the local file as it was.
                Assert.Equal("Kept", DB_Place.PlaceInfo(place.F_ID).F_Name);
            }
            finally
            {
                DBContext.Instance.DbBackUpRestoreCloudEvent -= handler;
            }
        }
    }
}
