/*
 * Event argument types that carry a server reply to event handlers. Each one pairs the reply's
 * ServerMessageModel with an optional payload handed over as is in the constructor, such as a list
 * of models or a profile, and exposes them through getter methods. The last type also parses its
 * message's Description into an ID, an action and the remaining text when GetInfo is called.
 */
using MelsaLix.Models.APIModel;
using System;
using System.Collections.Generic;

namespace MelsaLix
{
    public class ServerResponseEvent : EventArgs
    {
        ServerMessageModel EventInfo;
        public ServerResponseEvent(ServerMessageModel value)
        {
            EventInfo = value;
        }

        public ServerMessageModel GetInfo()
        {
            return EventInfo;
        }
    }

    /// <summary>
    /// The device list is held by reference, so changes made through GetDeviceList are seen by
    /// every holder of this event.
    /// </summary>
    public class ServerSmartSeviceSyncResponseEvent : EventArgs
    {
        ServerMessageModel EventInfo;
        List<SMDModel> SmartDeviceList;
        public ServerSmartSeviceSyncResponseEvent(ServerMessageModel value, List<SMDModel> sMDModels)
        {
            EventInfo = value;
            SmartDeviceList = sMDModels;
        }

        public ServerMessageModel GetInfo()
        {
            return EventInfo;
        }
        public List<SMDModel> GetDeviceList()
        {
            return SmartDeviceList;
        }
    }

    public class ServerSmartDeviceShareListResponseEvent : EventArgs
    {
        ServerMessageModel EventInfo;
        List<SMDSModel> SharedUserList;
        public ServerSmartDeviceShareListResponseEvent(ServerMessageModel value, List<SMDSModel> sMDsModels)
        {
            EventInfo = value;
            SharedUserList = sMDsModels;
        }

        public ServerMessageModel GetInfo()
        {
            return EventInfo;
        }
        public List<SMDSModel> GetUserList()
        {
            return SharedUserList;
        }
    }

    public class ServerSmartDeviceLogListResponseEvent : EventArgs
    {
        ServerMessageModel EventInfo;
        List<SMDLModel> LogList;
        public ServerSmartDeviceLogListResponseEvent(ServerMessageModel value, List<SMDLModel> sMDLModels)
        {
            EventInfo = value;
            LogList = sMDLModels;
        }

        public ServerMessageModel GetInfo()
        {
            return EventInfo;
        }
        public List<SMDLModel> GetLogList()
        {
            return LogList;
        }
    }

    public class ServerSmartDeviceLogMListResponseEvent : EventArgs
    {
        ServerMessageModel EventInfo;
        List<SMDLMModel> LogList;
        public ServerSmartDeviceLogMListResponseEvent(ServerMessageModel value, List<SMDLMModel> sMDLModels)
        {
            EventInfo = value;
            LogList = sMDLModels;
        }

        public ServerMessageModel GetInfo()
        {
            return EventInfo;
        }
        public List<SMDLMModel> GetLogList()
        {
            return LogList;
        }
    }

    public class ServerSmartGetProfileResponseEvent : EventArgs
    {
        ServerMessageModel EventInfo;
        CUModel ProfileInfo;
        public ServerSmartGetProfileResponseEvent(ServerMessageModel value, CUModel profile)
        {
            EventInfo = value;
            ProfileInfo = profile;
        }

        public ServerMessageModel GetInfo()
        {
            return EventInfo;
        }
        public CUModel GetProfileInfo()
        {
            return ProfileInfo;
        }
    }

    public class ServerSmartDeviceNotificationListResponseEvent : EventArgs
    {
        ServerMessageModel EventInfo;
        List<SMDNModel> NotificationList;
        public ServerSmartDeviceNotificationListResponseEvent(ServerMessageModel value, List<SMDNModel> sMDNModels)
        {
            EventInfo = value;
            NotificationList = sMDNModels;
        }

        public ServerMessageModel GetInfo()
        {
            return EventInfo;
        }
        public List<SMDNModel> GeNotificationList()
        {
            return NotificationList;
        }
    }

    public class ServerSmartDeviceExtraResponseEvent : EventArgs
    {
        public enum ExtraActionType
        {
            Get,
            Set,
            /// <summary>
            /// Load has the same underlying value as Get, so a parsed Get also compares equal to
            /// Load.
            /// </summary>
            Load = Get
        }

        ServerMessageModel EventInfo;
        /// <summary>
        /// Set only as a side effect of GetInfo; it stays 0 until then.
        /// </summary>
        public int ExtraID { get; set; }
        /// <summary>
        /// Defaults to Get, since that is the enum's zero value.
        /// </summary>
        public ServerSmartDeviceExtraResponseEvent.ExtraActionType ActionType { get; set; }
        public ServerSmartDeviceExtraResponseEvent(ServerMessageModel value)
        {
            EventInfo = value;
        }

        /// <summary>
        /// Parses Description shaped as "id!action!text", for example "12!SET!on" gives ExtraID 12,
        /// ActionType Set and Description "on". Description is overwritten in place, so each call
        /// parses what the previous call left behind.
        /// </summary>
        public ServerMessageModel GetInfo()
        {
            try
            {
                // Convert.ToInt16 throws on non-numeric text or values outside -32768..32767,
                // which sends control to the catch.
                ExtraID = Convert.ToInt16(EventInfo.Description.Split('!')[0].ToString());
                // An action other than GET or SET leaves ActionType at its previous value.
                if(EventInfo.Description.Split('!')[1].ToString() == "GET")
                    ActionType = ExtraActionType.Get;
                else if (EventInfo.Description.Split('!')[1].ToString() == "SET")
                    ActionType = ExtraActionType.Set;
                // Only the third segment is kept, so any text after a further '!' is dropped.
                EventInfo.Description = EventInfo.Description.Split('!')[2].ToString();
                return EventInfo;
            }
            catch (Exception)
            {
                EventInfo.Description = "";
                return EventInfo;
            }           
        }
    }
}
