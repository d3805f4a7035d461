/*
 * Pairs a device from a photo of its QR code. The screen asks for the camera permission if needed
 * and then opens the camera app. It turns the returned picture into grayscale, decodes it with
 * ZXing, then decrypts and checks the text. It fills a T_Device record on the UI thread. On a
 * worker thread it waits briefly for the device's network answer, which the search handler writes
 * into the shared fields online and searchAnswered. It then registers the device with the server,
 * and the reply handler stores the record and opens the editor. Each failure path ends in Finish,
 * directly or after a warning dialog returns.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using Newtonsoft.Json;
using ZXing;
using Result = Android.App.Result;
using static MelsaLix.Models.APIModel.ServerMessageModel;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Scans a device's QR code to pair it; opened from the pairing grid and the add-device
    /// toolbar. The code is what DialogActivity.GenerateQrCode shows on the owner's phone:
    /// "product code;device UID;0", encrypted. The device is registered to this phone's account
    /// and stored as DeviceActivity stores a paired one, then EditDeviceInfoActivity opens.
    /// </summary>
    [Activity(Label = "QrCodeScannerActivity", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class QrCodeScannerActivity : BaseActivity, CustomToolbar.IOnToolbarClick
    {
        LinearLayout llToolbar, llLoader;
        CustomToolbar toolbar;
        CustomLoader loader;
        /// <summary>
        /// Built on the UI thread in TakeOver, completed on the worker thread, and stored by the
        /// server reply handler.
        /// </summary>
        T_Device device;
        /// <summary>
        /// Stays null when no matching device answers, so the record keeps the versions it already
        /// had.
        /// </summary>
        OnlineDevicesModel online;
        /// <summary>
        /// Set by the search handler on a matching answer; the worker waits on it for at most 2000
        /// ms.
        /// </summary>
        readonly ManualResetEventSlim searchAnswered = new ManualResetEventSlim();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_qrcode_scanner);
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, 0);
            loader = new CustomLoader(this);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            llToolbar.AddView(toolbar);
            llLoader.AddView(loader);
            // With the permission already granted the camera opens at once; otherwise
            // OnRequestPermissionsResult decides.
            if (CheckSelfPermission(Android.Manifest.Permission.Camera) != Permission.Granted)
                RequestPermissions(new string[] { Android.Manifest.Permission.Camera }, (int)NordaDor.RequestCode.CameraPermission_QRCodeScanner);
            else
                TakePicture();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // A denial, an empty result (a cancelled request) or any other request code closes the
            // screen.
            if (requestCode == (int)NordaDor.RequestCode.CameraPermission_QRCodeScanner && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                TakePicture();
            else
                Finish();
        }

        private void TakePicture()
        {
            // Reuses the permission's request code, so OnActivityResult handles the camera's
            // return under that same case.
            StartActivityForResult(new Intent(Android.Provider.MediaStore.ActionImageCapture), (int)NordaDor.RequestCode.CameraPermission_QRCodeScanner);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch ((NordaDor.RequestCode)requestCode)
            {
                case NordaDor.RequestCode.CameraPermission_QRCodeScanner:
                    // A cancelled capture, or one with no extras carrying the bitmap, closes the
                    // screen without a message.
                    if (resultCode != Result.Ok || data?.Extras == null)
                    {
                        Finish();
                        break;
                    }
                    string[] code = ReadCode((Bitmap)data.Extras.Get("data"));
                    if (code == null)
                    {
                        // The warning is started for a result, and its return reaches the
                        // AddDeviceError case below, which closes the screen.
                        Warning(Resource.String.str_qrNotDevice, NordaDor.RequestCode.AddDeviceError_DeviceActivtiy);
                        break;
                    }
                    TakeOver(code);
                    break;
                // Reached when a warning dialog from Warning is dismissed.
                case NordaDor.RequestCode.AddDeviceError_DeviceActivtiy:
                    Finish();
                    break;
            }
        }

        /// <summary>
        /// The product code and UID in the picture's QR code, or null when there is none or it
        /// is not a device's.
        /// </summary>
        private string[] ReadCode(Bitmap bitmap)
        {
            try
            {
                // Reads every pixel row by row into packed ARGB ints, one per pixel.
                int[] pixels = new int[bitmap.Width * bitmap.Height];
                bitmap.GetPixels(pixels, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
                byte[] gray = new byte[pixels.Length];
                for (int i = 0; i < pixels.Length; i++)
                    gray[i] = (byte)((((pixels[i] >> 16) & 0xff) * 30 + ((pixels[i] >> 8) & 0xff) * 59 + (pixels[i] & 0xff) * 11) / 100);
                var reader = new BarcodeReaderGeneric();
                reader.Options.TryHarder = true;
                reader.Options.PossibleFormats = new[] { BarcodeFormat.QR_CODE };
                // When no QR code is found, result is null and reading result.Text throws. The
                // catch turns that into null, as it does for a failing Decrypt.
                ZXing.Result result = reader.Decode(new RGBLuminanceSource(gray, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.Gray8));
                string[] code = EncryptDecryptSetting.Decrypt(result.Text).Split(';');
                // Only text that splits into exactly three parts is accepted, with a 14-character
                // product code and a 16-character UID.
                if (code.Length == 3 && code[0].Length == 14 && code[1].Length == 16)
                    return code;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Looks the device up on the network for its versions (as the pairing screen gets them
        /// from the device), then registers it to this phone's account with the code, so that the
        /// cloud hands the owner's device over to this account.
        /// </summary>
        private void TakeOver(string[] code)
        {
            string productCode = code[0], uid = code[1];
            loader.ShowLoader();
            // Category, type, default name and image all come from the product code, not from the
            // device.
            DeviceModel deviceModel = DeviceModelChecker.CheckDeviceModel(ProductionCodeModel.ProductCodeInformation(productCode), this);
            // An already stored device is updated in place, so fields not set here keep their
            // stored values.
            device = DB_Device.DeviceInfo(uid) ?? new T_Device();
            // Lower-cased so that the comparison in the search handler and the database lookups
            // use one form.
            device.F_DeviceUID = uid.ToLower();
            device.F_ProductCode = productCode;
            device.F_DeviceCategory = deviceModel.deviceCategory;
            device.F_DeviceType = deviceModel.deviceType;
            device.F_DeviceName = deviceModel.defaultName;
            device.F_ImageFromResource = 1;
            device.F_ImageResourceID = deviceModel.deviceImage;
            device.F_RoomID = SmartJoin.Instance.RoomID;
            device.F_PlaceID = StorageHelper.SetSpinnerItemSelected(null).F_ID;
            new Thread(() =>
            {
                // Subscribed only for this search and removed right after the wait, so later
                // answers do not touch online.
                UAPClient.Instance.SearchOnlineEvent += Instance_SearchOnlineEvent;
                // The ack is taken before the answer is handed to the event, so its answer is waited for.
                if (UAPClient.Instance.SearchForOnlineDevices(device.F_DeviceUID, false) == 1)
                    searchAnswered.Wait(2000);
                UAPClient.Instance.SearchOnlineEvent -= Instance_SearchOnlineEvent;
                if (online != null)
                {
                    device.F_HardwareVersion = online.HardwareVersion;
                    device.F_HardwareRevision = online.HardwareRevision;
                    device.F_SoftwareVersion = online.SoftwareVersion;
                    device.F_SoftwareRevision = online.SoftwareRevision;
                    device.F_IPAddress = online.IPAddress;
                }
                // Subscribed before the request is sent. The handler unsubscribes itself on its
                // first call, so only one reply is handled.
                APIClient.Instance.ServerAddDeleteSmartDeviceEvent += Instance_ServerAddDeleteSmartDeviceEvent;
                // The versions go as strings, and the code goes back as the three decoded parts
                // joined with semicolons again.
                APIClient.Instance.AddSmartDeviceToServer(HomeActivity.mobile, device.F_DeviceUID, device.F_ProductCode,
                    device.F_HardwareVersion.ToString(), device.F_HardwareRevision.ToString(), device.F_SoftwareVersion.ToString(), device.F_SoftwareRevision.ToString(), string.Join(";", code));
            }).Start();
        }

        private void Instance_SearchOnlineEvent(object source, SearchOnlineDeviceEvent e)
        {
            // The null-conditional keeps an answer with no deviceID from matching.
            if (e.GetInfo().deviceID?.ToLower() == device.F_DeviceUID)
            {
                online = e.GetInfo();
                searchAnswered.Set();
            }
        }

        /// <summary>
        /// As DeviceActivity: registered now, or before by this account, it is stored as synced;
        /// owned by another account or no answer, it is stored with the Failed flag, and the
        /// next sync asks the cloud again.
        /// </summary>
        private void Instance_ServerAddDeleteSmartDeviceEvent(object source, ServerResponseEvent e)
        {
            APIClient.Instance.ServerAddDeleteSmartDeviceEvent -= Instance_ServerAddDeleteSmartDeviceEvent;
            ServerMessageModel message = e.GetInfo();
            // Only this response code marks the device Failed; every other code, errors included,
            // marks it Successfull.
            if (message.ResponseCode == ServerResponseCode.DeviceRegiteredByAnotherUser)
                device.F_Extra11 = (int)ConnectionServerStatus.Failed;
            else
                device.F_Extra11 = (int)ConnectionServerStatus.Successfull;
            RunOnUiThread(() =>
            {
                loader.HideLoaderOrError();
                // A failed database write shows the storage warning, and dismissing it closes the
                // screen.
                if (!DB_Device.AddOrUpdate(device))
                {
                    Warning(Resource.String.Error_storage, NordaDor.RequestCode.AddDeviceError_DeviceActivtiy);
                    return;
                }
                Intent intent = new Intent(this, typeof(EditDeviceInfoActivity));
                // The editor gets the row read back from the database after the write, not the
                // in-memory object.
                intent.PutExtra("DeviceInfo_Edit", JsonConvert.SerializeObject(DB_Device.DeviceInfo(device.F_DeviceUID)));
                StartActivity(intent);
                Finish();
            });
        }

        private void Warning(int content, NordaDor.RequestCode requestCode)
        {
            loader.HideLoaderOrError();
            Intent intent = new Intent(this, typeof(DialogActivity));
            DialogModel dialog = new DialogModel();
            dialog.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
            dialog.centerDialogType = NordaDor.CenterDialogType.Warning;
            dialog.F_ButtonType = NordaDor.ButtonType.Ok;
            dialog.F_Content = Resources.GetString(content);
            dialog.F_FloatingMode = true;
            // DialogActivity gets its model through DBContext's object keeper, not through the
            // intent.
            DBContext.SetObjectKeeper(dialog);
            StartActivityForResult(intent, (int)requestCode);
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {
        }

        public void rightIcon2Clicked()
        {
        }
    }
}
