namespace MelsaLix.Models.OperatingModel
{
    public class UniversalOperatingStatusModel
    {
        public string deviceID { get; set; }
        public int? totalStatusCount { get; set; }
        public int StatusNumber { get; set; }
        public int StatusValue { get; set; }
        /// <summary>
        /// Holds StatusNumber and StatusValue pairs back to back, so its length is twice the number
        /// of entries.
        /// </summary>
        public int[] totalStatus { get; set; } // includes both statusnumber and statusvalue, double array
        public AccessControlType AccessControlItemType { get; set; }
        public int AccessControlValue { get; set; }
        /// <summary>
        /// The battery level and doorbell entries are events reported through the same field as the
        /// unlock methods.
        /// </summary>
        public enum AccessControlType
        {
            UnlockByFinger,
            UnlockByPassword,
            UnlockByOTP,
            UnlockBySchedule,
            UnlockByCard,
            UnlockByFace,
            UnlockByPhysicalKey,
            UnlockByApp,
            UnlockAlarmUnknownAttemp,
            Unknown,
            BatteryLevel,
            DoorBell,
            // The lock screen's names for the values above.
            RemoteOperateLockBoltSymbol = UnlockByApp,
            BatteryVoltSymbol = BatteryLevel
        }
        /// <summary>
        /// StatusNumber values the sensor screen reads: 1 the sensor's state, 3 the battery level,
        /// 5 a motion sensor's state.
        /// </summary>
        public enum StatusType
        {
            TYPE_1 = 1,
            TYPE_3 = 3,
            TYPE_5 = 5
        }
    }
}
