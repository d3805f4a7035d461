using System;

namespace MelsaLix.Models.DbModel
{
    /// <summary>
    /// Carries one line of a database backup or restore to the cloud, such as
    /// "backup@uploadpercent@42", "restore@downloadpercent@7" or "backup@success".
    /// </summary>
    public class DatabaseCloudEvent : EventArgs
    {
        private string EventInfo;
        public DatabaseCloudEvent(string value) { EventInfo = value; }
        public string GetInfo() { return EventInfo; }
    }
}
