using System;

namespace MelsaLix.Models.OperatingModel
{
    public class CurtainMotorModel
    {
        public string deviceID { get; set; }
        public int page { get; set; }
        public CommandModeType CommandMode { get; set; }

        public int Percentage { get; set; }
        public Direction DirectionMode { get; set; }
        public bool PullStart { get; set; }
        public MotorStatus MotorMode { get; set; }
        public TypeOfSetting typeOfSetting { get; set; }


        public CurtainModeType curtainMode { get; set; }
        public int curtainModeValue { get; set; }

        public enum TypeOfSetting
        {
            Read = 0x00,
            Modify = 0x01,
            Success = 0x02,
        }

        public enum CommandModeType
        {
            status = 0x00,
            setting = 0x01,
            // The curtain screens' names: the open/stop/close command, the motor-type setting.
            OpenOrClose = status,
            _2WayAnd3Way = setting
        }

        public enum MotorStatus
        {
            Open,
            Stop,
            Close,
            NA,
            // A move to a percentage, with no open, stop or close.
            Handle = NA
        }

        public enum Direction
        {
            Forward = 0x00,
            Reverse = 0x01,
            // The curtain screens' names: Right and _3Way are the reversed motor, Left and _2Way the standard one.
            Right = Reverse,
            Left = Forward,
            _3Way = Reverse,
            _2Way = Forward
        }
        public enum CurtainModeType
        {
            Action = 0x00,
            PercentageAction = 0x01,
            ReverseMode = 0x02,
            PullStart = 0x03,
        }
    }
}
