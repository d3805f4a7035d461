///	@file	APIClient.cs
///	@version	1.0
///	@details	This is API Client For Connecting to RalroNia Server.

using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using MelsaLix.Helper;
using System.Linq;
using Xamarin.Essentials;
using static MelsaLix.Models.APIModel.ServerMessageModel;
using static MelsaLix.APIClientEvents;

namespace MelsaLix
{
    /// <summary>
    /// Sends the app's account, smart-device, log, notification, profile and extra-setting requests
    /// to one server address and hands the replies back through events. Each public method fills an
    /// AppUserModel with the phone number, DeviceToken and two strings built from
    /// Xamarin.Essentials DeviceInfo. It wraps that model in a CryptoModel with an action code,
    /// encrypts it with RalroNiaCrypto and posts it as one form field named "value". The reply is
    /// decrypted, its action code is checked against the expected answer, and its payload becomes a
    /// ServerMessageModel before the matching event fires. Any exception becomes an ActionTimeOut
    /// message on an event, or false from SyncUAPCodeRequest.
    /// </summary>
    public sealed class APIClient
    {
        /// <summary>
        /// Guards only the creation of the single instance inside Instance. The request methods
        /// never take this lock, so requests running at the same time are not serialized by it.
        /// </summary>
        private static readonly object  padlock = new object();
        /// <summary>
        /// Stays null until Instance is first read. If the constructor throws, it stays null and
        /// the next read of Instance tries again.
        /// </summary>
        private static APIClient instance = null;
        /// <summary>
        /// Every request posts to this one address. It is assigned only in Initilize, which runs
        /// once from the private constructor, so it never changes for the life of the singleton.
        /// </summary>
        private Uri APIUri;
        /// <summary>
        /// One HttpClient shared by every request of the singleton. It stays null when Initilize
        /// skips its setup; then each PostAsync call throws, and the method reports that through
        /// its catch block like any other failure.
        /// </summary>
        private HttpClient restClient;
        /// <summary>
        /// Copied into NotificationToken of each request model as the model is built, so a value
        /// assigned after a call has started doesn't reach that call. It starts as an empty string
        /// and is sent as such until other code assigns it.
        /// </summary>
        public static string DeviceToken = "";
        /// <summary>
        /// Each request clears it and then adds the single "value" field. One dictionary a thread,
        /// so requests sent at once from two threads (the silent sign-in and the Me tab's profile)
        /// don't post each other's value.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, string> requestContent;
        /// <summary>
        /// Creates the calling thread's dictionary on first use, because a [ThreadStatic] field
        /// initializer would run for only one thread. Each method touches the dictionary only
        /// before its first await, while still on the calling thread, so the copy it uses is always
        /// the caller's.
        /// </summary>
        private Dictionary<string, string> RequestContentDictionary => requestContent ??= new Dictionary<string, string>();
        #region CallBack Event
        /// <summary>
        /// Subscribe before calling the matching method. Every request method returns to its caller
        /// at its first await and raises its event later, when the reply arrives or the call fails,
        /// possibly after the caller has moved on.
        /// </summary>
        public event APIClientServerSignUpResponseEvent ServerSignUpResponseEvent;
        public event APIClientServerSignInResponseEvent ServerSignInResponseEvent;
        public event APIClientServerGetVerificationCodeResponseEvent ServerGetVerificationCodeResponseEvent;
        public event APIClientServerCheckVerificationCodeResponseEvent ServerCheckVerificationCodeResponseEvent;
        public event APIClientServerSetPasswordResponseEvent ServerSetPasswordResponseEvent;
        public event APIClientServerCheckUserExistResponseEvent ServerCheckUserExistEvent;
        /// <summary>
        /// Raised by both AddSmartDeviceToServer and DeleteSmartDeviceToServer with the same event
        /// type, so the event itself doesn't say which of the two requests answered.
        /// </summary>
        public event APIClientServerAddDeleteSmartDeviceResponseEvent ServerAddDeleteSmartDeviceEvent;
        public event APIClientServerSmartDeviceSyncResponseEvent ServerSmartDeviceSyncEvent;
        public event APIClientServerSmartDeviceShareResponseEvent ServerSmartDeviceShareEvent;
        public event APIClientServerSmartDeviceShareListResponseEvent ServerSmartDeviceShareListEvent;
        /// <summary>
        /// Carries log lists from ListSmartDeviceLog and also the results of ClearSmartDeviceLog,
        /// which always pass a null list.
        /// </summary>
        public event APIClientServerSmartDeviceLogListResponseEvent ServerSmartDeviceLogListEvent;
        /// <summary>
        /// The ...M counterpart of ServerSmartDeviceLogListEvent. It carries ListSmartDeviceLogM's
        /// lists and ClearSmartDeviceLogM's results, and the latter always pass a null list.
        /// </summary>
        public event APIClientServerSmartDeviceLogMListResponseEvent ServerSmartDeviceLogMListEvent;
        public event APIClientServerSmartDeviceCheckUpdateResponseEvent ServerSmartDeviceCheckUpdateEvent;
        public event APIClientServerGetProfileResponseEvent ServerGetProfileEvent;
        public event APIClientServerSetProfileResponseEvent ServerSetProfileEvent;
        /// <summary>
        /// Raised by DeviceNotification, and by DeviceNotificationInfo when that method throws.
        /// </summary>
        public event APIClientServerNotificationResponseEvent ServerDeviceNotificationEvent;
        /// <summary>
        /// Raised by DeviceNotificationInfo for both its read and its write answers.
        /// </summary>
        public event APIClientServerNotificationListResponseEvent ServerDeviceNotificationListEvent;
        /// <summary>
        /// Raised by DeviceExtra for both get and set answers, and for its failures.
        /// </summary>
        public event APIClientServerSmartDeviceExtraResponseEvent ServerDeviceExtraItemEvent;
        #endregion
        #region Constractor
        /// <summary>
        /// Private, so Instance is the only way to get an object. Building it runs Initilize
        /// exactly once per created instance.
        /// </summary>
        private APIClient()
        {
            Initilize();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Lazily builds the one APIClient. All request methods and events live on this object, so
        /// a handler attached through Instance hears the replies to requests started from anywhere
        /// in the app.
        /// </summary>
        public static APIClient Instance
        {
            get
            {
                // The first check runs without the lock, so once the instance exists, later reads
                // return it without contending on padlock.
                if (instance == null)
                {
                    // if instance is null then lets lock the thread access
                    lock (padlock)
                    {
                        // Lets check again if any other thread have started the instance
                        if (instance == null)
                        {
                            // create a new instance as no one before had done it..
                            instance = new APIClient();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion
        #region Methods
        #region Private Methods

        /// <summary>
        /// Init HTTP client and API address.
        /// </summary>
        private void Initilize()
        {
	        // The client and the address are set up only when the current local time is earlier
	        // than UAPDataTools.workingTime. Otherwise both fields stay null for the life of the
	        // singleton, because Initilize runs only from the constructor.
	        if (DateTime.Now < UAPDataTools.workingTime)
	        {
				restClient = new HttpClient();
                // The address comes from the RALRONIA_API_URL environment variable, with a fixed
                // fallback when the variable is unset. A value that isn't an absolute URI makes
                // the Uri constructor throw; that exception leaves through the Instance getter and
                // no instance is stored.
                APIUri = new Uri(Environment.GetEnvironmentVariable("RALRONIA_API_URL") ?? "https://api.server.example/Api/io");
	        }
	        }
        #endregion
        #region Public Methods
        /// <summary>
        /// SignUp Request to RalroNia Server
        /// </summary>
        public async void SignUpRequest(string cellphoneNo)
        {
            try
            {
	            // Everything from here to the PostAsync call runs synchronously on the caller's
	            // thread. The method returns to the caller at that await, and the rest, including
	            // raising the event, runs when the reply arrives.
	            var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                // DeviceType 0 is sent by every request method except DeviceExtra.
                userModel.DeviceType = 0;
                // DeviceUUID joins the six DeviceInfo values with "-" and then appends "*" and the
                // phone number, so the same handset gives a different DeviceUUID for each phone
                // number; for phone 5550100 it ends in "*5550100". DeviceVersion, on the next
                // line, is the same string without that suffix.
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.SignUpRequest;
                requestModel.ModelValue = userModel;
                // Clear must come before Add. Dictionary.Add throws on a key already present, so a
                // "value" left over from an earlier request on this thread would otherwise send
                // every later request straight into its catch block.
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                // FormUrlEncodedContent encodes the dictionary's pairs when it is constructed, so
                // the request body is fixed here, before the await. A later request on this thread
                // that clears the dictionary can't change a body that is already built.
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                // The status code is not checked here. Whatever body the server returns goes on to
                // Decrypt, and only an exception moves control to the catch block.
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(responseString);
                // A reply whose action code isn't SignUpAnswer is dropped without raising any
                // event, so the caller gets no answer at all for that call.
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.SignUpAnswer)
                {
                    // The runtime shape of ModelValue depends on RalroNiaCrypto.Decrypt.
                    // Serializing it back to JSON and reading that JSON as ServerMessageModel
                    // gives a typed message whatever that shape is.
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    ServerSignUpResponseEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the network call, decryption or parsing, is reported
                // with ActionTimeOut rather than a code of its own.
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = ex.ToString();
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSignUpResponseEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }
        /// <summary>
        /// SignIn Request to RalroNia Server
        /// </summary>
        public async void SignInRequest(string cellphoneNo, string password)
        {
            try
            {
                // Built like SignUpRequest, with the password hash added to the model.
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                // Only the hash from RalroNiaCrypto.GetHashString is sent; the plain password is
                // not put in the model.
                userModel.HashsPassword = RalroNiaCrypto.GetHashString(password);
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.SignInRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(responseString);
                // Only SignInAnswer replies raise ServerSignInResponseEvent. The server's
                // ResponseCode is passed on unchanged, so the subscriber decides whether the
                // sign-in succeeded.
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.SignInAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    ServerSignInResponseEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                // The exception itself is discarded. A lost connection, an unreadable reply and a
                // null client all produce this same text with ActionTimeOut.
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSignInResponseEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }
        /// <summary>
        /// SSMS Request to RalroNia Server
        /// </summary>
        public async void GetVerificationCodeRequest(string cellphoneNo)
        {
            try
            {
	            // Sends only the phone number and the handset identity. The server's answer is
	            // passed to ServerGetVerificationCodeResponseEvent as received.
	            var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.GetVerificationCodeRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.GetVerificationCodeAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    ServerGetVerificationCodeResponseEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerGetVerificationCodeResponseEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }
        /// <summary>
        /// CheckVerificationCode Request to RalroNia Server
        /// </summary>
        public async void CheckVerificationCodeRequest(string cellphoneNo, string verificationCode)
        {
            try
            {
	            var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                // The code is sent exactly as passed in. No trimming or format check happens here,
                // so any validation is left to the server's answer.
                userModel.VerificationCode = verificationCode;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.CheckVerificationCodeRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.CheckVerificationCodeAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    ServerCheckVerificationCodeResponseEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerCheckVerificationCodeResponseEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }
        /// <summary>
        /// ChangePass Request to RalroNia Server
        /// </summary>
        public async void SetPasswordRequest(string cellphoneNo, string newpassword)
        {
            try
            {
	            var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                // As in SignInRequest, only the hash of the new password goes into the model.
                userModel.HashsPassword = RalroNiaCrypto.GetHashString(newpassword);
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.SetPasswordRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.SetPasswordAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    ServerSetPasswordResponseEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSetPasswordResponseEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }
        /// <summary>
        /// CheckUserExist Request to RalroNia Server
        /// </summary>
        public async void CheckUserExistRequest(string cellphoneNo)
        {
            try
            {
	            var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.CheckUserExistRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                // The answer's ResponseCode and Description are passed through without
                // interpretation; this method doesn't itself decide whether the user exists.
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.CheckUserExistAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    ServerCheckUserExistEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerCheckUserExistEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }

        /// <summary>
        /// SyncUAPCode Request to RalroNia Server
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SyncUAPCodeRequest(string cellphoneNo)
        {
            // Unlike the other requests, this one returns Task<bool> and raises no event, so
            // callers await it. It returns true only when the answer is GetUAPCodeAnswer with
            // ActionSuccess and every step after that finishes without throwing.
            try
            {
	            var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                // Sends GetUAPCodeRequest; the code comes back as the reply's Description string.
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.GetUAPCodeRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.GetUAPCodeAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    // Description is treated as the code only on ActionSuccess. Any other response
                    // code, or any other answer action, returns false and leaves the stored code
                    // untouched.
                    if (info.ResponseCode == ServerResponseCode.ActionSuccess)
                    {
                        //Save UAPCode
                        await SecureStorage.SetAsync("UAPCode", info.Description);
                        // The steps run in order: store the code in SecureStorage, set
                        // UAPCodeString, parse it into uapsource, then call InitizeCloud. If a
                        // later step throws, the catch returns false, but SecureStorage and
                        // UAPCodeString already hold the new value.
                        UAPClient.UAPCodeString = info.Description;
                        // The length of the array StringToByteArray returns decides what ToInt64
                        // below can read.
                        var uapCode = UAPDataTools.StringToByteArray(info.Description);
                        // Reversing before BitConverter.ToInt64 reads the bytes most significant
                        // first on a little-endian platform: 01 02 03 04 05 06 07 08 reverses to
                        // 08 07 06 05 04 03 02 01 and yields 0x0102030405060708. ToInt64 reads the
                        // first 8 bytes of the reversed array, which are the last 8 of the
                        // original. It throws when fewer than 8 bytes are present, which leads to
                        // the false return.
                        UAPClient.uapsource = BitConverter.ToInt64(
                                                          uapCode.Reverse().ToArray(), 0);
                        // Called last, with the same Description string, so uapsource and
                        // UAPCodeString are already set when the cloud side starts.
                        UAPClient.Instance.InitizeCloud(info.Description);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception, including a null client or a SecureStorage failure, gives false
                // with no detail.
                return false;
            }
        }

        /// <summary>
        /// Add Smart Device To Server
        /// </summary> 
        public async void AddSmartDeviceToServer(string cellphoneNo, string DeviceUID, string DeviceProductCode, string HWVersion, string HWRevision, string SWVersion, string SWRevision, string AdditionalData = null)
        {
            try
            {
	            // Sends SmartDeviceActionType 1 under AddDeleteDeviceAddRequest.
	            // DeleteSmartDeviceToServer sends type 2 under the same action, so within the
	            // request only the type tells the two apart.
	            var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.SmartDeviceUUID = DeviceUID;
                userModel.SmartDeviceActionType = 1;
                userModel.SmartDeviceProductCode = DeviceProductCode;
                // A device taken over by its owner's transfer code carries the code read from it.
                userModel.AdditionalData = AdditionalData;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                // The four version parts are joined with "#", hardware before software. For
                // example "2", "1", "3", "7" gives "2#1#3#7", and four empty strings give "###".
                // CheckDeviceUpdateAvalible builds the same string.
                userModel.SmartDeviceHardwareAndSoftware = HWVersion +"#"+ HWRevision+"#"+ SWVersion + "#" + SWRevision;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.AddDeleteDeviceAddRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                // Add and delete share the answer action AddDeleteDeviceDeviceAddAnswer and the
                // same event.
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.AddDeleteDeviceDeviceAddAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    ServerAddDeleteSmartDeviceEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerAddDeleteSmartDeviceEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }

        /// <summary>
        /// DeleteSmartDevice To Server
        /// </summary>  
        public async void DeleteSmartDeviceToServer(string cellphoneNo, string DeviceUID)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.SmartDeviceUUID = DeviceUID;
                // Type 2 carries no product code, version string or AdditionalData; only the smart
                // device UUID and the caller's identity go with it.
                userModel.SmartDeviceActionType = 2;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.AddDeleteDeviceAddRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.AddDeleteDeviceDeviceAddAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    ServerAddDeleteSmartDeviceEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerAddDeleteSmartDeviceEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }

        /// <summary>
        /// SyncSmartDevice With Server
        /// </summary> 
        public async void SyncSmartDeviceWithServer(string cellphoneNo)
        {
            try
            {
	            var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                // Asks for the account's device list. No smart device UUID or action type is set,
                // so only the phone number and the handset identity identify the request.
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.SyncDevicesRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.SyncDevicesAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    // On success Description holds the device list as JSON and is parsed into
                    // SMDModel entries. On any other code the list is null, and only info carries
                    // the result.
                    if (info.ResponseCode == ServerResponseCode.ActionSuccess)
                    {
                        // If Description isn't JSON for a list of SMDModel, deserialization throws
                        // and the catch reports ActionTimeOut in place of the server's code. A
                        // Description of JSON null gives a null list even on success.
                        var deviceList = JsonConvert.DeserializeObject<List<Models.APIModel.SMDModel>>(
                            info.Description);
                        ServerSmartDeviceSyncEvent?.Invoke(this, new ServerSmartSeviceSyncResponseEvent(info, deviceList));
                    }
                    else
                    {
                        ServerSmartDeviceSyncEvent?.Invoke(this, new ServerSmartSeviceSyncResponseEvent(info,null));
                    }
                        
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                // Subscribers receive a null list both on a non-success answer and on an
                // exception, so they have to check ResponseCode before using the list.
                ServerSmartDeviceSyncEvent?.Invoke(this, new ServerSmartSeviceSyncResponseEvent(info, null));
            }
        }

        /// <summary>
        /// Share Smart Device With User
        /// </summary> 
        public async void ShareSmartDeviceWithUser(string cellphoneNo, string shareusercellphone, string DeviceUID,bool delete)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                // SharedUserMobile holds the other user's phone number; CellPhoneNumber stays the
                // caller's own number, which also goes into DeviceUUID.
                userModel.SharedUserMobile = shareusercellphone;
                userModel.SmartDeviceUUID = DeviceUID;
                // delete false sends type 3 and delete true sends type 4. Both go under
                // ShareDeviceRequest, and both answers arrive on ServerSmartDeviceShareEvent.
                if (!delete)
                    userModel.SmartDeviceActionType = 3;
                else
                    userModel.SmartDeviceActionType = 4;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.ShareDeviceRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.ShareDeviceAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    ServerSmartDeviceShareEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSmartDeviceShareEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }

        /// <summary>
        /// List Share Smart Device With User
        /// </summary> 
        public async void ListShareSmartDeviceWithUser(string cellphoneNo, string DeviceUID)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                userModel.SmartDeviceUUID = DeviceUID;
                // Type 5 is sent under its own action, ShareDeviceUserListRequest, and is answered
                // by ShareDeviceUserListAnswer.
                userModel.SmartDeviceActionType = 5;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.ShareDeviceUserListRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.ShareDeviceUserListAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    if (info.ResponseCode == ServerResponseCode.ActionSuccess)
                    {
                        // On success Description is parsed as a list of SMDSModel. The null-list
                        // and parse-failure rules are the same as in SyncSmartDeviceWithServer.
                        var userlist = JsonConvert.DeserializeObject<List<Models.APIModel.SMDSModel>>(
                            info.Description);
                        ServerSmartDeviceShareListEvent?.Invoke(this, new ServerSmartDeviceShareListResponseEvent(info, userlist));
                    }
                    else
                    {
                        ServerSmartDeviceShareListEvent?.Invoke(this, new ServerSmartDeviceShareListResponseEvent(info, null));
                    }
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSmartDeviceShareListEvent?.Invoke(this, new ServerSmartDeviceShareListResponseEvent(info, null));
            }
        }

        /// <summary>
        /// List Smart Device Log
        /// </summary> 
        public async void ListSmartDeviceLog(string cellphoneNo, string DeviceUID)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                userModel.SmartDeviceUUID = DeviceUID;
                // Type 9 under GetDeviceLogRequest; ClearSmartDeviceLog sends type 10 under that
                // same action, so within the request only the type separates the two.
                userModel.SmartDeviceActionType = 9;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.GetDeviceLogRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.GetDeviceLogAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    if (info.ResponseCode == ServerResponseCode.ActionSuccess)
                    {
                        // The SMDLModel list is parsed from Description. ListSmartDeviceLogM does
                        // the same with SMDLMModel under the ...M actions.
                        var loglist = JsonConvert.DeserializeObject<List<Models.APIModel.SMDLModel>>(
                            info.Description);
                        ServerSmartDeviceLogListEvent?.Invoke(this, new ServerSmartDeviceLogListResponseEvent(info,loglist));
                    }
                    else
                    {
                        ServerSmartDeviceLogListEvent?.Invoke(this, new ServerSmartDeviceLogListResponseEvent(info, null));
                    }
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSmartDeviceLogListEvent?.Invoke(this, new ServerSmartDeviceLogListResponseEvent(info, null));
            }
        }

        /// <summary>
        /// Clear SmartDeviceLog
        /// </summary> 
        public async void ClearSmartDeviceLog(string cellphoneNo, string DeviceUID)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                userModel.SmartDeviceUUID = DeviceUID;
                // Type 10 goes under GetDeviceLogRequest, the same action as the list read, and
                // the answer is accepted under GetDeviceLogAnswer.
                userModel.SmartDeviceActionType = 10;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.GetDeviceLogRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.GetDeviceLogAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    // Both branches raise the same event with a null list. A handler shared with
                    // ListSmartDeviceLog has to read ResponseCode, not the list, to learn how the
                    // clear went.
                    if (info.ResponseCode == ServerResponseCode.ActionSuccess)
                    {
                        ServerSmartDeviceLogListEvent?.Invoke(this, new ServerSmartDeviceLogListResponseEvent(info, null));
                    }
                    else
                    {
                        ServerSmartDeviceLogListEvent?.Invoke(this, new ServerSmartDeviceLogListResponseEvent(info, null));
                    }
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSmartDeviceLogListEvent?.Invoke(this, new ServerSmartDeviceLogListResponseEvent(info, null));
            }
        }

        /// <summary>
        /// List Smart Device Log
        /// </summary> 
        public async void ListSmartDeviceLogM(string cellphoneNo, string DeviceUID)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                userModel.SmartDeviceUUID = DeviceUID;
                // Same types 9 and 10 as the plain log, but sent under GetDeviceLogMRequest,
                // accepted only as GetDeviceLogMAnswer and reported on
                // ServerSmartDeviceLogMListEvent.
                userModel.SmartDeviceActionType = 9;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.GetDeviceLogMRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.GetDeviceLogMAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    if (info.ResponseCode == ServerResponseCode.ActionSuccess)
                    {
                        var loglist = JsonConvert.DeserializeObject<List<Models.APIModel.SMDLMModel>>(
                            info.Description);
                        ServerSmartDeviceLogMListEvent?.Invoke(this, 
	                        new ServerSmartDeviceLogMListResponseEvent(info,loglist));
                    }
                    else
                    {
                        ServerSmartDeviceLogMListEvent?.Invoke(this, new ServerSmartDeviceLogMListResponseEvent(info, null));
                    }
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSmartDeviceLogMListEvent?.Invoke(this, new ServerSmartDeviceLogMListResponseEvent(info, null));
            }
        }
		/// <summary>
		/// Clear SmartDevice Log Message
		/// </summary> 
		public async void ClearSmartDeviceLogM(string cellphoneNo, string DeviceUID)
        {
            try
            {
	            var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                userModel.SmartDeviceUUID = DeviceUID;
                userModel.SmartDeviceActionType = 10;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.GetDeviceLogMRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.GetDeviceLogMAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    // As in ClearSmartDeviceLog, success and failure both pass a null list, and
                    // only ResponseCode shows the outcome.
                    if (info.ResponseCode == ServerResponseCode.ActionSuccess)
                    {
                        ServerSmartDeviceLogMListEvent?.Invoke(this,
	                        new ServerSmartDeviceLogMListResponseEvent(info,null));
                    }
                    else
                    {
                        ServerSmartDeviceLogMListEvent?.Invoke(this, new ServerSmartDeviceLogMListResponseEvent(info, null));
                    }
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSmartDeviceLogMListEvent?.Invoke(this, new ServerSmartDeviceLogMListResponseEvent(info, null));
            }
        }

        /// <summary>
        /// Check Device Update Avalible
        /// </summary> 
        public async void CheckDeviceUpdateAvalible(string cellphoneNo, string DeviceUID, string HWVersion, string HWRevision, string SWVersion, string SWRevision)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                userModel.SmartDeviceUUID = DeviceUID;
                userModel.SmartDeviceHardwareAndSoftware = HWVersion +"#"+ HWRevision+"#"+ SWVersion + "#" + SWRevision;
                // Type 6 under DeviceUpdateRequest, with the smart device UUID and its "#"-joined
                // version string.
                userModel.SmartDeviceActionType = 6;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.DeviceUpdateRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.DeviceUpdateAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    // The server's reply is passed on as is; whether an update exists has to be
                    // read from info by the subscriber.
                    ServerSmartDeviceCheckUpdateEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSmartDeviceCheckUpdateEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }
        /// <summary>
        /// Get Device Notification Setting
        /// </summary> 
        public async void DeviceNotification(string cellphoneNo, string DeviceUID, bool Write,bool enabled)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                userModel.SmartDeviceUUID = DeviceUID;
                // Write false sends type 7 and leaves AdditionalData unset, so enabled is ignored.
                // Write true sends type 8 with "Enabled" or "Disabled" in AdditionalData.
                if (Write)
                {
                    userModel.SmartDeviceActionType = 8;
                    if (enabled)
                        userModel.AdditionalData = "Enabled";
                    else
                        userModel.AdditionalData = "Disabled";
                }
                else
                    userModel.SmartDeviceActionType = 7;
                // DeviceNotificationInfo uses this same DeviceNotificationRequest action with
                // types 11 and 12. Only the type separates them in the request, and their answers
                // go to different events.
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.DeviceNotificationRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.DeviceNotificationAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    // Description isn't parsed here; the subscriber gets the server's message as
                    // received.
                    ServerDeviceNotificationEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerDeviceNotificationEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }

        /// <summary>
        /// Get Server Profile Info
        /// </summary> 
        public async void GetProfileInfo(string cellphoneNo)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.NotificationToken = DeviceToken;
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.DeviceType = 0;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.GetProfileRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.GetProfileAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    // On success Description is parsed as a CUModel; on any other code the profile
                    // passed to the event is null.
                    if (info.ResponseCode == ServerResponseCode.ActionSuccess)
                    {
                        // A Description that isn't a JSON object for CUModel makes this throw into
                        // the catch, which reports ActionTimeOut.
                        var profileinfo = JsonConvert.DeserializeObject<Models.APIModel.CUModel>(
                            info.Description);
                        ServerGetProfileEvent?.Invoke(this, new ServerSmartGetProfileResponseEvent(info, profileinfo));
                    }
                    else
                    {
                        ServerGetProfileEvent?.Invoke(this, new ServerSmartGetProfileResponseEvent(info, null));
                    }
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerGetProfileEvent?.Invoke(this, new ServerSmartGetProfileResponseEvent(info, null));
            }
        }
        /// <summary>
        /// Set New Profile Info
        /// </summary> 
        public async void SetProfileInfo(string cellphoneNo, Models.APIModel.CUModel cUModel)
        {
            try
            {
                var requestModel = new Models.CryptoModel();
                var userModel = new Models.APIModel.AppUserModel();
                userModel.CellPhoneNumber = cellphoneNo;
                userModel.DeviceType = 0;
                userModel.NotificationToken = DeviceToken;
                userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
                userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
                // The whole profile is serialized into one JSON string in AdditionalData, so the
                // server receives it as JSON text nested inside the request model.
                userModel.AdditionalData = JsonConvert.SerializeObject(cUModel);
                requestModel.ApiAction = Models.CryptoModel.APIActionMode.SetProfileRequest;
                requestModel.ModelValue = userModel;
                RequestContentDictionary.Clear();
                RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
                var content = new FormUrlEncodedContent(RequestContentDictionary);
                var response = await restClient.PostAsync(APIUri, content);
                var responseString = await response.Content.ReadAsStringAsync();
                var serverResponse =
                    RalroNiaCrypto.Decrypt(
                        responseString);
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.SetProfileAnswer)
                {
                    var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
                        JsonConvert.SerializeObject(serverResponse.ModelValue));
                    // Only the server's message is raised; the profile is not read back here, so a
                    // caller that needs the stored values has to call GetProfileInfo.
                    ServerSetProfileEvent?.Invoke(this, new ServerResponseEvent(info));
                }
            }
            catch (Exception)
            {
                var info = new Models.APIModel.ServerMessageModel();
                info.Description = "Timeout getting information from server";
                info.ResponseCode = ServerResponseCode.ActionTimeOut;
                ServerSetProfileEvent?.Invoke(this, new ServerResponseEvent(info));
            }
        }
		
        /// <summary>
        /// Get Device Notification
        /// </summary> 
        public async void DeviceNotificationInfo(string cellphoneNo, string DeviceUID, List<Models.APIModel.SMDNModel> notification = null)
        {
	        // Reads the notification list when notification is null and writes it otherwise. Only
	        // the null check decides this, so an empty list is sent as a write with no entries.
	        try
	        {
		        var requestModel = new Models.CryptoModel();
		        var userModel = new Models.APIModel.AppUserModel();
		        userModel.CellPhoneNumber = cellphoneNo;
		        userModel.NotificationToken = DeviceToken;
		        userModel.DeviceType = 0;
		        userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
		        userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
		        userModel.SmartDeviceUUID = DeviceUID;
		        if (notification == null)
			        userModel.SmartDeviceActionType = 11;
		        else
		        {
			        userModel.SmartDeviceActionType = 12;
			        // The list is serialized to JSON in AdditionalData; type 12 marks the request
			        // as a write.
			        userModel.AdditionalData = JsonConvert.SerializeObject(notification);
		        }

		        requestModel.ApiAction = Models.CryptoModel.APIActionMode.DeviceNotificationRequest;
		        requestModel.ModelValue = userModel;
		        RequestContentDictionary.Clear();
		        RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
		        var content = new FormUrlEncodedContent(RequestContentDictionary);
		        var response = await restClient.PostAsync(APIUri, content);
		        var responseString = await response.Content.ReadAsStringAsync();
		        var serverResponse = RalroNiaCrypto.Decrypt(responseString);
		        if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.DeviceNotificationAnswer)
		        {
			        // The branch is chosen from the type this call set, not from the reply. A read
			        // parses the list out of Description on success, while a write reports the list
			        // it sent.
			        if (userModel.SmartDeviceActionType == 11)
			        {
				        var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
					        JsonConvert.SerializeObject(serverResponse.ModelValue));
				        if (info.ResponseCode == ServerResponseCode.ActionSuccess)
				        {
					        var notlist = JsonConvert.DeserializeObject<List<Models.APIModel.SMDNModel>>(
						        info.Description);
					        ServerDeviceNotificationListEvent?.Invoke(this,
						        new ServerSmartDeviceNotificationListResponseEvent(info, notlist));
				        }
				        else
				        {
					        ServerDeviceNotificationListEvent?.Invoke(this,
						        new ServerSmartDeviceNotificationListResponseEvent(info, null));
				        }
			        }
			        else if (userModel.SmartDeviceActionType == 12)
			        {
				        // The event carries the list this call sent, not anything parsed from the
				        // reply. A subscriber sees the sent list even when the server answered
				        // with a non-success code, so it has to check ResponseCode.
				        var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
					        JsonConvert.SerializeObject(serverResponse.ModelValue));
				        ServerDeviceNotificationListEvent?.Invoke(this,
					        new ServerSmartDeviceNotificationListResponseEvent(info, notification));
			        }
		        }
	        }
	        catch (Exception)
	        {
		        var info = new Models.APIModel.ServerMessageModel();
		        info.Description = "Timeout getting information from server";
		        info.ResponseCode = ServerResponseCode.ActionTimeOut;
		        ServerDeviceNotificationEvent?.Invoke(this, new ServerResponseEvent(info));
	        }
        }
        /// <summary>
        /// Set Device Extra
        /// </summary> 
        public async void DeviceExtra(string cellphoneNo, string DeviceUID,bool mode , int ExtraNumber,string value)
        {
	        // ExtraNumber goes into SmartDeviceActionType, the field the other methods fill with
	        // their fixed codes; MessageExtraType provides 11 and 12 for it.
	        try
	        {
		        var requestModel = new Models.CryptoModel();
		        var userModel = new Models.APIModel.AppUserModel();
		        userModel.CellPhoneNumber = cellphoneNo;
		        userModel.NotificationToken = DeviceToken;
		        userModel.DeviceType = 1;
		        userModel.DeviceUUID = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString + "*" + cellphoneNo;
		        userModel.DeviceVersion = DeviceInfo.DeviceType + "-" + DeviceInfo.Manufacturer + "-" + DeviceInfo.Model + "-" + DeviceInfo.Name + "-" + DeviceInfo.Platform + "-" + DeviceInfo.VersionString;
		        userModel.SmartDeviceUUID = DeviceUID;
		        userModel.SmartDeviceActionType = ExtraNumber;
		        // mode true sends SetDeviceExtraRequest with value in AdditionalData. mode false
		        // sends GetDeviceExtraRequest, and value is not sent.
		        if (mode)
		        {
			        requestModel.ApiAction = Models.CryptoModel.APIActionMode.SetDeviceExtraRequest;
			        userModel.AdditionalData = value;
		        }
		        else
		        {
			        requestModel.ApiAction = Models.CryptoModel.APIActionMode.GetDeviceExtraRequest;
		        }

		        requestModel.ModelValue = userModel;
		        RequestContentDictionary.Clear();
		        RequestContentDictionary.Add("value", RalroNiaCrypto.Encrypt(requestModel));
		        var content = new FormUrlEncodedContent(RequestContentDictionary);
		        var response = await restClient.PostAsync(APIUri, content);
		        var responseString = await response.Content.ReadAsStringAsync();
		        var serverResponse = RalroNiaCrypto.Decrypt(responseString);
                // Either answer action is accepted, whichever request was sent, and both go to
                // ServerDeviceExtraItemEvent with the server's message. Any value the server
                // returns is in info for the subscriber to read.
                if (serverResponse.ApiAction == Models.CryptoModel.APIActionMode.GetDeviceExtraAnswer
                    || serverResponse.ApiAction == Models.CryptoModel.APIActionMode.SetDeviceExtraAnswer)
		        {
			         var info = JsonConvert.DeserializeObject<Models.APIModel.ServerMessageModel>(
				         JsonConvert.SerializeObject(serverResponse.ModelValue));
			         ServerDeviceExtraItemEvent?.Invoke(this,
				         new ServerSmartDeviceExtraResponseEvent(info));

		        }
	        }
	        catch (Exception)
	        {
		        var info = new Models.APIModel.ServerMessageModel();
		        info.Description = "Timeout getting information from server";
		        info.ResponseCode = ServerResponseCode.ActionTimeOut;
		        ServerDeviceExtraItemEvent?.Invoke(this, new ServerSmartDeviceExtraResponseEvent(info));
	        }
        }
		#endregion
		#endregion
        /// <summary>
        /// DeviceExtra numbers of a lock's schedule list and of its sync state ("Pending",
        /// "Synced"). The lock's user list is extra 10; the timeline reads the schedule list as
        /// NordaDor.ServerSmartDeviceExtra.load_custom_schedule_list.
        /// </summary>
        public enum MessageExtraType
        {
            /// <summary>
            /// Used together with ScheduleSynced as DeviceExtra's ExtraNumber. The same numbers 11
            /// and 12 are DeviceNotificationInfo's action types, but those go out under
            /// DeviceNotificationRequest, while these go out under the extra get and set actions.
            /// </summary>
            Schedule = 11,
            ScheduleSynced = 12
        }
	}
}
