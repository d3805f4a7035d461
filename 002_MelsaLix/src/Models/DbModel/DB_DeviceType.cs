/*
 * Reads device types from SqlSecondContext through the DBContext singleton: the full list, the
 * types in one category, or a single type by id. Each method catches every exception and returns
 * null, so null signals failure rather than an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelsaLix.Models.DbModel
{

    public class DB_DeviceType
    {
        public static List<T_DeviceTypes> GetAllDeviceTypes()
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // The whole table is loaded first, then sorted by F_ID in memory.
                List<T_DeviceTypes> result = myContext.SqlSecondContext.Table<T_DeviceTypes>().ToList().OrderBy(r => r.F_ID).ToList();
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static List<T_DeviceTypes> GetDevicesByCategory(int CategoryID)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // Filters on F_CategoryID, which holds a T_DeviceCategory F_ID. No ordering is
                // applied, and a category with no types gives an empty list, not null.
                List<T_DeviceTypes> result = myContext.SqlSecondContext.Table<T_DeviceTypes>().Where(o => o.F_CategoryID == CategoryID).ToList();
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        public static T_DeviceTypes DeviceTypeInfo(int Id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // FirstOrDefault gives null for an unknown id, the same value the error path
                // returns.
                T_DeviceTypes result = myContext.SqlSecondContext.Table<T_DeviceTypes>().Where(o => o.F_ID == Id).FirstOrDefault();
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }



    }

}
