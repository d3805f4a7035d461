/*
 * Drives the app's device settings end to end through a HostDriver, checking both what the screens
 * show and what the fixture's devices print. Each test signs in, taps a device's tile on the home
 * screen, and goes through its info screen to the settings, sharing, notification, timeline or
 * lock screens. The view-reading helpers run on the UI thread through host.OnUi. Most steps wait
 * with host.WaitUntil and pass All(), so a failed wait reports the screen dump and every line the
 * devices printed. SignIn must come first, because OpenInfo finds the tile by its position among
 * the home screen's tiles.
 */
using System;
using System.Linq;
using Android.Host;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Fragments;
using MelsaLix;
using MelsaLix.Models.DbModel;
using UapDevice;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// The device settings jobs (E1, E2, E4–E8) as a user does them: from a device's screen its "more" icon opens the
    /// device's info, whose rows open the settings, sharing and notification screens; the lock's settings open its user
    /// codes and schedules. The cloud and device stand-ins answer on loopback (the control tests' devices).
    /// </summary>
    [Collection("Cloud")]
    public class SettingsTests : IClassFixture<ControlFixture>, IDisposable
    {
        /// <summary>
        /// Shared by every test of the class through xUnit's class fixture. Indexing it by a device
        /// kind gives that device, and its Devices keep the lines each device printed.
        /// </summary>
        readonly ControlFixture fixture;
        /// <summary>
        /// Not readonly, because NewHost swaps in a fresh host partway through a test.
        /// </summary>
        HostDriver host;

        public SettingsTests(ControlFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance for each test, so each test gets its own host.
            host = new HostDriver { Output = null };
        }

        public void Dispose()
        {
            host.Dispose();
            // The cloud's phone is reset after the host is gone, so whatever a test left behind
            // doesn't reach the next one, which resets it again in SignIn.
            TestCloud.ResetPhone();
        }


        /// <summary>The phone signed in to an account with that many devices: the home screen syncs them and shows their
        /// tiles.</summary>
        void SignIn(string phone, string password, int devices)
        {
            TestCloud.ResetPhone();
            // The number and password are stored before StartMain, so the app starts with saved
            // credentials rather than on the welcome screen.
            Xamarin.Essentials.SecureStorage.SetAsync("MobileNumber", phone).Wait();
            Xamarin.Essentials.SecureStorage.SetAsync("Password", password).Wait();
            host.StartMain();
            // The first screen to wait for is a dialog, allowed up to 20 s; it is dismissed with
            // tvDisAgree before the home screen is awaited.
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity, 20000), host.Screen());
            host.Click("tvDisAgree");
            // Home counts as ready only once the tile count equals devices, so the sync has
            // finished; E4's second phone expects exactly 1.
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && Tiles().Length == devices), host.Screen());
        }

        /// <summary>
        /// The fixture's own account, whose tiles are all the fixture's devices.
        /// </summary>
        void SignIn() => SignIn(fixture.Phone, "secret1", fixture.Devices.All.Count);

        /// <summary>
        /// Maps each child of recyclerView back to the device id that
        /// RoomFragmnet.DevicesInFragments holds for that very view, lowercased. A child with no
        /// matching entry gives null, and a missing list gives an empty array. The array index is
        /// the tile's position, which OpenInfo taps.
        /// </summary>
        string[] Tiles() => host.OnUi(() =>
        {
            var list = host.FindView<LinearLayout>("recyclerView");
            return list == null ? new string[0] : Enumerable.Range(0, list.ChildCount)
                .Select(i => RoomFragmnet.DevicesInFragments.LastOrDefault(k => k.Value == list.GetChildAt(i)).Key?.ToLowerInvariant()).ToArray();
        });

        /// <summary>
        /// Lowercased like Tiles(), so Array.IndexOf can find the device among the tiles.
        /// </summary>
        string Uid(string kind) => fixture[kind].Uid.ToLowerInvariant();

        /// <summary>Taps the device's tile, then the "more" icon of its screen: the device's info shows.</summary>
        void OpenInfo(string kind)
        {
            host.Item("recyclerView", Array.IndexOf(Tiles(), Uid(kind)));
            // A device's own screen is a BaseWebActivity; its ivRight icon then leads to
            // EditDeviceInfoActivity.
            Assert.True(host.WaitUntil(() => host.TopActivity is Controller.Base.BaseWebActivity), All());
            host.Click("ivRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is EditDeviceInfoActivity), All());
        }

        /// <summary>Back from the screen on top to the device's info.</summary>
        void BackToInfo()
        {
            host.Back();
            Assert.True(host.WaitUntil(() => host.TopActivity is EditDeviceInfoActivity), All());
        }

        /// <summary>
        /// Used as the failure message of nearly every assertion, so a failure shows the screen and
        /// the devices' log together.
        /// </summary>
        string All() => host.Screen() + "\n" + string.Join("\n", fixture.Devices.Printed);

        /// <summary>
        /// Resolved through the top screen's resources, so the text follows the language the app is
        /// running in.
        /// </summary>
        string String(int id) => host.OnUi(() => host.TopActivity.Resources.GetString(id));

        /// <summary>
        /// False when no view has that id, as well as when it is hidden.
        /// </summary>
        bool Shown(string id) => host.OnUi(() => host.FindView<View>(id)?.IsShown == true);

        /// <summary>The loader of the screen on top shows (its own RelativeLayout #llLoader, inside the screen's loader
        /// container).</summary>
        bool Loading() => host.OnUi(() =>
        {
            // Walks the whole view tree from the decor view. Only a RelativeLayout with id
            // llLoader counts, so another kind of view sharing that id doesn't make the screen
            // look busy.
            bool shown(View v) => v is RelativeLayout && v.Id == Resource.Id.llLoader && v.IsShown
                || v is ViewGroup g && Enumerable.Range(0, g.ChildCount).Any(i => shown(g.GetChildAt(i)));
            return shown(host.TopActivity.Window.DecorView);
        });

        /// <summary>The screen's own error line shows this text (the loader has a #tvError of its own).</summary>
        bool ErrorShown(int message) => host.Screen().Contains("\n  TextView #tvError \"" + String(message) + "\"\n");

        /// <summary>
        /// False when the view is missing, like Shown.
        /// </summary>
        bool Checked(string id) => host.OnUi(() => host.FindView<CompoundButton>(id)?.Checked == true);

        /// <summary>
        /// Unlike Checked and Text, there is no null guard here, so the seek bar has to be on
        /// screen.
        /// </summary>
        int Progress(string id) => host.OnUi(() => host.FindView<SeekBar>(id).Progress);

        /// <summary>
        /// Null when the view is missing, which never equals an expected string.
        /// </summary>
        string Text(string id) => host.OnUi(() => host.FindView<TextView>(id)?.Text);

        /// <summary>The list has been filled (its adapter set).</summary>
        bool Listed(string list) => host.OnUi(() => host.FindView<RecyclerView>(list)?.GetAdapter() != null);

        /// <summary>The rows a list shows.</summary>
        int Rows(string list) => host.OnUi(() => host.FindView<RecyclerView>(list).ChildCount);

        /// <summary>The settings were saved: the success dialog is closed.</summary>
        void Saved(int message)
        {
            // Up to 15 s for the success dialog. Its text must be exactly the given message,
            // because each kind of device answers with its own string.
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity, 15000), All());
            Assert.Equal(String(message), Text("tvContent"));
            host.Click("tvDisAgree");
            // Dismissing the dialog has to land back on the settings screen.
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSettingActivity), All());
        }

        /// <summary>The device's settings screen has read the device (its loader gone).</summary>
        void OpenSettings()
        {
            host.Click("rl_device_setting");
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSettingActivity), All());
            // The loader going away means the first read of the device has been answered.
            Assert.True(host.WaitUntil(() => !Loading()), All());
            // each read is answered twice (the app asks by UDP and by the relay): the second answers arrive
            host.Wait(1000);
        }

        [Fact]
        public void E1_ASwitchBecomesACurtainOf20SecondsTheCurtainSwitchRuns45SecondsTheDimmersMinimumIs25AndTheACsLimits16To28AllReadBack()
        {
            SignIn();
            OpenInfo("switch2");
            OpenSettings();
            // Before any change the switch shows one of the two modes and normally-open.
            Assert.True(host.WaitUntil(() => (Checked("rbLight") || Checked("rbMotor")) && Checked("rbNormalOpen")), All());
            host.Check("rbMotor");
            host.Seek("seekBar", 20);
            host.Click("btnUpdateDeviceName");
            Saved(Resource.String.confirm_setting_edit_success);
            // The device itself reports the change; the UI closing the dialog isn't taken as
            // proof.
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Contains(fixture["switch2"].Uid + " curtain runs 20 s")), All());
            BackToInfo();
            OpenSettings();
            // Reopening reads the device again, so this shows the values persisted rather than a
            // cached screen.
            Assert.True(host.WaitUntil(() => Checked("rbMotor") && Progress("seekBar") == 20), All());
            // The owner sees the function, operator and compatibility rows; E4 checks that a
            // shared phone doesn't.
            Assert.True(Shown("llFunction") && Shown("llOperator") && Shown("tvCompatible"), All());

            Home();
            OpenInfo("curtainswitch");
            OpenSettings();
            // The curtain switch starts at 30 s in standard mode.
            Assert.True(host.WaitUntil(() => Progress("seekBar") == 30 && Checked("rbStandard")), All());
            host.Seek("seekBar", 45);
            host.Click("btnUpdateDeviceName");
            // The curtain switch confirms with settingSuccess, not the message the plain switch
            // used.
            Saved(Resource.String.settingSuccess);
            BackToInfo();
            OpenSettings();
            Assert.True(host.WaitUntil(() => Progress("seekBar") == 45), All());

            // the owner reads and writes the dimmer's minimum
            Home();
            OpenInfo("dimmer");
            OpenSettings();
            // The dimmer's minimum starts at 10.
            Assert.True(host.WaitUntil(() => Progress("seekerBar_dimmerSetting") == 10), All());
            host.Seek("seekerBar_dimmerSetting", 25);
            host.Click("btnUpdateDeviceName");
            Saved(Resource.String.devicUpdated_dialog_text);
            // Checked at once, without waiting: the line must already be printed when the dialog
            // has been dismissed.
            Assert.Contains(fixture["dimmer"].Uid + " minimum dimming 25%, keeps its last level: True", fixture.Devices.Printed);
            BackToInfo();
            OpenSettings();
            // The label beside the seek bar shows the value with a spaced percent sign, e.g. 25
            // gives "25 %".
            Assert.True(host.WaitUntil(() => Progress("seekerBar_dimmerSetting") == 25 && Text("tvSeekbarVal_DimmerSetting") == "25 %"), All());

            // the thermostat keeps its limits in tenths of a degree, the screen shows degrees; the AC's screen has put them
            // in the phone's record of it (which the settings show first) before the user goes on to its info
            Home();
            host.Item("recyclerView", Array.IndexOf(Tiles(), Uid("hvac")));
            // Waits until the phone's record holds the lower limit: 160 tenths is 16°.
            Assert.True(host.WaitUntil(() => DB_Device.DeviceInfo(Uid("hvac")).F_Extra14 == 160), All());
            host.Click("ivRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is EditDeviceInfoActivity), All());
            OpenSettings();
            // The settings then show 16 to 30 degrees; floats are compared exactly.
            Assert.True(host.WaitUntil(() => Limits() == (16f, 30f)), All());
            // Seeking to 28 moves the upper thumb, so the expected pair becomes (16, 28).
            host.Seek("rangeSlider", 28);
            host.Click("btnUpdateDeviceName");
            Saved(Resource.String.device_setting_operation_successfull);
            Assert.Contains(fixture["hvac"].Uid + " thermostat set: 16-28°, HVAC", fixture.Devices.Printed);
            BackToInfo();
            OpenSettings();
            Assert.True(host.WaitUntil(() => Limits() == (16f, 28f)), All());
        }

        [Fact]
        public void E1_AnOwnerWhoseSwitchDidNotAnswerTheReadSavesItsNameAndLeavesItsRelayAsItWas()
        {
            SignIn();
            OpenInfo("switch2");
            var light = fixture["switch2"];
            // The switch is powered off before the settings open, so the read goes unanswered.
            fixture.Devices.Power(light, false);
            try
            {
                host.Click("rl_device_setting");
                // Up to 30 s: the screen gives up on the read, clears its loader and hides the
                // function row.
                Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSettingActivity && !Loading() && !Shown("llFunction"), 30000), All());
            }
            finally
            {
                // Power is restored even if the wait fails, so later tests find the switch on.
                fixture.Devices.Power(light, true);
            }
            // Lines printed before the save are skipped; only what the save causes is examined.
            int mark = fixture.Devices.Printed.Count;
            host.Click("btnUpdateDeviceName");
            Saved(Resource.String.confirm_setting_edit_success);
            // A second's grace, so a late relay line would still be caught.
            host.Wait(1000);
            Assert.DoesNotContain(fixture.Devices.Printed.Skip(mark), l => l.StartsWith(light.Uid + " relay"));
        }

        /// <summary>Back from the settings to the home screen.</summary>
        void Home()
        {
            // Three steps back: settings, then info, then the device's screen.
            host.Back();
            host.Back();
            host.Back();
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity), All());
        }

        /// <summary>The thermostat's limits as its settings show them.</summary>
        (float, float) Limits() => host.OnUi(() =>
        {
            var range = host.FindView<Xamarin.RangeSlider.RangeSliderControl>("rangeSlider");
            return (range.GetSelectedMinValue(), range.GetSelectedMaxValue());
        });

        [Fact]
        public void E2_TheSwitchJoinsSbusAsSubnet12Device34()
        {
            SignIn();
            OpenInfo("switch2");
            OpenSettings();
            Assert.True(host.WaitUntil(() => Shown("tvCompatible") && (Checked("rbLight") || Checked("rbMotor"))), All());
            host.Click("tvCompatible");
            // The compatibility screen opens with bus mode, subnet 1 and port 6000.
            Assert.True(host.WaitUntil(() => host.TopActivity is CompatibleSettingActivity && Checked("rbBus") && Text("etSubnetID") == "1"), All());
            Assert.Equal("6000", Text("etPort"));
            host.Wait(1000);
            host.Type("etSubnetID", "12");
            host.Type("etDeviceID", "34");
            host.Type("etComment", "hall");
            host.Click("btnSave");
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSettingActivity), All());
            // The device prints all the compatibility fields, including brand 0, which was never
            // typed.
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Contains(fixture["switch2"].Uid + " SBUS subnet 12, device 34, port 6000, brand 0, remark \"hall\"")), All());

            host.Click("tvCompatible");
            // Reopening shows the saved subnet, device and remark read back.
            Assert.True(host.WaitUntil(() => host.TopActivity is CompatibleSettingActivity && Text("etSubnetID") == "12" && Text("etDeviceID") == "34"), All());
            Assert.Equal("hall", Text("etComment"));
        }

        [Fact]
        public void E4_TheSwitchIsSharedWithASecondPhoneWhichMayOnlyRenameItThenUnshared()
        {
            // Registers a second account and returns its phone number.
            string second = TestCloud.Register("secret2");
            SignIn();
            OpenInfo("switch2");
            host.Click("rl_device_sharing");
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSharingSettingActivity && Rows("rvSharingList") == 0), All());
            host.Type("etMobile", second.Substring(0, 10));
            // Only the first ten characters of the number are typed here, and the Done button
            // stays disabled.
            Assert.False(host.OnUi(() => host.FindView<Button>("btnDone").Enabled));
            host.Type("etMobile", second);
            host.Click("btnDone");
            Assert.True(host.WaitUntil(() => Rows("rvSharingList") == 1), All());
            // The new share's row names the second phone's number.
            Assert.Equal(second, host.OnUi(() => host.FindView<TextView>("tv_shared_name").Text));

            // the second phone's sync brings the switch; its settings let that phone only rename the channels
            NewHost();
            // The second phone's account holds only the shared switch, so its home shows one tile.
            SignIn(second, "secret2", 1);
            OpenInfo("switch2");
            OpenSettings();
            Assert.True(host.WaitUntil(() => !Shown("llFunction") && !Shown("llOperator") && !Shown("tvCompatible")), All());
            // The channel name fields stay shown for the shared phone.
            Assert.True(Shown("etSwitch1") && Shown("etSwitch2"), All());

            // the owner takes it back
            NewHost();
            SignIn();
            OpenInfo("switch2");
            host.Click("rl_device_sharing");
            Assert.True(host.WaitUntil(() => Rows("rvSharingList") == 1), All());
            // Taps the delete icon of the first row, which asks for confirmation in a dialog.
            host.Item("rvSharingList", 0, "ll_delicon");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity), All());
            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSharingSettingActivity && Rows("rvSharingList") == 0), All());
        }

        /// <summary>Another phone's hand (the app started anew).</summary>
        void NewHost()
        {
            // The old host is disposed before the new one is built.
            host.Dispose();
            host = new HostDriver { Output = null };
        }

        [Fact]
        public void E5_TheDoorSensorsNotificationsAreTurnedOffAndItsMessagesSaved()
        {
            SignIn();
            OpenInfo("doorsensor");
            host.Click("rl_notification_setting");
            Assert.True(host.WaitUntil(() => host.TopActivity is NotificationSettingActivtiy && Checked("s_notification")), All());
            // The switch was on, so checking it turns it off.
            host.Check("s_notification");
            Assert.False(Checked("s_notification"));
            // the messages are saved (the first title typed): the cloud's answer shows no error
            host.Type("editText", "Door opened");
            var answered = new System.Threading.ManualResetEventSlim();
            // Listens on APIClient for the cloud's answer to the save, matched by its description
            // text.
            APIClientEvents.APIClientServerNotificationListResponseEvent saved = (s, e) => { if (e.GetInfo().Description == "Notifications saved") answered.Set(); };
            APIClient.Instance.ServerDeviceNotificationListEvent += saved;
            host.Click("btn_edit");
            Assert.True(answered.Wait(10000), All());
            // The handler is removed once the answer has come.
            APIClient.Instance.ServerDeviceNotificationListEvent -= saved;
            host.WaitIdle();
            // Saving leaves the notification screen open.
            Assert.True(host.TopActivity is NotificationSettingActivtiy, All());
            host.Back();
            Assert.True(host.WaitUntil(() => host.TopActivity is EditDeviceInfoActivity), All());
            host.Click("rl_notification_setting");
            // read again from the cloud, the switch stays off
            Assert.True(host.WaitUntil(() => host.TopActivity is NotificationSettingActivtiy && !Loading() && Text("editText") == "Door opened"), All());
            Assert.False(Checked("s_notification"));
        }

        [Fact]
        public void E6_TheTimelineListsTheSensorsEventsAndClearsThem()
        {
            SignIn();
            var door = fixture["doorsensor"];
            host.Item("recyclerView", Array.IndexOf(Tiles(), Uid("doorsensor")));
            Assert.True(host.WaitUntil(() => host.TopActivity is Controller.Device.SensorDevice), All());
            fixture.Devices.Event(door, "open");
            fixture.Devices.Event(door, "close");
            // Waits until the sensor has printed both events before opening the timeline.
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Count(l => l.StartsWith(door.Uid + " doorsensor: ")) >= 2), All());
            host.Wait(1000);
            // host.Js calls StartTimeLine with the sensor's id to open its timeline.
            host.Js("StartTimeLine", Uid("doorsensor"));
            Assert.True(host.WaitUntil(() => host.TopActivity is TimeLineActivtiy && Rows("rvTimeLine") >= 2), All());
            // tvRight clears the list on screen.
            host.Click("tvRight");
            Assert.True(host.WaitUntil(() => Rows("rvTimeLine") == 0), All());
            host.Back();
            host.Js("StartTimeLine", Uid("doorsensor"));
            // Reopened, the list is hidden and empty, so the clearing held.
            Assert.True(host.WaitUntil(() => host.TopActivity is TimeLineActivtiy && !Shown("rvTimeLine")), All());
            Assert.Equal(0, Rows("rvTimeLine"));

            // the lock's timeline names its users and schedules (its extras) and lists how it was opened
            host.Back();
            host.Back();
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity), All());
            var door2 = fixture["doorlock"];
            host.Item("recyclerView", Array.IndexOf(Tiles(), Uid("doorlock")));
            Assert.True(host.WaitUntil(() => host.TopActivity is Controller.Device.SmartLockDevice), All());
            fixture.Devices.Event(door2, "finger=250");
            fixture.Devices.Event(door2, "bell");
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Contains(door2.Uid + " doorlock: bell")), All());
            host.Wait(1000);
            host.Js("StartTimeLine", Uid("doorlock"));
            // Exactly two rows: the finger opening and the bell.
            Assert.True(host.WaitUntil(() => host.TopActivity is TimeLineActivtiy && Rows("rvTimeLine") == 2), All());
            // The finger event's row reads the userID string, the user 250, then the opendBy
            // string.
            Assert.Contains("#tvStatus \"" + String(Resource.String.userID) + " 250 " + String(Resource.String.opendBy) + "\"", host.Screen());

            // the touch panel's timeline lists its door calls (its own log) and clears them
            host.Back();
            host.Back();
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity), All());
            var panel = fixture["touchpanel"];
            host.Item("recyclerView", Array.IndexOf(Tiles(), Uid("touchpanel")));
            Assert.True(host.WaitUntil(() => host.TopActivity is Controller.Device.TouchPanelDevice), All());
            fixture.Devices.Event(panel, "ring=Gate");
            fixture.Devices.Event(panel, "hangup");
            host.Wait(1000);
            // GetTimeLine takes no device id, unlike StartTimeLine.
            host.Js("GetTimeLine");
            // The ring and the hangup give a single row.
            Assert.True(host.WaitUntil(() => host.TopActivity is TimeLineActivtiy && Rows("rvTimeLine") == 1), All());
            Assert.Contains("#tvStatus \"" + String(Resource.String.Connect) + "\"", host.Screen());
            host.Click("tvRight");
            Assert.True(host.WaitUntil(() => !Shown("rvTimeLine") && Rows("rvTimeLine") == 0), All());
            // No crash was recorded anywhere in the test.
            Assert.Empty(host.Crashes);
        }

        void OpenLockSetting(string row)
        {
            SignIn();
            OpenInfo("doorlock");
            host.Click("rl_device_setting");
            // The lock's settings row opens a category screen rather than DeviceSettingActivity.
            Assert.True(host.WaitUntil(() => host.TopActivity is LockSettingCategoryActivity), All());
            host.Click(row);
        }

        [Fact]
        public void E7_TheLockTakesUserCode12ForAna()
        {
            OpenLockSetting("rl_lock_users_category");
            Assert.True(host.WaitUntil(() => host.TopActivity is LockSettingUserLockActivity && Listed("rvUserList")), All());
            // The row count is taken only after the list has been filled, so the later before + 1
            // is meaningful.
            int before = Rows("rvUserList");
            host.Type("etPassword", "12");
            host.Type("etName", "Ana");
            host.Click("btnDone");
            // A new row shows the name with the code in parentheses, e.g. "Ana ( 12 ) ".
            Assert.True(host.WaitUntil(() => Rows("rvUserList") == before + 1 && host.Screen().Contains("#tvLockUserDisplay \"Ana ( 12 ) \"")), All());
        }

        [Fact]
        public void E7_ADuplicateCodeACodeOver300AndAOneLetterNameAreRefused()
        {
            OpenLockSetting("rl_lock_users_category");
            Assert.True(host.WaitUntil(() => host.TopActivity is LockSettingUserLockActivity && Listed("rvUserList")), All());
            int before = Rows("rvUserList");
            host.Type("etPassword", "7");
            host.Type("etName", "Ana");
            host.Click("btnDone");
            Assert.True(host.WaitUntil(() => Rows("rvUserList") == before + 1), All());

            host.Type("etPassword", "7");
            host.Type("etName", "Bob");
            host.Click("btnDone");
            // Reusing code 7 is refused with add_user_code_error.
            Assert.True(host.WaitUntil(() => ErrorShown(Resource.String.add_user_code_error)), All());

            // a code over 300 doesn't stay in the field
            host.Type("etPassword", "301");
            Assert.Equal("1", Text("etPassword"));

            host.Type("etPassword", "8");
            host.Type("etName", "B");
            host.Click("btnDone");
            // A one-letter name is refused with its own error, add_user_code_error_2.
            Assert.True(host.WaitUntil(() => ErrorShown(Resource.String.add_user_code_error_2)), All());
            host.Wait(1000);
            // After a second the list still holds only the first user.
            Assert.Equal(before + 1, Rows("rvUserList"));
        }

        [Fact]
        public void E8_AScheduleIsPendingWhileTheLockIsOffAndSyncedOnceTheLockTakesIt()
        {
            var door = fixture["doorlock"];
            OpenLockSetting("rl_schedule_users_category");
            Assert.True(host.WaitUntil(() => host.TopActivity is LockSettingScheduleUserListActivity && Listed("rvScheduleUserList")), All());
            // With the lock off, the schedule can be saved but not taken by the lock.
            fixture.Devices.Power(door, false);
            try
            {
                Assert.True(host.WaitUntil(() => Shown("tvRight")), All());
                host.Click("tvRight");
                Assert.True(host.WaitUntil(() => host.TopActivity is LockSettingScheduleAddEditActivity), All());
                host.Type("etName", "Cleaner");
                host.Type("etPassword", "1234567");
                host.Click("btnSave");
                // A seven-digit password is refused with FillField at once, without waiting.
                Assert.True(ErrorShown(Resource.String.FillField), All());
                host.Type("etPassword", "12345678");
                host.Type("etStartTime", "2030-01-01 09:00");
                host.Type("etEndTime", "2030-01-01 12:00");
                host.Click("btnSave");
                // Up to 20 s for the save to return to the list with one row.
                Assert.True(host.WaitUntil(() => host.TopActivity is LockSettingScheduleUserListActivity && Rows("rvScheduleUserList") == 1, 20000), All());
                // The row's sync state reads pending while the lock is off.
                Assert.True(host.WaitUntil(() => Text("tvSyncState") == String(Resource.String.GENERAL_PENDING) && Shown("tvSyncState")), All());
                Assert.Equal("Cleaner", host.OnUi(() => host.FindView<TextView>("tvScheduleUserDisplay").Text));
            }
            finally
            {
                // Power comes back even if an assertion fails.
                fixture.Devices.Power(door, true);
            }

            // saved again with the lock on, the lock takes it
            host.Item("rvScheduleUserList", 0, "rlScheduleItem");
            // The row opens its editor filled with the saved name, password and start time.
            Assert.True(host.WaitUntil(() => host.TopActivity is LockSettingScheduleAddEditActivity && Text("etName") == "Cleaner"), All());
            Assert.Equal("12345678", Text("etPassword"));
            Assert.Equal("2030-01-01 09:00", Text("etStartTime"));
            host.Click("btnSave");
            Assert.True(host.WaitUntil(() => host.TopActivity is LockSettingScheduleUserListActivity
                && Text("tvSyncState") == String(Resource.String.GENERAL_SYNCED) && Shown("tvSyncState"), 20000), All());
            Assert.Equal(1, Rows("rvScheduleUserList"));
            // The lock reports holding exactly one scheduled password.
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Contains(door.Uid + " keeps 1 scheduled passwords")), All());
        }
    }
}
