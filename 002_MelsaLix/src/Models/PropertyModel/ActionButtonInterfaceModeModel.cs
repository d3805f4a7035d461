using MelsaLix;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MelsaLix.Models.PropertyModel
{
    /// <summary>
    /// Button interface settings for one page. With Mode, ButtonModes applies; with Dimming,
    /// MinDimValue and SaveLastStatus apply.
    /// </summary>
    public class ActionButtonInterfaceModeModel
    {
        public string deviceID { get; set; }
        public InterfaceTypeOfSetting TypeOfSetting { get; set; }
        public InterfaceModeOfSetting ModeOfSetting { get; set; }
        public int PageNumber { get; set; }
        public int MinDimValue { get; set; }
        public bool SaveLastStatus { get; set; }
        /// <summary>
        /// Each entry is one button on the page.
        /// </summary>
        public List<ActionButtonMode> ButtonModes { get; set; }
        public enum InterfaceTypeOfSetting { Read, Modify, Success }
        public enum InterfaceModeOfSetting { Mode, Dimming }
        /// <summary>
        /// PressingReleasing treats press and release as separate actions.
        /// </summary>
        public enum ActionButtonMode { Normal, PressingReleasing }
        
    }
}
