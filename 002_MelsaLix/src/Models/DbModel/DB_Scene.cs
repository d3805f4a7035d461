/*
 * Reads and writes scene rows in the T_Scene table through DBContext.Instance and its SqlContext
 * connection, following the same pattern as DB_Device. Reads return null on any exception, so null
 * means failure and an empty list means no match. AddOrUpdate and DeleteScene run their change in
 * a transaction, commit, and then raise a DbChangeInfo event via InvokeEvent. Any failure in them
 * returns false.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace MelsaLix.Models.DbModel
{
    public class DB_Scene
    {
        public static List<T_Scene> GetAllScenes()
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // All rows are loaded and then sorted in memory by F_Index, not by F_ID.
                var query = from o in myContext.SqlContext.Table<T_Scene>().ToList() orderby o.F_Index select o;

                var result = query.ToList();
                return result;
            } 
            catch (Exception)
            {
                return null;
            }
        }

        public static List<T_Scene> GetScenesByRoom(int RoomID)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // No ordering is applied here. Null means the query failed, and an empty list
                // means the room has no scenes.
                var result = myContext.SqlContext.Table<T_Scene>().Where(o => o.F_RoomID.Equals(RoomID)).ToList();
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static List<T_Scene> GetScenesByPlace(int PlaceID)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                var result = myContext.SqlContext.Table<T_Scene>().Where(o => o.F_PlaceID.Equals(PlaceID)).ToList();
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static T_Scene SceneInfo(int Id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                var result = myContext.SqlContext.Table<T_Scene>().Where(o => o.F_ID == Id).FirstOrDefault();
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool AddOrUpdate(T_Scene obj)
        {
            try
            {
                // F_ID alone decides the branch: a matching row is updated, and otherwise the
                // scene is inserted, for example a new scene with F_ID 0, which gets an
                // AutoIncrement key.
                if (SceneInfo(obj.F_ID) != null)
                {
                    DBContext myContext = DBContext.Instance;
                    myContext.SqlContext.RunInTransaction(() => { myContext.SqlContext.Update(obj); });
                    myContext.SqlContext.Commit();

                    DbChangeInfo changeEvent = new DbChangeInfo();
                    changeEvent.actionType = DbActionType.Update;
                    changeEvent.Value = obj;
                    changeEvent.ValutType = obj.GetType();
                    // The event comes after the commit, so a failing Update or Commit skips it and
                    // returns false.
                    myContext.InvokeEvent(changeEvent);
                    

                    return true;
                }
                else
                {
                    DBContext myContext = DBContext.Instance;
                    myContext.SqlContext.RunInTransaction(() => { myContext.SqlContext.Insert(obj); });
                    myContext.SqlContext.Commit();

                    DbChangeInfo changeEvent = new DbChangeInfo();
                    changeEvent.actionType = DbActionType.Insert;
                    changeEvent.Value = obj;
                    changeEvent.ValutType = obj.GetType();
                    myContext.InvokeEvent(changeEvent);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DeleteScene(int id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;

                // The scene is captured before deletion so the event can carry it. For an unknown
                // id it is null, and obj.GetType() sends control to the catch, which returns
                // false.
                T_Scene obj = SceneInfo(id);
                // The row is deleted here outside a transaction. Any exception from the lookup and
                // delete inside the transaction below is ignored, so the commit and event still
                // follow.
                myContext.SqlContext.Delete(SceneInfo(id));

                myContext.SqlContext.RunInTransaction(
                            () =>
                            {
                                try
                                {
                                    myContext.SqlContext.Delete(SceneInfo(id));

                                }
                                catch (Exception)
                                {
                                }
                            });
                myContext.SqlContext.Commit();

                DbChangeInfo changeEvent = new DbChangeInfo();
                changeEvent.actionType = DbActionType.Delete;
                changeEvent.Value = obj;
                changeEvent.ValutType = obj.GetType();
                myContext.InvokeEvent(changeEvent);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
