/*
 * Drives the app end to end through HostDriver: screens are clicked, typed into and read while the
 * device simulation and TestCloud play the hardware and the cloud. Each test adds simulated
 * devices, and SignIn registers a fresh account, reseeds the local database, stores the
 * credentials and starts the app. SignIn then waits for the home screen and for
 * UAPClient.UAPCodeString to change, which the tests treat as the end of the sign-in sync. Results
 * are checked in three places: ownership in TestCloud's accounts, rows in the local database, and
 * texts or images on screen. Dispose stops the host and the devices, reseeds the database and
 * removes any camera picture, so each test starts from the same state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Host;
using Android.Webkit;
using Android.Widget;
using JalsaNor.Controller;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json;
using UapDevice;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// Device jobs through the screens, a new account each, with the cloud stand-in and the device stand-in on loopback
    /// (at the addresses TestCloud gives the run; the Wi-Fi "HomeWiFi" with password "secret").
    /// </summary>
    [Collection("Cloud")]
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Not readonly, because C8 replaces the host with a second one to act as another phone.
        /// </summary>
        HostDriver host;
        readonly Devices devices;
        /// <summary>
        /// The number of the account registered by the latest SignIn; C8 overwrites it with the
        /// second phone's account.
        /// </summary>
        string phone;
        /// <summary>
        /// Set only by CameraSees; Dispose deletes the file and clears the camera variable only
        /// when this is not null.
        /// </summary>
        string picture;

        public DeviceTests()
        {
            host = new HostDriver { Output = null };
            // The broadcast, access-point and phone addresses come from the environment, and the
            // relay from TestCloud.
            var setup = new Setup
            {
                Lan = Environment.GetEnvironmentVariable("RALRONIA_UAP_BROADCAST"),
                Hotspot = Environment.GetEnvironmentVariable("RALRONIA_UAP_AP"),
                Phone = Environment.GetEnvironmentVariable("ANDROID_WIFI_IP"),
                Relay = TestCloud.Server.Relay.Address
            };
            // The only known network; pairing with any other password fails, as C1's second test
            // relies on.
            setup.Networks.Add(new Network { Ssid = "HomeWiFi", Password = "secret", Bssid = "02:00:00:00:00:00" });
            // The callback given to Start does nothing.
            devices = Devices.Start(setup, _ => { });
        }

        public void Dispose()
        {
            // The app is stopped before the devices it talks to and before the database is
            // reseeded under it.
            host.Dispose();
            devices.Dispose();
            ResetDatabase();
            if (picture != null)
            {
                Environment.SetEnvironmentVariable("ANDROID_CAMERA_PICTURE", null);
                File.Delete(picture);
            }
        }

        /// <summary>What the phone's camera takes from now on: a square picture, black where the pixel is dark, else white.</summary>
        void CameraSees(int size, Func<int, int, bool> dark)
        {
            var bitmap = Android.Graphics.Bitmap.CreateBitmap(size, size, Android.Graphics.Bitmap.Config.Argb8888);
            // Pixel index i is read row by row as x = i % size, y = i / size; with size 48, i = 50
            // is (2, 1). Dark pixels get Black, all others -1, which is 0xFFFFFFFF, opaque white.
            bitmap.SetPixels(Enumerable.Range(0, size * size).Select(i => dark(i % size, i / size) ? Black : -1).ToArray(), 0, size, 0, 0, size, size);
            // A fresh GUID name per call keeps pictures from separate tests from clashing in the
            // temp folder.
            picture = Path.Combine(Path.GetTempPath(), "jalsanor-camera-" + Guid.NewGuid().ToString("N") + ".png");
            using (var file = File.Create(picture)) bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, file);
            Environment.SetEnvironmentVariable("ANDROID_CAMERA_PICTURE", picture);
        }

        /// <summary>
        /// 0xff000000 does not fit in an int, so it is cast unchecked to -16777216, the ARGB value
        /// of opaque black that GetPixels also returns.
        /// </summary>
        const int Black = unchecked((int)0xff000000);

        /// <summary>The phone's database back to its seed and no stored sign-in, as signing out leaves them.</summary>
        static void ResetDatabase()
        {
            // Without the stored number and password the app has no sign-in to reuse at start.
            Xamarin.Essentials.SecureStorage.Remove("MobileNumber");
            Xamarin.Essentials.SecureStorage.Remove("Password");
            DBContext.forceReplaceDB = true;
            DBContext.Instance.ReInitilize();
            DBContext.forceReplaceDB = false;
        }

        /// <summary>A phone whose database starts from the seed (and the given devices), signed in to a new account whose cloud
        /// has the given devices: the app goes from the splash to the home screen and syncs.</summary>
        void SignIn(Device[] registered = null, T_Device[] local = null)
        {
            // Register returns the new account's phone number, used below as its key in the cloud
            // and the SecureStorage.
            phone = TestCloud.Register("secret1");
            foreach (var d in registered ?? new Device[0])
                Assert.True(TestCloud.Server.Accounts.RegisterDevice(phone, d.Uid.ToLowerInvariant(), d.ProductCode));
            // The reseed comes after the cloud registration and before the local devices, so those
            // rows are the only non-seed devices.
            ResetDatabase();
            foreach (var d in local ?? new T_Device[0])
                Assert.True(DB_Device.AddOrUpdate(d));
            // Wait makes sure the credentials are stored before the app starts and reads them.
            Xamarin.Essentials.SecureStorage.SetAsync("MobileNumber", phone).Wait();
            Xamarin.Essentials.SecureStorage.SetAsync("Password", "secret1").Wait();
            // The value before start is kept, so the wait below can tell when the sync has
            // replaced it.
            string before = UAPClient.UAPCodeString;
            host.StartMain();
            // On a timeout the message carries the current screen and everything the app printed.
            Assert.True(host.WaitUntil(() => host.Activities.Any(a => a is HomeActivity) && UAPClient.UAPCodeString != before, 20000), host.Screen() + string.Join("\n", host.Printed));
        }

        /// <summary>
        /// Null when the instruction page is not shown, so callers use ?. on it.
        /// </summary>
        WebView Page() => host.OnUi(() => host.FindView<WebView>("wvInstructionStep"));

        string Text(string id) => host.OnUi(() => host.FindView<TextView>(id)?.Text);

        string String(int id) => host.OnUi(() => host.TopActivity.Resources.GetString(id));

        /// <summary>Home "+", a type, the Wi-Fi page (its script stores the Wi-Fi and opens the reset page), the reset page's
        /// button: pairing by ESP-Touch starts.</summary>
        void PairByEsptouch(int type, string password)
        {
            host.Click("ll_homeAddDevice");
            host.Item("rvDevice", type);
            // The Wi-Fi page is ready once its scripts include the call that fills in the known
            // SSID.
            Assert.True(host.WaitUntil(() => Page()?.Scripts.Contains("SetWifiName(\"HomeWiFi\")") == true));
            host.Click("btnConfirm");
            // After the first confirm the page's scripts must include the SmartConfig validation
            // call before the Wi-Fi details are injected.
            Assert.Contains("CheckValidation('SmartConfig')", Page().Scripts);
            // Two script calls in order: the SSID and the given password, then the start of the
            // helper.
            host.Js(new[] { ("SetWifiInformation", new[] { "HomeWiFi", password }), ("StartEzHelp", new string[0]) });
            // The second confirm is the reset page's button that starts the pairing.
            host.Click("btnConfirm");
        }

        [Fact]
        public void C1_ASwitchPairedByEsptouchIsStoredRegisteredAndShown()
        {
            // This device is not on any Wi-Fi, so it can only join through the pairing.
            var device = devices.Add(new DeviceSpec { Type = "switch2" });
            SignIn();
            PairByEsptouch(1, "secret");
            Assert.True(host.WaitUntil(() => host.TopActivity is EditDeviceInfoActivity, 20000));
            Assert.Equal(phone, TestCloud.Server.Accounts.OwnerOf(device.Uid));
            var stored = DB_Device.DeviceInfo(device.Uid);
            Assert.Equal(device.ProductCode, stored.F_ProductCode);
            // F_Extra11 is 1 for a device added through the app, as in the QR and takeover tests.
            Assert.Equal(1, stored.F_Extra11);
            Assert.Equal(stored.F_DeviceName, Text("tv_device_name_info"));
            // The device must have received the app's first contact after joining.
            Assert.True(device.Greeted);
        }

        [Fact]
        public void C1_AWrongWifiPasswordEndsOnTheErrorScreenWhenThePairingTimeRunsOut()
        {
            var device = devices.Add(new DeviceSpec { Type = "switch1" });
            SignIn();
            PairByEsptouch(0, "wrong-password");
            // The device reports the failed join itself before the app's timer runs out.
            Assert.True(host.WaitUntil(() => devices.Printed.Contains(device.Uid + " could not join HomeWiFi: wrong password")));
            // The progress page counts 1000 ticks of 100 ms; its clock is moved on to its last half second.
            var progress = typeof(DeviceActivity).GetField("ProgressNo", BindingFlags.NonPublic | BindingFlags.Instance);
            // Setting 995 of the 1000 ticks leaves 5 ticks of 100 ms, about half a second, well
            // inside the 5000 ms wait.
            host.OnUi(() => progress.SetValue(host.TopActivity, 995));
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceErrorActivity, 5000));
            // A failed pairing leaves the device neither stored locally nor owned in the cloud.
            Assert.Null(DB_Device.DeviceInfo(device.Uid));
            Assert.Null(TestCloud.Server.Accounts.OwnerOf(device.Uid));
        }

        [Fact]
        public void C2_ANewDeviceIsAddedByScanningTheCodeOnItsLabel()
        {
            // The device is already on the home Wi-Fi, so scanning is the only step between it and
            // the account.
            var device = devices.Add(new DeviceSpec { Type = "switch2", Wifi = "HomeWiFi" });
            // The label carries the device's code as the app reads it: "product code;uid;0", encrypted, as a QR code.
            var code = new ZXing.MultiFormatWriter().encode(Helpers.EncryptDecryptSetting.Encrypt(device.ProductCode + ";" + device.Uid + ";0"), ZXing.BarcodeFormat.QR_CODE, 300, 300);
            // The BitMatrix is true on dark modules, so each of its cells becomes a black or white
            // pixel of the 300 by 300 picture.
            CameraSees(300, (x, y) => code[x, y]);
            SignIn();
            host.Click("ll_homeAddDevice");
            // On the add-device screen this button opens the scanner, which reads the picture set
            // above.
            host.Click("ivRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is EditDeviceInfoActivity, 15000), host.Screen());
            Assert.Equal(phone, TestCloud.Server.Accounts.OwnerOf(device.Uid));
            var stored = DB_Device.DeviceInfo(device.Uid);
            // The stored row must match the device's product code and software version, with
            // F_Extra11 set to 1.
            Assert.Equal((device.ProductCode, 1, device.SoftwareVersion), (stored.F_ProductCode, stored.F_Extra11, stored.F_SoftwareVersion));
            Assert.Equal(stored.F_DeviceName, Text("tv_device_name_info"));
        }

        [Fact]
        public void C3_SignInAndRefreshBringTheAccountsDevicesAndTheirOnlineState()
        {
            var on = devices.Add(new DeviceSpec { Type = "switch1", Wifi = "HomeWiFi" });
            var off = devices.Add(new DeviceSpec { Type = "socket", Wifi = "HomeWiFi" });
            // Powered off, this device is registered in the cloud but cannot answer the search.
            devices.Power(off, false);
            // This row exists only on the phone; its uid is not in the new account, so the sync
            // should delete it.
            var gone = new T_Device { F_DeviceUID = "de0000000000ffff", F_DeviceName = "Old", F_DeviceType = 1, F_PlaceID = 12, F_Extra11 = 1, F_ImageFromResource = 1, F_ImageResourceID = "WifiSwitch1G" };
            SignIn(new[] { on, off }, new[] { gone });
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity));
            // The dialog reports two new devices and one deleted one, each count put before its
            // resource string.
            Assert.Equal("2" + String(Resource.String.StringNewDevices) + "1" + String(Resource.String.StringDeletedDevices), Text("tvContent"));
            Assert.Null(DB_Device.DeviceInfo(gone.F_DeviceUID));
            // The online device gets F_Extra12 4 and F_Extra20 3 from the search.
            Assert.True(host.WaitUntil(() => DB_Device.DeviceInfo(on.Uid)?.F_Extra12 == 4 && DB_Device.DeviceInfo(on.Uid).F_Extra20 == 3));
            host.Click("tvDisAgree");

            // The two devices swap power, so the refresh must turn the first one's F_Extra12 to 0
            // and give the second one 4.
            devices.Power(on, false);
            devices.Power(off, true);
            // The refresh control is clickable only after the sign-in's search has ended.
            Assert.True(host.WaitUntil(() => host.FindView("ll_home_Refresh").Clickable));
            host.Click("ll_home_Refresh");
            Assert.True(host.WaitUntil(() => DB_Device.DeviceInfo(on.Uid).F_Extra12 == 0 && DB_Device.DeviceInfo(off.Uid).F_Extra12 == 4
                && DB_Device.DeviceInfo(off.Uid).F_Extra20 == 3, 15000));
        }

        /// <summary>Signs in with one device of the account on Wi-Fi (the sign-in sync stores it) and opens a screen of it.</summary>
        Device SignInWithADevice(Type screen, string extra)
        {
            var device = devices.Add(new DeviceSpec { Type = "switch1", Wifi = "HomeWiFi" });
            SignIn(new[] { device });
            // The sync's dialog for the new device is closed before the screen is opened.
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity));
            host.Click("tvDisAgree");
            // The screen gets the stored row as JSON under the given extra key.
            host.Start(screen, new[] { extra + "=" + JsonConvert.SerializeObject(DB_Device.DeviceInfo(device.Uid)) });
            return device;
        }

        [Fact]
        public void C6_ADeviceIsRenamedGivenAPhotoAsItsIconAndMovedToARoomOfAnotherHome()
        {
            var device = SignInWithADevice(typeof(EditDeviceInfoActivity), "DeviceInfo_Edit");
            // The sign-in's search has stored the device's online state (it writes the whole row), before the edits.
            Assert.True(host.WaitUntil(() => DB_Device.DeviceInfo(device.Uid).F_Extra12 == 4));
            // A 48 pixel square photo whose left half is dark, so its first and last pixels in a
            // row can be told apart.
            CameraSees(48, (x, y) => x < 24);
            host.Click("rl_device_edit");
            host.Click("rl_activity_edit_device_detail_device_name");
            host.Type("etRoomName", "Desk lamp");
            host.Click("tvRight");
            host.Click("rl_activity_edit_device_detail_icon");
            host.Click("btn_delete");
            host.Click("rl_activity_edit_device_detail_device_location");
            // the seed's second home, Villa, and its room
            host.Item("ll_home_list", DB_Place.GetAllPlaces().FindIndex(p => p.F_Name == "Villa"));
            host.Item("rvRooms", 0);
            Assert.IsType<EditDeviceDetailActivity>(host.TopActivity);
            // The detail screen shows the new name and the place joined to the room with " - ".
            Assert.Equal(("Desk lamp", "Villa - Living room"), (Text("tv_activity_edit_device_deatail_device_name"), Text("tv_activity_edit_device_detail_place_name")));

            host.Back();
            Assert.Equal(("Desk lamp", "Villa", "Living room"), (Text("tv_device_name_info"), Text("tv_place_name"), Text("tv_room_name")));
            // the photo, left half dark, is the icon shown and stored
            var icon = host.OnUi(() => ((Android.Graphics.Drawables.BitmapDrawable)host.FindView<ImageView>("iv_device_image").Drawable).Bitmap);
            int[] row = new int[icon.Width];
            icon.GetPixels(row, 0, icon.Width, 0, 0, icon.Width, 1);
            // The left end of the top row is black and the right end white, so the icon is the
            // photo in its own orientation.
            Assert.Equal((Black, -1), (row[0], row[icon.Width - 1]));
            var stored = DB_Device.DeviceInfo(device.Uid);
            // Place 13 and room 3 are the ids the test expects for Villa and its room;
            // F_ImageFromResource 0 marks an icon not taken from resources.
            Assert.Equal(("Desk lamp", 13, 3, 0), (stored.F_DeviceName, stored.F_PlaceID, stored.F_RoomID, stored.F_ImageFromResource));
        }

        [Fact]
        public void C7_DeletingADeviceRemovesItFromTheAccountAndThePhone()
        {
            var device = SignInWithADevice(typeof(EditDeviceInfoActivity), "DeviceInfo_Edit");
            host.Click("btn_delete");
            // The same id is pressed twice before the deletion goes to the cloud.
            host.Click("btn_delete");
            // Success is reported in a dialog only after both the cloud and the phone have dropped
            // the device.
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity && Text("tvContent") == String(Resource.String.str_success)));
            Assert.Null(TestCloud.Server.Accounts.OwnerOf(device.Uid));
            Assert.Null(DB_Device.DeviceInfo(device.Uid));
            host.Click("tvDisAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity));
        }

        [Fact]
        public void C8_ASecondPhoneScanningTheOwnersCodeTakesTheDeviceOver()
        {
            var device = SignInWithADevice(typeof(EditDeviceInfoActivity), "DeviceInfo_Edit");
            host.Click("ivRight");
            // The wait lasts until the dialog's image view has a drawable, the owner's code.
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity && host.FindView<ImageView>("ivQrCode").Drawable != null));
            string picture = Path.Combine(Path.GetTempPath(), "jalsanor-code-" + Guid.NewGuid().ToString("N") + ".png");
            // The code as drawn on screen is saved to a file that the second phone's camera will
            // read.
            host.Photo("ivQrCode", picture);
            // A new host acts as the second phone; SignIn below reseeds the database and signs in
            // with a new account.
            host.Dispose();
            host = new HostDriver { Output = null };
            // The variable is set before SignIn so the scan on the new phone reads the saved code;
            // this local picture shadows the field, so Dispose does not touch it.
            Environment.SetEnvironmentVariable("ANDROID_CAMERA_PICTURE", picture);
            try
            {
                SignIn();
                host.Click("ll_homeAddDevice");
                host.Click("ivRight");
                Assert.True(host.WaitUntil(() => host.TopActivity is EditDeviceInfoActivity, 15000), host.Screen());
            }
            finally
            {
                Environment.SetEnvironmentVariable("ANDROID_CAMERA_PICTURE", null);
                File.Delete(picture);
            }
            // After the scan the device belongs to the second account, not to the first owner.
            Assert.Equal(phone, TestCloud.Server.Accounts.OwnerOf(device.Uid));
            var stored = DB_Device.DeviceInfo(device.Uid);
            Assert.Equal((device.ProductCode, 1), (stored.F_ProductCode, stored.F_Extra11));
            Assert.Equal(stored.F_DeviceName, Text("tv_device_name_info"));
        }

        [Fact]
        public void C10_YwayOnShowsTheDevicesJoinedThroughItAndOffTurnsItOff()
        {
            var device = SignInWithADevice(typeof(EditDeviceInfoActivity), "DeviceInfo_Edit");
            host.Click("rl_ywaY_setting");
            // The screen names the Wi-Fi the device is connected to after the resource string.
            Assert.True(host.WaitUntil(() => Text("tvAccessPoint") == String(Resource.String.now_connected_ayway_device) + "HomeWiFi"));
            Assert.False(host.OnUi(() => host.FindView<Switch>("sYwayState").Checked));
            // Turning the switch on must enable the device's Y-way and show its panel with no
            // devices joined.
            host.Check("sYwayState");
            // the screen has read the Y-way back (its panel shown) and its search has found the Wi-Fi the device itself is on
            var own = typeof(DeviceYwaySettingActivity).GetField("ywayconnectedssid", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(host.WaitUntil(() => device.YwaveEnabled && host.OnUi(() => host.FindView("llYwayStateOff").Visibility == Android.Views.ViewStates.Visible
                && host.FindView<TextView>("tvConnetedDeviceCount").Text == "0" && (string)own.GetValue(host.TopActivity) == "HomeWiFi"), 15000));
            // A new socket joins the network the device created, so it is not one of this phone's
            // devices.
            devices.Add(new DeviceSpec { Type = "socket", Wifi = device.YwaveSsid });
            // This button makes the screen search again for devices joined through the Y-way.
            host.Click("ivRight");
            // The joined device is not one of this phone's, so its row has the placeholder name.
            Assert.True(host.WaitUntil(() => Text("tvConnetedDeviceCount") == "1" && host.OnUi(() => host.FindView<LinearLayout>("llYwayDeviceList") is var list
                && list.ChildCount == 1 && list.GetChildAt(0).FindViewById<TextView>(Resource.Id.tvName).Text == String(Resource.String.ywayunknown))));
            host.Check("sYwayState");
            // Turning the switch off again must disable the device's Y-way and hide the panel.
            Assert.True(host.WaitUntil(() => !device.YwaveEnabled && host.OnUi(() => host.FindView("llYwayStateOff").Visibility) == Android.Views.ViewStates.Gone, 15000));
        }

        [Fact]
        public void C9_AFirmwareUpdateFoundByTheCloudIsFetchedByTheDevice()
        {
            var device = SignInWithADevice(typeof(DeviceInfoActivity), "DeviceInfo");
            // The device reports version 1.0 before the update.
            Assert.True(host.WaitUntil(() => Text("tvDeviceInfoSoftware") == "1.0"), host.Screen());
            host.Click("rlDeviceSettingCheckUpdate");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity && Text("tvContent") == String(Resource.String.TXT_DEVICEINFO_UPDATE_CENTER_DIALOG)));
            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => Text("tvContent") == String(Resource.String.TXT_DEVICEINFO_SUCCESS_CENTER_DIALOG)));
            // After the update the device's version and revision are both 1, and its log records
            // the move to 1.1.
            Assert.Equal((1, 1), (device.SoftwareVersion, device.SoftwareRevision));
            Assert.Contains(device.Uid + " updated to 1.1", devices.Printed);
        }
    }
}
