/*
 * Declares the handler signatures for the UAPClient events. Every handler takes the raising object
 * as source and one argument object, and the argument's type decides which payload the handler can
 * read, so a subscriber picks the delegate whose argument carries the data it wants.
 */
namespace MelsaLix
{
    /// <summary>
    /// Handler types of the UAPClient events; each carries the EventArgs named after it in Events.cs.
    /// </summary>
    public delegate void UAPClientMultiCastEvent(object source, MultiCastEvent e);
    /// <summary>
    /// The argument type is spelled DigitalOuputFeedbackEvent, and a handler must use that exact
    /// name to match this delegate.
    /// </summary>
    public delegate void UAPDigitalOutputFeedbackEvent(object source, DigitalOuputFeedbackEvent e);
    public delegate void UAPWiFiConnectionStatusEvent(object source, WiFiConnectionStatusEvent e);
    public delegate void UAPDeviceUpdateErrorEvent(object source, DeviceUpdateEventError e);
    public delegate void UAPSearchOnlineDeviceEvent(object source, SearchOnlineDeviceEvent e);
    public delegate void UAPDeviceSerialMakeEvent(object source, DeviceSerialMakeEvent e);
    public delegate void UAPDeviceNetworkSettingEvent(object source, NetworkSettingEvent e);
    public delegate void UAPMemoryBackupRestoreEvent(object source, MemoryBackupRestoreEvent e);
    public delegate void UAPActionButtonInterfaceModeEvent(object source, ActionButtonInterfaceModeEvent e);
    public delegate void UAPDigitalOutputRelayOperatingModeEvent(object source, DigitalOutputRelayOperatingModeEvent e);
    public delegate void UAPOtherProtocolSettingEvent(object source, OtherProtocolSettingEvent e);
    public delegate void UAPUniversalStatusEvent(object source, UniversalStatusEvent e);
    /// <summary>
    /// This delegate and the next three take argument types whose names differ from the delegate's
    /// (here CurtainMotorOperatingModeEvent), so look up the payload by the type in the signature,
    /// not by the delegate's name.
    /// </summary>
    public delegate void UAPCurtainMotorModeOperatingEvent(object source, CurtainMotorOperatingModeEvent e);
    public delegate void UAPHVACSettingPropertyEvent(object source, HVACSettingOperatingEvent e);
    public delegate void UAPHVACStatusPropertyEvent(object source, HVACStatusOperatingEvent e);
    public delegate void UAPIRPropertyEvent(object source, IROperatingEvent e);
    public delegate void UAPSceneManagementPropertyEvent(object source, SceneManagementPropertyEvent e);
    public delegate void UAPDataPointStatusEvent(object source, DataPointStatusEvent e);
    public delegate void UAPRGBPropertyEvent(object source, RGBOperatingEvent e);
    public delegate void UAPAccessControlEvent(object source, AccessControlEvent e);
    public delegate void UAPTouchPanelEvent(object source, TouchPanelEvent e);
    public delegate void UAPFastSceneEvent(object source, FastSceneEvent e);
}
