// The cloud stand-in: the NetMQ relay, a router that passes UAP packets between the app's dealer and the devices' dealers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NetMQ;
using NetMQ.Sockets;

namespace CloudServer
{
    /// <summary>
    /// Every dealer is known by its identity (the app's UAP code, a device's uid). [dest, packet] from one dealer goes to the
    /// dealer whose identity is dest (any case) as [sender, packet], which is what UAPClient.DealerSocket_ReceiveReady and the
    /// device stand-in read; a heartbeat [identity, "", "", ""] is echoed to its sender. A packet for a dealer that has never
    /// spoken is dropped, as nothing knows where it is, unless Unaddressed names where it goes.
    /// The router listens on a port of its own behind the relay's address, which passes each connection on to it: when
    /// NetMQ's one context is ended under the router (an app in the same process calls NetMQConfig.Cleanup, as
    /// UAPClient.CloseCloud does on signing out), a new router takes over, the connections are closed, and the dealers,
    /// which reconnect by themselves, reach the new one at the same address.
    /// </summary>
    public sealed class Relay : IDisposable
    {
        public const string DefaultAddress = "tcp://127.0.0.1:5557";

        readonly Dictionary<string, byte[]> peers = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly List<TcpClient> passed = new List<TcpClient>();
        readonly object gate = new object();
        readonly TcpListener listener;
        RouterSocket router;
        NetMQPoller poller;
        int routerPort;
        bool stopped;

        /// <summary>Told of a packet for a dealer it doesn't know (a device's own message to everyone): who sent it and the
        /// packet; answers the identities to pass it to.</summary>
        public Func<string, byte[], IEnumerable<string>> Unaddressed { get; set; }

        /// <summary>The address it listens on ("tcp://127.0.0.1:*" takes a free port, which this then names).</summary>
        public string Address { get; }

        Relay(string address)
        {
            var parts = address.StartsWith("tcp://", StringComparison.Ordinal) ? address.Substring(6).Split(':') : new string[0];
            if (parts.Length != 2 || !IPAddress.TryParse(parts[0], out IPAddress ip) || !IPAddress.IsLoopback(ip))
                throw new ArgumentException("The relay listens on loopback only, not on " + address);
            listener = new TcpListener(ip, parts[1] == "*" ? 0 : int.Parse(parts[1]));
            listener.Start();
            Address = "tcp://" + ip + ":" + ((IPEndPoint)listener.LocalEndpoint).Port;
            Open();
            new Thread(Run) { IsBackground = true, Name = "relay" }.Start();
            new Thread(Accept) { IsBackground = true, Name = "relay connections" }.Start();
        }

        public static Relay Start(string address = DefaultAddress) => new Relay(address);

        void Open()
        {
            var socket = new RouterSocket();
            socket.Options.Linger = TimeSpan.Zero;
            socket.Bind("tcp://127.0.0.1:*");
            socket.ReceiveReady += (s, e) =>
            {
                var frames = new List<byte[]>();
                while (e.Socket.TryReceiveMultipartBytes(ref frames))
                    Pass(frames);
            };
            lock (gate)
            {
                router = socket;
                poller = new NetMQPoller { socket };
                routerPort = int.Parse(socket.Options.LastEndpoint.Split(':').Last());
            }
        }

        /// <summary>Runs the router, and a new one when the old one's context has been ended.</summary>
        void Run()
        {
            while (true)
            {
                NetMQPoller running;
                lock (gate)
                    running = poller;
                try
                {
                    running.Run();
                }
                catch (Exception)
                {
                }
                lock (gate)
                {
                    if (stopped)
                        return;
                    foreach (var connection in passed)
                        connection.Dispose();
                    passed.Clear();
                }
                lock (peers)
                    peers.Clear();
                Quietly(router.Dispose);
                Quietly(running.Dispose);
                Open();
            }
        }

        /// <summary>Passes each connection to the relay's address on to the router, byte for byte both ways.</summary>
        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                var inner = new TcpClient();
                try
                {
                    int port;
                    lock (gate)
                        port = routerPort;
                    inner.Connect(IPAddress.Loopback, port);
                }
                catch (Exception)
                {
                    client.Dispose();
                    inner.Dispose();
                    continue;
                }
                lock (gate)
                {
                    passed.Add(client);
                    passed.Add(inner);
                }
                Pump(client, inner);
                Pump(inner, client);
            }
        }

        void Pump(TcpClient from, TcpClient to)
        {
            Task.Run(async () =>
            {
                try
                {
                    await from.GetStream().CopyToAsync(to.GetStream());
                }
                catch (Exception)
                {
                }
                from.Dispose();
                to.Dispose();
                lock (gate)
                {
                    passed.Remove(from);
                    passed.Remove(to);
                }
            });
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

        void Pass(List<byte[]> frames)
        {
            if (frames.Count < 3)
                return;
            string from = Encoding.ASCII.GetString(frames[0]);
            lock (peers)
                peers[from] = frames[0];
            if (frames.Count == 5 && frames.Skip(2).All(f => f.Length == 0))
            {
                router.SendMoreFrame(frames[0]).SendMoreFrame(frames[1]).SendMoreFrameEmpty().SendMoreFrameEmpty().SendFrameEmpty();
                return;
            }
            byte[] to;
            lock (peers)
                peers.TryGetValue(Encoding.ASCII.GetString(frames[1]), out to);
            if (to == null)
            {
                foreach (string peer in Unaddressed?.Invoke(from, frames[2]) ?? Enumerable.Empty<string>())
                {
                    lock (peers)
                        peers.TryGetValue(peer, out to);
                    if (to != null)
                        router.SendMoreFrame(to).SendMoreFrame(frames[0]).SendFrame(frames[2]);
                }
                return;
            }
            router.SendMoreFrame(to).SendMoreFrame(frames[0]).SendFrame(frames[2]);
        }

        public void Dispose()
        {
            NetMQPoller running;
            lock (gate)
            {
                stopped = true;
                running = poller;
                foreach (var connection in passed)
                    connection.Dispose();
                passed.Clear();
            }
            listener.Stop();
            Quietly(running.Stop);
            Quietly(running.Dispose);
            Quietly(router.Dispose);
        }
    }
}
