/*
 * Maps the T_DeviceCategory table for sqlite-net. DB_DeviceCategory reads these rows, and
 * T_DeviceTypes.F_CategoryID refers to them.
 */
using SQLite;

namespace MelsaLix.Models.DbModel
{
    [Table("T_DeviceCategory")]
    public class T_DeviceCategory
    {
        /// <summary>
        /// SQLite assigns this on insert, and it is the sort key when all categories are listed.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID
        {
            get;
            set;
        }
        [Column("F_Name")]
        public string F_Name
        {
            get;
            set;
        }
      
        [Column("F_ImageResourceID")]
        public string F_ImageResourceID
        {
            get;
            set;
        }

       
        [Column("F_LocalName")]
        public string F_LocalName
        {
            get;
            set;
        }
      
    }
}
