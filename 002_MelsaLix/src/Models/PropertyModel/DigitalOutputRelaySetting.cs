using MelsaLix;
using Newtonsoft.Json;

namespace MelsaLix.Models.PropertyModel
{
    /// <summary>
    /// Relay output settings. ModeOfSetting selects whether the logic, the working mode or
    /// CurtainTime is the field being read or written.
    /// </summary>
    public class DigitalOutputRelaySetting
    {
        public string deviceID { get; set; }
        public DigitalOutputTypeOfSetting TypeOfSetting { get; set; }
        public DigitalOutputModeOfSetting ModeOfSetting { get; set; }
        public DigitalOutputLogicOperation RelayLogicOperation { get; set; }
        public DigitalOutputWorkingMode RelayWorkingMode { get; set; }
        /// <summary>
        /// Only meaningful when RelayWorkingMode is Curtain.
        /// </summary>
        public int CurtainTime { get; set; }
        /// <summary>
        /// Success marks a confirmed write rather than a request.
        /// </summary>
        public enum DigitalOutputTypeOfSetting { Read, Modify, Success }
        public enum DigitalOutputModeOfSetting { OperationLogic, WorkingMode, CurtainTime }
        public enum DigitalOutputLogicOperation { NormallyOpen, NormallyClose }
        public enum DigitalOutputWorkingMode { Normal, Curtain, FCU }
    }
}
