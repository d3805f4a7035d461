/*
 * Reads and writes scene command rows in the SQLite database reached through the shared
 * DBContext.Instance. The select methods return null on any exception, so callers must tell null
 * (failure) apart from an empty list (no rows). AddOrUpdate and the deletes first look the row up
 * by F_ID. After each successful write the method commits and raises a DbChangeInfo that carries
 * the action type and the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static MelsaLix.Models.DbModel.DBContext;

namespace MelsaLix.Models.DbModel
{
    public class DB_SceneCommands
    {

        #region select
        /// <summary>
        /// Loads the whole table and sorts it by F_ID in memory, so the list is in ascending ID
        /// order.
        /// </summary>
        public static List<T_SceneCommands> GetAllSceneCommands()
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                var infos = myContext.SqlContext.Table<T_SceneCommands>().ToList().OrderBy(r => r.F_ID).ToList();
                return infos;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A scene with no commands gives an empty list; only an exception gives null.
        /// </summary>
        public static List<T_SceneCommands> GetSceneCommandsBySceneID(int SceneID)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                var infos = myContext.SqlContext.Table<T_SceneCommands>().Where(o => o.F_SceneID.Equals(SceneID)).ToList();
                return infos;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null both when no row has this F_ID and when the query throws.
        /// </summary>
        public static T_SceneCommands SceneCommandInfo(int Id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                var info = myContext.SqlContext.Table<T_SceneCommands>().Where(o => o.F_ID == Id).FirstOrDefault();
                return info;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #endregion

        #region edit

        /// <summary>
        /// An object whose F_ID matches no row is inserted, for example a new object with F_ID 0,
        /// since SQLite auto-increment keys start at 1. A match is updated. Any exception returns
        /// false, and no event is raised if it happens before InvokeEvent.
        /// </summary>
        public static bool AddOrUpdate(T_SceneCommands obj)
        {
            try
            {
                var info = SceneCommandInfo(obj.F_ID);

                if (info != null)
                {
                    DBContext myContext = DBContext.Instance;

                    myContext.SqlContext.Update(obj);

                    myContext.SqlContext.RunInTransaction(() =>
                    {

                        myContext.SqlContext.Update(obj);
                    });

                    myContext.SqlContext.Commit();
                    var info2 = new DbChangeInfo { actionType = DbActionType.Update, Value = obj, ValutType = obj.GetType() };
                    myContext.InvokeEvent(info2);
                    return true;
                }
                else
                {
                    DBContext myContext = DBContext.Instance;

                    myContext.SqlContext.RunInTransaction(() =>
                    {
                       
                        myContext.SqlContext.Insert(obj);
                    });

                    myContext.SqlContext.Commit();

                    var info2 = new DbChangeInfo { actionType = DbActionType.Insert, Value = obj, ValutType = obj.GetType() };
                    myContext.InvokeEvent(info2);
                    return true;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The row is fetched first so the Delete event can carry it. For an id with no row, info
        /// is null, so info.GetType() throws at the latest and the method returns false without an
        /// event.
        /// </summary>
        public static bool DeleteSceneCommand(int id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;

                var info = SceneCommandInfo(id);
                myContext.SqlContext.Delete(SceneCommandInfo(id));

                myContext.SqlContext.RunInTransaction(() =>
                {
                    try
                    {
                        myContext.SqlContext.Delete(SceneCommandInfo(id));
                    }catch(Exception ex)
                    {

                    }
                });
                myContext.SqlContext.Commit();

                var info2 = new DbChangeInfo { actionType = DbActionType.Delete, Value = info, ValutType = info.GetType() };
                myContext.InvokeEvent(info2);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Each command is deleted in its own transaction and raises its own event. True means only
        /// that the loop finished, because each DeleteSceneCommand result is ignored. A scene with
        /// no commands also returns true.
        /// </summary>
        public static bool DeleteCommandsForScene(int SceneId)
        {
            try
            {
                var sceneCommands = GetSceneCommandsBySceneID(SceneId);

                foreach(var item in sceneCommands)
                {
                    DeleteSceneCommand(item.F_ID);
                }
               
                return true;

            }catch(Exception ex)
            {
                return false;
            }
        }

        #endregion

    }
}
