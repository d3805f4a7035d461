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
            Modify = 0x01,
            // The AC screens' names for a write.
            save = Modify,
            AC = Modify
        }

        public enum Unit
        {
            Celcius = 0x00,
            Farenhite = 0x01,
            cel = Celcius,
            centigrade = Celcius
        }

        public enum PowerState
        {
            AlwaysOff = 0x00,
            AlwaysOn = 0x01,
            PreviousStatus = 0x02,
            // The AC screens' names; Seter, which the IR AC sends for its own setup, is a fourth
            // state.
            alwaysOff = AlwaysOff,
            alwaysOn = AlwaysOn,
            previousMode = PreviousStatus,
            Seter = 0x03
        }

        public enum FunctionMode
        {
            HVAC = 0x00,
            FH = 0x01,
            // The AC screens' names; fan, which the IR AC sends for its own setup, is a third
            // mode.
            hvac = HVAC,
            floorHeating = FH,
            fan = 0x02
        }

        public enum ChildLock
        {
            Unlock = 0x00,
            Lock = 0x01,
            unLock_unLock = Unlock,
            off = Unlock,
            lock_unLock = Lock
        }
    }
}
