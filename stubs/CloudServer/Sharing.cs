// The cloud stand-in: /Api/io, what a device's owner and the phones it is shared with set on it — sharing and un-sharing
// (ShareDeviceRequest 3, 4), each phone's notification switch and messages for a device (DeviceNotificationRequest 7, 8,
// 11, 12), the per-device extras (Get/SetDeviceExtraRequest, the extra's number in SmartDeviceActionType, answered as
// "id!GET!value" / "id!SET!…") and the touch panel's log (GetDeviceLogMRequest: list 9, clear 10).
using System;
using System.Collections.Generic;
using System.Linq;
using MelsaLix.Models.APIModel;
using Newtonsoft.Json;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using ApiAction = MelsaLix.Models.CryptoModel.APIActionMode;
using LogMType = MelsaLix.Models.APIModel.SMDLMModel.LogType;

namespace CloudServer
{
    public sealed partial class Accounts
    {
        /// <summary>Per phone and device: notifications on, and the three messages (title, body) sent for its states.</summary>
        readonly Dictionary<(string Phone, string Uid), (bool Enabled, List<SMDNModel> Messages)> notifications =
            new Dictionary<(string, string), (bool, List<SMDNModel>)>();
        /// <summary>Per device (uid in lower case) and extra number, its value.</summary>
        readonly Dictionary<(string Uid, int Number), string> extras = new Dictionary<(string, int), string>();
        /// <summary>Per touch panel, its log, newest first.</summary>
        readonly Dictionary<string, List<SMDLMModel>> logsM = new Dictionary<string, List<SMDLMModel>>(StringComparer.OrdinalIgnoreCase);

        ServerMessageModel HandleSharing(ApiAction action, AppUserModel m, string phone, bool registered)
        {
            if (action != ApiAction.ShareDeviceRequest && action != ApiAction.DeviceNotificationRequest && action != ApiAction.GetDeviceExtraRequest
                && action != ApiAction.SetDeviceExtraRequest && action != ApiAction.GetDeviceLogMRequest)
                return null;
            string uid = m.SmartDeviceUUID?.Trim() ?? "";
            if (!registered)
                return Say(ServerResponseCode.Fail, "No account for this phone");
            smartDevices.TryGetValue(uid, out SmartDevice device);
            bool owner = device?.Owner == phone, shared = device != null && device.Shares.Any(s => s.F_UserMobileInfo == phone);
            switch (action)
            {
                case ApiAction.ShareDeviceRequest:
                    string target = m.SharedUserMobile?.Trim() ?? "";
                    if (!owner)
                        return Say(ServerResponseCode.UserNotExist, "Your are not owner of the device");
                    if (!users.TryGetValue(target, out User user) || user.PasswordHash == null)
                        return Say(ServerResponseCode.UserNotExist, "User is not exist");
                    bool has = device.Shares.Any(s => s.F_UserMobileInfo == target);
                    if (m.SmartDeviceActionType == 3 && target != phone && !has)
                        device.Shares.Add(new SMDSModel { F_DeviceUID = device.Uid, F_UserMobileInfo = target, F_Datetime = DateTime.UtcNow });
                    else if (m.SmartDeviceActionType == 4 && has)
                        device.Shares.RemoveAll(s => s.F_UserMobileInfo == target);
                    else
                        return Say(ServerResponseCode.UserNotExist, "Error in sharing device");
                    return Say(ServerResponseCode.Success, (m.SmartDeviceActionType == 3 ? "Shared with " : "No longer shared with ") + target);
                case ApiAction.DeviceNotificationRequest:
                    if (!owner && !shared)
                        return Say(ServerResponseCode.Invalid, "Not a device of this phone");
                    var key = (phone, device.Uid.ToLowerInvariant());
                    if (!notifications.TryGetValue(key, out var setting))
                        setting = (true, Enumerable.Range(1, 3).Select(n => new SMDNModel { F_DeviceUID = device.Uid, F_NotificationNumber = n, F_NotificationTitle = "", F_NotificationBody = "" }).ToList());
                    switch (m.SmartDeviceActionType)
                    {
                        case 7:
                            return Say(ServerResponseCode.Valid, setting.Enabled ? "Enabled" : "Disabled");
                        case 8 when m.AdditionalData == "Enabled" || m.AdditionalData == "Disabled":
                            notifications[key] = (m.AdditionalData == "Enabled", setting.Messages);
                            return Say(ServerResponseCode.Valid, m.AdditionalData);
                        case 11:
                            return Say(ServerResponseCode.Valid, JsonConvert.SerializeObject(setting.Messages));
                        case 12:
                            List<SMDNModel> messages = null;
                            try { messages = JsonConvert.DeserializeObject<List<SMDNModel>>(m.AdditionalData ?? ""); } catch (JsonException) { }
                            if (messages == null || messages.Count != 3 || messages.Select(n => n.F_NotificationNumber).OrderBy(n => n).SequenceEqual(new[] { 1, 2, 3 }) == false)
                                return Say(ServerResponseCode.Invalid, "Three messages, numbered 1 to 3, are expected");
                            notifications[key] = (setting.Enabled, messages.OrderBy(n => n.F_NotificationNumber).ToList());
                            return Say(ServerResponseCode.Valid, "Notifications saved");
                        default:
                            return Say(ServerResponseCode.Invalid, "No such notification action " + m.SmartDeviceActionType);
                    }
                case ApiAction.GetDeviceExtraRequest:
                case ApiAction.SetDeviceExtraRequest:
                    bool set = action == ApiAction.SetDeviceExtraRequest;
                    string head = m.SmartDeviceActionType + (set ? "!SET!" : "!GET!");
                    if (!owner && !(shared && !set))
                        return Say(ServerResponseCode.NoOwnerSubUser, head + "Not the owner");
                    var extra = (device.Uid.ToLowerInvariant(), m.SmartDeviceActionType);
                    if (!set)
                        return Say(ServerResponseCode.Success, head + (extras.TryGetValue(extra, out string value) ? value : ""));
                    extras[extra] = m.AdditionalData ?? "";
                    return Say(ServerResponseCode.Success, head + "Extra updated successfully");
                default:
                    if (!owner && !shared)
                        return Say(ServerResponseCode.Not_Owner, "Not a device of this phone");
                    logsM.TryGetValue(uid, out var log);
                    switch (m.SmartDeviceActionType)
                    {
                        case 9:
                            return Say(ServerResponseCode.ActionSuccess, JsonConvert.SerializeObject(log ?? new List<SMDLMModel>()));
                        case 10:
                            logsM.Remove(uid);
                            return Say(ServerResponseCode.ActionSuccess, "Log cleared");
                        default:
                            return Say(ServerResponseCode.Fail, "No such log action " + m.SmartDeviceActionType);
                    }
            }
        }

        /// <summary>A touch panel's door call (4101 "000401" + the text it shows) goes into its log.</summary>
        void LogM(SmartDevice device, string opCode, string payload)
        {
            if (opCode != "4101" || payload == null || !payload.StartsWith("000401"))
                return;
            if (!logsM.TryGetValue(device.Uid, out var log))
                logsM[device.Uid] = log = new List<SMDLMModel>();
            string text = System.Text.Encoding.UTF8.GetString(MelsaLix.UAPDataTools.StringToByteArray(payload.Substring(6)));
            log.Insert(0, new SMDLMModel { F_UID = device.Uid, F_LogType = LogMType.TYPE_CONNECT, F_DateTime = DateTime.UtcNow, F_Value = text });
        }
    }
}
