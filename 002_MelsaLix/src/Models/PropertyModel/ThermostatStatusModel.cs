/*
 * Holds a thermostat's status as read or as to be written: power, mode, temperature unit, fan
 * speed, valve text, frost protection, set point and room temperature. ModeOfSetting chooses read
 * or modify.
 */
using System;

namespace MelsaLix.Models.PropertyModel
{
    public class ThermostatStatusModel
    {
        public String deviceID { get; set; }
        public StatusMode ModeOfSetting { get; set; }
        public int Page { get; set; }
        public Power DevicePower { get; set; }
        public Mode DeviceMode { get; set; }
        public Unit DeviceTempUnit { get; set; }
        public FAN DevieFan { get; set; }
        public string Valve { get; set; }
        public int FrostProtection { get; set; }
        public int SetPointTemp { get; set; }
        public int RoomTemp { get; set; }

        public enum StatusMode
        {
            Read = 0x00,
            Modify = 0x01,
            // The IR AC screen's name for a write.
            AC = Modify
        }

        public enum Power
        {
            OFF = 0x00,
            ON = 0x01,
            Off = OFF,
            on = ON
        }
        public enum Mode
        { 
            Cool = 0x00,
            Heat = 0x01,
            Dry = 0x02,
            cool = Cool
        }

        public enum Unit
        {
            Celcius = 0x00,
            Farenhite = 0x01,
            cel = Celcius
        }

        /// <summary>
        /// The lower-case and short names are aliases; for example, Low and min both equal LOW,
        /// which is 0. Converting 0 back to text may therefore yield any of the three names.
        /// </summary>
        public enum FAN
        {
            LOW = 0x00,
            MED = 0x01,
            HIGH = 0x02,
            AUTO = 0x03,
            Low = LOW,
            min = LOW,
            Medium = MED,
            High = HIGH,
            Auto = AUTO
        }
    }
}
