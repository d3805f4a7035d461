/*
 * Static readers over DBContext.Instance.SqlSecondContext for the AC and TV infrared tables, built
 * as two parallel sets of the same shape. A caller picks a brand from a list sorted by name, loads
 * that brand's code rows by F_BrandID, then fetches a code row by id. Single-row lookups return
 * the first row whose F_ID matches, or the type's default when none does. The list readers return
 * an empty list when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.DbModel.IRDB;

namespace JalsaNor.Models
{
    /// <summary>
    /// Reads the IR code tables: the AC and TV brands, each brand's codes (T_*BrandCode rows, in
    /// id order, whose F_ID the device keeps as its code index), and the code strings.
    /// </summary>
    public static class IRDBModel
    {
        /// <summary>
        /// Sorted by F_Name, not by id, so a brand's place in this list is not its id.
        /// </summary>
        public static List<T_ACBrand> AcBandsList()
        {
            return DBContext.Instance.SqlSecondContext.Table<T_ACBrand>().OrderBy(x => x.F_Name).ToList();
        }

        public static T_ACBrand GetBrandInfo(int brandID)
        {
            return DBContext.Instance.SqlSecondContext.Table<T_ACBrand>().Where(x => x.F_ID == brandID).FirstOrDefault();
        }

        public static T_ACBrandCode GetBrandCodeInfo(int brandCodeID)
        {
            return DBContext.Instance.SqlSecondContext.Table<T_ACBrandCode>().Where(x => x.F_ID == brandCodeID).FirstOrDefault();
        }

        /// <summary>
        /// Sorted by F_ID, so list position follows id order: rows with ids 7, 3 and 12 come back
        /// as 3, 7, 12. A brand with no rows gives an empty list.
        /// </summary>
        public static List<T_ACBrandCode> GetACBrandCode(int brandID)
        {
            return DBContext.Instance.SqlSecondContext.Table<T_ACBrandCode>().Where(x => x.F_BrandID == brandID).OrderBy(x => x.F_ID).ToList();
        }

        /// <summary>
        /// The code id is matched against T_ACALL.F_ID.
        /// </summary>
        public static T_ACALL GetACCode(int codeID)
        {
            return DBContext.Instance.SqlSecondContext.Table<T_ACALL>().Where(x => x.F_ID == codeID).FirstOrDefault();
        }

        public static List<T_TVBrand> TVBandsList()
        {
            return DBContext.Instance.SqlSecondContext.Table<T_TVBrand>().OrderBy(x => x.F_Name).ToList();
        }

        public static T_TVBrand GetTVBrandInfo(int brandID)
        {
            return DBContext.Instance.SqlSecondContext.Table<T_TVBrand>().Where(x => x.F_ID == brandID).FirstOrDefault();
        }

        public static T_TVBrandCode GetTVBrandCodeInfo(int brandCodeID)
        {
            return DBContext.Instance.SqlSecondContext.Table<T_TVBrandCode>().Where(x => x.F_ID == brandCodeID).FirstOrDefault();
        }

        /// <summary>
        /// Same id ordering as GetACBrandCode, over the TV tables.
        /// </summary>
        public static List<T_TVBrandCode> GetTVBrandCode(int brandID)
        {
            return DBContext.Instance.SqlSecondContext.Table<T_TVBrandCode>().Where(x => x.F_BrandID == brandID).OrderBy(x => x.F_ID).ToList();
        }

        public static T_TVALL GetTVCode(int codeID)
        {
            return DBContext.Instance.SqlSecondContext.Table<T_TVALL>().Where(x => x.F_ID == codeID).FirstOrDefault();
        }
    }
}
