/*
 * Maps one row of the T_Scene table through the SQLite library's attributes, with an AutoIncrement
 * key, place and room ids, image fields and ten spare columns, and DB_Scene reads and writes it.
 */
using SQLite;

namespace MelsaLix.Models.DbModel
{
    [Table("T_Scene")]
    public class T_Scene
    {
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID { get; set; }

        /// <summary>
        /// DB_Scene.GetAllScenes sorts scenes by this value.
        /// </summary>
        [Column("F_Index")]
        public int F_Index { get; set; }

        [Column("F_SceneName")]
        public string F_SceneName { get; set; }
        [Column("F_PlaceID")]
        public int F_PlaceID { get; set; }
        [Column("F_RoomID")]
        public int F_RoomID { get; set; }

        [Column("F_ImageFromResource")]
        public int F_ImageFromResource { get; set; }
        /// <summary>
        /// This column is named F_ImageFromResourceID, whereas T_Device names its matching column
        /// F_ImageResourceID.
        /// </summary>
        [Column("F_ImageFromResourceID")]
        public string F_ImageFromResourceID { get; set; }

        /// <summary>
        /// F_Extra1 to F_Extra5 are integers and F_Extra6 to F_Extra10 are strings.
        /// </summary>
        [Column("F_Extra1")]
        public int F_Extra1 { get; set; }
        [Column("F_Extra2")]
        public int F_Extra2 { get; set; }
        [Column("F_Extra3")]
        public int F_Extra3 { get; set; }
		[Column("F_Extra4")]
		public int F_Extra4 { get; set; }
		[Column("F_Extra5")]
		public int F_Extra5 { get; set; }
		[Column("F_Extra6")]
		public string F_Extra6 { get; set; }
		[Column("F_Extra7")]
		public string F_Extra7 { get; set; }
		[Column("F_Extra8")]
		public string F_Extra8 { get; set; }
		[Column("F_Extra9")]
		public string F_Extra9 { get; set; }
		[Column("F_Extra10")]
		public string F_Extra10 { get; set; }


		/// <summary>
		/// Returns the scene name, which is null when F_SceneName is unset.
		/// </summary>
		public override string ToString()
		{
			return F_SceneName;
		}
    }


}
