/*
 * Maps rows of the T_DeviceType table for sqlite-net; the table name comes from the Table
 * attribute rather than the class name. DB_DeviceType reads these rows and selects them by
 * category. Besides identity and display fields, each row carries several instruction texts stored
 * as plain strings.
 */
using SQLite;

namespace MelsaLix.Models.DbModel
{
    [Table("T_DeviceType")]
    public class T_DeviceTypes
    {
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID
        {
            get;
            set;
        }
        /// <summary>
        /// Holds the F_ID of a T_DeviceCategory row, and GetDevicesByCategory filters on it. No
        /// foreign key is declared.
        /// </summary>
        [Column("F_CategoryID")]
        public int F_CategoryID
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
        [Column("F_InstructionBody")]
        public string F_InstructionBody
        {
            get;
            set;
        }
        [Column("F_ResetInstruction")]
        public string F_ResetInstruction
        {
            get;
            set;
        }
        [Column("F_APInstructionBody")]
        public string F_APInstructionBody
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

        /// <summary>
        /// The EN and AR suffixed columns are parallel variants of the instruction texts above, and
        /// the reset instruction has no AR column.
        /// </summary>
        [Column("F_InstructionBodyEN")]
        public string F_InstructionBodyEN
        {
            get;
            set;
        }
        [Column("F_ResetInstructionEN")]
        public string F_ResetInstructionEN
        {
            get;
            set;
        }
        [Column("F_APInstructionBodyEN")]
        public string F_APInstructionBodyEN
        {
            get;
            set;
        }

        [Column("F_InstructionBodyAR")]
        public string F_InstructionBodyAR
        {
            get;
            set;
        }

        [Column("F_APInstructionBodyAR")]
        public string F_APInstructionBodyAR
        {
            get;
            set;
        }

       
    }
}
