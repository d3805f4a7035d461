using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Widget;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// App updates: the home screen's check on its first resume (G9), and UpdateActivity's check, download,
    /// verification against the installed app and install request. The cloud stand-in offers a version and an
    /// APK-shaped file (a zip holding AndroidManifest.xml and META-INF/CERT.RSA) set per test.
    /// </summary>
    [Collection("Cloud")]
    public class UpdateTests : IDisposable
    {
        readonly HostDriver host;
        readonly string folder = Path.Combine(Path.GetTempPath(), "jalsanor-update-" + Guid.NewGuid().ToString("N"));

        public UpdateTests()
        {
            host = new HostDriver { Output = null };
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            host.Dispose();
            Xamarin.Essentials.SecureStorage.Remove("MobileNumber");
            Xamarin.Essentials.SecureStorage.Remove("Password");
            TestCloud.Server.Updates.OfferVersion = null;
            TestCloud.Server.Updates.OfferFile = null;
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// This is read afresh on each use. PackageInfoFlags.Signatures is needed to fill
        /// Signatures, whose first entry the tests offer as the certificate that matches the
        /// installed app.
        /// </summary>
        static PackageInfo Installed => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.Signatures);

        /// <summary>The installed version with its last part one higher ("1.0.0" gives "1.0.1").</summary>
        static string Newer(string version)
        {
            var parts = version.Split('.');
            // Only the last dotted part grows, and it grows numerically, so "2.3.9" gives
            // "2.3.10". A last part that is not a number makes int.Parse throw.
            parts[parts.Length - 1] = (int.Parse(parts[parts.Length - 1]) + 1).ToString();
            return string.Join(".", parts);
        }

        /// <summary>The server offers this version with a package of the installed app's name signed with this certificate.</summary>
        void Offer(string version, byte[] certificate)
        {
            // The version goes into the file name, so offers of different versions written to one
            // folder do not overwrite each other.
            string file = Path.Combine(folder, "app-" + version + ".apk");
            using (var zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("AndroidManifest.xml").Open()))
                {
                    writer.Write("<manifest xmlns:android=\"http://schemas.android.com/apk/res/android\" package=\"" + Installed.PackageName + "\" android:versionName=\"" + version + "\" />");
                }
                using (var stream = zip.CreateEntry("META-INF/CERT.RSA").Open())
                {
                    stream.Write(certificate);
                }
                using (var stream = zip.CreateEntry("classes.dex").Open())
                {
                    stream.Write(new byte[300000]);
                }
            }
            TestCloud.Server.Updates.OfferVersion = version;
            TestCloud.Server.Updates.OfferFile = file;
        }

        void StartSignedIn()
        {
            // A fresh registration each time, stored under the keys the app reads for a saved
            // sign-in, so StartMain reaches the home screen already signed in.
            Xamarin.Essentials.SecureStorage.SetAsync("MobileNumber", TestCloud.Register("secret1"));
            Xamarin.Essentials.SecureStorage.SetAsync("Password", "secret1");
            host.StartMain();
        }

        [Fact]
        public void G9_TheHomeScreenAsksToUpdateToANewerVersionAndYesOpensTheStore()
        {
            // The installed signature serves as the certificate, so the version is the only
            // difference from what is installed.
            Offer(Newer(Installed.VersionName), Installed.Signatures[0].ToByteArray());
            StartSignedIn();
            Assert.True(host.WaitUntil(() => host.TopActivity is JalsaNor.Controller.DialogActivity));
            Assert.Equal(host.TopActivity.Resources.GetString(JalsaNor.Resource.String.StringUpdateNow), host.FindView<TextView>("tvContent").Text);

            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is JalsaNor.Controller.HomeActivity));
            // Agreeing closes the dialog back to the home screen and makes the host print the
            // store link it was asked to open.
            Assert.Contains("[open] http://app.example", host.Printed);
        }

        [Fact]
        public void G9_TheHomeScreenAsksNothingWhenTheInstalledVersionIsTheOffered()
        {
            Offer(Installed.VersionName, Installed.Signatures[0].ToByteArray());
            var answers = new BlockingCollection<bool>();
            EventHandler<bool> got = (s, update) => answers.Add(update);
            UpdateHandler.AppUpdateChecker.Instance.OnUpdateResponse += got;
            try
            {
                StartSignedIn();
                // The checker's answer is awaited first, so the missing dialog is judged only
                // after the check has finished. The 300 ms wait after it gives a late dialog time
                // to appear.
                Assert.True(answers.TryTake(out bool update, TimeSpan.FromSeconds(10)), "no answer");
                Assert.False(update);
            }
            finally
            {
                UpdateHandler.AppUpdateChecker.Instance.OnUpdateResponse -= got;
            }
            host.Wait(300);
            Assert.IsType<JalsaNor.Controller.HomeActivity>(host.TopActivity);
            Assert.DoesNotContain(host.Activities, a => a is JalsaNor.Controller.DialogActivity);
        }

        /// <summary>Starts UpdateActivity as "am start" would and gathers every text its status line shows.</summary>
        List<string> StartUpdateActivity()
        {
            var texts = new List<string>();
            host.OnUi(() =>
            {
                // NewTask is required when an activity is started from the application context
                // instead of from another activity.
                host.Application.StartActivity(new Intent(host.Application, typeof(UpdateHandler.UpdateActivity)).AddFlags(ActivityFlags.NewTask));
                // The hook is posted so it is made after the start has been handled and the status
                // view can be found. Texts shown before that are not gathered.
                new Handler().Post(() => host.FindView<TextView>("updateinfo_tv").TextChanged += (s, e) => texts.Add(((TextView)s).Text));
            });
            return texts;
        }

        static string DownloadedFile => Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "update.apk");

        [Fact]
        public void UpdateActivityDownloadsWithProgressVerifiesAndAsksToInstall()
        {
            Offer(Newer(Installed.VersionName), Installed.Signatures[0].ToByteArray());
            var texts = StartUpdateActivity();
            // The install request as the host prints it: a VIEW intent for the downloaded file
            // through the app's own file provider, typed as an Android package archive.
            string install = "[intent] android.intent.action.VIEW content://" + Installed.PackageName + ".provider/files" + DownloadedFile + " application/vnd.android.package-archive";
            Assert.True(host.WaitUntil(() => host.Printed.Contains(install) && texts.Contains("Download compeleted")), string.Join(" | ", texts));
            // At least one progress text of the form "Downloading 40 %" must appear along the way.
            Assert.Contains(texts, t => t.StartsWith("Downloading ") && t.EndsWith(" %"));
            Assert.True(File.Exists(DownloadedFile));
            Assert.Empty(host.Crashes);
        }

        [Fact]
        public void UpdateActivityRefusesAPackageSignedOtherwise()
        {
            // Plain text bytes that differ from the installed signature, paired with a newer
            // version, so the signature alone decides whether the update goes ahead.
            Offer(Newer(Installed.VersionName), System.Text.Encoding.UTF8.GetBytes("CN=Someone Else,O=Other,C=XX"));
            var texts = StartUpdateActivity();
            Assert.True(host.WaitUntil(() => texts.Contains("Download error")), string.Join(" | ", texts));
            Assert.DoesNotContain(host.Printed, p => p.Contains("package-archive"));
            // A refused package leaves neither an install request nor update.apk in external
            // storage.
            Assert.False(File.Exists(DownloadedFile));
        }
    }
}
