/*
 * Builds UAP device commands and sends them through shared sender methods. Each public method puts
 * a hex operation code and a hex argument string, chosen from its inputs, into a Packet and passes
 * it to SendCommand or SendCommandAP; SendCommandForCRC follows the same path. A sender turns the
 * packet into bytes with PacketMaker, wraps them in a UAPModel envelope serialized as BSON,
 * encrypts the result and queues it on a new thread through AddPacketToWaitingAck. When a reply is
 * wanted, the sender registers an expected answer pattern in the shared recieveAck collection and
 * polls it, using the shared autoReset handle as a 10 ms wait, until the pattern is gone or the
 * attempts run out. A return of 1 means an answer arrived or the packet was dispatched without
 * waiting, and 0 means timeout, an exception or an unsupported setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using static MelsaLix.UAPDataTools;

using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using MelsaLix.Models;
using PropertyModel = MelsaLix.Models.PropertyModel;
using OperatingModel = MelsaLix.Models.OperatingModel;

namespace MelsaLix
{
    public sealed partial class UAPClient
    {
        /// <summary>
        /// Sends one packet to UAPDest, optionally waiting for an answer. With RetrySending it
        /// makes up to retryNo attempts, each polling up to delaytime times at most 10 ms apart, so
        /// delaytime 500 gives roughly 5 s per attempt. It returns 1 as soon as the answer pattern
        /// is no longer in recieveAck. Otherwise it returns 0.
        /// </summary>
        int SendCommand(Packet DataPacket,string UAPDest, bool RetrySending,int delaytime,int retryNo)
        {

            // PacketMaker turns the packet into a byte array here, before any thread starts, so
            // the caller may dispose the Packet once this method returns.
            byte[] bytes = UAPDataTools.PacketMaker(DataPacket);

            UAPModel UAPCon = new UAPModel();
            UAPCon.src = uapsource;
            // The converted bytes are reversed before BitConverter.ToInt64, so on a little-endian
            // machine the first byte of the destination string becomes the most significant byte
            // of dst.
            UAPCon.dst = BitConverter.ToInt64(UAPDataTools.StringToByteArray(UAPDest).Reverse().ToArray(), 0);
            UAPCon.nop = 1;
            UAPCon.seq = 0;
            UAPCon.typ = 0;
            UAPCon.ver = "1.0";
            UAPCon.msg = bytes;
            // The BsonWriter's using block closes before ms.ToArray is read, so the serialized
            // envelope is complete when it is encrypted.
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BsonWriter writer = new BsonWriter(ms))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(writer, UAPCon);
                }

                if (RetrySending)
                {

                    try
                    {
                        // The answer is expected under the operation code plus one, in four
                        // uppercase hex digits and then lowercased. For example "7ff8" is 32760,
                        // plus one gives 32761, which becomes "7FF9" and then "7ff9". A non-hex
                        // code throws here and the catch returns 0.
                        int cmdnumber = Convert.ToInt32(DataPacket._OperationCode, 16);
                        cmdnumber++;
                        string cmdpattern = cmdnumber.ToString("X4");
                        string answerPattern = "";
                        // The destination is compared in lower case, so "FFFFFFFFFFFFFFFF" also
                        // counts as broadcast. A broadcast expects only the opcode pattern,
                        // because any device may answer. A unicast prefixes the pattern with the
                        // device ID, for example "abcd…7ff9".
                        if (UAPDest.ToLower() != "ffffffffffffffff")
                        {
                            recieveAck.Add(UAPDest.ToLower() + cmdpattern.ToLower());
                            answerPattern = UAPDest.ToLower() + cmdpattern.ToLower();
                        }
                        else
                        {
                            recieveAck.Add(cmdpattern.ToLower());
                            answerPattern = cmdpattern.ToLower();
                        }
                        // Because of the inner iHn <= 3 test, iterations after the fourth do
                        // nothing, so at most four attempts are made whatever retryNo is.
                        for (int iHn = 0; iHn < retryNo; iHn++)
                        {

                            if (iHn <= 3)
                            {
                                byte[] encrypPacket = encrypt(ms.ToArray());
                            // Every attempt queues a freshly encrypted copy on its own thread,
                            // which is not joined, so queueing can finish after the cloud send or
                            // after this method returns.
                            new Thread(()=> { AddPacketToWaitingAck(encrypPacket); }).Start();
                            // Only the first attempt also goes through SendCloudCommand. Later
                            // attempts only queue the packet again.
                            if (iHn == 0)
                                SendCloudCommand(UAPDest, encrypPacket);

                            for (int i = 0; i < delaytime; i++)
                            {
                                // Success is detected by the pattern's absence. The entry added
                                // above is expected to be removed elsewhere when the matching
                                // answer arrives, and this returns 1 without removing anything.
                                if (recieveAck.Find(x => x == answerPattern) == null)
                                {
                                    return 1;
                                }
                                // WaitOne(10) waits at most 10 ms per poll and returns early if
                                // autoReset is signalled, so the total wait can be shorter than
                                // delaytime × 10 ms.
                                autoReset.WaitOne(10);
                            }
                            }
                        }
                        // The pattern is removed only after a timeout, so a later answer to this
                        // command cannot be mistaken for the answer to a new one.
                        recieveAck.Remove(answerPattern);
                        return 0;

                    }
                    catch (Exception)
                    {

                        // Any exception while building the pattern, encrypting or sending counts
                        // as failure.
                        return 0;
                    }
                }
                else
                {
                    try
                    {

                    // Without retry, the packet is queued and sent to the cloud once, and 1 is
                    // returned at once without waiting for an answer.
                    byte[] encrypPacket = encrypt(ms.ToArray());
                    new Thread(() => { AddPacketToWaitingAck(encrypPacket); }).Start();

                    SendCloudCommand(UAPDest, encrypPacket);

                        return 1;
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // This is reached only when the non-retry branch throws.
            return 0;
        }

        /// <summary>
        /// This variant is used while the device is in AP mode. Every attempt queues the packet
        /// with netwrokModuleAP, and in the retry branch SendCloudCommand is never called. Only the
        /// first attempt polls for the answer. With retryNo 8, if no answer comes within delaytime
        /// polls, the remaining seven copies are queued back to back before the method returns 0.
        /// </summary>
        int SendCommandAP(Packet DataPacket, string UAPDest, bool RetrySending, int delaytime, int retryNo)
        {

            byte[] bytes = UAPDataTools.PacketMaker(DataPacket);

            UAPModel UAPCon = new UAPModel();
            UAPCon.src = uapsource;
            UAPCon.dst = BitConverter.ToInt64(UAPDataTools.StringToByteArray(UAPDest).Reverse().ToArray(), 0);
            UAPCon.nop = 1;
            UAPCon.seq = 0;
            UAPCon.typ = 0;
            UAPCon.ver = "1.0";
            UAPCon.msg = bytes;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BsonWriter writer = new BsonWriter(ms))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(writer, UAPCon);
                }

                if (RetrySending)
                {

                    try
                    {
                        int cmdnumber = Convert.ToInt32(DataPacket._OperationCode, 16);
                        cmdnumber++;
                        string cmdpattern = cmdnumber.ToString("X4");
                        string answerPattern = "";
                        // The broadcast check works the same way as in SendCommand: for
                        // "ffffffffffffffff" only the opcode pattern is expected.
                        if (UAPDest.ToLower() != "ffffffffffffffff")
                        {
                            recieveAck.Add(UAPDest.ToLower() + cmdpattern.ToLower());
                            answerPattern = UAPDest.ToLower() + cmdpattern.ToLower();
                        }
                        else
                        {
                            recieveAck.Add(cmdpattern.ToLower());
                            answerPattern = cmdpattern.ToLower();
                        }
                        for (int iHn = 0; iHn < retryNo; iHn++)
                        {
                            byte[] encrypPacket = encrypt(ms.ToArray());
                            new Thread(() => { AddPacketToWaitingAck(encrypPacket, netwrokModuleAP); }).Start();
                            // Only the first iteration waits. The other iterations just queue
                            // another copy and move on.
                            if (iHn == 0)
                            {
                                for (int i = 0; i < delaytime; i++)
                                {
                                    if (recieveAck.Find(x => x == answerPattern) == null)
                                    {
                                        return 1;
                                    }
                                    autoReset.WaitOne(10);
                                }
                            }
                        }
                        // This removal runs after all retryNo copies have been queued, so an
                        // answer that arrives later is still discarded.
                        recieveAck.Remove(answerPattern);
                        return 0;

                    }
                    catch (Exception)
                    {

                        return 0;
                    }
                }
                else
                {
                    try
                    {
                    byte[] encrypPacket = encrypt(ms.ToArray());
                    // Without retry, this queues to netwrokModuleAP and also calls
                    // SendCloudCommand, then returns 1 immediately.
                    new Thread(() => { AddPacketToWaitingAck(encrypPacket, netwrokModuleAP); }).Start();

                    SendCloudCommand(UAPDest, encrypPacket);

                        return 1;
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// The answer pattern is keyed on src instead of the destination. There are always four
        /// attempts, each polling up to 200 times, that is about 2 s. Neither branch calls
        /// SendCloudCommand: packets are only queued through AddPacketToWaitingAck.
        /// </summary>
        int SendCommandForCRC(Packet DataPacket, string UAPDest, bool RetrySending, string src)
        {

            byte[] bytes = UAPDataTools.PacketMaker(DataPacket);
            long srclong = BitConverter.ToInt64(UAPDataTools.StringToByteArray(src).Reverse().ToArray(), 0);


            UAPModel UAPCon = new UAPModel();
            UAPCon.src = uapsource;
            UAPCon.dst = BitConverter.ToInt64(UAPDataTools.StringToByteArray(UAPDest).Reverse().ToArray(), 0);
            UAPCon.nop = 1;
            UAPCon.seq = 0;
            UAPCon.typ = 0;
            UAPCon.ver = "1.0";
            UAPCon.msg = bytes;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (BsonWriter writer = new BsonWriter(ms))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(writer, UAPCon);
                }

                if (RetrySending)
                {

                    try
                    {
                        int cmdnumber = Convert.ToInt32(DataPacket._OperationCode, 16);
                        cmdnumber++;
                        string cmdpattern = cmdnumber.ToString("X4");
                        string answerPattern = "";

                        // Because src prefixes the pattern, the reply is matched by the device
                        // named in src even when UAPDest differs.
                        recieveAck.Add(src.ToLower() + cmdpattern.ToLower());
                        answerPattern = src.ToLower() + cmdpattern.ToLower();

                        for (int iHn = 0; iHn < 4; iHn++)
                        {

                            if (iHn <= 3)
                            {
                                byte[] encrypPacket = encrypt(ms.ToArray());
                    new Thread(()=> { AddPacketToWaitingAck(encrypPacket); }).Start();

                                // With 200 polls of at most 10 ms each, four attempts give a total
                                // wait of about 8 s before 0 is returned.
                                for (int i = 0; i < 200; i++)
                                {
                                    if (recieveAck.Find(x => x == answerPattern) == null)
                                    {
                                        return 1;
                                    }
                                    autoReset.WaitOne(10);
                                }
                            }
                        }
                        recieveAck.Remove(answerPattern);
                        return 0;

                    }
                    catch (Exception)
                    {

                        return 0;
                    }
                }
                else
                {
                    // Without retry, the packet is only queued and 1 is returned. No answer
                    // pattern is registered.
                    try
                    {
                        byte[] encrypPacket = encrypt(ms.ToArray());
                        new Thread(() => { AddPacketToWaitingAck(encrypPacket); }).Start();

                        return 1;
                    }
                    catch (Exception)
                    {

                    }
                }
            }

            return 0;
        }

        /*
         Send Command Channel OnOff :
         According to UAPProtocol:
         * channel No - Power - onTime - offTime
        */
        public int SendDigitalOutputCommand(int ChannelNo, int PowerPercent, int delayOnSeconds, int delayoffseconds, string DeviceID)
        {

            using (Packet oPacket = new Packet())
            {
                // ToString("X2") and ("X4") set minimum widths only. Channel 1, power 100, on 0
                // and off 5 give "01"+"64"+"0000"+"0005". A value of 256 for power would give
                // "100" and shift every later field.
                oPacket._AdditionalCommand = ChannelNo.ToString("X2") + PowerPercent.ToString("X2") + delayOnSeconds.ToString("X4") + delayoffseconds.ToString("X4");
                oPacket._OperationCode = "7ff8";

                // This calls the three-argument SendCommand overload, with retry requested.
                return SendCommand(oPacket, DeviceID, true);
            }
        }

        /*Send Command Channel OnOff :
   According to UAPProtocol:
   * channel No - Power - onTime - offTime    */
        public int SendDigitalOutputCommand(int ChannelNo, int PowerPercent, int delayOnSeconds, int delayoffseconds, string DeviceID, bool tryagain)
        {

            // This is the same payload as the overload above, but the caller chooses whether to
            // wait for an answer.
            using (Packet oPacket = new Packet())
            {
                oPacket._AdditionalCommand = ChannelNo.ToString("X2") + PowerPercent.ToString("X2") + delayOnSeconds.ToString("X4") + delayoffseconds.ToString("X4");
                oPacket._OperationCode = "7ff8";

                return SendCommand(oPacket, DeviceID, tryagain);
            }
        }

        /*Get Status of Digital Output
         According To UAPProtocol
        */
        public int GetDigitalOutputStatus(string DeviceID)
        {

            using (Packet oPacket = new Packet())
            {
                oPacket._AdditionalCommand = "";
                // The request has no argument bytes. The answer is matched under opcode "bff5".
                oPacket._OperationCode = "bff4";

                return SendCommand(oPacket, DeviceID, true);
            }
        }

        /*
         Get Operating Satus of Device
        */
        public int GetUniversalOperatingStatus(string DeviceID, int ChannelNo)
        {

            using (Packet oPacket = new Packet())
            {
                // The channel is a single byte field. Channel 3 gives "03", and the answer is
                // matched under "bff7".
                oPacket._AdditionalCommand = (ChannelNo).ToString("X2");
                oPacket._OperationCode = "bff6";
                return SendCommand(oPacket, DeviceID, true);
            }
        }
        /// <summary>
        /// Replies to a device with its Wi-Fi connection state: the enum value as two lowercase hex
        /// digits followed by "f8". No answer is awaited.
        /// </summary>
        public int AnswerConnectionStatus(string DeviceID, OperatingModel.WiFiConnectionStatusEnum mode)
        {

            using (Packet oPacket = new Packet())
            {

                int modeint = (int)mode;
                // The "x2" format gives lowercase digits. Case does not matter for the ack
                // pattern, because patterns are lowercased.
                oPacket._AdditionalCommand = modeint.ToString("x2") +"f8";
                oPacket._OperationCode = "000b";

                return SendCommand(oPacket, DeviceID, false);
            }
        }
        /// <summary>
        /// Sends the update URL as a text argument under opcode "000c" without waiting for an
        /// answer. A null url throws at url.Length.
        /// </summary>
        public int ForceDeviceToUpdateFromCloud(string DeviceID, string url)
        {

            using (Packet oPacket = new Packet())
            {

                oPacket._AdditionalCommand = ConvertToAscii(url, url.Length);
                oPacket._OperationCode = "000c";

                return SendCommand(oPacket, DeviceID, false);
            }}

        /*
         Search of All Devices which are connected or available via the UAP Gateway
        */
        public int SearchForOnlineDevices()
        {

            using (Packet oPacket = new Packet())
            {

                oPacket._AdditionalCommand = "";
                oPacket._OperationCode = "000e";
                // This broadcasts to every device without waiting, so replies are handled
                // elsewhere and the result is 1 unless sending throws.
                return SendCommand(oPacket, "ffffffffffffffff", false);
            }
        }
        /// <summary>
        /// This asks one device to answer the search and waits for it. With withmorewait it uses
        /// 500 polls and 3 attempts instead of the defaults of the three-argument overload.
        /// </summary>
        public int SearchForOnlineDevices(string deviceID, bool withmorewait)
        {

            using (Packet oPacket = new Packet())
            {

                oPacket._AdditionalCommand = "";
                oPacket._OperationCode = "000e";
                if (withmorewait)
                    return SendCommand(oPacket, deviceID, true, 500, 3);
                return SendCommand(oPacket, deviceID, true);
            }
        }

        /// <summary>
        /// A value of 0 sends argument "0000", and any other value, including a negative one, sends
        /// "0001". Both are broadcast without waiting.
        /// </summary>
        public int SearchForDeviceWiFi(int SSIDNABT)
        {
            if (SSIDNABT == 0)
            {
                using (Packet oPacket = new Packet())
                {
                    oPacket._AdditionalCommand = "0000";

                    oPacket._OperationCode = "0012";
                    return SendCommand(oPacket, "ffffffffffffffff", false);
                }
            }
            else
            {
                using (Packet oPacket = new Packet())
                {
                    oPacket._AdditionalCommand = "0001";

                    oPacket._OperationCode = "0012";
                    return SendCommand(oPacket, "ffffffffffffffff", false);
                }
            }
        }
        /// <summary>
        /// This broadcasts the search through the AP path and waits for "000f", the opcode "000e"
        /// plus one. It uses 500 polls on the first attempt and 8 queued copies in all.
        /// </summary>
        public int SearchForDeviceInApMode()
        {
            using (Packet oPacket = new Packet())
            {
                oPacket._AdditionalCommand = "";
                oPacket._OperationCode = "000e";
                return SendCommandAP(oPacket, "ffffffffffffffff", true,500,8);
            }
        }

        /// <summary>
        /// Only Set requests are handled. Any other TypeOfSetting, or a Mode other than WiFiSetting
        /// or YWave, returns 0 without sending anything.
        /// </summary>
        public int ModifyWiFiSettings(PropertyModel.NetworkSettingModel NetworkModel)
        {
            if (NetworkModel.TypeOfSetting == PropertyModel.NetworkSettingModel.NetworkTypeOfSetting.Set)
            {
                if (NetworkModel.Mode == PropertyModel.NetworkSettingModel.NetworkSettingMode.WiFiSetting)
                {
                    using (Packet oPacket = new Packet())
                    {
                        // The SSID and password are each converted to text, with "00" between
                        // them. The lengths come from the strings themselves, so a null SSID or
                        // password throws NullReferenceException.
                        oPacket._AdditionalCommand = "0100" + ConvertToAscii(NetworkModel.SSID, NetworkModel.SSID.Length) + "00" + ConvertToAscii(NetworkModel.Password, NetworkModel.Password.Length);
                        oPacket._OperationCode = "0012";
                        return SendCommand(oPacket, NetworkModel.deviceID, true);
                    }
                }
                else if (NetworkModel.Mode == PropertyModel.NetworkSettingModel.NetworkSettingMode.YWave)
                {
                    using (Packet oPacket = new Packet())
                    {
                        // The last byte of the YWave payload carries the enabled flag: "01" when
                        // enabled, "00" when disabled.
                        if(NetworkModel.YwaveEnabled)
                            oPacket._AdditionalCommand = "010101";
                        else
                            oPacket._AdditionalCommand = "010100";
                        oPacket._OperationCode = "0012";
                        return SendCommand(oPacket, NetworkModel.deviceID, true);
                    }
                }
                else
                    return 0;
            }
            else
                return 0;
        }
        /// <summary>
        /// Unlike ModifyWiFiSettings, this ignores Mode and always sends the SSID and password
        /// payload, through the AP path with 500 polls and 8 copies.
        /// </summary>
        public int ModifyWiFiSettingsAP(PropertyModel.NetworkSettingModel NetworkModel)
        {
            if (NetworkModel.TypeOfSetting == PropertyModel.NetworkSettingModel.NetworkTypeOfSetting.Set)
            {
                using (Packet oPacket = new Packet())
                {
                    oPacket._AdditionalCommand = "0100" + ConvertToAscii(NetworkModel.SSID, NetworkModel.SSID.Length) + "00" + ConvertToAscii(NetworkModel.Password, NetworkModel.Password.Length);
                    oPacket._OperationCode = "0012";
                    return SendCommandAP(oPacket, NetworkModel.deviceID, true,500,8);
                }
            }
            else
                return 0;
        }
        /// <summary>
        /// Only a Modify request in SBUS mode is sent. Every other combination returns 0.
        /// </summary>
        public int ModifyOtherProtocolSettings(PropertyModel.OtherProtocolSettingModel OtherProtocolModel)
        {
            if (OtherProtocolModel.TypeOfSetting == PropertyModel.OtherProtocolSettingModel.OtherProtocolTypeOfSetting.Modify)
            {
                if (OtherProtocolModel.ModeOfSetting == PropertyModel.OtherProtocolSettingModel.OtherProtocolModeOfSetting.SBUS)
                {
                    using (Packet oPacket = new Packet())
                    {
                        // The fields are subnet (1 byte), device (1 byte), port (2 bytes), brand
                        // (1 byte) and a remark converted with a length of 20. For example port
                        // 6000 gives "1770". A subnet above 255 would widen its field.
                        oPacket._AdditionalCommand = "0100" + OtherProtocolModel.SBUS_SubnetID.ToString("x2") + OtherProtocolModel.SBUS_DeviceID.ToString("x2") + OtherProtocolModel.SBUS_PORT.ToString("x4") + ((int)OtherProtocolModel.SBUS_Brand).ToString("x2") + ConvertToAscii(OtherProtocolModel.SBUS_Remark, 20);
                        oPacket._OperationCode = "0014";
                        return SendCommand(oPacket, OtherProtocolModel.deviceID, true);
                    }
                }
                else
                    return 0;
            }
            else
                return 0;
        }
        /// <summary>
        /// The selector is "0000" for Wi-Fi and "0001" for YWave. This is the same opcode "0012"
        /// used for writing, and Set payloads start with "01" instead.
        /// </summary>
        public int ReadWiFiSettings(PropertyModel.NetworkSettingModel NetworkModel)
        {
            if (NetworkModel.TypeOfSetting == PropertyModel.NetworkSettingModel.NetworkTypeOfSetting.Read)
            {
                if (NetworkModel.Mode == PropertyModel.NetworkSettingModel.NetworkSettingMode.WiFiSetting)
                {
                    using (Packet oPacket = new Packet())
                    {
                        oPacket._AdditionalCommand = "0000";
                        oPacket._OperationCode = "0012";
                        return SendCommand(oPacket, NetworkModel.deviceID, true);
                    }

                }
                else if (NetworkModel.Mode == PropertyModel.NetworkSettingModel.NetworkSettingMode.YWave)
                {
                    using (Packet oPacket = new Packet())
                    {
                        oPacket._AdditionalCommand = "0001";
                        oPacket._OperationCode = "0012";
                        return SendCommand(oPacket, NetworkModel.deviceID, true);
                    }
                }
                else
                    return 0;
            }
            else
            {
                return 0;
            }
        }
        public int ReadOtherProtocolSettings(PropertyModel.OtherProtocolSettingModel otherProtocol)
        {
            // The "00" prefix marks a read, and the numeric value of ModeOfSetting chooses which
            // protocol's settings are returned.
            if (otherProtocol.TypeOfSetting == PropertyModel.OtherProtocolSettingModel.OtherProtocolTypeOfSetting.Read)
            {
                using (Packet oPacket = new Packet())
                {
                    int typeofsettingint = (int)otherProtocol.ModeOfSetting;
                    oPacket._AdditionalCommand = "00" + typeofsettingint.ToString("x2");
                    oPacket._OperationCode = "0014";
                    return SendCommand(oPacket, otherProtocol.deviceID, true);
                }
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Read, Modify and parameter requests all use opcode "0016", with the enum value of
        /// TypeOfSetting as the first byte. Any other type returns 0.
        /// </summary>
        public int MemoryBackupRestore(PropertyModel.MemoryBackUpRestoreModel memorymodel)
        {
        if (memorymodel.TypeOfSetting == PropertyModel.MemoryBackUpRestoreModel.MemoryBackUpAndRestoreTypeOfSetting.Read)
            {
                using (Packet oPacket = new Packet())
                {
                    int typeofsettingint = (int)memorymodel.TypeOfSetting;
                    // StartAddress's bytes are reversed, so on a little-endian machine the address
                    // is written most significant byte first. The width of its type decides how
                    // many bytes the field takes. The length follows as four hex digits.
                    oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + memorymodel.MemoryID.ToString("x2") + UAPDataTools.ByteArrayToString(BitConverter.GetBytes(memorymodel.StartAddress).Reverse().ToArray()) + memorymodel.lenght.ToString("x4");
                    oPacket._OperationCode = "0016";
                    return SendCommand(oPacket, memorymodel.deviceID, true);
                }

            }
            else if (memorymodel.TypeOfSetting == PropertyModel.MemoryBackUpRestoreModel.MemoryBackUpAndRestoreTypeOfSetting.Modify)
            {
                using (Packet oPacket = new Packet())
                {
                    int typeofsettingint = (int)memorymodel.TypeOfSetting;
                    // The Modify payload is the Read payload with the data bytes appended, so the
                    // data's size is not checked against the length field here.
                    oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + memorymodel.MemoryID.ToString("x2") + UAPDataTools.ByteArrayToString(BitConverter.GetBytes(memorymodel.StartAddress).Reverse().ToArray()) + memorymodel.lenght.ToString("x4") + UAPDataTools.ByteArrayToString(memorymodel.Data);
                    oPacket._OperationCode = "0016";
                    return SendCommand(oPacket, memorymodel.deviceID, true);
                }

            }
            else if (memorymodel.TypeOfSetting == PropertyModel.MemoryBackUpRestoreModel.MemoryBackUpAndRestoreTypeOfSetting.parameter)
            {
                using (Packet oPacket = new Packet())
                {
                    int typeofsettingint = (int)memorymodel.TypeOfSetting;
                    // A parameter request carries only the type and the memory ID, with no address
                    // or length.
                    oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + memorymodel.MemoryID.ToString("x2");
                    oPacket._OperationCode = "0016";
                    return SendCommand(oPacket, memorymodel.deviceID, true);
                }

            }
            else
                return 0;
        }
        
        /// <summary>
        /// Pages are numbered from 1 by callers and from 0 on the wire. PageNumber 3 is sent as
        /// "02", and 0 or a negative value is sent as "00". The result stays 0 when the setting
        /// type or mode matches no branch, and then nothing is sent.
        /// </summary>
        public int ReadModifyActionButtonInterface(PropertyModel.ActionButtonInterfaceModeModel interfaceModel)
        {
            int res = 0;
            if (interfaceModel.TypeOfSetting == PropertyModel.ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Read)
            {
                if (interfaceModel.ModeOfSetting == PropertyModel.ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Mode)
                {
                    using (Packet oPacket = new Packet())
                    {
                        int typeofsettingint = (int)interfaceModel.TypeOfSetting;
                        int ModeOfSettingint = (int)interfaceModel.ModeOfSetting;
                        int PageNumber = 0;
                        if (interfaceModel.PageNumber > 0)
                        {
                            PageNumber = interfaceModel.PageNumber - 1;
                        }
                        // Read requests for Mode and Dimming build the same three-byte payload,
                        // differing only in the mode byte.
                        oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + ModeOfSettingint.ToString("x2") + PageNumber.ToString("x2");
                        oPacket._OperationCode = "4000";
                        res = SendCommand(oPacket, interfaceModel.deviceID, true);
                    }
                }
                else if (interfaceModel.ModeOfSetting == PropertyModel.ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Dimming)
                {
                    using (Packet oPacket = new Packet())
                    {
                        int typeofsettingint = (int)interfaceModel.TypeOfSetting;
                        int ModeOfSettingint = (int)interfaceModel.ModeOfSetting;
                        int PageNumber = 0;
                        if (interfaceModel.PageNumber > 0)
                        {
                            PageNumber = interfaceModel.PageNumber - 1;
                        }
                        oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + ModeOfSettingint.ToString("x2") + PageNumber.ToString("x2");
                        oPacket._OperationCode = "4000";
                        res = SendCommand(oPacket, interfaceModel.deviceID, true);
                    }
                }
            }
            else if (interfaceModel.TypeOfSetting == PropertyModel.ActionButtonInterfaceModeModel.InterfaceTypeOfSetting.Modify)
            {
                if (interfaceModel.ModeOfSetting == PropertyModel.ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Mode)
                {
                    using (Packet oPacket = new Packet())
                    {
                        string MVadd = "";
                        // Each button adds one byte: "00" for Normal and "01" for
                        // PressingReleasing. Any other enum value adds nothing, so the following
                        // buttons move up one position.
                        foreach (PropertyModel.ActionButtonInterfaceModeModel.ActionButtonMode item in interfaceModel.ButtonModes)
                        {
                            if (item == PropertyModel.ActionButtonInterfaceModeModel.ActionButtonMode.Normal)
                                MVadd += "00";
                            else if (item == PropertyModel.ActionButtonInterfaceModeModel.ActionButtonMode.PressingReleasing)
                                MVadd += "01";
                        }

                        int typeofsettingint = (int)interfaceModel.TypeOfSetting;
                        int ModeOfSettingint = (int)interfaceModel.ModeOfSetting;
                        int PageNumber = 0;
                        if (interfaceModel.PageNumber > 0)
                        {
                            PageNumber = interfaceModel.PageNumber - 1;
                        }
                        oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + ModeOfSettingint.ToString("x2") + PageNumber.ToString("x2") + MVadd;
                        oPacket._OperationCode = "4000";
                        res = SendCommand(oPacket, interfaceModel.deviceID, true);
                    }
                }
                else if (interfaceModel.ModeOfSetting == PropertyModel.ActionButtonInterfaceModeModel.InterfaceModeOfSetting.Dimming)
                {
                    using (Packet oPacket = new Packet())
                    {
                        // This flag byte carries SaveLastStatus: "01" when true, otherwise "00".
                        int add = 0;
                        if (interfaceModel.SaveLastStatus)
                        {
                            add = 1;
                        }
                        int typeofsettingint = (int)interfaceModel.TypeOfSetting;
                        int ModeOfSettingint = (int)interfaceModel.ModeOfSetting;
                        int PageNumber = 0;
                        if (interfaceModel.PageNumber > 0)
                        {
                            PageNumber = interfaceModel.PageNumber - 1;
                        }
                        // The dimming payload adds the minimum dim value as one byte and then the
                        // flag byte after the page. A value above 255 widens its field.
                        oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + ModeOfSettingint.ToString("x2") + PageNumber.ToString("x2") + interfaceModel.MinDimValue.ToString("x2") + add.ToString("x2");
                        oPacket._OperationCode = "4000";
                        res = SendCommand(oPacket, interfaceModel.deviceID, true);
                    }
                }

            }
            else
                res = 0;
            return res;
        }
        
        /// <summary>
        /// Reads or modifies relay output settings under opcode "4002". A read sends the type and
        /// mode bytes only, and a modify adds one value byte taken from the field that
        /// ModeOfSetting selects. Other setting types return 0.
        /// </summary>
        public int ReadModifyDigitalOutputRelay(PropertyModel.DigitalOutputRelaySetting model)
        {
            if (model.TypeOfSetting == PropertyModel.DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Read)
            {
                using (Packet oPacket = new Packet())
                {
                    int typeofsettingint = (int)model.TypeOfSetting;
                    int ModeOfSettingint = (int)model.ModeOfSetting;
                    oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + ModeOfSettingint.ToString("x2");
                    oPacket._OperationCode = "4002";
                    return SendCommand(oPacket, model.deviceID, true);
                }
            }
            else if (model.TypeOfSetting == PropertyModel.DigitalOutputRelaySetting.DigitalOutputTypeOfSetting.Modify)
            {
                using (Packet oPacket = new Packet())
                {
                    int typeofsettingint = (int)model.TypeOfSetting;
                    int ModeOfSettingint = (int)model.ModeOfSetting;
                    switch (model.ModeOfSetting)
                    {
                        case PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.OperationLogic:
                            {
                                oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + ModeOfSettingint.ToString("x2") + ((int)model.RelayLogicOperation).ToString("x2");
                                oPacket._OperationCode = "4002";
                                break;
                            }
                        case PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.WorkingMode:
                            {
                                oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + ModeOfSettingint.ToString("x2") + ((int)model.RelayWorkingMode).ToString("x2");
                                oPacket._OperationCode = "4002";
                                break;
                            }
                        case PropertyModel.DigitalOutputRelaySetting.DigitalOutputModeOfSetting.CurtainTime:
                            {
                                // The curtain time is formatted with "x2", so values above 255
                                // produce more than two digits.
                                oPacket._AdditionalCommand = typeofsettingint.ToString("x2") + ModeOfSettingint.ToString("x2") + model.CurtainTime.ToString("x2");
                                oPacket._OperationCode = "4002";
                                break;
                            }
                    }
                    
                    return SendCommand(oPacket, model.deviceID, true);
                }
            }
            else
                return 0;
        }
    }
}
