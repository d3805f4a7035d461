using System;
using System.Linq;
using Android.Host;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Fragments;
using MelsaLix;
using MelsaLix.Models.DbModel;
using UapDevice;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>One account whose cloud has a device of each kind given, all on the home Wi-Fi in the device stand-in (at
    /// the run's addresses and on the relay).</summary>
    public abstract class DevicesFixture : IDisposable
    {
        public readonly Devices Devices;
        public readonly string Phone;

        protected DevicesFixture(params string[] kinds)
        {
            var setup = new Setup
            {
                Lan = Environment.GetEnvironmentVariable("RALRONIA_UAP_BROADCAST"),
                Hotspot = Environment.GetEnvironmentVariable("RALRONIA_UAP_AP"),
                Phone = Environment.GetEnvironmentVariable("ANDROID_WIFI_IP"),
                Relay = TestCloud.Server.Relay.Address
            };
            setup.Networks.Add(new Network { Ssid = "HomeWiFi", Password = "secret" });
            foreach (string kind in kinds)
                setup.Devices.Add(new DeviceSpec { Type = kind, Wifi = "HomeWiFi" });
            Devices = Devices.Start(setup, _ => { });
            Phone = TestCloud.Register("secret1");
            foreach (var d in Devices.All)
                Assert.True(TestCloud.Server.Accounts.RegisterDevice(Phone, d.Uid.ToLowerInvariant(), d.ProductCode));
        }

        public Device this[string kind] => Devices.All.First(d => d.Kind == kind);

        public void Dispose()
        {
            Devices.Dispose();
        }
    }

    /// <summary>A device of each kind the control screens drive.</summary>
    public sealed class ControlFixture : DevicesFixture
    {
        public ControlFixture() : base("switch2", "socket", "dimmer", "curtain", "curtainswitch", "hvac", "rgbcw", "oven", "doorsensor", "doorlock", "touchpanel") { }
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
            host = new HostDriver { Output = null };
        }

        public void Dispose()
        {
            host.Dispose();
            TestCloud.ResetPhone();
        }


        /// <summary>The phone signed in to the fixture's account: the app goes from the splash to the home screen, which
        /// syncs the account's devices into its database and shows their tiles.</summary>
        void SignIn()
        {
            TestCloud.ResetPhone();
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
        void Open(Device d) => Opened(() => host.Item("recyclerView", Array.IndexOf(Tiles(), d.Uid.ToLowerInvariant())));

        /// <summary>Does what opens a device screen and waits for the new screen's page to load.</summary>
        void Opened(Action open)
        {
            var before = host.OnUi(() => host.Activities.ToList());
            open();
            Assert.True(host.WaitUntil(() => (screen = host.OnUi(() => host.Activities.OfType<Controller.Base.BaseWebActivity>().LastOrDefault(a => !before.Contains(a)))) != null), host.Screen());
            Assert.True(host.WaitUntil(() => Page()?.Data != null && Scripts().Any()), host.Screen());
        }

        Controller.Base.BaseWebActivity screen;

        /// <summary>The page of the device screen opened last (a dialog may be over it).</summary>
        WebView Page() => host.OnUi(() => screen?.FindViewById<WebView>(Resource.Id.webView));

        string[] Scripts() => Page()?.Scripts.ToArray() ?? new string[0];

        // A command reaches a device twice, by UDP and by the relay (the app sends both), and the page may hear the answer
        // before the device stand-in has recorded the change: device states are awaited, not read at once.

        /// <summary>The page's script was called with this (JSON that the screen escaped for HTML is read as JSON).</summary>
        bool Called(string script, int timeout = 10000) => host.WaitUntil(() => Scripts().Any(s => s.Replace("\\u0022", "\"").Contains(script)), timeout);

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
            int first = light.Channels[0];
            Open(light);
            Assert.True(Called("ChangeStatus({\"deviceID\":\"" + Uid("switch2") + "\",\"totalChannels\":2,\"ChannelsStatus\":[" + first + ",0]"), All());
            host.Js("ChangeSwitchState", Uid("switch2"), "2", "100");
            Assert.True(Called("\"ChannelsStatus\":[" + first + ",100],\"ActChannelNo\":2,\"ActChannelStatus\":100"), All());
            Assert.True(host.WaitUntil(() => light.Channels[1] == 100), All());
            host.Js("ChangeSwitchState", Uid("switch2"), "2", "0");
            Assert.True(Called("\"ChannelsStatus\":[" + first + ",0],\"ActChannelNo\":2,\"ActChannelStatus\":0"), All());
            Assert.True(host.WaitUntil(() => light.Channels[1] == 0), All());
            Assert.Null(ErrorShown());

            Home();
            var socket = fixture["socket"];
            Open(socket);
            host.Js("ChangeSocketState", Uid("socket"), "1", "100");
            Assert.True(Called("\"ChannelsStatus\":[100],\"ActChannelNo\":1"));
            Assert.True(host.WaitUntil(() => socket.Channels[0] == 100), All());

            Home();
            fixture.Devices.Power(socket, false);
            // what the socket said before (its copies by the relay too) has arrived
            host.Wait(1500);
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

        string All() => host.Screen() + "\n" + string.Join("\n", Scripts()) + "\n" + string.Join("\n", fixture.Devices.Printed);

        [Fact]
        public void D2_TheDimmerGoesTo40PercentAndShowsItsMinimum()
        {
            SignIn();
            var dimmer = fixture["dimmer"];
            int first = dimmer.Channels[0];
            Open(dimmer);
            Assert.True(Called("SetMinimumValue(10);"), All());
            Assert.True(Called("ChangeValueFromDevice(" + first + ");"), All());
            host.Js("ChangeDimmerState", Uid("dimmer"), "1", "40");
            Assert.True(Called("ChangeValueFromDevice(40);"), All());
            Assert.True(host.WaitUntil(() => dimmer.Channels[0] == 40), All());
            Assert.Null(ErrorShown());
        }

        [Fact]
        public void D3_TheCurtainOpensToward30PercentAndStopsAndTheCurtainSwitchOpens()
        {
            SignIn();
            var curtain = fixture["curtain"];
            Open(curtain);
            Assert.True(Called("SetProgress(0);"), All());
            host.Js("OpenCurtainByPercent", Uid("curtain"), "30");
            host.Wait(1200);
            host.Js("CurtainAction", Uid("curtain"), "1");
            // the motor stops part of the way (it runs 10% a second) and says where; the page shows how far open that is
            string stopped = null;
            Assert.True(host.WaitUntil(() => (stopped = fixture.Devices.Printed.LastOrDefault(l => l.StartsWith(curtain.Uid + " curtain stopped at "))) != null), All());
            int at = int.Parse(stopped.Substring(stopped.LastIndexOf(' ') + 1));
            Assert.InRange(at, 75, 95);
            Assert.True(host.WaitUntil(() => Scripts().LastOrDefault(s => s.StartsWith("SetProgress(")) == "SetProgress(" + (100 - at) + ");"), All());
            Assert.Null(ErrorShown());

            Home();
            var blind = fixture["curtainswitch"];
            Open(blind);
            host.Js("CurtainAction", Uid("curtainswitch"), "0");
            Assert.True(Called("SetProgress(100);"), All());
            Assert.True(host.WaitUntil(() => blind.Channels[0] == 100), All());
        }

        [Fact]
        public void D4_TheAirConditionerCoolsTo22WithALowFan()
        {
            SignIn();
            Open(fixture["hvac"]);
            // the thermostat's temperatures are in tenths of a degree (the page shows them / 10): 16°–30°, set 24°, room 27°
            Assert.True(Called("SetMaxTemp(300);") && Called("SetMinTemp(160);"), All());
            Assert.True(Called("RangeInit({"), All());
            string init = Scripts().First(s => s.StartsWith("RangeInit("));
            Assert.True(init.Contains("\"DevicePower\":0") && init.Contains("\"SetPointTemp\":240,\"RoomTemp\":270}"), init);
            // cool (0), on (1), Celsius (0), fan low (0), 22°, the room's 27° (the page sends them × 10)
            host.Js("ModifyThermostat", Uid("hvac"), "0", "1", "0", "0", "220", "270");
            Assert.True(Called("\"ModeOfSetting\":1,\"Page\":0,\"DevicePower\":1,\"DeviceMode\":0,\"DeviceTempUnit\":0,\"DevieFan\":0,"), All());
            Assert.Contains("\"SetPointTemp\":220,", Scripts().Last(s => s.StartsWith("RefreshUi(") && s.Contains("\"ModeOfSetting\":1")));
            Assert.Contains(fixture["hvac"].Uid + " thermostat on, cool 22°, fan low", fixture.Devices.Printed);
            Assert.Null(ErrorShown());
        }

        [Fact]
        public void D5_TheLightTakesAColourAndAMoodAndAMoodIsEdited()
        {
            SignIn();
            var light = fixture["rgbcw"];
            Open(light);
            Assert.True(Called("InitRGB();") && Called("UpdateStatus({") && Called("HideExtra({"), All());
            Assert.Contains("\"DeviceModeRGBStatus\":true,\"DeviceModeColdLightStatus\":true,\"DeviceModeWarmLightStatus\":true", Scripts().First(s => s.StartsWith("HideExtra(")));
            host.Js("SingleItemChange", "255", "64", "0", "0", "10");
            Assert.True(Called("\"CurrentStatusRed\":255,\"CurrentStatusBlue\":0,\"CurrentStatusGreen\":64,\"CurrentStatusColdLight\":0,\"CurrentStatusWarmLight\":10"), All());
            host.Js("ChangeMood", "0");
            Assert.True(Called("\"CurrentStatusMood\":0,"), All());
            Assert.Null(ErrorShown());

            // the first row of the light's settings' mood list, by its name, opens the editor of mood 0
            host.Click("ivRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is EditDeviceInfoActivity), All());
            host.Click("rl_device_setting");
            Assert.True(host.WaitUntil(() => host.OnUi(() => host.FindView<TextView>("tvName")?.Text) == "Relax mood"), All());
            Opened(() => host.Item("rvMoodList", 0));
            Assert.True(Called("DrawAvalible({"), All());
            Assert.Contains("\"FunctionSettingMoodNumber\":0,\"_FunctionSettingTotalColor\":3", Scripts().First(s => s.StartsWith("DrawAvalible(")));
            string items = string.Join(",", Enumerable.Range(0, 10).Select(n => "{\"R\":" + (n < 2 ? 200 : 0) + ",\"G\":0,\"B\":" + (n < 2 ? 50 : 0) + ",\"C\":0,\"W\":0}"));
            host.Js("SaveMood", "{\"items\":[" + items + "],\"transitionType\":\"1\",\"transitionTime\":\"4\",\"currenttotal\":\"2\"}");
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSettingActivity), All());
            Assert.Contains(light.Uid + " mood 0 saved: 2 colours, gradient every 4 s", fixture.Devices.Printed);
        }

        [Fact]
        public void D9_TheOvenSetsItsClockOnFirstUseThenStartsCooking()
        {
            SignIn();
            var oven = fixture["oven"];
            Open(oven);
            // a new oven asks to have its clock set
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity), All());
            Assert.Equal(String(Resource.String.user_dialog_general_oven), host.OnUi(() => host.FindView<TextView>("tvContent").Text));
            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Any(l => l.StartsWith(oven.Uid + " oven clock set to "))), All());
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Contains(oven.Uid + " oven clock setup done")), All());
            host.Js("PowerPress", "1");
            Assert.True(Called("Init(true,false,false,false,1,180,"), All());
            host.Js("ActionPress", "1");
            Assert.True(Called("Init(true,false,true,false,1,180,"), All());
            Assert.Contains(oven.Uid + " oven power on, lamp off, program 1, 180°, cooking", fixture.Devices.Printed);
        }

        [Fact]
        public void D10_ASensorsAlarmArrivesAndItsLogShowsItLater()
        {
            SignIn();
            var door = fixture["doorsensor"];
            Open(door);
            fixture.Devices.Event(door, "battery=80");
            fixture.Devices.Event(door, "open");
            Assert.True(Called("ChangeSensorStatus( 'Door-Sensor_disconnect.png');"), All());
            Assert.True(Called("ChangeBatteryStatus( '80');") && Called("ChangeTime( '"), All());

            // opened again, the screen shows the last event from the cloud's log of the sensor
            Home();
            Open(door);
            Assert.True(Called("ChangeSensorStatus( 'Door-Sensor_disconnect.png');") && Called("ChangeBatteryStatus( '80');"), All());
        }

        [Fact]
        public void D11_TheLockMakesAOneTimePasscodeAndARemoteUnlockIsApprovedAndAskedAgainAfterADecline()
        {
            SignIn();
            var door = fixture["doorlock"];
            Open(door);
            host.Js("GetOTP");
            Assert.True(Called("startOTP( '"), All());
            string shown = Scripts().Last(s => s.StartsWith("startOTP("));
            Assert.Matches(@"^startOTP\( '\d{8}' , '300'\);$", shown);
            Assert.Contains(shown.Substring(11, 8), DB_Device.DeviceInfo(Uid("doorlock")).F_Extra1);
            // asked again within its 300 s, the same passcode shows with the time it has left
            host.Js("GetOTP");
            Assert.True(host.WaitUntil(() => Scripts().Count(s => s.StartsWith("startOTP( '" + shown.Substring(11, 8) + "'")) == 2), All());

            // someone at the door asks for it to be opened; the user approves and the lock says it opened
            fixture.Devices.Event(door, "ask");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity), All());
            Assert.Equal(String(Resource.String.RemoteOpenDialogContent), host.OnUi(() => host.FindView<TextView>("tvContent").Text));
            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity && host.OnUi(() => host.FindView<TextView>("tvContent").Text) == String(Resource.String.RemoteOpen)), All());
            Assert.Contains(door.Uid + " door opened by the app", fixture.Devices.Printed);

            // that told, the next ask is declined, and the one after it prompts again
            host.Click("tvDisAgree");
            for (int ask = 0; ask < 2; ask++)
            {
                Assert.True(host.WaitUntil(() => host.TopActivity is Controller.Device.SmartLockDevice), All());
                fixture.Devices.Event(door, "ask");
                Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity && host.OnUi(() => host.FindView<TextView>("tvContent").Text) == String(Resource.String.RemoteOpenDialogContent)), All());
                host.Click("tvDisAgree");
            }
        }

        [Fact]
        public void D12_TheTouchPanelRunsAScenesArmsItsSecurityAndOpensTheDoorToACall()
        {
            SignIn();
            var panel = fixture["touchpanel"];
            var light = fixture["switch2"];
            Open(panel);
            Assert.True(Called("UpdateMainPage('{"), All());
            host.Js("RefreshPage");
            Assert.True(Called("updateLists('[{\"sceneID\":1,"), All());

            host.Js("StartScene", "1");
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Contains(panel.Uid + " ran the scene All on")), All());
            Assert.True(host.WaitUntil(() => light.Channels.All(c => c == 100)), All());
            host.Js("StartScene", "2");
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Contains(panel.Uid + " ran the scene All off")), All());
            Assert.True(host.WaitUntil(() => light.Channels.All(c => c == 0)), All());

            host.Js("StartSecActive", "1", "0000");
            Assert.True(Called("ShowPassCodeErrorModal();"), All());
            host.Js("StartSecActive", "1", "1234");
            Assert.True(Called("\"securityID\":1,\"securityName\":\"Not synced\",\"isActive\":1"), All());
            Assert.True(Called("\"_GeneralStatusActiveSecurityID\":1,\"_GeneralStatusIsSecurityActive\":1"), All());

            fixture.Devices.Event(panel, "ring=Gate");
            Assert.True(Called("opencallmodal('"), All());
            host.Js("UnlockCall");
            Assert.True(Called("closecallmodal();"), All());
            Assert.Contains(panel.Uid + " opens the door for Gate", fixture.Devices.Printed);
        }
    }
}
