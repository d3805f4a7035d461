/*
 * Wraps data in passphrase-based Rijndael encryption, and builds or checks hex serials that end in
 * a summed checksum. Encrypt(CryptoModel) stamps the model with UTC time, serializes it to JSON
 * and calls the string Encrypt. Decrypt(CryptoModel) reverses that and drops stale results. Both
 * string methods share one byte layout and one key derivation, and both end in Rijndael256.
 * UAPSerialMaker and UniqueIDCRCChecker apply the same checksum to hex parsed by
 * StringToByteArray.
 */
namespace UpdateHandler.Helpers
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json;
    using Models;
    using System.Linq;
    using Org.BouncyCastle.Crypto.Engines;
    using Org.BouncyCastle.Crypto.Modes;
    using Org.BouncyCastle.Crypto.Paddings;
    using Org.BouncyCastle.Crypto.Parameters;

    public static class UpdateCrypto
    {
        private const int Keysize = 256;

        private const int DerivationIterations = 500;

        public const string PassPhrase = "<your-passphrase>";

        public static string Encrypt(CryptoModel model)
        {
            try
            {
                // Overwrites the caller's timestamp, which Decrypt checks later; any failure here
                // is swallowed and returned as null.
                model.VariationTime = DateTime.UtcNow;
                var text = JsonConvert.SerializeObject(model);
                return Encrypt(text, PassPhrase);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static CryptoModel Decrypt(string cryptoString)
        {
            try
            {
                var text = Decrypt(cryptoString, PassPhrase);
                CryptoModel resultModel = JsonConvert.DeserializeObject<CryptoModel>(text);
                // Accepts only stamps less than ten seconds old by UTC, so sender and receiver
                // clocks must agree; malformed input, a wrong passphrase or JSON null all land in
                // the catch and give null.
                if (resultModel.VariationTime.AddSeconds(10) > DateTime.UtcNow)
                {
                    return resultModel;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// base64(salt ‖ iv ‖ Rijndael CBC/PKCS7 with a 256-bit block); .NET's RijndaelManaged
        /// refuses that block size, so BouncyCastle's engine does the cipher. RalroNiaCrypto uses it too.
        /// </summary>
        public static string Encrypt(string plainText, string passPhrase)
        {
            // Salt and IV are drawn fresh on every call, so the same text encrypts differently
            // each time.
            byte[] array = Generate256BitsOfRandomEntropy();
            byte[] array2 = Generate256BitsOfRandomEntropy();
            byte[] bytes = Encoding.UTF8.GetBytes(plainText);
            using (Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(passPhrase, array, DerivationIterations))
            {
                // Output is 32 salt bytes, 32 IV bytes, then ciphertext padded by PKCS7 to a
                // multiple of 32, with a full block added when the text is already aligned: 10
                // UTF-8 bytes become 32, giving 96 bytes, or 128 base64 characters.
                byte[] bytes2 = rfc2898DeriveBytes.GetBytes(Keysize / 8);
                byte[] array3 = array;
                array3 = array3.Concat(array2).ToArray<byte>();
                array3 = array3.Concat(Rijndael256(true, bytes2, array2, bytes)).ToArray<byte>();
                return Convert.ToBase64String(array3);
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] array = Convert.FromBase64String(cipherText);
            // Offsets match Encrypt: bytes 0–31 are the salt, 32–63 the IV and the rest the
            // ciphertext; base64 or unpadding failures throw to the caller.
            byte[] salt = array.Take(Keysize / 8).ToArray<byte>();
            byte[] rgbIV = array.Skip(Keysize / 8).Take(Keysize / 8).ToArray<byte>();
            byte[] array2 = array.Skip(Keysize / 4).Take(array.Length - Keysize / 4).ToArray<byte>();
            using (Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(passPhrase, salt, DerivationIterations))
            {
                byte[] bytes = rfc2898DeriveBytes.GetBytes(Keysize / 8);
                byte[] array3 = Rijndael256(false, bytes, rgbIV, array2);
                return Encoding.UTF8.GetString(array3, 0, array3.Length);
            }
        }

        private static byte[] Rijndael256(bool forEncryption, byte[] key, byte[] iv, byte[] input)
        {
            // RijndaelEngine(256) sets a 32-byte block, so the IV must be 32 bytes, not AES's 16.
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(Keysize)), new Pkcs7Padding());
            cipher.Init(forEncryption, new ParametersWithIV(new KeyParameter(key), iv));
            return cipher.DoFinal(input);
        }

        private static byte[] Generate256BitsOfRandomEntropy()
        {
            byte[] array = new byte[32];
            using (RNGCryptoServiceProvider rngcryptoServiceProvider = new RNGCryptoServiceProvider())
            {
                rngcryptoServiceProvider.GetBytes(array);
            }
            return array;
        }

        public static string UAPSerialMaker()
        {
            // Each of six UTC date fields becomes two upper-case hex digits, e.g. minute 45 gives
            // 2D; every field is at most 99 (0x63), so the prefix is always 12 characters and the
            // checksum makes 16.
            string tempString = Convert.ToInt32(DateTime.UtcNow.ToString("yy")).ToString("X2") + Convert.ToInt32(DateTime.UtcNow.ToString("MM")).ToString("X2") + Convert.ToInt32(DateTime.UtcNow.ToString("dd")).ToString("X2") + Convert.ToInt32(DateTime.UtcNow.ToString("HH")).ToString("X2") + Convert.ToInt32(DateTime.UtcNow.ToString("mm")).ToString("X2") + Convert.ToInt32(DateTime.UtcNow.ToString("ss")).ToString("X2");
            var tempString2 = tempString + UniqueIDCRCMaker(tempString);
            return tempString2;
        }

        static string UniqueIDCRCMaker(string serial)
        {
            byte[] data = StringToByteArray(serial);
            // Seeded with 51, each byte adds b*33 + b%33, e.g. 0x2D (45) adds 1485 + 12 = 1497;
            // six bytes of at most 99 stay below 0xFFFF, so X4 always gives four digits.
            int crc16 = 51;
            for (int i = 0; i < data.Length; i++)
            {
                crc16 += (data[i] * 33 + (data[i] % 33));
            }
            return crc16.ToString("X4");
        }

        /// <summary>
        /// Checks the CRC of the given serial
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        public static bool UniqueIDCRCChecker(string serial)
        {
            // Sums the first six decoded bytes as UniqueIDCRCMaker does and compares the result
            // case-insensitively with characters 12–15; non-hex input throws rather than returning
            // false.
            if (serial.Length == 16)
            {
                byte[] data = StringToByteArray(serial);
                int crc16 = 51;
                for (int i = 0; i < data.Length - 2; i++)
                {
                    crc16 += (data[i] * 33 + (data[i] % 33));
                }
                if (crc16.ToString("X4").ToLower() == serial.Substring(12, 4).ToLower())
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public static byte[] StringToByteArray(string hex)
        {
            // Parses each pair of characters at even indexes as a base-16 byte, e.g. "1A2B" gives
            // {0x1A, 0x2B}; an odd length throws on the last Substring.
            return Enumerable.Range(0, hex.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                     .ToArray();
        }


        /// <summary>
        /// decrypts the given data array
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] DecryptUAP(byte[] data)
        {
            // Walks from the last byte down, so each step subtracts the still-encoded preceding
            // byte; per byte it reverses the bits, adds 64 plus the index and subtracts either
            // that byte or, at index 0, 66 plus the last index, all wrapping modulo 256. Example:
            // {0x01} gives 0x80, then 192, then 126; empty input gives an empty array.
            var list = new System.Collections.Generic.List<byte>();
            int counter = data.Length;
            int end = counter - 1;
            while (counter > 0)
            {
                counter--;
                byte ret = data[counter];
                ret = SwapBit(ret);
                ret += (byte)(64 + counter);
                if (counter == 0)
                    ret -= (byte)(66 + end);
                else
                    ret -= data[counter - 1];
                list.Add(ret);
            }
            // Bytes were collected last-first, so reversing restores input order.
            list.Reverse();
            return list.ToArray();
        }

        /// <summary>
        /// Creates a new byte whose bit order is reversed from the given one
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte SwapBit(byte data)
        {
            // BitArray index 0 is the least significant bit, so mapping j to 7 - j mirrors the
            // byte, e.g. 0x0D becomes 0xB0.
            BitArray reverseBit = new BitArray(8, false);
            BitArray dataBit = new BitArray(new byte[] { data });

            for (int j = 0; j < 8; j++)
            {
                reverseBit[7 - j] = dataBit[j];
            }
            byte[] val = new byte[1];
            reverseBit.CopyTo(val, 0);
            return val[0];
        }
    }
}
