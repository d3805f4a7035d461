/*
 * Maps the SQLite table T_ACBrand: brand names keyed by an auto-increment F_ID.
 */
using SQLite;

namespace MelsaLix.Models.DbModel.IRDB
{
    [Table("T_ACBrand")]
    public class T_ACBrand
    {
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID { get; set; }
        [Column("F_Name")]
        public string F_Name { get; set; }
    }
}
