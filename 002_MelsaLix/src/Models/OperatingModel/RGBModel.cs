using System.Collections.Generic;

namespace MelsaLix.Models.OperatingModel
{
    /// <summary>
    /// Carries an RGB light read or modify request. Which group of fields matters depends on
    /// modeOfSetting.
    /// </summary>
    public class RGBModel
    {
        public string deviceID { get; set; }
        //read, if it set to read, then all the below parameter is suggested to be ignored
        //modify
        public TypeOfSetting typeOfSetting { get; set; }
        public ModeOfSetting modeOfSetting { get; set; }

        public int page { get; set; }

        //current status setting
        public int CurrentStatusTotalColor { get; set; }
        public int CurrentStatusMood { get; set; }
        /// <summary>
        /// Direct or Gradient. CurrentStatusChangeModeInterval goes with this setting.
        /// </summary>
        public ChangeModeType CurrentStatusColorChangeModeType { get; set; }
        public int CurrentStatusChangeModeInterval { get; set; }
        public int _StatusRead { get; set; }
        public int CurrentStatusRed { get; set; }
        public int CurrentStatusBlue { get; set; }
        public int CurrentStatusGreen { get; set; }
        public int CurrentStatusColdLight { get; set; }
        public int CurrentStatusWarmLight { get; set; }
        public int CurrentStatusOnTimer { get; set; }
        public int CurrentStatusOffTimer { get; set; }

        //mode setting
        public bool DeviceModeRGBStatus { get; set; }
        public bool DeviceModeColdLightStatus { get; set; }
        public bool DeviceModeWarmLightStatus { get; set; }

        //function state
        public int FunctionStateMoodNumber { get; set; }

        //function setting
        public int FunctionSettingMoodNumber { get; set; }

        public int _FunctionSettingTotalColor { get; set; }

        public ChangeModeType FunctionSettingModeType { get; set; }

        public int _FunctionSettingInterval { get; set; }

        /// <summary>
        /// A list of five-int tuples per colour. The meaning of each element is not fixed by this
        /// class.
        /// </summary>
        public List<(int, int, int, int, int)> FunctionSettingColorList { get; set; }

        public enum TypeOfSetting
        {
            Read,
            Modify,
            // The RGB screens' names: a read, a write, a scene's stored command.
            SingleItem = Read,
            Write = Modify,
            Mode = Modify
        }

        public enum ModeOfSetting
        {
            CurrentStatus,
            FunctionState,
            FunctionSetting,
            DeviceModeStatus,
            // The RGB screens' names: colours and whites, the mood shown, a mood's colours, which outputs are on.
            ReadAll = CurrentStatus,
            Brightness = CurrentStatus,
            ReadCurrentPower = FunctionState,
            ReadSetting = FunctionSetting,
            OutputParameter = DeviceModeStatus,
            ReadCurrentPowerWithExtra = DeviceModeStatus
        }

        public enum ChangeModeType
        {
            Direct,
            Gradient,
        }
    }
}
