using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Android.Host;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Fragments;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using UapDevice;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>One account whose cloud has a device of each kind the control screens drive, all on the home Wi-Fi in the
    /// device stand-in (127.0.0.2 and the relay).</summary>
    public sealed class ControlFixture : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "jalsanor-control-" + Guid.NewGuid().ToString("N"));
        public readonly Devices Devices;
        public readonly string Phone;

        public ControlFixture()
        {
            Environment.SetEnvironmentVariable("ANDROID_DATA", Data);
            var setup = new Setup { Relay = TestCloud.Server.Relay.Address };
            setup.Networks.Add(new Network { Ssid = "HomeWiFi", Password = "secret" });
            foreach (string kind in new[] { "switch2", "socket", "dimmer", "curtain", "curtainswitch", "hvac", "rgbcw", "oven", "doorsensor", "doorlock", "touchpanel" })
                setup.Devices.Add(new DeviceSpec { Type = kind, Wifi = "HomeWiFi" });
            Devices = Devices.Start(setup, _ => { });
            Phone = NewAccount();
            foreach (var d in Devices.All)
                Assert.True(TestCloud.Server.Accounts.RegisterDevice(Phone, d.Uid.ToLowerInvariant(), d.ProductCode));
        }

        public Device this[string kind] => Devices.All.First(d => d.Kind == kind);

        /// <summary>A new account, signed up through APIClient with the code the cloud texted.</summary>
        static string NewAccount()
        {
            var answers = new BlockingCollection<ServerMessageModel>();
            void Got(object source, ServerResponseEvent e) => answers.Add(e.GetInfo());
            var api = APIClient.Instance;
            string number = "0914" + Random.Shared.Next(10000000).ToString("D7");
            api.ServerSignUpResponseEvent += Got;
            api.ServerGetVerificationCodeResponseEvent += Got;
            api.ServerCheckVerificationCodeResponseEvent += Got;
            api.ServerSetPasswordResponseEvent += Got;
            try
            {
                foreach (Action step in new Action[] { () => api.SignUpRequest(number), () => api.GetVerificationCodeRequest(number),
                    () => api.CheckVerificationCodeRequest(number, TestCloud.Server.Accounts.SentCode(number)), () => api.SetPasswordRequest(number, "secret1") })
                {
                    step();
                    Assert.True(answers.TryTake(out _, TimeSpan.FromSeconds(10)));
                }
            }
            finally
            {
                api.ServerSignUpResponseEvent -= Got;
                api.ServerGetVerificationCodeResponseEvent -= Got;
                api.ServerCheckVerificationCodeResponseEvent -= Got;
                api.ServerSetPasswordResponseEvent -= Got;
            }
            return number;
        }

        public void Dispose()
        {
            Devices.Dispose();
        }
    }

    /// <summary>
    /// The control jobs (D1–D5, D9–D12) as a user does them: the home screen syncs the account's devices, a tile opens the
    /// device's screen, the page calls its JavaScript interface, the device stand-in changes state and answers, and the
    /// screen calls the page's script with the answer.
    /// </summary>
    [Collection("Cloud")]
    public class ControlTests : IClassFixture<ControlFixture>, IDisposable
    {
        readonly ControlFixture fixture;
        readonly HostDriver host;

        public ControlTests(ControlFixture fixture)
        {
            this.fixture = fixture;
            Environment.SetEnvironmentVariable("ANDROID_DATA", fixture.Data);
            host = new HostDriver { Output = null };
        }

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>The phone signed in to the fixture's account: the app goes from the splash to the home screen, which
        /// syncs the account's devices into its database and shows their tiles.</summary>
        void SignIn()
        {
            Directory.CreateDirectory(Path.Combine(fixture.Data, "files"));
            DBContext.dbpath ??= Path.Combine(fixture.Data, "files", "nexiiodb.db");
            DBContext.forceReplaceDB = true;
            DBContext.Instance.ReInitilize();
            DBContext.forceReplaceDB = false;
            Xamarin.Essentials.SecureStorage.SetAsync("MobileNumber", fixture.Phone).Wait();
            Xamarin.Essentials.SecureStorage.SetAsync("Password", "secret1").Wait();
            host.StartMain();
            // the sync says how many devices it added
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity, 20000), host.Screen());
            host.Click("tvDisAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && Tiles().Length == fixture.Devices.All.Count), host.Screen());
        }

        /// <summary>The device tiles of the room shown, by the uid of their device.</summary>
        string[] Tiles() => host.OnUi(() =>
        {
            var list = host.FindView<LinearLayout>("recyclerView");
            return list == null ? new string[0] : Enumerable.Range(0, list.ChildCount)
                .Select(i => RoomFragmnet.DevicesInFragments.LastOrDefault(k => k.Value == list.GetChildAt(i)).Key?.ToLowerInvariant()).ToArray();
        });

        /// <summary>Taps the device's tile; its screen has loaded its page.</summary>
        void Open(Device d)
        {
            host.Item("recyclerView", Array.IndexOf(Tiles(), d.Uid.ToLowerInvariant()));
            Assert.True(host.WaitUntil(() => Page()?.Data != null && Scripts().Any()), host.Screen());
        }

        WebView Page() => host.OnUi(() => host.FindView<WebView>("webView"));

        string[] Scripts() => Page()?.Scripts.ToArray() ?? new string[0];

        bool Called(string script, int timeout = 10000) => host.WaitUntil(() => Scripts().Any(s => s.Contains(script)), timeout);

        string Uid(string kind) => fixture[kind].Uid.ToLowerInvariant();

        string ErrorShown() => host.OnUi(() => host.FindView<View>("llError")?.IsShown == true ? host.FindView<TextView>("tvError").Text : null);

        string String(int id) => host.OnUi(() => host.TopActivity.Resources.GetString(id));

        /// <summary>Back to the home screen, whose tiles are built anew.</summary>
        void Home()
        {
            host.Back();
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && Tiles().Length > 0), host.Screen());
        }

        [Fact]
        public void D1_SwitchChannelTwoGoesOnAndOffTheSocketOnAndAnUnansweringSocketShowsOffline()
        {
            SignIn();
            var light = fixture["switch2"];
            Open(light);
            Assert.True(Called("ChangeStatus({\"deviceID\":\"" + Uid("switch2") + "\",\"totalChannels\":2,\"ChannelsStatus\":[0,0]"));
            host.Js("ChangeSwitchState", Uid("switch2"), "2", "100");
            Assert.True(Called("\"ChannelsStatus\":[0,100],\"ActChannelNo\":2,\"ActChannelStatus\":100"), string.Join("\n", Scripts()));
            Assert.Equal(new[] { 0, 100 }, light.Channels);
            host.Js("ChangeSwitchState", Uid("switch2"), "2", "0");
            Assert.True(Called("\"ChannelsStatus\":[0,0],\"ActChannelNo\":2,\"ActChannelStatus\":0"));
            Assert.Equal(new[] { 0, 0 }, light.Channels);
            Assert.Null(ErrorShown());

            Home();
            var socket = fixture["socket"];
            Open(socket);
            host.Js("ChangeSocketState", Uid("socket"), "1", "100");
            Assert.True(Called("\"ChannelsStatus\":[100],\"ActChannelNo\":1"));
            Assert.Equal(100, socket.Channels[0]);

            Home();
            fixture.Devices.Power(socket, false);
            try
            {
                Open(socket);
                Assert.True(host.WaitUntil(() => ErrorShown() != null), host.Screen());
                Assert.Equal(String(Resource.String.DeviceNotResponse), ErrorShown());
                Assert.Equal(0, DB_Device.DeviceInfo(socket.Uid.ToLowerInvariant()).F_Extra12);
            }
            finally
            {
                fixture.Devices.Power(socket, true);
            }
        }
    }
}
