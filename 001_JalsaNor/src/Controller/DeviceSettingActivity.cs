/*
 * Shows the settings screen for one stored device. The device is loaded by the DeviceID int extra,
 * and a settings view is chosen from its device type. OnCreate builds the loader and toolbar
 * before FindView attaches them. Init then picks and adds the device's layout, after which the
 * edit button is wired and fonts are applied. CloseKeyboard is set up last on the root layout. The
 * edit button passes the tap to the chosen layout's EditButtonClicked.
 */
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.Widget;
using Android.Views;

using System;

using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Objects;
using JalsaNor.Objects.DeviceSetting;
using JalsaNor.Handlers;

using static JalsaNor.Objects.CustomToolbar;

namespace JalsaNor.Controller
{
    [Activity(Label = "DeviceSettingActivity", WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DeviceSettingActivity : BaseActivity, View.IOnClickListener, IOnToolbarClick
    {
        // device data
        MelsaLix.Models.DbModel.T_Device device;

        LinearLayout llParent;
        LinearLayout llToolbar;  
        LinearLayout llLayout; 
        LinearLayout llLoader;

        public Button btnEdit;

        TextView tvDeviceName;
        JalsaNor.Objects.Base.BaseDeviceSetting deviceLayout;
        public CustomLoader loader;

        CustomToolbar toolbar;

        CloseKeyboard closeKeyboard;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // DeviceID defaults to 0 when the extra is missing. The device is read first because
            // Init depends on its type and name.
            device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(Intent.GetIntExtra("DeviceID", 0));

            SetContentView(Resource.Layout.activity_devicesetting);

            loader = new CustomLoader(this);
            // Both views are built here because FindView adds them into llToolbar and llLoader.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, Resource.String.TXT_DEVICE_SETTING_TOOLBARTITLE);
            
            // UI
            FindView();

            // Init
            Init();

            // Listener
            Listener();

            // SetFont
            TypefaceUtil typefaceUtil = new TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);

            closeKeyboard = new CloseKeyboard(this);
            // This runs after FindView and Init, since it uses llParent from FindView and comes
            // after the settings view has been added under it.
            closeKeyboard.setupUI(llParent);
        }

        private void Listener()
        {
            btnEdit.SetOnClickListener(this);
        }

        /// <summary>
        /// Maps F_DeviceType to a BaseDeviceSetting subclass, each built by Activator with (this,
        /// device). Types 1, 2 and 3 map to Switch1 to Switch3, and 15 maps to Switch4. Types 4 and
        /// 13 map to Socket with the edit button hidden. Type 8 maps to Dimmer, 9 to Curtain, 10 to
        /// AC, 11 to CurtainSwitch and 16 to RGBCW. Any other type leaves deviceLayout null. This
        /// must run after FindView, because it uses btnEdit, tvDeviceName and llLayout.
        /// </summary>
        private void Init()
        {
            // for different device type, different layout shown
            switch (device.F_DeviceType)
            {
                case 1:
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(Switch1Setting), this, device);
                    break;
                case 2:
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(Switch2Setting), this, device);
                    break;
                case 3:
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(Switch3Setting), this, device);
                    break;
                case 15:
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(Switch4Setting), this, device);
                    break;
                case 4: //4,13
                case 13:
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(SocketSetting), this, device);
                    // Socket types are the only ones whose edit button is hidden, so the name
                    // cannot be edited from this screen for them.
                    btnEdit.Visibility = ViewStates.Gone;
                    break;
                case 8: 
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(DimmerSetting), this, device);
                    break;
                case 9:
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(CurtainSetting), this, device);
                    break;
                case 10: 
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(ACSetting), this, device);
                    break;
                case 11: 
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(CurtainSwitchSetting), this, device);
                    break;
                case 16:
                    deviceLayout = (JalsaNor.Objects.Base.BaseDeviceSetting)Activator.CreateInstance(typeof(RGBCWBaseSetting), this, device);
                    break;
            }

            // get device from initial intent
            tvDeviceName.Text = device.F_DeviceName;
            llLayout.AddView(deviceLayout);
        }

        private void FindView()
        {
            // Device Section
            llParent = FindViewById<LinearLayout>(Resource.Id.rlDeviceSettingParent);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);
            
            llLayout = FindViewById<LinearLayout>(Resource.Id.llLayout);

            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            llLoader.AddView(loader);

            btnEdit = FindViewById<Button>(Resource.Id.btnUpdateDeviceName);

            tvDeviceName = FindViewById<TextView>(Resource.Id.tvDeviceSettingName);

        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnUpdateDeviceName:
                    // The null check covers device types that Init did not map to a settings
                    // layout.
                    if(deviceLayout != null)
                        deviceLayout.EditButtonClicked();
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
