// The cloud stand-in: /Api/io, the smart-device part (add, delete, sync, the share list that screens use as the owner check, firmware check) and the firmware files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelsaLix.Models.APIModel;
using Newtonsoft.Json;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using ApiAction = MelsaLix.Models.CryptoModel.APIActionMode;

namespace CloudServer
{
    /// <summary>
    /// Each device (by uid, any case) has one owner, the account that registered it first or took it over with the owner's
    /// transfer code, and the accounts it is shared with. Answers use the codes the screens switch on (AddDeviceSucessfully,
    /// DeviceRegiteredByThisUser, DeviceRegiteredByAnotherUser …); an add or delete says "Added,uid" / "Deleted,uid" as
    /// HomeActivity reads it.
    /// </summary>
    public sealed partial class Accounts
    {
        sealed class SmartDevice
        {
            public string Uid, ProductCode, Owner, Versions;
            public List<SMDSModel> Shares = new List<SMDSModel>();
        }

        /// <summary>A firmware release: the device model (ProductionCodeModel.DeviceModel, "*" for any), the hardware version it
        /// is for and its version.revision.</summary>
        public sealed class Firmware
        {
            public string Model = "*";
            public int Hardware = 1, Version = 1, Revision = 1;
            public string FileName => "uapfw-" + (Model == "*" ? "any" : Model) + "-hw" + Hardware + "-" + Version + "." + Revision + ".bin";
        }

        readonly Dictionary<string, SmartDevice> smartDevices = new Dictionary<string, SmartDevice>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Released firmware; at start one release, 1.1 for hardware 1 of every model.</summary>
        public List<Firmware> Releases { get; } = new List<Firmware> { new Firmware() };

        /// <summary>Registers a device to a phone as its app would (AddSmartDeviceToServer); false when it has an owner.</summary>
        public bool RegisterDevice(string phone, string uid, string productCode, string versions = "1#0#1#0")
        {
            lock (gate)
                return HandleDevice(ApiAction.AddDeleteDeviceAddRequest, new AppUserModel { CellPhoneNumber = phone, SmartDeviceUUID = uid, SmartDeviceProductCode = productCode, SmartDeviceHardwareAndSoftware = versions, SmartDeviceActionType = 1 }, phone, true).ResponseCode == ServerResponseCode.AddDeviceSucessfully;
        }

        /// <summary>Deletes a device from its owner's account as the owner's app would (DeleteSmartDeviceToServer).</summary>
        public bool UnregisterDevice(string phone, string uid)
        {
            lock (gate)
                return HandleDevice(ApiAction.AddDeleteDeviceAddRequest, new AppUserModel { CellPhoneNumber = phone, SmartDeviceUUID = uid, SmartDeviceActionType = 2 }, phone, true).ResponseCode == ServerResponseCode.Ok;
        }

        /// <summary>The owner of a device, or null.</summary>
        public string OwnerOf(string uid)
        {
            lock (gate)
                return smartDevices.TryGetValue(uid, out var device) ? device.Owner : null;
        }

        ServerMessageModel HandleDevice(ApiAction action, AppUserModel m, string phone, bool registered, string baseUrl = null)
        {
            string uid = m.SmartDeviceUUID?.Trim() ?? "";
            smartDevices.TryGetValue(uid, out SmartDevice device);
            bool owner = device?.Owner == phone, shared = device != null && device.Shares.Any(s => s.F_UserMobileInfo == phone);
            switch (action)
            {
                case ApiAction.AddDeleteDeviceAddRequest when !registered:
                case ApiAction.SyncDevicesRequest when !registered:
                case ApiAction.ShareDeviceUserListRequest when !registered:
                case ApiAction.DeviceUpdateRequest when !registered:
                    return Say(ServerResponseCode.Fail, "No account for this phone");
                case ApiAction.AddDeleteDeviceAddRequest when m.SmartDeviceActionType == 1:
                    if (uid.Length != 16 || string.IsNullOrEmpty(m.SmartDeviceProductCode))
                        return Say(ServerResponseCode.Fail, "Not a device");
                    if (owner)
                        return Say(ServerResponseCode.DeviceRegiteredByThisUser, "Already Added," + device.Uid);
                    if (device != null && !TransferCode(m.AdditionalData, device))
                        return Say(ServerResponseCode.DeviceRegiteredByAnotherUser, "Registered by another user");
                    if (device != null)
                    {
                        device.Owner = phone;
                        device.Shares.RemoveAll(s => s.F_UserMobileInfo == phone);
                        return Say(ServerResponseCode.AddDeviceSucessfully, "Added," + device.Uid);
                    }
                    smartDevices[uid] = new SmartDevice { Uid = uid, ProductCode = m.SmartDeviceProductCode, Owner = phone, Versions = m.SmartDeviceHardwareAndSoftware };
                    return Say(ServerResponseCode.AddDeviceSucessfully, "Added," + uid);
                case ApiAction.AddDeleteDeviceAddRequest when m.SmartDeviceActionType == 2:
                    if (owner)
                        smartDevices.Remove(uid);
                    else if (shared)
                        device.Shares.RemoveAll(s => s.F_UserMobileInfo == phone);
                    else
                        return Say(ServerResponseCode.Fail, "Not a device of this phone");
                    return Say(ServerResponseCode.Ok, "Deleted," + uid);
                case ApiAction.SyncDevicesRequest:
                    var mine = smartDevices.Values.Where(d => d.Owner == phone || d.Shares.Any(s => s.F_UserMobileInfo == phone))
                        .Select(d => new SMDModel { F_UID = d.Uid, F_ProductCode = d.ProductCode }).ToList();
                    return Say(ServerResponseCode.Ok, JsonConvert.SerializeObject(mine));
                case ApiAction.ShareDeviceUserListRequest:
                    if (device == null)
                        return Say(ServerResponseCode.Not_Found, "No such device");
                    return owner ? Say(ServerResponseCode.Ok, JsonConvert.SerializeObject(device.Shares)) : Say(ServerResponseCode.Not_Owner, "Not the owner");
                case ApiAction.DeviceUpdateRequest:
                    int[] have = (m.SmartDeviceHardwareAndSoftware ?? "").Split('#').Select(v => int.TryParse(v, out int n) ? n : -1).ToArray();
                    if (device == null || !(owner || shared) || have.Length != 4 || have.Contains(-1))
                        return Say(ServerResponseCode.ErrorSend, "Error in action");
                    string model = device.ProductCode.Length >= 7 ? device.ProductCode.Substring(3, 4) : "";
                    var release = Releases.Where(r => (r.Model == "*" || r.Model == model) && r.Hardware == have[0])
                        .OrderByDescending(r => r.Version).ThenByDescending(r => r.Revision).FirstOrDefault();
                    device.Versions = m.SmartDeviceHardwareAndSoftware;
                    if (release == null || (release.Version, release.Revision).CompareTo((have[2], have[3])) <= 0)
                        return Say(ServerResponseCode.ErrorSend, "Your device is up to date");
                    return Say(ServerResponseCode.Ok, baseUrl + "/Firmware/" + release.FileName.Replace("-any-", "-" + model + "-"));
                default:
                    return HandleLog(action, m, phone, registered) ?? HandleSharing(action, m, phone, registered) ?? Say(ServerResponseCode.ActionError, "The cloud stand-in does not serve " + action + " yet");
            }
        }

        /// <summary>Whether an add request carries the owner's transfer code of this device, as the owner's phone shows it and
        /// the scanning phone reads it: "product code;uid;0".</summary>
        static bool TransferCode(string code, SmartDevice device)
        {
            string[] parts = (code ?? "").Split(';');
            return parts.Length == 3 && parts[0] == device.ProductCode && string.Equals(parts[1], device.Uid, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The firmware file a device fetches: its first line "UAPFW model=… hw=… sw=v.r" (what the device checks and
        /// takes its new version from), then 64 KiB of image.</summary>
        public byte[] FirmwareFile(string name)
        {
            var parts = (name ?? "").Split('-');
            lock (gate)
            {
                var release = parts.Length == 4 && parts[0] == "uapfw" ? Releases.FirstOrDefault(r => r.FileName == name || r.FileName.Replace("-any-", "-" + parts[1] + "-") == name) : null;
                if (release == null)
                    return null;
                var header = Encoding.ASCII.GetBytes("UAPFW model=" + parts[1] + " hw=" + release.Hardware + " sw=" + release.Version + "." + release.Revision + "\n");
                var file = new byte[header.Length + 65536];
                header.CopyTo(file, 0);
                for (int i = header.Length; i < file.Length; i++)
                    file[i] = (byte)(i * 31 + release.Version);
                return file;
            }
        }
    }
}
