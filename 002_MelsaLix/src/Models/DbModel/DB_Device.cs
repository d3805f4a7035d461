/*
 * Reads and writes device rows in the T_Device table through the shared DBContext.Instance and its
 * SqlContext connection. Read methods turn any exception into null, so callers must treat null as
 * failure and an empty list as no match. Write methods check existence by F_ID, run the change in
 * a transaction and commit. Only then do they raise a DbChangeInfo event through InvokeEvent, so
 * listeners see changes that are already written. A failed write returns false instead of
 * throwing.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace MelsaLix.Models.DbModel
{
    public class DB_Device
    {
        public static List<T_Device> GetAllDevices()
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // ToList runs before orderby, so every row is loaded and then sorted by F_ID in
                // memory.
                var query = from o in myContext.SqlContext.Table<T_Device>().ToList() orderby o.F_ID select o;

                var result = query.ToList();
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static List<T_Device> GetDevicesByRoom(int RoomID)
        {
            try
            {
				DBContext myContext = DBContext.Instance;
				// No ordering is applied here. Null means the query failed, and an empty list
				// means no device has this room id.
				var result = myContext.SqlContext.Table<T_Device>().Where(o => o.F_RoomID.Equals(RoomID)).ToList();
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

		public static List<T_Device> GetDevicesByPlace(int PlaceID)
		{
			try
			{
				DBContext myContext = DBContext.Instance;
				var result = myContext.SqlContext.Table<T_Device>().Where(o => o.F_PlaceID.Equals(PlaceID)).ToList();
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static T_Device DeviceInfo(int Id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // FirstOrDefault gives null when no row has this id, which is the same value
                // returned on an exception.
                var result = myContext.SqlContext.Table<T_Device>().Where(o => o.F_ID == Id).FirstOrDefault();
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static T_Device DeviceInfo(string Id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // Both sides are lowercased, so "AB12" matches a row stored as "ab12".
                var result = myContext.SqlContext.Table<T_Device>().Where(o => o.F_DeviceUID.ToLower() == Id.ToLower()).FirstOrDefault();
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static bool Update(T_Device obj)
        {
            try
            {
                // If no row has obj.F_ID, the method returns false without writing or raising an
                // event.
                if (DeviceInfo(obj.F_ID) != null)
                {

                    DBContext myContext = DBContext.Instance;
                    myContext.SqlContext.RunInTransaction(() => { myContext.SqlContext.Update(obj); });
                    myContext.SqlContext.Commit();

                    DbChangeInfo changeEvent = new DbChangeInfo();
                    changeEvent.actionType = DbActionType.Update;
                    changeEvent.Value = obj;
                    changeEvent.ValutType = obj.GetType();
                    // The event carries the caller's own instance and its runtime type.
                    myContext.InvokeEvent(changeEvent);


                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool AddOrUpdate(T_Device obj)
        {
            try       
            {
                // An object whose F_ID matches no row, such as a new one left at 0, takes the
                // insert branch, and the database assigns its AutoIncrement key.
                if (DeviceInfo(obj.F_ID) != null)
                {

                    DBContext myContext = DBContext.Instance;
                    myContext.SqlContext.RunInTransaction(() => { myContext.SqlContext.Update(obj); });
                    myContext.SqlContext.Commit();

                    DbChangeInfo changeEvent = new DbChangeInfo();
                    changeEvent.actionType = DbActionType.Update;
                    changeEvent.Value = obj;
                    changeEvent.ValutType = obj.GetType();
                    myContext.InvokeEvent(changeEvent);


                    return true;
                }
                else
                {
                    DBContext myContext = DBContext.Instance;
                    // If a repeated F_DeviceUID breaks the Unique constraint, the exception
                    // reaches the outer catch, and the method returns false with no event.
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

        public static bool DeleteDevice(int id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;

                // The row is read first so the event can carry it. For an unknown id, obj is null,
                // obj.GetType() throws, and the method returns false.
                T_Device obj = DeviceInfo(id);
                myContext.SqlContext.Delete(DeviceInfo(id));

                myContext.SqlContext.RunInTransaction(
                            () =>
                            {
                                // Any exception from this second lookup and delete is swallowed,
                                // so the commit and the event still happen.
                                try
                                {
                                    myContext.SqlContext.Delete(DeviceInfo(id));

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


        public static bool CheckDeviceUID(string uid)
        {

            try
            {
                DBContext myContext = DBContext.Instance;
                // Unlike DeviceInfo(string), this compares with == without lowercasing. An
                // exception gives false, the same as no match.
                T_Device result = myContext.SqlContext.Table<T_Device>().Where(o => o.F_DeviceUID == uid).FirstOrDefault();

                if (result != null) return true;
                return false;       
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
