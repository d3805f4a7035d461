/*
 * Describes a read or write of a device relay's settings: TypeOfSetting picks read, modify or
 * success, ModeOfSetting picks logic, working mode or curtain time, and the remaining fields hold
 * those values.
 */
using MelsaLix;
using Newtonsoft.Json;

namespace MelsaLix.Models.PropertyModel
{
    public class DigitalOutputRelaySetting
    {
        public string deviceID { get; set; }
        public DigitalOutputTypeOfSetting TypeOfSetting { get; set; }
        public DigitalOutputModeOfSetting ModeOfSetting { get; set; }
        public DigitalOutputLogicOperation RelayLogicOperation { get; set; }
        public DigitalOutputWorkingMode RelayWorkingMode { get; set; }
        public int CurtainTime { get; set; }
        public enum DigitalOutputTypeOfSetting
        {
            /// <summary>
            /// Success is 2; ReadSetting aliases Read, while Write and ModifySetting alias Modify.
            /// </summary>
            Read, Modify, Success,
            ReadSetting = Read, Write = Modify, ModifySetting = Modify
        }
        public enum DigitalOutputModeOfSetting
        {
            /// <summary>
            /// CurtainTime, value 2, is the only base member with no alias.
            /// </summary>
            OperationLogic, WorkingMode, CurtainTime,
            // The switch screens' names: the relay logic, the working mode.
            Rest = OperationLogic, RelayStatus = OperationLogic, FixOperation = OperationLogic,
            OutputMode = OperationLogic, RelayFunction = WorkingMode,
            SpecialOperation = WorkingMode, RelayMode = WorkingMode
        }
        public enum DigitalOutputLogicOperation
        {
            NormallyOpen, NormallyClose,
            /// <summary>
            /// NormalOpen and normalOpen both equal NormallyOpen, 0.
            /// </summary>
            NormalOpen = NormallyOpen, normalOpen = NormallyOpen, NormalClose = NormallyClose,
            normalClose = NormallyClose
        }
        public enum DigitalOutputWorkingMode
        {
            /// <summary>
            /// Normal is 0, Curtain 1, FCU 2, so a new instance's RelayWorkingMode is Normal.
            /// </summary>
            Normal, Curtain, FCU,
            // The switch screens' names: a light, a curtain motor, a three-speed fan coil.
            Light = Normal, LightOperation = Normal, Motor = Curtain, CurtainLimt = Curtain,
            MotorOperation3Speed = FCU
        }
    }
}
