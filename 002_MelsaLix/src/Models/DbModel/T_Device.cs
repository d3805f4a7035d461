/*
 * Maps one row of the T_Device table through the SQLite library's attributes, which fix the table
 * and column names, the key and a uniqueness rule. DB_Device reads and writes instances of this
 * class directly. Each row holds room and place ids, a UID and name, third-party ids, image data,
 * status bytes, hardware and software numbers, an IP address and twenty spare columns.
 */
using SQLite;

namespace MelsaLix.Models.DbModel
{
    [Table("T_Device")]
    public class T_Device
    {
        /// <summary>
        /// DB_Device uses F_ID to choose between insert and update, so an instance left at 0 is
        /// inserted by AddOrUpdate when no row has id 0.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("F_ID")]
        public int F_ID { get; set; }
        [Column("F_RoomID")]
        public int F_RoomID { get; set; }
        [Column("F_PlaceID")]
        public int F_PlaceID { get; set; }
        [Column("F_DeviceType")]
        public int F_DeviceType { get; set; }
        [Column("F_DeviceCategory")]
        public int F_DeviceCategory { get; set; }

        /// <summary>
        /// A second row with the same F_DeviceUID is rejected, so such an insert throws.
        /// DeviceInfo(string) and CheckDeviceUID look devices up by this value.
        /// </summary>
        [Unique]
        [Column("F_DeviceUID")]
        public string F_DeviceUID { get; set; }
        [Column("F_DeviceName")]
        public string F_DeviceName { get; set; }

        [Column("F_ThirdPartySID")]
        public int F_ThirdPartySID { get; set; }
        [Column("F_ThirdPartyDID")]
        public int F_ThirdPartyDID { get; set; }
        [Column("F_ThirdPartyType")]
        public int F_ThirdPartyType { get; set; }

        [Column("F_ImageFromResource")]
        public int F_ImageFromResource { get; set; }
        [Column("F_ImageResourceID")]
        public string F_ImageResourceID { get; set; }
        /// <summary>
        /// Both byte arrays are stored as blob columns and may be null.
        /// </summary>
        [Column("F_ImageBlob")]
        public byte[] F_ImageBlob { get; set; }
        [Column("F_LastStatus")]
        public byte[] F_LastStatus { get; set; }

        [Column("F_ProductCode")]
        public string F_ProductCode { get; set; }
        [Column("F_WorkingMode")]
        public int F_WorkingMode { get; set; }

        /// <summary>
        /// F_Extra1 to F_Extra10 hold strings and F_Extra11 to F_Extra20 hold integers.
        /// </summary>
        [Column("F_Extra1")]
        public string F_Extra1 { get; set; }
        [Column("F_Extra2")]
        public string F_Extra2 { get; set; }
        [Column("F_Extra3")]
        public string F_Extra3 { get; set; }
        [Column("F_Extra4")]
        public string F_Extra4 { get; set; }
        [Column("F_Extra5")]
        public string F_Extra5 { get; set; }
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
        [Column("F_Extra11")]
        public int F_Extra11 { get; set; }
        [Column("F_Extra12")]
        public int F_Extra12 { get; set; }
        [Column("F_Extra13")]
        public int F_Extra13 { get; set; }
        [Column("F_Extra14")]
        public int F_Extra14 { get; set; }
        [Column("F_Extra15")]
        public int F_Extra15 { get; set; }
        [Column("F_Extra16")]
        public int F_Extra16 { get; set; }
        [Column("F_Extra17")]
        public int F_Extra17 { get; set; }
        [Column("F_Extra18")]
        public int F_Extra18 { get; set; }
        [Column("F_Extra19")]
        public int F_Extra19 { get; set; }
        [Column("F_Extra20")]
        public int F_Extra20 { get; set; }

        [Column("F_HardwareVersion")]
        public int F_HardwareVersion { get; set; }
        [Column("F_HardwareRevision")]
        public int F_HardwareRevision { get; set; }
        [Column("F_SoftwareVersion")]
        public int F_SoftwareVersion { get; set; }
        [Column("F_SoftwareRevision")]
        public int F_SoftwareRevision { get; set; }

        [Column("F_IPAddress")]
        public string F_IPAddress { get; set; }

		/// <summary>
		/// Returns the device name, which is null when F_DeviceName is unset.
		/// </summary>
		public override string ToString()
		{
			return F_DeviceName;
		}
	}


}
