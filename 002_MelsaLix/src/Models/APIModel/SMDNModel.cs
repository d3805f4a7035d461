/*
 * Carries one numbered notification, with its title and body, for the device named by F_DeviceUID.
 */
namespace MelsaLix.Models.APIModel
{
    public class SMDNModel
    {
        #region Properties
        public string F_DeviceUID { get; set; }

        public int F_NotificationNumber { get; set; }

        public string F_NotificationTitle { get; set; }

        public string F_NotificationBody { get; set; }
        #endregion
    }
}
