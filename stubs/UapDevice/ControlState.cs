// The device stand-in: what a device's control screens act on, kept per device — button modes and minimum dimming, the
// curtain motor or switch, the thermostat, the RGB light and its moods, the oven's data points, a sensor's or lock's
// readings and pending remote unlock, a touch panel's scenes, security modes, schedules and door call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UapDevice
{
    sealed class ControlState
    {
        // ---- outputs (switches, sockets, dimmer): their action buttons ----

        /// <summary>Per button: 0 a plain button, 1 pressed and released.</summary>
        public byte[] ButtonModes;
        public int MinimumDim = 10;
        public bool SaveLastStatus = true;

        // ---- curtain motor: its position in its own frame (0 one end, 100 the other), moving at 10% a second ----

        public const double CurtainRate = 10;
        public double CurtainFrom = 100, CurtainTarget = 100;
        public DateTime CurtainSince = DateTime.MinValue;
        /// <summary>Which way the motor is mounted (bit 3 of its status; the app calls it Right when set).</summary>
        public bool CurtainReverse;
        public bool PullStart;
        /// <summary>Counts the motor's moves, so only the last one reports its end.</summary>
        public int CurtainMove;

        public double CurtainPosition(DateTime now)
        {
            double travelled = (now - CurtainSince).TotalSeconds * CurtainRate;
            return CurtainTarget >= CurtainFrom ? Math.Min(CurtainTarget, CurtainFrom + travelled) : Math.Max(CurtainTarget, CurtainFrom - travelled);
        }

        public bool CurtainMoving(DateTime now) => Math.Abs(CurtainPosition(now) - CurtainTarget) > 0.001;

        /// <summary>The motor bits: moving toward 0 "000", toward 100 "010", still "001" (stop); a curtain switch tells its
        /// last command the same way.</summary>
        public int CurtainCode(DateTime now) => !CurtainMoving(now) ? 1 : CurtainTarget < CurtainPosition(now) ? 0 : 2;

        /// <summary>A curtain switch: the relay it last closed (0 toward one end, 2 toward the other, 1 none).</summary>
        public int SwitchCode = 1;

        // ---- thermostat: temperatures in tenths of a degree (240 is 24°) ----

        public bool Power;
        public int Mode, Fan, Unit, Frost;
        public int SetPoint = 240, Room = 270, LimitUp = 300, LimitDown = 160, Calibration, Threshold = 10;
        public int ChildLock, PowerMode = 2, FunctionMode;

        // ---- RGB and white light ----

        public int Red = 255, Green = 255, Blue = 255, Cold, Warm, ChangeType, Interval;
        /// <summary>The mood playing, 0-9; -1 none (told as ff).</summary>
        public int Mood = -1;
        /// <summary>Which outputs the light has (bit 0 RGB, 1 cold white, 2 warm white).</summary>
        public int Outputs = 7;
        /// <summary>Moods 0-9 (the app's relax, study, night, dance and party moods, then five custom ones): how many
        /// colours are used, direct (0) or gradient (1), seconds a colour, ten colour slots of R, G, B, cold, warm.</summary>
        public Dictionary<int, (int Total, int Type, int Interval, byte[] Colours)> Moods = Enumerable.Range(0, 10).ToDictionary(n => n, n =>
        {
            var colours = new byte[50];
            for (int i = 0; i < 3; i++)
            {
                colours[i * 5 + (i + n) % 3] = 255;
                colours[i * 5 + 3 + n % 2] = (byte)(n * 20);
            }
            return (3, n % 2, n + 1, colours);
        });

        // ---- oven (data points 0 power, 1 lamp, 2 child lock, 3 action or program, 4 temperature, 6 clock setup) ----

        public bool OvenPower, Lamp, OvenLock, Started, Paused, FirstSetup = true;
        public int Program = 1, OvenTemp = 180;
        public DateTime? ClockSet;
        public DateTime CookingSince;
        public TimeSpan CookingLeft = TimeSpan.FromMinutes(30);

        public TimeSpan CookLeft(DateTime now) => Started && !Paused ? CookingLeft - (now - CookingSince) : CookingLeft;

        // ---- sensors and lock ----

        public int Battery = 96;
        /// <summary>Door open, motion seen, water found.</summary>
        public bool Alarm;
        public DateTime? UnlockAskedUntil;
        public DateTime OpenedByApp;
        public bool Bolted = true;
        /// <summary>The lock's schedule list as written (count, password length, 24-byte records as hex).</summary>
        public int ScheduleCount, PasswordLength = 8;
        public string ScheduleRecords = "";

        // ---- touch panel ----

        public List<(int Id, string Name)> Scenes = new List<(int, string)> { (1, "All on"), (2, "All off"), (3, "Evening") };
        public List<(int Id, string Name, string Passcode)> Securities = new List<(int, string, string)> { (1, "Away", "1234"), (2, "Night", "1234") };
        public int ActiveSecurity;
        public List<(int Id, string Name, bool Active)> Schedules = new List<(int, string, bool)> { (1, "Morning lights", true), (2, "Garden watering", false) };
        public string Caller;
        public DateTime CallEnded;
    }
}
