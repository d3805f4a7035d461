/*
 * Parses an oven's status reply into a GeneralOvenModel: the device ID comes from the UAPModel's
 * src, and every other field is cut from fixed positions in the Packet's hex string
 * _AdditionalCommand, two hex digits per byte. A malformed or too-short string yields null.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using static MelsaLix.UAPDataTools;

namespace MelsaLix.Models.Thirdparty.GeneralOven
{
    public class GeneralOvenModel
    {
        public string deviceID { get; set; }
        public Boolean Power { get; set; }
        public Boolean Lamp { get; set; }
        public Boolean ChildLock { get; set; }
        public Boolean PasueStatus { get; set; }
        public int ProgramType { get; set; }
        public int DeviceClockHour { get; set; }
        public int DeviceClockMinute { get; set; }
        public int CookingMinute { get; set; }
        public int CookingSecond { get; set; }
        public int CookingTemp { get; set; }
        public int TempIndicator { get; set; }
        public Boolean FastHeating { get; set; }
        public Boolean IsStarted { get; set; }
        public Boolean firstSetup { get; set; }
        /// <summary>
        /// Both arguments are cast before the try, so they must be a UAPModel and a Packet; another
        /// type throws instead of returning null. The hex string needs at least 18 characters.
        /// </summary>
        public static GeneralOvenModel AnalyzeStatusPacket(Object _uapgram, Object _src)
        {
            var uapRecieved = (UAPModel)_uapgram;
            var packetReceived = (Packet)_src;
            try
            {
                GeneralOvenModel ovenModel = new GeneralOvenModel();
                // The 8 bytes of src are reversed before formatting, so on a little-endian host
                // the most significant byte comes first.
                ovenModel.deviceID = UAPDataTools.ByteArrayToString(BitConverter.GetBytes(uapRecieved.src).Reverse().ToArray());
                // Byte 0 is a flag byte; BitArray index 0 is its least significant bit. Example:
                // A3 gives Power and Lamp true, ChildLock and PasueStatus false, and ProgramType
                // 10 from the upper nibble 1010.
                BitArray additionalBits = new BitArray(new byte[] { Convert.ToByte(packetReceived._AdditionalCommand.Substring(0, 2), 16) });
                if (additionalBits[0] == true)
                    ovenModel.Power = true;
                else
                    ovenModel.Power = false;

                if (additionalBits[1] == true)
                    ovenModel.Lamp = true;
                else
                    ovenModel.Lamp = false;

                if (additionalBits[2] == true)
                    ovenModel.ChildLock = true;
                else
                    ovenModel.ChildLock = false;

                if (additionalBits[3] == true)
                    ovenModel.PasueStatus = true;
                else
                    ovenModel.PasueStatus = false;

                // Copies bits 4–7, so ProgramType equals the byte shifted right by four, 0 to 15.
                BitArray programTypeBits = new BitArray(4);
                programTypeBits[0] = additionalBits[4];
                programTypeBits[1] = additionalBits[5];
                programTypeBits[2] = additionalBits[6];
                programTypeBits[3] = additionalBits[7];
                ovenModel.ProgramType = getIntFromBitArray(programTypeBits);

                ovenModel.DeviceClockHour = Convert.ToInt32(packetReceived._AdditionalCommand.Substring(2, 2), 16);
                ovenModel.DeviceClockMinute = Convert.ToInt32(packetReceived._AdditionalCommand.Substring(4, 2), 16);
                ovenModel.CookingMinute = Convert.ToInt32(packetReceived._AdditionalCommand.Substring(6, 2), 16);
                ovenModel.CookingSecond = Convert.ToInt32(packetReceived._AdditionalCommand.Substring(8, 2), 16);
                // Two bytes, high byte first: 00C8 gives 200.
                ovenModel.CookingTemp = Convert.ToInt32(packetReceived._AdditionalCommand.Substring(10, 4), 16);

                // Bits 0–4 read as a fill level, counted only when set from bit 0 upward without
                // gaps: 27 gives TempIndicator 3, and its bit 5 makes FastHeating true. A gapped
                // pattern such as 02 matches no case and leaves TempIndicator 0.
                BitArray tempIndicatorBit = new BitArray(new byte[] { Convert.ToByte(packetReceived._AdditionalCommand.Substring(16, 2), 16) });
                if (tempIndicatorBit[0] && tempIndicatorBit[1] && tempIndicatorBit[2] && tempIndicatorBit[3] && tempIndicatorBit[4])
                    ovenModel.TempIndicator = 5;
                if (tempIndicatorBit[0] && tempIndicatorBit[1] && tempIndicatorBit[2] && tempIndicatorBit[3] && !tempIndicatorBit[4])
                    ovenModel.TempIndicator = 4;
                if (tempIndicatorBit[0] && tempIndicatorBit[1] && tempIndicatorBit[2] && !tempIndicatorBit[3] && !tempIndicatorBit[4])
                    ovenModel.TempIndicator = 3;
                if (tempIndicatorBit[0] && tempIndicatorBit[1] && !tempIndicatorBit[2] && !tempIndicatorBit[3] && !tempIndicatorBit[4])
                    ovenModel.TempIndicator = 2;
                if (tempIndicatorBit[0] && !tempIndicatorBit[1] && !tempIndicatorBit[2] && !tempIndicatorBit[3] && !tempIndicatorBit[4])
                    ovenModel.TempIndicator = 1;
                if (!tempIndicatorBit[0] && !tempIndicatorBit[1] && !tempIndicatorBit[2] && !tempIndicatorBit[3] && !tempIndicatorBit[4])
                    ovenModel.TempIndicator = 0;
                if (tempIndicatorBit[5] == true)
                    ovenModel.FastHeating = true;
                else
                    ovenModel.FastHeating = false;
                // This byte sits between the temperature and the indicator byte; only its bits 2
                // and 6 are used.
                BitArray startStatusBit = new BitArray(new byte[] { Convert.ToByte(packetReceived._AdditionalCommand.Substring(14, 2), 16) });
                ovenModel.IsStarted = startStatusBit[2];
                ovenModel.firstSetup = startStatusBit[6];
                return ovenModel;
            }
            catch (Exception)
            {
            }

            // Reached only when parsing throws, as on a short or non-hex string.
            return null;
        }
        /// <summary>
        /// Sums 2^i for each set bit, index 0 least significant. Convert.ToInt16 throws
        /// OverflowException at 2^15, so arrays must be under 16 bits; here it gets 4.
        /// </summary>
        private static int getIntFromBitArray(BitArray bitArray)
        {
            int value = 0;
            for (int i = 0; i < bitArray.Count; i++)
            {
                if (bitArray[i])
                    value += Convert.ToInt16(Math.Pow(2, i));
            }
            return value;
        }
    }
}
