/*
 * Holds one online device's identity, network address, BSSID, hardware and software version and
 * revision, production code, RSSI and server ping quality.
 */
using MelsaLix.Models.PropertyModel;

namespace MelsaLix.Models.OperatingModel
{
    public class OnlineDevicesModel
    {
        public string deviceID { get; set; }
        public string IPAddress { get; set; }
        public string BSSID { get; set; }
        public int HardwareVersion { get; set; }
        public int HardwareRevision { get; set; }
        public int SoftwareVersion { get; set; }
        public int SoftwareRevision { get; set; }
        public ProductionCodeModel ProductNumber { get; set; }
        public int RSSI { get; set; }
        public int ServerPingQuality { get; set; }
    }
}
