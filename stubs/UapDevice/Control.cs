// The device stand-in: what the device screens ask of a device (action button settings, curtain motor and switch,
// thermostat, RGB output and moods, data points, access control, touch panel), and what a device says by itself
// (a sensor's alarm, a lock's visitor, a door call), each computed from the device's ControlState.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using NetMQ;
using static MelsaLix.UAPDataTools;
using Access = MelsaLix.Models.OperatingModel.UniversalOperatingStatusModel.AccessControlType;

namespace UapDevice
{
    public sealed partial class Devices
    {
        /// <summary>A device's own message with no one asking goes to this relay identity: the cloud takes it to the
        /// device's owner and the phones it is shared with, and logs it.</summary>
        public const string Everyone = "FFFFFFFFFFFFFFFF";

        readonly Dictionary<Device, ControlState> states = new Dictionary<Device, ControlState>();

        ControlState State(Device d)
        {
            lock (gate)
            {
                if (!states.TryGetValue(d, out var state))
                    states[d] = state = new ControlState { ButtonModes = new byte[Math.Max(1, d.Channels.Length)] };
                return state;
            }
        }

        /// <summary>The last line each device said and when.</summary>
        readonly Dictionary<Device, (string Line, DateTime At)> said = new Dictionary<Device, (string, DateTime)>();

        /// <summary>Prints what a device did, once: the app sends each request by UDP and through the relay, and a copy
        /// within 2 s that changes nothing more says nothing more.</summary>
        void Say(Device d, string line)
        {
            lock (said)
            {
                if (said.TryGetValue(d, out var last) && last.Line == line && last.At > DateTime.UtcNow.AddSeconds(-2))
                    return;
                said[d] = (line, DateTime.UtcNow);
            }
            Print(d.Uid + " " + line);
        }

        static string X2(int n) => (n & 0xff).ToString("x2");

        /// <summary>A 16-bit value low byte first, as the thermostat frames carry them.</summary>
        static string Le(int n) => X2(n) + X2(n >> 8);

        /// <summary>Tenths of a degree as the thermostat's display shows them (225: "22.5").</summary>
        static string Degrees(int tenths) => (tenths / 10.0).ToString(System.Globalization.CultureInfo.InvariantCulture);

        static int Hex(string p, int at, int length = 2) => Convert.ToInt32(p.Substring(at, length), 16);

        static string Utf8(string text) => ByteArrayToString(Encoding.UTF8.GetBytes(text ?? ""));

        /// <summary>The answers of the control operations (the first is also the ack: opcode + 1).</summary>
        IEnumerable<byte[]> Control(Device d, Wire.Message m)
        {
            long to = m.Envelope.src;
            string p = m.Payload;
            string answer = null, unread = null;
            try
            {
                answer = m.OpCode switch
                {
                    "4000" => ActionButtons(d, p),
                    "4004" when d.Kind == "curtain" || d.Kind == "curtainswitch" => Curtain(d, p),
                    "4006" when d.Kind == "hvac" => Thermostat(d, p),
                    "4010" when d.Kind == "rgbcw" => Light(d, p),
                    "bffa" when d.Kind == "oven" => OvenStatus(d),
                    "7ffe" when d.Kind == "oven" => DataPoint(d, p),
                    "4012" when d.Kind == "doorlock" || d.Kind == "touchpanel" => AccessControl(d, p),
                    "4100" when d.Kind == "touchpanel" => TouchPanel(d, p),
                    "4008" when d.Kind == "ir" => InfraRed(d, p),
                    "4006" when d.Kind == "ir" => IRThermostat(d, p),
                    "400c" => DeviceScenes(d, p),
                    "4002" when HasRelay(d) => Relay(d, p),
                    "0014" when HasRelay(d) => OtherProtocol(d, p),
                    _ => null
                };
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                unread = "could not read ";
            }
            if (answer == null)
            {
                Say(d, (unread ?? "has no answer to ") + m.OpCode + " " + p);
                yield break;
            }
            string reply = (Convert.ToInt32(m.OpCode, 16) + 1).ToString("x4");
            yield return Next(d, to, reply, answer);
        }

        // ---- action buttons: their modes and the dimmer's minimum ----

        string ActionButtons(Device d, string p)
        {
            var s = State(d);
            string head = p.Substring(0, 6);
            lock (gate)
            {
                switch (p.Substring(0, 4))
                {
                    case "0000":
                        return head + ByteArrayToString(s.ButtonModes);
                    case "0001":
                        return head + X2(s.MinimumDim) + (s.SaveLastStatus ? "01" : "00");
                    case "0100":
                        var modes = StringToByteArray(p.Substring(6));
                        Array.Copy(modes, s.ButtonModes, Math.Min(modes.Length, s.ButtonModes.Length));
                        Say(d, "buttons " + string.Join(" ", s.ButtonModes.Select(b => b == 1 ? "press-release" : "plain")));
                        return head + "f8";
                    case "0101":
                        s.MinimumDim = Hex(p, 6);
                        s.SaveLastStatus = Hex(p, 8) != 0;
                        Say(d, "minimum dimming " + s.MinimumDim + "%, keeps its last level: " + s.SaveLastStatus);
                        return head + X2(s.MinimumDim) + "f8";
                }
            }
            return null;
        }

        // ---- curtain motor and curtain switch ----

        /// <summary>The motor's status page: its motion (000 toward 0, 010 toward 100, 001 still), mounting (bit 3) and
        /// pull-start (bit 6), and its position; a curtain switch knows no position (255) and tells its last command.</summary>
        string CurtainStatus(Device d, string page)
        {
            var s = State(d);
            var now = DateTime.UtcNow;
            lock (gate)
            {
                bool motor = d.Kind == "curtain";
                int bits = (motor ? s.CurtainCode(now) : s.SwitchCode) | (s.CurtainReverse ? 8 : 0) | (s.PullStart ? 64 : 0);
                return "0000" + page + X2(bits) + X2(motor ? (int)Math.Round(s.CurtainPosition(now)) : 255);
            }
        }

        string Curtain(Device d, string p)
        {
            var s = State(d);
            string page = p.Substring(4, 2);
            switch (p.Substring(0, 4))
            {
                case "0000":
                    return CurtainStatus(d, page);
                case "0001":
                    lock (gate)
                        return "0001" + page + X2((s.CurtainReverse ? 1 : 0) | (s.PullStart ? 8 : 0));
                case "0101":
                    int setting = Hex(p, 6);
                    lock (gate)
                    {
                        s.CurtainReverse = (setting & 1) != 0;
                        s.PullStart = (setting & 8) != 0;
                    }
                    Say(d, "curtain mounted " + (s.CurtainReverse ? "reversed" : "forward") + ", pull-start " + s.PullStart);
                    return "01f8";
                case "0100":
                    int code = Hex(p, 6) & 7, percent = Hex(p, 8);
                    if (d.Kind == "curtainswitch")
                    {
                        lock (gate)
                        {
                            s.SwitchCode = code == 0 || code == 2 ? code : 1;
                            d.Channels[0] = s.SwitchCode == 0 ? 100 : 0;
                            if (d.Channels.Length > 1)
                                d.Channels[1] = s.SwitchCode == 2 ? 100 : 0;
                        }
                        Say(d, "curtain switch " + (s.SwitchCode == 0 ? "drives toward 0" : s.SwitchCode == 2 ? "drives toward 100" : "stopped"));
                        Task.Delay(300).ContinueWith(_ => Notify(d, "4005", CurtainStatus(d, page)));
                        return "01f8";
                    }
                    MoveCurtain(d, code == 0 ? 0 : code == 2 ? 100 : code == 7 && percent <= 100 ? percent : -1, page);
                    return "01f8";
            }
            return null;
        }

        /// <summary>Sets the motor moving toward a position (-1: stop where it is); it reports its status as it starts and
        /// when it stops or arrives.</summary>
        void MoveCurtain(Device d, int target, string page)
        {
            var s = State(d);
            var now = DateTime.UtcNow;
            int move;
            double seconds;
            lock (gate)
            {
                if (target < 0 ? !s.CurtainMoving(now) : s.CurtainMoving(now) && s.CurtainTarget == target)
                    return;
                s.CurtainFrom = s.CurtainPosition(now);
                s.CurtainTarget = target < 0 ? s.CurtainFrom : target;
                s.CurtainSince = now;
                move = ++s.CurtainMove;
                seconds = Math.Abs(s.CurtainTarget - s.CurtainFrom) / ControlState.CurtainRate;
            }
            Say(d, (target < 0 ? "curtain stopped at " + Math.Round(s.CurtainFrom) : "curtain moving " + Math.Round(s.CurtainFrom) + " → " + target));
            Task.Delay(300).ContinueWith(_ => Notify(d, "4005", CurtainStatus(d, page)));
            if (seconds > 0)
            {
                Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ =>
                {
                    lock (gate)
                    {
                        if (s.CurtainMove != move)
                            return;
                    }
                    Say(d, "curtain at " + target);
                    Notify(d, "4005", CurtainStatus(d, page));
                });
            }
        }

        // ---- thermostat ----

        /// <summary>The status page: power, mode and unit; fan; the set point and the room's temperature (tenths of a degree,
        /// low byte first); frost protection. The room moves up to a degree toward the set point at each look while the unit
        /// runs.</summary>
        string ThermostatStatus(ControlState s)
        {
            if (s.Power && (s.Mode == 0 ? s.Room > s.SetPoint : s.Mode == 1 && s.Room < s.SetPoint))
                s.Room += Math.Max(-10, Math.Min(10, s.SetPoint - s.Room));
            int first = (s.Power ? 1 : 0) | (s.Mode == 1 ? 2 : s.Mode == 2 ? 4 : 0) | (s.Unit == 1 ? 32 : 0);
            int fan = s.Fan == 1 ? 1 : s.Fan == 2 ? 2 : s.Fan == 3 ? 3 : 0;
            return X2(first) + X2(fan) + "00" + Le(s.SetPoint) + Le(s.Room) + X2(s.Frost) + "00";
        }

        string ThermostatSetting(ControlState s)
        {
            int first = (s.ChildLock == 1 ? 2 : 0) | (s.PowerMode == 1 ? 4 : s.PowerMode == 2 ? 8 : 0) | (s.Unit == 1 ? 32 : 0);
            return X2(first) + Le(s.LimitUp) + Le(s.LimitDown) + Le(s.Calibration) + Le(s.Threshold) + X2(s.Frost | (s.FunctionMode == 1 ? 2 : 0)) + "00";
        }

        string Thermostat(Device d, string p)
        {
            var s = State(d);
            string head = p.Substring(0, 6);
            lock (gate)
            {
                switch (p.Substring(0, 4))
                {
                    case "0000":
                        return head + ThermostatStatus(s);
                    case "0001":
                        return head + ThermostatSetting(s);
                    case "0100":
                        int first = Hex(p, 6), fan = Hex(p, 8);
                        s.Power = (first & 1) != 0;
                        s.Mode = (first & 2) != 0 ? 1 : (first & 4) != 0 ? 2 : 0;
                        s.Unit = (first & 32) != 0 ? 1 : 0;
                        s.Fan = fan & 3;
                        s.SetPoint = Math.Max(s.LimitDown, Math.Min(s.LimitUp, Hex(p, 14) * 256 + Hex(p, 12)));
                        s.Frost = Hex(p, 20) & 1;
                        Say(d, "thermostat " + (s.Power ? "on" : "off") + ", " + new[] { "cool", "heat", "dry" }[s.Mode] + " "
                            + Degrees(s.SetPoint) + "°, fan " + new[] { "low", "medium", "high", "auto" }[s.Fan]);
                        return head + ThermostatStatus(s);
                    case "0101":
                        int flags = Hex(p, 6);
                        s.ChildLock = (flags & 2) != 0 ? 1 : 0;
                        s.PowerMode = (flags & 4) != 0 ? 1 : (flags & 8) != 0 ? 2 : 0;
                        s.Unit = (flags & 32) != 0 ? 1 : 0;
                        s.LimitUp = (short)(Hex(p, 10) * 256 + Hex(p, 8));
                        s.LimitDown = (short)(Hex(p, 14) * 256 + Hex(p, 12));
                        s.Calibration = (short)(Hex(p, 18) * 256 + Hex(p, 16));
                        s.Threshold = (short)(Hex(p, 22) * 256 + Hex(p, 20));
                        s.Frost = Hex(p, 24) & 1;
                        s.FunctionMode = (Hex(p, 24) & 2) != 0 ? 1 : 0;
                        Say(d, "thermostat set: " + Degrees(s.LimitDown) + "-" + Degrees(s.LimitUp) + "°, " + (s.FunctionMode == 1 ? "floor heating" : "HVAC"));
                        return head + ThermostatSetting(s);
                }
            }
            return null;
        }

        // ---- RGB and white light ----

        /// <summary>The current status: how many colours play, the mood (ff none), change type and interval, the levels.</summary>
        string LightStatus(ControlState s, string page) => "00" + page + "f8" + X2(s.Mood < 0 ? 1 : s.Moods[s.Mood].Total) + X2(s.Mood)
            + X2(s.ChangeType) + X2(s.Interval) + X2(s.Red) + X2(s.Green) + X2(s.Blue) + X2(s.Cold) + X2(s.Warm);

        string Light(Device d, string p)
        {
            var s = State(d);
            string page = p.Substring(4, 2);
            lock (gate)
            {
                switch (p.Substring(0, 4))
                {
                    case "0000":
                        return "00" + LightStatus(s, page);
                    case "0001":
                        return "0001" + page + "f8" + X2(s.Mood);
                    case "0002":
                        int number = Hex(p, 6);
                        if (!s.Moods.TryGetValue(number, out var mood))
                            return "0002" + page + X2(number) + "f5";
                        return "0002" + page + X2(number) + "f8" + X2(mood.Total) + X2(mood.Type) + X2(mood.Interval) + ByteArrayToString(mood.Colours);
                    case "0003":
                        return "0003" + page + "f8" + X2(s.Outputs);
                    case "0100":
                        s.ChangeType = Hex(p, 6);
                        s.Interval = Hex(p, 8);
                        (s.Red, s.Green, s.Blue, s.Cold, s.Warm) = (Hex(p, 10), Hex(p, 12), Hex(p, 14), Hex(p, 16), Hex(p, 18));
                        s.Mood = -1;
                        Say(d, "light R" + s.Red + " G" + s.Green + " B" + s.Blue + " cold " + s.Cold + " warm " + s.Warm);
                        return "01" + LightStatus(s, page);
                    case "0101":
                        int chosen = Hex(p, 6);
                        if (!s.Moods.TryGetValue(chosen, out var playing))
                            return "0101" + page + "f5";
                        s.Mood = chosen;
                        (s.ChangeType, s.Interval) = (playing.Type, playing.Interval);
                        (s.Red, s.Green, s.Blue, s.Cold, s.Warm) = (playing.Colours[0], playing.Colours[1], playing.Colours[2], playing.Colours[3], playing.Colours[4]);
                        Say(d, "light plays mood " + chosen);
                        string status = LightStatus(s, page);
                        Task.Delay(300).ContinueWith(_ => Notify(d, "4011", "00" + status));
                        return "0101" + page + "f8";
                    case "0102":
                        int edited = Hex(p, 6);
                        if (!s.Moods.ContainsKey(edited))
                            return "0102" + page + "f5";
                        var colours = new byte[50];
                        var given = StringToByteArray(p.Substring(14));
                        Array.Copy(given, colours, Math.Min(given.Length, colours.Length));
                        s.Moods[edited] = (Math.Min(10, Hex(p, 8)), Hex(p, 10), Hex(p, 12), colours);
                        Say(d, "mood " + edited + " saved: " + s.Moods[edited].Total + " colours, " + (s.Moods[edited].Type == 1 ? "gradient" : "direct") + " every " + s.Moods[edited].Interval + " s");
                        return "0102" + page + "f8";
                    case "0103":
                        s.Outputs = Hex(p, 6) & 7;
                        return "0103" + page + "f8";
                }
            }
            return null;
        }

        // ---- oven data points ----

        /// <summary>The oven's data points as GeneralOvenModel reads them: flags and program, clock, cooking time left,
        /// temperature, started and first-setup bits, the heating gauge and fast heating.</summary>
        string OvenStatus(Device d)
        {
            var s = State(d);
            var now = DateTime.UtcNow;
            lock (gate)
            {
                var left = s.CookLeft(now);
                if (s.Started && left <= TimeSpan.Zero)
                {
                    s.Started = s.Paused = false;
                    s.CookingLeft = TimeSpan.FromMinutes(30);
                    left = s.CookingLeft;
                }
                int flags = (s.OvenPower ? 1 : 0) | (s.Lamp ? 2 : 0) | (s.OvenLock ? 4 : 0) | (s.Paused ? 8 : 0) | ((s.Program & 15) << 4);
                var clock = s.ClockSet == null ? TimeSpan.Zero : DateTime.Now.TimeOfDay;
                int gauge = s.Started ? Math.Min(5, (int)((now - s.CookingSince).TotalSeconds / 10) + 1) : 0;
                int indicator = (1 << gauge) - 1 | (s.Started && s.Program == 1 && gauge < 5 ? 32 : 0);
                return X2(flags) + X2(clock.Hours) + X2(clock.Minutes) + X2((int)left.TotalMinutes) + X2(left.Seconds)
                    + s.OvenTemp.ToString("x4") + X2((s.Started ? 4 : 0) | (s.FirstSetup ? 64 : 0)) + X2(indicator);
            }
        }

        /// <summary>0 power, 1 lamp, 2 child lock, 3 an action (0 stop, 1 start, 2 pause) or a program (16 + its number),
        /// 4 the temperature, 6 the clock (1 sets it from the network's time). A locked oven takes only its lock.</summary>
        string DataPoint(Device d, string p)
        {
            var s = State(d);
            int point = Hex(p, 0), value = Hex(p, 2);
            var now = DateTime.UtcNow;
            string done;
            lock (gate)
            {
                if (s.OvenLock && point != 2)
                    done = "locked, data point " + point + " refused";
                else
                {
                    switch (point)
                    {
                        case 0:
                            s.OvenPower = value != 0;
                            if (!s.OvenPower)
                                s.Started = s.Paused = false;
                            break;
                        case 1: s.Lamp = value != 0; break;
                        case 2: s.OvenLock = value != 0; break;
                        case 3 when value >= 16: s.Program = value - 16; break;
                        case 3 when value == 1 && s.OvenPower:
                            if (!s.Started)
                                (s.Started, s.CookingSince) = (true, now);
                            else if (s.Paused)
                                (s.Paused, s.CookingSince) = (false, now);
                            break;
                        case 3 when value == 2 && s.Started && !s.Paused:
                            s.CookingLeft = s.CookLeft(now);
                            s.Paused = true;
                            break;
                        case 3 when value == 0:
                            s.Started = s.Paused = false;
                            s.CookingLeft = TimeSpan.FromMinutes(30);
                            break;
                        case 4: s.OvenTemp = value; break;
                        case 6 when value == 1:
                            s.ClockSet = DateTime.Now;
                            s.FirstSetup = false;
                            break;
                    }
                    done = point == 6 ? (value == 1 ? "clock set to " + DateTime.Now.ToString("HH:mm") : "clock setup done") : "power " + (s.OvenPower ? "on" : "off") + ", lamp " + (s.Lamp ? "on" : "off") + ", program " + s.Program + ", " + s.OvenTemp + "°"
                        + (s.Started ? s.Paused ? ", paused" : ", cooking" : "") + (s.OvenLock ? ", locked" : "");
                }
            }
            Say(d, "oven " + done);
            Task.Delay(300).ContinueWith(_ => Notify(d, "bffb", OvenStatus(d)));
            return p.Substring(0, 4) + "f8";
        }

        // ---- access control: the lock's schedule list, the remote unlock ----

        string AccessControl(Device d, string p)
        {
            var s = State(d);
            lock (gate)
            {
                switch (p.Substring(0, 4))
                {
                    case "0000":
                        return "000001" + X2(s.ScheduleCount) + X2(s.PasswordLength) + s.ScheduleRecords;
                    case "0100":
                        s.ScheduleCount = Hex(p, 6);
                        s.PasswordLength = Hex(p, 8);
                        s.ScheduleRecords = s.ScheduleCount == 0 ? "" : p.Substring(10);
                        Say(d, "keeps " + s.ScheduleCount + " scheduled passwords");
                        return "0100f8";
                    case "0101":
                        if (s.OpenedByApp > DateTime.UtcNow.AddSeconds(-2))
                            return "0101f8";
                        if (d.Kind == "doorlock" && !(s.UnlockAskedUntil > DateTime.UtcNow))
                        {
                            Say(d, "refuses a remote unlock no one asked for");
                            return "0101f5";
                        }
                        s.UnlockAskedUntil = null;
                        s.OpenedByApp = DateTime.UtcNow;
                        s.Bolted = false;
                        break;
                    default:
                        return null;
                }
            }
            Say(d, "door opened by the app");
            if (d.Kind == "doorlock")
                Task.Delay(300).ContinueWith(_ => Notify(d, "bff7", X2((int)Access.UnlockByApp) + "00000001"));
            return "0101f8";
        }

        // ---- touch panel ----

        string TouchPanel(Device d, string p)
        {
            var s = State(d);
            lock (gate)
            {
                string id = p.Length >= 10 ? p.Substring(6, 4) : "";
                switch (p.Substring(0, Math.Min(6, p.Length)))
                {
                    case "0000":
                        var now = DateTime.Now;
                        return "0000" + X2(s.Securities.Count) + s.ActiveSecurity.ToString("x4") + X2(s.ActiveSecurity == 0 ? 0 : 1) + "00"
                            + X2(s.Scenes.Count) + X2(s.Schedules.Count) + "01" + X2(now.Hour) + X2(now.Minute);
                    case "000100":
                        return "000100" + string.Concat(s.Scenes.Select(x => x.Id.ToString("x4")));
                    case "000101":
                        var scene = s.Scenes.FirstOrDefault(x => x.Id == Hex(id, 0, 4));
                        return "000101" + id + (scene.Id == 0 ? "" : Utf8(scene.Name));
                    case "000200":
                        return "000200" + string.Concat(s.Securities.Select(x => x.Id.ToString("x4") + X2(x.Id == s.ActiveSecurity ? 1 : 0)));
                    case "000201":
                        return "000201" + id + Utf8(s.Securities.FirstOrDefault(x => x.Id == Hex(id, 0, 4)).Name);
                    case "000300":
                        return "000300" + string.Concat(s.Schedules.Select(x => x.Id.ToString("x4") + X2(x.Active ? 1 : 0)));
                    case "000301":
                        return "000301" + id + Utf8(s.Schedules.FirstOrDefault(x => x.Id == Hex(id, 0, 4)).Name);
                    case "010103":
                        var run = s.Scenes.FirstOrDefault(x => x.Id == Hex(id, 0, 4));
                        if (run.Id == 0)
                            return "010103f5";
                        RunScene(d, run.Name);
                        return "010103f8";
                    case "010203":
                        // active (1 byte), id (2 bytes), the passcode as typed (UTF-8)
                        int securityId = Hex(p, 8, 4);
                        var security = s.Securities.FirstOrDefault(x => x.Id == securityId);
                        if (security.Id == 0)
                            return "010203f5";
                        string passcode = p.Length > 12 ? Encoding.UTF8.GetString(StringToByteArray(p.Substring(12))) : "";
                        if (passcode != security.Passcode)
                        {
                            Say(d, "security " + security.Name + ": wrong passcode");
                            return "010203f5f5";
                        }
                        bool arm = Hex(p, 6) == 1;
                        s.ActiveSecurity = arm ? securityId : s.ActiveSecurity == securityId ? 0 : s.ActiveSecurity;
                        Say(d, "security " + security.Name + (arm ? " armed" : " disarmed"));
                        return "010203f8";
                    case "010303":
                        int scheduleId = Hex(p, 8, 4);
                        int at = s.Schedules.FindIndex(x => x.Id == scheduleId);
                        if (at < 0)
                            return "010303f5";
                        s.Schedules[at] = (scheduleId, s.Schedules[at].Name, Hex(p, 6) == 1);
                        Say(d, "schedule " + s.Schedules[at].Name + (s.Schedules[at].Active ? " on" : " off"));
                        return "010303f8";
                    case "010403":
                    case "010404":
                        if (s.Caller == null)
                            return p.Substring(0, 6) + (s.CallEnded > DateTime.UtcNow.AddSeconds(-2) ? "f8" : "f5");
                        Say(d, (p == "010403" ? "opens the door for " : "hangs up on ") + s.Caller);
                        s.Caller = null;
                        s.CallEnded = DateTime.UtcNow;
                        Task.Delay(300).ContinueWith(_ => Notify(d, "4101", "000400"));
                        return p.Substring(0, 6) + "f8";
                }
            }
            return null;
        }

        /// <summary>The panel's scenes act on the other devices here: all lights on, all off, or the evening (dimmers at
        /// 30%, other lights off).</summary>
        void RunScene(Device panel, string name)
        {
            foreach (var d in devices.Where(x => x != panel && x.Powered && x.Channels.Length > 0 && x.Kind != "curtainswitch"))
            {
                for (int i = 0; i < d.Channels.Length; i++)
                    d.Channels[i] = name == "All on" ? 100 : name == "Evening" && d.Kind == "dimmer" ? 30 : 0;
            }
            Say(panel, "ran the scene " + name);
        }

        // ---- what a device says by itself ----

        /// <summary>Sends a device's own message to everyone: on the LAN to the phone that last reached the devices, and
        /// through the relay to the cloud.</summary>
        void Notify(Device d, string opCode, string payload)
        {
            Link link;
            lock (gate)
            {
                if (!Online(d))
                    return;
                links.TryGetValue(d, out link);
            }
            var datagram = Next(d, Wire.Broadcast, opCode, payload);
            var phone = LastPhone ?? (setup.Phone != null ? IPAddress.Parse(setup.Phone) : null);
            if (phone != null)
                Send(lanSocket, datagram, new IPEndPoint(phone, UapPort));
            if (link != null)
                OnPoller(() => link.Dealer.SendMoreFrame(Everyone).SendFrame(datagram));
        }

        /// <summary>Something happens at a device: a sensor's "open", "close", "motion", "still", "water", "dry";
        /// "battery=N" (percent); at a lock "ask" (a visitor asks the app to open, for 30 s), "finger", "password",
        /// "otp", "schedule", "card", "key", "intruder", "bell"; at a touch panel "ring[=caller]" and "hangup"; at a switch, socket, dimmer or relay "press[=button]".</summary>
        public void Event(Device d, string what)
        {
            var s = State(d);
            string[] parts = what.Split('=', 2);
            string value = parts.Length > 1 ? parts[1] : null;
            string lockEvent(Access kind, int n) => X2((int)kind) + n.ToString("x8");
            string opCode = "bff7", payload;
            lock (gate)
            {
                switch (d.Kind, parts[0])
                {
                    case (_, "battery") when d.Kind.EndsWith("sensor") || d.Kind == "doorlock":
                        s.Battery = Math.Max(0, Math.Min(100, int.Parse(value ?? "")));
                        payload = d.Kind == "doorlock" ? lockEvent(Access.BatteryLevel, s.Battery) : "03" + X2(s.Battery);
                        break;
                    case ("doorsensor", "open"):
                    case ("doorsensor", "close"):
                        s.Alarm = parts[0] == "open";
                        payload = "01" + X2(s.Alarm ? 1 : 0);
                        break;
                    case ("motionsensor", "motion"):
                        s.Alarm = true;
                        payload = "0101";
                        break;
                    case ("motionsensor", "still"):
                        s.Alarm = false;
                        payload = "0500";
                        break;
                    case ("floodsensor", "water"):
                    case ("floodsensor", "dry"):
                        // as the sensor screen reads it: 1 dry, 0 water
                        s.Alarm = parts[0] == "water";
                        payload = "01" + X2(s.Alarm ? 0 : 1);
                        break;
                    case ("doorlock", "ask"):
                        s.UnlockAskedUntil = DateTime.UtcNow.AddSeconds(30);
                        opCode = "4013";
                        payload = "0001" + 30.ToString("x8");
                        break;
                    case ("doorlock", "finger"):
                    case ("doorlock", "password"):
                    case ("doorlock", "otp"):
                    case ("doorlock", "schedule"):
                    case ("doorlock", "card"):
                    case ("doorlock", "key"):
                    case ("doorlock", "intruder"):
                    case ("doorlock", "bell"):
                        var kind = parts[0] switch
                        {
                            "finger" => Access.UnlockByFinger,
                            "password" => Access.UnlockByPassword,
                            "otp" => Access.UnlockByOTP,
                            "schedule" => Access.UnlockBySchedule,
                            "card" => Access.UnlockByCard,
                            "key" => Access.UnlockByPhysicalKey,
                            "intruder" => Access.UnlockAlarmUnknownAttemp,
                            _ => Access.DoorBell
                        };
                        s.Bolted = parts[0] == "intruder" || parts[0] == "bell";
                        // the user code, card or schedule that opened it (=N; 1 when not named)
                        payload = lockEvent(kind, value == null ? 1 : int.Parse(value));
                        break;
                    case ("touchpanel", "ring"):
                        s.Caller = value ?? "Door";
                        opCode = "4101";
                        payload = "000401" + Utf8("Incoming call from: " + s.Caller);
                        break;
                    case (_, "press") when HasSceneButtons(d):
                        opCode = "bff5";
                        payload = Press(d, int.Parse(value ?? "1"));
                        break;
                    case ("touchpanel", "hangup"):
                        s.Caller = null;
                        opCode = "4101";
                        payload = "000400";
                        break;
                    default:
                        throw new ArgumentException("a " + d.Kind + " has no event " + what);
                }
            }
            Say(d, d.Kind + ": " + what);
            Notify(d, opCode, payload);
        }

        /// <summary>The console's commands of this part: event &lt;n|uid&gt; &lt;what&gt;. False for a command it doesn't know.</summary>
        public bool Command(string[] words)
        {
            if (words[0] != "event")
                return false;
            if (words.Length < 3)
                throw new ArgumentException("event <n|uid> <what>");
            Event(this[words[1]] ?? throw new ArgumentException("no device " + words[1]), string.Join(" ", words.Skip(2)));
            return true;
        }
    }
}
