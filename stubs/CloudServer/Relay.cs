// The cloud stand-in: the NetMQ relay, a router that passes UAP packets between the app's dealer and the devices' dealers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NetMQ;
using NetMQ.Sockets;

namespace CloudServer
{
    /// <summary>
    /// Every dealer is known by its identity (the app's UAP code, a device's uid). [dest, packet] from one dealer goes to the
    /// dealer whose identity is dest (any case) as [sender, packet], which is what UAPClient.DealerSocket_ReceiveReady and the
    /// device stand-in read; a heartbeat [identity, "", "", ""] is echoed to its sender. A packet for a dealer that has never
    /// spoken is dropped, as nothing knows where it is, unless Unaddressed names where it goes.
    /// </summary>
    public sealed class Relay : IDisposable
    {
        public const string DefaultAddress = "tcp://127.0.0.1:5557";

        readonly RouterSocket router = new RouterSocket();
        readonly NetMQPoller poller;
        readonly Dictionary<string, byte[]> peers = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Told of a packet for a dealer it doesn't know (a device's own message to everyone): who sent it and the
        /// packet; answers the identities to pass it to.</summary>
        public Func<string, byte[], IEnumerable<string>> Unaddressed { get; set; }

        /// <summary>The address it listens on ("tcp://127.0.0.1:*" takes a free port, which this then names).</summary>
        public string Address { get; }

        Relay(string address)
        {
            if (!address.StartsWith("tcp://127.", StringComparison.Ordinal))
                throw new ArgumentException("The relay listens on loopback only, not on " + address);
            router.Options.Linger = TimeSpan.Zero;
            router.Bind(address);
            Address = router.Options.LastEndpoint;
            router.ReceiveReady += (s, e) =>
            {
                var frames = new List<byte[]>();
                while (e.Socket.TryReceiveMultipartBytes(ref frames))
                    Pass(frames);
            };
            poller = new NetMQPoller { router };
            poller.RunAsync();
        }

        public static Relay Start(string address = DefaultAddress) => new Relay(address);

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
            poller.Stop();
            poller.Dispose();
            router.Dispose();
        }
    }
}
