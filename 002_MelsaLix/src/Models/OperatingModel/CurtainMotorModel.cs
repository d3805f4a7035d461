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
            setting = 0x01
        }

        public enum MotorStatus
        {
            Open,
            Stop,
            Close,
            NA
        }

        public enum Direction
        {
            Forward = 0x00,
            Reverse = 0x01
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
