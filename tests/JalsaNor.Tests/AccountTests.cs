/*
 * Drives the account screens end to end through HostDriver, which starts activities, types into
 * and clicks views by id and polls conditions, against the cloud that TestCloud.Server runs. The
 * constructor gives each test a fresh host and empties the stored credentials. The helpers chain
 * the screens in the order a user meets them: welcome, sign-in with its dial code, code entry,
 * then password. The texted code is read from TestCloud.Server.Accounts. Calls another phone would
 * make go straight to /Api/io through Elsewhere, and one test starts a second console host process
 * whose API address refuses connections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Android.Host;
using Android.Webkit;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using MelsaLix;
using MelsaLix.Helper;
using MelsaLix.Models;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xunit;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using ApiAction = MelsaLix.Models.CryptoModel.APIActionMode;

namespace JalsaNor.Tests
{
    /// <summary>
    /// The account jobs through the screens, with the cloud stand-in: sign up, sign in, stay signed in,
    /// forgot and change password, sign out, privacy policy. The SMS code is read where the user would
    /// read it, from what the stand-in texted.
    /// </summary>
    [Collection("Cloud")]
    public class AccountTests : IDisposable
    {
        /// <summary>
        /// Not readonly because OpenAppUntil replaces it with a new host; Dispose releases
        /// whichever host is current at the end.
        /// </summary>
        HostDriver host;

        public AccountTests()
        {
            host = new HostDriver { Output = null };
            // With both keys gone, StartMain lands on the welcome screen instead of signing in
            // silently, unless a test calls StoreCredentials first.
            SecureStorage.Remove("MobileNumber");
            SecureStorage.Remove("Password");
            // The code screen sends at most four codes an hour from one phone; each test starts with none sent.
            StorageHelper.DeleteLocalStorage("verificationCodeTry");
        }

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Eleven digits: 0912 and Next's value padded to seven, so 42 gives 09120000042.
        /// </summary>
        static string NewPhone() => "0912" + Random.Shared.Next(10000000).ToString("D7");

        string Text(string id) => host.FindView<TextView>(id).Text;

        /// <summary>
        /// Resolves through the current top activity, so an activity must already be started; the
        /// asserts compare view text with these resources, not with literal strings.
        /// </summary>
        string Str(int id) => host.TopActivity.Resources.GetString(id);

        /// <summary>The welcome screen's Register or Login, then the sign-in screen with its dial code filled.</summary>
        void OpenLogin(string button)
        {
            host.StartMain();
            // With no stored credentials the app opens on MainActivity; the tests use
            // registerButton to reach sign-up and tVlogin to reach sign-in.
            Assert.True(host.WaitUntil(() => host.TopActivity is MainActivity));
            host.Click(button);
            WaitForDialCode();
        }

        /// <summary>The sign-in screen fills the dial code from the IP location a second after it opens.</summary>
        void WaitForDialCode()
        {
            // Waiting for a non-empty tvCountryCode, not just for LoginActivity, keeps the caller
            // from typing before the dial code arrives.
            Assert.True(host.WaitUntil(() => host.TopActivity is LoginActivity && Text("tvCountryCode") != ""));
        }

        void SignIn(string phone, string password)
        {
            host.Type("etEmail", phone);
            host.Type("etPassword", password);
            // The agreement box is ticked before every sign-in click here, the separate process
            // test included.
            host.Check("cbAgree");
            host.Click("btnLogin");
        }

        /// <summary>The code screen sends a code as it opens; the user types what the cloud texted.</summary>
        void EnterTextedCode(string phone)
        {
            // SentCode stays null until the screen has sent a code, so this waits for both the
            // screen and the send. Typing the code alone moves on; no submit is clicked, as the
            // refusal test shows when PasswordActivity follows typing.
            Assert.True(host.WaitUntil(() => host.TopActivity is ValidateCodeActivity && TestCloud.Server.Accounts.SentCode(phone) != null));
            host.Type("etpin", TestCloud.Server.Accounts.SentCode(phone));
        }

        void SetPassword(string password, string again)
        {
            Assert.True(host.WaitUntil(() => host.TopActivity is PasswordActivity));
            host.Type("et_password", password);
            host.Type("et_repassword", again);
            host.Click("btn_setPassword");
        }

        void StoreCredentials(string phone, string password)
        {
            // These are the keys a new start reads for its silent sign-in, as A3 relies on; the
            // returned tasks are not awaited.
            SecureStorage.SetAsync("MobileNumber", phone);
            SecureStorage.SetAsync("Password", password);
        }

        /// <summary>
        /// Blocks on GetAsync. A removed key reads null, which A6 expects after sign-out, while A3
        /// expects empty strings after a refused silent sign-in.
        /// </summary>
        static string Stored(string key) => SecureStorage.GetAsync(key).Result;

        /// <summary>Me tab → profile → account settings.</summary>
        void OpenAccountSettings()
        {
            host.StartMain();
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity));
            host.Select("tablayout_homeactivity", 2);
            host.Click("rlProfile");
            host.Click("rl3");
            // The header check proves the three clicks reached account settings before the caller
            // clicks rl4 or rl6 there.
            Assert.Equal(Str(Resource.String.accountSetting), Text("tvToolbarHeader"));
        }

        [Fact]
        public void A1_SignUpWithTheTextedCodeAndAPasswordEndsOnTheSignInScreen()
        {
            string phone = NewPhone();
            OpenLogin("registerButton");
            host.Type("etEmail", phone);
            // Sign-up takes only the phone here; the password is set after the code.
            host.Click("btnLogin");
            EnterTextedCode(phone);
            SetPassword("secret1", "secret1");
            // The sign-in screen is told apart from the sign-up one by btnLogin's text, since both
            // are LoginActivity.
            Assert.True(host.WaitUntil(() => host.TopActivity is LoginActivity && Text("btnLogin") == Str(Resource.String.text_Login)));
            WaitForDialCode();
        }

        [Fact]
        public void A2_SignInWithATrailingSpaceOpensHomeAndKeepsTheTrimmedCredentialsForTheNextStart()
        {
            string phone = TestCloud.Register("secret1");
            OpenLogin("tVlogin");
            // The typed password ends in a space, yet home opens and the stored password has none,
            // so the trimmed value is both sent and kept.
            SignIn(phone, "secret1 ");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && Stored("Password") == "secret1"));
            Assert.Equal(phone, Stored("MobileNumber"));
            // A single activity means the welcome and sign-in screens were closed, not left under
            // home.
            Assert.Single(host.Activities);
            RestartSignedIn();
        }

        [Fact]
        public void A3_StoredCredentialsSignInSilentlyUntilThePasswordIsChangedElsewhere()
        {
            string phone = TestCloud.Register("secret1");
            StoreCredentials(phone, "secret1");
            RestartSignedIn();
            // The UAP code fetched at sign-in is both stored and set on UAPClient.
            Assert.Equal(Stored("UAPCode"), UAPClient.UAPCodeString);

            SetPasswordElsewhere(phone, "secret2");
            // The stored secret1 no longer signs in, so the new start lands on LoginActivity, and
            // both keys end as empty strings rather than being removed.
            OpenAppUntil(() => host.TopActivity is LoginActivity);
            Assert.True(host.WaitUntil(() => Stored("MobileNumber") == "" && Stored("Password") == ""));
            WaitForDialCode();
        }

        /// <summary>Opens the app anew, once, until the silent sign-in's answer has shown.</summary>
        void OpenAppUntil(Func<bool> answered)
        {
            // The old host is disposed before the next is made, so each start is a fresh app whose
            // silent sign-in runs on what secure storage holds.
            host.Dispose();
            host = new HostDriver { Output = null };
            host.StartMain();
            Assert.True(host.WaitUntil(answered));
        }

        /// <summary>The app opened anew signs in silently with the stored credentials: home, with the UAP code fetched.</summary>
        void RestartSignedIn()
        {
            // Removing UAPCode first makes its return proof that this start fetched it, not a
            // value left from an earlier sign-in.
            SecureStorage.Remove("UAPCode");
            OpenAppUntil(() => host.TopActivity is HomeActivity && Stored("UAPCode") != null);
        }

        [Fact]
        public void A4_ForgotPasswordSetsANewOneThatSignsIn()
        {
            string phone = TestCloud.Register("secret1");
            OpenLogin("tVlogin");
            host.Click("tvForgetPass");
            // Forgot password reuses the sign-in screen, so its dial code is waited for again
            // before typing.
            WaitForDialCode();
            host.Type("etEmail", phone);
            host.Click("btnLogin");
            EnterTextedCode(phone);
            SetPassword("secret2", "secret2");
            Assert.True(host.WaitUntil(() => host.TopActivity is LoginActivity && Text("btnLogin") == Str(Resource.String.text_Login)));
            WaitForDialCode();
            SignIn(phone, "secret2");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity));
        }

        [Fact]
        public void A5_ChangePasswordFromAccountSettingsStoresTheNewOneTrimmedSoTheNextStartSignsIn()
        {
            string phone = TestCloud.Register("secret1");
            StoreCredentials(phone, "secret1");
            OpenAccountSettings();
            host.Click("rl4");
            EnterTextedCode(phone);
            // Both fields end in a space; the assert below expects the stored password trimmed.
            SetPassword("secret2 ", "secret2 ");
            Assert.True(host.WaitUntil(() => host.TopActivity is PersonalCenterActivity && Stored("Password") == "secret2"));
            Assert.Equal(Str(Resource.String.accountSetting), Text("tvToolbarHeader"));
            // Another client signs in with the hash of the trimmed password, showing the cloud
            // holds the trimmed one too.
            Assert.Equal(ServerResponseCode.Succeed, Elsewhere(ApiAction.SignInRequest, new AppUserModel { CellPhoneNumber = phone, HashsPassword = RalroNiaCrypto.GetHashString("secret2") }));
            RestartSignedIn();
        }

        [Fact]
        public void A6_SignOutWipesThePhonesDataAndReturnsToTheWelcomeScreen()
        {
            string phone = TestCloud.Register("secret1");
            StoreCredentials(phone, "secret1");
            var place = new T_Place { F_Name = "Cabin" };
            Assert.True(DB_Place.AddPlace(place));
            // A place and a code-try count are seeded so the asserts after sign-out can show that
            // both were wiped.
            StorageHelper.SetVerificationCodeTry(1);
            OpenAccountSettings();
            host.Click("rl6");
            Assert.IsType<DeactiveAccountActivity>(host.TopActivity);
            Assert.Contains("class=\"sign_out\"", host.FindView<WebView>("wv").Data);

            host.Click("btnDone");
            Assert.True(host.WaitUntil(() => host.TopActivity is MainActivity));
            // Sign-out leaves only the welcome screen, with the credentials, the try count and the
            // seeded place all gone.
            Assert.Single(host.Activities);
            Assert.Null(Stored("MobileNumber"));
            Assert.Null(Stored("Password"));
            Assert.Null(StorageHelper.GetVerificationCodeTry());
            Assert.DoesNotContain(DB_Place.GetAllPlaces(), p => p.F_ID == place.F_ID && p.F_Name == "Cabin");
            // The welcome screen looks the IP location up again; the sign-in screen needs it.
            Assert.True(host.WaitUntil(() => StorageHelper.WeatherInfo() != null));
        }

        [Fact]
        public void A7_TheAgreementLinkShowsThePrivacyPolicy()
        {
            OpenLogin("tVlogin");
            host.Click("tvUserAgreement");
            // IsType checks the top activity at once, right after the click, with no wait.
            Assert.IsType<PrivacyPolicyActivity>(host.TopActivity);
            Assert.Equal(Str(Resource.String.privacyPolicyTitle), Text("tvToolbarHeader"));
            Assert.Contains("class=\"privacy_policy\"", host.FindView<WebView>("wv").Data);
        }

        [Fact]
        public void ShortPhoneTakenPhoneWrongPasswordUnknownPhoneWrongCodeAndUnequalPasswordsAreRefused()
        {
            string phone = TestCloud.Register("secret1");
            OpenLogin("registerButton");
            host.Type("etEmail", phone.Substring(0, 10));
            // Ten digits leave btnLogin disabled; typing the full number enables it.
            Assert.False(host.FindView<Button>("btnLogin").Enabled);
            host.Type("etEmail", phone);
            host.Click("btnLogin");
            // On sign-up, a phone already registered brings up a dialog, and tvAgree on it returns
            // to the sign-in screen.
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity));
            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is LoginActivity && Text("btnLogin") == Str(Resource.String.text_Login)));
            WaitForDialCode();

            SignIn(phone, "secret2");
            // A wrong password for a known phone shows ERR_UserNotFound.
            Assert.True(host.WaitUntil(() => Text("tvError") == Str(Resource.String.ERR_UserNotFound)));

            host.Click("tvForgetPass");
            WaitForDialCode();
            host.Type("etEmail", NewPhone());
            host.Click("btnLogin");
            // On forgot password, an unregistered phone shows ERR_UserNotFound2 and stays on the
            // screen.
            Assert.True(host.WaitUntil(() => Text("tvError") == Str(Resource.String.ERR_UserNotFound2)));
            host.Type("etEmail", phone);
            host.Click("btnLogin");
            Assert.True(host.WaitUntil(() => host.TopActivity is ValidateCodeActivity && TestCloud.Server.Accounts.SentCode(phone) != null));
            string code = TestCloud.Server.Accounts.SentCode(phone);
            // A wrong code one above the sent one, wrapped to six digits: 123456 gives 123457 and
            // 999999 gives 000000. The screen clears the field and stays open.
            host.Type("etpin", ((int.Parse(code) + 1) % 1000000).ToString("D6"));
            Assert.True(host.WaitUntil(() => Text("etpin") == ""));
            Assert.IsType<ValidateCodeActivity>(host.TopActivity);

            host.Type("etpin", code);
            Assert.True(host.WaitUntil(() => host.TopActivity is PasswordActivity));
            // The set-password button is disabled until the fields are filled.
            Assert.False(host.FindView<Button>("btn_setPassword").Enabled);
            SetPassword("secret2", "secret3");
            // Unequal passwords show password_error_match and keep PasswordActivity on top.
            Assert.Equal(Str(Resource.String.password_error_match), Text("tv_error"));
            Assert.IsType<PasswordActivity>(host.TopActivity);
        }

        [Fact]
        public void TheCodeScreenSendsAFourthCodeInAnHourButNotAFifth()
        {
            string phone = TestCloud.Register("secret1");
            // With three tries already counted, opening the screen sends the fourth code and
            // raises the count to 4. The second opening finds the limit, shows more3 and leaves
            // the count at 4.
            StorageHelper.SetVerificationCodeTry(3);
            // The phone reaches the code screen as the Value extra, bypassing the sign-in screen.
            host.Start("JalsaNor.Controller.ValidateCodeActivity", new[] { "Value=" + phone });
            Assert.True(host.WaitUntil(() => TestCloud.Server.Accounts.SentCode(phone) != null));
            host.Back();

            host.Start("JalsaNor.Controller.ValidateCodeActivity", new[] { "Value=" + phone });
            Assert.Equal(Str(Resource.String.more3), Text("tvContent"));
            Assert.Equal(4, StorageHelper.GetVerificationCodeTry().Value.tryNumber);
        }

        /// <summary>
        /// APIClient is one per process and reads RALRONIA_API_URL once, so the phone that can't reach the
        /// cloud is a second process: the console host on a phone of its own, its API address a loopback port
        /// that refuses. The failure comes back from APIClient as ActionTimeOut, which the sign-in screen shows.
        /// </summary>
        [Fact]
        public void AnUnreachableCloudShowsTheSignInScreensFailure()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A port from binding to port 0, freed again by Stop, so nothing listens and
            // connections to it are refused.
            int refusing = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Runs AndroidHost.dll from the test output folder with the dotnet that runs these
            // tests when DOTNET_HOST_PATH is set.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "AndroidHost.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            string data = Path.Combine(Path.GetTempPath(), "jalsanor-phone-" + Guid.NewGuid().ToString("N"));
            // A data folder of its own gives the second process empty storage, so it starts on the
            // welcome screen; finally deletes the folder.
            start.Environment["ANDROID_DATA"] = data;
            start.Environment["RALRONIA_API_URL"] = "http://127.0.0.1:" + refusing + "/Api/io";
            var screens = new StringBuilder();
            using var phone = Process.Start(start);
            // Output arrives on another thread, so appends and Shows' reads both lock the builder.
            phone.OutputDataReceived += (s, e) => { lock (screens) screens.AppendLine(e.Data); };
            phone.BeginOutputReadLine();
            try
            {
                Assert.True(Shows(phone, screens, "^== JalsaNor.MainActivity", 20000));
                // The welcome screen's IP look-up may still be on its way when the sign-in screen reads it.
                bool dialCode = false;
                // Up to three tries: click, wait 3 s for a filled dial code, and if it has not
                // come, go back to the welcome screen and click again.
                for (int i = 0; i < 3 && !dialCode; i++)
                {
                    phone.StandardInput.WriteLine("click tVlogin");
                    dialCode = Shows(phone, screens, "#tvCountryCode \"[^\"]+\"", 3000);
                    if (!dialCode)
                        phone.StandardInput.WriteLine("back");
                }
                Assert.True(dialCode);
                phone.StandardInput.WriteLine("type etEmail " + NewPhone());
                phone.StandardInput.WriteLine("type etPassword secret1");
                phone.StandardInput.WriteLine("check cbAgree");
                phone.StandardInput.WriteLine("click btnLogin");
                // The expected text is looked up in this process's resources, which the pattern
                // then expects the other process to print.
                string failed = host.Application.Resources.GetString(Resource.String.ERR_Failed);
                Assert.True(Shows(phone, screens, "^  TextView #tvError \"" + Regex.Escape(failed) + "\"", 10000));
                phone.StandardInput.WriteLine("quit");
                Assert.True(phone.WaitForExit(10000));
            }
            finally
            {
                // Kills the process tree if quit failed, then waits, so the data folder is no
                // longer in use when it is deleted.
                if (!phone.HasExited)
                    phone.Kill(true);
                phone.WaitForExit();
                Directory.Delete(data, true);
            }
        }

        /// <summary>Asks the console host for its screen until what it printed matches.</summary>
        static bool Shows(Process phone, StringBuilder screens, string pattern, int timeoutMillis)
        {
            // Sends "screen" every 250 ms until the deadline. The pattern is matched against all
            // output so far, and Multiline lets ^ anchor at each printed line.
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            while (DateTime.UtcNow < end)
            {
                lock (screens)
                {
                    if (Regex.IsMatch(screens.ToString(), pattern, RegexOptions.Multiline))
                        return true;
                }
                phone.StandardInput.WriteLine("screen");
                System.Threading.Thread.Sleep(250);
            }
            return false;
        }

        /// <summary>Another phone changes the password: a texted code, then the new password.</summary>
        static void SetPasswordElsewhere(string phone, string password)
        {
            // Each step asserts the code the cloud returns for it: Succeed for the code request,
            // Successful for the check, Valid for the new password.
            Assert.Equal(ServerResponseCode.Succeed, Elsewhere(ApiAction.GetVerificationCodeRequest, new AppUserModel { CellPhoneNumber = phone }));
            // The code is read right after the request, as the answer means it has been sent.
            string code = TestCloud.Server.Accounts.SentCode(phone);
            Assert.Equal(ServerResponseCode.Successful, Elsewhere(ApiAction.CheckVerificationCodeRequest, new AppUserModel { CellPhoneNumber = phone, VerificationCode = code }));
            Assert.Equal(ServerResponseCode.Valid, Elsewhere(ApiAction.SetPasswordRequest, new AppUserModel { CellPhoneNumber = phone, HashsPassword = RalroNiaCrypto.GetHashString(password) }));
        }

        /// <summary>
        /// A request from another phone, with its own client in the cloud API's form (an encrypted
        /// CryptoModel in the form field "value"), and the cloud's answer.
        /// </summary>
        static ServerResponseCode Elsewhere(ApiAction action, AppUserModel user)
        {
            using var http = new HttpClient();
            // The whole request, the action and the user model, is encrypted into the one form
            // field.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["value"] = RalroNiaCrypto.Encrypt(new CryptoModel { ApiAction = action, ModelValue = user }) });
            string answer = http.PostAsync(TestCloud.Server.Url + "/Api/io", form).Result.Content.ReadAsStringAsync().Result;
            // The decrypted ModelValue is serialised and parsed again, turning whatever object it
            // came back as into a ServerMessageModel to read ResponseCode from.
            return JsonConvert.DeserializeObject<ServerMessageModel>(JsonConvert.SerializeObject(RalroNiaCrypto.Decrypt(answer).ModelValue)).ResponseCode;
        }
    }
}
