/*
 * Shows the user's profile page: name, mobile number, picture and app version. It also has rows
 * that open the profile, home management, data management, language choice and a support call.
 * Init first reads profile data from local storage. OnStart then subscribes to APIClient's profile
 * event and requests a fresh profile, and OnStop unsubscribes. The server reply updates the name
 * on screen and writes the merged profile back through StorageHelper. The language in use is
 * captured when the view is created, and OnResume restarts from the splash screen if the stored
 * language has changed since.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.APIModel;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using Newtonsoft.Json;
using SplashScreenTest;


namespace JalsaNor.Fragments
{
    public class MeFragment : Android.Support.V4.App.Fragment, View.IOnClickListener
    {
        Activity mActivity;
        RelativeLayout rlProfile;
        RelativeLayout llHomeManagement;
        RelativeLayout llDataManagement;
        RelativeLayout llSupport;
        RelativeLayout rlParent;
        RelativeLayout rlLanguage;
        TextView tvNickName;
        TextView tvUserName;
        TextView tvVersion;
        ImageView ivImage;
        ProfileModel profile;
        /// <summary>
        /// Captured when the view is created. OnResume compares it with the current setting, and
        /// the profile handler uses it to pick the birth date format.
        /// </summary>
        public string language;
        /// <summary>
        /// Copied from HomeActivity.mobile in OnCreateView, which runs before OnStart sends it with
        /// the profile request.
        /// </summary>
        string mobile;

        public MeFragment(Activity activity)
        {
            mActivity = activity;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            mobile = HomeActivity.mobile;
            View view = inflater.Inflate(Resource.Layout.meFragment, container, false);
            language = StorageHelper.GetLanguage();
            FindView(view);
            Listener();

            Init();

            TypefaceUtil typefaceUtil = new TypefaceUtil(mActivity);
            typefaceUtil.setFontTest(true, view);
            GetVersion();
            return view;
        }

        void GetVersion()
        {
            // Reads the app's own version name, which is appended directly after the version label
            // text.
            PackageInfo pInfo = Context.PackageManager.GetPackageInfo(Context.PackageName, PackageInfoFlags.Activities);
            String version = pInfo.VersionName;

            tvVersion.Text = Resources.GetString(Resource.String.version) + version;
        }




        /// <summary>
        /// Runs for each profile reply while the fragment is started, and acts only on a success
        /// code. UI changes go through RunOnUiThread, while the profile model is changed directly.
        /// With no cached profile, a new model is built from the reply. Otherwise the cached one
        /// loaded by Init is overwritten field by field, keeping its image. Either way, the result
        /// is passed to the StorageHelper.GetProfileInfo overload that takes a model.
        /// </summary>
        private void Instance_ServerGetProfileEvent(object source, ServerSmartGetProfileResponseEvent e)
        {


            var serverMessage = e.GetInfo();

            if (serverMessage.ResponseCode == ServerMessageModel.ServerResponseCode.Success)
            {
                var _profile = e.GetProfileInfo();
                mActivity.RunOnUiThread(() =>
                {
                    tvNickName.Text = _profile.F_Name + " " + _profile.F_LastName;
                });

                if (profile == null)
                {
                    ProfileModel profileModel = new ProfileModel()
                    {
                        F_FirstName = _profile.F_Name,
                        F_LastName = _profile.F_LastName,
                        F_Email = _profile.F_Email,
                        F_cityID = _profile.F_CityID,
                    };
                    if (_profile.BirthDate != null)
                    {
                        // The birth date format follows the language: the Persian calendar for
                        // "fa", otherwise month/day/year, so 5 March 1990 becomes 03/05/1990.
                        if (language == "fa")
                        {
                            profileModel.F_BirthDate = PersianDateConverter.ToPersianDate(Convert.ToDateTime(_profile.BirthDate));
                        }
                        else
                        {
                            profileModel.F_BirthDate = _profile.BirthDate.Value.ToString("MM/dd/yyyy");
                        }
                    }
                    StorageHelper.GetProfileInfo(profileModel);
                }
                else
                {
                    // The image comes from local storage, not from the reply. When none is stored,
                    // the default profile drawable is shown.
                    var image = profile.F_Image;
                    mActivity.RunOnUiThread(() =>
                    {
                        if (image != null)
                        {
                            ivImage.SetImageBitmap(BitmapFactory.DecodeByteArray(image, 0, image.Length));
                        }
                        else
                        {
                            ivImage.SetImageResource(Resource.Drawable.mpv_profile_img);
                        }
                    });
                    if (_profile.BirthDate != null)
                    {
                        if (language == "fa")
                        {
                            profile.F_BirthDate = PersianDateConverter.ToPersianDate(_profile.BirthDate.Value);
                        }
                        else
                        {
                            profile.F_BirthDate = _profile.BirthDate.Value.ToString("MM/dd/yyyy");
                        }
                    }
                    else
                    {
                        // Unlike the new-profile branch, a missing birth date here clears the
                        // stored one.
                        profile.F_BirthDate = null;
                    }
                    profile.F_FirstName = _profile.F_Name;
                    profile.F_LastName = _profile.F_LastName;
                    profile.F_Email = _profile.F_Email;
                    profile.F_cityID = _profile.F_CityID;
                    StorageHelper.GetProfileInfo(profile);

                }
            }
        }

        /// <summary>
        /// Fills the header from storage without waiting for the server. It is called from
        /// OnCreateView and again on every OnStart, so changes made in the profile screen show when
        /// the user returns. The picture is left as it is when no image is stored.
        /// </summary>
        private void Init()
        {
            profile = StorageHelper.GetProfileInfo();
            tvUserName.Text = mobile;
            if (profile != null)
            {
                tvNickName.Text = profile.F_FirstName + " " + profile.F_LastName;
                if (profile.F_Image != null)
                {
                    ivImage.SetImageBitmap(BitmapFactory.DecodeByteArray(profile.F_Image, 0, profile.F_Image.Length));
                }
            }
        }

        private void Listener()
        {
            rlProfile.SetOnClickListener(this);
            llHomeManagement.SetOnClickListener(this);
            llDataManagement.SetOnClickListener(this);
            llSupport.SetOnClickListener(this);
            rlLanguage.SetOnClickListener(this);
        }

        private void FindView(View view)
        {
            rlProfile = view.FindViewById<RelativeLayout>(Resource.Id.rlProfile);
            // The language row is the view with id rlCategory and the home management row uses
            // rlCookHome; OnClick switches on these same ids.
            rlLanguage = view.FindViewById<RelativeLayout>(Resource.Id.rlCategory);
            llHomeManagement = view.FindViewById<RelativeLayout>(Resource.Id.rlCookHome);
            llDataManagement = view.FindViewById<RelativeLayout>(Resource.Id.rlData);
            llSupport = view.FindViewById<RelativeLayout>(Resource.Id.rlSupport);
            tvNickName = view.FindViewById<TextView>(Resource.Id.tvNickName);
            tvUserName = view.FindViewById<TextView>(Resource.Id.tvUserName);
            ivImage = view.FindViewById<ImageView>(Resource.Id.ivImage);
            tvVersion = view.FindViewById<TextView>(Resource.Id.tvVersion);
            rlParent = view.FindViewById<RelativeLayout>(Resource.Id.rlMainParent);
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.rlProfile:
                    Intent i = new Intent(mActivity, typeof(PersonalCenterActivity));
                    StartActivity(i);
                    break;
                case Resource.Id.rlCategory:
                    CreateSpinner();
                    break;
                case Resource.Id.rlCookHome:
                    Intent homeManagementIntent = new Intent(mActivity, typeof(HomeManagementController));
                    StartActivity(homeManagementIntent);
                    break;
                case Resource.Id.rlData:
                    Intent dataManagementIntent = new Intent(mActivity, typeof(DataManagementActivity));
                    StartActivity(dataManagementIntent);
                    break;
                case Resource.Id.rlSupport:
                    // From API 23, the call permission is requested first (request code 28) and
                    // the dialog opens only from OnRequestPermissionsResult. Older versions open
                    // it directly.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                    {
                        RequestPermissions(new String[] { Android.Manifest.Permission.CallPhone }, 28);
                        return;
                    }
                    else
                    {
                        // The dialog model, a centred floating dialog with call and cancel buttons
                        // showing the number, is stored with DBContext.SetObjectKeeper before
                        // DialogActivity starts, and no extras go on the intent. Request code 26
                        // is what OnActivityResult turns into a phone call.
                        Intent CallIntent = new Intent(mActivity, typeof(DialogActivity));
                        DialogModel dialogModel = new DialogModel()
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Call_Cancel,
                            F_Content = "02155500100",
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialogModel);
                        StartActivityForResult(CallIntent, 26);
                    }
                    break;
                default:
                    break;
            }
        }

        private void CreateSpinner()
        {

            // The full language list goes to SpinnerActivity as JSON under "AllLanguage"; OnResume
            // later notices whether the stored language changed.
            var languages = LanguageModel.GetAllLanguages();
            Intent i = new Intent(base.Activity, typeof(SpinnerActivity));
            i.PutExtra("AllLanguage", JsonConvert.SerializeObject(languages));
            StartActivity(i);
            // The same animation is used for both the entering and the exiting transition.
            base.Activity.OverridePendingTransition(Resource.Animation.right_to_left_go_no_animation, Resource.Animation.right_to_left_go_no_animation);
        }

        /// <summary>
        /// Request code 28 comes from the support row. Granting opens the same call dialog used on
        /// older versions, and denying shows a toast.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == 28)
            {
                // Check if user allows or denies to use required permission
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    Intent CallIntent = new Intent(mActivity, typeof(DialogActivity));
                    DialogModel dialogModel = new DialogModel()
                    {
                        F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                        F_ButtonType = NordaDor.ButtonType.Call_Cancel,
                        F_Content = "02155500100",
                        F_FloatingMode = true
                    };
                    DBContext.SetObjectKeeper(dialogModel);
                    StartActivityForResult(CallIntent, 26);
                }
                else
                {
                    Toast.MakeText(mActivity, Resources.GetString(Resource.String.noPermissionStorage), ToastLength.Long).Show();
                }
            }
        }

        public override void OnStop()
        {
            base.OnStop();
            // Pairs with the subscription in OnStart, so the handler is attached once per start
            // and does not update views of a stopped fragment.
            APIClient.Instance.ServerGetProfileEvent -= Instance_ServerGetProfileEvent;
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnStart()
        {
            base.OnStart();
            // Subscribes before sending the request, so the handler is in place when the reply
            // comes.
            APIClient.Instance.ServerGetProfileEvent += Instance_ServerGetProfileEvent;
            APIClient.Instance.GetProfileInfo(mobile);
            Init();
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only an OK result from the dialog started with code 26 places the call. ActionCall
            // dials at once instead of opening the dialer, which is why CALL_PHONE was requested.
            if (requestCode == 26 && resultCode == (int)Result.Ok)
            {
                string phoneNumber = "02155500100";
                Android.Net.Uri call = Android.Net.Uri.Parse("tel:" + phoneNumber);

                Intent callIntent = new Intent(Intent.ActionCall);
                callIntent.SetData(call);
                StartActivity(callIntent);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // If the stored language differs from the one captured at view creation, the host
            // activity is finished and UAPClient.CloudEnable is turned off. SplashActivity then
            // starts in a new task that clears the old back stack, with the extra "Login" set to
            // 0.
            if (language != StorageHelper.GetLanguage())
            {
                mActivity.Finish();
                UAPClient.CloudEnable = false;
                Intent loginIntent = new Intent(this.Activity, typeof(SplashActivity));
                loginIntent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                loginIntent.PutExtra("Login", 0);
                this.Activity.StartActivity(loginIntent);
            }

        }
    }
}
