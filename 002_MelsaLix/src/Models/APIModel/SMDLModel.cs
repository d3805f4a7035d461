/*
 * Describes one sensor log entry: the device UID, the event kind, an optional battery status, the
 * time and a numeric value. LogType numbers 0 to 15 carry the same names as in SMDLMModel.
 */
using System;

namespace MelsaLix.Models.APIModel
{
   
    public class SMDLModel
    {
        #region Enums
        public enum LogType
        {
            DoorContactOpen, //0
            DoorContactClose, //1
            Water,//2
            Dryness,//3
            MotionAlert,//4
            TamperAlert,//5
            Battery,//6
            OvenStatus,//7
            DoorLockUnlockByFinger,//8
            DoorLockUnlockByPassCode,//9
            DoorLockUnlockByOTP,//10
            DoorLockUnlockBySchedule,//11
            DoorLockUnlockByCard,//12
            DoorLockUnlockByApp,//13
            DoorLockUnknownAttemp,//14
            DoorLockDoorBell,//15
            // The sensor screen's names for the values above.
            DISCONNECTDOORSENSOR = DoorContactOpen,
            CONNECTDOORSENSOR = DoorContactClose,
            FLOODWARNING = Water,
            DRYNESSWARNING = Dryness,
            MOTIONAED = MotionAlert,
            // New kinds start after SMDLMModel's 16 to 21, so one number means one kind in both.
            Clean = 22,
            /// <summary>
            /// These follow on from 22 in order, so inserting a member above any of them shifts
            /// every later number.
            /// </summary>
            Flush,//23
            Low,//24
            High,//25
            Normal,//26
            SensorState,//27
            Lock,//28
            MODUPDATE,//29
            Trigger_opened_by_botton,//30
            Trigger_bypassing,//31
            Pass_Locked,//32
            Pass_Blocked,//33
            Pass_Overridden,//34
            Pass_Opened,//35
            Trigger_dectivated,//36
            Door_opened_too_long,//37
        }
        #endregion
        #region Properties
        public string F_UID { get; set; }

        public LogType F_LogType { get; set; }

        public int? F_BatteryStatus { get; set; }

        public DateTime? F_DateTime { get; set; }

        public int? F_Value { get; set; }
        #endregion
    }
}
