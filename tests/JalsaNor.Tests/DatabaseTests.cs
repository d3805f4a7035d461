using System.Collections.Generic;
using System.IO;
using MelsaLix.Models.DbModel;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// Homes and rooms in the local database file, and the change event that screens wait on.
    /// </summary>
    public class DatabaseTests
    {
        static DatabaseTests()
        {
            if (DBContext.dbpath == null)
                DBContext.dbpath = Path.Combine(Path.GetTempPath(), "jalsanor-tests-" + System.Guid.NewGuid().ToString("N") + ".db");
        }

        [Fact]
        public void PlacesAndRoomsAreAddedUpdatedAndDeletedWithTheChangeEvent()
        {
            var changes = new List<DbChangeInfo>();
            DBContextTableChangeEvent handler = (s, e) => changes.Add(e.GetInfo());
            DBContext.Instance.DbContextEvent += handler;
            try
            {
                var place = new T_Place { F_Name = "Villa" };
                Assert.True(DB_Place.AddPlace(place));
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
                Assert.False(DB_Place.DeletePlace(place.F_ID));

                Assert.Equal(new[] { DbActionType.Insert, DbActionType.Insert, DbActionType.Update, DbActionType.Delete, DbActionType.Delete },
                    changes.ConvertAll(c => c.actionType));
                Assert.Equal(typeof(T_Place), changes[0].ValutType);
                Assert.Same(place, changes[2].Value);
            }
            finally
            {
                DBContext.Instance.DbContextEvent -= handler;
            }
        }
    }
}
