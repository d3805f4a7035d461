// The device stand-in: the IR blaster (kind "ir", device type 12) — what ReadModifyIR asks of it (send a key, test a code,
// keep each remote's code and its index in the app's code tables, learn a DIY key, name it, read it back, forget them all),
// and the IR air conditioner's state, which the blaster keeps as a thermostat does.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using static MelsaLix.UAPDataTools;

namespace UapDevice
{
    /// <summary>An IR blaster's memory: per remote type (ReadModifyIR's sub-device type: 1 AC, 3 TV…) the code saved for it
    /// and that code's index in the app's tables (0: none yet); the 30 DIY keys' names and learned codes; the key it is
    /// learning.</summary>
    sealed class IRState
    {
        public readonly Dictionary<int, (string Code, int Index)> Remotes = new Dictionary<int, (string, int)>();
        public readonly string[] Names = new string[30], Learned = new string[30];
        public int Learning = -1;
        public int LearnCount;
    }

    public sealed partial class Devices
    {
        /// <summary>How long after a learn request the user's remote is pointed at the blaster and its key is learned.</summary>
        public static readonly TimeSpan LearnAfter = TimeSpan.FromSeconds(2);

        readonly Dictionary<Device, IRState> irStates = new Dictionary<Device, IRState>();

        IRState IR(Device d)
        {
            lock (gate)
            {
                if (!irStates.TryGetValue(d, out var state))
                    irStates[d] = state = new IRState();
                return state;
            }
        }

        static string X4(int n) => (n & 0xffff).ToString("x4");

        static string Remote(int subType) => Enum.GetName(typeof(IRDeviceModel.SubDeviceType), subType) ?? "remote " + subType;

        /// <summary>ReadModifyIR (4008): read or modify (byte 0), what (byte 1: 0 test, 1 a remote's code or index, 2 send,
        /// 3 DIY keys, 4 raw), page (byte 2), then what that part carries.</summary>
        string InfraRed(Device d, string p)
        {
            var s = IR(d);
            string head = p.Substring(0, 6), page = p.Substring(4, 2);
            lock (gate)
            {
                switch (p.Substring(0, 4))
                {
                    case "0001":
                        int kind = Hex(p, 6), subType = Hex(p, 8);
                        s.Remotes.TryGetValue(subType, out var saved);
                        return head + X2(kind) + X2(subType) + (kind == 1 ? X4(saved.Index) : X4((saved.Code ?? "").Length / 2) + saved.Code);
                    case "0003":
                        switch (Hex(p, 6))
                        {
                            case 1:
                                int key = Hex(p, 8);
                                string name = s.Names[key];
                                return head + "01" + X2(key) + (name == null ? "f5" : X4(Encoding.UTF8.GetByteCount(name)) + Utf8(name));
                            case 2:
                                Array.Clear(s.Names, 0, 30);
                                Array.Clear(s.Learned, 0, 30);
                                Say(d, "forgot its DIY keys");
                                return head + "02";
                        }
                        return head + p.Substring(6, 2);
                    case "0100":
                        Say(d, "tests the code " + p.Substring(10, Hex(p, 6, 4) * 2));
                        return head + "f8";
                    case "0101":
                        kind = Hex(p, 6);
                        subType = Hex(p, 8);
                        s.Remotes.TryGetValue(subType, out saved);
                        if (kind == 1)
                            saved.Index = Hex(p, 10, 4);
                        else
                            saved.Code = p.Substring(14, Hex(p, 10, 4) * 2);
                        s.Remotes[subType] = saved;
                        Say(d, Remote(subType) + (kind == 1 ? " code number " + saved.Index : " code " + saved.Code));
                        return head + X2(kind) + X2(subType) + "f8";
                    case "0102":
                        Say(d, Send(s, p.Substring(6)));
                        return head + "f8";
                    case "0103":
                        int diy = Hex(p, 8);
                        switch (Hex(p, 6))
                        {
                            case 0:
                                if (s.Learning != diy)
                                {
                                    s.Learning = diy;
                                    Say(d, "learning DIY key " + diy + " for " + Hex(p, 10, 4) / 1000 + " s");
                                    Task.Delay(LearnAfter).ContinueWith(_ => Learn(d, diy));
                                }
                                // the ack, too short to be read as a learned key
                                return head + "00" + X2(diy);
                            case 1:
                                s.Names[diy] = Encoding.UTF8.GetString(StringToByteArray(p.Substring(14, Hex(p, 10, 4) * 2)));
                                Say(d, "DIY key " + diy + " is named " + s.Names[diy]);
                                return head + "01" + X2(diy) + "f8";
                        }
                        return null;
                }
            }
            return null;
        }

        /// <summary>What the blaster sends for a key (delay, repeat, remote type, key): a TV key is that key's frame of the
        /// TV code saved (its decode type, then a 4-digit frame a key in TVFunctions order); a DIY key is its learned code.</summary>
        string Send(IRState s, string command)
        {
            int subType = Hex(command, 6), key = Hex(command, 8);
            if (subType == (int)IRDeviceModel.SubDeviceType.DIY)
                return s.Learned[key] == null ? "has not learned DIY key " + key : "sends DIY key " + key + " (" + (s.Names[key] ?? "no name") + "): " + s.Learned[key];
            if (!s.Remotes.TryGetValue(subType, out var saved) || saved.Code == null || saved.Code.Length < 2 + key * 4 + 4)
                return "has no " + Remote(subType) + " code to send key " + key;
            return "sends " + Remote(subType) + " key " + key + ": " + saved.Code.Substring(2 + key * 4, 4);
        }

        /// <summary>The user's remote was pointed at the blaster: it keeps the key's code and tells the app, which waits for it
        /// (4009: modify, DIY, learn, the key, the code's length and the code).</summary>
        void Learn(Device d, int key)
        {
            var s = IR(d);
            string code;
            lock (gate)
            {
                if (s.Learning != key)
                    return;
                s.Learning = -1;
                code = "a5" + X2(key) + X4(++s.LearnCount) + "0123" + X2(key * 7);
                s.Learned[key] = code;
            }
            Say(d, "learned DIY key " + key + ": " + code);
            Notify(d, "4009", "010300" + "00" + X2(key) + X4(code.Length / 2) + code);
        }

        /// <summary>The IR air conditioner: the blaster keeps its state as a thermostat does, and a new status is sent as the
        /// AC code saved, with the state spliced in.</summary>
        string IRThermostat(Device d, string p)
        {
            string answer = Thermostat(d, p);
            if (p.StartsWith("0100") && IR(d).Remotes.TryGetValue((int)IRDeviceModel.SubDeviceType.AC, out var saved) && saved.Code?.Length >= 20)
            {
                var s = State(d);
                var status = new ThermostatStatusModel
                {
                    SetPointTemp = s.SetPoint,
                    DevieFan = (ThermostatStatusModel.FAN)s.Fan,
                    DevicePower = s.Power ? ThermostatStatusModel.Power.ON : ThermostatStatusModel.Power.OFF,
                    DeviceMode = (ThermostatStatusModel.Mode)s.Mode
                };
                Say(d, "sends the AC code " + IRDeviceModel.CommandMakerForACTest(saved.Code, status));
            }
            return answer;
        }
    }
}
