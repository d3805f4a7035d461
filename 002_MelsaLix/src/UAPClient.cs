/*
 * Runs the phone side of a UDP link to UAP devices. Outgoing commands are wrapped in a UAPModel,
 * written as BSON, encrypted, and sent to a broadcast endpoint, a learned per-device endpoint or
 * the cloud relay. They are retried until a reply clears the matching key in recieveAck. Incoming
 * datagrams on port 9091 are read by a background loop, decrypted, rebuilt as a UAPModel, checked,
 * de-duplicated and routed by operation code to the Analyze methods or the public events. The
 * receive loop, RefreshConnection and the send methods share bContinueCapturing, the static
 * sockets, IPTable and recieveAck. Capture, parsing and refresh do nothing once DateTime.Now
 * reaches UAPDataTools.workingTime.
 */
using Android.App;
using Android.Content;
using Android.Net.Wifi;
using Android.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MelsaLix.Models;
using Xamarin.Essentials;

namespace MelsaLix
{
    /// <summary>
    /// کلاینت دستگاه های سری یوآپ
    /// </summary>
    public sealed partial class UAPClient
    {
        /// <summary>
        /// .نخ دریافت بسته های شبکه
        /// </summary>
        private Thread RecieveThread;
        /// <summary>
        /// نخ راه اندازی حالت ضبط بسته های شبکه
        /// </summary>
        private Thread CapturePacketThread;

        /// <summary>
        /// بسته ارسال کنترل
        /// </summary>
        private static UAPDataTools.Packet SendPacket;
        /// <summary>
        /// کلاینت یوی پی
        /// </summary>
        private static UdpClient UdpSendClient;
        /// <summary>
        /// Object دریافت بسته ها
        /// </summary>
        private static Java.Net.MulticastSocket MultiCastRecieveSocket;
        /// <summary>
        /// آدرس ماژول داخلی
        /// </summary>
        private static IPEndPoint netwrokModule;
        /// <summary>
        /// آدرس ماژول داخلی حالت اکسلس پوینت
        /// </summary>
        private static IPEndPoint netwrokModuleAP;
        /// <summary>
        /// گیرنده برادکست پیش فرض
        /// </summary>
        private static UdpClient BroadCastReciever;
        /// <summary>
        /// گیرنده برادکست جاوا
        /// </summary>
        private static Java.Net.DatagramSocket BroadCastRecieverJava;
        /// <summary>
        /// سوکت پاسخ پیام های ابری
        /// </summary>
        private NetMQ.Sockets.DealerSocket dealerSocket;
        /// <summary>
        /// پلر ابری
        /// </summary>
        private NetMQ.NetMQPoller poller;

        /// <summary>
        /// بسته های دریافت شده
        /// </summary>
        private Stack<UAPModel> RecievedObject = new Stack<UAPModel>();
        /// <summary>
        /// وضعیت ضبط دریافت بسته ها
        /// </summary>
        private bool bContinueCapturing = false;
        /// <summary>
        /// آبجکت آدرس ارتباطی
        /// </summary>
        private IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, 9091);
        /// <summary>
        /// جدول آدرس های آی پی
        /// </summary>
        private ConcurrentDictionary<long, IPEndPoint> IPTable = new ConcurrentDictionary<long, IPEndPoint>();
        /// <summary>
        /// صف پیام های ارسالی به سرور ابری در حال انتظار
        /// </summary>
        public ConcurrentQueue<NetMQ.NetMQMessage> messageToServerQueue = new ConcurrentQueue<NetMQ.NetMQMessage>();

        /// <summary>
        /// آخرین اتصال ابری به سرور
        /// </summary>
        private DateTime? lastCloudConnection=null;

        /// <summary>
        /// سازنده کلاینت یوآپ
        /// </summary>
        private UAPClient()
        {
            // The private constructor means Initilize runs once, when Instance first builds the
            // client; ResumeUAPClient calls it again later on the same instance.
            Initilize();
        }

        #region Android Java Socket
        /// <summary>
        /// دریافت بسته های مولتی کست
        /// </summary>
        public event UAPClientMultiCastEvent MultiCastRecieveEvent;
        /// <summary>
        /// بازخورد خروجی های دیجیتال دستگاه
        /// </summary>
        public event UAPDigitalOutputFeedbackEvent DeviceDigitalOutputFeedbackEvent;
        /// <summary>
        /// اتصال وای فای دستگاه
        /// </summary>
        public event UAPWiFiConnectionStatusEvent ConnectionEvent;
        /// <summary>
        /// خطای ارتقا نرم افزار یوآپ
        /// </summary>
        public event UAPDeviceUpdateErrorEvent UpdateErrorEvent;
        /// <summary>
        /// فعال یا غیر فعال سازی مشخصات یافتن دستگاه های یوآپ بر روی شبکه محلی
        /// </summary>
        public event UAPSearchOnlineDeviceEvent SearchOnlineEvent;
        /// <summary>
        /// اختصاص کاراکتر تشخیص خطا crc در پیام یوآپ
        /// </summary>
        public event UAPDeviceSerialMakeEvent DeviceSerialMakeEvent;
        /// <summary>
        /// تنظیمات شبکه وای فای دستگاه
        /// </summary>
        public event UAPDeviceNetworkSettingEvent DeviceNetworkSettingResponseEvent;
        /// <summary>
        /// عملیات بک آپ گیری و ریکاوری تنظیمات دستگاه
        /// </summary>
        public event UAPMemoryBackupRestoreEvent DeviceMemoryBackupRestoreEvent;
        /// <summary>
        /// مشخصات عملکردی کلید های تحریک و خروجی های رله ای دستگاه آی هاست
        /// </summary>
        public event UAPActionButtonInterfaceModeEvent DeviceActionButtonInterfaceEvent;
        /// <summary>
        /// وضعیت عملیاتی خروجی های رله ای دستگاه آی هاست
        /// </summary>
        public event UAPDigitalOutputRelayOperatingModeEvent DeviceDigitalOutputRelayOperatingEvent;
        /// <summary>
        /// تنظیمات پروتکل های قابل ثبت اعم از تحکمی، همگانی و نظارت ساعات کاری
        /// </summary>
        public event UAPOtherProtocolSettingEvent DeviceOtherProtocolSettingEvent;
        /// <summary>
        /// وضعیت عملیاتی دستگاه های سوئیچ برق
        /// </summary>
        public event UAPUniversalStatusEvent DeviceUniversalStatusEvent;
        /// <summary>
        /// وضعیت عملیاتی دستگاه موتور پرده
        /// </summary>
        public event UAPCurtainMotorModeOperatingEvent DeviceCurtainMotorEvent;
        /// <summary>
        /// وضعیت عملیاتی ترموستات اتاقی هوشمند
        /// </summary>
        public event UAPHVACSettingPropertyEvent DeviceHVACSettingEvent;
        /// <summary>
        /// وضعیت عملیاتی ترموستات اتاقی هوشمند
        /// </summary>
        public event UAPHVACStatusPropertyEvent DeviceHVACStatusEvent;
        /// <summary>
        /// وضعیت عملیاتی ماژول ارسال سیگنال مادون قرمز
        /// </summary>
        public event UAPIRPropertyEvent DeviceIRStatusEvent;
        /// <summary>
        /// خواندن لیست و اجرای سناریو های ماژول آی هاست
        /// </summary>
        public event UAPSceneManagementPropertyEvent DeviceSceneManagementEvent;
        /// <summary>
        /// وضیعت عملیاتی ماژول های سنسوری
        /// </summary>
        public event UAPDataPointStatusEvent DeviceDataPointStatusEvent;
        /// <summary>
        /// وضعیت عملیاتی ماژول نورپردازی رنگی اشعه لیزری 
        /// </summary>
        public event UAPRGBPropertyEvent DeviceRGBStatusEvent;
        /// <summary>
        /// ماژول دعوت به پارکینگ
        /// </summary>
        public event UAPAccessControlEvent DeviceAccessControlEvent;
        /// <summary>
        /// ماژول صوتی تصویری و تماس و کنترل ورود
        /// </summary>
        public event UAPTouchPanelEvent DeviceTouchPanelEvent;
        /// <summary>
        /// Fast Scene Management
        /// </summary>
        public event UAPFastSceneEvent DeviceFastSceneEvent;

        /// <summary>
        /// اینستنس کلاینت دستگاه های یوآپ
        /// </summary>
        public static UAPClient Instance
        {
            // Double-checked locking: the outer null test lets calls after the first skip the
            // lock, and the inner test under padlock stops two threads that both saw null from
            // each building a client and running Initilize twice.
            get
            {
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new UAPClient();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// کد یوآپ کلاینت
        /// </summary>
        public static string UAPCodeString { get; set; }

        /// <summary>
        /// شروع به ضبط پیام های شبکه محلی مودم وای فای
        /// </summary>
        private async void StartCaptureUDP()
        {
            // Past workingTime the method returns without opening any socket, so nothing is
            // received.
            if (DateTime.Now < UAPDataTools.workingTime)
            {
                try
                {
                    // The stored code's bytes are read as one big-endian Int64 on a little-endian
                    // device. Reversing them before BitConverter.ToInt64 means the bytes 00 00 00
                    // 00 00 00 01 02 give 258. A failure in reading or converting, including fewer
                    // than eight bytes, falls to the catch.
                    string data = await SecureStorage.GetAsync("UAPCode");
                    byte[] uapCode = UAPDataTools.StringToByteArray(data);
                    uapsource = BitConverter.ToInt64(uapCode.Reverse().ToArray(), 0);
                }
                catch(Exception ex)
                {
                    string serial = UAPDataTools.UAPSerialMaker();
                    // In that case the source address comes from a code made by UAPSerialMaker and
                    // converted the same way.
                    byte[] uapCode = UAPDataTools.StringToByteArray(UAPDataTools.UAPSerialMaker());
                    uapsource = BitConverter.ToInt64(uapCode.Reverse().ToArray(), 0);
                }
                // GenerateIP serves here only as a gate: a null return, which comes from a failed
                // host lookup, skips opening the socket.
                string networkInterface = GenerateIP();
                if(networkInterface != null)
                {
                    try
                    {
                        // The flag keeps a second call from binding port 9091 again while the loop
                        // runs. It is set before the thread starts, so the loop's first while test
                        // sees true.
                        if (bContinueCapturing == false)
                        {
                            bContinueCapturing = true;
                            BroadCastRecieverJava = new Java.Net.DatagramSocket(9091);
                            BroadCastRecieverJava.Broadcast = true;
                            // RecieveAsyncJava is async void, so this thread only starts it and
                            // ends at the loop's first await; the rest of the loop runs as task
                            // continuations.
                            RecieveThread = new Thread(() => { RecieveAsyncJava(); });
                            RecieveThread.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Clearing the flag after a failed bind lets a later call, or
                        // RefreshConnection, try again.
                        bContinueCapturing = false;
                        Android.Util.Log.Debug("Smarty", "Probelm opening port");
                    }
                }
            }
        }

        /// <summary>
        /// تولید آدرس آی پی محلی
        /// </summary>
        /// <returns>آدرس آی پی محلی</returns>
        private string GenerateIP()
        {
            // Takes the last IPv4 address in the host entry, then prefers the Wi-Fi address when
            // Wi-Fi reports one other than 0.0.0.0.
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                string serialGenerator = "";
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // Each IPv4 match overwrites the one before, so with two IPv4 addresses
                        // the later one wins.
                        serialGenerator = ip.ToString();
                    }
                }

                try
                {
                    WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                    string ipAddressOfWifi = new System.Net.IPAddress(wifiManager.ConnectionInfo.IpAddress).ToString();
                    if (ipAddressOfWifi != "0.0.0.0") serialGenerator = ipAddressOfWifi;
                }
                catch (Exception ex)
                {

                }
                // An empty string comes back when no IPv4 address was found; callers test only for
                // null, so that still lets them go on.
                return serialGenerator;
            }
            catch (Exception ex)
            {
                // Null means the host lookup itself threw.
                return null;
            }
        }

        /// <summary>
        /// گیرنده یوآپ
        /// </summary>
        private async void RecieveAsync()
        {
            // One 300-byte buffer backs the packet for the whole loop; the Java socket cuts a
            // longer datagram to 300 bytes.
            byte[] buffer = new byte[300];
            Java.Net.DatagramPacket packet = new Java.Net.DatagramPacket(buffer, buffer.Length);
            while (bContinueCapturing)
            {
                try
                {
                    await MultiCastRecieveSocket.ReceiveAsync(packet);
                    // The received bytes are copied out before the next receive reuses the buffer.
                    // packet.Length is the size just received, so Take drops the stale tail.
                    var data = packet.GetData().Take(packet.Length).ToArray();
                    // Each datagram is parsed on its own new thread, so the loop goes back to
                    // receiving at once. ParseDataJavaBase and CheckRecievePacketsJava can
                    // therefore run in parallel for different packets.
                    var thr = new Thread(() => {
                        IPEndPoint remoteep = null;
                        try
                        {
                            // If the sender address can't be turned into an IPEndPoint, parsing
                            // still goes ahead and null is passed on as the endpoint.
                            remoteep = new IPEndPoint(IPAddress.Parse(packet.Address.HostAddress), packet.Port);
                        }
                        catch (Exception ex)
                        {

                        }
                        ParseDataJavaBase(data, remoteep);
                    });
                    thr.Start();
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// metode baraye Callback faal kardane UDP dar modate Zamani ke bedoone estefadeh khali mimanad
        /// </summary>
        /// <param name="rcv">AsyncCallback</param>
        private void BroadCastReciverMethod(IAsyncResult rcv)
        {
            // This is the completion callback of BeginReceive on BroadCastReciever. EndReceive
            // fills the shared RemoteIpEndPoint with the sender, and the datagram is handed to a
            // new thread for parsing. Receiving is then armed again so the chain goes on.
            try
            {
                byte[] received = BroadCastReciever.EndReceive(rcv, ref RemoteIpEndPoint);
                var thr = new Thread(() => { ParseDataJavaBase(received, RemoteIpEndPoint); });
                thr.Start();
                // Re-arming is what keeps reception going; without this call no further datagram
                // on this socket would reach the callback.
                BroadCastReciever.BeginReceive(new AsyncCallback(BroadCastReciverMethod), null);
            }
            catch (Exception ex)
            {
                // After a failed EndReceive, receiving is re-armed only while the receiver still
                // exists. RefreshConnection sets it to null, which ends the chain.
                if (BroadCastReciever != null)
                {
                    try
                    {
                        BroadCastReciever.BeginReceive(new AsyncCallback(BroadCastReciverMethod), null);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
        }
        /// <summary>
        /// Main loop on BroadCastRecieverJava. Unlike RecieveAsync, each datagram is parsed on the
        /// loop's own thread before the next receive, so packets are handled one at a time in
        /// arrival order.
        /// </summary>
        private async void RecieveAsyncJava()
        {
            if (DateTime.Now < UAPDataTools.workingTime)
            {
                while (bContinueCapturing)
                {
                    try
                    {
                        // A fresh 1024-byte buffer per datagram means nothing being parsed can be
                        // overwritten by the next receive; a longer datagram is cut at 1024 bytes.
                        byte[] buffer = new byte[1024];
                        using (Java.Net.DatagramPacket packet =
                            new Java.Net.DatagramPacket(buffer, buffer.Length))
                        {

                            // When RefreshConnection closes this socket, the await throws. The
                            // catch swallows it, and the while test, already false by then, ends
                            // the loop.
                            await BroadCastRecieverJava.ReceiveAsync(packet);
                            IPEndPoint remoteep = null;
                            try
                            {
                                // A sender address that can't be parsed leaves remoteep null, and
                                // the packet is still parsed.
                                remoteep = new IPEndPoint(IPAddress.Parse(packet.Address.HostAddress), packet.Port);
                            }
                            catch (Exception ex)
                            {

                            }
                            // Only the received length is passed on, so zeros left in the buffer
                            // past packet.Length never reach decrypt.
                            ParseDataJavaBase(packet.GetData().Take(packet.Length).ToArray(), remoteep);
                            remoteep = null;
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// تحلیل بسته یوآپ دریافتی
        /// </summary>
        /// <param name="byteData">بسته یوآپ</param>
        /// <param name="ip">آدرس مجزا دستگاه</param>
        private void ParseDataJavaBase(byte[] byteData, IPEndPoint ip)
        {
            // Datagrams that arrive after workingTime are dropped here even if a receive loop is
            // still running.
            if (DateTime.Now < UAPDataTools.workingTime)
            {
                try
                {
                    // decrypt reverses the encrypt used by the send methods, and the plain bytes
                    // must be a BSON document of one UAPModel. Any failure in decrypting, reading
                    // or checking drops the datagram with no log.
                    using (var memoryStream = new MemoryStream(decrypt(byteData)))
                    using (var bsonReader = new Newtonsoft.Json.Bson.BsonReader(memoryStream))
                    {
                        var serializer = new JsonSerializer();
                        UAPModel obj = serializer.Deserialize<UAPModel>(bsonReader);
                        // src is turned back into its text form: reversing GetBytes undoes the
                        // reverse used when the address was built from bytes. For example, 258
                        // gives 00 00 00 00 00 00 01 02 again before ByteArrayToString.
                        string uni = UAPDataTools.ByteArrayToString(BitConverter.GetBytes(obj.src).Reverse().ToArray());
                        // Packets whose sender ID fails UniqueIDCRCChecker go no further.
                        if (UAPDataTools.UniqueIDCRCChecker(uni))
                        {
                            // Only typ 0 goes on; every model built by the send methods here has
                            // typ 0.
                            if (obj.typ == 0)
                            {
                                CheckRecievePacketsJava(obj, ip);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// تحلیل بسته های دریافتی
        /// </summary>
        /// <param name="uapgram">بسته خرده یوآپ جزء</param>
        /// <param name="ip">آدرس محتوا و ارسال کننده</param>
        private void CheckRecievePacketsJava(UAPModel uapgram, IPEndPoint ip)
        {
            byte[] uapmsg = uapgram.msg;
            try
            {
                // The reply's src is the device that the request was sent to, so intbyteDest lines
                // up with UAPDest in the answer key that the send methods register.
                byte[] intbyteDest = BitConverter.GetBytes(uapgram.src).Reverse().ToArray();
                byte[] intbyteSource = BitConverter.GetBytes(uapgram.dst).Reverse().ToArray();
                // CheckRecieveDataPacket splits msg into operation code and additional command; a
                // failed CRC drops the packet with no ack cleared and no event raised.
                UAPDataTools.Packet rcvPacket = UAPDataTools.CheckRecieveDataPacket(uapmsg);
                if (rcvPacket._crcChecked)
                {
                    // The sender's endpoint is recorded on its own thread for each packet that
                    // passes the CRC, duplicates included. SendCommand then uses IPTable for its
                    // first two tries to that device.
                    new Thread(() => { AddRemoteIPToTable(ip, uapgram); }).Start();
                    // Removing the key is what ends a send method's polling. Example: a request
                    // with opcode 4002 to device X waits on the key x + 4003, and a 4003 reply
                    // from X removes it here. For 7ff9 the first four characters of the additional
                    // command are appended, matching the key built when 7ff8 is sent.
                    if (rcvPacket._OperationCode == "7ff9")
                    {
                        recieveAck.Remove(UAPDataTools.ByteArrayToString(intbyteDest).ToLower() + rcvPacket._OperationCode.ToLower() + rcvPacket._AdditionalCommand.Substring(0, 4));
                    }
                    else
                        recieveAck.Remove(UAPDataTools.ByteArrayToString(intbyteDest).ToLower() + rcvPacket._OperationCode.ToLower());
                    // A packet whose seq, src and dst match one already seen is treated as a
                    // repeat, for example the same answer arriving by both local UDP and the cloud
                    // relay. The ack is still cleared above, but handlers do not run twice.
                    // Entries are never removed, so the search grows with every unique packet.
                    // The two copies come on two threads (UDP and relay): the look-up and the push
                    // are one step under the stack's lock, which StackClearance's clear takes too.
                    lock (RecievedObject)
                    {
                        if (RecievedObject.Where(e => (e.seq == uapgram.seq && e.src == uapgram.src && e.dst == uapgram.dst)).SingleOrDefault() != null)
                        {
                            return;
                        }
                        else RecievedObject.Push(uapgram);
                    }
                    // With FilterMyPacket set, only packets addressed to this client's uapsource
                    // or to broadCastAddr are routed, and MultiCastRecieveEvent is not raised.
                    if (FilterMyPacket)
                    {
                        if ((uapsource == uapgram.dst) || (uapgram.dst == broadCastAddr))
                        {
                            // Cases are reply codes; codes not listed fall through with nothing
                            // done. Events are invoked on the parsing thread, so handlers run off
                            // the UI thread.
                            switch (rcvPacket._OperationCode)
                            {
                                case "4003":
                                    DeviceDigitalOutputRelayOperatingEvent?.Invoke(this, new DigitalOutputRelayOperatingModeEvent(AnalyzeDigitalOutputRelayResponse(uapgram, rcvPacket)));
                                    break;
                                case "4001":
                                    DeviceActionButtonInterfaceEvent?.Invoke(this, new ActionButtonInterfaceModeEvent(AnalyzeActionButtonInterfaceResponse(uapgram, rcvPacket)));
                                    break;
                                case "0017":
                                    DeviceMemoryBackupRestoreEvent?.Invoke(this, new MemoryBackupRestoreEvent(AnalyzeMemoryBackupRestoreResponse(uapgram, rcvPacket)));
                                    break;
                                case "0015":
                                    DeviceOtherProtocolSettingEvent?.Invoke(this, new OtherProtocolSettingEvent(AnalyzeOtherProtocolSettingResponse(uapgram, rcvPacket)));
                                    break;
                                case "0013":
                                    DeviceNetworkSettingResponseEvent?.Invoke(this, new NetworkSettingEvent(AnalyzeNetworkSettingResponse(uapgram, rcvPacket)));
                                    break;
                                case "0011":
                                    // 0011 has a case only in this filtered switch; without
                                    // filtering, a 0011 reply raises no DeviceSerialMakeEvent.
                                    DeviceSerialMakeEvent?.Invoke(this, new DeviceSerialMakeEvent(AnalyzeCRCErrorMaker(uapgram, rcvPacket)));
                                    break;
                                case "000f":
                                    SearchOnlineEvent?.Invoke(this, new SearchOnlineDeviceEvent(AnalyzeSearchOnlineResponse(uapgram, rcvPacket)));
                                    break;
                                case "000d":
                                    UpdateErrorEvent?.Invoke(this, new DeviceUpdateEventError(AnalyzeUpdateErrorEvent(uapgram, rcvPacket)));
                                    break;
                                case "000a":
                                    ConnectionEvent?.Invoke(this, new WiFiConnectionStatusEvent(AnalyzeWifiConnectionStatus(uapgram, rcvPacket)));
                                    break;
                                case "7ff9":
                                    AnalyzeSwitchStatusV2(uapgram, rcvPacket);
                                    break;
                                case "bff5":
                                    AnalyzeSwitchStatusV3(uapgram, rcvPacket);
                                    break;
                                case "bff7":
                                    AnalyzeUniversalOperatingStatus(uapgram, rcvPacket);
                                    break;
                                case "4005":
                                    DeviceCurtainMotorEvent?.Invoke(this, new CurtainMotorOperatingModeEvent(AnalyzeCurtainMotorResponse(uapgram, rcvPacket)));
                                    break;
                                case "4007":
                                    AnalyzeThermostatResponse(uapgram, rcvPacket);
                                    break;
                                case "4009":
                                    AnalyzeIRResponse(uapgram, rcvPacket);
                                    break;
                                case "400d":
                                    AnalyzeSceneManagementResponse(uapgram, rcvPacket);
                                    break;
                                case "bffb":
                                    InvokeDataPointReader(uapgram, rcvPacket);
                                    break;
                                case "4011":
                                    AnalyzeRGBResponse(uapgram, rcvPacket);
                                    break;
                                case "4013":
                                    AnalyzeAccessControlResponse(uapgram, rcvPacket);
                                    break;
                                case "4101":
                                    Console.WriteLine("RESPONSE ARRIVED!!!");
                                    AnalyzeTouchPanelResponse(uapgram, rcvPacket);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Without filtering, packets are routed whatever their dst, so replies
                        // meant for other clients on the network also reach these handlers.
                        switch (rcvPacket._OperationCode)
                        {
                            case "4003":
                                DeviceDigitalOutputRelayOperatingEvent?.Invoke(this, new DigitalOutputRelayOperatingModeEvent(AnalyzeDigitalOutputRelayResponse(uapgram, rcvPacket)));
                                break;
                            case "4001":
                                DeviceActionButtonInterfaceEvent?.Invoke(this, new ActionButtonInterfaceModeEvent(AnalyzeActionButtonInterfaceResponse(uapgram, rcvPacket)));
                                break;
                            case "0017":
                                DeviceMemoryBackupRestoreEvent?.Invoke(this, new MemoryBackupRestoreEvent(AnalyzeMemoryBackupRestoreResponse(uapgram, rcvPacket)));
                                break;
                            case "0015":
                                DeviceOtherProtocolSettingEvent?.Invoke(this, new OtherProtocolSettingEvent(AnalyzeOtherProtocolSettingResponse(uapgram, rcvPacket)));
                                break;
                            case "0013":
                                DeviceNetworkSettingResponseEvent?.Invoke(this, new NetworkSettingEvent(AnalyzeNetworkSettingResponse(uapgram, rcvPacket)));
                                break;
                            case "000f":
                                SearchOnlineEvent?.Invoke(this, new SearchOnlineDeviceEvent(AnalyzeSearchOnlineResponse(uapgram, rcvPacket)));
                                break;
                            case "000d":
                                UpdateErrorEvent?.Invoke(this, new DeviceUpdateEventError(AnalyzeUpdateErrorEvent(uapgram, rcvPacket)));
                                break;
                            case "000a":
                                ConnectionEvent?.Invoke(this, new WiFiConnectionStatusEvent(AnalyzeWifiConnectionStatus(uapgram, rcvPacket)));
                                break;
                            case "7ff9":
                                AnalyzeSwitchStatusV2(uapgram, rcvPacket);
                                break;
                            case "bff5":
                                AnalyzeSwitchStatusV3(uapgram, rcvPacket);
                                break;
                            case "bff7":
                                AnalyzeUniversalOperatingStatus(uapgram, rcvPacket);
                                break;
                            case "4005":
                                DeviceCurtainMotorEvent?.Invoke(this, new CurtainMotorOperatingModeEvent(AnalyzeCurtainMotorResponse(uapgram, rcvPacket)));
                                break;
                            case "4007":
                                AnalyzeThermostatResponse(uapgram, rcvPacket);
                                break;
                            case "4009":
                                AnalyzeIRResponse(uapgram, rcvPacket);
                                break;
                            case "400d":
                                AnalyzeSceneManagementResponse(uapgram, rcvPacket);
                                break;
                            case "bffb":
                                InvokeDataPointReader(uapgram, rcvPacket);
                                break;
                            case "4011":
                                AnalyzeRGBResponse(uapgram, rcvPacket);
                                break;
                            case "4013":
                                AnalyzeAccessControlResponse(uapgram, rcvPacket);
                                break;
                            case "4101":
                                Console.WriteLine("RESPONSE ARRIVED!!!");
                                AnalyzeTouchPanelResponse(uapgram, rcvPacket);
                                break;
                        }
                        // Raised for each packet that gets past the duplicate check in this mode,
                        // after its opcode handler, whether or not the opcode matched a case.
                        MultiCastRecieveEvent?.Invoke(this, new MultiCastEvent(uapgram));
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// واژگونی یک متن
        /// </summary>
        /// <param name="s">متن ورودی</param>
        /// <returns>متن واژگون</returns>
        private string ReverseString(string s)
        {
            // Reverses the UTF-16 code units, so "abc" gives "cba".
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// تازه سازی ارتباط با مدول فلش
        /// </summary>
        public void RefreshConnection()
        {
            // Tears down the receive sockets and, after a pause, rebinds port 9091 and starts a
            // new receive loop; this does nothing past workingTime or when GenerateIP fails.
            if (DateTime.Now < UAPDataTools.workingTime)
            {
                string networkInterface = GenerateIP();
                if(networkInterface!=null)
                {
                    try
                    {
                        // Clearing the flag first lets the receive loop end by its while test once
                        // its socket is closed below.
                        bContinueCapturing = false;
                        if (RecieveThread != null)
                        {
                            RecieveThread.Abort();
                            RecieveThread = null;
                        }
                        try
                        {
                            // These steps share one try, so if one throws, the rest of this block,
                            // including closing BroadCastReciever and leaving the multicast group,
                            // is skipped.
                            BroadCastRecieverJava.Disconnect();
                            BroadCastRecieverJava.Close();
                            BroadCastRecieverJava.Dispose();
                            BroadCastReciever.Close();
                            // Setting BroadCastReciever to null stops BroadCastReciverMethod from
                            // arming another receive.
                            BroadCastReciever = null;
                            MultiCastRecieveSocket.LeaveGroup(Java.Net.InetAddress.GetByName("224.0.23.12"));
                        }
                        catch (Exception e)
                        {

                        }
                        // Each later step on MultiCastRecieveSocket has its own try, so a failure
                        // in one does not stop the next.
                        try
                        {
                            MultiCastRecieveSocket.UnregisterFromRuntime();
                            MultiCastRecieveSocket.Disconnect();
                        }
                        catch (Exception ex)
                        {

                        }
                        try
                        {
                            MultiCastRecieveSocket.Close();
                        }
                        catch (Exception ex)
                        {

                        }
                        try
                        {
                            MultiCastRecieveSocket.Dispose();
                        }
                        catch (Exception ex)
                        {

                        }
                        // This blocks the calling thread for five seconds between closing and
                        // rebinding port 9091.
                        Thread.Sleep(5000);
                        bContinueCapturing = true;
                        // Only the broadcast socket and its loop are rebuilt here;
                        // BroadCastReciever and the multicast socket are not reopened.
                        BroadCastRecieverJava = new Java.Net.DatagramSocket(9091);
                        BroadCastRecieverJava.Broadcast = true;
                        RecieveThread = new Thread(() => { RecieveAsyncJava(); });
                        RecieveThread.Start();
                    }
                    catch (Exception ex)
                    {
                        // A failed bind leaves capture off until the next refresh.
                        bContinueCapturing = false;
                        Android.Util.Log.Debug("RalroNia", "Probelm opening port");
                    }
                }
            }
        }
        /// <summary>
        /// .بارگزاری مجدد یوآپ کلاینت جهت رفع مشکلات ارتباطی پیش آمده
        /// </summary>
        /// <param name="cellphone">شماره تلفن ثبت نام شده</param>
        public void ResumeUAPClient(string cellphone)
        {
            // Initilize runs on the caller's thread before the sync starts.
            Initilize();
            // The sync runs on a new thread so the caller is not blocked. The async lambda hands
            // back control at its first await, so the rethrow in the catch never reaches the
            // caller of this method.
            new Thread(async () =>
            {
                try
                {
                    await APIClient.Instance.SyncUAPCodeRequest(cellphone);
                }
                catch (Exception ex)
                {
                    throw;
                }
            }).Start();
        }
        #endregion
        /// <summary>
        /// اختصاصی سازی درگاه شبکه
        /// </summary>
        private void InitilizeSendingPacket()
        {
            // Sets up the shared send client and target endpoints that the send methods use;
            // nothing is set past workingTime.
            if (DateTime.Now < UAPDataTools.workingTime)
            {
                // EnableBroadcast is required for sends to the broadcast address in netwrokModule
                // to be allowed.
                UdpSendClient = new UdpClient { EnableBroadcast = true };
                netwrokModule = new IPEndPoint(Environment.GetEnvironmentVariable("RALRONIA_UAP_BROADCAST") is string broadcast ? IPAddress.Parse(broadcast) : IPAddress.Broadcast, 9091);
                // The access-point endpoint takes its address from RALRONIA_UAP_AP, or the
                // built-in default when the variable is unset.
                netwrokModuleAP = new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("RALRONIA_UAP_AP") ?? "192.168.10.1"), 9091);
            }
        }
        /// <summary>
        /// ارسال دستور به دستگاه
        /// </summary>
        /// <param name="DataPacket">بسته داده یوآپ ساختاری</param>
        /// <param name="UAPDest">آدرس دستگاه مقصد</param>
        /// <param name="RetrySending">وضعیت تلاش برای ارسال مجدد در صورت عدم دریافت پاسخ</param>
        /// <returns>ارسال با موفقیت صورت پذیرفت</returns>
        private int SendCommand(UAPDataTools.Packet DataPacket, string UAPDest, bool RetrySending)
        {
            // The envelope carries the PacketMaker bytes in msg, this client in src and UAPDest as
            // a big-endian Int64 in dst, with seq and typ 0. UAPDest must give at least eight
            // bytes: the ToInt64 below sits outside any try, so a short value throws to the
            // caller.
            byte[] UAPArraySource = UAPDataTools.PacketMaker(DataPacket);
            UAPModel uapAnswer = new UAPModel();
            uapAnswer.src = uapsource;
            uapAnswer.dst = BitConverter.ToInt64(UAPDataTools.StringToByteArray(UAPDest).Reverse().ToArray(), 0);
            uapAnswer.nop = 1;
            uapAnswer.seq = 0;
            uapAnswer.typ = 0;
            uapAnswer.ver = "1.0";
            uapAnswer.msg = UAPArraySource;
            // The BsonWriter is disposed before memoryStream.ToArray is read, so the BSON document
            // is complete; the stream itself stays open for the retries.
            using (var memoryStream = new MemoryStream())
            {
                using (var bsonWriter = new Newtonsoft.Json.Bson.BsonWriter(memoryStream))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(bsonWriter, uapAnswer);
                }
                if (RetrySending)
                {
                    try
                    {
                        // The answer key is destination plus reply opcode, and the reply opcode is
                        // the request opcode plus one in four hex digits. Example: 4002 gives
                        // 16386 + 1 = 16387, which is 4003.
                        string answerPattern = "";
                        if (DataPacket._OperationCode == "7ff8")
                        {
                            int OPcodeAnalyzerValue = Convert.ToInt32(DataPacket._OperationCode, 16);
                            OPcodeAnalyzerValue++;
                            string OpCode = OPcodeAnalyzerValue.ToString("X4");
                            // For 7ff8 the first four characters of the additional command are
                            // added, so several 7ff8 requests to one device get different keys. A
                            // shorter additional command throws before Add, and the method returns
                            // 0 without sending.
                            recieveAck.Add(UAPDest.ToLower() + OpCode.ToLower() + DataPacket._AdditionalCommand.Substring(0, 4).ToLower());
                            answerPattern = UAPDest.ToLower() + OpCode.ToLower() + DataPacket._AdditionalCommand.Substring(0, 4).ToLower();
                        }
                        else
                        {
                            int OPcodeAnalyzerValue = Convert.ToInt32(DataPacket._OperationCode, 16);
                            OPcodeAnalyzerValue++;
                            string OpCode = OPcodeAnalyzerValue.ToString("X4");
                            recieveAck.Add(UAPDest.ToLower() + OpCode.ToLower());
                            answerPattern = UAPDest.ToLower() + OpCode.ToLower();
                        }
                        // Up to ten rounds, each of one send and then up to ten polls 25 ms apart.
                        // An unanswered command gives up after roughly 2.5 s plus sending time.
                        for (int i = 0; i < 10; i++)
                        {
                            if (i > 9)
                                break;
                            // The same BSON bytes are encrypted again each round.
                            byte[] encrypPacket = encrypt(memoryStream.ToArray());
                            IPEndPoint udpAddr;
                            // The first two rounds go straight to the device's last-seen endpoint
                            // when IPTable has one; later rounds, and devices not in the table, go
                            // to the broadcast endpoint.
                            if (i <= 1 && IPTable.TryGetValue(uapAnswer.dst, out udpAddr))
                            {
                                // The send runs on a new thread and its task is not awaited, so a
                                // failed send does not reach this method.
                                new Thread(() => { UdpSendClient.SendAsync(encrypPacket, encrypPacket.Length, udpAddr); }).Start();
                            }
                            else
                            {
                                new Thread(() => { UdpSendClient.SendAsync(encrypPacket, encrypPacket.Length, netwrokModule); }).Start();
                            }
                            // The cloud relay gets the packet on rounds 0 and 5 only, two copies
                            // in all.
                            if (i == 0 || i == 5)
                                SendCloudCommand(UAPDest, encrypPacket);
                            for (int ii = 0; ii < 10; ii++)
                            {
                                // The key being gone means CheckRecievePacketsJava has handled the
                                // reply, and 1 reports success.
                                if (recieveAck.Find(Answers=>Answers==answerPattern) == null)
                                {
                                    UAPArraySource = null;
                                    memoryStream.Dispose();
                                    return 1;
                                }
                                Thread.Sleep(25);
                            }
                        }
                        // After ten rounds the key is removed so a late reply finds nothing to
                        // clear, and 0 reports no answer.
                        recieveAck.Remove(answerPattern);
                        return 0;
                    }
                    catch (Exception ex)
                    {
                        // Any failure while registering or sending ends with 0; a key that was
                        // already added stays in recieveAck.
                        UAPArraySource = null;
                        memoryStream.Dispose();
                        return 0;
                    }
                }
                else
                {
                    try
                    {
                        // Without retry, the packet goes once to the broadcast endpoint and once
                        // to the cloud. No key is registered, so 1 means only that sending was
                        // started.
                        byte[] encrypPacket = encrypt(memoryStream.ToArray());
                        new Thread(() => { UdpSendClient.SendAsync(encrypPacket, encrypPacket.Length, netwrokModule); }).Start();
                        SendCloudCommand(UAPDest, encrypPacket);
                        return 1;
                    }
                    catch (Exception ex)
                    {
                        UAPArraySource = null;
                        memoryStream.Dispose();
                    }
                }
                UAPArraySource = null;
                memoryStream.Dispose();
            }
            // This point is reached only when the one-shot send threw.
            return 0;
        }
        /// <summary>
        /// Send Command With More Wait Section, usefull for Data point Command
        /// </summary>
        /// <param name="DataPacket"></param>
        /// <param name="UAPDest"></param>
        /// <param name="RetrySending"></param>
        /// <param name="wait"></param>
        /// <returns></returns>
        private int SendCommandWithMoreWait(UAPDataTools.Packet DataPacket, string UAPDest, bool RetrySending, int wait)
        {
            // Builds the same envelope and answer key as SendCommand and has the same return
            // values. It differs in polling every wait milliseconds and in never using IPTable.
            byte[] UAPArraySource = UAPDataTools.PacketMaker(DataPacket);
            UAPModel uapAnswer = new UAPModel();
            uapAnswer.src = uapsource;
            uapAnswer.dst = BitConverter.ToInt64(UAPDataTools.StringToByteArray(UAPDest).Reverse().ToArray(), 0);
            uapAnswer.nop = 1;
            uapAnswer.seq = 0;
            uapAnswer.typ = 0;
            uapAnswer.ver = "1.0";
            uapAnswer.msg = UAPArraySource;
            using (var memoryStream = new MemoryStream())
            {
                using (var bsonWriter = new Newtonsoft.Json.Bson.BsonWriter(memoryStream))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(bsonWriter, uapAnswer);
                }
                if (RetrySending)
                {
                    try
                    {
                        string answerPattern = "";
                        if (DataPacket._OperationCode == "7ff8")
                        {
                            int OPcodeAnalyzerValue = Convert.ToInt32(DataPacket._OperationCode, 16);
                            OPcodeAnalyzerValue++;
                            string OpCode = OPcodeAnalyzerValue.ToString("X4");
                            // As in SendCommand, an additional command shorter than four
                            // characters throws here, and the method returns 0 before anything is
                            // sent.
                            recieveAck.Add(UAPDest.ToLower() + OpCode.ToLower() + DataPacket._AdditionalCommand.Substring(0, 4).ToLower());
                            answerPattern = UAPDest.ToLower() + OpCode.ToLower() + DataPacket._AdditionalCommand.Substring(0, 4).ToLower();
                        }
                        else
                        {
                            int OPcodeAnalyzerValue = Convert.ToInt32(DataPacket._OperationCode, 16);
                            OPcodeAnalyzerValue++;

                            string OpCode = OPcodeAnalyzerValue.ToString("X4");
                            recieveAck.Add(UAPDest.ToLower() + OpCode.ToLower());
                            answerPattern = UAPDest.ToLower() + OpCode.ToLower();
                        }
                        // Each round polls ten times, so the total wait is about 100 × wait ms;
                        // wait = 100 gives about ten seconds before 0 is returned.
                        for (int i = 0; i < 10; i++)
                        {
                            if (i > 9)
                                break;
                            byte[] encrypPacket = encrypt(memoryStream.ToArray());
                            // Every round goes to the broadcast endpoint, whatever IPTable holds
                            // for the device.
                            new Thread(() => { UdpSendClient.SendAsync(encrypPacket, encrypPacket.Length, netwrokModule); }).Start();
                            // The cloud copies go on rounds 0 and 5, as in SendCommand.
                            if (i == 0 || i == 5)
                                SendCloudCommand(UAPDest, encrypPacket);
                            for (int ii = 0; ii < 10; ii++)
                            {
                                if (recieveAck.Find(Answers=>Answers== answerPattern) == null)
                                {
                                    UAPArraySource = null;
                                    memoryStream.Dispose();
                                    return 1;
                                }
                                // A wait of zero makes the polls back to back, so the method
                                // returns 0 almost at once if no reply has cleared the key.
                                Thread.Sleep(wait);
                            }
                        }
                        recieveAck.Remove(answerPattern);
                        return 0;
                    }
                    catch (Exception ex)
                    {
                        UAPArraySource = null;
                        memoryStream.Dispose();
                        return 0;
                    }
                }
                else
                {
                    try
                    {
                        // The one-shot path matches SendCommand's: broadcast plus cloud, no key,
                        // and 1 once sending has started.
                        byte[] encrypPacket = encrypt(memoryStream.ToArray());
                        new Thread(() => { UdpSendClient.SendAsync(encrypPacket, encrypPacket.Length, netwrokModule); }).Start();
                        SendCloudCommand(UAPDest, encrypPacket);
                        return 1;
                    }
                    catch (Exception ex)
                    {
                        UAPArraySource = null;
                        memoryStream.Dispose();
                    }
                }
                UAPArraySource = null;
                memoryStream.Dispose();
            }
            return 0;
        }
        /// <summary>
        /// Send Command With More Wait Section, usefull for Data point Command, Use local UDP first
        /// </summary>
        /// <param name="DataPacket"></param>
        /// <param name="UAPDest"></param>
        /// <param name="RetrySending"></param>
        /// <param name="wait"></param>
        /// <returns></returns>
        private int SendCommandWithMoreWaitFirstLocal(UAPDataTools.Packet DataPacket, string UAPDest, bool RetrySending, int wait)
        {
            // Like SendCommandWithMoreWait, but the cloud is left out of the first round, so the
            // local network has about 10 × wait ms alone before the relay is used.
            byte[] UAPArraySource = UAPDataTools.PacketMaker(DataPacket);
            UAPModel uapAnswer = new UAPModel();
            uapAnswer.src = uapsource;
            uapAnswer.dst = BitConverter.ToInt64(UAPDataTools.StringToByteArray(UAPDest).Reverse().ToArray(), 0);
            uapAnswer.nop = 1;
            uapAnswer.seq = 0;
            uapAnswer.typ = 0;
            uapAnswer.ver = "1.0";
            uapAnswer.msg = UAPArraySource;
            using (var memoryStream = new MemoryStream())
            {
                using (var bsonWriter = new Newtonsoft.Json.Bson.BsonWriter(memoryStream))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(bsonWriter, uapAnswer);
                }
                if (RetrySending)
                {
                    try
                    {
                        string answerPattern = "";
                        if (DataPacket._OperationCode == "7ff8")
                        {
                            int OPcodeAnalyzerValue = Convert.ToInt32(DataPacket._OperationCode, 16);
                            OPcodeAnalyzerValue++;
                            string OpCode = OPcodeAnalyzerValue.ToString("X4");
                            recieveAck.Add(UAPDest.ToLower() + OpCode.ToLower() + DataPacket._AdditionalCommand.Substring(0, 4).ToLower());
                            answerPattern = UAPDest.ToLower() + OpCode.ToLower() + DataPacket._AdditionalCommand.Substring(0, 4).ToLower();
                        }
                        else
                        {
                            int OPcodeAnalyzerValue = Convert.ToInt32(DataPacket._OperationCode, 16);
                            OPcodeAnalyzerValue++;

                            string OpCode = OPcodeAnalyzerValue.ToString("X4");
                            recieveAck.Add(UAPDest.ToLower() + OpCode.ToLower());
                            answerPattern = UAPDest.ToLower() + OpCode.ToLower();
                        }
                        for (int i = 0; i < 10; i++)
                        {
                            if (i > 9)
                                break;
                            byte[] encrypPacket = encrypt(memoryStream.ToArray());
                            new Thread(() => { UdpSendClient.SendAsync(encrypPacket, encrypPacket.Length, netwrokModule); }).Start();
                            // The cloud copies go on rounds 1 and 6 instead of 0 and 5; a reply in
                            // round 0 returns before the cloud is ever used.
                            if (i == 1 || i == 6)
                                SendCloudCommand(UAPDest, encrypPacket);
                            for (int ii = 0; ii < 10; ii++)
                            {
                                if (recieveAck.Find(Answers=>Answers==answerPattern) == null)
                                {
                                    UAPArraySource = null;
                                    memoryStream.Dispose();
                                    return 1;
                                }
                                // With wait = 50, round 0 lasts about 500 ms before the first
                                // cloud copy goes out.
                                Thread.Sleep(wait);
                            }
                        }
                        recieveAck.Remove(answerPattern);
                        return 0;
                    }
                    catch (Exception ex)
                    {
                        UAPArraySource = null;
                        memoryStream.Dispose();
                        return 0;
                    }
                }
                else
                {
                    try
                    {
                        byte[] encrypPacket = encrypt(memoryStream.ToArray());
                        // Without retry, the cloud still gets its copy at once, so "local first"
                        // applies only when RetrySending is true.
                        new Thread(() => { UdpSendClient.SendAsync(encrypPacket, encrypPacket.Length, netwrokModule); }).Start();
                        SendCloudCommand(UAPDest, encrypPacket);
                        return 1;
                    }
                    catch (Exception ex)
                    {
                        UAPArraySource = null;
                        memoryStream.Dispose();
                    }
                }
                UAPArraySource = null;
                memoryStream.Dispose();
            }
            return 0;
        }
    }
}
