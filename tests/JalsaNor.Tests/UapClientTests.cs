/*
 * Plays the devices against the shared UAPClient singleton over UDP. A socket bound to port 9091
 * on the RALRONIA_UAP_BROADCAST address reads what the client sends, and datagrams built with Wire
 * go back to port 9091 on the ANDROID_WIFI_IP address. The first test counts copies of one command
 * while it feeds the client acks that must not end the wait. The second sends two search answers
 * and checks which one raises SearchOnlineEvent.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MelsaLix;
using MelsaLix.Models.OperatingModel;
using UapDevice;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// UAPClient's rules that the device jobs rest on, seen from the devices' address (port 9091): a command goes out
    /// again until its own ack comes, and an answer addressed to another phone raises nothing.
    /// </summary>
    public class UapClientTests
    {
        static readonly string Device = Wire.Serial("DE00000000AA");

        /// <summary>
        /// ReuseAddress lets this socket bind the address and port even where another socket
        /// already holds them. The 500 ms receive timeout makes Receive throw instead of blocking,
        /// so a caller's loop can recheck its exit condition.
        /// </summary>
        static UdpClient AtTheDevicesAddress()
        {
            var socket = new UdpClient(AddressFamily.InterNetwork);
            socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Client.Bind(new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("RALRONIA_UAP_BROADCAST")), 9091));
            socket.Client.ReceiveTimeout = 500;
            return socket;
        }

        static void ToThePhone(UdpClient socket, long from, long to, int seq, string opCode, string payload)
        {
            byte[] datagram = Wire.Write(from, to, seq, opCode, payload);
            socket.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("ANDROID_WIFI_IP")), 9091));
        }

        [Fact]
        public void ACommandIsSentAgainUntilTheAckForItsChannelAndLevelComes()
        {
            var client = UAPClient.Instance;
            using var device = AtTheDevicesAddress();
            long address = Wire.Address(Device), other = Wire.Address(Wire.Serial("DE00000000BB"));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // The send runs on another thread so this loop can answer the copies it puts out, and
            // the loop ends when that call returns.
            var sent = Task.Run(() => client.SendDigitalOutputCommand(1, 100, 0, 0, Device));
            int copies = 0;
            while (!sent.IsCompleted)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                Wire.Message command;
                try
                {
                    command = Wire.Read(device.Receive(ref from));
                }
                catch (SocketException)
                {
                    // A receive timeout lands here, and the loop then rechecks whether the send
                    // has finished.
                    continue;
                }
                // Skips anything that is not this command to this device, and a null from
                // Wire.Read fails the OpCode test too.
                if (command?.OpCode != "7ff8" || command.Envelope.dst != address)
                    continue;
                copies++;
                long phone = command.Envelope.src;
                // The first copy draws two acks that must not end the wait. One comes from this
                // device with a payload other than the one sent on the third copy, and the other
                // carries that third payload but comes from a different device's address. The
                // sequence numbers copies*10 and copies*10+1 keep each datagram distinct.
                if (copies == 1)
                {
                    ToThePhone(device, address, phone, copies * 10, "7ff9", "0100f80100");
                    ToThePhone(device, other, phone, copies * 10 + 1, "7ff9", "0164f80101");
                }
                if (copies == 3)
                    ToThePhone(device, address, phone, copies * 10, "7ff9", "0164f80101");
            }
            Assert.True(sent.Result == 1, "acked: " + sent.Result + ", copies: " + copies + ", ms " + watch.ElapsedMilliseconds);
            // The matching ack only follows the third copy, so at least three are seen, and one
            // more may already be on its way before the client takes the ack in.
            Assert.InRange(copies, 3, 4);
        }

        [Fact]
        public void AnAnswerAddressedToAnotherPhoneRaisesNothing()
        {
            var client = UAPClient.Instance;
            var found = new BlockingCollection<OnlineDevicesModel>();
            void Seen(object source, SearchOnlineDeviceEvent e)
            {
                if (e.GetInfo().deviceID == Device.ToLowerInvariant())
                    found.Add(e.GetInfo());
            }
            client.SearchOnlineEvent += Seen;
            try
            {
                using var device = AtTheDevicesAddress();
                string identity = "020000000001" + "7f000002" + "01000100" + Wire.Ascii("RAL00321308W01");
                // Both datagrams have the same sender and identity and differ only in destination
                // and their last bytes. The first goes to another phone's address and the second
                // to UAPClient.uapsource. An RSSI of 4 on the first event taken shows that the
                // earlier answer raised nothing.
                ToThePhone(device, Wire.Address(Device), Wire.Address(Wire.Serial("DE00000000BB")), 1, "000f", identity + "0103");
                ToThePhone(device, Wire.Address(Device), UAPClient.uapsource, 2, "000f", identity + "0403");
                Assert.True(found.TryTake(out var first, TimeSpan.FromSeconds(5)));
                Assert.Equal(4, first.RSSI);
            }
            finally
            {
                // Detached because UAPClient.Instance outlives this test and would keep calling
                // the handler.
                client.SearchOnlineEvent -= Seen;
            }
        }
    }
}
