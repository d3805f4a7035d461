/*
 * Maps one scene command to a row of the T_SceneCommands table through SQLite attributes. A row
 * ties a device, named by UID and type number, to a scene, and keeps its settings in numbered
 * slots: ten integers and ten strings.
 */
using SQLite;

namespace MelsaLix.Models.DbModel
{
    [Table("T_SceneCommands")]
    public class T_SceneCommands
    {
        /// <summary>
        /// SQLite assigns this key on insert. DB_SceneCommands looks rows up by it to choose
        /// between update and insert.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID { get; set; }

        /// <summary>
        /// GetSceneCommandsBySceneID and DeleteCommandsForScene group rows by this value.
        /// </summary>
        [Column("F_SceneID")]
        public int F_SceneID { get; set; }

        [Column("F_DeviceUID")]
        public string F_DeviceUID { get; set; }

        [Column("F_DeviceType")]
        public int F_DeviceType { get; set; }

        #region blind

        [Column("F_Extra1")]
        public int F_Extra1 { get; set; }

        [Column("F_Extra2")]
        public int F_Extra2 { get; set; }

        [Column("F_Extra3")]
        public int F_Extra3 { get; set; }

        #endregion

        #region rgb

        [Column("F_Extra4")]
        public int F_Extra4 { get; set; }
        
        [Column("F_Extra5")]
        public int F_Extra5 { get; set; }
        
        [Column("F_Extra6")]
        public int F_Extra6 { get; set; }
        
        [Column("F_Extra7")]
        public int F_Extra7 { get; set; }
        
        [Column("F_Extra8")]
        public int F_Extra8 { get; set; }
        
        [Column("F_Extra9")]
        public int F_Extra9 { get; set; }
        
        [Column("F_Extra10")]
        public int F_Extra10 { get; set; }
        
        /// <summary>
        /// This slot sits in the rgb region but, unlike F_Extra4 to F_Extra10, holds a string.
        /// </summary>
        [Column("F_Extra11")]
        public string F_Extra11 { get; set; }

        #endregion

       [Column("F_Extra12")]
        public string F_Extra12 { get; set; }

        [Column("F_Extra13")]
        public string F_Extra13 { get; set; }

        [Column("F_Extra14")]
        public string F_Extra14 { get; set; }

        [Column("F_Extra15")]
        public string F_Extra15 { get; set; }

        [Column("F_Extra16")]
        public string F_Extra16 { get; set; }

        [Column("F_Extra17")]
        public string F_Extra17 { get; set; }

        [Column("F_Extra18")]
        public string F_Extra18 { get; set; }

        [Column("F_Extra19")]
        public string F_Extra19 { get; set; }

        [Column("F_Extra20")]
        public string F_Extra20 { get; set; }

    }
}
