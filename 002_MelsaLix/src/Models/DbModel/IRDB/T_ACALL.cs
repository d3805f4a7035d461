/*
 * Maps the SQLite table T_ACALL: code strings keyed by an auto-increment F_ID.
 */
using SQLite;

namespace MelsaLix.Models.DbModel.IRDB
{
    [Table("T_ACALL")]
    public class T_ACALL
    {
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID { get; set; }
        [Column("F_Code")]
        public string F_Code { get; set; }
    }
}
