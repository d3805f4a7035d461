/*
 * Carries a touch panel request or answer: whether to read or modify, and which area (general
 * status, scenes, security, schedules or intercom). General status uses the underscore counters
 * and the clock. A list request fills one of the three item lists, and a single-item request fills
 * the matching single item. ItemNotExist and PassCodeError report failures and start as false.
 */
using System.Collections.Generic;

namespace MelsaLix.Models.OperatingModel
{
    public class TouchpanelModel
    {
        public string deviceID { get; set; }
        public TypeOfSetting typeOfSetting { get; set; }
        public ModeOfSetting modeOfSetting { get; set; }
        public int Subtype { get; set; }
        public int _GeneratStatusTotalSecurity { get; set; }
        public int _GeneralStatusActiveSecurityID { get; set; }
        public int _GeneralStatusIsSecurityActive { get; set; }
        public int _GeneralStatusIsSecurityAlerting { get; set; }
        public int _GeneralStatusITotalScenes { get; set; }
        public int _GeneralStatusITotalSchedule { get; set; }
        public int _GeneralStatusIConnectiontype { get; set; }
        public int _GeneralStatusHour { get; set; }
        public int _GeneralStatusMinute { get; set; }
        public List<TouchPanelSceneItem> sceneItemList { get; set; }
        public List<TouchPanelScheduleItem> scheduleItemList{ get; set; }
        public List<TouchPanelSecurityItem> securityItemList { get; set; }
        public TouchPanelSceneItem singleSceneItem { get; set; }
        public TouchPanelScheduleItem singleScheduleItem { get; set; }
        public TouchPanelSecurityItem singleSecurityItem { get; set; }
        /// <summary>
        /// Both flags are false unless the code that fills the answer sets them.
        /// </summary>
        public bool ItemNotExist { get; set; } = false;
        public bool PassCodeError { get; set; } = false;
        public string ExtraValue { get; set; }

        public enum TypeOfSetting
        {
            Read,
            Modify,
        }

        public enum ModeOfSetting
        {
            GeneralStatus,
            Scenario,
            Security,
            Schedule,
            Intercom,
            // The touch panel screen's names for the values above.
            General = GeneralStatus,
            Scenes = Scenario,
            Schedules = Schedule,
            VideoDoorBell = Intercom
        }
    }

    public class TouchPanelSceneItem
    {
        public int sceneID { get; set; }
        /// <summary>
        /// Shows "Not synced" until a name is assigned; the security and schedule items below use
        /// the same default.
        /// </summary>
        public string sceneName { get; set; } = "Not synced";
    }

    public class TouchPanelSecurityItem
    {
        public int securityID { get; set; }
        public string securityName { get; set; } = "Not synced";
        /// <summary>
        /// An int flag, not a bool; the schedule item below uses the same form.
        /// </summary>
        public int isActive { get; set; }
    }

    public class TouchPanelScheduleItem
    {
        public int scheduleID { get; set; }
        public string scheduleName { get; set; } = "Not synced";
        public int isActive { get; set; }
    }
}
