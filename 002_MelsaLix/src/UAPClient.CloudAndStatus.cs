/*
 * Builds hex-text command packets for access-control, touch-panel and reset requests and hands
 * them to SendCommand, runs the cloud link over a NetMQ dealer socket, and parses the hex payloads
 * of device replies into feedback models. Outgoing cloud traffic goes through
 * messageToServerQueue: SendHeartBeat and SendCloudCommand enqueue, and the loop started by
 * InitizeCloud dequeues and sends. DealerSocket_ReceiveReady passes incoming frames to
 * ParseDataJavaBase. CloudEnable and two generation counters decide when the sender and heartbeat
 * loops stop. The Analyze methods read fixed two-hex-digits-per-byte offsets from
 * Packet._AdditionalCommand and either raise DeviceDigitalOutputFeedbackEvent or return a model
 * that is only partly filled when the payload is short.
 */
using Newtonsoft.Json;
using MelsaLix.Models;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MelsaLix
{
    using static UAPDataTools;

    public sealed partial class UAPClient
    {
        /// <summary>
        /// Encodes the request into _AdditionalCommand as lowercase hex, two characters per byte,
        /// starting with the setting type and then the mode. Only Read+Schedule, Modify+Schedule
        /// and Modify+Unlock send anything. Every other combination falls through and returns 0
        /// without a send. In the sending cases the value returned is whatever SendCommand returns.
        /// </summary>
        public int ReadModifyAccessControl(AccessControlModel model)
        {
            // Returning from inside the using block still disposes the packet, and that happens
            // after SendCommand has returned.
            using (var packetSend = new Packet
            {
                _OperationCode = "4012",

            })
            {

                {
                    // "x2" gives at least two lowercase hex digits, so each value fills one byte
                    // of payload only while it stays below 256.
                    packetSend._AdditionalCommand = ((int)model.typeOfSetting).ToString("x2");
                    packetSend._AdditionalCommand += ((int)model.modeOfSetting).ToString("x2");
                    if (model.typeOfSetting == AccessControlModel.TypeOfSetting.Read)
                    {
                        switch (model.modeOfSetting)
                        {
                            case AccessControlModel.ModeOfSetting.Schedule:

                                // A schedule read carries only the two header bytes.
                                return SendCommand(packetSend, model.deviceID, true);

                        }
                    }

                    else if (model.typeOfSetting == AccessControlModel.TypeOfSetting.Modify)
                    {
                        switch (model.modeOfSetting)
                        {

                            case AccessControlModel.ModeOfSetting.Schedule:
                                // After type and mode, the modify header holds three bytes in this
                                // order: IsSuccess, the number of entries, then PasswordLenght.
                                packetSend._AdditionalCommand += (model.IsSuccess).ToString("x2") +
                                      model.AccessList.Count.ToString("x2") + model.PasswordLenght.ToString("x2");

                                if (model.AccessList.Count > 0)
                                {
                                    // Entry IDs are renumbered from 0 in list order and written
                                    // back onto each item, so any PassowrdId the caller set is
                                    // overwritten. The first entry gets 00 and the second gets 01.
                                    int PassowrdId = 0;
                                    foreach (AccessControlScheduleModel item in model.AccessList)
                                    {
                                        item.PassowrdId = PassowrdId;
                                        packetSend._AdditionalCommand += item.PassowrdId.ToString("x2");
                                        packetSend._AdditionalCommand += ((int)item.ValidStatus).ToString("x2");
                                        // Status is a bool and becomes the byte 01 or 00.
                                        if (item.Status)
                                            packetSend._AdditionalCommand += "01";
                                        else
                                            packetSend._AdditionalCommand += "00";

                                        // Each date part is formatted as decimal text with the
                                        // invariant culture, parsed back to a number and written
                                        // as one hex byte. A two-digit year of 24 becomes 18, and
                                        // hour 14 (24-hour "HH") becomes 0e. The start time takes
                                        // six bytes: year, month, day, hour, minute, second.
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.StartTime.ToString("yy", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.StartTime.ToString("MM", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.StartTime.ToString("dd", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.StartTime.ToString("HH", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.StartTime.ToString("mm", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.StartTime.ToString("ss", CultureInfo.InvariantCulture))).ToString("x2");
                                        // The end time follows in the same six-byte layout.
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.EndTime.ToString("yy", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.EndTime.ToString("MM", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.EndTime.ToString("dd", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.EndTime.ToString("HH", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.EndTime.ToString("mm", CultureInfo.InvariantCulture))).ToString("x2");
                                        packetSend._AdditionalCommand += ((int)Convert.ToInt16(item.EndTime.ToString("ss", CultureInfo.InvariantCulture))).ToString("x2");
                                        // Day comes after both times as one more byte.
                                        packetSend._AdditionalCommand += item.Day.ToString("x2");
                                        // The password is appended as the hex of its ASCII bytes,
                                        // with no length prefix inside the entry. ASCII encoding
                                        // turns characters outside its range into '?', so each
                                        // character yields exactly one byte.
                                        packetSend._AdditionalCommand += ByteArrayToString((ASCIIEncoding.ASCII.GetBytes(item.Password)));

                                        PassowrdId += 1;
                                    }


                                }
                                else
                                {
                                    // With an empty list, one extra 00 byte follows the count,
                                    // which is already 00.
                                    packetSend._AdditionalCommand += "00";
                                }
                                return SendCommand(packetSend, model.deviceID, true);

                            // An unlock request adds a single 01 byte after the type and mode.
                            case AccessControlModel.ModeOfSetting.Unlock:
                                packetSend._AdditionalCommand += "01";
                                return SendCommand(packetSend, model.deviceID, true);
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Follows the same pattern as the access-control builder: type and mode bytes first, then
        /// the Subtype byte, and for single-item requests a two-byte ID. Only the combinations that
        /// reach an explicit return send a packet. Any other mode or Subtype breaks out of the
        /// switch, and the method returns 0 after the packet is disposed.
        /// </summary>
        public int ReadModifyTouchPanel(TouchpanelModel model)
        {
            using (var packetSend = new Packet
            {
                _OperationCode = "4100",

            })
            {
                packetSend._AdditionalCommand = ((int)model.typeOfSetting).ToString("x2");
                packetSend._AdditionalCommand += ((int)model.modeOfSetting).ToString("x2");
                if (model.typeOfSetting == TouchpanelModel.TypeOfSetting.Read)
                {
                    switch (model.modeOfSetting)
                    {
                        case TouchpanelModel.ModeOfSetting.GeneralStatus:
                           {
                                // A general-status read sends just the two header bytes.
                                return SendCommand(packetSend, model.deviceID, true);

                            }
                        case TouchpanelModel.ModeOfSetting.Scenario:
                            {
                                // Subtype 0 sends only the subtype byte. Subtype 1 also sends the
                                // scene ID formatted with "x4", which is four hex digits and fills
                                // two bytes for IDs up to 65535.
                                if (model.Subtype == 0)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");

                                    return SendCommand(packetSend, model.deviceID, true);
                                }
                                else if (model.Subtype == 1)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");
                                    packetSend._AdditionalCommand += model.singleSceneItem.sceneID.ToString("x4");
                                    return SendCommand(packetSend, model.deviceID, true);

                                }
                                break;
                            }

                        // Security and schedule reads use the same Subtype 0 and Subtype 1 layout
                        // as scenarios, with the item's own ID in place of the scene ID.
                        case TouchpanelModel.ModeOfSetting.Security:
                            {
                                if (model.Subtype == 0)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");

                                    return SendCommand(packetSend, model.deviceID, true);
                                }
                                else if (model.Subtype == 1)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");
                                    packetSend._AdditionalCommand += model.singleSecurityItem.securityID.ToString("x4");
                                    return SendCommand(packetSend, model.deviceID, true);

                                }
                                break;
                            }

                        case TouchpanelModel.ModeOfSetting.Schedule:
                            {
                                if (model.Subtype == 0)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");

                                    return SendCommand(packetSend, model.deviceID, true);
                                }
                                else if (model.Subtype == 1)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");
                                    packetSend._AdditionalCommand += model.singleScheduleItem.scheduleID.ToString("x4");
                                    return SendCommand(packetSend, model.deviceID, true);

                                }
                                break;
                            }
                    }
                }

                else if (model.typeOfSetting == TouchpanelModel.TypeOfSetting.Modify)
                {
                    switch (model.modeOfSetting)
                    {
                        case TouchpanelModel.ModeOfSetting.Scenario:
                            {

                                // Only Subtype 3 modifies a scene. It sends the subtype byte and
                                // the two-byte scene ID.
                                if (model.Subtype == 3)
                                {

                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");
                                    packetSend._AdditionalCommand += model.singleSceneItem.sceneID.ToString("x4");
                                    return SendCommand(packetSend, model.deviceID, true);
                                }
                                break;
                            }
                        case TouchpanelModel.ModeOfSetting.Intercom:
                            {
                                // An intercom modify accepts Subtype 3 or 4, and each is sent as
                                // the subtype byte alone.
                                if (model.Subtype == 3)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");
                                    return SendCommand(packetSend, model.deviceID, true);
                                }
                                else if (model.Subtype == 4)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");
                                    return SendCommand(packetSend, model.deviceID, true);
                                }
                                break;
                            }
                        case TouchpanelModel.ModeOfSetting.Security:
                            {

                                // The name is converted before the Subtype check, so this runs for
                                // every security modify. A non-empty name becomes the hex of its
                                // UTF-8 bytes, so a non-ASCII character takes several bytes. An
                                // empty name leaves the one-character string "0".
                                // ASCIIEncoding.UTF8 is the inherited Encoding.UTF8.
                                string secName = "0";
                                // A null securityName throws here, outside any catch, so the
                                // exception reaches the caller.
                                if (model.singleSecurityItem.securityName.Length > 0)
                                {


                                    var securityNameBytes = ASCIIEncoding.UTF8.GetBytes(model.singleSecurityItem.securityName);
                                    secName = ByteArrayToString(securityNameBytes);
                                }

                                // The Subtype 3 layout is: subtype byte, isActive byte, two-byte
                                // security ID, then the name hex with no length prefix.
                                if (model.Subtype == 3)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");
                                    packetSend._AdditionalCommand += model.singleSecurityItem.isActive.ToString("x2");
                                    packetSend._AdditionalCommand += model.singleSecurityItem.securityID.ToString("x4");
                                    packetSend._AdditionalCommand += secName;
                                    return SendCommand(packetSend, model.deviceID, true);
                                }
                                break;
                            }
                        case TouchpanelModel.ModeOfSetting.Schedule:
                            {
                                if (model.Subtype == 3)
                                {
                                    packetSend._AdditionalCommand += model.Subtype.ToString("x2");
                                    // A schedule modify sends the subtype, the isActive byte and
                                    // the two-byte schedule ID, without a name.
                                    packetSend._AdditionalCommand += model.singleScheduleItem.isActive.ToString("x2");
                                    packetSend._AdditionalCommand += model.singleScheduleItem.scheduleID.ToString("x4");
                                    return SendCommand(packetSend, model.deviceID, true);
                                }
                                break;
                            }
                    }

                }
            }
            return 0;
        }

        /// <summary>
        /// Sends a packet whose operation code and one-byte argument are fixed here to the given
        /// device, and returns SendCommand's result.
        /// </summary>
        public int ResetDeviceCommand(string DeviceID)
        {
            using (var packetSend = new Packet
            {
                _AdditionalCommand = "03",
                _OperationCode = "000a",
            })
                return SendCommand(packetSend, DeviceID, true);
        }



        /// <summary>
        /// Starts local networking only while the current local time is earlier than
        /// UAPDataTools.workingTime; otherwise nothing starts. The thread running StartCaptureUDP
        /// starts first. InitilizeSendingPacket and then StackClearance run on the calling thread.
        /// </summary>
        private void Initilize()
        {
            if (DateTime.Now < UAPDataTools.workingTime)
            {
                CapturePacketThread = new Thread(StartCaptureUDP);
                this.CapturePacketThread.Start();
                this.InitilizeSendingPacket();
                this.StackClearance();
            }
        }
        /// <summary>
        /// Because this counter is static, every UAPClient in the process shares it. A cloud start
        /// from any instance ends the sender loop of every earlier start, not only the earlier
        /// starts of the same instance.
        /// </summary>
        private static int cloudGeneration;
        /// <summary>
        /// Does nothing unless the current local time is earlier than UAPDataTools.workingTime.
        /// Otherwise it returns at once and runs the connection on a new thread. That thread owns
        /// the socket and poller for the whole session and drains messageToServerQueue until
        /// CloudEnable turns false or a later call increments cloudGeneration.
        /// </summary>
        public void InitizeCloud(string uapCode)
        {
            if (DateTime.Now < UAPDataTools.workingTime)
            {
                // Each start (every sign-in) supersedes the one before: its loop ends and leaves the new socket alone.
                int generation = Interlocked.Increment(ref cloudGeneration);
                new Thread(() =>
                {
                    try
                    {
                        using (var dealerSocket = new DealerSocket())
                        {
                            using (var poller = new NetMQPoller())
                            {

                                // Reconnects are retried every 5 seconds, and the socket's send
                                // and receive queues are each capped at 100 messages.
                                dealerSocket.Options.ReconnectInterval = TimeSpan.FromSeconds(5);
                                dealerSocket.Options.SendHighWatermark = 100;
                                dealerSocket.Options.ReceiveHighWatermark = 100;
                                // The socket identity is the ASCII bytes of uapCode.
                                // DealerSocket_ReceiveReady later compares this identity with
                                // UAPCodeString and drops messages when they differ.
                                dealerSocket.Options.Identity = ASCIIEncoding.ASCII.GetBytes(uapCode);
                                // The relay endpoint comes from an environment variable when one
                                // is set, and from a built-in default otherwise. The same string
                                // is used again for Disconnect after the loop.
                                string relay = Environment.GetEnvironmentVariable("RALRONIA_RELAY") ?? "tcp://cloud-relay.example:5557";
                                dealerSocket.Connect(relay);
                                this.lastCloudConnection = DateTime.Now;

                                dealerSocket.ReceiveReady += DealerSocket_ReceiveReady;
                                poller.Add(dealerSocket);
                                // RunAsync runs the poller on its own thread, so
                                // DealerSocket_ReceiveReady fires there, alongside this sending
                                // loop.
                                poller.RunAsync();
                                // CloudEnable is set before SendHeartBeat starts because the
                                // heartbeat loop tests CloudEnable first. If it were still false,
                                // the heartbeat thread would exit immediately.
                                CloudEnable = true;
                                CloudConnectionestablished = 1;
                                this.SendHeartBeat();
                                // Each pass sends at most one queued message and sleeps about 20
                                // ms in total, so a burst of N messages takes at least N passes.
                                // When the queue is empty, the loop just sleeps 10 ms per pass.
                                while (true == CloudEnable && generation == cloudGeneration)
                                {
                                    // Locking this serialises the dequeue-and-send with any other
                                    // code that locks the same client instance. The lock is
                                    // released before the outer sleep.
                                    lock (this)
                                    {
                                        if (!messageToServerQueue.IsEmpty)
                                        {
                                            try
                                            {
                                                NetMQMessage item = null;
                                                // If the queue emptied between the IsEmpty check and
                                                // here, continue leaves the lock and jumps back to
                                                // the loop test.
                                                if (!messageToServerQueue.TryDequeue(out item))
                                                    continue;
                                                if (item != null)
                                                    dealerSocket.TrySendMultipartMessage(new TimeSpan(0, 0, 0, 0, 50), item);
                                                Thread.Sleep(10);
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                    }

                                    Thread.Sleep(10);
                                }

                                // Teardown reverses setup: detach from the relay, remove the
                                // socket from the poller and stop the poller, close the socket,
                                // then drop the handler and clear CloudConnectionestablished.
                                dealerSocket.Disconnect(relay);
                                poller.Remove(dealerSocket);
                                poller.Stop();
                                dealerSocket.Close();
                                dealerSocket.ReceiveReady -= DealerSocket_ReceiveReady;
                                CloudConnectionestablished = 0;
                            }
                        }
                        // CloseCloud calls NetMQConfig.Cleanup, which tears down NetMQ's
                        // process-wide context. A superseded thread skips it so that the newer
                        // connection's socket keeps working.
                        if (generation == cloudGeneration)
                            this.CloseCloud();
                    }
                    catch (Exception)
                    {

                        // Likewise, only the current connection turns CloudEnable off on error, so
                        // a failing superseded thread does not stop a newer session.
                        if (generation == cloudGeneration)
                            CloudEnable = false;
                    }
                }).Start();
            }
        }

        /// <summary>
        /// Data Receive from Cloud
        /// </summary>
        private void DealerSocket_ReceiveReady(object sender, NetMQSocketEventArgs e)
        {
            try
            {
                if (CloudEnable)
                {
                    // Reads all frames of one incoming message; the argument only sizes the list.
                    // Any exception here or below, including one from a message with fewer than
                    // two frames, is swallowed.
                    var receivedList = e.Socket.ReceiveMultipartBytes(3);
                    // Messages are handled only while the socket's identity still equals
                    // UAPCodeString, compared case-insensitively. When they differ, the frames are
                    // read and then discarded.
                    if (System.Text.Encoding.ASCII.GetString(e.Socket.Options.Identity).ToLower() == UAPCodeString.ToLower())
                    {
                        // Four-frame messages are read and ignored. For every other frame count,
                        // the second frame (index 1) goes to ParseDataJavaBase.
                        if (receivedList.Count == 4)
                        {
                        }
                        else
                        {
                            this.ParseDataJavaBase(receivedList[1], null);
                        }

                    }
                }

            }
            catch (Exception ex)
            {

            }
        }
        public bool ReConnectToCloud(bool force)
        {

            return false;
        }

        /// <summary>
        /// NetMQConfig.Cleanup(false) disposes NetMQ's global context without waiting for pending
        /// messages, and any exception from it is swallowed.
        /// </summary>
        public void CloseCloud()
        {

            try
            {
                NetMQConfig.Cleanup(false);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// This counter belongs to each instance, unlike cloudGeneration. Each SendHeartBeat call
        /// increments it, so only the newest heartbeat thread of this client keeps running.
        /// </summary>
        private int heartBeatGeneration;

        /// <summary>
        /// Starts a new thread that enqueues a heartbeat every 10 seconds for the cloud loop to
        /// send. The first heartbeat is queued only after the first 10-second wait. An older
        /// heartbeat thread exits at its next loop test after its current sleep. Because the test
        /// comes before the sleep, one more heartbeat can be queued after CloudEnable turns false.
        /// </summary>
        public void SendHeartBeat()
        {
            int generation = Interlocked.Increment(ref heartBeatGeneration);
            new Thread(() =>
            {
                while (CloudEnable && generation == Volatile.Read(ref heartBeatGeneration))
                {
                    Thread.Sleep(10000);
                    try
                    {
                        // A heartbeat is four frames: UAPCodeString followed by three empty
                        // frames.
                        var mesage = new NetMQMessage(4);
                        mesage.Append(UAPCodeString);
                        mesage.AppendEmptyFrame();
                        mesage.AppendEmptyFrame();
                        mesage.AppendEmptyFrame();
                        // Enqueuing does not wait for a connection. The message sits in
                        // messageToServerQueue until the InitizeCloud loop takes it.
                        messageToServerQueue.Enqueue(mesage);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }).Start();
        }

        /// <summary>
        /// Queues a two-frame message for the InitizeCloud sender loop: the upper-cased endpoint
        /// UID, then the raw packet bytes. Nothing is sent here. Exceptions, such as one from a
        /// null endpointUID, are swallowed and nothing is queued. While no loop is running, queued
        /// messages stay in messageToServerQueue.
        /// </summary>
        private void SendCloudCommand(string endpointUID, byte[] packetMessage)
        {
            try
            {
                var mesage = new NetMQMessage(4);
                mesage.Append(endpointUID.ToUpper());
                mesage.Append(packetMessage);

                messageToServerQueue.Enqueue(mesage);
            }
            catch (Exception ex)
            {
               
            }
        }
        // Convert text to hex 
        private static string ConvertToAscii(string text, int maxlenght)
        {
            // Produces exactly maxlenght bytes as uppercase hex, one byte per character. Text that
            // is too long is truncated and text that is too short is padded with 00, so "AB" with
            // 4 gives "41420000". If text is null or holds a character above 255, Convert.ToByte
            // throws. The fallback below then returns maxlenght zero bytes instead of a partial
            // result.
            try
            {
                string tmp = text;
                string str = "";
                for (int i = 0; i < maxlenght; i++)
                {
                    if (i < tmp.Length)
                        str += Convert.ToByte(tmp[i]).ToString("X2");
                    else
                        str += "00";
                }
                return str;
            }
            catch { }
            string res = "";
            for (int i = 0; i < maxlenght; i++)
            {
                res += "00";
            }
            return res;
        }

        /// <summary>
        /// Reverses the bit order of one byte. BitArray index 0 is the least significant bit, so
        /// bit i moves to bit 7 - i: 0x01 becomes 0x80, and 0x43 (01000011) becomes 0xC2
        /// (11000010).
        /// </summary>
        private byte SwapBit(byte data)
        {
            BitArray result = new BitArray(8, false);
            BitArray b = new BitArray(new byte[] { data });
            for (int i = 0; i < 8; i++)
            {
                result[7 - i] = b[i];
            }
            byte[] res = new byte[1];
            result.CopyTo(res, 0);
            return res[0];
        }

        /// <summary>
        /// Each output byte is the input byte minus (64 + index), plus a key, then bit-reversed by
        /// SwapBit. The key is 66 + (length - 1) for the first byte and the previous output byte
        /// for the rest, so every byte depends on the one before it. Byte arithmetic wraps modulo
        /// 256. Example: the one-byte input 0x41 gives 0x41 - 64 = 0x01, plus 66 = 0x43, reversed
        /// to 0xC2. Empty input gives an empty array.
        /// </summary>
        private byte[] encrypt(byte[] data)
        {
            List<byte> result = new List<byte>();
            int indx = 0;
            int len = data.Length;
            while (len > 0)
            {
                len--;
                byte b = data[indx];
                b -= (byte)(64 + indx);
                if (indx == 0)
                    b += (byte)(66 + len);
                else
                    b += result[indx - 1];
                result.Add(SwapBit(b));
                indx++;
            }
            return result.ToArray();
        }

        /// <summary>
        /// Undoes encrypt by walking back from the last byte: bit-reverse, add 64 + index, then
        /// subtract the previous encrypted byte, or 66 + (length - 1) for the first byte. The key
        /// comes from the input array, not from decoded output, so walking backwards works, and the
        /// list is reversed at the end. Example: 0xC2 reverses to 0x43, plus 64 is 0x83, minus 66
        /// is 0x41.
        /// </summary>
        private byte[] decrypt(byte[] data)
        {
            List<byte> result = new List<byte>();
            int indx = data.Length;
            int len = indx - 1;
            while (indx > 0)
            {
                indx--;
                byte b = data[indx];
                b = SwapBit(b);
                b += (byte)(64 + indx);
                if (indx == 0)
                    b -= (byte)(66 + len);
                else
                    b -= data[indx - 1];
                result.Add(b);
            }
            result.Reverse();
            return result.ToArray();
        }

        #region AnalayzeSwitchStatus
        private void AnalyzeSwitchStatusV1(UAPModel uapgram, Packet pac)
        {


        }
        /// <summary>
        /// Parses an action response laid out as: channel number, channel status, a marker byte
        /// that must be f8, the channel count, then up to three bitmap bytes with bit 0 as the
        /// first channel. Each channel becomes 0 or 100 in ChannelsStatus. No event is raised for
        /// counts of 25 or more, for a different marker, or for a short payload, because parse
        /// errors are swallowed.
        /// </summary>
        private void AnalyzeSwitchStatusV2(UAPModel uapgram, Packet pac)
        {
            try
            {
                int actChannelNo = System.Convert.ToInt32(pac._AdditionalCommand.Substring(0, 2), 16);
                int actChannelStatus = System.Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                if (pac._AdditionalCommand.Substring(4, 2).ToLower() == "f8")
                {
                    var totalChannels = System.Convert.ToInt32(pac._AdditionalCommand.Substring(6, 2), 16);
                    // A count of 0 also takes this branch and raises an event with an empty status
                    // array.
                    if (totalChannels <= 8)
                    {
                        // The byte is written as eight binary digits and reversed so that index 0
                        // is the least significant bit. For example, 05 gives "00000101", reversed
                        // to "10100000", so channels 1 and 3 are 100 and channel 2 is 0.
                        string ch1_ch8 = System.Convert.ToString(System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16), 2).PadLeft(8, '0');
                        ch1_ch8 = ReverseString(ch1_ch8);
                        DigitalOutputFeedbackModel digitalOut = new DigitalOutputFeedbackModel();
                        int[] SwitchStatus = new int[totalChannels];
                        for (int i = 0; i < totalChannels; i++)
                        {
                            SwitchStatus[i] = System.Convert.ToInt32(ch1_ch8[i].ToString()) * 100;
                        }

                        digitalOut.ActChannelStatus = actChannelStatus;
                        digitalOut.ActChannelNo = actChannelNo;
                        digitalOut.ChannelsStatus = SwitchStatus;
                        // deviceID comes from the bytes of uapgram.src in the reverse of
                        // BitConverter's order, which on a little-endian machine puts the most
                        // significant byte first.
                        digitalOut.deviceID = ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
                        digitalOut.FeedbackType = DigitalOutputFeedbackType.ActResponse;
                        digitalOut.IsFeedBackError = false;
                        digitalOut.totalChannels = totalChannels;
                        DeviceDigitalOutputFeedbackEvent?.Invoke(this, new DigitalOuputFeedbackEvent(digitalOut));

                    }
                    else if (totalChannels < 17)
                    {
                        string ch1_ch8 = System.Convert.ToString(System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16), 2).PadLeft(8, '0');
                        string ch9_ch16 = System.Convert.ToString(System.Convert.ToInt32(pac._AdditionalCommand.Substring(10, 2), 16), 2).PadLeft(8, '0');
                        ch1_ch8 = ReverseString(ch1_ch8);
                        ch9_ch16 = ReverseString(ch9_ch16);
                        DigitalOutputFeedbackModel digitalOut = new DigitalOutputFeedbackModel();
                        int[] SwitchStatus = new int[totalChannels];
                        for (int i = 0; i < 8; i++)
                        {
                            SwitchStatus[i] = System.Convert.ToInt32(ch1_ch8[i].ToString()) * 100;
                        }
                        for (int i = 8; i < totalChannels; i++)
                        {
                            SwitchStatus[i] = System.Convert.ToInt32(ch9_ch16[i - 8].ToString()) * 100;
                        }
                        digitalOut.ActChannelStatus = actChannelStatus;
                        digitalOut.ActChannelNo = actChannelNo;
                        digitalOut.ChannelsStatus = SwitchStatus;
                        digitalOut.deviceID = ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
                        digitalOut.FeedbackType = DigitalOutputFeedbackType.ActResponse;
                        digitalOut.IsFeedBackError = false;
                        digitalOut.totalChannels = totalChannels;
                        DeviceDigitalOutputFeedbackEvent?.Invoke(this, new DigitalOuputFeedbackEvent(digitalOut));
                    }
                    else if (totalChannels < 25)
                    {
                        string ch1_ch8 = System.Convert.ToString(System.Convert.ToInt32(pac._AdditionalCommand.Substring(8, 2), 16), 2).PadLeft(8, '0');
                        string ch9_ch16 = System.Convert.ToString(System.Convert.ToInt32(pac._AdditionalCommand.Substring(10, 2), 16), 2).PadLeft(8, '0');
                        string ch17_ch24 = System.Convert.ToString(System.Convert.ToInt32(pac._AdditionalCommand.Substring(12, 2), 16), 2).PadLeft(8, '0');
                        ch1_ch8 = ReverseString(ch1_ch8);
                        ch9_ch16 = ReverseString(ch9_ch16);
                        ch17_ch24 = ReverseString(ch17_ch24);
                        DigitalOutputFeedbackModel digitalOut = new DigitalOutputFeedbackModel();
                        int[] SwitchStatus = new int[totalChannels];
                        for (int i = 0; i < 8; i++)
                        {
                            SwitchStatus[i] = System.Convert.ToInt32(ch1_ch8[i].ToString()) * 100;
                        }
                        for (int i = 8; i < 16; i++)
                        {
                            SwitchStatus[i] = System.Convert.ToInt32(ch9_ch16[i - 8].ToString()) * 100;
                        }
                        for (int i = 16; i < totalChannels; i++)
                        {
                            SwitchStatus[i] = System.Convert.ToInt32(ch17_ch24[i - 16].ToString()) * 100;
                        }
                        digitalOut.ActChannelStatus = actChannelStatus;
                        digitalOut.ActChannelNo = actChannelNo;
                        digitalOut.ChannelsStatus = SwitchStatus;
                        digitalOut.deviceID = ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
                        digitalOut.FeedbackType = DigitalOutputFeedbackType.ActResponse;
                        digitalOut.IsFeedBackError = false;
                        digitalOut.totalChannels = totalChannels;
                        DeviceDigitalOutputFeedbackEvent?.Invoke(this, new DigitalOuputFeedbackEvent(digitalOut));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses a status reply made of a count byte followed by one byte per channel. Each
        /// channel is stored as its 0–255 value rather than as a bit, and ActChannelNo and
        /// ActChannelStatus are set to -1. For example, "020a64" gives two channels with values 10
        /// and 100. A payload shorter than its count promises throws inside the loop, and no event
        /// is raised.
        /// </summary>
        private void AnalyzeSwitchStatusV3(UAPModel uapgram, Packet pac)
        {
            try
            {
                var totalChannels = System.Convert.ToInt32(pac._AdditionalCommand.Substring(0, 2), 16);

                DigitalOutputFeedbackModel digitalOut = new DigitalOutputFeedbackModel();
                int[] SwitchStatus = new int[totalChannels];
                for (int i = 0; i < totalChannels; i++)
                {
                    // (i + 1) * 2 skips the count byte, so channel i is read at character offset 2
                    // + 2i.
                    SwitchStatus[i] = System.Convert.ToInt32(pac._AdditionalCommand.Substring((i + 1) * 2, 2), 16);
                }
                digitalOut.ActChannelStatus = -1;
                digitalOut.ActChannelNo = -1;
                digitalOut.ChannelsStatus = SwitchStatus;
                digitalOut.deviceID = ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
                digitalOut.FeedbackType = DigitalOutputFeedbackType.StatusResponsePercentage;
                digitalOut.IsFeedBackError = false;
                digitalOut.totalChannels = totalChannels;
                DeviceDigitalOutputFeedbackEvent?.Invoke(this, new DigitalOuputFeedbackEvent(digitalOut));
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region  Searching Feedback
        /// <summary>
        /// Reads the hex payload at fixed offsets: a mode byte (0 greeting, 1 online, 2 disconnect;
        /// other values leave Mode at its default), a 6-byte BSSID kept as hex text, a 4-byte IPv4
        /// address, four version bytes, and a 14-byte ASCII product code. Parsing stops at the
        /// first failure, and the model is returned with only the fields set before it.
        /// </summary>
        private WiFiConnectionStatusModel AnalyzeWifiConnectionStatus(UAPModel uapgram, Packet pac)
        {
            WiFiConnectionStatusModel _onlines = new WiFiConnectionStatusModel();
            try
            {
                if (System.Convert.ToInt32(pac._AdditionalCommand.Substring(0, 2), 16) == 0)
                    _onlines.Mode = WiFiConnectionStatusEnum.Greeting;
                else if (System.Convert.ToInt32(pac._AdditionalCommand.Substring(0, 2), 16) == 1)
                    _onlines.Mode = WiFiConnectionStatusEnum.Online;
                else if (System.Convert.ToInt32(pac._AdditionalCommand.Substring(0, 2), 16) == 2)
                    _onlines.Mode = WiFiConnectionStatusEnum.Disconnect;
                _onlines.BSSID = pac._AdditionalCommand.Substring(2, 12);
                // Eight hex characters become four bytes, which IPAddress formats in dotted form
                // with the first byte first.
                _onlines.IPAddress = new IPAddress(StringToByteArray(pac._AdditionalCommand.Substring(14, 8))).ToString();
                _onlines.deviceID = ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
                _onlines.HardwareVersion = System.Convert.ToInt32(pac._AdditionalCommand.Substring(22, 2), 16);
                _onlines.HardwareRevision = System.Convert.ToInt32(pac._AdditionalCommand.Substring(24, 2), 16);
                _onlines.SoftwareVersion = System.Convert.ToInt32(pac._AdditionalCommand.Substring(26, 2), 16);
                _onlines.SoftwareRevision = System.Convert.ToInt32(pac._AdditionalCommand.Substring(28, 2), 16);
                // The 28 hex characters are 14 bytes, decoded as ASCII and passed to
                // ProductionCodeModel.ProductCodeInformation.
                _onlines.ProductNumber = ProductionCodeModel.ProductCodeInformation(ASCIIEncoding.ASCII.GetString(StringToByteArray(pac._AdditionalCommand.Substring(30, 28))));
            }
            catch (Exception)
            {
            }
            return _onlines;
        }

        /// <summary>
        /// Uses the Wi-Fi status layout without its leading mode byte, so every offset is two
        /// characters earlier. Two optional trailing bytes follow the product code.
        /// </summary>
        private OnlineDevicesModel AnalyzeSearchOnlineResponse(UAPModel uapgram, Packet pac)
        {
            OnlineDevicesModel _onlines = new OnlineDevicesModel();
            try
            {
                _onlines.BSSID = pac._AdditionalCommand.Substring(0, 12);
                _onlines.IPAddress = new IPAddress(StringToByteArray(pac._AdditionalCommand.Substring(12, 8))).ToString();
                _onlines.deviceID = ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());
                _onlines.HardwareVersion = System.Convert.ToInt32(pac._AdditionalCommand.Substring(20, 2), 16);
                _onlines.HardwareRevision = System.Convert.ToInt32(pac._AdditionalCommand.Substring(22, 2), 16);
                _onlines.SoftwareVersion = System.Convert.ToInt32(pac._AdditionalCommand.Substring(24, 2), 16);
                _onlines.SoftwareRevision = System.Convert.ToInt32(pac._AdditionalCommand.Substring(26, 2), 16);
                _onlines.ProductNumber = ProductionCodeModel.ProductCodeInformation(ASCIIEncoding.ASCII.GetString(StringToByteArray(pac._AdditionalCommand.Substring(28, 28))));
                // RSSI and ServerPingQuality are optional. A payload that ends after the product
                // code gives -1 and 0 for them instead of aborting the parse.
                try
                {
                    _onlines.RSSI = System.Convert.ToInt32(pac._AdditionalCommand.Substring(56, 2), 16);
                }
                catch (Exception)
                {
                    _onlines.RSSI = -1;
                }

                try
                {
                    _onlines.ServerPingQuality = System.Convert.ToInt32(pac._AdditionalCommand.Substring(58, 2), 16);
                }
                catch (Exception)
                {
                    _onlines.ServerPingQuality = 0;
                }
            }
            catch (Exception)
            {
            }
            return _onlines;
        }

        /// <summary>
        /// The first byte chooses the status: 00 is in progress, f8 is done, f5 is failed, and any
        /// other value leaves Status at its default. A one-byte percent and an 8-byte answer ID,
        /// kept as 16 hex characters, follow. If they are missing, the status is still kept.
        /// </summary>
        private DeviceUpdateStatusModel AnalyzeUpdateErrorEvent(UAPModel uapgram, Packet pac)
        {
            DeviceUpdateStatusModel updateStatus = new DeviceUpdateStatusModel();
            try
            {
                if (pac._AdditionalCommand.Substring(0, 2).ToLower() == "00")
                {
                    updateStatus.Status = DeviceUpdateStatus.inprogress;
                    try
                    {
                        updateStatus.percent = System.Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                        updateStatus.answerID = pac._AdditionalCommand.Substring(4, 16);
                    }
                    catch (Exception)
                    {

                    }
                }
                else if (pac._AdditionalCommand.Substring(0, 2).ToLower() == "f8")
                {
                    updateStatus.Status = DeviceUpdateStatus.done;
                    try
                    {
                        updateStatus.percent = System.Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                        updateStatus.answerID = pac._AdditionalCommand.Substring(4, 16);
                    }
                    catch (Exception)
                    {

                    }
                }
                else if (pac._AdditionalCommand.Substring(0, 2).ToLower() == "f5")
                {
                    updateStatus.Status = DeviceUpdateStatus.failed;
                    try
                    {
                        updateStatus.percent = System.Convert.ToInt32(pac._AdditionalCommand.Substring(2, 2), 16);
                        updateStatus.answerID = pac._AdditionalCommand.Substring(4, 16);
                    }
                    catch (Exception)
                    {

                    }
                }
                // deviceID is set after the status byte is read, so a payload shorter than two
                // characters leaves it unset.
                updateStatus.deviceID = ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());

            }
            catch (Exception)
            {
            }
            return updateStatus;
        }

        /// <summary>
        /// deviceID is filled before parsing, so it is present even when the payload is empty. The
        /// 6-byte MAC, kept as 12 hex characters, is read only when the first byte is f8.
        /// </summary>
        private CRCMakeResponseModel AnalyzeCRCErrorMaker(UAPModel uapgram, Packet pac)
        {
            CRCMakeResponseModel Response = new CRCMakeResponseModel();
            Response.deviceID = ByteArrayToString(BitConverter.GetBytes(uapgram.src).Reverse().ToArray());

            try
            {
                if (pac._AdditionalCommand.Substring(0, 2).ToLower() == "f8")
                {
                    Response.macAddress = pac._AdditionalCommand.Substring(2, 12);
                }
            }
            catch (Exception)
            {
            }
            return Response;
        }

        #endregion
    }
}
