using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.Graphics;
using Android.Host;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// The Me tab's jobs, the weather on the Home tab and push notifications, signed in on the phone
    /// against the cloud stand-in.
    /// </summary>
    [Collection("Cloud")]
    public class MeTabTests : IDisposable
    {
        /// <summary>
        /// Reassigned in the restart test, so every use reads the field rather than keeping a copy
        /// of the driver.
        /// </summary>
        HostDriver host = new HostDriver { Output = null };

        /// <summary>The phone starts in English, whatever an earlier test chose.</summary>
        public MeTabTests()
        {
            // Language is kept in storage that outlives the test, so an earlier Persian choice
            // would otherwise change layout direction and strings here.
            StorageHelper.SetLanguage("en");
        }

        public void Dispose()
        {
            StorageHelper.SetLanguage("en");
            host.Dispose();
        }

        /// <summary>A new account whose credentials the phone keeps, started to the home screen.</summary>
        void SignIn()
        {
            // Register returns the mobile number of a fresh account with this password, and the
            // app reads both keys at start to sign in without the login screen.
            Xamarin.Essentials.SecureStorage.SetAsync("MobileNumber", TestCloud.Register("secret1"));
            Xamarin.Essentials.SecureStorage.SetAsync("Password", "secret1");
            StartToHome();
        }

        void StartToHome()
        {
            host.StartMain();
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity));
        }

        /// <summary>
        /// The Me tab of the home screen once it has settled (it may still be replaced, or show the sync's message, right after it opens).
        /// </summary>
        void OpenMeTab()
        {
            // Polls every 100 ms for up to 10 s, and the tab is selected again on each pass
            // because a newly created HomeActivity may replace the one first shown.
            for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end; host.Wait(100))
            {
                // The sync may tell of devices this phone kept from an earlier user; the user closes that message.
                if (host.TopActivity is DialogActivity)
                    host.Click("tvDisAgree");
                else if (host.TopActivity is HomeActivity)
                {
                    host.Select("tablayout_homeactivity", 2);
                    View profile = host.FindView("rlProfile");
                    // IsShown is read on the UI thread, and a row that exists but is hidden does
                    // not count as settled.
                    if (profile != null && host.OnUi(() => profile.IsShown))
                        return;
                }
            }
            // The screen dump shows what blocked the tab, such as an unexpected activity or
            // dialog.
            Assert.Fail("no Me tab:\n" + host.Screen());
        }

        string Text(string id) => host.FindView<TextView>(id).Text;

        int Picked(string id) => host.FindView<NumberPicker>(id).Value;

        /// <summary>Signed in on a phone with no profile kept: the Me tab fetches it, then its profile row opens.</summary>
        void SignInToProfile()
        {
            StorageHelper.DeleteLocalStorage("ProfileInfo");
            SignIn();
            OpenMeTab();
            Assert.True(host.WaitUntil(() => StorageHelper.GetProfileInfo() != null));
            host.Click("rlProfile");
        }

        [Fact]
        public void G1_G3_TheProfileSetOnItsScreenComesBackFromTheCloudAfterARestartAndOpensInPersianWithoutTheCloud()
        {
            SignIn();
            OpenMeTab();
            host.Click("rlProfile");
            host.Click("rl2");
            Assert.IsType<ProfileSettingActivity>(host.TopActivity);
            host.Type("etFirstName", "Sara");
            host.Type("etLastName", "Ahmadi");
            host.Select("yearNumberPicker", 1990);
            host.Select("monthNumberPicker", 2);
            host.Select("dayNumberPicker", 28);
            var cities = host.FindView<Spinner>("spCity").Adapter;
            // Finds the spinner index whose item text is exactly "Tehran"; First throws if no such
            // city is listed.
            host.Select("spCity", Enumerable.Range(0, cities.Count).First(i => cities.GetItem(i).ToString() == "Tehran"));
            host.Click("tvRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is PersonalCenterActivity));
            Assert.Equal("Sara Ahmadi", Text("tvValue2"));

            // The app starts again on a phone that has lost its copy: the Me tab fetches the profile.
            host.Dispose();
            // The local copy is deleted before the new driver starts, so the values that follow
            // can only come from the cloud.
            StorageHelper.DeleteLocalStorage("ProfileInfo");
            host = new HostDriver { Output = null };
            StartToHome();
            host.Select("tablayout_homeactivity", 2);
            Assert.True(host.WaitUntil(() => Text("tvNickName") == "Sara Ahmadi"));
            // Waits for the birth date as well as the name, because the picker checks below read
            // the stored profile and the name can arrive first.
            Assert.True(host.WaitUntil(() => StorageHelper.GetProfileInfo()?.F_BirthDate != null));
            host.Click("rlProfile");
            host.Click("rl2");
            Assert.Equal(("Sara", "Ahmadi"), (Text("etFirstName"), Text("etLastName")));
            Assert.Equal((1990, 2, 28), (Picked("yearNumberPicker"), Picked("monthNumberPicker"), Picked("dayNumberPicker")));
            Assert.Equal("Tehran", host.FindView<Spinner>("spCity").SelectedItem.ToString());

            // Persian chosen while the cloud can't be reached: no fetch stores the birthday again, it stays Gregorian.
            host.Back();
            StorageHelper.SetLanguage("fa");
            host.Click("rl2");
            Assert.IsType<ProfileSettingActivity>(host.TopActivity);
            // The pickers hold the same stored Gregorian birthday, now converted to Persian
            // calendar values.
            Assert.Equal((1368, 12, 9), (Picked("yearNumberPicker"), Picked("monthNumberPicker"), Picked("dayNumberPicker")));
        }

        [Fact]
        public void G2_APictureFromTheCameraThenOneFromTheGalleryBecomesTheProfilePicture()
        {
            // Writes a blank PNG of the given size to a unique temp file. Only its shape matters:
            // 60×30 is wide and 30×60 is tall, so the shown bitmap's orientation tells which pick
            // was applied.
            string Picture(int width, int height)
            {
                string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "jalsanor-picture-" + Guid.NewGuid().ToString("N") + ".png");
                using (var stream = File.Create(file))
                    Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Png, 100, stream);
                return file;
            }
            // Null while the ImageView holds no bitmap drawable.
            Bitmap Shown(string id) => (host.FindView<ImageView>(id).Drawable as Android.Graphics.Drawables.BitmapDrawable)?.Bitmap;
            string wide = Picture(60, 30), tall = Picture(30, 60);
            try
            {
                SignInToProfile();
                Environment.SetEnvironmentVariable("ANDROID_CAMERA_PICTURE", wide);
                host.Click("rl1");
                host.Click("btn_delete");
                // While no bitmap is shown, the lifted comparison against null is false, so the
                // wait keeps polling instead of throwing.
                Assert.True(host.WaitUntil(() => Shown("ivProfileImg")?.Width > Shown("ivProfileImg").Height));
                Environment.SetEnvironmentVariable("ANDROID_CAMERA_PICTURE", tall);
                host.Click("rl1");
                host.Click("btnGallery");
                Assert.True(host.WaitUntil(() => Shown("ivProfileImg")?.Width < Shown("ivProfileImg").Height));
            }
            finally
            {
                // Runs even when an assert fails, so no later test inherits the variable or leaves
                // temp files behind.
                Environment.SetEnvironmentVariable("ANDROID_CAMERA_PICTURE", null);
                File.Delete(wide);
                File.Delete(tall);
            }
            // The Me tab shows the picture kept on the phone.
            host.Back();
            // After going back, the Me tab's own image must be tall too, showing it reads the
            // picture kept on the phone and not the first one.
            Assert.True(host.WaitUntil(() => Shown("ivImage")?.Width < Shown("ivImage").Height));
        }

        [Fact]
        public void G4_TheEMailSetInTheAccountSettingsGoesToTheCloudAndIsShown()
        {
            SignInToProfile();
            host.Click("rl3");
            host.Click("rl2");
            Assert.IsType<AddRoomActivity>(host.TopActivity);
            host.Type("etRoomName", "sara@example.com");
            host.Click("tvRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is PersonalCenterActivity && Text("tvValue2") == "sara@example.com"));
            // The stored profile holds the address as well as the screen.
            Assert.Equal("sara@example.com", StorageHelper.GetProfileInfo().F_Email);
        }

        void ChooseLanguage(int row)
        {
            // A language change restarts the home screen, so the wait only succeeds once a
            // different HomeActivity instance is on top.
            var before = host.TopActivity;
            host.Select("tablayout_homeactivity", 2);
            host.Click("rlCategory");
            host.Item("lvSpinnerItem", row);
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && host.TopActivity != before));
        }

        [Fact]
        public void G5_PersianRestartsTheAppRightToLeftInItsStringsAndEnglishBringsItBack()
        {
            SignIn();
            ChooseLanguage(1);
            Assert.Equal(LayoutDirection.Rtl, host.TopActivity.Resources.Configuration.LayoutDirection);
            // The version label now comes from the Persian strings, which begin with this prefix.
            Assert.StartsWith("fa: ", Text("tvVersion"));

            ChooseLanguage(0);
            Assert.Equal(LayoutDirection.Ltr, host.TopActivity.Resources.Configuration.LayoutDirection);
            Assert.StartsWith("Version", Text("tvVersion"));
        }

        [Fact]
        public void G7_TheSupportRowAsksAndPlacesTheCall()
        {
            SignIn();
            OpenMeTab();
            host.Click("rlProfile");
            host.Back();
            host.Click("rlSupport");
            Assert.IsType<DialogActivity>(host.TopActivity);
            Assert.Equal("02155500100", Text("tvContent"));
            host.Click("tvAgree");
            // The host prints a line for each call it places, and this one carries the tel: URI of
            // the number shown in the dialog.
            Assert.True(host.WaitUntil(() => host.Printed.Contains("[call] tel:02155500100")));
            Assert.IsType<HomeActivity>(host.TopActivity);
        }

        [Fact]
        public void G8_TheHomeTabShowsTheWeatherTheServiceGivesForThePhonesPlace()
        {
            Environment.SetEnvironmentVariable("ANDROID_LOCATION", "29.5918,52.5837");
            try
            {
                SignIn();
                // A non-empty humidity means the weather answer has arrived and been applied.
                Assert.True(host.WaitUntil(() => Text("tvHumidity") != ""));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ANDROID_LOCATION", null);
            }
            using var http = new HttpClient();
            var answer = JObject.Parse(http.GetStringAsync(TestCloud.Server.Url + "/data/2.5/weather?lat=29.5918&lon=52.5837&units=metric").Result);
            Assert.Equal(((int)answer["main"]["humidity"]).ToString(), Text("tvHumidity"));
            // Wind speed in metres per second is multiplied by 3.6 and truncated, so 4.1 gives
            // 14.76 and then 14.
            Assert.Equal(((int)((double)answer["wind"]["speed"] * 3.6)).ToString(), Text("tvWindSpeed"));
            // Temperature is allowed ±1 around the truncated value, since the app's own rounding
            // may differ from truncation.
            Assert.InRange(int.Parse(Text("tvTemperature")), (int)(double)answer["main"]["temp"] - 1, (int)(double)answer["main"]["temp"] + 1);
            // The drawable's text names its resource, "drawable/weather_" followed by the answer's
            // icon code.
            Assert.Equal("drawable/weather_" + (string)answer["weather"][0]["icon"], host.FindView<ImageView>("ivIcon").Drawable.ToString());
        }

        [Fact]
        public void N1_ASensorAlertOpensTheKnownDevicesScreenAndAnUnknownDevicesAlertTheHomeScreen()
        {
            // A sensor paired on this phone whose registration has not gone through (F_Extra11 -1): the sign-in sends it to
            // the cloud, which refuses it, and the phone keeps it without a sync.
            string phone = TestCloud.Register("secret1");
            // Twelve uppercase hex characters taken from a new Guid, so no other device can share
            // the UID.
            string uid = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
            Assert.True(DB_Device.AddOrUpdate(new T_Device
            {
                F_DeviceUID = uid, F_DeviceType = 5, F_DeviceCategory = 2, F_PlaceID = 12, F_RoomID = 1, F_Extra11 = -1,
                F_DeviceName = "Hall motion", F_ImageFromResource = 1, F_ImageResourceID = "wifiMotionSensor"
            }));
            Xamarin.Essentials.SecureStorage.SetAsync("MobileNumber", phone);
            Xamarin.Essentials.SecureStorage.SetAsync("Password", "secret1");
            StartToHome();
            try
            {
                // A SensorAlert whose uuid matches the device stored above.
                host.Push("{\"data\":{\"uuid\":\"" + uid + "\",\"notificationtype\":\"SensorAlert\"},\"notification\":{\"title\":\"Motion\",\"body\":\"In the hall\"}}");
                // Each notification the host shows is printed as "title: body".
                Assert.Contains("[notification] Motion: In the hall", host.Printed);
                host.TapNotification(0);
                Assert.IsType<JalsaNor.Controller.Device.SensorDevice>(host.TopActivity);
                Assert.Equal(uid, host.TopActivity.Intent.GetStringExtra("DeviceUID"));
                // The device screen's WebView must run an Init( script that carries this device's
                // UID.
                Assert.True(host.WaitUntil(() => host.FindView<Android.Webkit.WebView>("webView")?.Scripts.Any(s => s.StartsWith("Init(") && s.Contains(uid)) == true), host.Screen());
                host.Back();

                var home = host.TopActivity;
                // No device on the phone has this uuid, so tapping the alert falls back to the
                // home screen.
                host.Push("{\"data\":{\"uuid\":\"FFFF0000FFFF\",\"notificationtype\":\"SensorAlert\"},\"notification\":{\"title\":\"Alert\",\"body\":\"Elsewhere\"}}");
                Assert.Contains("[notification] Alert: Elsewhere", host.Printed);
                host.TapNotification(0);
                // Comparing with the earlier instance proves the tap opened a new home screen
                // rather than leaving the old one on top.
                Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && host.TopActivity != home));
            }
            finally
            {
                // Removes the device row by its database ID even when an assert failed, so later
                // tests start without it.
                DB_Device.DeleteDevice(DB_Device.DeviceInfo(uid).F_ID);
            }
        }
    }
}
