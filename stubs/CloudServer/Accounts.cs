// The cloud stand-in: /Api/io, the accounts part (sign up, SMS codes, password, sign in, profile, UAP code), state in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using MelsaLix;
using MelsaLix.Helper;
using MelsaLix.Models;
using MelsaLix.Models.APIModel;
using Newtonsoft.Json;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using ApiAction = MelsaLix.Models.CryptoModel.APIActionMode;

namespace CloudServer
{
    /// <summary>
    /// Decrypts a CryptoModel{ApiAction, ModelValue = AppUserModel} with the project's RalroNiaCrypto and
    /// answers with the paired *Answer action (the enum lists each request just before its answer) and a
    /// ServerMessageModel, encrypted the same way. The codes are the names the screens switch on.
    /// </summary>
    public sealed partial class Accounts
    {
        /// <summary>A code is good for the code screen's countdown (360 s); once checked, it allows one
        /// password to be set within ten minutes.</summary>
        static readonly TimeSpan CodeLife = TimeSpan.FromSeconds(360), CheckedLife = TimeSpan.FromMinutes(10);

        /// <summary>A phone that started signing up has a User; it is registered once it has a password.</summary>
        sealed class User
        {
            public string PasswordHash;
            public CUModel Profile = new CUModel();
            public string UapCode;
        }

        readonly object gate = new object();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<string, (string Code, DateTime Until)> codes = new Dictionary<string, (string, DateTime)>();
        readonly Dictionary<string, DateTime> checkedUntil = new Dictionary<string, DateTime>();

        /// <summary>The last code texted to this phone and not yet used, or null: what its owner reads.</summary>
        public string SentCode(string phone)
        {
            lock (gate)
                return codes.TryGetValue(phone, out var sent) ? sent.Code : null;
        }

        internal string Answer(string value, string baseUrl = null)
        {
            CryptoModel request = value == null ? null : RalroNiaCrypto.Decrypt(value);
            if (request == null)
                return null;
            var user = JsonConvert.DeserializeObject<AppUserModel>(JsonConvert.SerializeObject(request.ModelValue)) ?? new AppUserModel();
            ServerMessageModel message;
            lock (gate)
                message = Handle(request.ApiAction, user, baseUrl);
            Console.WriteLine(request.ApiAction + " " + user.CellPhoneNumber + ": " + message.Description);
            return RalroNiaCrypto.Encrypt(new CryptoModel { ApiAction = request.ApiAction + 1, ModelValue = message });
        }

        ServerMessageModel Handle(ApiAction action, AppUserModel m, string baseUrl)
        {
            string phone = m.CellPhoneNumber?.Trim() ?? "";
            users.TryGetValue(phone, out User user);
            bool registered = user?.PasswordHash != null;
            switch (action)
            {
                case ApiAction.SignUpRequest:
                    if (phone.TrimStart('+').Length == 0 || !phone.TrimStart('+').All(char.IsDigit))
                        return Say(ServerResponseCode.Failed, "Not a phone number");
                    if (registered)
                        return Say(ServerResponseCode.UserExist, "This phone already has an account");
                    users.TryAdd(phone, new User());
                    return Say(ServerResponseCode.Succeed, "Sign-up started; the phone is to be verified");
                case ApiAction.GetVerificationCodeRequest:
                    if (user == null)
                        return Say(ServerResponseCode.VerificationCodeDontMatch, "No account or sign-up for this phone; no code sent");
                    string code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
                    codes[phone] = (code, DateTime.UtcNow + CodeLife);
                    Console.WriteLine("SMS to " + phone + ": " + code);
                    return Say(ServerResponseCode.Succeed, "Code sent");
                case ApiAction.CheckVerificationCodeRequest:
                    if (!codes.TryGetValue(phone, out var sent) || sent.Until < DateTime.UtcNow || sent.Code != m.VerificationCode?.Trim())
                        return Say(ServerResponseCode.VerificationCodeDontMatch, "The code does not match");
                    codes.Remove(phone);
                    checkedUntil[phone] = DateTime.UtcNow + CheckedLife;
                    return Say(ServerResponseCode.Successful, "Code verified");
                case ApiAction.SetPasswordRequest:
                    if (user == null || !checkedUntil.TryGetValue(phone, out DateTime until) || until < DateTime.UtcNow || string.IsNullOrEmpty(m.HashsPassword))
                        return Say(ServerResponseCode.Invalid, "Verify the phone with a code first");
                    checkedUntil.Remove(phone);
                    user.PasswordHash = m.HashsPassword;
                    return Say(ServerResponseCode.Valid, "Password set");
                case ApiAction.SignInRequest:
                    if (!registered)
                        return Say(ServerResponseCode.UserNotFound, "No account for this phone");
                    if (user.PasswordHash != m.HashsPassword)
                        return Say(ServerResponseCode.NotPass, "Wrong password");
                    return Say(ServerResponseCode.Succeed, "Signed in");
                case ApiAction.CheckUserExistRequest:
                    return registered ? Say(ServerResponseCode.Succeed, "The account exists") : Say(ServerResponseCode.UserNotFound, "No account for this phone");
                case ApiAction.GetProfileRequest:
                    return registered ? Say(ServerResponseCode.Ok, JsonConvert.SerializeObject(user.Profile)) : Say(ServerResponseCode.NotOk, "No account for this phone");
                case ApiAction.SetProfileRequest:
                    if (!registered)
                        return Say(ServerResponseCode.NotOk, "No account for this phone");
                    CUModel profile = null;
                    try { profile = JsonConvert.DeserializeObject<CUModel>(m.AdditionalData ?? ""); } catch (JsonException) { }
                    if (profile == null)
                        return Say(ServerResponseCode.NotOk, "The profile can't be read");
                    user.Profile = profile;
                    return Say(ServerResponseCode.Ok, "Profile saved");
                case ApiAction.GetUAPCodeRequest:
                    if (!registered)
                        return Say(ServerResponseCode.ActionError, "No account for this phone");
                    user.UapCode ??= NewUapCode();
                    return Say(ServerResponseCode.ActionSuccess, user.UapCode);
                default:
                    return HandleDevice(action, m, phone, registered, baseUrl);
            }
        }

        static ServerMessageModel Say(ServerResponseCode code, string description)
        {
            return new ServerMessageModel { ResponseCode = code, Description = description };
        }

        /// <summary>The project's serial rule, UAPDataTools.UAPSerialMaker (the time to the second and its check digits); a serial
        /// already given to a phone waits for the next second.</summary>
        string NewUapCode()
        {
            string serial = UAPDataTools.UAPSerialMaker();
            for (; users.Values.Any(u => u.UapCode == serial); serial = UAPDataTools.UAPSerialMaker())
                Thread.Sleep(100);
            return serial;
        }
    }
}
