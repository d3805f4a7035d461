// Part of the Android stand-in: Java.Net UDP sockets over System.Net.Sockets.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        internal readonly IPAddress Address;

        internal InetAddress(IPAddress address) => Address = address;

        public string HostAddress => Address.ToString();

        public static InetAddress GetByName(string host)
        {
            if (IPAddress.TryParse(host, out IPAddress ip)) return new InetAddress(ip);
            return new InetAddress(Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork) ?? IPAddress.Loopback);
        }

        public override string ToString() => "/" + HostAddress;
    }

    /// <summary>A datagram: the buffer it was made with, and after a receive the length and the sender.</summary>
    public class DatagramPacket : Java.Lang.Object
    {
        readonly byte[] buffer;

        public DatagramPacket(byte[] buf, int length)
        {
            buffer = buf;
            Length = length;
        }

        public byte[] GetData() => buffer;
        public int Length { get; internal set; }
        public InetAddress Address { get; internal set; }
        public int Port { get; internal set; }
    }

    /// <summary>A UDP socket bound to a port on every interface (on the phone's address when setting ANDROID_WIFI_IP names it);
    /// ReuseAddress is set before the bind so two programs can share it.</summary>
    public class DatagramSocket : Java.Lang.Object
    {
        internal readonly Socket Socket;

        public DatagramSocket(int port)
        {
            Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            Socket.Bind(new IPEndPoint(Environment.GetEnvironmentVariable("ANDROID_WIFI_IP") is string ip ? IPAddress.Parse(ip) : IPAddress.Any, port));
        }

        public bool Broadcast
        {
            get => Socket.EnableBroadcast;
            set => Socket.EnableBroadcast = value;
        }

        public bool IsClosed { get; private set; }

        /// <summary>Waits for one datagram and fills the packet's buffer, length, address and port.</summary>
        public async Task ReceiveAsync(DatagramPacket packet)
        {
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            byte[] buffer = packet.GetData();
            SocketReceiveFromResult result = await Socket.ReceiveFromAsync(new ArraySegment<byte>(buffer, 0, packet.Length), SocketFlags.None, from);
            var sender = (IPEndPoint)result.RemoteEndPoint;
            packet.Length = result.ReceivedBytes;
            packet.Address = new InetAddress(sender.Address);
            packet.Port = sender.Port;
        }

        public void Disconnect() { }

        public void Close()
        {
            IsClosed = true;
            Socket.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Socket.Dispose();
        }
    }

    public class MulticastSocket : DatagramSocket
    {
        public MulticastSocket(int port) : base(port) { }

        public void JoinGroup(InetAddress group) => Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(group.Address));

        public void LeaveGroup(InetAddress group) => Socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DropMembership, new MulticastOption(group.Address));
    }
}
