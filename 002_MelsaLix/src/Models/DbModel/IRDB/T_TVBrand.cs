/*
 * Maps the SQLite table T_TVBrand: brand names keyed by an auto-increment F_ID.
 */
using SQLite;

namespace MelsaLix.Models.DbModel.IRDB
{
    [Table("T_TVBrand")]
    public class T_TVBrand
    {
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID { get; set; }
        [Column("F_Name")]
        public string F_Name { get; set; }
    }
}
