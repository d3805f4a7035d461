/*
 * Talks to the update server and fetches the new package. The UpdateHandler singleton holds one
 * HttpClient and the server address. Its two request methods build a device and version model,
 * encrypt it into a single form field, post it, decrypt the reply and report every outcome,
 * failures included, through ServerUpdateExistEvent. DownloadAPPFromServer saves a package to
 * external storage with WebClient and reports its stages through ServerDownloadEvent. It opens the
 * system installer only after the file's package name and signing certificates match the installed
 * app.
 */
using System;
using System.Net.Http;
using UpdateHandler.Helpers;
using UpdateHandler.Models;
using System.Net;
using Android.Provider;
using Android.App;
using System.Collections.Generic;
using Android.Content.PM;
using Android.OS;
using Newtonsoft.Json;
using Android.Widget;
using Android.Content;
using Java.IO;
using System.ComponentModel;
using Android.Support.V4.Content;
using static System.Environment;

namespace UpdateHandler
{

    public class ServerResponseEvent : EventArgs
    {
        private ServerMessageModel EventInfo;
        public ServerResponseEvent(ServerMessageModel value)
        {
            EventInfo = value;
        }
        public ServerMessageModel GetInfo()
        {
            return EventInfo;
        }

    }

    public class DownloadProgressEvent : EventArgs
    {
        private DownloadInfoModel EventInfo;
        public DownloadProgressEvent(DownloadInfoModel info)
        {
            EventInfo = info;
        }
        public DownloadInfoModel GetInfo()
        {
            return EventInfo;
        }
    }

    /// <summary>
    /// Shared by AppUpdateChecker and UpdateActivity, so its events reach every current subscriber
    /// whichever caller started a request.
    /// </summary>
    sealed class UpdateHandler
    {
        Uri APIUri;
        HttpClient restClient;
        /// <summary>
        /// Used by both request methods; each clears it and then adds the single "value" field
        /// before building the form body.
        /// </summary>
        Dictionary<String, String> RequestContentDictionary = new Dictionary<String, String>();
        public static string DeviceToken = "";

        private static readonly Object padlock = new Object();
        static UpdateHandler instance = null;

        private UpdateHandler()
        {
            Initilize();
        }

        public static UpdateHandler Instance
        {
            get
            {
                // Double-checked lazy creation; the inner null check stops two racing threads from
                // each constructing a handler.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new UpdateHandler();
                        }
                    }
                }
                return instance;
            }
        }
        void Initilize()
        {
            restClient = new HttpClient();
            // The server address comes from an environment variable when set, else a built-in
            // default; an invalid address throws here, during the first Instance access.
            APIUri = new Uri(GetEnvironmentVariable("RALRONIA_UPDATE_URL") ?? "https://updates.example/Api/CheckAppUpdate");
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it or catch its errors. Subscribers get
        /// the decoded answer for a DeviceUpdateAnswer reply, an ActionError for any other reply
        /// action, or an ActionTimeOut carrying the exception text for any thrown error.
        /// </summary>
        public async void CheckUpdateRequest(string hardwareversion)// Method to send a question to the server to receive an update
        {
            try
            {
                CryptoModel requestModel = new CryptoModel();

                AppCheckerModel appcheckermodel = new AppCheckerModel();
                appcheckermodel.DeviceCode = Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId); // Read device id (android id)
                appcheckermodel.PackageName = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).PackageName;// package name
                appcheckermodel.HardwareVersion = hardwareversion; // hardware version of yours
                // Unlike the custom variant, the full version name is sent unchanged, e.g.
                // "1.2.3".
                appcheckermodel.SoftwareVersion = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionName; // read software version of the system

                requestModel.ApiAction = CryptoModel.APIActionMode.DeviceUpdateRequest;
                requestModel.ModelValue = appcheckermodel;

                // Cleared first so a previous call's field is not sent again and Add does not
                // throw on the duplicate key.
                RequestContentDictionary.Clear(); 
                RequestContentDictionary.Add("value", UpdateCrypto.Encrypt(requestModel)); // encrypt data before sending

                var content = new FormUrlEncodedContent(RequestContentDictionary);
                // A non-success status does not throw here; its body is still read and passed to
                // the decrypt.
                HttpResponseMessage response = await restClient.PostAsync(APIUri, content);
                string responseString = await response.Content.ReadAsStringAsync();

                CryptoModel serverResponse = UpdateCrypto.Decrypt(responseString);
                switch (serverResponse.ApiAction) // Controlling the type of response coming from the server
                {
                    default:
                        ServerMessageModel info = new ServerMessageModel();
                        info.Description = "Error in response";
                        info.ResponseCode = ServerMessageModel.ServerResponseCode.ActionError;
                        ServerUpdateExistEvent?.Invoke(this, new ServerResponseEvent(info));

                        break;

                    case CryptoModel.APIActionMode.DeviceUpdateAnswer:

                        // ModelValue is serialized to JSON and read back as ServerMessageModel,
                        // turning whatever object the decrypt produced into the typed reply.
                        ServerMessageModel infoServerUpdateExistEvent = JsonConvert.DeserializeObject<ServerMessageModel>(JsonConvert.SerializeObject(serverResponse.ModelValue));
                        ServerUpdateExistEvent?.Invoke(this, new ServerResponseEvent(infoServerUpdateExistEvent)); // raise an event to response
                        break;

                }
            }
            catch (Exception ex)
            {
                ServerMessageModel info = new ServerMessageModel();
                info.Description = ex.ToString();
                info.ResponseCode = ServerMessageModel.ServerResponseCode.ActionTimeOut;
                ServerUpdateExistEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }

        /// <summary>
        /// Same flow as CheckUpdateRequest, except that both versions come from the caller;
        /// AppUpdateChecker passes the split parts of the installed version name.
        /// </summary>
        public async void CheckUpdateRequestCustomSoftware(string software, string hardware)
        {
            try
            {
                CryptoModel requestModel = new CryptoModel();

                AppCheckerModel appcheckermodel = new AppCheckerModel();
                appcheckermodel.DeviceCode = Settings.Secure.GetString(Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId); // Read device id (android id)
                appcheckermodel.PackageName = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).PackageName; // package name
                appcheckermodel.HardwareVersion = hardware; // hardware version of yours
                appcheckermodel.SoftwareVersion = software; // software version given by the caller

                requestModel.ApiAction = CryptoModel.APIActionMode.DeviceUpdateRequest;
                requestModel.ModelValue = appcheckermodel;

                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", UpdateCrypto.Encrypt(requestModel)); // encrypt data before sending

                var content = new FormUrlEncodedContent(RequestContentDictionary);
                HttpResponseMessage response = await restClient.PostAsync(APIUri, content);
                string responseString = await response.Content.ReadAsStringAsync();

                CryptoModel serverResponse = UpdateCrypto.Decrypt(responseString);
                switch (serverResponse.ApiAction) // Controlling the type of response coming from the server
                {
                    default:
                        ServerMessageModel info = new ServerMessageModel();
                        info.Description = "Error in response";
                        info.ResponseCode = ServerMessageModel.ServerResponseCode.ActionError;
                        ServerUpdateExistEvent?.Invoke(this, new ServerResponseEvent(info));

                        break;

                    case CryptoModel.APIActionMode.DeviceUpdateAnswer:

                        ServerMessageModel infoServerUpdateExistEvent = JsonConvert.DeserializeObject<ServerMessageModel>(JsonConvert.SerializeObject(serverResponse.ModelValue));
                        ServerUpdateExistEvent?.Invoke(this, new ServerResponseEvent(infoServerUpdateExistEvent)); // raise an event to response
                        break;

                }
            }
            catch (Exception ex)
            {
                ServerMessageModel info = new ServerMessageModel();
                info.Description = ex.ToString();
                info.ResponseCode = ServerMessageModel.ServerResponseCode.ActionTimeOut;
                ServerUpdateExistEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }

        /// <summary>
        /// Raised after the request's awaits resume, which may be off the UI thread when the
        /// request was started from a background thread.
        /// </summary>
        public event UpdateHandlerUpdateExistEvent ServerUpdateExistEvent; // Method to raise an event when a response (Success, Fail etc.) is received in response to the request made.
        /// <summary>
        /// Carries the stages of DownloadAPPFromServer: started, progress in percent, then
        /// cancelled, error or successful.
        /// </summary>
        public event AppDownloadProgressEvent ServerDownloadEvent; // The method to be raised when the server sends the status information while downloading the application.
        /// <summary>
        /// Returns once the transfer is queued; results arrive only through ServerDownloadEvent.
        /// Credentials are attached only when both username and password are non-empty, and
        /// packagenamewithversion becomes the file name.
        /// </summary>
        public void DownloadAPPFromServer(string url, string packagenamewithversion, string username, string password)//// Server method of downloading the update file
        {
            // The url must hold at least two '@' separators, and its third segment is the expected
            // size in bytes, e.g. "a@b@2048" gives 2048; with fewer segments this line throws
            // before any event is raised.
            double totallenght = Convert.ToDouble(url.Split('@')[2]);
            ContextWrapper cw = new ContextWrapper(Application.Context);
            WebClient client = new WebClient();
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                client.Credentials = new NetworkCredential(username, password);
            string temppath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/" + packagenamewithversion + ".apk";
            client.DownloadFileCompleted += (s, e) =>
            {
                // Checked in this order: cancellation, then transfer error, then the package
                // check, so a failed or partial file is never verified or installed.
                if (e.Cancelled)//Download cancelled
                    ServerDownloadEvent?.Invoke(this, new DownloadProgressEvent(new DownloadInfoModel() { Info = DownloadInfoModel.DbDownloadProgressType.DownloadCancelled }));
                else if (e.Error != null)//download error
                {
                    ServerDownloadEvent?.Invoke(this, new DownloadProgressEvent(new DownloadInfoModel() { Info = DownloadInfoModel.DbDownloadProgressType.DownloadError }));
                }
                else if (IsSignedLikeInstalledApp(temppath)) // succesful, package matches this app and its signing certificates
                {
                    // Success is reported only after the certificate match, and then the installer
                    // is opened on the file.
                    ServerDownloadEvent?.Invoke(this, new DownloadProgressEvent(new DownloadInfoModel() { Info = DownloadInfoModel.DbDownloadProgressType.DownloadSuccessful }));
                    client.Dispose();
                    InstallTempPath(temppath);
                }
                else // downloaded package is not this app or is signed differently
                {
                    // A package that fails the check is deleted and reported as a download error,
                    // so nothing from it remains to install.
                    new Java.IO.File(temppath).Delete();
                    client.Dispose();
                    ServerDownloadEvent?.Invoke(this, new DownloadProgressEvent(new DownloadInfoModel() { Info = DownloadInfoModel.DbDownloadProgressType.DownloadError }));
                }
            };
            client.DownloadProgressChanged += (s, e) =>
            {
                // The multiplication comes before dividing by the double size: with a size of 2048
                // and 1024 bytes received, 102400 / 2048 gives 50. If the stated size is below the
                // real file size, the value passes 100.
                int progress = (int)Math.Round(100L * e.BytesReceived / totallenght);// Completion rate calculation
                ServerDownloadEvent?.Invoke(this, new DownloadProgressEvent(new DownloadInfoModel() { Info = DownloadInfoModel.DbDownloadProgressType.DownloadProgress, progress = progress })); // raise an event

            };//downloading progress changed
            try
            {
                // The transfer runs in the background; an invalid url makes the Uri constructor
                // throw, which is reported as an error with no Started event.
                client.DownloadFileAsync(new Uri(url), temppath);// Start downloading
                ServerDownloadEvent?.Invoke(this, new DownloadProgressEvent(new DownloadInfoModel() { Info = DownloadInfoModel.DbDownloadProgressType.DownloadStarted }));
            }
            catch (Exception ex)
            {
                ServerDownloadEvent?.Invoke(this, new DownloadProgressEvent(new DownloadInfoModel() { Info = DownloadInfoModel.DbDownloadProgressType.DownloadError }));
            }

        }

        /// <summary>
        /// True only when the archive at path declares this app's package name and its set of
        /// signing certificates equals the installed app's; an unreadable file, missing signatures
        /// or any exception give false.
        /// </summary>
        private static bool IsSignedLikeInstalledApp(string path)
        {
            try
            {
                var pm = Application.Context.PackageManager;
                string packageName = Application.Context.PackageName;
                var archive = pm.GetPackageArchiveInfo(path, PackageInfoFlags.Signatures);
                if (archive == null || archive.PackageName != packageName || archive.Signatures == null || archive.Signatures.Count == 0)
                    return false;
                var installed = pm.GetPackageInfo(packageName, PackageInfoFlags.Signatures);
                if (installed.Signatures == null || installed.Signatures.Count == 0)
                    return false;
                var expected = new HashSet<string>();
                foreach (var sig in installed.Signatures)
                    expected.Add(sig.ToCharsString());
                var actual = new HashSet<string>();
                foreach (var sig in archive.Signatures)
                    actual.Add(sig.ToCharsString());
                // SetEquals ignores order and duplicates, so each certificate must appear on both
                // sides; an extra or missing one fails the check.
                return expected.SetEquals(actual);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the system package installer for the file, choosing the Uri form by Android
        /// version.
        /// </summary>
        void InstallTempPath(string temppath)
        {
            System.Console.WriteLine(temppath);  
            // From Android N a plain file Uri cannot be shared with another app, so the file is
            // exposed through a FileProvider registered under the package name plus ".provider",
            // and the installer gets read permission on it.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                var intent = new Intent(Android.Content.Intent.ActionView);
                var file = new Java.IO.File(temppath);
                Android.Net.Uri fileUri = FileProvider.GetUriForFile(Android.App.Application.Context, Application.Context.PackageName + ".provider", file);
                intent.SetDataAndType(fileUri,"application/vnd.android.package-archive");
                // NewTask is needed because the activity is started from the application context,
                // not from an activity.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }

            else
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(Android.Net.Uri.FromFile(new File(temppath)), "application/vnd.android.package-archive");
                intent.AddFlags(ActivityFlags.NewTask);

                Android.App.Application.Context.StartActivity(intent);
            }
        }
    }





}
