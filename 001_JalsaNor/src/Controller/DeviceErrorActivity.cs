/*
 * Shows an error screen for a device, with a cancel-style toolbar and a single retry button.
 * OnCreate builds the toolbar before FindView puts it into llToolbar, then wires the button and
 * applies fonts. Retry closes this screen and opens DeviceActivity with an extra naming the step
 * it came from. The toolbar's left icon only closes the screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Widget;
using Android.Views;

using JalsaNor.Controller.Base;
using JalsaNor.Objects;
using JalsaNor.Helpers;

using static JalsaNor.Objects.CustomToolbar;

namespace JalsaNor.Controller
{
    [Activity(Label = "DeviceErrorActivity", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DeviceErrorActivity : BaseActivity, View.IOnClickListener , IOnToolbarClick
    {
        Button btnRetry;

        LinearLayout llToolbar;

        CustomToolbar toolbar;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_deviceerror);

            // The toolbar is created before FindView runs, because FindView adds this instance
            // into the llToolbar slot.
            toolbar = new CustomToolbar(this,this,NordaDor.toolbarType.cancel, true, false);

            // UI
            FindView();

            // Listener
            Listener();

            // SetFont
            Helpers.TypefaceUtil typefaceUtil = new Helpers.TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);
        }

        private void FindView()
        {
            //UI
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);

            btnRetry = FindViewById<Button>(Resource.Id.btnDeviceErrorRetry);
        }
        private void Listener()
        {
            btnRetry.SetOnClickListener(this);
        }
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnDeviceErrorRetry:
                    // Finish is called before StartActivity, so this screen leaves the back stack
                    // and back from DeviceActivity does not return here. The string
                    // "ConfirmIndicatorBlinkButton" is sent as the DeviceActivityCalled extra.
                    Finish();
                    Intent intentAddDevice = new Intent(this, typeof(DeviceActivity));
                    intentAddDevice.PutExtra("DeviceActivityCalled", "ConfirmIndicatorBlinkButton");
                    StartActivity(intentAddDevice);
                    break;
            }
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
