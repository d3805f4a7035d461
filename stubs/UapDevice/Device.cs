// The device stand-in: one UAP device — what it is (uid, kind, product code, versions) and its state (channels, Wi-Fi, Y-way, power).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UapDevice
{
    /// <summary>What a device is made as: its kind (switch2, socket, dimmer…), optionally its uid (16 hex digits whose last four
    /// check the rest, or 12 to which the check digits are added), channel count, the Wi-Fi it
    /// has already joined (else it waits to be paired: by ESP-Touch, or with "ap" by its hotspot), firmware
    /// "version.revision" and Wi-Fi signal (0-4 bars).</summary>
    public sealed class DeviceSpec
    {
        public string Type = "switch1";
        public string Uid;
        public int? Channels;
        public string Wifi;
        public string Pairing = "ez";
        public string Firmware = "1.0";
        public int Signal = 4;
    }

    /// <summary>A Wi-Fi network the devices can join: its name, password and access point address.</summary>
    public sealed class Network
    {
        public string Ssid;
        public string Password;
        public string Bssid = "02:00:00:00:00:00";
    }

    public sealed class Device
    {
        /// <summary>Kind → model code, category and hardware type digits of ProductionCodeModel, channels, whether it can host Y-way.</summary>
        static readonly Dictionary<string, (string Model, string Category, string HardwareType, int Channels, bool Ywave)> Kinds =
            new Dictionary<string, (string, string, string, int, bool)>(StringComparer.OrdinalIgnoreCase)
            {
                ["switch1"] = ("0032", "1", "3", 1, true),
                ["switch2"] = ("0035", "1", "3", 2, true),
                ["switch3"] = ("0039", "1", "3", 3, true),
                ["switch4"] = ("0041", "1", "3", 4, true),
                ["socket"] = ("0023", "1", "2", 1, true),
                ["dimmer"] = ("003D", "1", "3", 1, true),
                ["hvac"] = ("003H", "1", "3", 1, true),
                ["curtainswitch"] = ("003L", "1", "3", 2, true),
                ["doorsensor"] = ("0401", "1", "5", 0, false),
                ["motionsensor"] = ("0402", "1", "5", 0, false),
                ["floodsensor"] = ("040W", "1", "5", 0, false),
                ["doorlock"] = ("045D", "1", "5", 0, false),
                ["ir"] = ("1200", "1", "9", 0, true),
                ["relay"] = ("1001", "1", "8", 1, true),
                ["rgbcw"] = ("1300", "1", "4", 5, true),
                ["curtain"] = ("1C00", "3", "1", 1, true),
                ["oven"] = ("K001", "4", "1", 0, true),
                ["touchpanel"] = ("P010", "9", "0", 0, false)
            };

        public static IEnumerable<string> KindNames => Kinds.Keys;

        internal Device(DeviceSpec spec, string uid)
        {
            if (!Kinds.TryGetValue(spec.Type ?? "", out var kind))
                throw new ArgumentException("unknown device kind " + spec.Type + "; one of " + string.Join(", ", Kinds.Keys));
            Kind = spec.Type.ToLowerInvariant();
            Uid = uid;
            Address = Wire.Address(uid);
            // vendor, model, category, hardware type, Wi-Fi (08), white, specific code: the 14 characters ProductCodeInformation reads
            ProductCode = "RAL" + kind.Model + kind.Category + kind.HardwareType + "08" + "W" + "01";
            Channels = new int[spec.Channels ?? kind.Channels];
            YwaveSupported = kind.Ywave;
            string[] firmware = (spec.Firmware ?? "1.0").Split('.');
            SoftwareVersion = int.Parse(firmware[0]);
            SoftwareRevision = firmware.Length > 1 ? int.Parse(firmware[1]) : 0;
            Signal = Math.Max(0, Math.Min(4, spec.Signal));
            Hotspot = "ap".Equals(spec.Pairing, StringComparison.OrdinalIgnoreCase);
            YwaveSsid = "Ralronia_" + uid.Substring(12);
            YwavePassword = "yw" + uid.Substring(4, 8).ToLowerInvariant();
        }

        public string Uid { get; }
        public long Address { get; }
        public string Kind { get; }
        public string ProductCode { get; }
        /// <summary>The model part of the product code (what ProductionCodeModel calls DeviceModel).</summary>
        public string Model => ProductCode.Substring(3, 4);
        public int HardwareVersion { get; internal set; } = 1;
        public int HardwareRevision { get; internal set; }
        public int SoftwareVersion { get; internal set; }
        public int SoftwareRevision { get; internal set; }
        /// <summary>Each output's level, 0-100 (a relay is 0 or 100).</summary>
        public int[] Channels { get; }
        public int Signal { get; set; }
        public bool Powered { get; internal set; } = true;

        /// <summary>The Wi-Fi it has joined; null while it waits to be paired (ESP-Touch or its hotspot).</summary>
        public string Ssid { get; internal set; }
        public string Password { get; internal set; }
        public string Bssid { get; internal set; }
        /// <summary>The phone that paired it answered its greeting (AnswerConnectionStatus).</summary>
        public bool Greeted { get; internal set; }

        public bool YwaveSupported { get; }
        public bool YwaveEnabled { get; internal set; }
        public string YwaveSsid { get; }
        public string YwavePassword { get; }

        /// <summary>Its own access point (hotspot while pairing, Y-way when on) has this address: the MAC with the local bit.</summary>
        public string AccessPointBssid => "02" + Mac.Substring(2);

        /// <summary>The last six bytes of the uid, as hex.</summary>
        public string Mac => Uid.Substring(4).ToLowerInvariant();

        /// <summary>The hotspot a phone joins to pair it while it waits (DeviceActivity looks for "Ralronia").</summary>
        public string HotspotSsid => "Ralronia-" + Uid.Substring(12);

        /// <summary>Waiting to be paired (its light blinking): by ESP-Touch (fast), or by its hotspot when Hotspot (slow).</summary>
        public bool Pairing => Powered && Ssid == null;

        public bool Hotspot { get; internal set; }

        public override string ToString()
        {
            string wifi = !Powered ? "off" : Ssid == null ? (Hotspot ? "waiting to be paired on its hotspot " + HotspotSsid : "waiting to be paired by ESP-Touch") : "on " + Ssid;
            return Uid + " " + Kind + " " + ProductCode + " fw " + SoftwareVersion + "." + SoftwareRevision + ", " + wifi
                + (YwaveEnabled ? ", Y-way " + YwaveSsid : "") + (Channels.Length > 0 ? ", channels " + string.Join(" ", Channels) : "");
        }
    }
}
