/*
 * Turns device replies into setting models and runs stored scene commands against devices. Each
 * Analyze...Response method reads the packet's _AdditionalCommand as hex text, two characters per
 * byte. The first byte picks read or modify, the next bytes pick the setting kind, and a reply
 * byte of "f8" marks a successful save or modify. Parsing errors are caught inside each method, so
 * callers always get a model back, though it may be only partly filled. For scenes,
 * RunSceneCommands works through the list one item at a time and returns the results.
 * RunSceneCommandsFast runs the items on background threads and reports through
 * DeviceFastSceneEvent, and both depend on AnalyzeSceneCommand to turn each stored row into a
 * device call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using MelsaLix.Models;
using static MelsaLix.UAPDataTools;
using MelsaLix.Models.PropertyModel;
using Android.Util;
using Java.Util;
using System.Threading;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;

namespace MelsaLix
{
    public sealed partial class UAPClient
    {
        /// <summary>
        /// Decodes a network-setting reply into either Wi-Fi station credentials or the YWave
        /// state. Byte 0 gives the read/set type, byte 1 the mode, and the rest depends on both.
        /// </summary>
        private NetworkSettingModel AnalyzeNetworkSettingResponse(UAPModel uapgram, Packet pac)
        {
            NetworkSettingModel networkSettingModel = new NetworkSettingModel();
            // BitConverter gives the bytes of src in host order, and the reversal puts the most
            // significant byte first on little-endian hosts, so the ID reads as the hex of the
            // address in big-endian order.
            networkSettingModel.deviceID = UAPDataTools.ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
            try
            {
                // The two type checks are independent ifs, so a byte other than "00" or "01"
                // leaves TypeOfSetting at its default.
                if (pac._AdditionalCommand.Substring(0, 2).ToLower() == "00")
                    networkSettingModel.TypeOfSetting = NetworkSettingModel.NetworkTypeOfSetting.Read;
                if (pac._AdditionalCommand.Substring(0, 2).ToLower() == "01")
                    networkSettingModel.TypeOfSetting = NetworkSettingModel.NetworkTypeOfSetting.Set;

                // Byte 2 equal to "f8" overrides the read/set type, so the mode branches below
                // skip field parsing for a save acknowledgement.
                if (pac._AdditionalCommand.Substring(4, 2).ToLower() == "f8")
                    networkSettingModel.TypeOfSetting = NetworkSettingModel.NetworkTypeOfSetting.SaveSuccessfully;

                // For mode 00, the payload from byte 2 on is the SSID and then the password, with
                // a zero byte between them. On a save acknowledgement only Mode is set.
                if (pac._AdditionalCommand.Substring(2, 2).ToLower() == "00")
                {
                    networkSettingModel.Mode = NetworkSettingModel.NetworkSettingMode.WiFiSetting;
                    if (networkSettingModel.TypeOfSetting != NetworkSettingModel.NetworkTypeOfSetting.SaveSuccessfully)
                    {
                        var _result = pac._AdditionalCommand.Substring(4);
                        // IndexOf works on characters, not bytes, so a "00" match can fall across
                        // two bytes, as in "a00b".
                        var _indextSSID = _result.IndexOf("00");
                        // An odd index is moved up to the next byte boundary. When no "00" is
                        // found, -1 becomes 0, which gives an empty SSID, and the password is read
                        // from character 2.
                        if (_indextSSID % 2 != 0) _indextSSID++;
                        networkSettingModel.SSID = Encoding.ASCII.GetString((UAPDataTools.StringToByteArray(_result.Substring(0, _indextSSID))));
                        // Example: "41420031" gives index 4, so the SSID is the bytes 41 42 ("AB")
                        // and the password starts two characters past the terminator at "31"
                        // ("1").
                        networkSettingModel.Password = Encoding.ASCII.GetString((UAPDataTools.StringToByteArray(_result.Substring(_indextSSID + 2))));
                    }
                }
                // Unlike the Wi-Fi branch, Mode is set to YWave only when the reply is not a save
                // acknowledgement. Otherwise it keeps its default.
                if (pac._AdditionalCommand.Substring(2, 2).ToLower() == "01")
                {
                    if (networkSettingModel.TypeOfSetting != NetworkSettingModel.NetworkTypeOfSetting.SaveSuccessfully)
                    {
                        networkSettingModel.Mode = NetworkSettingModel.NetworkSettingMode.YWave;
                        // Byte 2 acts as a status: "f5" means the device has no YWave, "01" means
                        // it is enabled with details following, and any other value means it is
                        // supported but disabled.
                        if (pac._AdditionalCommand.Substring(4, 2).ToLower() != "f5")
                        {
                            if (pac._AdditionalCommand.Substring(4, 2).ToLower() == "01")
                            {
                                networkSettingModel.YwaveSupported = true;
                                networkSettingModel.YwaveEnabled = true;
                                // After the status byte come a zero-terminated SSID, a
                                // zero-terminated password, and then the BSSID hex with a final
                                // count byte. Each terminator is found and byte-aligned the same
                                // way as in the Wi-Fi branch.
                                var _resultSSID = pac._AdditionalCommand.Substring(6);
                                var _indextSSID = _resultSSID.IndexOf("00");
                                if (_indextSSID % 2 != 0) _indextSSID++;
                                var _resultPassword = _resultSSID.Substring(_indextSSID + 2);
                                var _indexPassword = _resultPassword.IndexOf("00");
                                if (_indexPassword % 2 != 0) _indexPassword++;
                                // Everything after the password terminator stays as hex text. It
                                // is not decoded as ASCII.
                                var _resultBSSID = _resultPassword.Substring(_indexPassword + 2);

                                networkSettingModel.YwaveSSID = Encoding.ASCII.GetString(UAPDataTools.StringToByteArray(_resultSSID.Substring(0, _indextSSID)));
                                networkSettingModel.YwavePassword = Encoding.ASCII.GetString(UAPDataTools.StringToByteArray(_resultPassword.Substring(0, _indexPassword)));
                                // The BSSID keeps all of this tail except its last byte. If the
                                // tail is shorter than two characters, Substring throws and the
                                // catch returns the model without the BSSID and user count.
                                networkSettingModel.YwaveBSSID = _resultBSSID.Substring(0, _resultBSSID.Length - 2);
                                // The last two characters are read as one hex byte.
                                networkSettingModel.YwaveConnectedUserCount = Convert.ToInt32(_resultBSSID.Substring(_resultBSSID.Length - 2), 16);
                            }
                            else
                            {
                                networkSettingModel.YwaveSupported = true;
                                networkSettingModel.YwaveEnabled = false;
                            }
                        }
                        else
                        {
                            networkSettingModel.YwaveSupported = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // When parsing throws, for example because the reply is too short for a Substring or
            // holds a non-hex digit, the caller gets the model with the fields set before the
            // failure.
            return networkSettingModel;
        }

        /// <summary>
        /// Decodes a reply about an alternative bus protocol. Only the SBUS mode has fields beyond
        /// the type and mode.
        /// </summary>
        private OtherProtocolSettingModel AnalyzeOtherProtocolSettingResponse(UAPModel uapgram, Packet pac)
        {
            OtherProtocolSettingModel otherProtocolSettingModel = new OtherProtocolSettingModel();
            otherProtocolSettingModel.deviceID = UAPDataTools.ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
            try
            {
                if (pac._AdditionalCommand.Substring(0, 2).ToLower() == "00")
                    otherProtocolSettingModel.TypeOfSetting = OtherProtocolSettingModel.OtherProtocolTypeOfSetting.Read;
                if (pac._AdditionalCommand.Substring(0, 2).ToLower() == "01")
                    otherProtocolSettingModel.TypeOfSetting = OtherProtocolSettingModel.OtherProtocolTypeOfSetting.Modify;
                // The mode byte is only cast and stored when it is "00". Any other value leaves
                // ModeOfSetting at its enum default, and the SBUS check below then depends on that
                // default.
                if (pac._AdditionalCommand.Substring(2, 2).ToLower() == "00")
                {
                    var _result = Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    otherProtocolSettingModel.ModeOfSetting = (OtherProtocolSettingModel.OtherProtocolModeOfSetting)_result;
                }
                // SBUS layout after the type and mode bytes: subnet ID (1 byte), device ID (1
                // byte), port (2 bytes), brand (1 byte), and then remark text up to the end.
                if (otherProtocolSettingModel.ModeOfSetting == OtherProtocolSettingModel.OtherProtocolModeOfSetting.SBUS)
                {
                    otherProtocolSettingModel.SBUS_SubnetID = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                    otherProtocolSettingModel.SBUS_DeviceID = Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
                    // The port is four hex characters read big-endian. For example, "1F90" gives
                    // 8080.
                    otherProtocolSettingModel.SBUS_PORT = Convert.ToInt32(pac._AdditionalCommand.Substring(8, 4), 16);
                    otherProtocolSettingModel.SBUS_Brand = (OtherProtocolSettingModel.SBUSBrands)Convert.ToInt32(pac._AdditionalCommand.Substring(12, 2), 16);
                    // The remark runs to the end of the payload, so any trailing padding bytes end
                    // up in the string.
                    otherProtocolSettingModel.SBUS_Remark = Encoding.ASCII.GetString((UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(14))));
                }
            }
            catch (Exception)
            {
            }
            return otherProtocolSettingModel;
        }

        /// <summary>
        /// Decodes memory backup and restore replies. Byte 0 chooses read (00), modify (01) or
        /// parameter (02), and any other value leaves the model with only deviceID set.
        /// </summary>
        private MemoryBackUpRestoreModel AnalyzeMemoryBackupRestoreResponse(UAPModel uapgram, Packet pac)
        {
            MemoryBackUpRestoreModel memoryBackupRestoreModel = new MemoryBackUpRestoreModel();
            memoryBackupRestoreModel.deviceID = UAPDataTools.ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
            try
            {
                // The type codes are plain digits, so these comparisons need no ToLower.
                if (pac._AdditionalCommand.Substring(0, 2) == "00")
                {
                    memoryBackupRestoreModel.TypeOfSetting = MemoryBackUpRestoreModel.MemoryBackUpAndRestoreTypeOfSetting.Read;

                    memoryBackupRestoreModel.MemoryID = Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    // The 16 hex characters are an 8-byte big-endian address. Reversing the bytes
                    // gives BitConverter.ToInt64 the little-endian order it reads on little-endian
                    // hosts.
                    memoryBackupRestoreModel.StartAddress = BitConverter.ToInt64(UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(4, 16)).Reverse().ToArray(), 0);
                    // Convert.ToInt16 with base 16 reads "8000" to "ffff" as negative values. A
                    // negative length makes the Substring below throw, so Data stays unset.
                    memoryBackupRestoreModel.lenght = Convert.ToInt16(pac._AdditionalCommand.Substring(20, 4), 16);
                    // The length counts bytes, and each byte takes two hex characters. For
                    // example, a length of "0004" reads 8 characters starting at offset 24.
                    memoryBackupRestoreModel.Data = UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(24, (memoryBackupRestoreModel.lenght * 2)));
                }
                else if (pac._AdditionalCommand.Substring(0, 2) == "01")
                {
                    memoryBackupRestoreModel.TypeOfSetting = MemoryBackUpRestoreModel.MemoryBackUpAndRestoreTypeOfSetting.Modify;

                    memoryBackupRestoreModel.MemoryID = Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    memoryBackupRestoreModel.StartAddress = BitConverter.ToInt64(UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(4, 16)).Reverse().ToArray(), 0);
                    memoryBackupRestoreModel.lenght = Convert.ToInt16(pac._AdditionalCommand.Substring(20, 4), 16);
                    // For a modify reply, the byte right after the length is a status byte, and
                    // only "f8" counts as success.
                    if (pac._AdditionalCommand.Substring(24, 2).ToLower() == "f8")
                        memoryBackupRestoreModel.IsModifySuccessful = true;
                    else
                        memoryBackupRestoreModel.IsModifySuccessful = false;
                }
                else if (pac._AdditionalCommand.Substring(0, 2) == "02")
                {
                    // A parameter reply reuses the address slot for the memory size, and its last
                    // two bytes hold a version.
                    memoryBackupRestoreModel.TypeOfSetting = MemoryBackUpRestoreModel.MemoryBackUpAndRestoreTypeOfSetting.parameter;

                    memoryBackupRestoreModel.MemoryID = Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    memoryBackupRestoreModel.MemorySize = BitConverter.ToInt64(UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(4, 16)).Reverse().ToArray(), 0);
                    // The version is kept as its raw four hex characters, not converted to a
                    // number.
                    memoryBackupRestoreModel.MemoryVersion = pac._AdditionalCommand.Substring(20, 4);
                }
            }
            catch (Exception)
            {
            }
            return memoryBackupRestoreModel;
        }

        /// <summary>
        /// Decodes action-button settings for one page. In Mode replies there is one mode per
        /// button; in Dimming replies there is a minimum dim level and a save-last-status flag.
        /// </summary>
        private ActionButtonInterfaceModeModel AnalyzeActionButtonInterfaceResponse(UAPModel uapgram, Packet pac)
        {
            ActionButtonInterfaceModeModel actionButtonInterfaceModeModel = new ActionButtonInterfaceModeModel();
            actionButtonInterfaceModeModel.deviceID = UAPDataTools.ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
            try
            {
                // The read (00) and modify (01) branches parse the same layout and differ only in
                // the TypeOfSetting they report.
                if (pac._AdditionalCommand.Substring(0, 2) == "00")
                {
                    var _result = (ActionButtonInterfaceModeModel.InterfaceModeOfSetting)Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    if (_result == ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Mode)
                    {
                        actionButtonInterfaceModeModel.ModeOfSetting = ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Mode;
                        actionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Read;
                        // The page byte on the wire starts at 0, so it is shifted to start at 1.
                        // For example, "02" becomes page 3.
                        actionButtonInterfaceModeModel.PageNumber = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16) + 1;
                        actionButtonInterfaceModeModel.ButtonModes = new List<ActionButtonInterfaceModeModel.ActionButtonMode>();

                        // "f8" means an acknowledgement and "f5" a status with no button data. In
                        // both cases ButtonModes stays empty, and only "f8" changes the type to
                        // Success.
                        if (pac._AdditionalCommand.Substring(6, 2).ToLower() != "f8" && pac._AdditionalCommand.Substring(6, 2).ToLower() != "f5")
                        {
                            var _resultButtons = UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(6));
                            foreach (var item in _resultButtons)
                            {
                                // Each remaining byte is one button in order. Bytes other than 0
                                // or 1 are skipped, so the list can be shorter than the payload
                                // and positions after a skipped byte move down by one.
                                if (item == 0)
                                    actionButtonInterfaceModeModel.ButtonModes.Add(ActionButtonInterfaceModeModel.ActionButtonMode.Normal);
                                else if (item == 1)
                                    actionButtonInterfaceModeModel.ButtonModes.Add(ActionButtonInterfaceModeModel.ActionButtonMode.PressingReleasing);
                            }
                        }
                        else if (pac._AdditionalCommand.Substring(6, 2).ToLower() == "f8")
                        {
                            actionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Success;
                        }
                    }
                    else if (_result == ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Dimming)
                    {
                        actionButtonInterfaceModeModel.ModeOfSetting = ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Dimming;
                        actionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Read;
                        actionButtonInterfaceModeModel.PageNumber = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16) + 1;
                        // Byte 3 is the minimum dim value and byte 4 the save-last-status flag,
                        // where any non-zero value means true.
                        actionButtonInterfaceModeModel.MinDimValue = Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
                        if (Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16) == 0)
                            actionButtonInterfaceModeModel.SaveLastStatus = false;
                        else
                            actionButtonInterfaceModeModel.SaveLastStatus = true;
                    }
                }
                else if (pac._AdditionalCommand.Substring(0, 2) == "01")
                {
                    // Same decoding as the read branch, but reported as Modify unless the reply is
                    // an acknowledgement.
                    var _result = (ActionButtonInterfaceModeModel.InterfaceModeOfSetting)Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    if (_result == ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Mode)
                    {
                        actionButtonInterfaceModeModel.ModeOfSetting = ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Mode;
                        actionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Modify;
                        actionButtonInterfaceModeModel.PageNumber = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16) + 1;
                        actionButtonInterfaceModeModel.ButtonModes = new List<ActionButtonInterfaceModeModel.ActionButtonMode>();
                        if (pac._AdditionalCommand.Substring(6, 2).ToLower() != "f8" && pac._AdditionalCommand.Substring(6, 2).ToLower() != "f5")
                        {
                            var _resultButtons = UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(6));
                            foreach (var item in _resultButtons)
                            {
                                if (item == 0)
                                    actionButtonInterfaceModeModel.ButtonModes.Add(ActionButtonInterfaceModeModel.ActionButtonMode.Normal);
                                else if (item == 1)
                                    actionButtonInterfaceModeModel.ButtonModes.Add(ActionButtonInterfaceModeModel.ActionButtonMode.PressingReleasing);
                            }
                        }
                        else if (pac._AdditionalCommand.Substring(6, 2).ToLower() == "f8")
                        {
                            actionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Success;
                        }
                    }
                    else if (_result == ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Dimming)
                    {
                        actionButtonInterfaceModeModel.ModeOfSetting = ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Dimming;
                        actionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Modify;
                        actionButtonInterfaceModeModel.PageNumber = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16) + 1;                      
                        actionButtonInterfaceModeModel.MinDimValue = Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
                        if (Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16)==0)
                            actionButtonInterfaceModeModel.SaveLastStatus = false;
                        else
                            actionButtonInterfaceModeModel.SaveLastStatus = true;
                        // An "f8" in the flag position marks a successful modify. Because 0xf8 is
                        // non-zero, SaveLastStatus is also left true in that case.
                        if (pac._AdditionalCommand.Substring(8, 2).ToLower() == "f8")
                        {
                            actionButtonInterfaceModeModel.TypeOfSetting = ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Success;
                            
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return actionButtonInterfaceModeModel;
        }

        /// <summary>
        /// Decodes a relay output setting. Type and mode are cast straight from bytes 0 and 1, and
        /// byte 2 holds the value or an "f8" acknowledgement.
        /// </summary>
        private DigitalOutputRelaySetting AnalyzeDigitalOutputRelayResponse(UAPModel uapgram, Packet pac)
        {
            DigitalOutputRelaySetting digitalOutputRelaySetting = new DigitalOutputRelaySetting();
            digitalOutputRelaySetting.deviceID = UAPDataTools.ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
            try
            {
                // No range check is made here, so an unknown byte becomes an enum value with no
                // name instead of throwing.
                digitalOutputRelaySetting.TypeOfSetting = (DigitalOutputRelaySetting.DigitalOutputTypeOfSetting)Convert.ToInt32(pac._AdditionalCommand.Substring(0, 2), 16);
                digitalOutputRelaySetting.ModeOfSetting = (DigitalOutputRelaySetting.DigitalOutputModeOfSetting)Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);

                // Byte 2 means two different things: "f8" is an acknowledgement, and any other
                // value is the setting's value.
                if (pac._AdditionalCommand.Substring(4, 2).ToLower() != "f8")
                {
                    // Modes other than these three leave every value field at its default.
                    switch (digitalOutputRelaySetting.ModeOfSetting)
                    {
                        case DigitalOutputRelaySetting.DigitalOutputModeOfSetting.OperationLogic:
                            digitalOutputRelaySetting.RelayLogicOperation = (DigitalOutputRelaySetting.DigitalOutputLogicOperation)Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                            break;
                        case DigitalOutputRelaySetting.DigitalOutputModeOfSetting.WorkingMode:
                            digitalOutputRelaySetting.RelayWorkingMode = (DigitalOutputRelaySetting.DigitalOutputWorkingMode)Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                            break;
                        case DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime:
                            digitalOutputRelaySetting.CurtainTime = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                            break;
                    }
                }
                else
                {
                    // The acknowledgement overrides the type parsed from byte 0.
                    digitalOutputRelaySetting.TypeOfSetting = DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Success;
                }
            }
            catch (Exception)
            {
            }
            return digitalOutputRelaySetting;
        }

        /// <summary>
        /// Runs each scene row in order on the calling thread and returns one result per row,
        /// matched to the row by F_DeviceUID. The call blocks until every device call has returned.
        /// </summary>
        public List<SceneResultModel> RunSceneCommands(List<T_SceneCommands> SceneList)
        {
            List<SceneResultModel> resultList = new List<SceneResultModel>();
            try
            {
                // A row counts as done only when AnalyzeSceneCommand returns true. Unknown device
                // types and failed sends give CommandDone false.
                foreach (var item in SceneList)
                {
                    if (AnalyzeSceneCommand(item))
                    {
                        SceneResultModel result = new SceneResultModel();
                        result.deviceID = item.F_DeviceUID;
                        result.CommandDone = true;
                        resultList.Add(result);
                    }
                    else
                    {
                        SceneResultModel result = new SceneResultModel();
                        result.deviceID = item.F_DeviceUID;
                        result.CommandDone = false;
                        resultList.Add(result);
                    }
                }
                // For a full run, the result list has the same length and order as SceneList.
                return resultList;
            }
            catch (Exception ex)
            {
                // If a row throws, for example on bad JSON in F_Extra11, the loop stops there and
                // the results gathered so far are returned, so later rows get no entry. A null
                // SceneList gives an empty list.
                return resultList;
            }
        }

        /// <summary>
        /// Returns at once and reports later through DeviceFastSceneEvent, so callers must
        /// subscribe to the event to see outcomes. Rows are sent in parallel instead of one after
        /// another.
        /// </summary>
        public void RunSceneCommandsFast(List<T_SceneCommands> SceneList)
        {
            List<SceneResultModel> _result = new List<SceneResultModel>();
            try
            {
                // A coordinator thread starts the workers and raises the event, so the caller
                // never waits. The surrounding try only covers creating and starting this thread.
                Thread TheDeviceConnectionThread = new Thread(() =>
                {
                    foreach (var item in SceneList)
                    {
                        // One thread per row. Since C# 5 the foreach variable is fresh on each
                        // pass, so each lambda captures its own row.
                        Thread FasDeviceConnectionThread = new Thread(() =>
                        {
                            bool done;
                            // Each worker catches its own exceptions, so one bad row is reported
                            // as not done and does not affect the others.
                            try { done = AnalyzeSceneCommand(item); }
                            catch (Exception) { done = false; }
                            if (done)
                            {
                                SceneResultModel result = new SceneResultModel();
                                result.deviceID = item.F_DeviceUID;
                                result.CommandDone = true;
                                // Workers add to the shared list at the same time, so every access
                                // to _result goes through this lock. Results appear in the order
                                // the rows finish, not in list order.
                                lock (_result)
                                    _result.Add(result);
                            }
                            else
                            {
                                SceneResultModel result = new SceneResultModel();
                                result.deviceID = item.F_DeviceUID;
                                result.CommandDone = false;
                                lock (_result)
                                    _result.Add(result);
                            }
                        });
                        FasDeviceConnectionThread.Start();
                        // The 100 ms gap between starts spreads the sends out. For example, 5 rows
                        // take about 500 ms to start, and the event fires about 3.5 s after the
                        // call.
                        Thread.Sleep(100);
                    }
                    // The fixed 3 s wait sets the deadline for the report. A worker that finishes
                    // after it is left out of the event.
                    Thread.Sleep(3000);
                    List<SceneResultModel> snapshot;
                    // The event gets a copy taken under the lock, so workers that finish late
                    // cannot change the list a handler is reading.
                    lock (_result)
                        snapshot = new List<SceneResultModel>(_result);
                    // The event is raised on the coordinator thread, so handlers that touch the UI
                    // must switch to the main thread themselves.
                    DeviceFastSceneEvent?.Invoke(this, new FastSceneEvent(snapshot));
                });
                TheDeviceConnectionThread.Start();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Maps a stored scene row to a device call based on F_DeviceType. It returns true only
        /// when the call reports 1. F_Extra1 to F_Extra4 carry numeric parameters and F_Extra11
        /// carries JSON for the device types that use it.
        /// </summary>
        private bool AnalyzeSceneCommand(T_SceneCommands sceneItem)
        {
            // Exceptions from JSON parsing in the thermostat and RGB cases are not caught here and
            // reach the caller. Only the IR list case catches its own errors.
            switch (sceneItem.F_DeviceType)
            {
                case (int)OpCodes.Device_Type_Relay.RELAY_1:
                case (int)OpCodes.Device_Type_Relay.RELAY_2:
                case (int)OpCodes.Device_Type_Relay.RELAY_3:
                case (int)OpCodes.Device_Type_Relay.RELAY_4:
                case (int)OpCodes.Device_Type_Relay.RELAY_8:
                case (int)OpCodes.Device_Type_Relay.RELAY_13:
                case (int)OpCodes.Device_Type_Relay.RELAY_15:
                    // Every relay variant is sent with the row's four extra values unchanged.
                    if (SendDigitalOutputCommand(sceneItem.F_Extra1, sceneItem.F_Extra2, sceneItem.F_Extra3, sceneItem.F_Extra4, sceneItem.F_DeviceUID) == 1)
                        return true;
                    else
                        return false;

                case (int)OpCodes.Device_Type_Relay.CURTAIN_9:
                case (int)OpCodes.Device_Type_Relay.CURTAIN_11:
                    // For curtains, F_Extra2 is the curtain mode, F_Extra3 the mode's value, and
                    // F_Extra1 the direction (0 forward, 1 reverse). The command is always sent as
                    // a status-mode Modify.
                    CurtainMotorModel currentMotorCtrl = new CurtainMotorModel();
                    currentMotorCtrl.curtainMode = (CurtainMotorModel.CurtainModeType)(sceneItem.F_Extra2);
                    currentMotorCtrl.curtainModeValue = sceneItem.F_Extra3;
                    currentMotorCtrl.typeOfSetting = CurtainMotorModel.TypeOfSetting.Modify;
                    currentMotorCtrl.CommandMode = CurtainMotorModel.CommandModeType.status;
                    currentMotorCtrl.deviceID = sceneItem.F_DeviceUID;
                    // In Action mode the value is a motor status, and Percentage is set to 255
                    // instead of a real percentage.
                    if (sceneItem.F_Extra1 == 1 && currentMotorCtrl.curtainMode == CurtainMotorModel.CurtainModeType.Action)
                    {                        
                        currentMotorCtrl.Percentage = 255;
                        currentMotorCtrl.DirectionMode = CurtainMotorModel.Direction.Reverse;
                        currentMotorCtrl.MotorMode = (CurtainMotorModel.MotorStatus)currentMotorCtrl.curtainModeValue;
                    }
                    else if (sceneItem.F_Extra1 == 0 && currentMotorCtrl.curtainMode == CurtainMotorModel.CurtainModeType.Action)
                    {
                        currentMotorCtrl.Percentage = 255;
                        currentMotorCtrl.DirectionMode = CurtainMotorModel.Direction.Forward;
                        currentMotorCtrl.MotorMode = (CurtainMotorModel.MotorStatus)currentMotorCtrl.curtainModeValue;
                    }

                    // In PercentageAction mode the value is the target percentage, and MotorMode
                    // is NA. For any other F_Extra1 or mode, direction, percentage and motor mode
                    // keep their defaults and the command is still sent.
                    if (sceneItem.F_Extra1 == 0 && currentMotorCtrl.curtainMode == CurtainMotorModel.CurtainModeType.PercentageAction)
                    {
                        currentMotorCtrl.DirectionMode = CurtainMotorModel.Direction.Forward;                        
                        currentMotorCtrl.Percentage = currentMotorCtrl.curtainModeValue;
                        currentMotorCtrl.MotorMode = global::MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.NA;
                    }
                    else if (sceneItem.F_Extra1 == 1 && currentMotorCtrl.curtainMode == CurtainMotorModel.CurtainModeType.PercentageAction)
                    {
                        currentMotorCtrl.DirectionMode = CurtainMotorModel.Direction.Reverse;                        
                        currentMotorCtrl.Percentage = currentMotorCtrl.curtainModeValue;
                        currentMotorCtrl.MotorMode = global::MelsaLix.Models.OperatingModel.CurtainMotorModel.MotorStatus.NA;
                    }

                    // Success means the curtain call returned exactly 1. Any other return code
                    // counts as failure.
                    if (ReadModifyCurtainMotorItems(currentMotorCtrl) == 1)
                        return true;
                    else
                        return false;

                case (int)OpCodes.Device_Type_Relay.THERMOSTAT_10:
                    // F_Extra11 holds the full thermostat status as JSON and is sent as it is.
                    ThermostatStatusModel currentThermostateModel = JsonConvert.DeserializeObject<ThermostatStatusModel>(sceneItem.F_Extra11);
                    if (ModifyThermostatStatus(currentThermostateModel) == 1)
                        return true;
                    else
                        return false;

                    
                case (int)OpCodes.Device_Type_Relay.IR_12:
                    // F_Extra1 picks the IR variant: 0 sends a thermostat-style status from
                    // F_Extra11, and 1 plays a list of IR commands. Any other value falls through
                    // to false.
                    if (sceneItem.F_Extra1 == 0)
                    {
                        ThermostatStatusModel currentModel = JsonConvert.DeserializeObject<ThermostatStatusModel>(sceneItem.F_Extra11);
                        if (ModifyThermostatStatus(currentModel) == 1)
                            return true;
                        else
                            return false;
                    }
                    else if (sceneItem.F_Extra1 == 1)
                    {
                        bool _result = false;
                        try
                        {
                            // The commands run in list order, and the first call that does not
                            // return 1 stops the rest. An empty list returns true, while null JSON
                            // or a parse error returns false.
                            List<IRCommandModel> command = JsonConvert.DeserializeObject<List<IRCommandModel>>(sceneItem.F_Extra11);
                            if (command != null)
                            {
                                foreach (var item in command)
                                {
                                    // F_Mode 3 turns F_FunctionID into a TV function code and
                                    // sends it as a TV emitter command. F_Mode 0 sends the raw
                                    // function ID as DIY, and other modes are skipped without
                                    // failing.
                                    if (item.F_Mode == 3)
                                    {
                                        string Code = IRDeviceModel.IRCommand(
                                            item.F_Delay,
                                            item.F_Repeat,
                                            (global::MelsaLix.Models.OperatingModel.IRDeviceModel.SubDeviceType)(item.F_Mode),
                                            (IRDeviceModel.TVFunctions)item.F_FunctionID);

                                        IRDeviceModel _selectedDevice = new IRDeviceModel()
                                        {
                                            deviceID = sceneItem.F_DeviceUID,
                                            typeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.TypeOfSetting.Modify,
                                            modeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.ModeOfSetting.Emitter,
                                            subDeviceType = MelsaLix.Models.OperatingModel.IRDeviceModel.SubDeviceType.TV,
                                            commandCode = Code
                                        };
                                        // Stops at the first command that does not report 1, so
                                        // later commands in the list are not sent.
                                        if (instance.ReadModifyIR(_selectedDevice) != 1)
                                            return _result = false;
                                    }
                                    else if (item.F_Mode == 0)
                                    {
                                        // This IRCommand overload takes the function ID as a plain
                                        // number instead of a TV function value.
                                        string Code = IRDeviceModel.IRCommand(
                                        item.F_Delay,
                                        item.F_Repeat,
                                        (global::MelsaLix.Models.OperatingModel.IRDeviceModel.SubDeviceType)(item.F_Mode),
                                        item.F_FunctionID);

                                        IRDeviceModel _selectedDevice = new IRDeviceModel()
                                        {
                                            deviceID = sceneItem.F_DeviceUID,
                                            typeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.TypeOfSetting.Modify,
                                            modeOfSetting = MelsaLix.Models.OperatingModel.IRDeviceModel.ModeOfSetting.Emitter,
                                            subDeviceType = MelsaLix.Models.OperatingModel.IRDeviceModel.SubDeviceType.DIY,
                                            commandCode = Code
                                        };
                                        if (instance.ReadModifyIR(_selectedDevice) != 1)
                                            return _result = false;
                                    }
                                }
                                // Reached only when every TV or DIY command returned 1 or was
                                // skipped.
                                return true;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        // Reached when the list is null or parsing or sending threw, and then
                        // _result is still false.
                        return _result;
                        
                    }
                    return false;

                case (int)OpCodes.Device_Type_Relay.RGB_16:
                    // F_Extra11 holds the full RGB setting as JSON and is sent in one call.
                    RGBModel rGBRelayModel = JsonConvert.DeserializeObject<RGBModel>(sceneItem.F_Extra11);
                    if (ReadModifyRGBOutputControl(rGBRelayModel) == 1)
                        return true;
                    else
                        return false;
                    
                // Device types not listed here are reported as not done, and nothing is sent.
                default:
                    return false;
                    
            }
        }
    }
}
