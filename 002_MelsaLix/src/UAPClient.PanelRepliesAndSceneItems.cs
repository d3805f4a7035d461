/*
 * Turns hex-encoded reply payloads from RGB lights, access controllers and touch panels into model
 * objects and raises the matching device event, and builds scene item structures for digital
 * output and curtain motor commands. Each Analyze method reads pac._AdditionalCommand as a hex
 * string. The first byte selects a read ("00") or modify ("01") reply, the second byte selects the
 * mode, and later fields sit at fixed character offsets for that mode. All three methods derive
 * the device ID from uapgram.src in the same way, and each catches every exception, so a short or
 * malformed reply raises no event and nothing reaches the caller. The two scene item builders
 * share no state with the parsers; each returns a new SceneItemStructure holding a payload, a UAP
 * code, a byte length and a destination.
 */
using NetMQ;
using NetMQ.Sockets;
using Newtonsoft.Json;
using MelsaLix.Models;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace MelsaLix
{
    public sealed partial class UAPClient
    {
		/// <summary>
		/// Raises DeviceRGBStatusEvent at most once per reply, with a new RGBModel. Read replies
		/// are decoded for four modes, and modify replies only for CurrentStatus; any other leading
		/// byte is ignored. The event is invoked inside the try block, so an exception thrown by a
		/// handler is swallowed as well.
		/// </summary>
		private void AnalyzeRGBResponse(UAPModel uapgram,UAPDataTools.Packet pac)
        {
            try
            {
                    // A null or too-short _AdditionalCommand throws here, and the catch at the end
                    // discards it.
                    if (pac._AdditionalCommand.Substring(0, 2) == "00")
                    {
                    RGBModel RGBSetting = new RGBModel();
                    // The source address is turned into a hex device ID in
                    // most-significant-byte-first order. The byte reversal assumes BitConverter is
                    // little-endian.
                    RGBSetting.deviceID = UAPDataTools.ByteArrayToString((BitConverter.GetBytes(uapgram.src).Reverse()).ToArray());
                    RGBSetting.typeOfSetting = RGBModel.TypeOfSetting.Read;
                    // Every field below is two hex characters per byte, so character offset 2n is
                    // payload byte n.
                    RGBSetting.modeOfSetting = (RGBModel.ModeOfSetting)Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    // The page is one byte at offset 4, so "0a" gives page 10.
                    RGBSetting.page = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                    // A mode value that matches none of these cases falls through without raising
                    // an event.
                    switch (RGBSetting.modeOfSetting)
                    {
                        case RGBModel.ModeOfSetting.CurrentStatus:
                            {
                                // The current-status fields are only present when the byte at
                                // offset 6 is the f8 marker. Otherwise no event is raised for a
                                // CurrentStatus read.
                                if (pac._AdditionalCommand.Substring(6, 2).ToLower() == "f8")
                                {
                                    // From offset 8 on, each current-status field is one byte. For
                                    // example, "ff" at offset 16 gives CurrentStatusRed = 255, and
                                    // "00" at offset 24 gives CurrentStatusWarmLight = 0. A reply
                                    // shorter than 26 characters throws before the event is
                                    // raised.
                                    RGBSetting.CurrentStatusTotalColor = Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
                                    RGBSetting.CurrentStatusMood = Convert.ToInt32(pac._AdditionalCommand.Substring(10, 2), 16);
                                    RGBSetting.CurrentStatusColorChangeModeType = (RGBModel.ChangeModeType)Convert.ToInt32(pac._AdditionalCommand.Substring(12, 2), 16);
                                    RGBSetting.CurrentStatusChangeModeInterval = Convert.ToInt32(pac._AdditionalCommand.Substring(14, 2), 16);
                                    RGBSetting.CurrentStatusRed = Convert.ToInt32(pac._AdditionalCommand.Substring(16, 2), 16);
                                    RGBSetting.CurrentStatusGreen = Convert.ToInt32(pac._AdditionalCommand.Substring(18, 2), 16);
                                    RGBSetting.CurrentStatusBlue = Convert.ToInt32(pac._AdditionalCommand.Substring(20, 2), 16);
                                    RGBSetting.CurrentStatusColdLight = Convert.ToInt32(pac._AdditionalCommand.Substring(22, 2), 16);
                                    RGBSetting.CurrentStatusWarmLight = Convert.ToInt32(pac._AdditionalCommand.Substring(24, 2), 16);
                                    // The event fires only after all nine fields have parsed.
                                    DeviceRGBStatusEvent?.Invoke(this, new RGBOperatingEvent(RGBSetting));
                                    }
                            }
                            break;
                        case RGBModel.ModeOfSetting.FunctionState:
                            {
                                // The mood number is taken from offset 8; the byte at offset 6 is
                                // skipped for this mode.
                                RGBSetting.FunctionStateMoodNumber = Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
                                // The event carries the mode and page, plus the mood number only.
                                DeviceRGBStatusEvent?.Invoke(this, new RGBOperatingEvent(RGBSetting));
                            }
                            break;
                        case RGBModel.ModeOfSetting.FunctionSetting:
                            {
                                // For FunctionSetting the mood number is at offset 6, which is
                                // earlier than in FunctionState.
                                RGBSetting.FunctionSettingMoodNumber = Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
                                // Without the f8 marker the event still fires, but it carries only
                                // the mood number, and FunctionSettingColorList stays unset.
                                if(pac._AdditionalCommand.Substring(8, 2).ToLower() == "f8")
                                {
                                    // The colour count read here is stored but does not bound the
                                    // loop below, which runs to the end of the string. A
                                    // 20-character tail yields two colours whatever this count
                                    // says.
                                    RGBSetting._FunctionSettingTotalColor = Convert.ToInt32(pac._AdditionalCommand.Substring(10, 2), 16);
                                    RGBSetting.FunctionSettingModeType = (RGBModel.ChangeModeType)Convert.ToInt32(pac._AdditionalCommand.Substring(12, 2), 16);
                                    RGBSetting._FunctionSettingInterval = Convert.ToInt32(pac._AdditionalCommand.Substring(14, 2), 16);
                                    string FunctionSettingColors = pac._AdditionalCommand.Substring(16);
                                    RGBSetting.FunctionSettingColorList = new List<(int alpha, int red, int green, int blue, int white)>();
                                    // Each colour takes 10 hex characters (5 bytes: alpha, red,
                                    // green, blue, white). If the tail after offset 16 is not a
                                    // multiple of 10 characters, Substring throws and no event is
                                    // raised for this reply.
                                    for(int i=0;i<FunctionSettingColors.Length;i=i+10)
                                    {
                                        string colour = FunctionSettingColors.Substring(i, 10);
                                        // The five bytes of each colour fill the tuple in its
                                        // declared order. For example, "FF10203040" gives (255,
                                        // 16, 32, 48, 64).
                                        RGBSetting.FunctionSettingColorList.Add((Convert.ToInt32(colour.Substring(0, 2), 16), Convert.ToInt32(colour.Substring(2, 2), 16), Convert.ToInt32(colour.Substring(4, 2), 16), Convert.ToInt32(colour.Substring(6, 2), 16), Convert.ToInt32(colour.Substring(8, 2), 16)));
                                    }
                                    }
                                DeviceRGBStatusEvent?.Invoke(this, new RGBOperatingEvent(RGBSetting));
                            }
                            break;
                        case RGBModel.ModeOfSetting.DeviceModeStatus:
                            {
                                // Bits 0 to 2 of a single status byte are the RGB, cold-light and
                                // warm-light channel states. BitArray numbers bit 0 as the least
                                // significant bit, so 0x05 means RGB on, cold off and warm on.
                                BitArray bitstatus = new BitArray(new[] { Convert.ToByte(pac._AdditionalCommand.Substring(8, 2), 16) });
                                // Bits 3 to 7 of the status byte are ignored. As in FunctionState,
                                // the byte at offset 6 is skipped.
                                if (bitstatus[0])
                                    RGBSetting.DeviceModeRGBStatus = true;
                                else
                                    RGBSetting.DeviceModeRGBStatus = false;
                                if (bitstatus[1])
                                    RGBSetting.DeviceModeColdLightStatus = true;
                                else
                                    RGBSetting.DeviceModeColdLightStatus = false;
                                if (bitstatus[2])
                                    RGBSetting.DeviceModeWarmLightStatus = true;
                                else
                                    RGBSetting.DeviceModeWarmLightStatus = false;
                                DeviceRGBStatusEvent?.Invoke(this, new RGBOperatingEvent(RGBSetting));
                            }
                            break;
                    }
                    }
                else if (pac._AdditionalCommand.Substring(0, 2) == "01")
                {
                    // Modify replies share the read layout for the device ID, mode and page, but
                    // typeOfSetting is set to Modify.
                    RGBModel RGBSetting = new RGBModel();
                    RGBSetting.deviceID = UAPDataTools.ByteArrayToString((BitConverter.GetBytes(uapgram.src).Reverse()).ToArray());
                    RGBSetting.typeOfSetting = RGBModel.TypeOfSetting.Modify;
                    RGBSetting.modeOfSetting = (RGBModel.ModeOfSetting)Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    RGBSetting.page = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                    switch (RGBSetting.modeOfSetting)
                    {
                        // Only CurrentStatus is decoded for modify replies, using the same offsets
                        // and f8 marker as the read branch.
                        case RGBModel.ModeOfSetting.CurrentStatus:
                            {
                                if (pac._AdditionalCommand.Substring(6, 2).ToLower() == "f8")
                                {
                                    RGBSetting.CurrentStatusTotalColor = Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
                                    RGBSetting.CurrentStatusMood = Convert.ToInt32(pac._AdditionalCommand.Substring(10, 2), 16);
                                    RGBSetting.CurrentStatusColorChangeModeType = (RGBModel.ChangeModeType)Convert.ToInt32(pac._AdditionalCommand.Substring(12, 2), 16);
                                    RGBSetting.CurrentStatusChangeModeInterval = Convert.ToInt32(pac._AdditionalCommand.Substring(14, 2), 16);
                                    RGBSetting.CurrentStatusRed = Convert.ToInt32(pac._AdditionalCommand.Substring(16, 2), 16);
                                    RGBSetting.CurrentStatusGreen = Convert.ToInt32(pac._AdditionalCommand.Substring(18, 2), 16);
                                    RGBSetting.CurrentStatusBlue = Convert.ToInt32(pac._AdditionalCommand.Substring(20, 2), 16);
                                    RGBSetting.CurrentStatusColdLight = Convert.ToInt32(pac._AdditionalCommand.Substring(22, 2), 16);
                                    RGBSetting.CurrentStatusWarmLight = Convert.ToInt32(pac._AdditionalCommand.Substring(24, 2), 16);
                                    DeviceRGBStatusEvent?.Invoke(this, new RGBOperatingEvent(RGBSetting));
                                }
                                break;
                            }
                        // Every other modify mode is dropped without an event.
                        default:
                            {
                                break;
                            }

                    }
                }

            }
            catch (Exception exs)
            { }
        }
        /// <summary>
        /// Decodes access-controller replies into an AccessControlModel and raises
        /// DeviceAccessControlEvent. Only read replies ("00") in the Schedule and Unlock modes
        /// produce an event. The "01" branch does nothing, and every exception, including one from
        /// an event handler, is swallowed silently by the catch.
        /// </summary>
        private void AnalyzeAccessControlResponse(UAPModel uapgram, UAPDataTools.Packet pac)
        {
            try
            {
                if (pac._AdditionalCommand.Substring(0, 2) == "00")
                {
                    AccessControlModel accessController = new AccessControlModel();
                    // The device ID is derived the same way as in the RGB and touch-panel parsers.
                    accessController.deviceID = UAPDataTools.ByteArrayToString((BitConverter.GetBytes(uapgram.src).Reverse()).ToArray());
                    accessController.typeOfSetting = AccessControlModel.TypeOfSetting.Read;
                    // This layout has no page byte, so mode-specific fields start at offset 4
                    // instead of 6.
                    accessController.modeOfSetting = (AccessControlModel.ModeOfSetting)Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    switch (accessController.modeOfSetting)
                    {
                        case AccessControlModel.ModeOfSetting.Schedule:
                            {
                                // A reply whose byte at offset 4 is f8 is ignored here. Any other
                                // value is taken as the success code, followed by the password
                                // count and length.
                                if (pac._AdditionalCommand.Substring(4, 2).ToLower() != "f8")
                                {
                                    // IsSuccess holds the raw byte value, not a boolean.
                                    accessController.IsSuccess = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                                    accessController.TotalPassword = Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
                                    accessController.PasswordLenght = Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16);
                                    // Password records start at character offset 10, right after
                                    // the count and length bytes.
                                    string passwordlist = pac._AdditionalCommand.Substring(10);
                                    accessController.AccessList = new List<AccessControlScheduleModel>();
                                    // The loop bound is in hex characters: each password record
                                    // takes 48 characters (24 bytes). For example, TotalPassword =
                                    // 3 reads offsets 0, 48 and 96. A reply shorter than 10 + 48 ×
                                    // TotalPassword characters makes Substring throw, and the
                                    // catch below drops the whole reply without raising any event.
                                    for (int i=0;i< accessController.TotalPassword *48;i=i+48)
                                    {
                                        AccessControlScheduleModel schedule = new AccessControlScheduleModel();
                                        // The ID is the first byte of each 48-character record,
                                        // read relative to the record start i.
                                        schedule.PassowrdId = Convert.ToInt32(passwordlist.Substring(i, 2),16);
                                        // The raw byte is cast to ValidTime without a range check,
                                        // so an unknown value becomes an undefined enum value
                                        // rather than an error.
                                        schedule.ValidStatus = (ValidTime)Convert.ToInt32(passwordlist.Substring(i + 2, 2), 16);
                                        // Only the exact value 1 counts as enabled; 0, 2 or any
                                        // other byte sets Status to false.
                                        if (Convert.ToInt32(passwordlist.Substring(i + 4, 2), 16) == 1)
                                            schedule.Status = true;
                                        else
                                            schedule.Status = false;
                                        // The year byte is an offset from 2000, so 0x18 gives
                                        // 2024. The characters at i+16 and i+28 are not read for
                                        // either time, and seconds are always zero. An
                                        // out-of-range month, day, hour or minute makes the
                                        // DateTime constructor throw, which discards the whole
                                        // reply.
                                        schedule.StartTime = new DateTime(Convert.ToInt32(passwordlist.Substring(i + 6, 2), 16) + 2000, Convert.ToInt32(passwordlist.Substring(i + 8, 2), 16), Convert.ToInt32(passwordlist.Substring(i + 10, 2), 16), Convert.ToInt32(passwordlist.Substring(i + 12, 2), 16), Convert.ToInt32(passwordlist.Substring(i + 14, 2), 16), 0, DateTimeKind.Utc);
                                        // EndTime uses the same five-byte layout as StartTime,
                                        // shifted by 12 characters. For example, "1801020304"
                                        // starting at i+18 gives 2024-01-02 03:04:00 UTC.
                                        schedule.EndTime = new DateTime(Convert.ToInt32(passwordlist.Substring(i + 18, 2), 16) + 2000, Convert.ToInt32(passwordlist.Substring(i + 20, 2), 16), Convert.ToInt32(passwordlist.Substring(i + 22, 2), 16), Convert.ToInt32(passwordlist.Substring(i + 24, 2), 16), Convert.ToInt32(passwordlist.Substring(i + 26, 2), 16), 0, DateTimeKind.Utc);
                                        // Day is one raw byte at i+30, and its meaning is left to
                                        // the consumer.
                                        schedule.Day= Convert.ToInt32(passwordlist.Substring(i + 30, 2), 16);
                                        // The password is 16 hex characters, which is 8 bytes
                                        // decoded as ASCII, so any padding bytes stay in the
                                        // string.
                                        schedule.Password = System.Text.Encoding.ASCII.GetString(UAPDataTools.StringToByteArray(passwordlist.Substring(i+32,16)));
                                        // Records are added in the order they appear in the reply.
                                        accessController.AccessList.Add(schedule);
                                    }
                                    // The event is raised once after every record has parsed.
                                    // TotalPassword = 0 gives an event with an empty AccessList.
                                    DeviceAccessControlEvent?.Invoke(this, new AccessControlEvent(accessController));
                                    }
                            }
                            break;
                        case AccessControlModel.ModeOfSetting.Unlock:
                            {
                                // Here "f8" and "f5" are compared case-sensitively, unlike the
                                // lower-cased checks elsewhere, so an upper-case "F8" is read as a
                                // seconds count. An "f5" reply raises the event with neither field
                                // set.
                                if (pac._AdditionalCommand.Substring(4, 2)!="f8" && pac._AdditionalCommand.Substring(4, 2) != "f5")
                                {
                                    // The remaining seconds are read as a big-endian Int32 from
                                    // everything after offset 4. The bytes are reversed before
                                    // BitConverter, which assumes a little-endian CPU. At least 4
                                    // bytes are needed, and only the first 4 are used.
                                    accessController.SecondsLeft = BitConverter.ToInt32((UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(4)).Reverse()).ToArray(), 0);
                                }
                                else if (pac._AdditionalCommand.Substring(4, 2) == "f8")
                                {
                                    // An "f8" here means an app unlock succeeded, and SecondsLeft
                                    // stays unset.
                                    accessController.UnlockByAppSuccess = true;
                                }
                                // Raised in every Unlock case. For example, a tail of "0000003c"
                                // from offset 4 is reversed to bytes 3c 00 00 00 and read as
                                // SecondsLeft = 60.
                                DeviceAccessControlEvent?.Invoke(this, new AccessControlEvent(accessController));
                                break;

                            }

                    }
                }
                else if (pac._AdditionalCommand.Substring(0, 2) == "01")
                {
                }

            }
            catch (Exception exs)
            { }
        }
        /// <summary>
        /// Decodes touch-panel replies into a TouchpanelModel and raises DeviceTouchPanelEvent.
        /// Read replies cover general status and the Scenario, Security, Schedule and Intercom
        /// lists, where subtype 0 returns a list of IDs and subtype 1 returns a single item with
        /// its UTF-8 name. Modify replies are recognised only as fixed status codes. Unlike the
        /// other two parsers, this catch writes the exception to the console instead of discarding
        /// it silently.
        /// </summary>
        private void AnalyzeTouchPanelResponse(UAPModel uapgram, UAPDataTools.Packet pac)
        {
            try
            {
                if (pac._AdditionalCommand.Substring(0, 2) == "00")
                {
                    TouchpanelModel touchpanelsetting = new TouchpanelModel();
                    // The device ID is derived the same way as in the other parsers.
                    touchpanelsetting.deviceID = UAPDataTools.ByteArrayToString((BitConverter.GetBytes(uapgram.src).Reverse()).ToArray());
                    touchpanelsetting.typeOfSetting = TouchpanelModel.TypeOfSetting.Read;
                    touchpanelsetting.modeOfSetting = (TouchpanelModel.ModeOfSetting)Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    switch (touchpanelsetting.modeOfSetting)
                    {
                        case TouchpanelModel.ModeOfSetting.GeneralStatus:
                            {
                                // For example, an ActiveSecurityID field of "0102" at offset 6
                                // gives 258. The following fields each take one byte, from offset
                                // 10 up to offset 22.
                                touchpanelsetting._GeneratStatusTotalSecurity = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16); 
                                // The active security ID is a 16-bit value taking 4 hex
                                // characters; every other field here is one byte.
                                touchpanelsetting._GeneralStatusActiveSecurityID = Convert.ToInt32(pac._AdditionalCommand.Substring(6, 4), 16);
                                touchpanelsetting._GeneralStatusIsSecurityActive = Convert.ToInt32(pac._AdditionalCommand.Substring(10, 2), 16);
                                touchpanelsetting._GeneralStatusIsSecurityAlerting= Convert.ToInt32(pac._AdditionalCommand.Substring(12, 2), 16);
                                touchpanelsetting._GeneralStatusITotalScenes= Convert.ToInt32(pac._AdditionalCommand.Substring(14, 2), 16); 
                                touchpanelsetting._GeneralStatusITotalSchedule= Convert.ToInt32(pac._AdditionalCommand.Substring(16, 2), 16);
                                touchpanelsetting._GeneralStatusIConnectiontype = Convert.ToInt32(pac._AdditionalCommand.Substring(18, 2), 16);
                                // Hour and minute are plain binary bytes, so "17" gives 23, not
                                // 17.
                                touchpanelsetting._GeneralStatusHour = Convert.ToInt32(pac._AdditionalCommand.Substring(20, 2), 16);
                                touchpanelsetting._GeneralStatusMinute = Convert.ToInt32(pac._AdditionalCommand.Substring(22, 2), 16);
                                // A reply shorter than 24 characters throws before this point, and
                                // no general status event is raised.
                                DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                            }
                            break;
                        case TouchpanelModel.ModeOfSetting.Scenario:
                            {
                                // Subtypes other than 0 and 1 raise no event.
                                touchpanelsetting.Subtype = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                                if (touchpanelsetting.Subtype == 0)
                                {
                                    // An empty tail after offset 6 still raises the event, with an
                                    // empty scene list.
                                    string apppackets = pac._AdditionalCommand.Substring(6);
                                    List<TouchPanelSceneItem> sceneItemList = new List<TouchPanelSceneItem>();
                                    // Scene IDs are 16-bit, 4 characters each. A trailing partial
                                    // ID makes Substring throw, which sends control to the catch
                                    // and drops the list.
                                    for (int i = 0; i < apppackets.Length; i=i+4)
                                    {
                                        // For example, "000a" gives scene ID 10.
                                        int _sceneId = Convert.ToInt32(apppackets.Substring(i, 4), 16);
                                        TouchPanelSceneItem _temp = new TouchPanelSceneItem();
                                        _temp.sceneID = _sceneId;
                                        sceneItemList.Add(_temp);
                                    }
                                    // The list is assigned only after every ID has parsed, so
                                    // handlers never see a partial list.
                                    touchpanelsetting.sceneItemList = sceneItemList;
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                                else if(touchpanelsetting.Subtype == 1)
                                {
                                    touchpanelsetting.singleSceneItem = new TouchPanelSceneItem();
                                    touchpanelsetting.singleSceneItem.sceneID= Convert.ToInt32(pac._AdditionalCommand.Substring(6, 4), 16);
                                    // These diagnostic lines write the raw packet to the console
                                    // on every subtype-1 scenario reply.
                                    Console.WriteLine("Analyzed Scene ID for name " + touchpanelsetting.singleSceneItem.sceneID);
                                    Console.WriteLine("Analyzed Scene name  packet "+pac._AdditionalCommand);
                                    // Everything after the 2-byte ID is the UTF-8 name, so an odd
                                    // number of hex characters cannot be decoded.
                                    string SceneName = pac._AdditionalCommand.Substring(10);
                                    touchpanelsetting.singleSceneItem.sceneName = System.Text.Encoding.UTF8.GetString(UAPDataTools.StringToByteArray(SceneName));
                                    // The event carries singleSceneItem; sceneItemList stays unset
                                    // for this subtype.
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                             
                            }
                            break;
                        case TouchpanelModel.ModeOfSetting.Security:
                            {
                                // The subtype byte at offset 4 chooses between a list reply and a
                                // single named item, as in Scenario.
                                touchpanelsetting.Subtype = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                                if (touchpanelsetting.Subtype == 0)
                                {
                                    string apppackets = pac._AdditionalCommand.Substring(6);
                                    List<TouchPanelSecurityItem> securityItemList = new List<TouchPanelSecurityItem>();
                                    // Each security entry is 6 characters: a 16-bit ID followed by
                                    // a one-byte active flag.
                                    for (int i = 0; i < apppackets.Length; i = i + 6)
                                    {
                                        // For example, "000501" gives security ID 5 with isActive
                                        // = 1. A trailing partial entry throws before the event is
                                        // raised.
                                        int _scId = Convert.ToInt32(apppackets.Substring(i, 4), 16);
                                        int _isActive = Convert.ToInt32(apppackets.Substring(i + 4, 2), 16);
                                        TouchPanelSecurityItem _temp = new TouchPanelSecurityItem();
                                        _temp.securityID = _scId;
                                        _temp.isActive = _isActive;
                                        securityItemList.Add(_temp);
                                    }
                                    // As with scenes, the list is only attached after every entry
                                    // has parsed.
                                    touchpanelsetting.securityItemList = securityItemList;
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                                else if (touchpanelsetting.Subtype == 1)
                                {
                                    touchpanelsetting.singleSecurityItem = new TouchPanelSecurityItem();
                                    touchpanelsetting.singleSecurityItem.securityID = Convert.ToInt32(pac._AdditionalCommand.Substring(6, 4), 16);
                                    // The name is the UTF-8 text after the 2-byte ID at offset 6,
                                    // the same layout as a single scene.
                                    touchpanelsetting.singleSecurityItem.securityName = System.Text.Encoding.UTF8.GetString(UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(10)));
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                            }
                            break;
                        case TouchpanelModel.ModeOfSetting.Schedule:
                            {
                                // This mode mirrors the Security parsing, but fills schedule items
                                // instead.
                                touchpanelsetting.Subtype = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                                if (touchpanelsetting.Subtype == 0)
                                {
                                    string apppackets = pac._AdditionalCommand.Substring(6);
                                    List<TouchPanelScheduleItem> scheduleItemList = new List<TouchPanelScheduleItem>();
                                    // Schedule entries use the same 6-character layout as security
                                    // entries.
                                    for (int i = 0; i < apppackets.Length; i = i + 6)
                                    {
                                        // For example, "0003 00" read as "000300" gives schedule
                                        // ID 3 with isActive = 0.
                                        int _scId = Convert.ToInt32(apppackets.Substring(i, 4), 16);
                                        int _isActive = Convert.ToInt32(apppackets.Substring(i + 4, 2), 16);
                                        TouchPanelScheduleItem _temp = new TouchPanelScheduleItem();
                                        _temp.scheduleID = _scId;
                                        _temp.isActive = _isActive;
                                        scheduleItemList.Add(_temp);
                                    }
                                    touchpanelsetting.scheduleItemList = scheduleItemList;
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                                else if(touchpanelsetting.Subtype==1)
                                {
                                    touchpanelsetting.singleScheduleItem = new TouchPanelScheduleItem();
                                    touchpanelsetting.singleScheduleItem.scheduleID = Convert.ToInt32(pac._AdditionalCommand.Substring(6, 4), 16);
                                    // The name is decoded the same way as a single scene or
                                    // security name.
                                    touchpanelsetting.singleScheduleItem.scheduleName = System.Text.Encoding.UTF8.GetString(UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(10)));
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                            }
                            break;
                        case TouchpanelModel.ModeOfSetting.Intercom:
                            {
                                touchpanelsetting.Subtype = Convert.ToInt32(pac._AdditionalCommand.Substring(4, 2), 16);
                                // Subtype 1 carries a UTF-8 string after offset 6; subtype 0
                                // raises the event with no extra data. Any other subtype is
                                // ignored.
                                if (touchpanelsetting.Subtype == 1)
                                {
                                    touchpanelsetting.ExtraValue= System.Text.Encoding.UTF8.GetString(UAPDataTools.StringToByteArray(pac._AdditionalCommand.Substring(6)));
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                                // The two checks are independent ifs, but Subtype can satisfy at
                                // most one of them, so the event fires once at most.
                                if(touchpanelsetting.Subtype==0)
                                {
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                            }
                            break;
                    }
                }
                else if (pac._AdditionalCommand.Substring(0, 2) == "01")
                {
                    // Modify replies build a fresh model with typeOfSetting set to Modify. Only
                    // exact status strings are acted on; anything else raises no event.
                    TouchpanelModel touchpanelsetting = new TouchpanelModel();
                    touchpanelsetting.deviceID = UAPDataTools.ByteArrayToString((BitConverter.GetBytes(uapgram.src).Reverse()).ToArray());
                    touchpanelsetting.typeOfSetting = TouchpanelModel.TypeOfSetting.Modify;
                    touchpanelsetting.modeOfSetting = (TouchpanelModel.ModeOfSetting)Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                    // The raw modify reply is always echoed to the console before it is matched.
                    Console.WriteLine("Modify");
                    Console.WriteLine(pac._AdditionalCommand);
                    switch (touchpanelsetting.modeOfSetting)
                    {
                        // A modify reply in GeneralStatus mode is accepted but raises no event.
                        case TouchpanelModel.ModeOfSetting.GeneralStatus:
                            {
                                 
                            }
                            break;
                        case TouchpanelModel.ModeOfSetting.Scenario:
                            {
                                // The whole reply is matched exactly, so any extra trailing bytes
                                // stop it from being recognised as a not-exists reply.
                                if(pac._AdditionalCommand.ToLower()== "010103f5")
                                {
                                    // ItemNotExist is the only field set besides the device ID and
                                    // mode.
                                    touchpanelsetting.ItemNotExist = true;
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                            }
                            break;
                        case TouchpanelModel.ModeOfSetting.Security:
                            {
                                // This longer code is checked first; "010203f5f5" means a passcode
                                // error, while "010203f5" alone means the item does not exist.
                                if (pac._AdditionalCommand.ToLower() == "010203f5f5")
                                {
                                    // The two Security codes lead to different flags on the same
                                    // event type, so handlers must check both PassCodeError and
                                    // ItemNotExist.
                                    touchpanelsetting.PassCodeError= true;
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                                else if (pac._AdditionalCommand.ToLower() == "010203f5")
                                {
                                    touchpanelsetting.ItemNotExist = true;
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                            }
                            break;
                        case TouchpanelModel.ModeOfSetting.Schedule:
                            {
                                // This is the same exact-match rule as the Scenario code, with the
                                // mode byte 03.
                                if (pac._AdditionalCommand.ToLower() == "010303f5")
                                {
                                    touchpanelsetting.ItemNotExist = true;
                                    DeviceTouchPanelEvent?.Invoke(this, new TouchPanelEvent(touchpanelsetting));
                                }
                            }
                            break;

                    }

                }

            }
            catch (Exception exs)
            {
                // Parse errors and handler exceptions both end up here. They are printed to the
                // console, and no event is raised for the failed reply.
                Console.WriteLine("Analyzed Exceptiom");
                Console.WriteLine(exs.ToString());

            }
        }

        #region Local Functions
        /// <summary>
        /// The payload is 6 bytes: channel and power as one byte each, then the on and off delays
        /// as 16-bit values. For example, channel 2, 50%, 10 s on and 0 s off gives "02320A000000",
        /// with a PacketLenght of 6. Values above 255 or 65535 produce more digits and shift the
        /// layout.
        /// </summary>
        private DeviceScenarioModel.SceneItemStructure SceneItemOfDigitalOutputCommand(int ChannelNo, int PowerPercent, int delayOnSeconds, int delayoffseconds, string DeviceID)
        {
            // The destination ID is stored as given, and the hex digits are upper case, unlike the
            // lower-case digits in the curtain builder. A negative argument is written by "X2" or
            // "X4" as eight hex digits, which also breaks the fixed layout.
            DeviceScenarioModel.SceneItemStructure _sceneItem = new DeviceScenarioModel.SceneItemStructure();
            _sceneItem.DestinationDeviceID = DeviceID;
            _sceneItem.Payload = ChannelNo.ToString("X2") + PowerPercent.ToString("X2") + delayOnSeconds.ToString("X4") + delayoffseconds.ToString("X4");
            // Every digital output scene item uses the fixed code "7ff8".
            _sceneItem.UAPCode = "7ff8";
            // The length is counted in bytes, so it relies on the payload always having an even
            // number of hex characters.
            _sceneItem.PacketLenght = _sceneItem.Payload.Length / 2;
            return _sceneItem;
        }
        /// <summary>
        /// Builds a curtain motor scene item with the fixed UAP code "4004". The payload starts
        /// with three header bytes: setting type, command mode and page. A Modify status command
        /// adds a status byte and a percentage byte, making 5 bytes. A Modify setting command adds
        /// one settings byte, making 4 bytes. For example, Forward Close at 30% appends "0246", so
        /// PacketLenght is 5.
        /// </summary>
        private DeviceScenarioModel.SceneItemStructure SceneItemOfCurtainMotorItems(CurtainMotorModel model)
        {
            DeviceScenarioModel.SceneItemStructure _sceneItem = new DeviceScenarioModel.SceneItemStructure();
            // Read only asks for a page, so the payload is 3 bytes with no status byte.
            if (model.typeOfSetting == CurtainMotorModel.TypeOfSetting.Read)
            {
                // Setting type, command mode and page are each one lower-case hex byte.
                _sceneItem.Payload = ((int)model.typeOfSetting).ToString("x2") + ((int)model.CommandMode).ToString("x2") + (model.page).ToString("x2");
                // Read items use the same code and destination as Modify items.
                _sceneItem.UAPCode = "4004";
                _sceneItem.PacketLenght = _sceneItem.Payload.Length / 2;
                _sceneItem.DestinationDeviceID = model.deviceID;
                return _sceneItem;
            }
            else if (model.typeOfSetting == CurtainMotorModel.TypeOfSetting.Modify)
            {
                // The header matches the Read header. A Modify whose CommandMode is neither status
                // nor setting sends just these 3 bytes.
                _sceneItem.Payload = ((int)model.typeOfSetting).ToString("x2") + ((int)model.CommandMode).ToString("x2") + (model.page).ToString("x2");
                if (model.CommandMode == CurtainMotorModel.CommandModeType.status)
                {
                    // The bits are set on a zeroed byte. Bits 0 and 1 give the motion state; Open
                    // in the Forward direction and Close in the Reverse direction both map to 0.
                    BitArray bitsModelStatus = new BitArray(new byte[1]);
                    // If DirectionMode is neither Forward nor Reverse, no status or percentage
                    // byte is appended, and the payload stays 3 bytes.
                    if (model.DirectionMode == CurtainMotorModel.Direction.Forward)
                    {
                        switch (model.MotorMode)
                        {
                            case CurtainMotorModel.MotorStatus.Open:
                                // Bit 2 is set only for NA, so Open, Stop and Close give 0x00,
                                // 0x01 and 0x02 respectively.
                                bitsModelStatus[0] = bitsModelStatus[1] = bitsModelStatus[2] = false;
                                break;
                            case CurtainMotorModel.MotorStatus.Stop:
                                bitsModelStatus[0] = true;
                                bitsModelStatus[1] = bitsModelStatus[2] = false;
                                break;
                            case CurtainMotorModel.MotorStatus.Close:
                                bitsModelStatus[1] = true;
                                bitsModelStatus[0] = bitsModelStatus[2] = false;
                                break;
                            case CurtainMotorModel.MotorStatus.NA:
                                // NA sets bits 0 to 2, so the byte is 0x07.
                                bitsModelStatus[0] = bitsModelStatus[1] = true;
                                bitsModelStatus[2] = true;
                                break;
                        }

                        // The status byte is written as two lower-case hex digits, right after the
                        // 3-byte header.
                        _sceneItem.Payload = _sceneItem.Payload + UAPDataTools.ConvertToByte(bitsModelStatus).ToString("x2");

                        // The value 255 passes through unchanged; any other value is inverted to
                        // 100 minus itself, so 30 becomes 70. The caller's model keeps its value.
                        _sceneItem.Payload = _sceneItem.Payload + (!(model.Percentage == 255) ? 100 - model.Percentage : model.Percentage).ToString("x2");
                        //send inverted percentage
                    }
                    else if (model.DirectionMode == CurtainMotorModel.Direction.Reverse)
                    {
                        // In the Reverse direction, Open and Close trade codes compared with
                        // Forward, and the percentage is sent as given.
                        switch (model.MotorMode)
                        {
                            case CurtainMotorModel.MotorStatus.Close:
                                // Close is 0x00 and Open is 0x02 here, the reverse of the Forward
                                // mapping; Stop and NA keep the same codes.
                                bitsModelStatus[0] = bitsModelStatus[1] = bitsModelStatus[2] = false;
                                break;
                            case CurtainMotorModel.MotorStatus.Stop:
                                bitsModelStatus[0] = true;
                                bitsModelStatus[1] = bitsModelStatus[2] = false;
                                break;
                            case CurtainMotorModel.MotorStatus.Open:
                                bitsModelStatus[1] = true;
                                bitsModelStatus[0] = bitsModelStatus[2] = false;
                                break;
                            case CurtainMotorModel.MotorStatus.NA:
                                bitsModelStatus[0] = bitsModelStatus[1] = true;
                                bitsModelStatus[2] = true;
                                break;
                        }
                        _sceneItem.Payload = _sceneItem.Payload + UAPDataTools.ConvertToByte(bitsModelStatus).ToString("x2");
                        // The percentage is not inverted in this direction, so 30 is sent as "1e".
                        _sceneItem.Payload = _sceneItem.Payload + model.Percentage.ToString("x2");
                    }
                }
                else if (model.CommandMode == CurtainMotorModel.CommandModeType.setting)
                {
                    // Bit 0 is the direction, set for Reverse, and bit 3 is PullStart; the other
                    // bits stay zero.
                    BitArray bitsModelSetting = new BitArray(new byte[1]);
                    if (model.DirectionMode == CurtainMotorModel.Direction.Forward)
                    {
                        // If the direction is neither value, bit 0 also stays false, which is the
                        // same as Forward.
                        bitsModelSetting[0] = false;
                    }
                    else if (model.DirectionMode == CurtainMotorModel.Direction.Reverse)
                    {
                        bitsModelSetting[0] = true;
                    }
                    // PullStart is copied into bit 3. Setting it on a Reverse curtain gives the
                    // byte 0x09.
                    bitsModelSetting[3] = model.PullStart;
                    _sceneItem.Payload = _sceneItem.Payload + UAPDataTools.ConvertToByte(bitsModelSetting).ToString("x2");
                }
                // Both Modify variants share the code and destination assignment, and the length
                // is counted in whole bytes of the finished payload.
                _sceneItem.UAPCode = "4004";
                _sceneItem.PacketLenght = _sceneItem.Payload.Length / 2;
                _sceneItem.DestinationDeviceID = model.deviceID;
                // The returned item is new on each call, so callers may change it freely.
                return _sceneItem;
            }
            // Any setting type other than Read or Modify returns an item with no payload, code or
            // destination.
            return _sceneItem;

        }
        #endregion
    }
}
