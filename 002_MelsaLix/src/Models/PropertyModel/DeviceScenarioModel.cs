/*
 * Describes one scene operation on a device: TypeOfSetting and ModeOfSetting select what is read
 * or written, and the other fields carry channel and scene counts, scene ids, channel types, the
 * outcome and one scene item. Alias enum members share their base member's value, so an alias and
 * its base compare equal.
 */
using MelsaLix;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MelsaLix.Models.PropertyModel
{
    public class DeviceScenarioModel
    {
        public string deviceID { get; set; }
        public ScenarioTypeOfSetting TypeOfSetting { get; set; }
        public ScenarioModeOfSetting ModeOfSetting { get; set; }
        public int Channel { get; set; }
        public int TotalChannels { get; set; }
        public int TotalSceneItems { get; set; }
        public int TotalSceneItemsLenght { get; set; }
        public int CurrentChannelStateTotalSceneCount { get; set; }
        public int CurrentChannelStateTotalSceneLenght { get; set; }
        public int CurrentChannelStateTotalSceneInUse { get; set; }
        public int CurrentSceneNumber { get; set; }
        public bool OperationStatus { get; set; }  // 1 - == Action is ON  //  0 - == Action is OFF
        public List<int> SceneIds { get; set; }
        public ScenarioTypeOfState State { get; set; }
        public ScenarioTypeOfChannel TypeOfChannel { get; set; }
        public List<ScenarioTypeOfChannel> AllChannelsType { get; set; }
        public OperationResult ModifyOperationResult { get; set; }
        public SceneItemStructure ItemStructure { get; set; }
        public enum ScenarioTypeOfSetting
        {
            Read, Modify,
            // The scene screens' names: what they read, what they write.
            DeviceSceneSetting = Read, HardwareSetting = Read, CurrentSceneSetting = Modify,
            TypeSet = Modify
        }
        /// <summary>
        /// successful is 0, the default, so a new instance reports success until
        /// ModifyOperationResult is set; Failed and failed are both 1.
        /// </summary>
        public enum OperationResult { successful, failed, Failed = failed }
        public enum ScenarioModeOfSetting
        {
            /// <summary>
            /// Base values run from Remove 0 to SceneCommand 4; aliases reuse them, e.g. ModeSet is
            /// 1 like ChannelType.
            /// </summary>
            Remove, ChannelType, ChannelSceneTotal, TotalChannel, SceneCommand,
            // The scene screens' names: clear a channel's scene, its scene list, one scene item,
            // the channel type.
            Write = Remove, ReadAll = ChannelSceneTotal, Read = SceneCommand, ModeSet = ChannelType
        }
        public enum ScenarioTypeOfState { ActionOff, ActionOn }
        /// <summary>
        /// Disable aliases None, so both equal 0 and a new instance's TypeOfChannel is None.
        /// </summary>
        public enum ScenarioTypeOfChannel { None, Link, Scene, Disable = None }
        /// <summary>
        /// Nested item type; ItemStructure stays null until a caller assigns one.
        /// </summary>
        public class SceneItemStructure
        {
            public string DestinationDeviceID { get; set; }
            public string UAPCode { get; set; }
            public int PacketLenght { get; set; }
            public string Payload { get; set; }
        }
    }
}
