/*
 * Shows and edits a device's alternate-protocol settings, for the device named by the "DeviceID"
 * intent extra. OnCreate builds the views, subscribes to the client's settings event and then
 * starts a background read request. The reply comes back through that event, which is filtered by
 * device and setting type and then applied to the widgets on the UI thread. A radio group switches
 * between two panels, and Save sends the bus-panel values as an indication and closes the screen.
 * The subscription made in OnCreate is removed in OnDestroy.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;
using System;
using System.Threading;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Listing Orientation in ConfigurationChanges makes the activity handle orientation changes
    /// itself instead of being recreated, so the subscription and the values already loaded stay in
    /// place.
    /// </summary>
    [Activity(Label = "CompatibleSettingActivity", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class CompatibleSettingActivity : JalsaNor.Controller.Base.BaseActivity, RadioGroup.IOnCheckedChangeListener, View.IOnClickListener, CustomToolbar.IOnToolbarClick
    {
        #region variable
        RadioGroup radioGroup;
        RadioButton rbKNX, rbBus;

        EditText etSubnetPart1, etSubnetPart2, etSubnetPart3, etSubnetID, etDeviceID, etPort, etComment;
        Spinner spinner;
        LinearLayout llKnx, llBus, llToolbar;
        Button btnSave;
        TextView tvChooseProtocol;

        CustomToolbar toolbar;
        AnimationClass animation;
        CloseKeyboard closeKeyboard;

        /// <summary>
        /// Loaded once in OnCreate; its F_DeviceUID both filters incoming events and addresses the
        /// read and modify requests.
        /// </summary>
        T_Device device;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.compatibleSetting);
            animation = new AnimationClass();
            closeKeyboard = new CloseKeyboard(this);

            closeKeyboard.setupUI(FindViewById<RelativeLayout>(Resource.Id.parent));
            

            // A missing extra yields 0, which is passed to DeviceInfo as is.
            int deviceID = Intent.GetIntExtra("DeviceID", 0);
            device = DB_Device.DeviceInfo(deviceID);

            // The toolbar must exist before FindView runs, because FindView inserts it into
            // llToolbar.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back);
            // FindView has to come first, since FillSpinner, SetLimitModeOnEdittext, Listener and
            // PersianFont all use the fields it assigns.
            FindView();
            FillSpinner();
            SetLimitModeOnEdittext();
            Listener();
            PersianFont();
            // Subscribing before ReadSetting means the handler is attached before the read thread
            // is even started, so a fast reply is not missed.
            UAPClient.Instance.DeviceOtherProtocolSettingEvent += Instance_DeviceOtherProtocolSettingEvent;

            // read setting
            ReadSetting();
            if (LocaleHelper.GetLanguage() == "fa" || LocaleHelper.GetLanguage() == "ar") {
                rbBus.TextDirection = TextDirection.Rtl;
                rbKNX.TextDirection = TextDirection.Rtl;
            }
        }
        private void PersianFont() {
            tvChooseProtocol.Typeface = TypefaceUtil.GetTypeFace(tvChooseProtocol.Text);
            btnSave.Typeface = TypefaceUtil.GetTypeFace(btnSave.Text);
        }

        void Instance_DeviceOtherProtocolSettingEvent(object source, OtherProtocolSettingEvent e)
        {
            var detail = e.GetInfo();
            // Events for other devices or of other setting types are ignored, and of the rest only
            // the None mode fills the bus panel.
            if (detail.deviceID == device.F_DeviceUID && detail.TypeOfSetting == OtherProtocolSettingModel.OtherProtocolTypeOfSetting.Request)
            {
                if (detail.ModeOfSetting == OtherProtocolSettingModel.OtherProtocolModeOfSetting.None)
                {
                    // Widget updates are posted to the UI thread because the handler may be
                    // invoked from a non-UI thread.
                    RunOnUiThread(() =>
                    {
                        // Checking rbBus also fires OnCheckedChanged, which shows the bus panel
                        // and hides the KNX one.
                        rbBus.Checked = true;
                        animation.ChangeRadioButtonDrawable(rbBus, true);
                        etSubnetID.Text = detail.SBUS_SubnetID.ToString();
                        etDeviceID.Text = detail.SBUS_DeviceID.ToString();
                        etPort.Text = detail.SBUS_PORT.ToString();
                        etComment.Text = detail.SBUS_Remark.ToString();
                        // The brand's numeric value is used directly as a spinner position, so it
                        // must follow the order in FillSpinner: 0 None, 1 SmartCloud, 2 Miracle.
                        spinner.SetSelection((int)detail.SBUS_Brand);
                    });
                }

            }
        }


        private void SetLimitModeOnEdittext()
        {

            // Subnet and device IDs are bounded to 1–254 and the port to 0–65000, but a field can
            // still be left empty, which ModifySetting checks before sending.
            etSubnetID.SetFilters(new Android.Text.IInputFilter[] { new LimitedNumber(1, 254) });
            etDeviceID.SetFilters(new Android.Text.IInputFilter[] { new LimitedNumber(1, 254) });
            etPort.SetFilters(new Android.Text.IInputFilter[] { new LimitedNumber(0, 65000) });
        }
        private void FillSpinner()
        {

            // This order defines the positions that are cast to SBUSBrands in ModifySetting and
            // set from SBUS_Brand in the event handler.
            String[] arraySpinner = new String[] {
                "None", "SmartCloud", "Miracle"
            };
            var adapter = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleExpandableListItem1, arraySpinner);
            spinner.Adapter = adapter;

        }

        private void Listener()
        {
            radioGroup.SetOnCheckedChangeListener(this);
            btnSave.SetOnClickListener(this);
        }

        private void FindView()
        {
            radioGroup = FindViewById<RadioGroup>(Resource.Id.rg);
            rbKNX = FindViewById<RadioButton>(Resource.Id.rbKNX);
            rbBus = FindViewById<RadioButton>(Resource.Id.rbBus);

            llKnx = FindViewById<LinearLayout>(Resource.Id.llKnx);
            llBus = FindViewById<LinearLayout>(Resource.Id.llBus);

            etSubnetID = FindViewById<EditText>(Resource.Id.etSubnetID);
            etDeviceID = FindViewById<EditText>(Resource.Id.etDeviceID);
            etPort = FindViewById<EditText>(Resource.Id.etPort);
            etComment = FindViewById<EditText>(Resource.Id.etComment);
            etSubnetPart1 = FindViewById<EditText>(Resource.Id.etSubnetPart1);
            etSubnetPart2 = FindViewById<EditText>(Resource.Id.etSubnetPart2);
            etSubnetPart3 = FindViewById<EditText>(Resource.Id.etSubnetPart3);
            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            spinner = FindViewById<Spinner>(Resource.Id.spinner);
            tvChooseProtocol = FindViewById<TextView>(Resource.Id.tvChooseProtocol);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);
        }

        /// <summary>
        /// Swaps the highlighted drawable and the visible panel between the two options, and any
        /// other checked id changes nothing.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            RadioButton checkedRadioButton = (RadioButton)group.FindViewById(checkedId);
            int selectedid = checkedRadioButton.Id;

            if (selectedid == Resource.Id.rbBus)
            {
                animation.ChangeRadioButtonDrawable(rbKNX, false);
                animation.ChangeRadioButtonDrawable(rbBus, true);
                llBus.Visibility = ViewStates.Visible;
                llKnx.Visibility = ViewStates.Gone;
            }
            else if (selectedid == Resource.Id.rbKNX)
            {
                animation.ChangeRadioButtonDrawable(rbKNX, true);
                animation.ChangeRadioButtonDrawable(rbBus, false);
                llBus.Visibility = ViewStates.Gone;
                llKnx.Visibility = ViewStates.Visible;
            }
        }

        public void OnClick(View v)
        {
            int id = v.Id;
            if (id == Resource.Id.btnSave)
            {
                ModifySetting();
            }
        }

        /// <summary>
        /// Sends the request on a new thread and returns at once, so the result arrives only
        /// through DeviceOtherProtocolSettingEvent.
        /// </summary>
        public void ReadSetting()
        {
            new Thread(() =>
            {
                OtherProtocolSettingModel model = new OtherProtocolSettingModel();
                model.TypeOfSetting = OtherProtocolSettingModel.OtherProtocolTypeOfSetting.Request;
                model.ModeOfSetting = OtherProtocolSettingModel.OtherProtocolModeOfSetting.None;
                model.deviceID = device.F_DeviceUID;
                UAPClient.Instance.ReadOtherProtocolSettings(model);
            }).Start();
        }

        /// <summary>
        /// Only the bus option sends anything; with KNX checked the screen just closes.
        /// </summary>
        public void ModifySetting()
        {
            if (rbBus.Checked)
            {
                OtherProtocolSettingModel model = new OtherProtocolSettingModel();
                model.TypeOfSetting = OtherProtocolSettingModel.OtherProtocolTypeOfSetting.Indication;

                model.ModeOfSetting = OtherProtocolSettingModel.OtherProtocolModeOfSetting.None;
                // The spinner position becomes the brand value, so picking position 2 (Miracle)
                // sends SBUSBrands value 2.
                model.SBUS_Brand = (OtherProtocolSettingModel.SBUSBrands) spinner.SelectedItemPosition;
                // A blank device ID, port or subnet ID shows a message and keeps the screen open
                // before anything is sent.
                int parsedDeviceID, parsedPort, parsedSubnetID;
                if (!int.TryParse(etDeviceID.Text, out parsedDeviceID) || !int.TryParse(etPort.Text, out parsedPort) || !int.TryParse(etSubnetID.Text, out parsedSubnetID))
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.FillField), ToastLength.Short).Show();
                    return;
                }
                model.SBUS_DeviceID = parsedDeviceID;
                model.SBUS_PORT = parsedPort;
                model.SBUS_Remark = etComment.Text;
                model.SBUS_SubnetID = parsedSubnetID;
                model.deviceID = device.F_DeviceUID;

                // Unlike the read in ReadSetting, this send runs on the UI thread.
                UAPClient.Instance.ModifyOtherProtocolSettings(model);
            }
            // Reached after a send or when KNX is selected, while a failed parse has already
            // returned and keeps the screen open.
            Finish();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removing the handler stops the shared client instance from calling back into this
            // finished activity.
            UAPClient.Instance.DeviceOtherProtocolSettingEvent -= Instance_DeviceOtherProtocolSettingEvent;
        }



        /// <summary>
        /// The back icon closes the screen without saving.
        /// </summary>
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
