// The device stand-in: the running devices — their LAN and hotspot UDP sockets, ESP-Touch listener and relay links.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NetMQ;
using NetMQ.Sockets;

namespace UapDevice
{
    /// <summary>Where the devices are: their LAN address (UDP 9091, ESP-Touch on 7001), the address of a pairing device's
    /// hotspot (UDP 9091), the phone's address (none: where its datagrams come from; on loopback they all come from
    /// 127.0.0.1 whatever address the phone listens on), the cloud relay (none: no cloud), the Wi-Fi networks there are,
    /// and the devices.</summary>
    public sealed class Setup
    {
        public string Lan = "127.0.0.2";
        public string Hotspot = "127.0.0.3";
        public string Phone;
        public string Relay;
        public List<Network> Networks = new List<Network>();
        public List<DeviceSpec> Devices = new List<DeviceSpec>();
    }

    /// <summary>
    /// One or more UAP devices. A device on Wi-Fi answers on the LAN address and through the relay; one waiting to be paired
    /// answers on its hotspot address and listens for ESP-Touch. Each answer is computed from the device's state.
    /// </summary>
    public sealed partial class Devices : IDisposable
    {
        public const int UapPort = 9091, EsptouchPort = 7001;

        enum Path { Lan, Hotspot, Relay }

        sealed class Link
        {
            public DealerSocket Dealer;
            public DateTime LastEcho = DateTime.MinValue;
        }

        readonly object gate = new object();
        readonly Setup setup;
        readonly List<Device> devices = new List<Device>();
        readonly Dictionary<Device, Link> links = new Dictionary<Device, Link>();
        readonly Dictionary<Device, int> seqs = new Dictionary<Device, int>();
        /// <summary>Devices greeting a phone, and devices fetching firmware: a copy of the request that started either (the app
        /// sends each by UDP and through the relay) starts nothing more.</summary>
        readonly HashSet<Device> greeting = new HashSet<Device>(), updating = new HashSet<Device>();
        readonly List<string> printed = new List<string>();
        /// <summary>The last Wi-Fi a device could not join, so repeated ESP-Touch datagrams are refused quietly.</summary>
        readonly Dictionary<Device, string> refused = new Dictionary<Device, string>();
        readonly CancellationTokenSource stop = new CancellationTokenSource();
        readonly IPAddress lan, hotspot;
        UdpClient lanSocket, hotspotSocket, esptouchSocket;
        NetMQPoller poller;
        /// <summary>Devices made in this process without a uid: their number makes theirs.</summary>
        static int made;

        Devices(Setup setup)
        {
            this.setup = setup;
            lan = IPAddress.Parse(setup.Lan);
            hotspot = string.IsNullOrEmpty(setup.Hotspot) ? null : IPAddress.Parse(setup.Hotspot);
            foreach (var address in new[] { lan, hotspot }.Where(a => a != null))
            {
                if (!IPAddress.IsLoopback(address))
                    throw new ArgumentException("The device stand-in stays on loopback, not " + address);
            }
        }

        /// <summary>Where lines go besides Printed; the console by default, null for none.</summary>
        public Action<string> Output { get; set; } = Console.WriteLine;

        public IReadOnlyList<string> Printed
        {
            get
            {
                lock (printed)
                {
                    return printed.ToList();
                }
            }
        }

        public IReadOnlyList<Device> All
        {
            get
            {
                lock (gate)
                {
                    return devices.ToList();
                }
            }
        }

        /// <summary>A device by uid (any case) or by its number in All.</summary>
        public Device this[string uidOrNumber] => All.FirstOrDefault(d => d.Uid.Equals(uidOrNumber, StringComparison.OrdinalIgnoreCase))
            ?? (int.TryParse(uidOrNumber, out int n) && n >= 0 && n < All.Count ? All[n] : null);

        public static Devices Start(Setup setup, Action<string> output = null)
        {
            var running = new Devices(setup);
            if (output != null)
                running.Output = output;
            running.Open();
            foreach (var spec in setup.Devices)
                running.Add(spec);
            return running;
        }

        void Open()
        {
            lanSocket = Bind(lan, UapPort);
            esptouchSocket = Bind(lan, EsptouchPort);
            Receive(lanSocket, Path.Lan);
            Receive(esptouchSocket, null);
            if (hotspot != null && !hotspot.Equals(lan))
            {
                hotspotSocket = Bind(hotspot, UapPort);
                Receive(hotspotSocket, Path.Hotspot);
            }
            if (!string.IsNullOrEmpty(setup.Relay))
            {
                new Thread(RelayLoop) { IsBackground = true }.Start();
                new Thread(HeartBeats) { IsBackground = true }.Start();
            }
        }

        static UdpClient Bind(IPAddress address, int port)
        {
            var socket = new UdpClient(AddressFamily.InterNetwork);
            socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Client.Bind(new IPEndPoint(address, port));
            return socket;
        }

        public Device Add(DeviceSpec spec)
        {
            Device device;
            lock (gate)
            {
                string uid = spec.Uid?.Length == 12 ? Wire.Serial(spec.Uid) : spec.Uid?.ToUpperInvariant() ?? Wire.Serial("DE" + (Environment.ProcessId & 0xffff).ToString("X4") + Interlocked.Increment(ref made).ToString("X6"));
                if (!Wire.IsSerial(uid))
                    throw new ArgumentException(uid + " is not a UAP serial (16 hex digits whose last four check the rest)");
                if (devices.Any(d => d.Uid == uid))
                    throw new ArgumentException("there is already a device " + uid);
                device = new Device(spec, uid);
                devices.Add(device);
                seqs[device] = 1;
                if (spec.Wifi != null)
                {
                    var network = Find(spec.Wifi) ?? throw new ArgumentException("no Wi-Fi network " + spec.Wifi);
                    device.Ssid = network.Ssid;
                    device.Password = network.Password;
                    device.Bssid = network.Bssid;
                    device.Greeted = true;
                }
            }
            Connect(device);
            Print("device " + device);
            return device;
        }

        // ---- the user's hand on a device ----

        /// <summary>Holding its button (5 s, or 10 s for its hotspot): it forgets its Wi-Fi and Y-way and waits to be paired again.</summary>
        public void Reset(Device device, bool hotspot = false)
        {
            lock (gate)
            {
                device.Hotspot = hotspot;
                device.Ssid = device.Password = device.Bssid = null;
                device.Greeted = false;
                device.YwaveEnabled = false;
                Array.Clear(device.Channels, 0, device.Channels.Length);
            }
            Print(device.Uid + " reset: " + device);
        }

        public void Power(Device device, bool on)
        {
            lock (gate)
            {
                device.Powered = on;
            }
            Print(device.Uid + (on ? " switched on" : " switched off"));
            if (on)
                OnPoller(() => HeartBeat(device));
        }

        // ---- networks ----

        /// <summary>The network with that name: a Wi-Fi of the setup, or the Y-way of a device that is on and has it enabled.</summary>
        Network Find(string ssid, int depth = 0)
        {
            var network = setup.Networks.FirstOrDefault(n => n.Ssid == ssid);
            if (network != null || depth > 4)
                return network;
            var host = devices.FirstOrDefault(d => d.YwaveEnabled && d.YwaveSsid == ssid && Online(d, depth + 1));
            return host == null ? null : new Network { Ssid = host.YwaveSsid, Password = host.YwavePassword, Bssid = host.AccessPointBssid };
        }

        /// <summary>On the LAN: switched on, joined to a network that is there.</summary>
        bool Online(Device d, int depth = 0) => d.Powered && d.Ssid != null && Find(d.Ssid, depth) != null;

        /// <summary>Tries to join the network with that password; on success it greets the phone until the phone answers.</summary>
        bool Join(Device d, string ssid, string password, IPAddress phone)
        {
            Network network;
            lock (gate)
            {
                network = Find(ssid);
                if (network == null || network.Password != password)
                {
                    if (!refused.TryGetValue(d, out string last) || last != ssid + "\n" + password)
                        Print(d.Uid + " could not join " + ssid + (network == null ? ": no such network" : ": wrong password"));
                    refused[d] = ssid + "\n" + password;
                    return false;
                }
                refused.Remove(d);
                d.Ssid = network.Ssid;
                d.Password = network.Password;
                d.Bssid = network.Bssid;
                d.Greeted = false;
            }
            lock (gate)
            {
                if (!greeting.Add(d))
                    return true;
            }
            Print(d.Uid + " joined " + ssid + "; greeting " + phone);
            OnPoller(() => HeartBeat(d));
            new Thread(() => Greet(d, phone)) { IsBackground = true }.Start();
            return true;
        }

        /// <summary>A newly joined device says it is there (000a, mode 00, to all) at the phone once a second until
        /// the phone answers (000b) or 100 s have passed.</summary>
        void Greet(Device d, IPAddress phone)
        {
            for (int i = 0; i < 100 && !stop.IsCancellationRequested; i++)
            {
                lock (gate)
                {
                    if (d.Greeted || !Online(d))
                        break;
                }
                Send(lanSocket, Next(d, Wire.Broadcast, "000a", "00" + Identity(d, Path.Lan)), new IPEndPoint(phone, UapPort));
                Thread.Sleep(1000);
            }
            lock (gate)
                greeting.Remove(d);
        }

        // ---- receiving ----

        void Receive(UdpClient socket, Path? path)
        {
            Task.Run(async () =>
            {
                while (!stop.IsCancellationRequested)
                {
                    UdpReceiveResult datagram;
                    try
                    {
                        datagram = await socket.ReceiveAsync(stop.Token);
                    }
                    catch (Exception)
                    {
                        if (stop.IsCancellationRequested)
                            return;
                        continue;
                    }
                    try
                    {
                        var phone = setup.Phone != null ? IPAddress.Parse(setup.Phone) : datagram.RemoteEndPoint.Address;
                        if (path != null)
                            LastPhone = phone;
                        if (path == null)
                            Esptouch(datagram.Buffer, datagram.RemoteEndPoint);
                        else
                            Handle(datagram.Buffer, path.Value, null, reply => Send(socket, reply, new IPEndPoint(phone, UapPort)));
                    }
                    catch (Exception e)
                    {
                        Print("error: " + e.Message);
                    }
                }
            });
        }

        /// <summary>ESP-Touch's stand-in datagram (the Wi-Fi's name, access point and password as JSON): each device waiting to
        /// be paired joins it if it can, and answers as an ESP-Touch device does: one byte of the name and password lengths,
        /// its MAC, its IP.</summary>
        void Esptouch(byte[] datagram, IPEndPoint phone)
        {
            var wifi = Newtonsoft.Json.Linq.JObject.Parse(Encoding.UTF8.GetString(datagram));
            string ssid = (string)wifi["ssid"], password = (string)wifi["password"] ?? "";
            foreach (var d in All.Where(d => d.Pairing && !d.Hotspot))
            {
                if (Join(d, ssid, password, setup.Phone != null ? IPAddress.Parse(setup.Phone) : phone.Address))
                {
                    var answer = new List<byte> { (byte)(Encoding.UTF8.GetByteCount(ssid) + Encoding.UTF8.GetByteCount(password)) };
                    answer.AddRange(MelsaLix.UAPDataTools.StringToByteArray(d.Mac));
                    answer.AddRange(lan.GetAddressBytes());
                    esptouchSocket.Send(answer.ToArray(), answer.Count, phone);
                }
            }
        }

        /// <summary>A packet reached the devices by a path (on the relay, the one device whose link it came by).</summary>
        void Handle(byte[] datagram, Path path, Device only, Action<byte[]> reply)
        {
            var message = Wire.Read(datagram);
            if (message == null)
                return;
            long dst = message.Envelope.dst;
            foreach (var d in only != null ? new[] { only } : All.ToArray())
            {
                if (dst != d.Address && dst != Wire.Broadcast)
                    continue;
                bool reachable;
                lock (gate)
                {
                    reachable = path == Path.Hotspot ? d.Pairing && d.Hotspot : Online(d);
                }
                if (!reachable)
                    continue;
                foreach (var answer in dst == d.Address ? SceneAnswers(d, message, datagram, path, reply) : Answer(d, message, path, reply))
                    reply(answer);
            }
        }

        /// <summary>The device's answers to one request (each also its ack: opcode + 1), with the state change it makes.</summary>
        IEnumerable<byte[]> Answer(Device d, Wire.Message m, Path path, Action<byte[]> send)
        {
            long to = m.Envelope.src;
            string p = m.Payload;
            switch (m.OpCode)
            {
                case "000e":
                    yield return Next(d, to, "000f", Identity(d, path) + Quality(d));
                    break;
                case "000b":
                    lock (gate)
                        d.Greeted = true;
                    Print(d.Uid + " greeting answered by " + Wire.Code(to));
                    break;
                case "000a" when p.StartsWith("03"):
                    yield return Next(d, to, "000b", "03f8");
                    Reset(d);
                    break;
                case "0012" when p == "0000":
                    yield return Next(d, to, "0013", "0000" + Wire.Ascii(d.Ssid) + "00" + Wire.Ascii(d.Password));
                    break;
                case "0012" when p == "0001":
                    string ywave;
                    lock (gate)
                    {
                        int users = devices.Count(o => o != d && o.Powered && o.Ssid == d.YwaveSsid);
                        ywave = !d.YwaveSupported ? "f5" : !d.YwaveEnabled ? "00"
                            : "01" + Wire.Ascii(d.YwaveSsid) + "00" + Wire.Ascii(d.YwavePassword) + "00" + d.AccessPointBssid + users.ToString("x2");
                    }
                    yield return Next(d, to, "0013", "0001" + ywave);
                    break;
                case "0012" when p.StartsWith("0100"):
                    string credentials = p.Substring(4);
                    int end = credentials.IndexOf("00");
                    while (end >= 0 && end % 2 != 0)
                        end = credentials.IndexOf("00", end + 1);
                    string ssid = Wire.Text(end < 0 ? credentials : credentials.Substring(0, end));
                    string password = end < 0 ? "" : Wire.Text(credentials.Substring(end + 2));
                    yield return Next(d, to, "0013", "0100f8");
                    var phone = path == Path.Relay ? null : LastPhone;
                    Print(d.Uid + " told to join " + ssid);
                    Task.Delay(300).ContinueWith(_ => Join(d, ssid, password, phone ?? IPAddress.Loopback));
                    break;
                case "0012" when p == "010101" || p == "010100":
                    lock (gate)
                    {
                        if (d.YwaveSupported)
                            d.YwaveEnabled = p == "010101";
                    }
                    Print(d.Uid + " Y-way " + (!d.YwaveSupported ? "not supported" : d.YwaveEnabled ? "on: " + d.YwaveSsid : "off"));
                    yield return Next(d, to, "0013", "0101" + (d.YwaveSupported ? "f8" : "f5"));
                    break;
                case "000c":
                    string url = Wire.Text(p);
                    lock (gate)
                    {
                        if (!updating.Add(d))
                            break;
                    }
                    Print(d.Uid + " told to update from " + url);
                    Task.Run(() => Update(d, to, url, send)).ContinueWith(_ => { lock (gate) updating.Remove(d); });
                    break;
                case "7ff8" when p.Length >= 4:
                    int channel = Convert.ToInt32(p.Substring(0, 2), 16), level = Convert.ToInt32(p.Substring(2, 2), 16);
                    if (channel < 1 || channel > d.Channels.Length)
                        break;
                    string mask;
                    lock (gate)
                    {
                        d.Channels[channel - 1] = Math.Min(level, 100);
                        mask = Mask(d);
                    }
                    Print(d.Uid + " channel " + channel + " → " + d.Channels[channel - 1]);
                    yield return Next(d, to, "7ff9", p.Substring(0, 4) + "f8" + d.Channels.Length.ToString("x2") + mask);
                    break;
                case "bff4":
                    string levels;
                    lock (gate)
                        levels = string.Concat(d.Channels.Select(c => c.ToString("x2")));
                    yield return Next(d, to, "bff5", d.Channels.Length.ToString("x2") + levels);
                    break;
                default:
                    foreach (var answer in Control(d, m))
                        yield return answer;
                    break;
            }
        }

        /// <summary>The phone that last reached a device by UDP (a pairing device greets it once on the LAN).</summary>
        IPAddress LastPhone { get; set; }

        /// <summary>The outputs as bits, channel 1 in the lowest bit of the first byte (AnalyzeSwitchStatusV2).</summary>
        static string Mask(Device d)
        {
            var bytes = new byte[Math.Max(1, (d.Channels.Length + 7) / 8)];
            for (int i = 0; i < d.Channels.Length; i++)
            {
                if (d.Channels[i] > 0)
                    bytes[i / 8] |= (byte)(1 << (i % 8));
            }
            return MelsaLix.UAPDataTools.ByteArrayToString(bytes);
        }

        /// <summary>BSSID, IP, versions and product code, as the search and connection answers carry them: on the hotspot its
        /// own access point and address, on the LAN the network's.</summary>
        string Identity(Device d, Path path)
        {
            bool own = path == Path.Hotspot;
            string bssid = own ? d.AccessPointBssid : (d.Bssid ?? "").Replace(":", "").ToLowerInvariant().PadLeft(12, '0');
            var ip = own ? hotspot : lan;
            return bssid + MelsaLix.UAPDataTools.ByteArrayToString(ip.GetAddressBytes())
                + d.HardwareVersion.ToString("x2") + d.HardwareRevision.ToString("x2") + d.SoftwareVersion.ToString("x2") + d.SoftwareRevision.ToString("x2")
                + Wire.Ascii(d.ProductCode);
        }

        /// <summary>Signal bars and the cloud link (CustomDevice: 0 none, 1 no connection, 3 online).</summary>
        string Quality(Device d)
        {
            int cloud;
            lock (gate)
                cloud = !links.TryGetValue(d, out var link) ? 0 : link.LastEcho > DateTime.UtcNow.AddSeconds(-25) ? 3 : 1;
            return d.Signal.ToString("x2") + cloud.ToString("x2");
        }

        byte[] Next(Device d, long to, string opCode, string payload)
        {
            int seq;
            lock (gate)
            {
                seq = seqs[d]++;
            }
            return Wire.Write(d.Address, to, seq, opCode, payload);
        }

        void Send(UdpClient socket, byte[] datagram, IPEndPoint to)
        {
            try
            {
                socket.Send(datagram, datagram.Length, to);
            }
            catch (Exception e)
            {
                Print("could not send to " + to + ": " + e.Message);
            }
        }

        // ---- firmware ----

        /// <summary>Fetches the firmware file (loopback only), reporting progress (000d 00), then done (f8) or failed (f5); the
        /// file's first line names the model, hardware and version it is for.</summary>
        void Update(Device d, long to, string url, Action<byte[]> send)
        {
            int percent = 0;
            void Report(string status) => send(Next(d, to, "000d", status + percent.ToString("x2") + d.Uid.ToLowerInvariant()));
            try
            {
                var uri = new Uri(url);
                if (!uri.IsLoopback)
                    throw new InvalidOperationException("the stand-in fetches from loopback only");
                using (var client = new HttpClient())
                using (var response = client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).Result)
                {
                    response.EnsureSuccessStatusCode();
                    long length = response.Content.Headers.ContentLength ?? 0;
                    var file = new System.IO.MemoryStream();
                    using (var stream = response.Content.ReadAsStreamAsync().Result)
                    {
                        var buffer = new byte[4096];
                        int read, reported = -10;
                        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            file.Write(buffer, 0, read);
                            percent = length > 0 ? (int)(file.Length * 100 / length) : 0;
                            if (percent - reported >= 10 && percent < 100)
                            {
                                reported = percent;
                                Report("00");
                            }
                        }
                    }
                    string header = Encoding.ASCII.GetString(file.ToArray().TakeWhile(b => b != '\n').ToArray());
                    var fields = header.Split(' ').Skip(1).Select(f => f.Split('=')).Where(f => f.Length == 2).ToDictionary(f => f[0], f => f[1]);
                    if (!header.StartsWith("UAPFW ") || fields.GetValueOrDefault("model") != d.Model || fields.GetValueOrDefault("hw") != d.HardwareVersion.ToString())
                        throw new InvalidOperationException("the file is not firmware for " + d.Model + " hardware " + d.HardwareVersion);
                    string[] version = fields["sw"].Split('.');
                    lock (gate)
                    {
                        d.SoftwareVersion = int.Parse(version[0]);
                        d.SoftwareRevision = int.Parse(version[1]);
                    }
                }
                percent = 100;
                Report("f8");
                Print(d.Uid + " updated to " + d.SoftwareVersion + "." + d.SoftwareRevision);
            }
            catch (Exception e)
            {
                Report("f5");
                Print(d.Uid + " update failed: " + (e.InnerException ?? e).Message);
            }
        }

        // ---- the relay ----

        /// <summary>
        /// The relay links run on one poller. When NetMQ's one context is ended under them (an app in the same process calls
        /// NetMQConfig.Cleanup, as UAPClient.CloseCloud does on signing out), they are made again on a new one.
        /// </summary>
        void RelayLoop()
        {
            while (!stop.IsCancellationRequested)
            {
                var running = new NetMQPoller();
                lock (gate)
                {
                    poller = running;
                    links.Clear();
                }
                foreach (var d in All)
                    Connect(d);
                try
                {
                    running.Run();
                }
                catch (Exception)
                {
                }
                lock (gate)
                {
                    foreach (var link in links.Values)
                        Quietly(link.Dealer.Dispose);
                }
                Quietly(running.Dispose);
                stop.Token.WaitHandle.WaitOne(200);
            }
        }

        static void Quietly(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Each device has its own dealer on the relay, its identity its uid (as the app addresses it).</summary>
        void Connect(Device d)
        {
            var link = new Link();
            NetMQPoller running;
            lock (gate)
            {
                running = poller;
                if (running == null || links.ContainsKey(d))
                    return;
                links[d] = link;
            }
            var dealer = link.Dealer = new DealerSocket();
            dealer.Options.Identity = Encoding.ASCII.GetBytes(d.Uid);
            dealer.Options.ReconnectInterval = TimeSpan.FromSeconds(1);
            dealer.Options.Linger = TimeSpan.Zero;
            dealer.ReceiveReady += (s, e) =>
            {
                var frames = new List<byte[]>();
                while (e.Socket.TryReceiveMultipartBytes(ref frames))
                {
                    if (frames.Count == 4)
                    {
                        lock (gate)
                            link.LastEcho = DateTime.UtcNow;
                    }
                    else if (frames.Count >= 2)
                    {
                        string from = Encoding.ASCII.GetString(frames[0]);
                        Handle(frames[1], Path.Relay, d, reply => OnPoller(() => dealer.SendMoreFrame(from).SendFrame(reply)));
                    }
                }
            };
            dealer.Connect(setup.Relay);
            Quietly(() => running.Add(dealer));
            OnPoller(() => HeartBeat(d));
        }

        /// <summary>Sockets are used on the poller's thread only.</summary>
        void OnPoller(Action action)
        {
            NetMQPoller running;
            lock (gate)
                running = poller;
            if (running != null)
                Quietly(() => Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, running));
        }

        /// <summary>[uid, "", "", ""] every 10 s while the device is online; the relay echoes it.</summary>
        void HeartBeats()
        {
            while (!stop.IsCancellationRequested)
            {
                stop.Token.WaitHandle.WaitOne(10000);
                foreach (var d in All)
                {
                    if (!stop.IsCancellationRequested)
                        OnPoller(() => HeartBeat(d));
                }
            }
        }

        void HeartBeat(Device d)
        {
            Link link;
            lock (gate)
            {
                if (!links.TryGetValue(d, out link) || !Online(d))
                    return;
            }
            link.Dealer?.SendMoreFrame(d.Uid).SendMoreFrameEmpty().SendMoreFrameEmpty().SendFrameEmpty();
        }

        void Print(string line)
        {
            lock (printed)
            {
                printed.Add(line);
            }
            Output?.Invoke(line);
        }

        public void Dispose()
        {
            stop.Cancel();
            foreach (var socket in new[] { lanSocket, hotspotSocket, esptouchSocket })
                socket?.Dispose();
            NetMQPoller running;
            lock (gate)
                running = poller;
            if (running != null)
                Quietly(running.Stop);
        }
    }
}
