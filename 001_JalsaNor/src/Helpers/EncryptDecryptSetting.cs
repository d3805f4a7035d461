/*
 * Encodes text reversibly: each UTF-8 byte is XORed with one fixed byte, the result is
 * Base64-encoded, and Decrypt runs those steps backwards.
 */
using System;
using System.Text;

namespace JalsaNor.Helpers
{
    public class EncryptDecryptSetting
    {
        public static string Encrypt(string text)
        {
            byte key = 0x53;
            string str = text;
            byte[] bytes = Encoding.UTF8.GetBytes(str);

            for (int i = 0; i < bytes.Length; i++)
            {
                // XOR with the same key undoes itself: "A" (0x41) becomes 0x12, which Base64
                // writes as "Eg==".
                bytes[i] = (byte)(bytes[i] ^ key);
            }

            return Convert.ToBase64String(bytes);

        }
        public static string Decrypt(string text)
        {
            byte key = 0x53;
            // Input that isn't valid Base64 throws FormatException here.
            byte[] bytes2 = System.Convert.FromBase64String(text);

            for (int i = 0; i < bytes2.Length; i++)
            {
                bytes2[i] = (byte)(bytes2[i] ^ key);
            }

            return Encoding.UTF8.GetString(bytes2);
        }
    }

}
