/*
 * Maps the SQLite table T_TVALL: code strings with an integer decode type, keyed by an
 * auto-increment F_ID.
 */
using SQLite;

namespace MelsaLix.Models.DbModel.IRDB
{
    [Table("T_TVALL")]
    public class T_TVALL
    {
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID { get; set; }
        [Column("F_DecodeType")]
        public int F_DecodeType { get; set; }
        [Column("F_Code")]
        public string F_Code { get; set; }
    }
}
