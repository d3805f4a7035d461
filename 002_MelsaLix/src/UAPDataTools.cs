/*
 * Builds and parses the byte frames of a device protocol, and makes time-based serial strings that
 * carry a small additive checksum. An outgoing frame has a two-byte big-endian length, a two-byte
 * operation code, optional payload bytes and a two-byte table-driven CRC. PacketMaker builds the
 * frame. CheckRecieveDataPacket splits a received frame back into the hex-string fields of a
 * Packet and uses _CRCChecker to recompute the CRC. StringToByteArray and ByteArrayToString
 * convert between the hex-string and byte-array forms, and the output is lowercase hex like the
 * codes in _OperaitonCode. Every helper is static and works only on its arguments and the clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelsaLix
{
    /// <summary>
    /// Holds static helpers only. No method reads or writes mutable shared fields, so the helpers
    /// can be called in any order and from any caller.
    /// </summary>
    internal class UAPDataTools
    {
        /// <summary>
        /// Builds a 16-character serial from the local clock. Six fields (two-digit year, month,
        /// day, hour, minute, second) are each written as two uppercase hex digits, then the
        /// four-digit checksum of those 12 characters from UniqueIDCRCMaker is appended. For
        /// example, a minute of 59 becomes "3B" and a month of 12 becomes "0C". Every field is
        /// below 100, so each fits in two hex digits and the core is always 12 characters, which is
        /// the layout UniqueIDCRCChecker expects.
        /// </summary>
        public static string UAPSerialMaker()
        {
            // Each field is read by formatting DateTime.Now again with a two-digit pattern and
            // parsing the text back as a decimal int.
            int year = Convert.ToInt32(DateTime.Now.ToString("yy"));
            int month = Convert.ToInt32(DateTime.Now.ToString("MM"));
            int day = Convert.ToInt32(DateTime.Now.ToString("dd"));
            int hour = Convert.ToInt32(DateTime.Now.ToString("HH"));
            int minute = Convert.ToInt32(DateTime.Now.ToString("mm"));
            int second = Convert.ToInt32(DateTime.Now.ToString("ss"));

            // X2 pads each value to two uppercase hex digits, so 7 becomes "07" and the six parts
            // join without separators.
            string serialCore = year.ToString("X2") + month.ToString("X2") + day.ToString("X2") + hour.ToString("X2") + minute.ToString("X2") + second.ToString("X2");
            // The checksum is computed over the hex text of the core, so the serial's last four
            // characters depend only on the first twelve.
            string serial = serialCore + UniqueIDCRCMaker(serialCore);
            return serial;
        }


        /// <summary>
        /// Computes the checksum of a hex serial core. It starts at 51, adds b*33 + b%33 for each
        /// byte b, and prints the total as at least four uppercase hex digits. Worked example: core
        /// bytes 01 02 03 04 05 06 add 34, 68, 102, 136, 170 and 204, a total of 714, so crc = 765
        /// = "02FD". For a core from UAPSerialMaker every byte is under 100, so the sum stays far
        /// below 0xFFFF and the result is exactly four digits.
        /// </summary>
        private static string UniqueIDCRCMaker(string serial)
        {
            // The 12-character core becomes six bytes here. A non-hex character or an odd length
            // makes StringToByteArray throw, and that exception is not caught.
            byte[] serials = StringToByteArray(serial);
            // The start value 51 and the weighting below must match UniqueIDCRCChecker, or serials
            // made here fail validation.
            int crc = 51;
            for (int i = 0; i < serials.Length; i++)
            {
                int k = 0;
                // For byte 59 (0x3B) the step adds 59*33 + 26 = 1973. The modulo term is the byte
                // itself for values under 33.
                k = ((serials[i] * 33) + (serials[i] % 33));
                crc = crc + k;
            }
            return crc.ToString("X4");
        }
        /// <summary>
        /// Validates a serial made by UAPSerialMaker. Only a 16-character string is accepted; any
        /// other length returns false. The checksum is recomputed over the first six bytes (the
        /// 12-character core) with the same start value and weighting as UniqueIDCRCMaker, then
        /// compared with the last four characters, ignoring case. A null string throws on Length,
        /// and non-hex characters make StringToByteArray throw rather than return false.
        /// </summary>
        public static bool UniqueIDCRCChecker(string serial)
        {
            if (serial.Length == 16)
            {
                // Sixteen hex characters give eight bytes: six for the core and two that hold the
                // stored checksum.
                byte[] serials = StringToByteArray(serial);
                int crc = 51;
                // Stopping two bytes early leaves the stored checksum out of its own sum.
                for (int i = 0; i < serials.Length - 2; i++)
                {
                    int k = 0;
                    k = ((serials[i] * 33) + (serials[i] % 33));
                    crc = crc + k;
                }
                // Both sides are lowercased, so a stored "02FD" and a computed "02fd" match.
                if (crc.ToString("X4").ToLower() == serial.Substring(12, 4).ToLower())
                    return true;
                else
                    return false;
            }
            else
                return false;
        }


        /// <summary>
        /// Builds a complete frame from a two-byte operation code and an optional payload, laid out
        /// as length hi, length lo, opCode[0], opCode[1], the payload bytes, CRC hi, CRC lo. opCode
        /// must hold at least two bytes. Example: opCode 00 0A with no payload gives len 6 and the
        /// frame 00 06 00 0A followed by the CRC of those four bytes. CheckRecieveDataPacket and
        /// _CRCChecker read this same layout.
        /// </summary>
        public static byte[] PacketMaker(byte[] opCode, byte[] addCommand = null)
        {
            // A 256-entry lookup table indexed by one byte, so every index the loop below can form
            // (0 to 255) is in range. _CRCChecker holds the same table, and the two copies must
            // stay identical or frames built here fail the receive check.
            uint[] Table_CRC = new uint[]
            {
            0x0000, 0x1021, 0x2042, 0x3063, 0x4084, 0x50a5, 0x60c6, 0x70e7,
            0x8108, 0x9129, 0xa14a, 0xb16b, 0xc18c, 0xd1ad, 0xe1ce, 0xf1ef,
            0x1231, 0x0210, 0x3273, 0x2252, 0x52b5, 0x4294, 0x72f7, 0x62d6,
            0x9339, 0x8318, 0xb37b, 0xa35a, 0xd3bd, 0xc39c, 0xf3ff, 0xe3de,
            0x2462, 0x3443, 0x0420, 0x1401, 0x64e6, 0x74c7, 0x44a4, 0x5485,
            0xa56a, 0xb54b, 0x8528, 0x9509, 0xe5ee, 0xf5cf, 0xc5ac, 0xd58d,
            0x3653, 0x2672, 0x1611, 0x0630, 0x76d7, 0x66f6, 0x5695, 0x46b4,
            0xb75b, 0xa77a, 0x9719, 0x8738, 0xf7df, 0xe7fe, 0xd79d, 0xc7bc,
            0x48c4, 0x58e5, 0x6886, 0x78a7, 0x0840, 0x1861, 0x2802, 0x3823,
            0xc9cc, 0xd9ed, 0xe98e, 0xf9af, 0x8948, 0x9969, 0xa90a, 0xb92b,
            0x5af5, 0x4ad4, 0x7ab7, 0x6a96, 0x1a71, 0x0a50, 0x3a33, 0x2a12,
            0xdbfd, 0xcbdc, 0xfbbf, 0xeb9e, 0x9b79, 0x8b58, 0xbb3b, 0xab1a,
            0x6ca6, 0x7c87, 0x4ce4, 0x5cc5, 0x2c22, 0x3c03, 0x0c60, 0x1c41,
            0xedae, 0xfd8f, 0xcdec, 0xddcd, 0xad2a, 0xbd0b, 0x8d68, 0x9d49,
            0x7e97, 0x6eb6, 0x5ed5, 0x4ef4, 0x3e13, 0x2e32, 0x1e51, 0x0e70,
            0xff9f, 0xefbe, 0xdfdd, 0xcffc, 0xbf1b, 0xaf3a, 0x9f59, 0x8f78,
            0x9188, 0x81a9, 0xb1ca, 0xa1eb, 0xd10c, 0xc12d, 0xf14e, 0xe16f,
            0x1080, 0x00a1, 0x30c2, 0x20e3, 0x5004, 0x4025, 0x7046, 0x6067,
            0x83b9, 0x9398, 0xa3fb, 0xb3da, 0xc33d, 0xd31c, 0xe37f, 0xf35e,
            0x02b1, 0x1290, 0x22f3, 0x32d2, 0x4235, 0x5214, 0x6277, 0x7256,
            0xb5ea, 0xa5cb, 0x95a8, 0x8589, 0xf56e, 0xe54f, 0xd52c, 0xc50d,
            0x34e2, 0x24c3, 0x14a0, 0x0481, 0x7466, 0x6447, 0x5424, 0x4405,
            0xa7db, 0xb7fa, 0x8799, 0x97b8, 0xe75f, 0xf77e, 0xc71d, 0xd73c,
            0x26d3, 0x36f2, 0x0691, 0x16b0, 0x6657, 0x7676, 0x4615, 0x5634,
            0xd94c, 0xc96d, 0xf90e, 0xe92f, 0x99c8, 0x89e9, 0xb98a, 0xa9ab,
            0x5844, 0x4865, 0x7806, 0x6827, 0x18c0, 0x08e1, 0x3882, 0x28a3,
            0xcb7d, 0xdb5c, 0xeb3f, 0xfb1e, 0x8bf9, 0x9bd8, 0xabbb, 0xbb9a,
            0x4a75, 0x5a54, 0x6a37, 0x7a16, 0x0af1, 0x1ad0, 0x2ab3, 0x3a92,
            0xfd2e, 0xed0f, 0xdd6c, 0xcd4d, 0xbdaa, 0xad8b, 0x9de8, 0x8dc9,
            0x7c26, 0x6c07, 0x5c64, 0x4c45, 0x3ca2, 0x2c83, 0x1ce0, 0x0cc1,
            0xef1f, 0xff3e, 0xcf5d, 0xdf7c, 0xaf9b, 0xbfba, 0x8fd9, 0x9ff8,
            0x6e17, 0x7e36, 0x4e55, 0x5e74, 0x2e93, 0x3eb2, 0x0ed1, 0x1ef0
            };

            // The extra 4 counts the two length bytes and the two CRC bytes. An empty payload
            // array adds 0, just as null does.
            int len = 0;
            // This test sets the length field and the allocation size, so len equals the size of
            // the returned array when opCode has two bytes.
            if (addCommand != null)
                len = opCode.Length + addCommand.Length + 4;
            else
                len = opCode.Length + 4;
            // On a little-endian host BitConverter puts the low byte at index 0, so taking [1] and
            // then [0] writes the length big-endian; len 6 gives 00 06. Only the low 16 bits of
            // len reach the frame.
            byte[] Packet = new byte[]
            {
                BitConverter.GetBytes((Int16)len)[1],
                BitConverter.GetBytes((Int16)len)[0],
                opCode[0],
                opCode[1]
            };
            // The CRC covers the header and the payload, never the CRC bytes themselves.
            byte[] PacketBeforCRC;
            if (addCommand == null)
            {
                PacketBeforCRC = new byte[Packet.Length];
                System.Buffer.BlockCopy(Packet, 0, PacketBeforCRC, 0, Packet.Length);
            }
            else
            {
                // The payload follows the four header bytes directly, so its first byte sits at
                // offset 4, where CheckRecieveDataPacket starts reading it.
                PacketBeforCRC = new byte[Packet.Length + addCommand.Length];
                System.Buffer.BlockCopy(Packet, 0, PacketBeforCRC, 0, Packet.Length);
                System.Buffer.BlockCopy(addCommand, 0, PacketBeforCRC, Packet.Length, addCommand.Length);
            }
            // Computes a table-driven CRC, most significant byte first, starting from 0 with no
            // final XOR. Each step takes the current high byte, XORs it with the next data byte to
            // pick a table entry, and XORs that entry into the register shifted left by 8. The
            // header always supplies at least four bytes, so the loop never runs on empty input
            // here.
            ushort crc = 0;
            byte temp;
            int length = PacketBeforCRC.Length;
            long index = 0;
            int i = 0;

            // The post-decrement runs the body exactly once per byte of PacketBeforCRC.
            while (length-- != 0)
            {
                // The high byte must be saved before the shift, because the shifted value is cast
                // back to ushort and loses its top 8 bits.
                temp = (byte)(crc >> 8);
                crc <<= 8;
                // temp and the data byte are both at most 255, so their XOR is a valid table
                // index.
                index = temp ^ PacketBeforCRC[i];
                crc = (ushort)(crc ^ Table_CRC[index]);
                i++;
            }

            // On a little-endian host index [1] is the high byte, so the CRC is written high byte
            // first, the order in which _CRCChecker rebuilds and compares it.
            byte[] tempArray = BitConverter.GetBytes(crc);

            byte[] CrcArray = new byte[] { tempArray[1], tempArray[0] };
            // endPacket is sized from len, so the header, payload and CRC fill it exactly when
            // opCode has two bytes.
            byte[] endPacket = new byte[len];
            System.Buffer.BlockCopy(PacketBeforCRC, 0, endPacket, 0, PacketBeforCRC.Length);
            System.Buffer.BlockCopy(CrcArray, 0, endPacket, PacketBeforCRC.Length, CrcArray.Length);

            return endPacket;
        }
        /// <summary>
        /// Converts the Packet's hex strings to bytes and passes them to the byte-array overload.
        /// An empty _AdditionalCommand selects the no-payload form. It must not be null, because
        /// its Length is read first. _OperationCode should be four hex digits, such as a constant
        /// from _OperaitonCode, so that it yields the two bytes the header uses.
        /// </summary>
        public static byte[] PacketMaker(Packet Packet)
        {
            if (Packet._AdditionalCommand.Length > 0)
                return PacketMaker(StringToByteArray(Packet._OperationCode), StringToByteArray(Packet._AdditionalCommand));
            else
                return PacketMaker(StringToByteArray(Packet._OperationCode));
        }
        /// <summary>
        /// Splits a received frame into a Packet of lowercase hex strings. It reads the length
        /// field x from the first two bytes and locates the fields by it: the op code at bytes 2–3,
        /// the payload at bytes 4 to x-3 (x-6 bytes), and the CRC at bytes x-2 and x-1. Example: 00
        /// 08 00 0B AA BB C1 C2 gives x = 8, _OperationCode "000b", _AdditionalCommand "aabb" and
        /// _CRCVALUE "c1c2". Any exception returns the Packet as filled so far, so callers read
        /// _crcChecked and the strings instead of catching errors.
        /// </summary>
        public static Packet CheckRecieveDataPacket(byte[] recieveByte)
        {
            Packet Packet = new Packet();
            // With fewer than two bytes there is no length field, so the Packet comes back with
            // null strings and _crcChecked false. This guard also keeps _CRCChecker from being
            // called on a too-short array.
            if (recieveByte.Length < 2)
                return Packet;
            try
            {
                // Only the first two bytes are the length field. The CRC bytes are found through
                // this value rather than through the array length.
                byte[] lenght = recieveByte.Take(2).ToArray();
                // Reversing the two bytes and reading them with BitConverter on a little-endian
                // host decodes the big-endian length written by PacketMaker.
                int x = BitConverter.ToInt16(lenght.Reverse().ToArray(), 0);

                // The CRC is checked over the whole received array, not just the first x bytes, so
                // any bytes after the frame make this false.
                Packet._crcChecked = _CRCChecker(recieveByte);
                Packet._LenghtPacket = ByteArrayToString(recieveByte.Skip(0).Take(2).ToArray());
                Packet._OperationCode = ByteArrayToString(recieveByte.Skip(2).Take(2).ToArray());
                // When x is below 6 the count is zero or negative, Take yields nothing, and the
                // payload string is empty.
                Packet._AdditionalCommand = ByteArrayToString(recieveByte.Skip(4).Take(x - 6).ToArray());
                // If the array is shorter than x, Skip and Take return only what remains, so this
                // string can be shorter than four characters or empty.
                Packet._CRCVALUE = ByteArrayToString(recieveByte.Skip(x - 2).Take(2).ToArray());

                return Packet;
            }
            catch (Exception)
            {
                return Packet;
            }
        }
        /// <summary>
        /// Writes each byte as two lowercase hex digits; {0x0A, 0xFF} becomes "0aff", and an empty
        /// array gives "". The lowercase output matches the constants in _OperaitonCode, so a
        /// parsed op code can be compared with them directly by string equality.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            // The capacity is exactly two characters per byte, so the builder does not need to
            // grow.
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }
        /// <summary>
        /// Checks a received frame's trailing CRC. It recomputes the same CRC as PacketMaker over
        /// every byte except the last two, rebuilds the frame with that CRC appended high byte
        /// first, and compares the result byte for byte with the input. The result is true only
        /// when the last two bytes equal the computed CRC. A two-byte input gives a CRC of 0, so it
        /// passes only if both bytes are zero. Fewer than two bytes make the array size negative,
        /// and the allocation throws.
        /// </summary>
        public static bool _CRCChecker(byte[] data)
        {
            // DataLenght includes the two CRC bytes. Everything before them is the data the CRC
            // covers.
            int DataLenght = data.Length;
            uint[] Table_CRC = new uint[]
            {
            0x0000, 0x1021, 0x2042, 0x3063, 0x4084, 0x50a5, 0x60c6, 0x70e7,
            0x8108, 0x9129, 0xa14a, 0xb16b, 0xc18c, 0xd1ad, 0xe1ce, 0xf1ef,
            0x1231, 0x0210, 0x3273, 0x2252, 0x52b5, 0x4294, 0x72f7, 0x62d6,
            0x9339, 0x8318, 0xb37b, 0xa35a, 0xd3bd, 0xc39c, 0xf3ff, 0xe3de,
            0x2462, 0x3443, 0x0420, 0x1401, 0x64e6, 0x74c7, 0x44a4, 0x5485,
            0xa56a, 0xb54b, 0x8528, 0x9509, 0xe5ee, 0xf5cf, 0xc5ac, 0xd58d,
            0x3653, 0x2672, 0x1611, 0x0630, 0x76d7, 0x66f6, 0x5695, 0x46b4,
            0xb75b, 0xa77a, 0x9719, 0x8738, 0xf7df, 0xe7fe, 0xd79d, 0xc7bc,
            0x48c4, 0x58e5, 0x6886, 0x78a7, 0x0840, 0x1861, 0x2802, 0x3823,
            0xc9cc, 0xd9ed, 0xe98e, 0xf9af, 0x8948, 0x9969, 0xa90a, 0xb92b,
            0x5af5, 0x4ad4, 0x7ab7, 0x6a96, 0x1a71, 0x0a50, 0x3a33, 0x2a12,
            0xdbfd, 0xcbdc, 0xfbbf, 0xeb9e, 0x9b79, 0x8b58, 0xbb3b, 0xab1a,
            0x6ca6, 0x7c87, 0x4ce4, 0x5cc5, 0x2c22, 0x3c03, 0x0c60, 0x1c41,
            0xedae, 0xfd8f, 0xcdec, 0xddcd, 0xad2a, 0xbd0b, 0x8d68, 0x9d49,
            0x7e97, 0x6eb6, 0x5ed5, 0x4ef4, 0x3e13, 0x2e32, 0x1e51, 0x0e70,
            0xff9f, 0xefbe, 0xdfdd, 0xcffc, 0xbf1b, 0xaf3a, 0x9f59, 0x8f78,
            0x9188, 0x81a9, 0xb1ca, 0xa1eb, 0xd10c, 0xc12d, 0xf14e, 0xe16f,
            0x1080, 0x00a1, 0x30c2, 0x20e3, 0x5004, 0x4025, 0x7046, 0x6067,
            0x83b9, 0x9398, 0xa3fb, 0xb3da, 0xc33d, 0xd31c, 0xe37f, 0xf35e,
            0x02b1, 0x1290, 0x22f3, 0x32d2, 0x4235, 0x5214, 0x6277, 0x7256,
            0xb5ea, 0xa5cb, 0x95a8, 0x8589, 0xf56e, 0xe54f, 0xd52c, 0xc50d,
            0x34e2, 0x24c3, 0x14a0, 0x0481, 0x7466, 0x6447, 0x5424, 0x4405,
            0xa7db, 0xb7fa, 0x8799, 0x97b8, 0xe75f, 0xf77e, 0xc71d, 0xd73c,
            0x26d3, 0x36f2, 0x0691, 0x16b0, 0x6657, 0x7676, 0x4615, 0x5634,
            0xd94c, 0xc96d, 0xf90e, 0xe92f, 0x99c8, 0x89e9, 0xb98a, 0xa9ab,
            0x5844, 0x4865, 0x7806, 0x6827, 0x18c0, 0x08e1, 0x3882, 0x28a3,
            0xcb7d, 0xdb5c, 0xeb3f, 0xfb1e, 0x8bf9, 0x9bd8, 0xabbb, 0xbb9a,
            0x4a75, 0x5a54, 0x6a37, 0x7a16, 0x0af1, 0x1ad0, 0x2ab3, 0x3a92,
            0xfd2e, 0xed0f, 0xdd6c, 0xcd4d, 0xbdaa, 0xad8b, 0x9de8, 0x8dc9,
            0x7c26, 0x6c07, 0x5c64, 0x4c45, 0x3ca2, 0x2c83, 0x1ce0, 0x0cc1,
            0xef1f, 0xff3e, 0xcf5d, 0xdf7c, 0xaf9b, 0xbfba, 0x8fd9, 0x9ff8,
            0x6e17, 0x7e36, 0x4e55, 0x5e74, 0x2e93, 0x3eb2, 0x0ed1, 0x1ef0
            };

            // This copies everything except the CRC into a new array, so the input array is never
            // modified.
            byte[] crcArray = new byte[DataLenght - 2];
            Buffer.BlockCopy(data, 0, crcArray, 0, DataLenght - 2);
            byte[] PacketBeforCRC = crcArray;
            ushort crc = 0;
            byte temp;
            int length = PacketBeforCRC.Length;
            long index = 0;
            int i = 0;

            // These are the same steps as the loop in PacketMaker, and any change to one must be
            // made to the other.
            while (length-- != 0)
            {
                temp = (byte)(crc >> 8);
                crc <<= 8;
                index = temp ^ PacketBeforCRC[i];
                crc = (ushort)(crc ^ Table_CRC[index]);
                i++;
            }

            byte[] tempArray = BitConverter.GetBytes(crc);

            // High byte first, matching the order in which PacketMaker writes the CRC into
            // outgoing frames.
            byte[] CrcArray = new byte[] { tempArray[1], tempArray[0] };
            byte[] endPacket = new byte[DataLenght];
            System.Buffer.BlockCopy(PacketBeforCRC, 0, endPacket, 0, PacketBeforCRC.Length);
            System.Buffer.BlockCopy(CrcArray, 0, endPacket, PacketBeforCRC.Length, CrcArray.Length);
            // SequenceEqual also compares lengths, which match here by construction, so only the
            // last two bytes can differ.
            bool result = Enumerable.SequenceEqual(endPacket, data);

            return result;
        }

        /// <summary>
        /// Parses a hex string two characters at a time from even offsets and accepts upper or
        /// lower case: "0a1B" gives {0x0A, 0x1B}, and "" gives an empty array. An odd length makes
        /// the last Substring run past the end and throw. A pair that is not hex makes
        /// Convert.ToByte throw.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
        /// <summary>
        /// Packs exactly eight bits into one byte. BitArray.CopyTo puts index 0 in the least
        /// significant bit, so true at indexes 0 and 7 only gives 0x81. Any other bit count throws
        /// ArgumentException before the copy.
        /// </summary>
        public static byte ConvertToByte(BitArray bits)
        {
            if (bits.Count != 8)
            {
                throw new ArgumentException("bits");
            }
            // CopyTo writes the eight bits into this single byte, which is returned as the result.
            byte[] bytes = new byte[1];
            bits.CopyTo(bytes, 0);
            return bytes[0];
        }
        /// <summary>
        /// Named operation codes, each four lowercase hex digits, which StringToByteArray turns
        /// into two bytes. The private constructor leaves the class as a holder of constants only.
        /// Most Request and Answer names pair up with the answer one higher, such as "000a" and
        /// "000b". A few names, such as SendIRCommand, have no partner in the list.
        /// </summary>
        public sealed class _OperaitonCode
        {
            /// <summary>
            /// The codes are lowercase so that they compare equal to op codes parsed by
            /// ByteArrayToString.
            /// </summary>
            public const string UAPConnectionStatusRequest = "000a";
            public const string UAPConnectionStatusAnswer = "000b";
            public const string UAPFirmwareUpdateRequest = "000c";
            public const string UAPFirmwareUpdateAnswer = "000d";
            public const string UAPSearchOnlineDevicesRequest = "000e";
            public const string UAPSearchOnlineDevicesAnswer = "000f";
            public const string UAPSrcAddressWriteRequest = "0010";
            public const string UAPSrcAddressWriteAnswer = "0011";
            public const string UAPNetworkSettingRequest = "0012";
            public const string UAPNetworkSettingAnswer = "0013";
            public const string UAPOtherProtocolSettingRequest = "0014";
            public const string UAPOtherProtocolSettingAnswer = "0015";
            public const string UAPMemoryBackupResotreRequest = "0016";
            public const string UAPMemoryBackupResotreAnswer = "0017";
            public const string UAPInterfaceActionButtonModeRequest = "4000";
            public const string UAPInterfaceActionButtonModeAnswer = "4001";
            public const string UAPDigitalOutputRelaySettingRequest = "4002";
            public const string UAPDigitalOutputRelaySettingAnswer = "4003";
            public const string UAPCurtainMotorRequest = "4004";
            public const string UAPCurtainMotorAnswer = "4005";
            public const string UAPThermostatRequest = "4006";
            public const string UAPThermostartAnswer = "4007";
            public const string UAPIRRequest = "4008";
            public const string UAPIRAnswer = "4009";
            public const string UAPRGBOutputControlRequest = "4010";
            public const string UAPRGBOutputControlAnswer = "4011";
            public const string UAPAccsessControlRequest = "4012";
            public const string UAPAccessControlResponse = "4013";
            public const string UAPScenarioSettingRequest = "400c";
            public const string UAPScenarioSettingAnswer = "400d";
            public const string UAPPanelStatusRequest = "4100";
            public const string UAPPanelStatusnAnswer = "4101";
            public const string UAPWriteDigitalOutputRelayActionRequest = "7ff8";
            public const string UAPWriteDigitalOutputRelayActionAnswer = "7ff9";
            public const string UAPReadDigitalOutputRelayActionRequest = "bff4";
            public const string UAPReadDigitalOutputRelayActionAnswer = "bff5";
            public const string UAPWriteDataPointOperationRequest = "7ffe";
            public const string UAPWriteDataPointOperationAnswer = "7fff";
            public const string UAPReadDataPointOperationRequest = "bffa";
            public const string UAPReadDataPointOperationAnswer = "bffb";
            public const string UAPReadUniversalOperatingChannelStatusRequest = "bff6";
            public const string UAPReadUniversalOperatingChannelStatusAnswer = "bff7";
            public const string BackupLenghtRequest = "dc10";
            public const string BackupLenghtAnswer = "dc11";
            public const string BackupAddressRequest = "dc14";
            public const string BackupAddressAnswer = "dc15";
            public const string RestoreLenghtRequest = "dc16";
            public const string RestoreLenghtAnswer = "dc17";
            public const string RestoreAddressRequest = "dc1a";
            public const string RestoreAddressAnswer = "dc1b";
            /// <summary>
            /// The scene and sequence codes below reuse low values that also appear among the UAP
            /// codes above; "0012" is both GetSequnceTimeAndStepsRequest and
            /// UAPNetworkSettingRequest. Because several values are shared by more than one name, a
            /// received code alone cannot tell those names apart.
            /// </summary>
            public const string GetSceneTimeAndChannelsStatusRequest = "0000";
            public const string GetSceneTimeAndChannelsStatusAnswer = "0001";
            public const string SetSceneTimeAndChannelsStatusRequest = "0008";
            public const string SetSceneTimeAndChannelsStatusAnswer = "0009";
            public const string GetSequnceTimeAndStepsRequest = "0012";
            public const string GetSequnceTimeAndStepsAnswer = "0013";
            public const string GetSequenceStepsInfoRequest = "0014";
            public const string GetSequenceStepsInfoAnswer = "0015";
            public const string SetSequenceStepsItemsRequest = "0016";
            public const string SetSequenceStepsItemsAnswer = "0017";
            public const string SetSequenceStepsInfoRequest = "0018";
            public const string SetSequenceStepsInfoAnswer = "0019";
            public const string RunSequenceRequest = "001a";
            public const string RunSequenceAnswer = "001b";
            public const string LightSingleChannel = "0031";
            public const string LightSingleChannelRespone = "0032";
            /// <summary>
            /// This code and the next stand alone, with no Answer partner in this list.
            /// </summary>
            public const string DimmerRelayZoneBeast = "efff";
            public const string RelayDimmerStatusValues = "effa";
            public const string RevesingControl = "dc1c";
            public const string RevesingControlAnswer = "dc1d";
            /// <summary>
            /// This has the same value as ReadDryContactAnswer.
            /// </summary>
            public const string InvalidInputsAnswer = "d995";
            public const string GetAreaInfoRequest = "0004";
            public const string GetAreaInfoAnswer = "0005";
            public const string SetAreaInfoRequest = "0006";
            public const string SetAreaInfoAnswer = "0007";
            /// <summary>
            /// These have the same values as UAPSearchOnlineDevicesRequest and
            /// UAPSearchOnlineDevicesAnswer.
            /// </summary>
            public const string SearchDeviceRequest = "000e";
            public const string SearchDeviceAnswer = "000f";
            public const string GetMACAddressRequest = "f003";
            public const string GetMACAddressAnswer = "f004";
            public const string GetAreaCommentRequest = "f00a";
            public const string GetAreaCommentAnswer = "f00b";
            public const string SetAreaCommentRequest = "f00c";
            public const string SetAreaCommentAnswer = "f00d";
            public const string GetChannelCommentRequest = "f00e";
            public const string GetChannelCommentAnswer = "f00f";
            public const string SetChannelCommentRequest = "f010";
            public const string SetChannelCommentAnswer = "f011";
            public const string GetChannelsLoadTypeRequest = "f012";
            public const string GetChannelsLoadTypeAnswer = "f013";
            public const string SetChannelsLoadTypeRequest = "f014";
            public const string SetChannelsLoadTypeAnswer = "f015";
            public const string GetSceneCommentRequest = "f024";
            public const string GetSceneCommentAnswer = "f025";
            public const string SetSceneCommentRequest = "f026";
            public const string SetSceneCommentAnswer = "f027";
            public const string GetSequenceCommentRequest = "f028";
            public const string GetSequenceCommentAnswer = "f029";
            public const string SetSequenceCommentRequest = "f030";
            public const string SetSequenceCommentAnswer = "f031";
            public const string GetChannelsSwitchingDelayRequest = "f04d";
            public const string GetChannelsSwitchingDelayAnswer = "f04e";
            public const string SetChannelsSwitchingDelayRequest = "f04f";
            public const string SetChannelsSwitchingDelayAnswer = "f050";
            public const string GetAreaResumeInfoRequest = "f051";
            public const string GetAreaResumeInfoAnswer = "f052";
            public const string SetAreaResumeInfoRequest = "f053";
            public const string SetAreaResumeInfoAnswer = "f054";
            public const string GetAreaResumeSceneInfoRequest = "f055";
            public const string GetAreaResumeSceneInfoAnswer = "f056";
            public const string SetAreaResumeSceneInfoRequest = "f057";
            public const string SetAreaResumeSceneInfoAnswer = "f058";
            public const string GetChannelsLProtectionDelayRequest = "f03f";
            public const string GetChannelsProtectionDelayAnswer = "f040";
            public const string SetChannelsLProtectionDelayRequest = "f041";
            public const string SetChannelsProtectionDelayAnswer = "f042";
            public const string ChangeSubnetAndIDRequest = "f005";
            public const string ChangeSubnetAndIDAnswer = "f006";
            /// <summary>
            /// These have the same values as UAPSrcAddressWriteRequest and
            /// UAPSrcAddressWriteAnswer.
            /// </summary>
            public const string SetRemarkRequest = "0010";
            public const string SetRemarkAnswer = "0011";
            public const string SetGSMPhoneNumberRequest = "003e";
            public const string SetGSMPhoneNumberAnswer = "003f";
            public const string ReadCSCAGSMRequest = "003c";
            public const string ReadCSCAGSMAnswer = "003d";
            public const string ReadDigitalInputEnableRequest = "0128";
            public const string ReadDigitalInputEnableAnswer = "0129";
            public const string SetDigitalInputEnableRequest = "012a";
            public const string SetDigitalInputEnableAnswer = "012b";
            public const string ReadACTempRangesRequest = "1900";
            public const string ReadACTempRangesAnswer = "1901";
            public const string SetACTempRangesRequest = "1902";
            public const string SetACTempRangesAnswer = "1903";
            public const string ReadACDesertControlValueRequest = "1906";
            public const string ReadACDesertControlValueAnswer = "1907";
            public const string SetACDesertControlValueRequest = "1908";
            public const string SetACDesertControlValueAnswer = "1909";
            public const string ReadACTempratureModeAvgRequest = "1913";
            public const string ReadACTempratureModeAvgAnswer = "1914";
            public const string SetACTempratureModeAvgRequest = "1915";
            public const string SetACTempratureModeAvgAnswer = "1916";
            public const string ReadACPowerSavingRequest = "190f";
            public const string ReadACPowerSavingAnswer = "1910";
            public const string SetACPowerSavingRequest = "1911";
            public const string SetACPowerSavingAnswer = "1912";
            public const string ReadReadMusicZoneAddressRequest = "1934";
            public const string ReadReadMusicZoneAddressAnswer = "1935";
            public const string SetReadMusicZoneAddressRequest = "1936";
            public const string SetReadMusicZoneAddressAnswer = "1937";
            public const string ReadFloorHeatControlParameterRequest = "1940";
            public const string ReadFloorHeatControlParameterAnswer = "1941";
            public const string SetFloorHeatControlParameterRequest = "1942";
            public const string SetFloorHeatControlParameterAnswer = "1943";
            public const string ReadSetWeatherStationRequest = "2020";
            public const string ReadSetWeatherStationAnswer = "2021";
            public const string ReadSetCurtainParametersRequest = "2024";
            public const string ReadSetCurtainParametersAnswer = "2025";
            public const string ReadACBlackOutRequest = "a116";
            public const string ReadACBlackOutAnswer = "a117";
            public const string SetACBlackOutRequest = "a118";
            public const string SetACBlackOutAnswer = "a119";
            public const string ReadTempSourcingRequest = "a11e";
            public const string ReadTempSourcingAnswer = "a11f";
            public const string SetTempSourcingRequest = "a120";
            public const string SetTempSourcingAnswer = "a121";
            public const string ReadAlertMessagesRequest = "a122";
            public const string ReadAlertMessagesAnswer = "a123";
            public const string SetAlertMessagesRequest = "a124";
            public const string SetAlertMessagesAnswer = "a125";
            public const string ReadMusciRemoteControlRequest = "a126";
            public const string ReadMusciRemoteControlAnswer = "a127";
            public const string SetMusciRemoteControlRequest = "a128";
            public const string SetMusciRemoteControlAnswer = "a129";
            public const string ReadAlertPicturesRequest = "a150";
            public const string ReadAlertPicturesAnswer = "a151";
            public const string SetAlertPicturesRequest = "a152";
            public const string SetAlertPicturesAnswer = "a153";
            public const string ReadRGBStatusRequest = "a160";
            public const string ReadRGBStatusAnswer = "a161";
            public const string SetRGBStatusRequest = "a162";
            public const string SetRGBStatusAnswer = "a163";
            public const string ReadACControlInfoRequest = "e124";
            public const string ReadACControlInfoAnswer = "e125";
            public const string SetACControlInfoRequest = "e126";
            public const string SetACControlInfoAnswer = "e127";
            public const string SetInterlockrelaysRequest = "a101";
            public const string SetInterlockrelaysAnswer = "a102";
            public const string ReadInterlockrelaysRequest = "a103";
            public const string ReadInterlockrelaysAnswer = "a104";
            public const string ReadACPageEnableRequest = "a12e";
            public const string ReadACPageEnableAnswer = "a12f";
            public const string SetACPageEnableRequest = "a130";
            public const string SetACPageEnableAnswer = "a131";
            public const string SetACPageCommentRequest = "a13a";
            public const string SetACPageCommentAnswer = "a13b";
            public const string ReadACPageCommentRequest = "a13c";
            public const string ReadACPageCommentAnswer = "a13d";
            public const string ReadFloorHeatTempRangeRequest = "a13e";
            public const string ReadFloorHeatTempRangeAnswer = "a13f";
            public const string SetFloorHeatTempRangeRequest = "a140";
            public const string SetFloorHeatTempRangeAnswer = "a141";
            public const string ReadDigitalInputsTypesRequest = "d205";
            public const string ReadDigitalInputsTypesAnswer = "d206";
            public const string SetDigitalInputsTypesRequest = "d207";
            public const string SetDigitalInputsTypesAnswer = "d208";
            public const string ReadDigitalInputModeRequest = "d230";
            public const string ReadDigitalInputModeAnswer = "d231";
            public const string SetDigitalInputModeRequest = "d232";
            public const string SetDigitalInputModeAnswer = "d233";
            public const string ReadDigitalRemarkRequest = "d210";
            public const string ReadDigitalRemarkAnswer = "d211";
            public const string SetDigitalRemarkRequest = "d220";
            public const string SetDigitalRemarkAnswer = "d221";
            public const string ReadDigitalDelayTimeRequest = "d218";
            public const string ReadDigitalDelayTimeAnswer = "d219";
            public const string SetDigitalDelayTimeRequest = "d20c";
            public const string SetDigitalDelayTimeAnswer = "d20d";
            public const string readCommandRequest = "d21c";
            public const string readCommandAnswer = "d21d";
            public const string saveCommandRequest = "d21e";
            public const string saveCommandAnswer = "d21f";
            /// <summary>
            /// These have the same values as SetDigitalRemarkRequest and SetDigitalRemarkAnswer.
            /// </summary>
            public const string SetGSMRemarkRequest = "d220";
            public const string SetGSMRemarkAnswer = "d221";
            public const string SavePIRCommandsValueRequest = "d80a";
            public const string SavePIRCommandsValueAnswer = "d80b";
            public const string ReadPIRCommandsValueRequest = "d814";
            public const string ReadPIRCommandsValueAnswer = "d815";
            public const string ReadLogicConditionValuesRequest = "d982";
            public const string ReadLogicConditionValuesAnswer = "d983";
            public const string SetLogicConditionValuesRequest = "d984";
            public const string SetLogicConditionValuesAnswer = "d985";
            public const string ReadADCValueRequest = "d986";
            public const string ReadADCValueAnswer = "d987";
            public const string SetADCValueRequest = "d988";
            public const string SetADCValueAnswer = "d989";
            public const string ReadDryContactRequest = "d994";
            public const string ReadDryContactAnswer = "d995";
            public const string RefreshLogicStatusRequest = "db00";
            public const string RefreshLogicStatusAnswer = "db01";
            public const string setLogicEnableRequest = "db30";
            public const string setLogicEnableAnswer = "db31";
            public const string ReadIRAndOtherRequest = "e0e0";
            public const string ReadIRAndOtherAnswer = "e0e1";
            public const string SaveIRAndOtherRequest = "e0e2";
            public const string SaveIRAndOtherAnswer = "e0e3";
            public const string ReadACWorkingModeRequest = "e0e4";
            public const string ReadACWorkingModeAnswer = "e0e5";
            public const string SetACWorkingModeRequest = "e0e6";
            public const string SetACWorkingModeAnswer = "e0e7";
            public const string ReadSlaveSettingACRequest = "e0e8";
            public const string ReadSlaveSettingACAnswer = "e0e9";
            public const string ReadTempCalibrationAndBroadCastRequest = "e0f8";
            public const string ReadTempCalibrationAndBroadCastAnswer = "e0f9";
            public const string SetTempCalibrationAndBroadCastRequest = "e0fa";
            public const string SetTempCalibrationAndBroadCastAnswer = "e0fb";
            public const string ReadUniversalSwitchStatusRequest = "e018";
            public const string ReadUniversalSwitchStatusAnswer = "e019";
            public const string SaveUniversalSwitchStatusRequest = "e01c";
            public const string SaveUniversalSwitchStatusAnswer = "e01d";
            public const string ReadSensorCommentRequest = "e41c";
            public const string ReadSensorCommentAnswer = "e41d";
            public const string SaveSensorCommentRequest = "e41e";
            public const string SaveSensorCommentAnswer = "e41f";
            public const string ReadPIRMotionlessActionRequest = "d818";
            public const string ReadPIRMotionlessActionAnswer = "d819";
            public const string SavePIRMotionlessActionDelayRequest = "d80c";
            public const string SavePIRMotionlessActionDelayAnswer = "d80d";
            public const string SavePIRMotionlessDelayRequest = "d822";
            public const string SavePIRMotionlessDelayAnswer = "d823";
            public const string ReadPIRMotionlessDelayRequest = "d824";
            public const string ReadPIRMotionlessDelayAnswer = "d825";
            public const string SaveSensitivityPIRValueRequest = "d826";
            public const string SaveSensitivityPIRValueAnswer = "d827";
            public const string ReadSensitivityPIRValueRequest = "d828";
            public const string ReadSensitivityPIRValueAnswer = "d829";
            /// <summary>
            /// These have the same values as SaveUniversalSwitchStatusRequest and
            /// SaveUniversalSwitchStatusAnswer.
            /// </summary>
            public const string setDryContactEnabledDisableRequest = "e01c";
            public const string setDryContactEnabledDisableAnswer = "e01d";
            public const string ReadLogicEnabledRequest = "db32";
            public const string ReadLogicEnabledAnswer = "db33";
            public const string ReadRelayMotorInterlockRequest = "dc23";
            public const string ReadRelayMotorInterlockAnswer = "dc24";
            public const string SaveRelayMotorInterlockRequest = "dc25";
            public const string SaveRelayMotorInterlockAnswer = "dc26";
            public const string ReadGsmPhoneNumberRequest = "0041";
            public const string ReadGsmPhoneNumberAnswer = "0042";
            public const string setGsmContentRequest = "0045";
            public const string setGsmContentAnswer = "0046";
            public const string ReadGsmContentRequest = "0047";
            public const string ReadGsmContentAnswer = "0048";
            public const string ReadIPNetworkParameterRequest = "f037";
            public const string ReadIPNetworkParameterAnswer = "f038";
            public const string SaveIPNetworkParameterRequest = "f039";
            public const string SaveIPNetworkParameterAnswer = "f03a";
            public const string ReadSSIDPasswordRequest = "e42c";
            public const string ReadSSIDPasswordAnswer = "e42d";
            public const string SaveSSIDPasswordRequest = "e42e";
            public const string SaveSSIDPasswordAnswer = "e42f";
            /// <summary>
            /// The PIR relay codes reuse the values of the channel comment, protection delay and
            /// switching delay codes above.
            /// </summary>
            public const string PIRRelaysRemarkReadRequest = "f00e";
            public const string PIRRelaysRemarkReadAnswer = "f00f";
            public const string PIRRelaysRemarkSaveRequest = "f010";
            public const string PIRRelaysRemarkSaveAnswer = "f011";
            public const string PIRRelaysProtectionDelayReadRequest = "f03f";
            public const string PIRRelaysProtectionDelayReadAnswer = "f040";
            public const string PIRRelaysProtectionDelaySaveRequest = "f041";
            public const string PIRRelaysProtectionDelaySaveAnswer = "f042";
            public const string PIRRelaysSwitchOnDelayReadRequest = "f04d";
            public const string PIRRelaysSwitchOnDelayReadAnswer = "f04e";
            public const string PIRRelaysSwitchOnDelaySaveRequest = "f04f";
            public const string PIRRelaysSwitchOnDelaySaveAnswer = "f050";
            public const string GetRelayStatusRequest = "0033";
            public const string GetRelayStatusAnswer = "0034";
            public const string GetZoneAudioStatusRequest = "192e";
            public const string GetZoneAudioStatusAnswer = "192f";
            /// <summary>
            /// This is a request with no matching Answer constant.
            /// </summary>
            public const string ZoneAudioCommandRequest = "0218";
            public const string ReadDigitalOutputModeRequest = "a10d";
            public const string ReadDigitalOutputModeAnswer = "a10e";
            public const string WriteDigitalOutputModeRequest = "a110";
            public const string WriteDigitalOutputModeAnswer = "a111";
            public const string ReadTISCommandsRequest = "e000";
            public const string ReadTISCommandsAnswer = "e001";
            public const string SaveTISCommandsRequest = "e002";
            public const string SaveTISCommandsAnswer = "e003";
            public const string ReadItemsCommentRequest = "e004";
            public const string ReadItemsCommentAnswer = "e005";
            public const string WriteItemsCommentRequest = "e006";
            public const string WriteItemsCommentAnswer = "e007";
            public const string ReadKeyModeSettingsRequest = "e008";
            public const string ReadKeyModeSettingsAnswer = "e009";
            public const string SaveKeyModeSettingsRequest = "e00a";
            public const string SaveKeyModeSettingsAnswer = "e00b";
            public const string ReadDigitalOutputLightLastStatusRequest = "a109";
            public const string ReadDigitalOutputLightLastStatusAnswer = "a10a";
            public const string WriteDigitalOutputLightLastStatusRequest = "a10b";
            public const string WriteDigitalOutputLightLastStatusAnswer = "a10c";
            public const string SaveColorForScreenRequest = "a136";
            public const string SaveColorForScreenAnswer = "a137";
            public const string ColorForScreenRequest = "a138";
            public const string ColorForScreenAnswer = "a139";
            public const string PageSettingsRequest = "a146";
            public const string PageSettingsAnswer = "a147";
            public const string SetPageSettingsRequest = "a148";
            public const string SetPageSettingsAnswer = "a149";
            public const string LCDLuminanceRequest = "e010";
            public const string LCDLuminanceAnswer = "e011";
            public const string SaveLCDLuminanceRequest = "e012";
            public const string SaveLCDLuminanceAnswer = "e013";
            public const string ReadDimmingStatusRequest = "e134";
            public const string ReadDimmingStatusAnswer = "e135";
            public const string SaveDimmingStatusRequest = "e136";
            public const string SaveDimmingStatusAnswer = "e137";
            public const string ReadLedStatusRequest = "e130";
            public const string ReadLedStatusAnswer = "e131";
            public const string SaveLedStatusRequest = "e132";
            public const string SaveLedStatusAnswer = "e133";
            public const string ReadModeLinkingRequest = "e320";
            public const string ReadModeLinkingAnswer = "e321";
            public const string SaveModeLinkingRequest = "e322";
            public const string SaveModeLinkingAnswer = "e323";
            public const string ReadDigitalOutputHvacTimingRequest = "e3f4";
            public const string ReadDigitalOutputHvacTimingAnswer = "e3f5";
            public const string WriteDigitalOutputHvacTimingRequest = "e3f6";
            public const string WriteDigitalOutputHvacTimingAnswer = "e3f7";
            public const string ReadDigitalOutputCurtainTimingRequest = "a112";
            public const string ReadDigitalOutputCurtainTimingAnswer = "a113";
            public const string WriteDigitalOutputCurtainTimingRequest = "a114";
            public const string WriteDigitalOutputCurtainTimingAnswer = "a115";
            public const string UpgradeSearchDeviceListRequest = "a00a";
            public const string UpgradeSearchDeviceListAnswer = "a00b";
            public const string UpgradeResetDeviceRequest = "01f0";
            public const string UpgradeResetDeviceAnswer = "01f1";
            public const string UpgradeSendPacketsDeviceRequest = "01f2";
            public const string UpgradeSendPacketsDeviceAnswer = "01f3";
            public const string ReadDeviceFramewarerequest = "effd";
            public const string ReadDeviceFramewarerAnswer = "effe";
            public const string SyncTimeRequestFromDevice = "da44";
            public const string SyncTimeAnswerFromPC = "da45";
            public const string ReadSyncTimeRequest = "da46";
            public const string ReadSyncTimeAnswer = "da47";
            public const string HTSensorValueRequest = "e3e4";
            public const string HTSensorValueAnswer = "e3e5";
            public const string SensorTempReaderRequest = "e3e7";
            public const string SensorTempReaderAnswer = "e3e8";
            public const string CheckOnlineRequest = "f065";
            public const string CheckOnlineAnswer = "f066";
            public const string ManualProgrammingRequest = "0280";
            public const string ManualProgrammingAnswer = "0281";
            public const string SaveManualProgrammingRequest = "0282";
            public const string SaveManualProgrammingAnswer = "0283";
            public const string DetectAddressBroadCastRequest = "e5f5";
            public const string DetectAddressBroadCastAnswer = "e5f6";
            public const string PrepareDbToDownloadFromDeviceRequest = "ff01";
            public const string PrepareDbToDownloadFromDeviceAnswer = "ff02";
            public const string PrepareDbToDownloadToDeviceRequest = "ff03";
            public const string PrepareDbToDownloadToDeviceAnswer = "ff04";
            public const string SendIRCommand = "d912";

            /// <summary>
            /// With the only constructor private, no instance can be created from outside the
            /// class.
            /// </summary>
            private _OperaitonCode()
            {
            }
        }
        /// <summary>
        /// Holds a frame's fields as hex strings. CheckRecieveDataPacket fills it, or a caller
        /// fills it before calling PacketMaker(Packet). Dispose has an empty body, so disposing a
        /// Packet has no effect on its values.
        /// </summary>
        public class Packet : IDisposable
        {
            /// <summary>
            /// The op code as four hex digits. PacketMaker(Packet) converts it to the two header
            /// bytes.
            /// </summary>
            public string _OperationCode { get; set; }
            /// <summary>
            /// The payload as hex. An empty string means no payload when sending, and the value
            /// must not be null for PacketMaker(Packet).
            /// </summary>
            public string _AdditionalCommand { get; set; }
            /// <summary>
            /// True when the received frame's last two bytes match the recomputed CRC. It stays
            /// false by default and when fewer than two bytes arrive.
            /// </summary>
            public bool _crcChecked { get; set; }
            /// <summary>
            /// The received CRC bytes as hex, taken from the position given by the length field.
            /// PacketMaker does not read it.
            /// </summary>
            public string _CRCVALUE { get; set; }
            /// <summary>
            /// The received length field as hex, such as "0008" for an eight-byte frame.
            /// PacketMaker does not read it when building a frame.
            /// </summary>
            public string _LenghtPacket { get; set; }

            public void Dispose()
            {
            }
        }
        /// <summary>
        /// A static read-only DateTime, set once by its initializer when the type is first used. It
        /// cannot be reassigned after that.
        /// </summary>
        public static readonly DateTime workingTime = new DateTime(2030, 11, 10, 10, 10, 10);
    }
}
