/*
 * Pairs a device UID with user mobile info and a time; an unset time is DateTime.MinValue.
 */
using System;

namespace MelsaLix.Models.APIModel
{
    public class SMDSModel
    {
        #region Properties
        public string F_DeviceUID { get; set; }

        public string F_UserMobileInfo { get; set; }

        public DateTime F_Datetime { get; set; }
        #endregion
    }
}
