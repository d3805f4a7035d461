/*
 * Bundles any payload object with a DateTime and an APIActionMode tag that names which API
 * exchange the payload belongs to; nothing here sets or checks the fields.
 */
using System;

namespace MelsaLix.Models
{
    /// <summary>
    /// No access modifier, so the class is internal to its assembly.
    /// </summary>
    class CryptoModel
    {
        /// <summary>
        /// Members alternate request then answer, so each answer's value is its request's plus one:
        /// SyncProductionRequest is 0, SyncProductionAnswer 1. Inserting a member mid-list shifts
        /// every later value.
        /// </summary>
        public enum APIActionMode { SyncProductionRequest,
            SyncProductionAnswer,
            SignUpRequest,
            SignUpAnswer,
            GetVerificationCodeRequest,
            GetVerificationCodeAnswer,
            CheckVerificationCodeRequest,
            CheckVerificationCodeAnswer,
            SignInRequest,
            SignInAnswer,
            SetPasswordRequest,
            SetPasswordAnswer,
            CheckUserExistRequest,
            CheckUserExistAnswer,
            GetProfileRequest,
            GetProfileAnswer,
            SetProfileRequest,
            SetProfileAnswer,
            GetUAPCodeRequest,
            GetUAPCodeAnswer,
            AddDeleteDeviceAddRequest,
            AddDeleteDeviceDeviceAddAnswer,
            SyncDevicesRequest,
            SyncDevicesAnswer,
            ShareDeviceRequest,
            ShareDeviceAnswer,
            ShareDeviceUserListRequest,
            ShareDeviceUserListAnswer,
            DeviceUpdateRequest,
            DeviceUpdateAnswer,
            DeviceNotificationRequest,
            DeviceNotificationAnswer,
            GetDeviceLogRequest,
            GetDeviceLogAnswer,
            GetDeviceExtraRequest,
            GetDeviceExtraAnswer,
            SetDeviceExtraRequest,
            SetDeviceExtraAnswer,
            GetDeviceLogMRequest,
            GetDeviceLogMAnswer };
        /// <summary>
        /// Typed as object, so readers must cast it to the type the action implies.
        /// </summary>
        public object ModelValue { get; set; }
        public DateTime VariationTime { get; set; }

        public APIActionMode ApiAction { get; set; }
    }
}
