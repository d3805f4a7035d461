using System;
using System.Security.Cryptography;
using System.Text;
using MelsaLix.Models;
using Newtonsoft.Json;
using UpdateHandler.Helpers;

namespace MelsaLix.Helper
{
    /// <summary>
    /// The cloud API's envelope cipher: the JSON CryptoModel, stamped with the UTC time, through
    /// UpdateCrypto's cipher; answers older than 10 seconds are refused (null), as for the update API.
    /// </summary>
    internal static class RalroNiaCrypto
    {
        public static string Encrypt(CryptoModel model)
        {
            try
            {
                model.VariationTime = DateTime.UtcNow;
                return UpdateCrypto.Encrypt(JsonConvert.SerializeObject(model), UpdateCrypto.PassPhrase);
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
                CryptoModel resultModel = JsonConvert.DeserializeObject<CryptoModel>(UpdateCrypto.Decrypt(cryptoString, UpdateCrypto.PassPhrase));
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
        /// Password hash sent instead of the password: SHA-256 as upper-case hex.
        /// </summary>
        public static string GetHashString(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
        }
    }
}
