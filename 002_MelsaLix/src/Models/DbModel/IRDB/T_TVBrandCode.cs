/*
 * Maps the SQLite table T_TVBrandCode: each row links a brand ID to a code ID, and a brand may
 * have several rows.
 */
using SQLite;

namespace MelsaLix.Models.DbModel.IRDB
{
    [Table("T_TVBrandCode")]
    public class T_TVBrandCode
    {
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID { get; set; }
        [Column("F_BrandID")]
        public int F_BrandID { get; set; }
        [Column("F_CodeID")]
        public int F_CodeID { get; set; }
    }
}
