using MelsaLix.Models.PropertyModel;

namespace MelsaLix.Models.OperatingModel
{
    /// <summary>
    /// Like OnlineDevicesModel, but carries the Wi-Fi connection mode instead of signal figures.
    /// </summary>
    public class WiFiConnectionStatusModel
    {
        public string deviceID { get; set; }
        public string IPAddress { get; set; }
        public string BSSID { get; set; }
        public int HardwareVersion { get; set; }
        public int HardwareRevision { get; set; }
        public int SoftwareVersion { get; set; }
        public int SoftwareRevision { get; set; }
        public ProductionCodeModel ProductNumber { get; set; }
        public WiFiConnectionStatusEnum Mode { get; set; }
    }
}

namespace MelsaLix.Models.OperatingModel
{
    /// <summary>
    /// Connection mode as the device sends it (first byte of the answer) and as it is sent back.
    /// </summary>
    public enum WiFiConnectionStatusEnum
    {
        Greeting = 0,
        Online = 1,
        Disconnect = 2,
        DeviceIsInState = Greeting
    }
}
