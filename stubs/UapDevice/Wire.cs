// The device stand-in: the project's packet on the wire — UAPModel in BSON, the frame of UAPDataTools, UAPClient's byte cipher.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MelsaLix;
using MelsaLix.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace UapDevice
{
    /// <summary>
    /// Reads and writes datagrams exactly as UAPClient does: encrypt(BSON(UAPModel{src, dst, ver "1.0", seq, nop 1, typ 0,
    /// msg = UAPDataTools frame})). The cipher is UAPClient's own private encrypt/decrypt, called on an uninitialised
    /// instance (they use no state), so no copy of it is kept here.
    /// </summary>
    static class Wire
    {
        public const long Broadcast = -1;

        static readonly object Cipher = RuntimeHelpers.GetUninitializedObject(typeof(UAPClient));
        static readonly MethodInfo Encrypt = typeof(UAPClient).GetMethod("encrypt", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo Decrypt = typeof(UAPClient).GetMethod("decrypt", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly MethodInfo CrcMaker = typeof(UAPDataTools).GetMethod("UniqueIDCRCMaker", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>A received datagram: the envelope and its frame (opcode and payload as lower-case hex).</summary>
        public sealed class Message
        {
            public UAPModel Envelope;
            public string OpCode;
            public string Payload;
        }

        /// <summary>The envelope and frame of a datagram, or null when it is not one of the project's packets (cipher, BSON or CRC).</summary>
        public static Message Read(byte[] datagram)
        {
            try
            {
                UAPModel envelope;
                using (var stream = new MemoryStream((byte[])Decrypt.Invoke(Cipher, new object[] { datagram })))
                using (var reader = new BsonReader(stream))
                {
                    envelope = new JsonSerializer().Deserialize<UAPModel>(reader);
                }
                if (envelope?.msg == null || envelope.typ != 0)
                    return null;
                var frame = UAPDataTools.CheckRecieveDataPacket(envelope.msg);
                if (!frame._crcChecked)
                    return null;
                return new Message { Envelope = envelope, OpCode = frame._OperationCode, Payload = frame._AdditionalCommand ?? "" };
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>One datagram from src to dst carrying opcode and payload (hex).</summary>
        public static byte[] Write(long src, long dst, int seq, string opCode, string payload)
        {
            var envelope = new UAPModel
            {
                src = src,
                dst = dst,
                ver = "1.0",
                seq = seq,
                nop = 1,
                typ = 0,
                msg = UAPDataTools.PacketMaker(new UAPDataTools.Packet { _OperationCode = opCode, _AdditionalCommand = payload })
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new BsonWriter(stream))
                {
                    new JsonSerializer().Serialize(writer, envelope);
                }
                return (byte[])Encrypt.Invoke(Cipher, new object[] { stream.ToArray() });
            }
        }

        /// <summary>The 16-hex-digit code as UAPClient turns it into an address (big-endian).</summary>
        public static long Address(string code) => BitConverter.ToInt64(UAPDataTools.StringToByteArray(code).Reverse().ToArray(), 0);

        /// <summary>An address as its code, upper-case hex (the relay's identities are upper case).</summary>
        public static string Code(long address) => UAPDataTools.ByteArrayToString(BitConverter.GetBytes(address).Reverse().ToArray()).ToUpperInvariant();

        /// <summary>A serial that UAPDataTools.UniqueIDCRCChecker accepts: the 12-digit core and the project's check digits.</summary>
        public static string Serial(string core) => (core + (string)CrcMaker.Invoke(null, new object[] { core })).ToUpperInvariant();

        public static bool IsSerial(string code) => code != null && code.Length == 16 && code.All(Uri.IsHexDigit) && UAPDataTools.UniqueIDCRCChecker(code);

        /// <summary>Text as hex of its ASCII bytes (UAPClient.ConvertToAscii without padding).</summary>
        public static string Ascii(string text) => UAPDataTools.ByteArrayToString(System.Text.Encoding.ASCII.GetBytes(text ?? ""));

        public static string Text(string hex) => System.Text.Encoding.ASCII.GetString(UAPDataTools.StringToByteArray(hex));
    }
}
