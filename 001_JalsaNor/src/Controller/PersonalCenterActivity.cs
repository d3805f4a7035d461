/*
 * Shows and edits the signed-in user's profile on one screen that runs in two modes, picked by the
 * integer extra "PersonalCenter". Mode 0 is the personal-center view (picture, name, link to
 * account settings), and mode 1 is the account-settings view (mobile number, email, country,
 * password reset, account deletion). OnCreate starts the async mobile-number read, builds the
 * toolbar, binds the views and reshapes the shared layout for the mode, while OnStart refills the
 * values from StorageHelper each time the screen becomes visible. Row clicks launch other
 * activities. The picture row goes through a dialog, runtime permission prompts and a gallery or
 * camera activity, whose results return through OnActivityResult and OnRequestPermissionsResult
 * and end with new PNG bytes on the profile model and in the image view.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using MelsaLix;
using MelsaLix.Models.DbModel;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using Xamarin.Essentials;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Orientation changes are declared as handled by the activity, so a rotation does not recreate
    /// it and rerun OnCreate.
    /// </summary>
    [Activity(Label = "PersonalCenterActivity", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class PersonalCenterActivity : BaseActivity, View.IOnClickListener, CustomToolbar.IOnToolbarClick
    {
        private ImageView ivProfileImg;
        private ImageView ivArrow1;
        private ImageView ivArrow2;
        private ImageView ivArrow3;
        private TextView tvTitle1;
        private TextView tvTitle2;
        private TextView tvTitle3;
        private TextView tvTitle4;
        private TextView tvTitle5;
        private TextView tvTitle6;
        private TextView tvValue1;
        private TextView tvValue2;
        private TextView tvValue3;
        private TextView tvValue4;
        private TextView tvValue5;
        private RelativeLayout rl1;
        private RelativeLayout rl2;
        private RelativeLayout rl3;
        private RelativeLayout rl4;
        private RelativeLayout rl5;
        private RelativeLayout rl6;
        private LinearLayout llToolbar;
        private LinearLayout llParent;
        private CustomToolbar toolbar;

        /// <summary>
        /// Screen mode from the "PersonalCenter" extra (default 0): 0 for the personal-center
        /// layout, 1 for account settings. Any other value gets no layout changes in
        /// ChangeViewByTarget and no values from Init.
        /// </summary>
        private int target;
        /// <summary>
        /// Filled asynchronously from SecureStorage, so it stays null until that read completes, or
        /// for good if the read fails. It is also sent to ValidateCodeActivity.
        /// </summary>
        private string mobile;
        /// <summary>
        /// Reloaded in Init on every OnStart and modified by the image result handlers. It is null
        /// when StorageHelper has no stored profile.
        /// </summary>
        private ProfileModel profileModel;

        /// <summary>
        /// PNG bytes of the most recently picked or captured picture, which are also assigned to
        /// profileModel.F_Image.
        /// </summary>
        private byte[] byteArray;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // This async call runs only up to its first await and then returns, before target, the
            // views or the profile exist, so its continuation checks all three before writing.
            GetSecureStorageValue();
            target = Intent.GetIntExtra("PersonalCenter", 0);
            SetContentView(Resource.Layout.PersonalCenter);
            // The toolbar must be built before FindView, which adds it to llToolbar, and
            // ChangeViewByTarget needs the views that FindView binds.
            if (target == 0)
            {
                toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, Resource.String.personalCenter);
            }
            else
            {
                toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, Resource.String.accountSetting);
            }

            FindView();
            Listener();
            ChangeViewByTarget();
        }

        /// <summary>
        /// Runs from OnStart, so edits made on screens launched from here show up when the user
        /// comes back. If no profile is stored, nothing is filled in.
        /// </summary>
        private void Init()
        {
            profileModel = StorageHelper.GetProfileInfo();

            if (profileModel != null)
            {
                switch (target)
                {
                    case (0):
                        // For example, first name "A" and last name "B" display as "A B".
                        tvValue2.Text = profileModel.F_FirstName + " " + profileModel.F_LastName;
                        if (profileModel.F_Image != null)
                        {
                            // Decodes the stored image bytes, and when none are stored the
                            // layout's own image stays.
                            ivProfileImg.SetImageBitmap(BitmapFactory.DecodeByteArray(profileModel.F_Image, 0,
                                profileModel.F_Image.Length));
                        }

                        break;
                    case (1):
                        // With no cached weather entry, the country field is left as is and
                        // LocationFinder.LocationInfo is called. Otherwise the stored country is
                        // shown, with a case-insensitive "iran" replaced by the fixed
                        // Persian-script text when the app language is "fa".
                        WeatherModel model = StorageHelper.WeatherInfo();
                        if (model == null)
                        {
                            LocationFinder.LocationInfo();
                        }
                        else if (model.F_Country.ToLower() == "iran" && StorageHelper.GetLanguage() == "fa")
                        {
                            tvValue3.Text = "ایران";
                        }
                        else
                        {
                            tvValue3.Text = model.F_Country;
                        }

                        // mobile may still be null here if the secure read has not finished; in
                        // that case GetSecureStorageValue fills tvValue1 itself when it completes.
                        tvValue1.Text = mobile;
                        tvValue2.Text = profileModel.F_Email;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads "MobileNumber" from Xamarin.Essentials SecureStorage. Because this is async void,
        /// OnCreate does not wait for it. When the read finishes after Init has run in mode 1, it
        /// writes the number straight to tvValue1; otherwise Init writes it later. Any exception,
        /// including a device without secure storage, is swallowed and leaves mobile unchanged.
        /// </summary>
        public async void GetSecureStorageValue()
        {
            try
            {
                mobile = await SecureStorage.GetAsync("MobileNumber");
                if (target == 1 && tvValue1 != null && profileModel != null)
                {
                    tvValue1.Text = mobile;
                }
            }
            catch (Exception ex)
            {
                // Possible that device doesn't support secure storage on device.
            }
        }

        /// <summary>
        /// rl5 gets no click listener, and ChangeViewByTarget hides it in both modes.
        /// </summary>
        private void Listener()
        {
            rl1.SetOnClickListener(this);
            rl2.SetOnClickListener(this);
            rl3.SetOnClickListener(this);
            rl4.SetOnClickListener(this);
            rl6.SetOnClickListener(this);
        }

        /// <summary>
        /// Expects toolbar to be assigned already, since it is added to llToolbar here.
        /// </summary>
        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);
            llParent = FindViewById<LinearLayout>(Resource.Id.llParent);
            ivProfileImg = FindViewById<ImageView>(Resource.Id.ivProfileImg);
            ivArrow1 = FindViewById<ImageView>(Resource.Id.ivArrow1);
            ivArrow2 = FindViewById<ImageView>(Resource.Id.ivArrow2);
            ivArrow3 = FindViewById<ImageView>(Resource.Id.ivArrow3);
            tvTitle1 = FindViewById<TextView>(Resource.Id.tvTitle1);
            tvTitle2 = FindViewById<TextView>(Resource.Id.tvTitle2);
            tvTitle3 = FindViewById<TextView>(Resource.Id.tvTitle3);
            tvTitle4 = FindViewById<TextView>(Resource.Id.tvTitle4);
            tvTitle5 = FindViewById<TextView>(Resource.Id.tvTitle5);
            tvTitle6 = FindViewById<TextView>(Resource.Id.tvTitle6);
            tvValue1 = FindViewById<TextView>(Resource.Id.tvValue1);
            tvValue2 = FindViewById<TextView>(Resource.Id.tvValue2);
            tvValue3 = FindViewById<TextView>(Resource.Id.tvValue3);
            tvValue4 = FindViewById<TextView>(Resource.Id.tvValue4);
            tvValue5 = FindViewById<TextView>(Resource.Id.tvValue5);
            rl1 = FindViewById<RelativeLayout>(Resource.Id.rl1);
            rl2 = FindViewById<RelativeLayout>(Resource.Id.rl2);
            rl3 = FindViewById<RelativeLayout>(Resource.Id.rl3);
            rl4 = FindViewById<RelativeLayout>(Resource.Id.rl4);
            rl5 = FindViewById<RelativeLayout>(Resource.Id.rl5);
            rl6 = FindViewById<RelativeLayout>(Resource.Id.rl6);
        }

        /// <summary>
        /// Reuses one layout for both modes by retitling rows and hiding what the mode does not
        /// use. Mode 0 keeps rows 1 to 3 and hides rows 4 to 6. Mode 1 hides the picture and row 5,
        /// and makes two arrows Invisible rather than Gone, so they still take their space in the
        /// row.
        /// </summary>
        private void ChangeViewByTarget()
        {
            switch (target)
            {
                case (0):
                    tvTitle1.SetText(Resource.String.userPicture);
                    tvTitle2.SetText(Resource.String.userName);
                    tvTitle3.SetText(Resource.String.accountSetting);
                    tvValue3.Visibility = ViewStates.Gone;
                    rl4.Visibility = ViewStates.Gone;
                    rl5.Visibility = ViewStates.Gone;
                    rl6.Visibility = ViewStates.Gone;
                    tvValue1.Visibility = ViewStates.Gone;
                    break;
                case (1):
                    tvTitle1.SetText(Resource.String.mobileNumber);
                    tvTitle2.SetText(Resource.String.myEmail);
                    tvTitle3.SetText(Resource.String.language);
                    tvTitle4.SetText(Resource.String._resetPass);
                    tvTitle6.SetText(Resource.String.deleteAccount);
                    tvValue5.SetText(Resource.String.NA);
                    ivArrow1.Visibility = ViewStates.Invisible;
                    ivArrow3.Visibility = ViewStates.Invisible;
                    ivProfileImg.Visibility = ViewStates.Gone;
                    rl5.Visibility = ViewStates.Gone;
                    break;
            }
        }
        /// <summary>
        /// What each row does depends on target, and a click on a row with no action in the current
        /// mode does nothing.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case (Resource.Id.rl1):
                    if (target == 0)
                    {
                        // The dialog's settings are handed over through DBContext.SetObjectKeeper
                        // rather than intent extras, so they are stored before DialogActivity
                        // starts. The user's choice comes back in OnActivityResult.
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel model = new DialogModel()
                            {F_DialogPosition = NordaDor.DialogPosition.bottomDialog,
                                F_ButtonType = NordaDor.ButtonType.gallery_camera_defaut_Cancel,
                                F_BottomDialogType = NordaDor.BottomDialogType.ChoosePhoto,
                                F_Content = Resources.GetString(Resource.String.uploadPic)
                            };
                        DBContext.SetObjectKeeper(model);
                        StartActivityForResult(intent, 18);

                        OverridePendingTransition(Resource.Animation.slide_up_animation, Resource.Animation.anim_stable);
                        
                    }
                    
                    break;
                case (Resource.Id.rl2):
                    Intent intent2;
                    if (target == 0)
                    {
                        // In mode 0 the name row opens ProfileSettingActivity. In mode 1 the email
                        // row opens AddRoomActivity tagged "EditEmail", passing the current email
                        // as "Name" when a profile is loaded.
                        intent2 = new Intent(this, typeof(ProfileSettingActivity));
                        StartActivity(intent2);
                    }
                    else if (target == 1)
                    {
                        intent2 = new Intent(this, typeof(AddRoomActivity));
                        intent2.PutExtra("AddRoomControllerOrigin", "EditEmail");
                        if (profileModel != null)
                        {
                            intent2.PutExtra("Name", profileModel.F_Email);
                        }

                        StartActivity(intent2);
                    }
                    break;
                case (Resource.Id.rl3):
                    if(target == 0)
                    {
                        // Opens a second instance of this activity in mode 1, stacked on top of
                        // the mode 0 instance.
                        Intent intent = new Intent(this, typeof(PersonalCenterActivity));
                        intent.PutExtra("PersonalCenter", 1);
                        StartActivity(intent);
                    }
                    break;
                case (Resource.Id.rl4):
                    if (target == 1)
                    {
                        // The password reset sends mobile, which is null if the secure read has
                        // not completed, together with an origin tag.
                        Intent intent3 = new Intent(this, typeof(ValidateCodeActivity));
                        intent3.PutExtra("Value", mobile);
                        intent3.PutExtra("origin", "PersonalCenterActivity");
                        StartActivity(intent3);
                    }
                    break;
                case (Resource.Id.rl6):

                    if (target == 1)
                    {

                        // Account deletion is offered only in mode 1, where row 6 is visible.
                        Intent intent = new Intent(this, typeof(DeactiveAccountActivity));
                        StartActivity(intent);
                    }

                    break;
            }
        }

        /// <summary>
        /// Handles three request codes: the photo-choice dialog, and the gallery and camera
        /// results, which reuse the permission request codes as activity request codes.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            switch ((NordaDor.RequestCode) requestCode)
            {
                case (NordaDor.RequestCode.GalleryPermission):
                    try
                    {
                        // Any failure, such as a cancelled pick that leaves data null, is absorbed
                        // by the empty catch and leaves the picture unchanged.
                        Android.Net.Uri uri = data.Data;
                        Bitmap bitmap = ImageHandler.GetBitmapFromUri(uri, this);

                        using (MemoryStream stream = new MemoryStream())
                        {
                            // PNG is lossless, so Android ignores the quality argument 0 and keeps
                            // the full image.
                            bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
                            byteArray = stream.ToArray();
                        }

                        Bitmap bit = BitmapFactory.DecodeByteArray(byteArray, 0, byteArray.Length);
                        // The updated model is handed back through the one-argument
                        // StorageHelper.GetProfileInfo overload.
                        profileModel.F_Image = byteArray;
                        StorageHelper.GetProfileInfo(profileModel);

                        ivProfileImg.SetImageBitmap(bitmap);
                    }
                    catch (Exception ex)
                    {
                    }

                    break;

                case (NordaDor.RequestCode.CameraPermission):
                    // Without an output URI, the capture activity returns a thumbnail bitmap in
                    // the "data" extra. A cancelled capture has no extras, so nothing changes.
                    if (data?.Extras == null)
                        break;

                    Bitmap smallBitmap =(Bitmap) data.Extras.Get("data");
                    // The thumbnail is passed through ImageHandler.DecreaseImageSize before
                    // encoding, and the bitmap it returns is the one shown and stored.
                    Bitmap bitmap1 = ImageHandler.DecreaseImageSize(smallBitmap, 24);

                    using (MemoryStream stream = new MemoryStream())
                    {
                        bitmap1.Compress(Bitmap.CompressFormat.Png, 0, stream);
                        byteArray = stream.ToArray();
                    }

                    profileModel.F_Image = byteArray;
                    StorageHelper.GetProfileInfo(profileModel);

                    ivProfileImg.SetImageBitmap(bitmap1);
                    break;

                case (NordaDor.RequestCode.PersonalCenter_choosePhoto):
                    // Acts only when the dialog returned data with resultCode -1 (Result.Ok). The
                    // "Result" string picks the gallery, the camera, or a reset to the default
                    // picture.
                    if (data != null)
                    {
                        string res = data.GetStringExtra("Result");
                        if ((int)resultCode == -1)
                        {
                            if (res == "Gallery")
                            {
                                // From API 23 the storage permission is requested at runtime, and
                                // the picker opens from OnRequestPermissionsResult once it is
                                // granted. Older versions grant it at install, so the picker opens
                                // directly.
                                if ((int)Build.VERSION.SdkInt >= 23)
                                {
                                    RequestPermissions(new string[] { Android.Manifest.Permission.ReadExternalStorage },
                                        (int)NordaDor.RequestCode.GalleryPermission);
                                }
                                else
                                {
                                    Intent intent = new Intent(Intent.ActionPick);
                                    intent.SetType("image/*");
                                    StartActivityForResult(intent, (int)NordaDor.RequestCode.GalleryPermission);
                                }
                            }
                            else if (res == "Camera_Delete")
                            {
                                // Prompts for camera permission when it is denied. Otherwise it
                                // opens the capture activity only on devices with a camera, and
                                // does nothing on others.
                                if (ActivityCompat.CheckSelfPermission(this,
                                        Android.Manifest.Permission.Camera) == Permission.Denied)
                                    ActivityCompat.RequestPermissions(this,
                                        new string[] {Android.Manifest.Permission.Camera},
                                        (int)NordaDor.RequestCode.CameraPermission);
                                else
                                {
                                    if (PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
                                    {
                                        Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
                                        StartActivityForResult(intent, (int) NordaDor.RequestCode.CameraPermission);
                                    }
                                }
                            }
                            else if (res == "Default")
                            {
                                // Clears the stored image and shows the noImage drawable in its
                                // place.
                                profileModel.F_Image = null;
                                StorageHelper.GetProfileInfo(profileModel);
                                ivProfileImg.SetImageResource(Resource.Drawable.noImage);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Continues the gallery and camera flows once the user answers the permission prompt. Only
        /// the first grant result is checked because each request asks for one permission. A
        /// refused storage permission shows a toast, while a refused camera permission does
        /// nothing.
        /// </summary>
        public override void
            OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            switch (requestCode)
            {
                case ((int) NordaDor.RequestCode.GalleryPermission):
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    {
                        Intent intent = new Intent(Intent.ActionPick);
                        intent.SetType("image/*");
                        StartActivityForResult(intent, (int) NordaDor.RequestCode.GalleryPermission);
                    }
                    else
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.pleaseConfirmPermission),
                                ToastLength.Long)
                            .Show();
                    }

                    break;

                case ((int) NordaDor.RequestCode.CameraPermission):
                    if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                    {
                        if (PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
                        {
                            Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
                            StartActivityForResult(intent, (int) NordaDor.RequestCode.CameraPermission);
                        }
                    }

                    break;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Init runs on every start, including a return from any launched activity, and
            // TypefaceUtil is applied after the values are set.
            Init();
            TypefaceUtil t = new TypefaceUtil(this);
            t.setFontTest(false, null);
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        /// <summary>
        /// The toolbar's back icon closes this screen.
        /// </summary>
        public void leftIconClicked()
        {
            Finish();
        }

        /// <summary>
        /// Required by IOnToolbarClick, and this screen takes no action for the right icons.
        /// </summary>
        public void rightIconClicked()
        {

        }

        public void rightIcon2Clicked()
        {

        }

       
    }

}
