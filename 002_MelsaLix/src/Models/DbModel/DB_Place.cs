/*
 * Reads and writes T_Place rows on the DBContext singleton's SqlContext connection. Each write
 * runs its Insert, Update or Delete inside RunInTransaction and calls Commit. It then hands a
 * DbChangeInfo describing the action and the row to the context's InvokeEvent and returns true.
 * Reads return null and writes return false when anything throws, so a failed write raises no
 * change event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace MelsaLix.Models.DbModel
{

    public class DB_Place
    {
        public static List<T_Place> GetAllPlaces()
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                List<T_Place> result = myContext.SqlContext.Table<T_Place>().ToList().OrderBy(r => r.F_ID).ToList();
                return result;
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, this one writes the exception to the console
                // before returning null.
                Console.WriteLine("EXCEPTIONMNNNNNNNN "+ex);
                return null;
            }
        }

        public static T_Place PlaceInfo(int Id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                T_Place result = myContext.SqlContext.Table<T_Place>().Where(o => o.F_ID == Id).FirstOrDefault();
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static bool AddPlace(T_Place obj)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                myContext.SqlContext.RunInTransaction(() =>
                {
                    myContext.SqlContext.Insert(obj);
                });

                myContext.SqlContext.Commit();
                // This is built only after the database call and Commit have succeeded. It carries
                // the action, the row object itself and its runtime type to listeners of the
                // context's event.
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

        public static bool UpdatePlace(T_Place obj)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                myContext.SqlContext.RunInTransaction(() =>
                {
                    // Update finds the stored row by obj's primary key F_ID, so obj must carry the
                    // id of an existing row.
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

        public static bool DeletePlace(int id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // The row is fetched first so the event can carry the deleted object. For an
                // unknown id, obj is null and obj.GetType() throws at the latest, so the method
                // returns false without raising an event.
                T_Place obj = PlaceInfo(id);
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
