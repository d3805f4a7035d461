using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using Xunit;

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
            // The relay; the phone (.1), the devices' LAN (.2) and a pairing device's hotspot (.3) on a loopback net of this
            // run's own, so runs side by side on one machine don't take each other's datagrams.
            Environment.SetEnvironmentVariable("RALRONIA_RELAY", Server.Relay.Address);
            string net = "127." + (1 + Environment.ProcessId % 254) + "." + (Environment.ProcessId / 254 % 256) + ".";
            Environment.SetEnvironmentVariable("ANDROID_WIFI_IP", net + "1");
            Environment.SetEnvironmentVariable("RALRONIA_UAP_BROADCAST", net + "2");
            Environment.SetEnvironmentVariable("RALRONIA_UAP_AP", net + "3");
            Environment.SetEnvironmentVariable("ANDROID_WIFI_BROADCAST", net + "2");
            Environment.SetEnvironmentVariable("RALRONIA_WEATHER_URL", Server.Url + "/data/2.5/weather");
            // One phone for the run: what an app thread still reads after its test has ended is there.
            string phone = Path.Combine(Path.GetTempPath(), "jalsanor-phone-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ANDROID_DATA", phone);
            // Its database where SplashActivity puts it, for tests that open a screen past the splash.
            DBContext.dbpath = Path.Combine(Directory.CreateDirectory(Path.Combine(phone, "files")).FullName, "nexiiodb.db");
        }

        /// <summary>The phone's database back to its seed and no stored sign-in.</summary>
        public static void ResetPhone()
        {
            Xamarin.Essentials.SecureStorage.Remove("MobileNumber");
            Xamarin.Essentials.SecureStorage.Remove("Password");
            DBContext.forceReplaceDB = true;
            DBContext.Instance.ReInitilize();
            DBContext.forceReplaceDB = false;
        }

        /// <summary>
        /// A new phone number signed up with this password the way the app does it, for tests that start signed in.
        /// </summary>
        public static string Register(string password)
        {
            var api = APIClient.Instance;
            var answers = new BlockingCollection<ServerMessageModel>();
            APIClientEvents.APIClientServerSignUpResponseEvent signUp = (s, e) => answers.Add(e.GetInfo());
            APIClientEvents.APIClientServerGetVerificationCodeResponseEvent getCode = (s, e) => answers.Add(e.GetInfo());
            APIClientEvents.APIClientServerCheckVerificationCodeResponseEvent checkCode = (s, e) => answers.Add(e.GetInfo());
            APIClientEvents.APIClientServerSetPasswordResponseEvent setPassword = (s, e) => answers.Add(e.GetInfo());
            api.ServerSignUpResponseEvent += signUp;
            api.ServerGetVerificationCodeResponseEvent += getCode;
            api.ServerCheckVerificationCodeResponseEvent += checkCode;
            api.ServerSetPasswordResponseEvent += setPassword;
            try
            {
                string phone = "0912" + Random.Shared.Next(10000000).ToString("D7");
                Action<Action> ask = request => { request(); Assert.True(answers.TryTake(out _, TimeSpan.FromSeconds(10)), "no answer"); };
                ask(() => api.SignUpRequest(phone));
                ask(() => api.GetVerificationCodeRequest(phone));
                ask(() => api.CheckVerificationCodeRequest(phone, Server.Accounts.SentCode(phone)));
                ask(() => api.SetPasswordRequest(phone, password));
                return phone;
            }
            finally
            {
                api.ServerSignUpResponseEvent -= signUp;
                api.ServerGetVerificationCodeResponseEvent -= getCode;
                api.ServerCheckVerificationCodeResponseEvent -= checkCode;
                api.ServerSetPasswordResponseEvent -= setPassword;
            }
        }
    }

    [CollectionDefinition("Cloud")]
    public class CloudCollection
    {
    }
}
