/*
 * Defines the EventArgs subclasses that carry results to event handlers. Each one takes its
 * payload in the constructor, stores it in a private field and returns it from GetInfo. Most wrap
 * one model object. DataPointStatusEvent instead holds two untyped objects and returns them as a
 * list, and FastSceneEvent carries a list of scene results. No class has a setter, so a payload
 * can't be swapped after construction, and none checks its argument, so a null passed in comes
 * back from GetInfo as null.
 */
using System;
using System.Collections.Generic;
using MelsaLix.Models;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;

namespace MelsaLix
{
    /// <summary>
    /// Carries a UAPModel. GetInfo returns the stored field as given, so handlers read whatever the
    /// raiser passed, with no copy made here.
    /// </summary>
    public class MultiCastEvent : EventArgs
    {
        private UAPModel EventInfo;
        public MultiCastEvent(UAPModel value) { EventInfo = value; }
        public UAPModel GetInfo() { return EventInfo; }
    }
    /// <summary>
    /// Carries a DigitalOutputFeedbackModel. The class name is spelled DigitalOuputFeedbackEvent,
    /// and subscribers must use that spelling.
    /// </summary>
    public class DigitalOuputFeedbackEvent : EventArgs
    {
        private DigitalOutputFeedbackModel EventInfo;
        public DigitalOuputFeedbackEvent(DigitalOutputFeedbackModel value) { EventInfo = value; }
        public DigitalOutputFeedbackModel GetInfo() { return EventInfo; }
    }
    public class UniversalStatusEvent : EventArgs
    {
        private UniversalOperatingStatusModel EventInfo;
        public UniversalStatusEvent(UniversalOperatingStatusModel value) { EventInfo = value; }
        public UniversalOperatingStatusModel GetInfo() { return EventInfo; }
    }
    public class WiFiConnectionStatusEvent : EventArgs
    {
        private WiFiConnectionStatusModel EventInfo;
        public WiFiConnectionStatusEvent(WiFiConnectionStatusModel value) { EventInfo = value; }
        public WiFiConnectionStatusModel GetInfo() { return EventInfo; }
    }
    public class SearchOnlineDeviceEvent : EventArgs
    {
        private OnlineDevicesModel EventInfo;
        public SearchOnlineDeviceEvent(OnlineDevicesModel value) { EventInfo = value; }
        public OnlineDevicesModel GetInfo() { return EventInfo; }
    }
    /// <summary>
    /// Despite the Error suffix, this class only wraps a DeviceUpdateStatusModel; nothing here
    /// marks the payload as a failure.
    /// </summary>
    public class DeviceUpdateEventError : EventArgs
    {
        private DeviceUpdateStatusModel EventInfo;
        public DeviceUpdateEventError(DeviceUpdateStatusModel value) { EventInfo = value; }
        public DeviceUpdateStatusModel GetInfo() { return EventInfo; }
    }
    public class NetworkSettingEvent : EventArgs
    {
        private NetworkSettingModel EventInfo;
        public NetworkSettingEvent(NetworkSettingModel value) { EventInfo = value; }
        public NetworkSettingModel GetInfo() { return EventInfo; }
    }
    /// <summary>
    /// Carries a CRCMakeResponseModel. It follows the same construct-then-GetInfo pattern as the
    /// other wrappers.
    /// </summary>
    public class DeviceSerialMakeEvent : EventArgs {
        private CRCMakeResponseModel EventInfo;
        public DeviceSerialMakeEvent(CRCMakeResponseModel value) { EventInfo = value; }
        public CRCMakeResponseModel GetInfo() { return EventInfo; }
    }
    public class OtherProtocolSettingEvent : EventArgs {
        private OtherProtocolSettingModel EventInfo;
        public OtherProtocolSettingEvent(OtherProtocolSettingModel value) { EventInfo = value; }
        public OtherProtocolSettingModel GetInfo() { return EventInfo; }
    }
    public class MemoryBackupRestoreEvent : EventArgs
    {
        private MemoryBackUpRestoreModel EventInfo;
        public MemoryBackupRestoreEvent(MemoryBackUpRestoreModel value) { EventInfo = value; }
        public MemoryBackUpRestoreModel GetInfo() { return EventInfo; }
    }
    
    public class ActionButtonInterfaceModeEvent : EventArgs
    {
        private ActionButtonInterfaceModeModel EventInfo;
        public ActionButtonInterfaceModeEvent(ActionButtonInterfaceModeModel value) { EventInfo = value; }
        public ActionButtonInterfaceModeModel GetInfo() { return EventInfo; }
    }
    /// <summary>
    /// Wraps a DigitalOutputRelaySetting rather than a type ending in Model. Handlers get that
    /// settings object straight from GetInfo.
    /// </summary>
    public class DigitalOutputRelayOperatingModeEvent : EventArgs
    {
        private DigitalOutputRelaySetting EventInfo;
        public DigitalOutputRelayOperatingModeEvent(DigitalOutputRelaySetting value) { EventInfo = value; }
        public DigitalOutputRelaySetting GetInfo() { return EventInfo; }
    }
    public class CurtainMotorOperatingModeEvent : EventArgs
    {
        private CurtainMotorModel EventInfo;
        public CurtainMotorOperatingModeEvent(CurtainMotorModel value) { EventInfo = value; }
        public CurtainMotorModel GetInfo() { return EventInfo; }
    }
    public class HVACStatusOperatingEvent : EventArgs
    {
        private ThermostatStatusModel EventInfo;
        public HVACStatusOperatingEvent(ThermostatStatusModel value) { EventInfo = value; }
        public ThermostatStatusModel GetInfo() { return EventInfo; }
    }
    public class HVACSettingOperatingEvent : EventArgs
    {
        private ThermostatSettingModel EventInfo;
        public HVACSettingOperatingEvent(ThermostatSettingModel value) { EventInfo = value; }
        public ThermostatSettingModel GetInfo() { return EventInfo; }
    }
    public class IROperatingEvent : EventArgs
    {
        private IRDeviceModel EventInfo;
        public IROperatingEvent(IRDeviceModel value) { EventInfo = value; }
        public IRDeviceModel GetInfo() { return EventInfo; }
    }
    public class SceneManagementPropertyEvent : EventArgs
    {
        private DeviceScenarioModel EventInfo;
        public SceneManagementPropertyEvent(DeviceScenarioModel value) { EventInfo = value; }
        public DeviceScenarioModel GetInfo() { return EventInfo; }
    }
    /// <summary>
    /// Unlike the other wrappers, this class stores two untyped objects, so handlers must cast each
    /// entry themselves.
    /// </summary>
    public class DataPointStatusEvent : EventArgs
    {
        public DataPointStatusEvent(object uapgram,object pac)
        {
            _uapgram = uapgram;
            _pac = pac;
        }

        /// <summary>
        /// Builds a new two-element list on each call, so a handler changing the list does not
        /// affect the event. Index 0 is always the uapgram argument and index 1 the pac argument.
        /// Null arguments still take their slot, so Count is always 2.
        /// </summary>
        public List<object> GetInfo()
        {
            List<object> status = new List<object>();
            status.Add(_uapgram);
            status.Add(_pac);
            return status;
        }
        /// <summary>
        /// Declared after the methods but set only by the constructor, in the same order as GetInfo
        /// returns them.
        /// </summary>
        private object _uapgram;
        private object _pac;
    }
    public class RGBOperatingEvent : EventArgs
    {
        private RGBModel EventInfo;
        public RGBOperatingEvent(RGBModel value) { EventInfo = value; }
        public RGBModel GetInfo() { return EventInfo; }
    }
    public class AccessControlEvent : EventArgs
    {
        private AccessControlModel EventInfo;
        public AccessControlEvent(AccessControlModel value) { EventInfo = value; }
        public AccessControlModel GetInfo() { return EventInfo; }
    }

    public class TouchPanelEvent : EventArgs
    {
        private TouchpanelModel EventInfo;
        public TouchPanelEvent(TouchpanelModel value) { EventInfo = value; }
        public TouchpanelModel GetInfo() { return EventInfo; }
    }

    /// <summary>
    /// The list is stored under the field name success and returned as the same list instance, so
    /// adding to or removing from it changes what every handler of this event sees.
    /// </summary>
    public class FastSceneEvent : EventArgs
    {
        private List<SceneResultModel> success;
        public FastSceneEvent(List<SceneResultModel> value) { success = value; }
        public List<SceneResultModel> GetInfo() { return success; }
    }
}
