// The device stand-in: the settings screens' operations on an output device — its relay (logic normally open or closed,
// working mode light, curtain or fan coil, the curtain's run time) and its bridge to another bus (SBUS subnet, device id,
// port, brand, remark) — kept per device and answered as AnalyzeDigitalOutputRelayResponse and
// AnalyzeOtherProtocolSettingResponse read them.
using System;
using System.Collections.Generic;
using System.Text;
using static MelsaLix.UAPDataTools;

namespace UapDevice
{
    public sealed partial class Devices
    {
        sealed class SettingState
        {
            /// <summary>0 normally open, 1 normally closed.</summary>
            public int Logic;
            /// <summary>0 light, 1 curtain, 2 fan coil.</summary>
            public int WorkingMode;
            /// <summary>Seconds the curtain motor runs from one end to the other.</summary>
            public int CurtainTime = 30;
            public int SubnetId = 1, DeviceId = 1, Port = 6000, Brand;
            public string Remark = "";
        }

        readonly Dictionary<Device, SettingState> settings = new Dictionary<Device, SettingState>();

        SettingState Settings(Device d)
        {
            lock (gate)
            {
                if (!settings.TryGetValue(d, out var s))
                    settings[d] = s = new SettingState();
                return s;
            }
        }

        /// <summary>Devices with relay outputs: switches, sockets, the relay and the curtain switch.</summary>
        static bool HasRelay(Device d) => d.Kind.StartsWith("switch") || d.Kind == "socket" || d.Kind == "relay" || d.Kind == "curtainswitch";

        /// <summary>4002: "00" + mode reads (0 logic, 1 working mode, 2 curtain time), "01" + mode + value writes.</summary>
        string Relay(Device d, string p)
        {
            var s = Settings(d);
            int mode = Hex(p, 2);
            if (mode > 2)
                return null;
            lock (gate)
            {
                switch (p.Substring(0, 2))
                {
                    case "00":
                        return "00" + X2(mode) + X2(mode == 0 ? s.Logic : mode == 1 ? s.WorkingMode : s.CurtainTime);
                    case "01":
                        int value = Hex(p, 4);
                        if (mode == 0)
                            s.Logic = value & 1;
                        else if (mode == 1)
                            s.WorkingMode = Math.Min(2, value);
                        else
                            s.CurtainTime = value;
                        break;
                    default:
                        return null;
                }
            }
            Say(d, mode == 0 ? "relay normally " + (s.Logic == 1 ? "closed" : "open")
                : mode == 1 ? "relay works as " + new[] { "a light", "a curtain", "a fan coil" }[s.WorkingMode]
                : "curtain runs " + s.CurtainTime + " s");
            return "01" + X2(mode) + "f8";
        }

        /// <summary>0014: "0000" reads the SBUS bridge; "0100" + subnet, device id, port (2 bytes), brand and a 20-byte
        /// remark writes it. Other buses are refused (f5).</summary>
        string OtherProtocol(Device d, string p)
        {
            var s = Settings(d);
            if (p.Substring(2, 2) != "00")
                return p.Substring(0, 4) + "f5";
            lock (gate)
            {
                switch (p.Substring(0, 2))
                {
                    case "00":
                        return "0000" + X2(s.SubnetId) + X2(s.DeviceId) + s.Port.ToString("x4") + X2(s.Brand) + Wire.Ascii(s.Remark);
                    case "01":
                        s.SubnetId = Hex(p, 4);
                        s.DeviceId = Hex(p, 6);
                        s.Port = Hex(p, 8, 4);
                        s.Brand = Hex(p, 12);
                        s.Remark = Encoding.ASCII.GetString(StringToByteArray(p.Substring(14))).TrimEnd('\0');
                        break;
                    default:
                        return null;
                }
            }
            Say(d, "SBUS subnet " + s.SubnetId + ", device " + s.DeviceId + ", port " + s.Port + ", brand " + s.Brand + ", remark \"" + s.Remark + "\"");
            return "0100f8";
        }
    }
}
