/*
 * Describes reading or setting a device's protocol link; only SBUS fields exist: port, brand,
 * subnet and device IDs, and a remark.
 */
using MelsaLix;
using Newtonsoft.Json;

namespace MelsaLix.Models.PropertyModel
{
    public class OtherProtocolSettingModel
    {
        public string deviceID { get; set; }
        public OtherProtocolTypeOfSetting TypeOfSetting { get; set; }
        public OtherProtocolModeOfSetting ModeOfSetting { get; set; }
        public int SBUS_PORT { get; set; }
        public SBUSBrands SBUS_Brand { get; set; }
        public int SBUS_SubnetID { get; set; }
        public int SBUS_DeviceID { get; set; }
        public string SBUS_Remark { get; set; }
        /// <summary>
        /// Request aliases Read (0) and Indication aliases Modify (1).
        /// </summary>
        public enum OtherProtocolTypeOfSetting { Read, Modify, Request = Read, Indication = Modify }
        public enum OtherProtocolModeOfSetting
        {
            SBUS, KNX, MODBUS,
            // The compatibility screen sends and reads only the SBUS fields.
            None = SBUS
        }
        /// <summary>
        /// NONE is 0, so an unset SBUS_Brand reads NONE.
        /// </summary>
        public enum SBUSBrands { NONE, SMARTCLOUD, MIRACLE}
    }
}
