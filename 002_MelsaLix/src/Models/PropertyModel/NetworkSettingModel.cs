/*
 * Holds a device's network-setting request or reply. It carries the Wi-Fi SSID and password and
 * the Y-Wave SSID, password, BSSID, enabled flag, support flag and connected user count. Mode
 * chooses Wi-Fi or Y-Wave, and TypeOfSetting chooses read, set or saved.
 */
using System;

namespace MelsaLix.Models.PropertyModel
{
    public class NetworkSettingModel
    {
        public String deviceID { get; set; }
        public NetworkSettingMode Mode { get; set; }
        public NetworkTypeOfSetting TypeOfSetting { get; set; }
        public string SSID { get; set; }
        public string Password { get; set; }
        public bool YwaveEnabled { get; set; }
        public string YwaveSSID { get; set; }
        public string YwavePassword { get; set; }
        public string YwaveBSSID { get; set; }
        public int YwaveConnectedUserCount { get; set; }
        public bool YwaveSupported { get; set; }
        /// <summary>
        /// No values are given, so Read, Set and SaveSuccessfully are 0, 1 and 2. The lower-case
        /// names and Wireless are aliases of these.
        /// </summary>
        public enum NetworkTypeOfSetting {
            Read,
            Set,
            SaveSuccessfully,
            read = Read,
            write = Set,
            Wireless = Set
        }
        public enum NetworkSettingMode
        {
            WiFiSetting = 0x00,
            YWave = 0x01,
            // The pairing screens' names: the device joins a Wi-Fi network as a station, or
            // Y-Wave.
            WiFi = WiFiSetting,
            Station = WiFiSetting,
            Ywave = YWave
        }
    }

   
}
