/*
 * A single text-entry screen whose behaviour is chosen by the "AddRoomControllerOrigin" intent
 * extra: it renames a place, room or device, adds a room, edits the profile email, or adds a
 * default room name to AddHomeController. OnCreate reads the extras, builds the toolbar and
 * loader, then labels the field and prefills it from the "Name" extra. The toolbar's save icon
 * runs the origin's branch in rightIconClicked, and most branches write to the local database and
 * close on success. The email branch instead fetches the profile from the server, writes the new
 * email into it, sends it back, and closes only after the server confirms.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.APIModel;
using JalsaNor.Controller.Base;
using JalsaNor.Objects;
using Newtonsoft.Json;
using Android.Text;
using Java.Lang;

namespace JalsaNor.Controller
{
    [Activity(Label = "AddRoomActivity", WindowSoftInputMode = SoftInput.StateHidden, ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddRoomActivity : BaseActivity, View.IOnClickListener, ITextWatcher, CustomToolbar.IOnToolbarClick
    {
        EditText etRoomName;
        ImageView ivRemove;
        TextView tvNameTitle;
        /// <summary>
        /// One of the origin strings matched in ToolbarInit, InitViewByOrigin and rightIconClicked;
        /// an unmatched value gives no toolbar and an unlabeled field.
        /// </summary>
        string origin;
        /// <summary>
        /// From the "ID" extra, 0 when absent. It is a place id for EditHome and AddRoom, a room id
        /// for EditRoom and a device id for EditDeviceName.
        /// </summary>
        int objID;
        LinearLayout llToolbar, llLoader;
        CustomToolbar toolbar;
        string currentValue = "";
        /// <summary>
        /// Phone number copied from the static HomeActivity.mobile and sent with both profile
        /// requests.
        /// </summary>
        string mobile;
        CustomLoader loader;
        CloseKeyboard closeKeyboard;
        TypefaceUtil typefaceUtil;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.AddRoomActivity);

            closeKeyboard = new CloseKeyboard(this);
            closeKeyboard.setupUI(FindViewById<LinearLayout>(Resource.Id.llMain));

            objID = Intent.GetIntExtra("ID", 0);
            mobile = HomeActivity.mobile;
            origin = Intent.GetStringExtra("AddRoomControllerOrigin");
            etRoomName = FindViewById<EditText>(Resource.Id.etRoomName);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            loader = new CustomLoader(this);

            // The order matters: ToolbarInit must run before FindView adds the toolbar, the loader
            // must exist before FindView adds it to llLoader, and InitViewByOrigin needs
            // tvNameTitle and ivRemove to be found first.
            ToolbarInit();
            FindView();
            InitViewByOrigin();
            // Attached after the field is prefilled, so the prefill does not reach OnTextChanged;
            // InitViewByOrigin shows the remove icon itself instead.
            Listener();

            typefaceUtil = new TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);
        }

        private void EventCreator()
        {
            // Subscribed only for the EditEmail origin, from InitViewByOrigin.
            MelsaLix.APIClient.Instance.ServerGetProfileEvent += Instance_ServerGetProfileEvent;
            MelsaLix.APIClient.Instance.ServerSetProfileEvent += Instance_ServerSetProfileEvent;
        }

        /// <summary>
        /// Called from OnDestroy for every origin. Removing a handler that was never added, or that
        /// was already removed after a successful save, has no effect on a C# event.
        /// </summary>
        private void EventDisposer()
        {
            MelsaLix.APIClient.Instance.ServerGetProfileEvent -= Instance_ServerGetProfileEvent;
            MelsaLix.APIClient.Instance.ServerSetProfileEvent -= Instance_ServerSetProfileEvent;
        }

        /// <summary>
        /// Final step of the email update. On Ok, the entered email is copied into the locally
        /// stored profile, both handlers are detached, and the loader is hidden before the screen
        /// closes. NotOk and Error show a server error in the loader and leave the screen open, so
        /// save can be tapped again.
        /// </summary>
        private void Instance_ServerSetProfileEvent(object source, ServerResponseEvent e)
        {
            ServerMessageModel model = e.GetInfo();

            switch (model.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Ok:
                    var currentUser = StorageHelper.GetProfileInfo();
                    currentUser.F_Email = etRoomName.Text;
                    // Hands the modified profile to the GetProfileInfo overload that takes a
                    // profile; this is the only local write in this handler.
                    StorageHelper.GetProfileInfo(currentUser);

                    MelsaLix.APIClient.Instance.ServerSetProfileEvent -= Instance_ServerSetProfileEvent;
                    MelsaLix.APIClient.Instance.ServerGetProfileEvent -= Instance_ServerGetProfileEvent;

                    // The loader call and Finish go through RunOnUiThread, so they run on the UI
                    // thread whatever thread raised the event.
                    RunOnUiThread(() =>
                    {
                        loader.HideLoaderOrError();
                        Finish();
                    });
                    break;

                case ServerMessageModel.ServerResponseCode.NotOk:
                case ServerMessageModel.ServerResponseCode.Error:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(NordaDor.ErrorType.ServerError);
                    });
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// First server reply after a save in EditEmail. The fetched profile gets the field's
        /// current text as F_Email and is sent back with SetProfileInfo, whose reply arrives in
        /// Instance_ServerSetProfileEvent. The loader stays visible in the meantime.
        /// </summary>
        private void Instance_ServerGetProfileEvent(object source, ServerSmartGetProfileResponseEvent e)
        {
            var code = e.GetInfo().ResponseCode;

            switch (code)
            {
                case ServerMessageModel.ServerResponseCode.Ok:
                    var profileInfo = e.GetProfileInfo();
                    profileInfo.F_Email = etRoomName.Text;

                    APIClient.Instance.SetProfileInfo(mobile, profileInfo);
                    break;
                case ServerMessageModel.ServerResponseCode.NotOk:
                case ServerMessageModel.ServerResponseCode.Error:
                    RunOnUiThread(() =>
                    {
                        loader.ShowError(NordaDor.ErrorType.ServerError);
                    });
                    break;
                default:
                    break;

            }

        }

        /// <summary>
        /// EditMember and any unknown origin leave toolbar null, which FindView checks before
        /// adding it; such a screen has no back or save icon.
        /// </summary>
        private void ToolbarInit()
        {

            switch (origin)
            {
                case "EditHome":
                    toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_save, Resource.String.toolbarEditHome);
                    break;
                case "AddRoom":
                    toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_save, Resource.String.toolbarAddRoom);
                    break;
                case "EditRoom":
                    toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_save, Resource.String.toolbarEditRoom);
                    break;
                case "EditMember":
                    break;
                case "EditEmail":
                    toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_save, Resource.String.toolbarEditEmail);
                    break;
                case "EditDeviceName":
                    toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_save, Resource.String.toolbarEdiDevicelName);
                    break;
                case "AddRoomFromPlace":
                    toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_save, Resource.String.toolbarAddRoom);
                    break;
            }


        }

        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            if (toolbar != null)
                llToolbar.AddView(toolbar);
            ivRemove = FindViewById<ImageView>(Resource.Id.ivRemove);
            tvNameTitle = FindViewById<TextView>(Resource.Id.tvNameTitle);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            llLoader.AddView(loader);
        }

        private void InitViewByOrigin()
        {

            // GetStringExtra gives null when the extra is missing, and the check below then skips
            // the prefill.
            currentValue = Intent.GetStringExtra("Name");

            switch (origin)
            {
                case "EditHome":
                    tvNameTitle.Text = Resources.GetString(Resource.String.txtRoomName);
                    break;
                case "AddRoom":
                    tvNameTitle.Text = Resources.GetString(Resource.String.txtAddRoom);
                    break;
                case "EditRoom":
                    tvNameTitle.Text = Resources.GetString(Resource.String.txtAddRoom);
                    break;
                case "EditMember":
                    tvNameTitle.Text = Resources.GetString(Resource.String.txtEditMember);
                    break;
                case "EditEmail":
                    EventCreator();
                    etRoomName.InputType = InputTypes.TextVariationEmailAddress;
                    tvNameTitle.Text = Resources.GetString(Resource.String.txtEmail);
                    break;
                case "EditDeviceName":
                    tvNameTitle.Text = Resources.GetString(Resource.String.txtName);
                    break;
                case "AddRoomFromPlace":
                    tvNameTitle.Text = Resources.GetString(Resource.String.txtAddRoom);
                    break;

            }

            // Prefills only when the value is non-null and has a non-whitespace character, so
            // "Kitchen" is shown but "   " is not.
            if (currentValue != null && (!string.IsNullOrEmpty(currentValue) && !string.IsNullOrWhiteSpace(currentValue)))
            {
                etRoomName.Text = currentValue;
                ivRemove.Visibility = ViewStates.Visible;
            }

        }

        private void Listener()
        {
            etRoomName.AddTextChangedListener(this);
            ivRemove.SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            var valueClick = v.Id;

            switch (valueClick)
            {
                case Resource.Id.ivRemove:
                    // Clearing the text triggers OnTextChanged, which then hides the remove icon.
                    etRoomName.Text = "";
                    break;
                default:
                    break;
            }
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            // All three tests hold only for an empty field, so the icon is hidden exactly when the
            // text is "" and shown for anything else, including spaces only.
            if (etRoomName.Text == "" && (string.IsNullOrEmpty(etRoomName.Text)) && (string.IsNullOrWhiteSpace(etRoomName.Text)))
            {
                ivRemove.Visibility = ViewStates.Gone;
            }
            else
            {
                ivRemove.Visibility = ViewStates.Visible;
            }
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {
            switch (origin)
            {
                case "EditHome":
                    T_Place currentPlace = DB_Place.PlaceInfo(objID);
                    // The two tests on the trimmed text both come down to "not empty after
                    // trimming": "  Home " passes and "   " fails. The name that is saved is the
                    // untrimmed text.
                    if (!string.IsNullOrEmpty(etRoomName.Text.Trim()) || (!string.IsNullOrWhiteSpace(etRoomName.Text.Trim())))
                    {
                        currentPlace.F_Name = etRoomName.Text;
                        // Closes only when the update reports success; a false result leaves the
                        // screen open with no message.
                        if (DB_Place.UpdatePlace(currentPlace))
                        {
                            Finish();
                        }
                    }
                    else
                    {
                        new Handlers.FieldErrorNotification(etRoomName, Resources.GetString(Resource.String.toastErrorEmpty), this);
                    }
                    break;
                case "AddRoom":
                    if (!string.IsNullOrEmpty(etRoomName.Text.Trim()) || (!string.IsNullOrWhiteSpace(etRoomName.Text.Trim())))
                    {
                        T_Room room = new T_Room();

                        room.F_Name = etRoomName.Text;
                        room.F_PlaceID = objID;
                        room.F_SortIndex = DB_Room.GetNewRoomIndexForPlace(objID);
                        if (DB_Room.AddRoom(room))
                        {
                            Intent intent = new Intent();

                            // The new room is returned as JSON under "NewRoom". SetResult has to
                            // come before Finish for the caller to receive it.
                            intent.PutExtra("NewRoom", JsonConvert.SerializeObject(room));
                            base.SetResult(Result.Ok, intent);
                            Finish();
                        }


                    }
                    else
                    {
                        new Handlers.FieldErrorNotification(etRoomName, Resources.GetString(Resource.String.toastErrorEmpty), this);
                    }
                    break;
                case "EditRoom":
                    if (!string.IsNullOrEmpty(etRoomName.Text.Trim()) || (!string.IsNullOrWhiteSpace(etRoomName.Text.Trim())))
                    {
                        T_Room room = DB_Room.RoomInfo(objID);
                        room.F_Name = etRoomName.Text;
                        if (DB_Room.UpdateRoom(room))
                        {
                            Finish();
                            // Static flag on RoomManagementController, set after Finish is
                            // requested; Finish does not end this method, so the assignment still
                            // runs.
                            RoomManagementController.activityFinished = true;
                        }
                    }
                    else
                    {
                        new Handlers.FieldErrorNotification(etRoomName, Resources.GetString(Resource.String.toastErrorEmpty), this);
                    }
                    break;
                case "EditEmail":
                    // Runs the profile fetch on a worker thread and then shows the loader; saving
                    // continues in Instance_ServerGetProfileEvent. The text is not checked for
                    // emptiness in this branch.
                    Thread changeProfileThread = new Thread(() =>
                    {
                        APIClient.Instance.GetProfileInfo(mobile);

                        RunOnUiThread(() =>
                        {
                            loader.ShowLoader();
                        });
                    });
                    changeProfileThread.Start();
                    break;
                case "EditDeviceName":
                    T_Device device = DB_Device.DeviceInfo(objID);
                    // Same emptiness check as the other branches, but an empty name here closes
                    // nothing and shows no error.
                    if (!string.IsNullOrEmpty(etRoomName.Text.Trim()) || (!string.IsNullOrWhiteSpace(etRoomName.Text.Trim())))
                    {
                        device.F_DeviceName = etRoomName.Text;
                        if (DB_Device.AddOrUpdate(device))
                        {
                            Finish();
                        }
                    }
                    break;
                case "AddRoomFromPlace":
                    // Appends the text as typed to the static AddHomeController.defaultRooms list
                    // and closes, with no emptiness check and no database write.
                    AddHomeController.defaultRooms.Add(etRoomName.Text);
                    Finish();
                    break;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EventDisposer();
        }

        public void rightIcon2Clicked()
        {

        }
    }
}
