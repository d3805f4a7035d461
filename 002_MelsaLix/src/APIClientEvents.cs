/*
 * Declares the handler signatures for APIClient's server response events, each taking the sender
 * and an event-args object. Eleven of the eighteen take the plain ServerResponseEvent, whose
 * handlers can read only the shared server info. The other seven have their own args type, one for
 * each reply that carries data back: sync, share list, the two log lists, get-profile,
 * notification list and device extra.
 */
namespace MelsaLix
{
    /// <summary>
    /// Handler types of the APIClient events (imported there with using static).
    /// </summary>
    public static class APIClientEvents
    {
        public delegate void APIClientServerSignUpResponseEvent(object source, ServerResponseEvent e);
        public delegate void APIClientServerSignInResponseEvent(object source, ServerResponseEvent e);
        public delegate void APIClientServerGetVerificationCodeResponseEvent(object source, ServerResponseEvent e);
        public delegate void APIClientServerCheckVerificationCodeResponseEvent(object source, ServerResponseEvent e);
        public delegate void APIClientServerSetPasswordResponseEvent(object source, ServerResponseEvent e);
        public delegate void APIClientServerCheckUserExistResponseEvent(object source, ServerResponseEvent e);
        public delegate void APIClientServerAddDeleteSmartDeviceResponseEvent(object source, ServerResponseEvent e);
        /// <summary>
        /// The args type name is spelled ServerSmartSeviceSyncResponseEvent, and it must match that
        /// spelling.
        /// </summary>
        public delegate void APIClientServerSmartDeviceSyncResponseEvent(object source, ServerSmartSeviceSyncResponseEvent e);
        public delegate void APIClientServerSmartDeviceShareResponseEvent(object source, ServerResponseEvent e);
        public delegate void APIClientServerSmartDeviceShareListResponseEvent(object source, ServerSmartDeviceShareListResponseEvent e);
        public delegate void APIClientServerSmartDeviceLogListResponseEvent(object source, ServerSmartDeviceLogListResponseEvent e);
        public delegate void APIClientServerSmartDeviceLogMListResponseEvent(object source, ServerSmartDeviceLogMListResponseEvent e);
        public delegate void APIClientServerSmartDeviceCheckUpdateResponseEvent(object source, ServerResponseEvent e);
        /// <summary>
        /// Getting the profile has its own args type, while setting it below uses plain
        /// ServerResponseEvent, so a set reply carries only its response code.
        /// </summary>
        public delegate void APIClientServerGetProfileResponseEvent(object source, ServerSmartGetProfileResponseEvent e);
        public delegate void APIClientServerSetProfileResponseEvent(object source, ServerResponseEvent e);
        public delegate void APIClientServerNotificationResponseEvent(object source, ServerResponseEvent e);
        public delegate void APIClientServerNotificationListResponseEvent(object source, ServerSmartDeviceNotificationListResponseEvent e);
        /// <summary>
        /// The lock schedule screen reads ActionType and GetInfo().ResponseCode from these args to
        /// count acknowledged saves.
        /// </summary>
        public delegate void APIClientServerSmartDeviceExtraResponseEvent(object source, ServerSmartDeviceExtraResponseEvent e);
    }
}
