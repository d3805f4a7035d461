/*
 * Reads and writes T_Room rows on the DBContext singleton's SqlContext connection, and computes
 * the next sort position for a room within a place. Every write follows one pattern: the Insert,
 * Update or Delete runs inside RunInTransaction, Commit is called, and a DbChangeInfo carrying the
 * action and the row goes to InvokeEvent before the method returns true. When an exception is
 * thrown, reads return null, the index method returns 0, and writes return false without raising
 * an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelsaLix.Models.DbModel
{

    public class DB_Room
    {
        public static List<T_Room> GetAllRooms()
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                List<T_Room> result = myContext.SqlContext.Table<T_Room>().ToList().OrderBy(r => r.F_ID).ToList();
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static List<T_Room> GetRoomByPlace(int PlaceID)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // Rooms of one place come back ordered by F_SortIndex, the position that
                // GetNewRoomIndexForPlace extends, whereas GetAllRooms orders by F_ID.
                List<T_Room> result = myContext.SqlContext.Table<T_Room>().Where(o => o.F_PlaceID == PlaceID).OrderBy(m => m.F_SortIndex).ToList();
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static int GetNewRoomIndexForPlace(int PlaceID)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // Takes the room with the highest F_SortIndex in the place, so with indices 0, 1
                // and 4 the method returns 5. If the place has no rooms, last is null and the
                // dereference throws. The catch then returns 0, so the first room of a place gets
                // index 0.
                T_Room last = myContext.SqlContext.Table<T_Room>().Where(o => o.F_PlaceID == PlaceID).OrderByDescending(m => m.F_SortIndex).FirstOrDefault();
                return (last.F_SortIndex + 1);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }


        public static T_Room RoomInfo(int Id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                T_Room result = myContext.SqlContext.Table<T_Room>().Where(o => o.F_ID == Id).FirstOrDefault();
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static bool AddRoom(T_Room obj)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                myContext.SqlContext.RunInTransaction(() =>
                {
                    myContext.SqlContext.Insert(obj);
                });
                myContext.SqlContext.Commit();
                DbChangeInfo infoD = new DbChangeInfo()
                {
                    actionType = DbActionType.Insert,
                    Value = obj,
                    ValutType = obj.GetType(),
                };
                myContext.InvokeEvent(infoD);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public static bool UpdateRoom(T_Room obj)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                myContext.SqlContext.RunInTransaction(() =>
                {
                    // Update finds the row by obj.F_ID, so the object must come from an earlier
                    // read or insert.
                    myContext.SqlContext.Update(obj);
                });
                myContext.SqlContext.Commit();
                DbChangeInfo infoD = new DbChangeInfo()
                {
                    actionType = DbActionType.Update,
                    Value = obj,
                    ValutType = obj.GetType(),
                };
                myContext.InvokeEvent(infoD);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public static bool DeleteRoom(int id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;

                // The row is looked up first so the event carries the removed object. An unknown
                // id leaves obj null, and the method ends in the catch and returns false.
                T_Room obj = RoomInfo(id);
                myContext.SqlContext.RunInTransaction(() =>
                {
                    myContext.SqlContext.Delete(obj);
                });
                myContext.SqlContext.Commit();
                DbChangeInfo infoD = new DbChangeInfo()
                {
                    actionType = DbActionType.Delete,
                    Value = obj,
                    ValutType = obj.GetType(),
                };
                myContext.InvokeEvent(infoD);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


    }

}
