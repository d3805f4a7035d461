using Android.App;
using Android.Content.PM;
using Android.OS;
using JalsaNor.Controller.Base;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Scans a device's QR code to pair it; opened from the pairing grid and the add-device
    /// toolbar. So far it only shows its layout.
    /// </summary>
    [Activity(Label = "QrCodeScannerActivity", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class QrCodeScannerActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_qrcode_scanner);
        }
    }
}
