/*
 * Reads device categories through the shared DBContext singleton's SqlSecondContext connection,
 * either all rows or one row by id. Every exception is swallowed and turned into null, so callers
 * must treat null as failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelsaLix.Models.DbModel
{

    public class DB_DeviceCategory
    {
        public static List<T_DeviceCategory> GetAllCategory()
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                // The first ToList loads the whole table, and the sort by F_ID then runs in
                // memory.
                List<T_DeviceCategory> result = myContext.SqlSecondContext.Table<T_DeviceCategory>().ToList().OrderBy(r => r.F_ID).ToList();
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public static T_DeviceCategory CategoryInfo(int Id)
        {
            try
            {
                DBContext myContext = DBContext.Instance;
                T_DeviceCategory result = myContext.SqlSecondContext.Table<T_DeviceCategory>().Where(o => o.F_ID == Id).FirstOrDefault();
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

    }
}
