using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using MelsaLix.Helper;
using MelsaLix.Models;
using MelsaLix.Models.APIModel;
using Newtonsoft.Json;
using Xunit;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using ApiAction = MelsaLix.Models.CryptoModel.APIActionMode;

namespace JalsaNor.Tests
{
    /// <summary>
    /// One cloud stand-in for the whole test run, on a free loopback port. It starts when this assembly
    /// loads, before any test touches APIClient.Instance (a singleton that reads RALRONIA_API_URL once).
    /// Tests that talk to it join the "Cloud" collection, so APIClient's shared request state is used by
    /// one test at a time.
    /// </summary>
    public static class TestCloud
    {
        public static CloudServer.Server Server { get; private set; }

        [ModuleInitializer]
        internal static void Start()
        {
            Server = CloudServer.Server.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("RALRONIA_API_URL", Server.Url + "/Api/io");
            Environment.SetEnvironmentVariable("RALRONIA_UPDATE_URL", Server.Url + "/Api/CheckAppUpdate");
            Environment.SetEnvironmentVariable("RALRONIA_IPLOCATION_URL", Server.Url + "/json");
            // One phone for the run: what an app thread still reads after its test has ended is there.
            Environment.SetEnvironmentVariable("ANDROID_DATA", Path.Combine(Path.GetTempPath(), "jalsanor-phone-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// A new phone number signed up with this password (sign up, the texted code, the password), for tests
        /// that start signed in.
        /// </summary>
        public static string Register(string password)
        {
            string phone = "0912" + Random.Shared.Next(10000000).ToString("D7");
            Assert.Equal(ServerResponseCode.Succeed, Send(ApiAction.SignUpRequest, new AppUserModel { CellPhoneNumber = phone }));
            Assert.Equal(ServerResponseCode.Succeed, Send(ApiAction.GetVerificationCodeRequest, new AppUserModel { CellPhoneNumber = phone }));
            Assert.Equal(ServerResponseCode.Successful, Send(ApiAction.CheckVerificationCodeRequest, new AppUserModel { CellPhoneNumber = phone, VerificationCode = Server.Accounts.SentCode(phone) }));
            Assert.Equal(ServerResponseCode.Valid, Send(ApiAction.SetPasswordRequest, new AppUserModel { CellPhoneNumber = phone, HashsPassword = RalroNiaCrypto.GetHashString(password) }));
            return phone;
        }

        /// <summary>
        /// One request from another phone in the cloud API's form (an encrypted CryptoModel in the form field
        /// "value"), and the cloud's answer. Not through the app's APIClient: its requests share one form
        /// dictionary, so a request sent while the app sends its own can spoil either.
        /// </summary>
        internal static ServerResponseCode Send(ApiAction action, AppUserModel user)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["value"] = RalroNiaCrypto.Encrypt(new CryptoModel { ApiAction = action, ModelValue = user }) });
            string answer = Http.PostAsync(Server.Url + "/Api/io", form).Result.Content.ReadAsStringAsync().Result;
            return JsonConvert.DeserializeObject<ServerMessageModel>(JsonConvert.SerializeObject(RalroNiaCrypto.Decrypt(answer).ModelValue)).ResponseCode;
        }

        static readonly HttpClient Http = new HttpClient();
    }

    [CollectionDefinition("Cloud")]
    public class CloudCollection
    {
    }
}
