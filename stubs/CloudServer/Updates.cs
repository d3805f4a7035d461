// The cloud stand-in: the update API (/Api/CheckAppUpdate) and the file it offers (/Download/…).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UpdateHandler.Helpers;
using UpdateHandler.Models;

namespace CloudServer
{
    /// <summary>
    /// Offers one app version: OfferVersion (else the setting CLOUD_OFFER_VERSION, e.g. "1.2.6") with the
    /// file OfferFile (else CLOUD_OFFER_FILE). An app older than that is answered with the download
    /// descriptor "url@version@totalBytes" that UpdateHandler splits on '@'; any other with "No Update".
    /// </summary>
    public sealed class Updates
    {
        public string OfferVersion { get; set; }
        public string OfferFile { get; set; }

        string Version => OfferVersion ?? Environment.GetEnvironmentVariable("CLOUD_OFFER_VERSION");
        string File => OfferFile ?? Environment.GetEnvironmentVariable("CLOUD_OFFER_FILE");

        /// <summary>baseUrl is where the request came in, so the descriptor names a URL the app can reach.</summary>
        internal string Answer(string value, string baseUrl)
        {
            CryptoModel request = value == null ? null : UpdateCrypto.Decrypt(value);
            if (request?.ApiAction != CryptoModel.APIActionMode.DeviceUpdateRequest)
                return null;
            var app = JsonConvert.DeserializeObject<AppCheckerModel>(JsonConvert.SerializeObject(request.ModelValue)) ?? new AppCheckerModel();
            var message = new ServerMessageModel { ResponseCode = ServerMessageModel.ServerResponseCode.ActionSuccess, Description = "No Update" };
            int[] have = AppVersion(app), offer = Parse(Version);
            string file = File;
            if (have == null)
                message = new ServerMessageModel { ResponseCode = ServerMessageModel.ServerResponseCode.ActionError, Description = "Unreadable version" };
            else if (offer != null && file != null && Compare(have, offer) < 0)
            {
                if (System.IO.File.Exists(file))
                    message.Description = baseUrl + "/Download/" + Uri.EscapeDataString(Path.GetFileName(file)) + "@" + Version + "@" + new FileInfo(file).Length;
                else
                    message = new ServerMessageModel { ResponseCode = ServerMessageModel.ServerResponseCode.ActionError, Description = "The offered file is missing" };
            }
            Console.WriteLine("App update check " + app.PackageName + " " + app.SoftwareVersion + "/" + app.HardwareVersion + ": " + message.Description);
            return UpdateCrypto.Encrypt(new CryptoModel { ApiAction = CryptoModel.APIActionMode.DeviceUpdateAnswer, ModelValue = message });
        }

        /// <summary>
        /// UpdateActivity sends the whole VersionName ("1.2.5") as SoftwareVersion; AppUpdateChecker packs it
        /// as SoftwareVersion "1.2" and HardwareVersion "5.0", so a two-part version takes its third part
        /// from the hardware field.
        /// </summary>
        static int[] AppVersion(AppCheckerModel app)
        {
            int[] software = Parse(app.SoftwareVersion), hardware = Parse(app.HardwareVersion);
            return software?.Length == 2 && hardware != null ? software.Append(hardware[0]).ToArray() : software;
        }

        static int[] Parse(string version)
        {
            var parts = (version ?? "").Split('.').Select(p => int.TryParse(p, out int n) ? n : -1).ToArray();
            return parts.Any(n => n < 0) ? null : parts;
        }

        static int Compare(int[] a, int[] b)
        {
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
                if (x != y)
                    return x.CompareTo(y);
            }
            return 0;
        }

        /// <summary>The offered file for a download path. The app asks for the whole descriptor as its
        /// URL, so what follows the first '@' is not part of the name.</summary>
        internal string FileFor(string name)
        {
            string file = File;
            return file != null && Uri.UnescapeDataString(name.Split('@')[0]) == Path.GetFileName(file) && System.IO.File.Exists(file) ? file : null;
        }
    }
}
