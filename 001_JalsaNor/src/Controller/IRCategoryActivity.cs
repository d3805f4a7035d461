/*
 * Lets the user pick the kind of IR device for the device named by the "DeviceUID" extra. The
 * three rows open ACDevice, IRTV or IRDiy and pass that UID on. The toolbar's right icon opens
 * EditDeviceInfoActivity with the device record serialized to JSON. The toolbar comes from the
 * layout rather than being built in code, so its callbacks are attached with SetInterfaceListener.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using JalsaNor.Objects;
using static JalsaNor.Objects.CustomToolbar;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json;

namespace JalsaNor.Controller
{
    [Activity(Label = "IRCategoryActivity")]
    public class IRCategoryActivity : Activity, View.IOnClickListener, IOnToolbarClick
    {
        RelativeLayout rlAC, rlTV, rlDIY;
        string deviceUID;
        T_Device device;
        CustomToolbar toolbar;
        Helpers.TypefaceUtil typeface;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The extras are read before base.OnCreate; the loaded device is used only later, by
            // rightIconClicked.
            deviceUID = Intent.GetStringExtra("DeviceUID");
            device = DB_Device.DeviceInfo(deviceUID);

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.IRCategoryActivity);

            FindView();
            Listener();

            typeface = new Helpers.TypefaceUtil(this);
            typeface.setFontTest(false, null);
        }

        private void Listener()
        {
            rlAC.SetOnClickListener(this);
            rlTV.SetOnClickListener(this);
            rlDIY.SetOnClickListener(this);
            // Needs FindView to have run first, since toolbar is taken from the inflated layout.
            toolbar.SetInterfaceListener(this);
        }

        private void FindView()
        {
            rlAC = FindViewById<RelativeLayout>(Resource.Id.rl_setting_category1);
            rlTV = FindViewById<RelativeLayout>(Resource.Id.rl_setting_category2);
            rlDIY = FindViewById<RelativeLayout>(Resource.Id.rl_setting_category3);
            toolbar = FindViewById<CustomToolbar>(Resource.Id.ir_category_toolbar);
        }

        public void OnClick(View v)
        {
            Intent intent = null;
            switch(v.Id)
            {
                case Resource.Id.rl_setting_category1:
                    intent = new Intent(this, typeof(Controller.Device.ACDevice));
                    break;

                case Resource.Id.rl_setting_category2:
                    intent = new Intent(this, typeof(Controller.Device.IRTV));
                    break;

                case Resource.Id.rl_setting_category3:
                    intent = new Intent(this, typeof(Controller.Device.IRDiy));
                    break;
            }

            // Each row that sets intent forwards the same UID, so every category screen works on
            // the device chosen here.
            intent.PutExtra("DeviceUID", deviceUID);
            StartActivity(intent);
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {

            Intent intent = new Intent(this, typeof(EditDeviceInfoActivity));
            // Sends the record loaded in OnCreate, so changes made to the device after that point
            // are not in this JSON.
            intent.PutExtra("DeviceInfo_Edit", JsonConvert.SerializeObject(device));
            StartActivity(intent);
        }

        public void rightIcon2Clicked()
        {
        }
    }
}
