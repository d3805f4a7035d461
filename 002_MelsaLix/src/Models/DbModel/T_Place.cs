/*
 * Maps a T_Place row for sqlite-net; DB_Place reads and writes these rows, and rooms point to them
 * through T_Room.F_PlaceID.
 */
using SQLite;

namespace MelsaLix.Models.DbModel
{
    [Table("T_Place")]
    public class T_Place
    {
        /// <summary>
        /// SQLite assigns this on insert, and DB_Place's Update and Delete identify the row by it.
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
        [Column("F_Lat")]
        public string F_Lat
        {
            get;
            set;
        }
        [Column("F_Long")]
        public string F_Long
        {
            get;
            set;
        }
        [Column("F_TimeZoneID")]
        public int F_TimeZoneID
        {
            get;
            set;
        }
        [Column("F_CityID")]
        public int F_CityID
        {
            get;
            set;
        }
        /// <summary>
        /// sqlite-net stores a byte array as a BLOB column.
        /// </summary>
        [Column("F_Picture")]
        public byte[] F_Picture
        {
            get;
            set;
        }
        /// <summary>
        /// Formatting a place as text gives its name.
        /// </summary>
        public override string ToString()
        {
            return F_Name;
        }

    }
}
