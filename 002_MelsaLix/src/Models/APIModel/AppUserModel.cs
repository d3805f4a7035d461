/*
 * Carries a user's sign-in and device details to the API: phone number, password hash,
 * verification code, phone identity, notification token and the smart device concerned. Unset
 * strings stay null and unset ints stay 0.
 */
namespace MelsaLix.Models.APIModel
{
    public class AppUserModel
    {
        #region Properties
        public string CellPhoneNumber { get; set; }

        /// <summary>
        /// Stored as the caller gives it; nothing here hashes or checks it.
        /// </summary>
        public string HashsPassword { get; set; }

        public string VerificationCode { get; set; }

        public string Email { get; set; }

        public int DeviceType { get; set; }

        public string DeviceUUID { get; set; }

        public string DeviceVersion { get; set; }

        public string SmartDeviceUUID { get; set; }

        public string NotificationToken { get; set; }

        public string SmartDeviceHardwareAndSoftware { get; set; }

        public string SmartDeviceProductCode { get; set; }

        public int SmartDeviceActionType { get; set; }

        public string SharedUserMobile { get; set; }

        public string AdditionalData { get; set; }
        #endregion 
    }
}
