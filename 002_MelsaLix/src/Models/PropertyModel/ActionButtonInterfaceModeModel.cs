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
        public enum InterfaceTypeOfSetting
        {
            Read, Modify, Success,
            // The switch and dimmer screens' names for a read and a write.
            Readable = Read, Gateway = Read, Write = Modify, Writeable = Modify
        }
        public enum InterfaceModeOfSetting
        {
            Mode, Dimming,
            // The screens' names: the button modes, the dimming settings.
            Rest = Mode, Dimmer = Dimming, Write = Dimming
        }
        /// <summary>
        /// PressingReleasing treats press and release as separate actions.
        /// </summary>
        public enum ActionButtonMode
        {
            Normal, PressingReleasing,
            // The switch screen's names: a light button, a bell button (pressed and released).
            light = Normal, bell = PressingReleasing
        }
        
    }
}
