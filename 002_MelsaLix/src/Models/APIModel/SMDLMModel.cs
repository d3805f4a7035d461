/*
 * Describes one smart device log entry: the device UID, the event kind, an optional time and a
 * text value. LogType gives each event kind a number, and the touch panel aliases reuse existing
 * numbers rather than adding new ones.
 */
using System;

namespace MelsaLix.Models.APIModel
{
   
    public class SMDLMModel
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
            TouchSecurityActivated,//16
            TouchSecurityDisabled,//17
            TouchSecurityAlert,//18
            TouchBell,//19
            TouchIntercom,//20
            TouchAlert,//21
            // The touch panel timeline's names for the values above.
            TYPE_OPEN = DoorContactOpen,
            TYPE_CLOSE = DoorContactClose,
            TYPE_SET_ON = TouchSecurityActivated,
            TYPE_SET_OFF = TouchSecurityDisabled,
            TYPE_ALARM = TouchSecurityAlert,
            // New kinds start after SMDLModel's 22 to 37, so one number means one kind in both.
            TYPE_CONNECT = 38,
            /// <summary>
            /// These follow on from 38 in order, so inserting a member above any of them shifts
            /// every later number.
            /// </summary>
            TYPE_ALARM_CLOSE,//39
            TYPE_ALARM_OPEN,//40
            TYPE_ALARM_TEST,//41
            TYPE_ALARM_CANCLE,//42
        }
        #endregion
        #region Properties
        public string F_UID { get; set; }

        public LogType F_LogType { get; set; }

        public DateTime? F_DateTime { get; set; }

        /// <summary>
        /// A string, unlike the int? F_Value in SMDLModel.
        /// </summary>
        public string F_Value { get; set; }
        #endregion
    }
}
