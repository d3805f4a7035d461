// The cloud stand-in: the devices' own messages that reach it through the relay (passed on to the phones of the device's
// owner and of those it is shared with) and the device log it keeps of them (GetDeviceLogRequest: list 9, clear 10).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MelsaLix;
using MelsaLix.Models;
using MelsaLix.Models.APIModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using Access = MelsaLix.Models.OperatingModel.UniversalOperatingStatusModel.AccessControlType;
using ApiAction = MelsaLix.Models.CryptoModel.APIActionMode;
using LogType = MelsaLix.Models.APIModel.SMDLModel.LogType;

namespace CloudServer
{
    public sealed partial class Accounts
    {
        static readonly object Cipher = RuntimeHelpers.GetUninitializedObject(typeof(UAPClient));
        static readonly MethodInfo Decrypt = typeof(UAPClient).GetMethod("decrypt", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Per device, its log, newest first, and its last battery reading.</summary>
        readonly Dictionary<string, List<SMDLModel>> logs = new Dictionary<string, List<SMDLModel>>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, int> batteries = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A registered device's message to everyone: its status reports (bff7) go into its log; the message goes on
        /// to the apps (UAP codes) of the device's owner and of the phones it is shared with.</summary>
        internal IEnumerable<string> FromDevice(string uid, byte[] packet)
        {
            lock (gate)
            {
                if (!smartDevices.TryGetValue(uid, out var device))
                    return Enumerable.Empty<string>();
                var (opCode, payload) = Read(packet);
                var entry = opCode == "bff7" ? Log(device, payload) : null;
                LogM(device, opCode, payload);
                if (entry != null)
                {
                    if (!logs.TryGetValue(uid, out var log))
                        logs[uid] = log = new List<SMDLModel>();
                    log.Insert(0, entry);
                    Console.WriteLine("log of " + uid + ": " + entry.F_LogType + (entry.F_Value != null ? " " + entry.F_Value : "") + ", battery " + entry.F_BatteryStatus);
                }
                return new[] { device.Owner }.Concat(device.Shares.Select(s => s.F_UserMobileInfo))
                    .Select(phone => users.TryGetValue(phone ?? "", out var user) ? user.UapCode : null).Where(code => code != null).ToList();
            }
        }

        /// <summary>The opcode and payload (hex) of a UAP datagram, as UAPClient reads one; nulls when it is not one.</summary>
        static (string, string) Read(byte[] datagram)
        {
            try
            {
                using (var stream = new MemoryStream((byte[])Decrypt.Invoke(Cipher, new object[] { datagram })))
                using (var reader = new BsonReader(stream))
                {
                    var frame = UAPDataTools.CheckRecieveDataPacket(new JsonSerializer().Deserialize<UAPModel>(reader).msg);
                    return frame._crcChecked ? (frame._OperationCode, frame._AdditionalCommand ?? "") : (null, null);
                }
            }
            catch (Exception)
            {
                return (null, null);
            }
        }

        /// <summary>The log entry a status report makes: by the device's model (door, motion and flood sensors, the lock), a
        /// contact, motion or water state, a battery reading, or how the lock was opened (by a user's code, finger or card: the
        /// kind the lock's timeline names with the user's number; by a schedule: with its id); null for anything else.</summary>
        SMDLModel Log(SmartDevice device, string payload)
        {
            if (payload.Length < 4)
                return null;
            string model = device.ProductCode.Length >= 7 ? device.ProductCode.Substring(3, 4) : "";
            int number = Convert.ToInt32(payload.Substring(0, 2), 16), value = Convert.ToInt32(payload.Substring(2, 2), 16);
            LogType? type = null;
            int? reading = null;
            if (model == "045D" && payload.Length >= 10)
            {
                value = Convert.ToInt32(payload.Substring(2, 8), 16);
                type = (Access)number switch
                {
                    Access.UnlockByFinger => LogType.Trigger_bypassing,
                    Access.UnlockByPassword => LogType.Trigger_bypassing,
                    Access.UnlockByOTP => LogType.DoorLockUnlockByOTP,
                    Access.UnlockBySchedule => LogType.Pass_Opened,
                    Access.UnlockByCard => LogType.Trigger_bypassing,
                    Access.UnlockByApp => LogType.DoorLockUnlockByApp,
                    Access.UnlockAlarmUnknownAttemp => LogType.Pass_Blocked,
                    Access.DoorBell => LogType.DoorLockDoorBell,
                    Access.BatteryLevel => LogType.Battery,
                    _ => null
                };
                if (type == LogType.Battery)
                    reading = value;
            }
            else if (number == 3)
            {
                type = LogType.Battery;
                reading = value;
            }
            else if (number == 1)
                type = model == "0401" ? (value == 1 ? LogType.DoorContactOpen : LogType.DoorContactClose)
                    : model == "040W" ? (value == 1 ? LogType.Dryness : LogType.Water)
                    : model == "0402" && value == 1 ? LogType.MotionAlert : (LogType?)null;
            else if (number == 5 && model == "0402")
                type = LogType.MODUPDATE;
            if (type == null)
                return null;
            if (reading != null)
                batteries[device.Uid] = reading.Value;
            return new SMDLModel
            {
                F_UID = device.Uid,
                F_LogType = type.Value,
                F_BatteryStatus = batteries.TryGetValue(device.Uid, out int battery) ? battery : (int?)null,
                F_DateTime = DateTime.UtcNow,
                F_Value = type == LogType.MODUPDATE || type == LogType.Battery || type == LogType.Trigger_bypassing || type == LogType.Pass_Opened ? value : (int?)null
            };
        }

        /// <summary>The device log for its owner or a phone it is shared with: 9 lists it (newest first), 10 clears it.</summary>
        ServerMessageModel HandleLog(ApiAction action, AppUserModel m, string phone, bool registered)
        {
            if (action != ApiAction.GetDeviceLogRequest)
                return null;
            string uid = m.SmartDeviceUUID?.Trim() ?? "";
            if (!registered)
                return Say(ServerResponseCode.Fail, "No account for this phone");
            if (!smartDevices.TryGetValue(uid, out var device) || !(device.Owner == phone || device.Shares.Any(s => s.F_UserMobileInfo == phone)))
                return Say(ServerResponseCode.Not_Owner, "Not a device of this phone");
            logs.TryGetValue(uid, out var log);
            switch (m.SmartDeviceActionType)
            {
                case 9:
                    return Say(ServerResponseCode.ActionSuccess, JsonConvert.SerializeObject(log ?? new List<SMDLModel>()));
                case 10:
                    logs.Remove(uid);
                    return Say(ServerResponseCode.ActionSuccess, "Log cleared");
                default:
                    return Say(ServerResponseCode.Fail, "No such log action " + m.SmartDeviceActionType);
            }
        }
    }
}
