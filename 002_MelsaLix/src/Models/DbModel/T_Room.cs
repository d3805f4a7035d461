/*
 * Maps a T_Room row for sqlite-net; DB_Room reads and writes these rows.
 */
using SQLite;

namespace MelsaLix.Models.DbModel
{
    [Table("T_Room")]
    public class T_Room
    {
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID
        {
            get;
            set;
        }
        /// <summary>
        /// Holds the owning place's F_ID, and GetRoomByPlace and GetNewRoomIndexForPlace filter on
        /// it.
        /// </summary>
        [Column("F_PlaceID")]
        public int F_PlaceID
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
        [Column("F_Floor")]
        public string F_Floor
        {
            get;
            set;
        }
        [Column("F_Picture")]
        public byte[] F_Picture
        {
            get;
            set;
        }
        /// <summary>
        /// Gives the room's position within its place; GetNewRoomIndexForPlace returns one past the
        /// current highest value.
        /// </summary>
        [Column("F_SortIndex")]
        public int F_SortIndex
        {
            get;
            set;
        }

        public override string ToString()
        {
            return F_Name;
        }

    }
}
