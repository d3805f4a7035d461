/*
 * Shows the IR settings screen for one device and drives IR command learning for its DIY buttons.
 * OnCreate reads the device and options from the intent, creates one of three settings views, and
 * asks the server for the device's share list; that answer decides whether the view reads its
 * settings or the loader shows an error. For request code 42, a learn request is sent and a
 * 30-second timer runs alongside it. The matching IR status event sets the view's learningFlag, so
 * the timer shows the failure dialog only when no confirmation arrived.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Constraints;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using JalsaNor.Objects.Base;
using JalsaNor.Objects.DeviceSetting;
using static Android.Views.View;
using static JalsaNor.Helpers.NordaDor;
using static JalsaNor.Objects.CustomToolbar;

namespace JalsaNor.Controller
{

    /// <summary>
    /// Portrait is fixed, and orientation changes are declared as handled here, so Android does not
    /// recreate the activity on rotation.
    /// </summary>
    [Activity (Label = "DeviceSettingIRActivtiy", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DeviceSettingIRActivtiy : BaseActivity, IOnToolbarClick
    {
        /// <summary>
        /// Looked up in OnCreate from the "DeviceID" extra. Its F_DeviceUID is used for the
        /// share-list request, the learn request and the status-event filter.
        /// </summary>
        T_Device device;
        /// <summary>
        /// Selects the view in Init: 0 builds IRACSetting, 1 builds IRTVSetting and 2 builds
        /// IRDiySetting.
        /// </summary>
        int irType;
        /// <summary>
        /// Used only on the DIY path: it is passed to IRDiySetting, sent as DIYCommandID when
        /// learning, and must equal the DIYCommandID of an incoming status event.
        /// </summary>
        int buttonVal;
        CustomToolbar toolbar;
        RelativeLayout rlParent;
        LinearLayout llLoader;
        public CustomLoader loader { get; set; }
        /// <summary>
        /// The casts in OnActivityResult and the status handler assume this holds the type matching
        /// the request code: IRACSetting for 40, IRTVSetting for 41, and IRDiySetting for 42 and
        /// status events.
        /// </summary>
        BaseIRSetting deviceLayout;
        TypefaceUtil typeface;

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            // An absent extra gives 0 here, and likewise for "IRType" and "ButtonVal" below, so a
            // missing IRType falls into the IRACSetting case.
            device = DB_Device.DeviceInfo (Intent.GetIntExtra ("DeviceID", 0));
            irType = Intent.GetIntExtra ("IRType", 0);
            buttonVal = Intent.GetIntExtra ("ButtonVal", 0);


            SetContentView (Resource.Layout.device_setting_ir_activity);
            // The loader must exist before FindView, which adds it to llLoader. It stays visible
            // until the share-list answer hides it or swaps it for an error.
            loader = new CustomLoader (this);
            loader.ShowLoader ();
            FindView ();
            // FindView must come first because it assigns toolbar. Init needs both toolbar and
            // rlParent.
            toolbar.SetInterfaceListener (this);
            Init ();
			typeface = new TypefaceUtil(this);
			typeface.setFontTest(false, null);
            // Handlers are attached before the request below is sent, so its response cannot
            // arrive while nothing is listening.
            SetEvent ();

			// The reply comes back through ServerSmartDeviceShareListEvent and decides whether the
			// settings view reads its data.
			APIClient.Instance.ListShareSmartDeviceWithUser(HomeActivity.mobile,device.F_DeviceUID);


        }


        void SetEvent ()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent += Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceIRStatusEvent += Instance_DeviceIRStatusEvent;
        }

        /// <summary>
        /// Called from OnDestroy. APIClient and UAPClient are singletons, so without this they
        /// would keep calling a destroyed activity.
        /// </summary>
        void DismissEvent ()
        {
            APIClient.Instance.ServerSmartDeviceShareListEvent -= Instance_ServerSmartDeviceShareListEvent;
            UAPClient.Instance.DeviceIRStatusEvent -= Instance_DeviceIRStatusEvent;
        }


        /// <summary>
        /// Success makes the view read its settings and hides the loader. For UserNotExist and
        /// Error, a device whose F_Extra11 is -1 still reads its settings. Any other device gets
        /// the NoOwner or ServerError screen instead.
        /// </summary>
        void Instance_ServerSmartDeviceShareListEvent (object source, ServerSmartDeviceShareListResponseEvent e)
        {
            var info = e.GetInfo ();

            switch ( info.ResponseCode ) {

                case ServerMessageModel.ServerResponseCode.Success:

                    deviceLayout.ReadSetting ();
                    loader.HideLoaderOrError (); break;


                case ServerMessageModel.ServerResponseCode.UserNotExist:

                    if ( device.F_Extra11 == -1 ) {
                        deviceLayout.ReadSetting ();
                    } else {
                        RunOnUiThread (() =>
                        {
                            loader.HideLoaderOrError ();
                            loader.ShowError (ErrorType.NoOwner);
                        });
                    } break;


                case ServerMessageModel.ServerResponseCode.Error:

                    if ( device.F_Extra11 == -1 ) {
                        deviceLayout.ReadSetting ();
                    } else {
                        RunOnUiThread (() =>
                        {
                            loader.HideLoaderOrError ();
                            loader.ShowError (ErrorType.ServerError);
                        });
                    } break;

            }


        }

        void Init ()
        {

            // For case 2 the header text also changes and the right toolbar icon is hidden. The
            // chosen view is then attached to rlParent.
            switch ( irType ) {
                case 0:
                    deviceLayout = (IRACSetting) Activator.CreateInstance (typeof (IRACSetting), this, device);
                    break;
                case 1:
                    deviceLayout = (IRTVSetting) Activator.CreateInstance (typeof (IRTVSetting), this, device);
                    break;
                case 2:
                    deviceLayout = (IRDiySetting) Activator.CreateInstance (typeof (IRDiySetting), this, device, buttonVal);
                    toolbar.ChangeHeader (Resources.GetString (Resource.String.BK_Diy_TitleEdit ));
                    toolbar.ChangeVisibilityIconText (toolbar.ivRight, ViewStates.Invisible);
                    break;
                default:
                    break;

            }
            rlParent.AddView (deviceLayout);

        }

        /// <summary>
        /// Handles results from screens this activity started. Codes 40 and 41 carry a brand name
        /// and id back to the AC or TV view. Code 42 starts DIY learning.
        /// </summary>
        protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {

            base.OnActivityResult (requestCode, resultCode, data);

            // A resultCode of -1 is Android's RESULT_OK, so each branch acts only on a confirmed
            // result.
            if ( (int) resultCode == -1 && requestCode == 40 && data != null )
            {
                Bundle bundle = data.Extras;
                string FinalBrandName = bundle.GetString ("BrandName");
                int FinalBrandID = bundle.GetInt ("BrandID", 0);

                ( (IRACSetting) deviceLayout ).SetBrandName (FinalBrandName,FinalBrandID);
            }
            else if ( requestCode == 41 && (int) resultCode == -1 && data != null )
            {
                Bundle bundle = data.Extras;
                string FinalBrandName = bundle.GetString ("BrandName");
                int FinalBrandID = bundle.GetInt ("BrandID", 0);
                ( (IRTVSetting) deviceLayout ).SetBrandName (FinalBrandName,FinalBrandID);
            }
            else if ( requestCode == 42 && (int) resultCode == -1)
            {


                // The loader stays up for the whole learning window. It is hidden by the timer, by
                // a successful status event, or by a failed send.
                loader.ShowLoader ();

                // Timer thread. After 30000 ms it hides the loader and shows the failure dialog
                // unless the status handler has already set learningFlag.
                new System.Threading.Thread (new System.Threading.ThreadStart (delegate
                {
                    System.Threading.Thread.Sleep (30000);

                    RunOnUiThread (() =>
                    {
                        loader.HideLoaderOrError (); 
                        if (! ((IRDiySetting)deviceLayout).learningFlag) {
                            Intent Intent = new Intent (this, typeof (DialogActivity));
                            DialogModel tempDialogModel = new DialogModel {
                                F_DialogPosition = DialogPosition.centerDialog,
                                F_ButtonType = ButtonType.Ok,
                                F_Content = Resources.GetString (Resource.String.Dialog_DiyFail)
                            };
                            // The dialog content is stored in the DBContext keeper just before
                            // DialogActivity starts.
                            DBContext.SetObjectKeeper (tempDialogModel);
                            StartActivity (Intent);
                        }
                    });

                })).Start ();


                // Runs at the same time as the timer. It builds the learn request whose fields the
                // status handler later matches one by one.
                new System.Threading.Thread (new System.Threading.ThreadStart (delegate
                {
                    IRDeviceModel irDeviceModel = new IRDeviceModel ();
                    irDeviceModel.deviceID = device.F_DeviceUID;
                    irDeviceModel.typeOfSetting = IRDeviceModel.TypeOfSetting.ExtraIrSetting;
                    irDeviceModel.modeOfSetting = IRDeviceModel.ModeOfSetting.diy;
                    irDeviceModel.dIYModeType = IRDeviceModel.DIYModeType.learned;
                    irDeviceModel.subDeviceType = IRDeviceModel.SubDeviceType.Other;
                    irDeviceModel.DIYCommandID = buttonVal;
                    // Equals the timer's 30000 ms sleep, so the failure check fires when the learn
                    // window ends.
                    irDeviceModel.DIYLearnTime = 30000;
                    // A return of 0 is treated as no response from the device: the loader changes
                    // to the DevicNotResponse error. The timer thread still runs to its end.
                    if (UAPClient.Instance.ReadModifyIR (irDeviceModel) == 0)
                    {
                        RunOnUiThread (() =>
                        {
                            loader.HideLoaderOrError ();
                            loader.ShowError (ErrorType.DevicNotResponse); 
                        });
                        
                    }
                })).Start ();
            }
        }


        /// <summary>
        /// Handles IR status pushes from UAPClient. It reacts only to the learned-DIY confirmation
        /// for this device and buttonVal.
        /// </summary>
        void Instance_DeviceIRStatusEvent (object source, IROperatingEvent e)
        {
            var info = e.GetInfo ();

            // All six fields must equal the ones sent in the learn request, so status events for
            // other devices, buttons or modes are ignored.
            if ( info.deviceID == device.F_DeviceUID && info.subDeviceType == IRDeviceModel.SubDeviceType.Other && info.typeOfSetting == IRDeviceModel.TypeOfSetting.ExtraIrSetting && info.modeOfSetting == IRDeviceModel.ModeOfSetting.diy && info.dIYModeType == IRDeviceModel.DIYModeType.learned && info.DIYCommandID == buttonVal )
            {
                ( (IRDiySetting) deviceLayout ).learningFlag = true;
                // Setting learningFlag before this runs keeps the 30-second timer from also
                // showing the failure dialog.
                RunOnUiThread (() =>
                {
                    loader.HideLoaderOrError (); 
                    Intent Intent = new Intent (this, typeof (DialogActivity));
                    DialogModel tempDialogModel = new DialogModel {
                        F_DialogPosition = DialogPosition.centerDialog,
                        F_ButtonType = ButtonType.Ok,
                        F_Content = Resources.GetString (Resource.String.Dialog_DiyDone)
                    };
                    DBContext.SetObjectKeeper (tempDialogModel);
                    StartActivity (Intent);
                });
            }


        }


        void FindView ()
        {
            llLoader = FindViewById<LinearLayout> (Resource.Id.llLoader);
            rlParent = FindViewById<RelativeLayout> (Resource.Id.rlParent);
            toolbar = FindViewById<CustomToolbar> (Resource.Id.toolbar);
            // Puts the loader created in OnCreate into the layout's llLoader container.
            llLoader.AddView (loader);
        }

        public void leftIconClicked ()
        {
            Finish ();
        }

        public void rightIconClicked ()
        {
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            // Removes the handlers added in SetEvent.
            DismissEvent ();
        }

        public void rightIcon2Clicked()
        {
        }
    }
}
