using System;

namespace UpdateHandler.Models
{
    public class CryptoModel
    {
        #region Attributes

        /// <summary>
        /// Gets or sets the value of The model value.
        /// </summary>
        /// <value>The model value.</value>
        public object ModelValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last value of The variation time.
        /// </summary>
        /// <value>The variation time.</value>
        public DateTime VariationTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value of The model type.
        /// </summary>
        /// <value>The model type.</value>
        public APIActionMode ApiAction
        {
            get;
            set;
        }

        #endregion

        #region Enumurators

        public enum APIActionMode
        {
            /// <summary>
            /// The sync production request.
            /// </summary>
            SyncProductionRequest,
            /// <summary>
            /// The sync production answer.
            /// </summary>
            SyncProductionAnswer,
            /// <summary>
            /// The sign up request.
            /// </summary>
            SignUpRequest,
            /// <summary>
            /// The sign up answer.
            /// </summary>
            SignUpAnswer,
            /// <summary>
            /// The get verification code request.
            /// </summary>
            GetVerificationCodeRequest,
            /// <summary>
            /// The get verification code answer.
            /// </summary>
            GetVerificationCodeAnswer,
            /// <summary>
            /// The check verification code request.
            /// </summary>
            CheckVerificationCodeRequest,
            /// <summary>
            /// The check verification code answer.
            /// </summary>
            CheckVerificationCodeAnswer,
            /// <summary>
            /// The sign in request.
            /// </summary>
            SignInRequest,
            /// <summary>
            /// The sign in answer.
            /// </summary>
            SignInAnswer,
            /// <summary>
            /// The set password request.
            /// </summary>
            SetPasswordRequest,
            /// <summary>
            /// The set password answer.
            /// </summary>
            SetPasswordAnswer,
            /// <summary>
            /// The check user exist request.
            /// </summary>
            CheckUserExistRequest,
            /// <summary>
            /// The check user exist answer.
            /// </summary>
            CheckUserExistAnswer,
            /// <summary>
            /// The get profile request.
            /// </summary>
            GetProfileRequest,
            /// <summary>
            /// The get profile answer.
            /// </summary>
            GetProfileAnswer,
            /// <summary>
            /// The set profile request.
            /// </summary>
            SetProfileRequest,
            /// <summary>
            /// The set profile answer.
            /// </summary>
            SetProfileAnswer,
            /// <summary>
            /// The get uap code request.
            /// </summary>
            GetUAPCodeRequest,
            /// <summary>
            /// The get uap code answer.
            /// </summary>
            GetUAPCodeAnswer,
            /// <summary>
            /// The add delete device add request.
            /// </summary>
            AddDeleteDeviceAddRequest,
            /// <summary>
            /// The add delete device device add answer.
            /// </summary>
            AddDeleteDeviceDeviceAddAnswer,
            /// <summary>
            /// The sync devices request.
            /// </summary>
            SyncDevicesRequest,
            /// <summary>
            /// The sync devices answer.
            /// </summary>
            SyncDevicesAnswer,
            /// <summary>
            /// The share device request.
            /// </summary>
            ShareDeviceRequest,
            /// <summary>
            /// The share device answer.
            /// </summary>
            ShareDeviceAnswer,
            /// <summary>
            /// The share device user list request.
            /// </summary>
            ShareDeviceUserListRequest,
            /// <summary>
            /// The share device user list answer.
            /// </summary>
            ShareDeviceUserListAnswer,
            /// <summary>
            /// The device update request.
            /// </summary>
            DeviceUpdateRequest,
            /// <summary>
            /// The device update answer.
            /// </summary>
            DeviceUpdateAnswer,
            /// <summary>
            /// The device notification request.
            /// </summary>
            DeviceNotificationRequest,
            /// <summary>
            /// The device notification answer.
            /// </summary>
            DeviceNotificationAnswer,
            /// <summary>
            /// The get device log request.
            /// </summary>
            GetDeviceLogRequest,
            /// <summary>
            /// The get device log answer.
            /// </summary>
            GetDeviceLogAnswer,
        }
        #endregion
    }
}
