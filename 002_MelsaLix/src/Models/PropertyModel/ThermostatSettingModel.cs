namespace MelsaLix.Models.PropertyModel
{
    public class ThermostatSettingModel
    {
        public string deviceID { get; set; }
        public int Page { get; set; }
        public StatusMode ModeOfSetting { get; set; }
        public int FrostProtection { get; set; }
        public Unit DeviceTempUnit { get; set; }
        public int ResetFactory { get; set; }
        public ChildLock ChildMode { get; set; }
        public PowerState PowerMode { get; set; }
        public int LimitUp { get; set; }
        public int LimitDown { get; set; }
        public short TempCalibration { get; set; }
        public int Threshold { get; set; }
        public FunctionMode DeviceFunctionMode { get; set; }



        public enum StatusMode
        {
            Read = 0x00,
            Modify = 0x01
        }

        public enum Unit
        {
            Celcius = 0x00,
            Farenhite = 0x01
        }

        public enum PowerState
        {
            AlwaysOff = 0x00,
            AlwaysOn = 0x01,
            PreviousStatus = 0x02
        }

        public enum FunctionMode
        {
            HVAC = 0x00,
            FH = 0x01
        }

        public enum ChildLock
        {
            Unlock = 0x00,
            Lock = 0x01
        }
    }
}
