/*
 * Checks the UAP serial, frame and cipher helpers directly, with no cloud or device involved.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using MelsaLix;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// The UAP framing rules that every device job rests on: serials, frame CRC and the byte cipher.
    /// </summary>
    public class ProtocolTests
    {
        [Fact]
        public void SerialCarriesItsChecksumAndAChangedDigitIsRefused()
        {
            string serial = UAPDataTools.UAPSerialMaker();
            Assert.Equal(16, serial.Length);
            Assert.True(UAPDataTools.UniqueIDCRCChecker(serial));
            // Picks '8' only when index 3 already holds '9', so the changed serial always differs
            // by exactly one digit.
            char changed = serial[3] == '9' ? '8' : '9';
            Assert.False(UAPDataTools.UniqueIDCRCChecker(serial.Substring(0, 3) + changed + serial.Substring(4)));
            // A serial one character short is refused as well.
            Assert.False(UAPDataTools.UniqueIDCRCChecker(serial.Substring(0, 15)));
        }

        [Fact]
        public void FrameRoundTripsAndACorruptedChecksumIsRefused()
        {
            var sent = new UAPDataTools.Packet { _OperationCode = "4002", _AdditionalCommand = "0164ff" };
            byte[] frame = UAPDataTools.PacketMaker(sent);
            // The first two bytes hold the whole frame's length, high byte first, so 0x00 and 0x0C
            // would mean 12 bytes.
            Assert.Equal(frame.Length, (frame[0] << 8) | frame[1]);

            UAPDataTools.Packet received = UAPDataTools.CheckRecieveDataPacket(frame);
            Assert.True(received._crcChecked);
            Assert.Equal("4002", received._OperationCode);
            Assert.Equal("0164ff", received._AdditionalCommand);

            frame[frame.Length - 1] ^= 0x01;
            Assert.False(UAPDataTools.CheckRecieveDataPacket(frame)._crcChecked);
            // The last byte is restored before a body byte is flipped, so the second refusal comes
            // only from the changed body.
            frame[frame.Length - 1] ^= 0x01;
            frame[5] ^= 0x10;
            Assert.False(UAPDataTools.CheckRecieveDataPacket(frame)._crcChecked);
        }

        [Fact]
        public void PacketCipherRoundTripsAndHidesThePlainBytes()
        {
            // Creates a UAPClient without running its constructor, so the private encrypt and
            // decrypt methods are called with no connection set up.
            object client = RuntimeHelpers.GetUninitializedObject(typeof(UAPClient));
            MethodInfo encrypt = typeof(UAPClient).GetMethod("encrypt", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo decrypt = typeof(UAPClient).GetMethod("decrypt", BindingFlags.NonPublic | BindingFlags.Instance);
            byte[] plain = UAPDataTools.PacketMaker(new UAPDataTools.Packet { _OperationCode = "000a", _AdditionalCommand = "00112233" });

            byte[] cipher = (byte[])encrypt.Invoke(client, new object[] { plain });
            // The test passes only if the cipher changes the bytes and decrypt restores them
            // exactly.
            Assert.NotEqual(plain, cipher);
            Assert.Equal(plain, (byte[])decrypt.Invoke(client, new object[] { cipher }));
        }
    }
}
