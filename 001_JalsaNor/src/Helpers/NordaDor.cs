/*
 * Groups the app's shared codes as nested enums and constants: dialog kinds and button sets,
 * device-type IDs, activity request codes, tabs, roles, IR and scene categories and toolbar
 * layouts. Most enums number their members implicitly from 0 in declaration order, while
 * DeviceType and SceneCategory give explicit values. Several members are aliases sharing another
 * member's value, so such pairs compare equal and cannot both appear as case labels in one switch.
 */
namespace JalsaNor.Helpers
{
    public class NordaDor
    {
        public enum BottomDialogType
        {
            Delete,
            ChoosePhoto,
            CommonMember,
            Administrator
        }

        public enum ButtonType
        {
            OK_Cancel,
            Yes_No,
            Agree_Disagree,
            Ok_Later,
            /// <summary>
            /// Two members on one line: Ok is 4 and Cancel is 5.
            /// </summary>
            Ok, Cancel,
            gallery_camera_defaut_Cancel,
            Delete_Cancel,
            GotoConnect_Disagree,
            Continue_Back,
            Call_Cancel,
            NOButton,
            Confirm_Cancel,
            Edit_SaveToApp

        }

        public enum CenterDialogType
        {
            Warning,
            ProgressBar,
            EdittextMode,
            Timer,
            FramewareUpdate,
            QrGenerator,
            WebView

        }
        /// <summary>
        /// Values run from 1 to 18 with no member at 0, so default(DeviceType) matches no named
        /// type.
        /// </summary>
        public enum DeviceType
        {
            Switch1 = 1,
            Switch2 = 2,
            Switch3 = 3,
            Socket = 4,
            MotionSensor = 5,
            DoorSensor = 6,
            FloodSensor = 7,
            Dimmer = 8,
            Curtain = 9,
            AC = 10,
            CurtainSwitch = 11,
            IREmitterReceiver = 12,
            OneCHRelay = 13,
            ElectricalOven = 14,
            Switch4 = 15,
            RGBCW = 16,
            WiFiDoorLock = 17,
            TouchPanel = 18,
            // The scene and sensor screens' names for the types above.
            SwitchSocket = Switch1,
            /// <summary>
            /// Each alias takes a value from the list above, so DoubleSocket and Switch2 are both
            /// 2, and ToString on such a value may give either name.
            /// </summary>
            DoubleSocket = Switch2,
            TriSocket = Switch3,
            ToggleSocket = Socket,
            FourSocket = Switch4,
            MagicSocket = OneCHRelay,
            Blind = CurtainSwitch,
            IR = IREmitterReceiver,
            PIR = MotionSensor,
            FloodDetector = FloodSensor
        }

        public enum DialogPosition
        {
            bottomDialog,
            centerDialog,
            /// <summary>
            /// Bottom shares bottomDialog's value 0; centerDialog is 1.
            /// </summary>
            Bottom = bottomDialog
        }

        public enum ErrorType
        {
            NoOwner,
            DevicNotResponse,
            ServerError,
            DeviceNotSupport
        }

        public enum Home_TabLayout
        {
            home,
            smart,
            me
        }
        /// <summary>
        /// AC is 0, TV 1 and DIY 2, by position.
        /// </summary>
        public enum IRCategory
        {
            AC,
            TV,
            DIY,
        }
        /// <summary>
        /// False is 0 and True is 1, so a cast to int gives the usual integer form of a boolean.
        /// </summary>
        public enum IntegerBoolean
        {
            False,
            True
        }
        public enum MemberRole
        {
            Admin,
            CommonMember
        }
        public enum PersonalCenterTargetKey
        {
            PersonalCenter,
            Security
        }
        /// <summary>
        /// Codes are positional: AddMember is 0 and CountrySelection 55, so adding a member in the
        /// middle renumbers every code after it.
        /// </summary>
        public enum RequestCode
        {
            AddMember,
            HomeSetting,
            HomeMember,
            RoomListAdapter,
            PersonalCenter,
            DeleteRoomItem,
            AddRoom,
            LocationPermissionDeviceActivity,
            GalleryPermission,
            CameraPermission,
            ProfilePickPhoto,
            DeviceIconPickPhoto,
            RegisterDialog,
            LoginDialog,
            DeviceSharing_DeleteDevice,
            DeviceInfo_UpdateCheckDialog,
            EditDeviceDetail_ChoosePhoto,
            EditDeviceInfo_deleteDevice,
            PersonalCenter_choosePhoto,
            HomeSetting_DeleteHome,
            RoomManagement_DeleteRoom,
            DeviceActivtiy_LanguageError,
            DeviceActivity_WifiCheck,
            DeviceActivity_WifiPassEmpty,
            DeviceActivity_CloseProgressPage,
            LoginActivity_userExist,
            MeFeragment_Support,
            EditDeviceInfo_DeleteDeviceSuccess,
            CallPhone,
            DeviceInfo_progressbar,
            LocationPermission_HomeFragmnet,
            AddSenario_SenarioActivity,
            SetSenarioName_SenarioActivtiy,
            DeleteScene_SenarioActivtiy,
            ChangeDeviceLocation_roomManagement,
            AddDeviceError_DeviceActivtiy,
            yWaySetting_wifiCheck,
            CameraPermission_QRCodeScanner,
            ChangeFunction_acDevice,
            ChangeLanguage_deviceActivtiy,
            CurrentBrand_SeachActivity,
            CurrentTvBrand_SearchActivity,
            Learning_IRDiySetting,
            SyncDiyName_IRDIy,
            SceneCount_tvPowerMode_SenarioActivity,
            formatDIY_IRDIY,
            
            UpdateApp_homeActivity,
            DeviceSceneEditSave_ScenarioAcivity,
            EditDeviceScene_ScenarioActionPicker,
            DefaultTimeWarning,
            DbBackUpRequest,
            DbRestoreRequest,
            
            DeleteLockUser,
            DeleteScheduleUser,
            
            RmeoteUnlockRequest,

            CountrySelection,
            // The pairing screen's names for two codes above, which its OnActivityResult
            // handles.
            AddDeviceError_MyWebViewClient = AddDeviceError_DeviceActivtiy,
            /// <summary>
            /// AddDeviceError_MyWebViewClient is 35 and DeviceActivity_SendLanguge 39, so a result
            /// carrying either name of a pair matches both.
            /// </summary>
            DeviceActivity_SendLanguge = ChangeLanguage_deviceActivtiy
        }

        /// <summary>
        /// The "Login" extra after a password change: LoginActivity opens in sign-in mode.
        /// </summary>
        public enum Login
        {
            /// <summary>
            /// Takes TargetKey.Login's value, 0.
            /// </summary>
            ChangePassword = TargetKey.Login
        }

        /// <summary>
        /// The "PersonalCenter" extra after a password change: the account settings screen.
        /// </summary>
        public enum PersonalCenter
        {
            /// <summary>
            /// Takes Security's value, 1.
            /// </summary>
            ChangePassword = PersonalCenterTargetKey.Security
        }

        /// <summary>
        /// F_Extra1 of an IR scene command: 0 an AC command, 1 a TV or learned-key command.
        /// Constants, so that they pass as the int of SenarioActivity.ClearSceneItems.
        /// </summary>
        public static class IrSceneType
        {
            public const int AC = 0;
            public const int Senario = 1;
        }

        public enum DialogBottomIRScene
        {
            /// <summary>
            /// TV equals IrSceneType.Senario, 1.
            /// </summary>
            TV = IrSceneType.Senario
        }

        /// <summary>
        /// Values 0 to 3 line up, in the same order, with the F_ID of the four categories
        /// SenarioModel.GetAll returns.
        /// </summary>
        public enum SceneCategory
        {
            Switch = 0,
            Curtain = 1,
            Ac=2,
            IR=3
        }

        /// <summary>
        /// Login is 0, ForgotPassword 1 and Register 2; Login.ChangePassword reuses the first.
        /// </summary>
        public enum TargetKey
        {
            Login,
            ForgotPassword,
            Register
        }
        public enum ToolbarItems
        {
            Header,
            LeftText,
            LeftIcon,
            RightText,
            RightIcon
        }
        public enum toolbarType
        {
            cancel,
            back,
            back_save,
            cancel_save,
            cancel_otherMethod,
            back_Menu,
            back_Refresh,
            back_qrCode,
            back_scanQrCode,
            back_add
        }

    }
}
