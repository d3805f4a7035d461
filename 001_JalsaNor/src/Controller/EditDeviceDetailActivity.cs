/*
 * Shows one device's name, its place-and-room label and its icon, and lets the user rename it,
 * move it or change its icon. The device and its place arrive as JSON intent extras in OnCreate;
 * OnResume then reloads the device from DB_Device and refills the views through Init each time the
 * screen comes back, so changes saved by the rename or location screens show up here. An icon
 * change starts with a choice dialog, may pass through a runtime permission request, and ends with
 * a gallery pick or camera capture whose image is encoded as PNG, saved into the device record and
 * shown in ivIcon. Objects for the dialog and location screens travel through
 * DBContext.SetObjectKeeper rather than intent extras.
 */
using System;
using System.IO;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using Newtonsoft.Json;
using MelsaLix;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Controller
{
    [Activity(Label = "EditDeviceDetailActivity", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class EditDeviceDetailActivity : BaseActivity, View.IOnClickListener, CustomToolbar.IOnToolbarClick
    {
        private TextView tvDeviceName, tvPlaceName;
        /// <summary>
        /// PNG bytes from the most recent gallery or camera image, written by both image cases of
        /// OnActivityResult before being stored on the device.
        /// </summary>
        private byte[] byteArray { get; set; }
        private ImageView ivIcon;
        private RelativeLayout rlIcon, rlName, rlLocation;
        private LinearLayout llToolbar;
        private CustomToolbar toolbar;
        /// <summary>
        /// Raw JSON extras as received; device and place are their deserialized forms.
        /// </summary>
        private string jsonDevice, jsonPlace;
        /// <summary>
        /// Must be non-null after OnCreate, since OnResume reads device.F_ID to reload it from the
        /// database.
        /// </summary>
        private T_Device device;
        /// <summary>
        /// May stay null, and Init skips the place label entirely in that case.
        /// </summary>
        private T_Place place;
        private bool shouldExecuteOnResume;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            shouldExecuteOnResume = false;
            // The "DeviceInfo" extra has to hold a device, because every later step dereferences
            // device.
            jsonDevice = Intent.GetStringExtra("DeviceInfo");
            device = JsonConvert.DeserializeObject<T_Device>(jsonDevice);
            jsonPlace = Intent.GetStringExtra("Place");
            place = JsonConvert.DeserializeObject<T_Place>(jsonPlace);
            SetContentView(Resource.Layout.layout_edit_device_detail);
            // The toolbar is built before FindView, because FindView adds it into llToolbar.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back);
            FindView();
            // Listeners are attached after FindView so the row views already exist.
            Listener();
        }
        private void Listener()
        {
            rlIcon.SetOnClickListener(this);
            rlName.SetOnClickListener(this);
            rlLocation.SetOnClickListener(this);
        }
        /// <summary>
        /// Fills the views from the current device and place; called from OnResume after both have
        /// been reloaded.
        /// </summary>
        private void Init()
        {
            tvDeviceName.Text = device.F_DeviceName;
            if (place != null)
            {
                // The stored place name is first looked up as a localized resource for the current
                // language; an empty or whitespace result means no entry exists, and the raw
                // F_Name is shown instead.
                var placeName = ResourceManager.getTextViewStringFromResources(place.F_Name, this, LocaleHelper.GetLanguage());
                if (string.IsNullOrEmpty(placeName) || string.IsNullOrWhiteSpace(placeName))
                {
                    tvPlaceName.Text = place.F_Name;
                }
                else
                {
                    tvPlaceName.Text = placeName;
                }
                // A room ID of 0 means no room, so only the place is shown; otherwise the room
                // name, localized the same way, is appended, giving for example "Home - Kitchen".
                if (device.F_RoomID != 0)
                {
                    T_Room T_Room = DB_Room.RoomInfo(device.F_RoomID);
                    var roomName = ResourceManager.getTextViewStringFromResources(T_Room.F_Name, this, LocaleHelper.GetLanguage());
                    if (string.IsNullOrEmpty(roomName) || string.IsNullOrWhiteSpace(roomName))
                    {
                        tvPlaceName.Text = tvPlaceName.Text + " - " + T_Room.F_Name;
                    }
                    else
                    {
                        tvPlaceName.Text = tvPlaceName.Text + " - " + roomName;
                    }
                }
            }
            // A flag value of 1 means the icon is a bundled resource named by F_ImageResourceID;
            // any other value decodes the stored F_ImageBlob bytes.
            if (device.F_ImageFromResource == 1)
            {
                ivIcon.SetBackgroundResource(GetResourceIDByName.GetResource(device.F_ImageResourceID));
            }
            else
            {
                ivIcon.SetImageBitmap(BitmapFactory.DecodeByteArray(device.F_ImageBlob, 0, device.F_ImageBlob.Length));
            }
        }
        private void FindView()
        {
            tvDeviceName = FindViewById<TextView>(Resource.Id.tv_activity_edit_device_deatail_device_name);
            tvPlaceName = FindViewById<TextView>(Resource.Id.tv_activity_edit_device_detail_place_name);
            ivIcon = FindViewById<ImageView>(Resource.Id.iv_activity_edit_device_detail_icon);
            rlIcon = FindViewById<RelativeLayout>(Resource.Id.rl_activity_edit_device_detail_icon);
            rlName = FindViewById<RelativeLayout>(Resource.Id.rl_activity_edit_device_detail_device_name);
            rlLocation = FindViewById<RelativeLayout>(Resource.Id.rl_activity_edit_device_detail_device_location);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_activity_edit_device_detail_toolbar);
            llToolbar.AddView(toolbar);
        }
        public void OnClick(View v)
        {
            int id = v.Id;
            switch (id)
            {
                case Resource.Id.rl_activity_edit_device_detail_icon:
                    // The dialog's content is not put in the intent; DialogActivity receives the
                    // DialogModel through the object keeper set just before starting it.
                    Intent i = new Intent(this, typeof(DialogActivity));
                    DialogModel dialog = new DialogModel
                    {
                        F_DialogPosition = NordaDor.DialogPosition.bottomDialog,
                        F_ButtonType = NordaDor.ButtonType.gallery_camera_defaut_Cancel,
                        F_BottomDialogType = NordaDor.BottomDialogType.ChoosePhoto,
                        F_ItemID = device.F_ID.ToString(),
                        F_Content = this.Resources.GetString(Resource.String.choose_Icon)
                    };
                    DBContext.SetObjectKeeper(dialog);
                    StartActivityForResult(i, 16);
                    OverridePendingTransition(Resource.Animation.bottom_show, Resource.Animation.top_remove);

                    break;
                case Resource.Id.rl_activity_edit_device_detail_device_name:
                    // Renaming reuses AddRoomActivity, and the "EditDeviceName" origin extra tells
                    // it which mode to use, along with the current name and the device ID.
                    Intent intentAddRoom = new Intent(this, typeof(AddRoomActivity));
                    intentAddRoom.PutExtra("AddRoomControllerOrigin", "EditDeviceName");
                    intentAddRoom.PutExtra("Name", tvDeviceName.Text);
                    intentAddRoom.PutExtra("ID", device.F_ID);
                    StartActivity(intentAddRoom);
                    break;
                case Resource.Id.rl_activity_edit_device_detail_device_location:
                    Intent intentRoom = new Intent(this, typeof(HomeManagementController));
                    intentRoom.PutExtra("HomeManagementCallingOrigin", "EditDeviceDetail");
                    // The device itself is handed to HomeManagementController through the object
                    // keeper; the new location is read back from the database in OnResume.
                    DBContext.SetObjectKeeper(device);
                    StartActivity(intentRoom);
                    break;
            }
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            NordaDor.RequestCode code = (NordaDor.RequestCode)requestCode;
            switch (code)
            {
                // Result of the choice dialog: its "Result" extra names the option picked, and the
                // code acts only when data is present and the result is Ok.
                case NordaDor.RequestCode.EditDeviceDetail_ChoosePhoto:
                    if (data != null)
                    {
                        string value = data.GetStringExtra("Result");
                        if (resultCode == Result.Ok)
                        {
                            if (value == "Gallery")
                            {
                                // Below API 23 there are no runtime permissions, so the gallery
                                // opens directly; from 23 up the read-storage permission is
                                // requested, and the pick is launched from
                                // OnRequestPermissionsResult once it is granted.
                                if ((int)Build.VERSION.SdkInt < 23)
                                {
                                    Intent galleryIntent = new Intent(Intent.ActionPick);
                                    galleryIntent.SetType("image/*");
                                    StartActivityForResult(galleryIntent, 8);
                                }
                                else
                                {
                                    RequestPermissions(new string[] { Manifest.Permission.ReadExternalStorage },
                                    (int)NordaDor.RequestCode.GalleryPermission);
                                }
                            }
                            else if (value == "Camera_Delete")
                            {
                                //for permission to camera
                                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == Permission.Denied)
                                {
                                    // Without camera permission the capture is deferred to
                                    // OnRequestPermissionsResult; with it, the capture starts only
                                    // on devices that report a camera.
                                    ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.Camera }, (int)NordaDor.RequestCode.CameraPermission);
                                }
                                else
                                {
                                    if (PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
                                    {
                                        var intent = new Intent(MediaStore.ActionImageCapture);
                                        StartActivityForResult(intent, 9);
                                    }
                                }
                            }
                            else if (value == "Default")
                            {
                                // Resetting to the default switches back to the resource icon and
                                // drops the stored blob; the view changes only if the database
                                // update succeeds.
                                device.F_ImageFromResource = 1;
                                device.F_ImageBlob = null;
                                if (DB_Device.AddOrUpdate(device))
                                {
                                    ivIcon.SetImageResource(GetResourceIDByName.GetResource(device.F_ImageResourceID));
                                }
                            }
                        }
                    }
                    break;
                // Reads the picked image URI, re-encodes it as PNG and stores it as the device's
                // icon. A failure anywhere in these steps is caught, and the icon view is left
                // unchanged.
                case NordaDor.RequestCode.GalleryPermission:
                    try
                    {
                        global::Android.Net.Uri uri = data.Data;
                        Bitmap bitmap = ImageHandler.GetBitmapFromUri(uri, this);
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            // PNG is lossless, so the quality argument of 0 has no effect on the
                            // stored image.
                            bitmap.Compress(Bitmap.CompressFormat.Png, 0, memoryStream);
                            byteArray = memoryStream.ToArray();
                        }
                        Android.Graphics.Bitmap bmp = Android.Graphics.BitmapFactory.DecodeByteArray(byteArray, 0, byteArray.Length);
                        device.F_ImageBlob = byteArray;
                        device.F_ImageFromResource = 0;
                        if (DB_Device.AddOrUpdate(device))
                        {
                            ivIcon.SetImageBitmap(bitmap);
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    break;
                case NordaDor.RequestCode.CameraPermission://Recent Camera
                    // Without a result intent or its extras there is no image to read, so the case
                    // ends with nothing changed.
                    if (data == null || data.Extras == null)
                    {
                        break;
                    }
                    //Convert Image to Bitmap, then convert Bitmap to ByteArray
                    Bitmap image = (Bitmap)data.Extras.Get("data");
                    // The reduced bitmap is what gets stored, while the view below shows the
                    // full-size capture.
                    Bitmap bm = ImageHandler.DecreaseImageSize(image, 24);
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        bm.Compress(Bitmap.CompressFormat.Png, 0, memoryStream);
                        byteArray = memoryStream.ToArray();
                    }
                    device.F_ImageBlob = byteArray;
                    device.F_ImageFromResource = 0;
                    if (DB_Device.AddOrUpdate(device))
                    {
                        ivIcon.SetImageBitmap(image);
                    }
                    break;
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Reloading here picks up a rename or move saved by the screens launched from OnClick.
            // The place is reloaded only for a non-zero place ID; otherwise the one from the
            // intent is kept.
            device = DB_Device.DeviceInfo(device.F_ID);
            if (device.F_PlaceID != 0)
            {
                place = DB_Place.PlaceInfo(device.F_PlaceID);
            }
            Init();

            TypefaceUtil ty = new TypefaceUtil(this);
            ty.setFontTest(false, null);
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            switch (requestCode)
            {
                case (int)NordaDor.RequestCode.GalleryPermission:
                    // An empty grantResults array, which can happen when the request is
                    // interrupted, is treated the same as a denial.
                    if ((grantResults.Length > 0) && (grantResults[0] == Permission.Granted))
                    {
                        Intent galleryIntent = new Intent(Intent.ActionPick);
                        galleryIntent.SetType("image/*");
                        StartActivityForResult(galleryIntent, 8);
                    }
                    else
                    {
                        // When gallery access is denied, a long toast is shown and no pick is
                        // started.
                        Toast.MakeText(this, "برنامه اجازه دسترسی به گالری شما را ندارد", ToastLength.Long).Show();
                    }
                    break;
                case (int)NordaDor.RequestCode.CameraPermission://can open camera for recent photo
                    // A denied camera permission ends silently, and the capture is launched only
                    // on devices that report a camera.
                    if ((grantResults.Length > 0) && (grantResults[0] == Permission.Granted))
                    {
                        if (PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
                        {
                            var intent = new Intent(MediaStore.ActionImageCapture);
                            StartActivityForResult(intent, 9);
                        }
                    }
                    break;
            }
        }
        public void leftIconClicked()
        {
            // The back icon closes this screen without further saving; every change is written to
            // the database at the moment it is made.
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
