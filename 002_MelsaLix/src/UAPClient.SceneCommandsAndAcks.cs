/*
 * Turns scene items into T_SceneCommands rows and holds the packet-level state of UAPClient.
 * SceneCommandCreator groups items by destination device, looks each device up with
 * DB_Device.DeviceInfo, decodes each payload according to the device type, and stamps a running
 * number, shared across all devices, into F_Extra10. StackClearance starts one background thread
 * that keeps emptying RecievedObject. AddPacketToWaitingAck sends a packet over UdpSendClient and
 * signals autoReset. AddRemoteIPToTable records in IPTable the endpoint each source last answered
 * from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using NetMQ;
using NetMQ.Sockets;
using System.Threading;
using MelsaLix.Models;
using MelsaLix.Models.OperatingModel;
using Newtonsoft.Json;
using MelsaLix.Models.PropertyModel;
using MelsaLix.Models.DbModel;
using Exception = System.Exception;
using CurtainMotorModel = MelsaLix.Models.OperatingModel.CurtainMotorModel;

namespace MelsaLix
{
    public sealed partial class UAPClient
    {
        // C# implementation of the Singleton pattern

        private static readonly object padlock = new object();
        /// <summary>
        /// Static, so one reference is shared by the whole process, guarded by padlock.
        /// </summary>
        private static UAPClient instance = null;
        /// <summary>
        /// Groups are visited in the order their device IDs first appear in sceneItems. Items whose
        /// device is not found, whose type has no case, or whose payload fails to analyze produce
        /// no row and do not advance the counter, so F_Extra10 has no gaps.
        /// </summary>
        public List<T_SceneCommands> SceneCommandCreator(List<DeviceScenarioModel.SceneItemStructure> sceneItems)
        {
            // Running sequence number across every device in this call, starting at 0.
            int substractNumber = 0;
            var listOfGroups = sceneItems.GroupBy(x => x.DestinationDeviceID);
            List<T_SceneCommands> commands = new List<T_SceneCommands>();
            foreach (var item in listOfGroups)
            {
                // A null here skips the whole group silently.
                T_Device deviceInfo = DB_Device.DeviceInfo(item.Key);
                if (deviceInfo != null)
                {
                    switch (deviceInfo.F_DeviceType)
                    {
                        case UAPGram.DeviceType.Uap1Switch: //devices which are switch
                        case UAPGram.DeviceType.Uap2Switch:
                        case UAPGram.DeviceType.Uap3Switch:
                        case UAPGram.DeviceType.Uap4Switch:
                        case UAPGram.DeviceType.Uap8Switch:
                        case UAPGram.DeviceType.UapSw1:
                        case UAPGram.DeviceType.UapSw2:
                            // Yields the same items as the group, in their original order.
                            var g1 = sceneItems.Where(x => x.DestinationDeviceID == item.Key);
                            foreach (var g in g1)
                            {
                                var scenecommand = new T_SceneCommands();
                                scenecommand.F_DeviceType = deviceInfo.F_DeviceType;
                                scenecommand.F_DeviceUID = deviceInfo.F_DeviceUID;
                                // The payload is read as hex at fixed offsets: two chars, two
                                // chars, four chars, four chars. For example, "0102000A0014" gives
                                // Extra1=1, Extra2=2, Extra3=10 and Extra4=20. A payload shorter
                                // than 12 chars makes Substring throw ArgumentOutOfRangeException,
                                // and non-hex text makes Convert throw FormatException. Either one
                                // aborts the whole call.
                                scenecommand.F_Extra1 = Convert.ToInt32(g.Payload.Substring(0, 2), 16);  //Operation
                                scenecommand.F_Extra2 = Convert.ToInt32(g.Payload.Substring(2, 2), 16); // Cycle
                                scenecommand.F_Extra3 = Convert.ToInt32(g.Payload.Substring(4, 4), 16);  //Time ( ON time Second )
                                scenecommand.F_Extra4 = Convert.ToInt32(g.Payload.Substring(8, 4), 16);  //Time (OFF time Second ) 
                                scenecommand.F_Extra10 = substractNumber++;
                                commands.Add(scenecommand);
                            }
                            break;
                        case UAPGram.DeviceType.Uap10Curtain:
                        case UAPGram.DeviceType.UapCurtain:
                            var g2 = sceneItems.Where(x => x.DestinationDeviceID == item.Key);
                            foreach (var g in g2)
                            {
                                var curtainOperation = AnalyzeCurtainMotorScene(g.Payload);
                                var scenecommand = new T_SceneCommands();
                                scenecommand.F_DeviceType = deviceInfo.F_DeviceType;
                                scenecommand.F_DeviceUID = deviceInfo.F_DeviceUID;
                                // The device's own stored F_Extra1 picks the value mapping used
                                // below, with 0 and 1 handled differently.
                                scenecommand.F_Extra1 = Convert.ToInt32(deviceInfo.F_Extra1);
                                // A Percentage of 0xff selects Action mode with the motor mode in
                                // Extra3. Any other value selects PercentageAction with the
                                // percentage in Extra3.
                                if (curtainOperation.Percentage == 0xff)
                                {
                                    scenecommand.F_Extra2 = Convert.ToInt32(CurtainMotorModel.CurtainModeType.Action);
                                    scenecommand.F_Extra3 = (int)curtainOperation.MotorMode;
                                    // For devices with F_Extra1 equal to 1, Close is written as 0
                                    // and Open as 2. Any other motor mode keeps its enum value.
                                    if (scenecommand.F_Extra1 == 1)
                                    {
                                        if (curtainOperation.MotorMode == CurtainMotorModel.MotorStatus.Close)
                                            scenecommand.F_Extra3 = 0;
                                        if (curtainOperation.MotorMode == CurtainMotorModel.MotorStatus.Open)
                                            scenecommand.F_Extra3 = 2;
                                    }
                                }
                                else
                                {
                                    scenecommand.F_Extra2 = Convert.ToInt32(CurtainMotorModel.CurtainModeType.PercentageAction);
                                    scenecommand.F_Extra3 = curtainOperation.Percentage;
                                    // For F_Extra1 equal to 0, the percentage is inverted. For
                                    // example, a scene asking for 30 stores 70.
                                    if (scenecommand.F_Extra1 == 0)
                                    {
                                        //Convert to BLDC
                                        scenecommand.F_Extra3 = 100 - curtainOperation.Percentage;
                                    }
                                }
                                scenecommand.F_Extra10 = substractNumber++;
                                commands.Add(scenecommand);
                            }
                            break;
                        case UAPGram.DeviceType.UapThermostat:
                            var gpac3 = sceneItems.Where(x => x.DestinationDeviceID == item.Key);
                            foreach (var g in gpac3)
                            {
                                var ThermostatOperation = AnalyzeThermostatScene(g.Payload);
                                if (ThermostatOperation != null)
                                {
                                    var scenecommand = new T_SceneCommands();
                                    scenecommand.F_DeviceType = deviceInfo.F_DeviceType;
                                    scenecommand.F_DeviceUID = deviceInfo.F_DeviceUID;
                                    scenecommand.F_Extra1 = ThermostatOperation.Page;
                                    // The full thermostat operation travels as JSON in F_Extra11.
                                    // F_Extra1 holds only its Page.
                                    scenecommand.F_Extra11 = JsonConvert.SerializeObject(ThermostatOperation);
                                    scenecommand.F_Extra10 = substractNumber++;
                                    commands.Add(scenecommand);
                                }
                            }
                            break;
                        case UAPGram.DeviceType.UapIRTransmites:
                            var c1 = sceneItems.Where(x => x.DestinationDeviceID == item.Key);
                            List<IRCommandModel> IRList = new List<IRCommandModel>();
                            foreach (var g in c1)
                            {
                                // Each payload is first tried as a thermostat operation.
                                // AnalyzeIRScene runs on every item, but its result is used only
                                // when the thermostat parse returns null.
                                var thermostatOperation = AnalyzeThermostatScene(g.Payload);
                                var irOperation = AnalyzeIRScene(g.Payload);
                                if (thermostatOperation != null)
                                {
                                    var scenecommand = new T_SceneCommands();
                                    scenecommand.F_DeviceType = deviceInfo.F_DeviceType;
                                    scenecommand.F_DeviceUID = deviceInfo.F_DeviceUID;
                                    // Thermostat rows get one row each, marked with 0 in F_Extra1.
                                    scenecommand.F_Extra1 = 0; //Special one for thermostat operation with IR Transmitter
                                    scenecommand.F_Extra11 = JsonConvert.SerializeObject(thermostatOperation);
                                    scenecommand.F_Extra10 = substractNumber++;
                                    commands.Add(scenecommand);
                                }
                                else if (irOperation != null)
                                {
                                    IRList.Add(irOperation);
                                }
                            }
                            // All IR operations for this device are merged into one row, marked
                            // with 1, added after the loop. Its F_Extra10 therefore comes after
                            // every thermostat row of the same device, whatever the order of the
                            // items.
                            if (IRList.Count > 0)
                            {
                                var scenecommand = new T_SceneCommands();
                                scenecommand.F_DeviceType = deviceInfo.F_DeviceType;
                                scenecommand.F_DeviceUID = deviceInfo.F_DeviceUID;
                                scenecommand.F_Extra1 = 1; //IRInited Sent
                                scenecommand.F_Extra11 = JsonConvert.SerializeObject(IRList);
                                scenecommand.F_Extra10 = substractNumber++;
                                commands.Add(scenecommand);
                            }
                            break;
                        case UAPGram.DeviceType.UapBLEMesh:
                            var gpac5 = sceneItems.Where(x => x.DestinationDeviceID == item.Key);
                            foreach (var g in gpac5)
                            {
                                var UAPRGBOperation = AnalyzeRGBCWScene(g.Payload);
                                if (UAPRGBOperation != null)
                                {
                                    var scenecommand = new T_SceneCommands();
                                    scenecommand.F_DeviceType = deviceInfo.F_DeviceType;
                                    scenecommand.F_DeviceUID = deviceInfo.F_DeviceUID;
                                    scenecommand.F_Extra1 = UAPRGBOperation.page;
                                    // Sets the device UID on the operation before serializing, so
                                    // the JSON in F_Extra11 names its target device.
                                    UAPRGBOperation.deviceID = deviceInfo.F_DeviceUID;
                                    scenecommand.F_Extra11 = JsonConvert.SerializeObject(UAPRGBOperation);
                                    scenecommand.F_Extra10 = substractNumber++;
                                    commands.Add(scenecommand);
                                }
                            }
                            break;
                    }
                }
            }
            return commands;
        }
        /// <summary>
        /// Starts a background thread that runs for the life of the process. It empties
        /// RecievedObject every 3 seconds, so a packet stays visible for at most about 3 seconds.
        /// Later calls do not start another thread.
        /// </summary>
        private int stackClearanceStarted;
        private void StackClearance()
        {
            // Exchange sets the flag and returns the old value in one atomic step, so only the
            // first of several concurrent calls gets 0 and starts the thread.
            if (Interlocked.Exchange(ref stackClearanceStarted, 1) == 1)
                return;
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    // Clears under the RecievedObject lock, so code that locks the same object
                    // never sees the list change halfway through its own work.
                    lock (RecievedObject)
                        RecievedObject.Clear();
                    Thread.Sleep(3000);
                }
            });
            // As a background thread it does not keep the process from exiting.
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// All eight bytes are equal, so the value is the same whatever the machine's byte order.
        /// </summary>
        public static long broadCastAddr = BitConverter.ToInt64(new byte[]
            { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff }, 0);

        /// <summary>
        /// The bytes are reversed before BitConverter reads them, and BitConverter follows the
        /// machine's byte order. The property is public and settable, so other code can replace
        /// this value at run time.
        /// </summary>
        public static long uapsource { set;
            get;
        } = BitConverter.ToInt64(new byte[] { 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x01, 0x02 }.Reverse().ToArray(), 0);
        public static bool FilterMyPacket
        {
            get;set;
        } = true;
        /// <summary>
        /// Holds the ack keys still awaited; a sender treats its packet as acknowledged once its
        /// key is gone from this list.
        /// </summary>
        static List<String> recieveAck = new List<string>();
        
        /// <summary>
        /// Starts unsignaled. Each Set releases at most one waiting thread and then resets
        /// automatically.
        /// </summary>
        static AutoResetEvent autoReset = new AutoResetEvent(false);
        /// <summary>
        /// Local transport of the waiting-ack senders: puts the encrypted packet on the network; the
        /// caller waits for its ack key to leave recieveAck.
        /// </summary>
        private void AddPacketToWaitingAck(byte[] encrypPacket, System.Net.IPEndPoint target = null)
        {
            // A null target falls back to netwrokModule. Set runs only after Send returns, so a
            // waiter woken by autoReset knows the packet is already out.
            UdpSendClient.Send(encrypPacket, encrypPacket.Length, target ?? netwrokModule);
            autoReset.Set();
        }
        /// <summary>
        /// Remembers where a device last answered from, so the next commands to it go unicast.
        /// </summary>
        private void AddRemoteIPToTable(System.Net.IPEndPoint ip, UAPModel uapgram)
        {
            // A null endpoint is ignored, leaving any earlier entry for that source in place.
            // Otherwise the latest endpoint is stored under uapgram.src.
            if (ip != null)
                IPTable[uapgram.src] = ip;
        }
        /// <summary>
        /// Static, so every UAPClient sees the same value; cloud use starts switched off.
        /// </summary>
        public static bool CloudEnable = false;

        public static int CloudConnectionestablished = 0;
    }
}
