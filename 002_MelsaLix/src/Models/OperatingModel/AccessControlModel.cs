/*
 * Carries one access-control request or reply for a lock: the device ID, the password count and
 * length, a list of schedules, a read-or-modify flag, a schedule-or-unlock selector and the unlock
 * results. GenerateOTP is static and needs no instance; it turns the current UTC time and a device
 * ID into an eight-digit one-time password string. The schedule class holds one password's
 * validity window, and the two user classes pair an ID or a schedule with a name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelsaLix.Models.OperatingModel
{
    public class AccessControlModel
    {
        public String deviceID { get; set; }
        public int TotalPassword { get; set; } = 9;
        public int PasswordLenght { get; set; } = 8;

        public List<AccessControlScheduleModel> AccessList { get; set; }

        public TypeOfSetting typeOfSetting { get; set; }
        public ModeOfSetting modeOfSetting { get; set; }

        /// <summary>
        /// The aliases share numbers with Read and Modify. As a result, a value of 1 can print as
        /// any of its names, and a switch can't list two names that have the same value.
        /// </summary>
        public enum TypeOfSetting
        {
            Read = 0x00,
            Modify = 0x01,
            // The lock screens' names: a read answer, the schedule list written, the remote unlock sent.
            Command = Read,
            DynamicPassword = Modify,
            RemoteSetting = Modify
        }

        public enum ModeOfSetting
        {
            Schedule = 0x00,
            Unlock = 0x01,
            // The lock screens' names: the schedule list, the remote unlock (the touch panel's door).
            Add = Schedule,
            ReadAccessControl = Unlock,
            Secondary = Unlock
        }
        //Indicator for Unlock Success or not
        public int IsSuccess { get; set; }



        public int SecondsLeft { get; set; }
        public bool UnlockByAppSuccess { get; set; }


        /// <summary>
        /// Builds the password in three stages. First, a randomly picked case 0–9 sums nibble
        /// products over the time and ID bytes. Next, the sum is multiplied and put through two
        /// rounds of bit rotation. Last, it is trimmed to seven digits with the case number placed
        /// in front.
        /// </summary>
        public static string GenerateOTP(string deviceID)
        {


            int password = 0;
            Byte[] time;


            // Holds the two-digit year, month, day, hour, minute and second in UTC. The mixing
            // cases read only the first five entries, and the rotation count reads the minute.
            time = new byte[] {
                    Convert.ToByte(DateTime.UtcNow.ToString("yy")),
                    Convert.ToByte(DateTime.UtcNow.Month),
                    Convert.ToByte(DateTime.UtcNow.Day),
                    Convert.ToByte(DateTime.UtcNow.Hour),
                    Convert.ToByte(DateTime.UtcNow.Minute),
                    Convert.ToByte(DateTime.UtcNow.Second)
                };

            // BitConverter needs at least eight bytes here or it throws. The round trip of
            // reverse, convert, convert back and reverse leaves an eight-byte array, which the
            // code below indexes 0–7.
            Int64 deviceIdInCLong = BitConverter.ToInt64(UAPDataTools.StringToByteArray(deviceID).Reverse().ToArray(), 0);
            byte[] idByteArrayOfCLong = BitConverter.GetBytes(deviceIdInCLong).Reverse().ToArray();

            // The case number 0–9 also becomes the first digit of the result and scales both
            // rotation counts.
            int ran = new Random().Next(0, 10);
            switch (ran)
            {
                // Each term multiplies a low nibble by a high nibble. For example, an ID byte 0x3A
                // gives 10, and a time byte 0x25 masked with 0xF0 gives 32; 10*32 = 320, and >>4
                // gives 20, which is 10 times 2. Cases 0–5 cross all eight ID bytes with five time
                // bytes, giving 40 terms in differing orders.
                case 0:
                    for (int i = 8; i > 0; i--)
                    {
                        for (int i2 = 5; i2 > 0; i2--)
                            password += ((idByteArrayOfCLong[i - 1] & 0x0f) * (time[i2 - 1] & 0xf0)) >> 4;
                    }

                    break;
                case 1:
                    for (int i = 8; i > 0; i--)
                    {
                        for (int i2 = 5; i2 > 0; i2--)
                            password += ((time[i2 - 1] & 0x0f) * (idByteArrayOfCLong[i - 1] & 0xf0)) >> 4;
                    }
                    break;
                case 2:
                    for (int i = 5; i > 0; i--)
                    {
                        for (int i2 = 8; i2 > 0; i2--)
                            password += ((idByteArrayOfCLong[i2 - 1] & 0x0f) * (time[i - 1] & 0xf0)) >> 4;
                    }
                    break;
                case 3:
                    for (int i2 = 5; i2 > 0; i2--)
                    {
                        for (int i = 8; i > 0; i--)
                            password += ((time[i2 - 1] & 0x0f) * (idByteArrayOfCLong[i - 1] & 0xf0)) >> 4;
                    }
                    break;
                case 4:
                    for (int i = 0; i < 5; i++)
                    {
                        for (int i2 = 0; i2 < 8; i2++)
                            password += ((idByteArrayOfCLong[i2] & 0x0f) * (time[i] & 0xf0)) >> 4;
                    }
                    break;
                case 5:
                    for (int i2 = 0; i2 < 8; i2++)
                    {
                        for (int i = 0; i < 5; i++)
                            password += ((idByteArrayOfCLong[i2] & 0x0f) * (time[i] & 0xf0)) >> 4;

                    }
                    break;
                case 6:
                    // Cases 6–9 instead multiply each byte's own two nibbles. For example, 0x25
                    // adds 5*2 = 10, and each case sums 13 such terms.
                    for (int i2 = 5; i2 > 0; i2--)
                        password += ((time[i2 - 1] & 0x0f) * (time[i2 - 1] & 0xf0)) >> 4;

                    for (int i = 0; i < 8; i++)
                        password += ((idByteArrayOfCLong[i] & 0x0f) * (idByteArrayOfCLong[i] & 0xf0)) >> 4;

                    break;
                case 7:
                    for (int i = 0; i < 5; i++)
                        password += ((time[i] & 0x0f) * (time[i] & 0xf0)) >> 4;

                    for (int i2 = 8; i2 > 0; i2--)
                        password += ((idByteArrayOfCLong[i2 - 1] & 0x0f) * (idByteArrayOfCLong[i2 - 1] & 0xf0)) >> 4;
                    break;
                case 8:
                    for (int i2 = 5; i2 > 0; i2--)
                        password += ((time[i2 - 1] & 0x0f) * (time[i2 - 1] & 0xf0)) >> 4;

                    for (int i = 8; i > 0; i--)
                        password += ((idByteArrayOfCLong[i - 1] & 0x0f) * (idByteArrayOfCLong[i - 1] & 0xf0)) >> 4;
                    break;
                case 9:
                    for (int i = 0; i < 5; i++)
                        password += ((time[i] & 0x0f) * (time[i] & 0xf0)) >> 4;

                    for (int i = 0; i < 8; i++)
                        password += ((idByteArrayOfCLong[i] & 0x0f) * (idByteArrayOfCLong[i] & 0xf0)) >> 4;

                    break;
                default:
                    break;
            }

            do
            {
                // Sets the rotation counts: the minute times (case+1), and the last ID byte times
                // (case+1). At minute 30 with case 4, the first loop turns 150 times.
                var fake1 = (UInt16)(time[4] * (ran + 1));
                var fake2 = (UInt16)(idByteArrayOfCLong[7] * (ran + 1));

                // A zero sum is replaced by a fixed seed, because zero would stay zero through the
                // multiply and the rotations.
                password = password == 0 ? 68666457 : password;

                password *= 57646668;

                // Each pass is a one-bit right rotation. The fourth byte of the x8 text is the
                // int's low byte, and its bit 0, the bit shifted out, comes back in as the sign
                // bit. For example, 0x00000001 becomes 0x80000000.
                for (UInt16 i = 0; i < fake1; i++)
                {
                    String result = password.ToString("x8");
                    var bytes = UAPDataTools.StringToByteArray(result);
                    var ba = new System.Collections.BitArray(new byte[] { bytes[3] });
                    bool bit = ba[0];
                    password >>= 1;
                    password = bit ? password | unchecked((int)0x80000000) : password & 0x7fffffff;
                }

                // Each pass is a left rotation, the mirror of the loop above. Bit 7 of the first
                // byte is the top bit, and it returns as bit 0, so 0x80000000 becomes 0x00000001.
                for (UInt16 i = 0; i < fake2; i++)
                {
                    String result2 = password.ToString("x8");
                    var bytes2 = UAPDataTools.StringToByteArray(result2);
                    var ba2 = new System.Collections.BitArray(new byte[] { bytes2[0] });
                    bool bit2 = ba2[7];
                    password <<= 1;
                    password = bit2 ? password | 0x01 : password & unchecked((int)0xfffffffe);
                }
            } while (password == 0);


            if (password < 0)
                password *= -1;

            // Keeps only the low seven digits; for example, 123456789 becomes 3456789.
            if (password / 10000000 != 0)
                password = password % 10000000;

            // Puts the case number in the eighth digit. With case 4, 3456789 becomes 43456789;
            // with case 0 the value stays 3456789, and D8 pads it to 03456789.
            password = password + ran * 10000000;

            return password.ToString("D8");
        }
    }

    /// <summary>
    /// Validity kind of a schedule, carried as its number on the wire; no member is named by the code.
    /// </summary>
    public enum ValidTime
    {
    }

    public class AccessControlScheduleModel
    {
        public Int32 PassowrdId { get; set; }
        public ValidTime ValidStatus { get; set; }
        public Boolean Status { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public Int32 Day { get; set; }
        public String Password { get; set; }
    }

    public class AccessControlLockUsersModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    public class AccessControlScheduleUsersModel
    {
        public AccessControlScheduleModel scheduleModel { get; set; }
        public string Name { get; set; }
    }
}
