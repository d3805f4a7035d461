/*
 * Drives one phone-number screen in three modes chosen by the "Login" int extra: 0 signs in with
 * number and password, 1 checks that a number exists before code validation, and 2 registers a
 * number. OnCreate builds the views, picks the mode, and on first use in the process renames a few
 * stored place and room rows on a background thread. A tap on the main button turns the typed text
 * into PhonenumberFinalVal and sends the mode's request from a new thread. The APIClient event for
 * that mode, subscribed only during the matching lifecycle window, then hides the loader and
 * either opens the next activity or shows tvError. Text, checkbox and key listeners keep the
 * button's enabled state and the clear icons in step with the input.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MelsaLix;
using MelsaLix.Models;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using WeatherModel = JalsaNor.Models.WeatherModel;
using JalsaNor.Objects;
using Xamarin.Essentials;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Orientation, locale and layout-direction changes are handled without recreating the
    /// activity, so target and selectedCountry survive them. The screen is fixed to portrait and
    /// the soft keyboard starts hidden.
    /// </summary>
    [Activity(Label = "LoginActivity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Locale | ConfigChanges.LayoutDirection, WindowSoftInputMode = SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginActivity : BaseActivity, ITextWatcher, CompoundButton.IOnCheckedChangeListener, View.IOnClickListener, View.IOnKeyListener, CustomToolbar.IOnToolbarClick
    {
        ImageView ivEye, ivRemovePassword, ivRemoveEmail;
        EditText etEmail, etPassword;
        Button btnLogin;
        TextView tvForgetPass, tvUserAgreement, tvFooter1, tvFooter2, tvHeader, tvError, tvCountryCode;
        CheckBox cbAgree;
        RelativeLayout rlPassword;
        /// <summary>
        /// Mode read from the "Login" extra: 0, 1 or 2, or -1 if the extra is absent. OnClick, the
        /// lifecycle subscriptions and the button-enabling rules all branch on it.
        /// </summary>
        int target;
        /// <summary>
        /// Normalized number built in OnClick and read later by the response handlers and
        /// FillSecureStorage. It must therefore still hold the value that was sent when the server
        /// reply arrives.
        /// </summary>
        string PhonenumberFinalVal = "";
        CustomLoader loader;
        LinearLayout llLoader;
        LinearLayout llToolbar;
        CustomToolbar toolbar;
        CloseKeyboard closeKeyboard;
        /// <summary>
        /// Country whose dial code prefixes the input. It is set by the delayed lookup in FindView
        /// or by the SearchActivity result, and it stays null until one of them succeeds.
        /// </summary>
        CountryModel selectedCountry;
        /// <summary>
        /// Static, so it is shared by every LoginActivity instance in the process. It is set as
        /// soon as the rename thread starts, which makes later instances skip the renames until
        /// OnDestroy clears it.
        /// </summary>
        static bool updateDbDone = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.LoginLayout);
            closeKeyboard = new CloseKeyboard(this);
            closeKeyboard.setupUI(FindViewById<ViewGroup>(Android.Resource.Id.Content).GetChildAt(0));
            // The toolbar and loader must exist before FindView, because FindView adds both into
            // their container layouts.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, 0);
            loader = new CustomLoader(this);
            FindView();

            // OnClick for ivEye tells the masked state from the unmasked one by this
            // transformation's class name. The field therefore starts masked, with the hide icon
            // state.
            etPassword.TransformationMethod = new PasswordTransformationMethod();
            TypefaceUtil typefaceUtil = new TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);

            Listener();
            // This must run after FindView, because it hides views that FindView looks up. It also
            // sets target, which OnStart and OnResume read next.
            ChangeViewByTarget();
            if (!updateDbDone)
            {
                ChangeDbDataWithLocale();
            }
            
        }

        /// <summary>
        /// Overwrites the names of places 12, 13 and 14 and rooms 1 to 4 with fixed strings that
        /// start with "__". Rooms 3 and 4 both receive "__livingroom". Each row is fetched afresh
        /// from the full list, and a missing ID is skipped without error.
        /// </summary>
        void ChangeDbDataWithLocale()
        {
            new Java.Lang.Thread(() =>
            {
                // The flag is set before any database work, so a second instance created while the
                // thread runs does not start another pass.
                updateDbDone = true;
                var place12 = DB_Place.GetAllPlaces().Where(x => x.F_ID == 12).FirstOrDefault();
                if (place12 != null)
                {
                    place12.F_Name = "__home";
                    DB_Place.UpdatePlace(place12);
                }
                var place13 = DB_Place.GetAllPlaces().Where(x => x.F_ID == 13).FirstOrDefault();
                if (place13 != null)
                {
                    place13.F_Name = "__villa";
                    DB_Place.UpdatePlace(place13);
                }
                var place14 = DB_Place.GetAllPlaces().Where(x => x.F_ID == 14).FirstOrDefault();
                if (place14 != null)
                {
                    place14.F_Name = "__company";
                    DB_Place.UpdatePlace(place14);
                }
                var room1 = DB_Room.GetAllRooms().Where(x => x.F_ID == 1).FirstOrDefault();
                if (room1 != null)
                {
                    room1.F_Name = "__hall";
                    DB_Room.UpdateRoom(room1);
                }
                var room2 = DB_Room.GetAllRooms().Where(x => x.F_ID == 2).FirstOrDefault();
                if (room2 != null)
                {
                    room2.F_Name = "__kidsroom";
                    DB_Room.UpdateRoom(room2);
                }
                var room3 = DB_Room.GetAllRooms().Where(x => x.F_ID == 3).FirstOrDefault();
                if (room3 != null)
                {
                    room3.F_Name = "__livingroom";
                    DB_Room.UpdateRoom(room3);
                }
                var room4 = DB_Room.GetAllRooms().Where(x => x.F_ID == 4).FirstOrDefault();
                if (room4 != null)
                {
                    room4.F_Name = "__livingroom";
                    DB_Room.UpdateRoom(room4);
                }
                
            }).Start();
            
        }

        /// <summary>
        /// Calls LocationFinder.LocationInfo; it is used only after a successful sign-in.
        /// </summary>
        void GetLocationInfo()
        {
            LocationFinder.LocationInfo();
        }

        /// <summary>
        /// Handles the sign-up reply, subscribed only in mode 2. Success opens ValidateCodeActivity
        /// with "EmailOrMobile" set to "Mobile" and the normalized number. An existing user gets a
        /// yes/no dialog, and a failure shows ERR_Failed. Any other response code only hides the
        /// loader.
        /// </summary>
        void SignUp_ServerSignUpResponseEvent(object source, ServerResponseEvent e)
        {
            RunOnUiThread(() =>
            {
                loader.HideLoaderOrError();
            });
            ServerMessageModel serverMessageModel = e.GetInfo();
            switch (serverMessageModel.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Succeed:
                    // PhonenumberFinalVal is the value computed in OnClick before the request was
                    // sent. For example, "+989121234567" arrives here as "09121234567".
                    Intent intent = new Intent(this, typeof(ValidateCodeActivity));
                    intent.PutExtra("EmailOrMobile", "Mobile");
                    intent.PutExtra("Value", PhonenumberFinalVal);
                    StartActivity(intent);
                    break;
                case ServerMessageModel.ServerResponseCode.UserExist:
                    Intent dialogActivity = new Intent(this, typeof(DialogActivity));
                    // The dialog's settings are stored with DBContext.SetObjectKeeper just before
                    // DialogActivity starts. Request code 25 routes its OK result to
                    // OnActivityResult, which then reopens this screen in mode 0.
                    DBContext.SetObjectKeeper(new DialogModel
                    {
                        F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                        F_ButtonType = NordaDor.ButtonType.Yes_No,
                        F_Content = Resources.GetString(Resource.String.ERR_UserExist),
                        F_FloatingMode = true
                    });
                    StartActivityForResult(dialogActivity, 25);
                    break;
                case ServerMessageModel.ServerResponseCode.Failed:
                    RunOnUiThread(() =>
                    {
                        tvError.Visibility = ViewStates.Visible;
                        tvError.Text = Resources.GetString(Resource.String.ERR_Failed);
                    });
                    break;
            }
            // Re-registers this activity as the button's click listener after every handled reply,
            // whatever the response code.
            btnLogin.SetOnClickListener(this);
        }

        /// <summary>
        /// Handles the sign-in reply, subscribed only between OnResume and OnPause in mode 0. On
        /// success it stores credentials and opens HomeActivity. UserNotFound and Failed each show
        /// their own message in tvError.
        /// </summary>
        void SignIn_ServerSignInResponseEvent(object source, ServerResponseEvent e)
        {
            RunOnUiThread(() =>
            {
                loader.HideLoaderOrError();
            });
            ServerMessageModel serverMessageModel = e.GetInfo();
            switch (serverMessageModel.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Succeed:
                    // The location lookup and the credential writes are both started before
                    // HomeActivity is launched.
                    GetLocationInfo();
                    FillSecureStorage();
                    Intent intent = new Intent(this, typeof(HomeActivity));
                    // ClearTask with NewTask empties the back stack, so Back from HomeActivity
                    // does not return to this screen.
                    intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    StartActivity(intent);
                    break;
                case ServerMessageModel.ServerResponseCode.UserNotFound:
                    RunOnUiThread(() =>
                    {
                        tvError.Visibility = ViewStates.Visible;
                        tvError.Text = Resources.GetString(Resource.String.ERR_UserNotFound);
                    });
                    break;
                case ServerMessageModel.ServerResponseCode.Failed:
                    RunOnUiThread(() =>
                    {
                        tvError.Visibility = ViewStates.Visible;
                        tvError.Text = Resources.GetString(Resource.String.ERR_Failed);
                    });
                    break;
            }
            btnLogin.SetOnClickListener(this);
        }

        /// <summary>
        /// Handles the user-exists reply in mode 1. Success opens ValidateCodeActivity with only
        /// "Value" and no "EmailOrMobile" extra, which is how it differs from the sign-up route.
        /// UserNotFound shows ERR_UserNotFound2 rather than the sign-in message.
        /// </summary>
        void ForgetPassword_ServerCheckUserExistEvent(object source, ServerResponseEvent e)
        {
            RunOnUiThread(() =>
            {
                loader.HideLoaderOrError();
            });
            ServerMessageModel serverMessageModel = e.GetInfo();
            switch (serverMessageModel.ResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Succeed:
                    Intent intent = new Intent(this, typeof(ValidateCodeActivity));
                    intent.PutExtra("Value", PhonenumberFinalVal);
                    StartActivity(intent);
                    break;
                case ServerMessageModel.ServerResponseCode.UserNotFound:
                    RunOnUiThread(() =>
                    {
                        tvError.Visibility = ViewStates.Visible;
                        tvError.SetText(Resource.String.ERR_UserNotFound2);
                    });

                    break;
                case ServerMessageModel.ServerResponseCode.Failed:
                    RunOnUiThread(() =>
                    {
                        tvError.Visibility = ViewStates.Visible;
                        tvError.SetText(Resource.String.ERR_Failed);
                    });

                    break;
            }
            btnLogin.SetOnClickListener(this);
        }

        /// <summary>
        /// Saves the normalized number, not the raw field text, together with the trimmed password
        /// that was sent. The SetAsync tasks are not awaited here.
        /// </summary>
        void FillSecureStorage()
        {
            SecureStorage.SetAsync("MobileNumber", PhonenumberFinalVal);
            SecureStorage.SetAsync("Password", etPassword.Text.Trim());
        }

        /// <summary>
        /// Mode 0 keeps every view and only sets the titles. Modes 1 and 2 hide the password row,
        /// the agreement, the checkbox, the footers and the forgot-password link. For -1 nothing
        /// changes, and the button then does nothing in OnClick.
        /// </summary>
        void ChangeViewByTarget()
        {
            target = Intent.GetIntExtra("Login", -1);
            switch (target)
            {
                case 0:
                    tvHeader.Text = Resources.GetString(Resource.String.text_Login);
                    btnLogin.Text = Resources.GetString(Resource.String.text_Login);
                    break;
                // Hiding rlPassword here is what sends AfterTextChanged and OnCheckedChanged into
                // their number-only branches.
                case 1:
                    tvHeader.Text = Resources.GetString(Resource.String.text_ForgetPass);
                    btnLogin.Text = Resources.GetString(Resource.String.text_Next);
                    tvUserAgreement.Visibility = ViewStates.Gone;
                    tvFooter1.Visibility = ViewStates.Gone;
                    tvFooter2.Visibility = ViewStates.Gone;
                    cbAgree.Visibility = ViewStates.Gone;
                    rlPassword.Visibility = ViewStates.Gone;
                    tvForgetPass.Visibility = ViewStates.Gone;
                    break;
                case 2:
                    tvHeader.Text = Resources.GetString(Resource.String.text_SignUp);
                    btnLogin.Text = Resources.GetString(Resource.String.text_SignUp);
                    tvUserAgreement.Visibility = ViewStates.Gone;
                    tvFooter1.Visibility = ViewStates.Gone;
                    tvFooter2.Visibility = ViewStates.Gone;
                    cbAgree.Visibility = ViewStates.Gone;
                    rlPassword.Visibility = ViewStates.Gone;
                    tvForgetPass.Visibility = ViewStates.Gone;
                    break;
            }
        }

        /// <summary>
        /// Both EditTexts share this activity as their text watcher, so AfterTextChanged runs for
        /// edits in either field.
        /// </summary>
        void Listener()
        {
            btnLogin.SetOnClickListener(this);
            tvForgetPass.SetOnClickListener(this);
            tvUserAgreement.SetOnClickListener(this);
            ivEye.SetOnClickListener(this);
            ivRemoveEmail.SetOnClickListener(this);
            ivRemovePassword.SetOnClickListener(this);
            cbAgree.SetOnCheckedChangeListener(this);
            etEmail.AddTextChangedListener(this);
            etPassword.AddTextChangedListener(this);
            etPassword.SetOnKeyListener(this);
            tvCountryCode.SetOnClickListener(this);
        }

        /// <summary>
        /// Looks up every view and attaches the toolbar and loader. It then starts the country
        /// lookup thread below, whose result may arrive after the user has started typing.
        /// </summary>
        void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);
            etEmail = FindViewById<EditText>(Resource.Id.etEmail);
            etPassword = FindViewById<EditText>(Resource.Id.etPassword);
            btnLogin = FindViewById<Button>(Resource.Id.btnLogin);
            tvForgetPass = FindViewById<TextView>(Resource.Id.tvForgetPass);
            tvHeader = FindViewById<TextView>(Resource.Id.tvHeader);
            tvFooter1 = FindViewById<TextView>(Resource.Id.tvFooter1);
            tvFooter2 = FindViewById<TextView>(Resource.Id.tvFooter2);
            tvCountryCode = FindViewById<TextView>(Resource.Id.tvCountryCode);
            cbAgree = FindViewById<CheckBox>(Resource.Id.cbAgree);
            tvUserAgreement = FindViewById<TextView>(Resource.Id.tvUserAgreement);
            ivEye = FindViewById<ImageView>(Resource.Id.ivEye);
            ivRemoveEmail = FindViewById<ImageView>(Resource.Id.ivRemoveEmail);
            ivRemovePassword = FindViewById<ImageView>(Resource.Id.ivRemovePassword);
            rlPassword = FindViewById<RelativeLayout>(Resource.Id.rlPassword);
            tvError = FindViewById<TextView>(Resource.Id.tvError);
            llLoader = FindViewById<LinearLayout>(Resource.Id.loader);
            // The loader is placed before the lookup thread starts, because the thread shows and
            // hides it.
            llLoader.AddView(loader);

            // Fills the dial code from stored weather info after a fixed one-second pause. The
            // view updates are posted back to the UI thread; if no weather info is stored yet or
            // no country matches the stored code, the field stays empty and selectedCountry stays
            // null.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                RunOnUiThread(() =>
                {
                    loader.ShowLoader();
                });
                WeatherModel info = StorageHelper.WeatherInfo(null);
                System.Threading.Thread.Sleep(1000);
                // SingleOrDefault returns null when no code matches and throws if more than one
                // country shares the stored code.
                var country = LocationFinder.CountryList().Where(x => x.code == info?.F_CountryCode).SingleOrDefault();
                if (country != null)
                {
                    RunOnUiThread(() =>
                    {
                        tvCountryCode.Text = country.flag;
                        selectedCountry = country;
                        // The dial code replaces whatever is in the field, which fires
                        // AfterTextChanged and hides any visible error.
                        etEmail.Text = country.dial_code;
                    });
                }

                RunOnUiThread(() =>
                {
                    loader.HideLoaderOrError();
                });
            });
            thread.Start();
        }

        /// <summary>
        /// Single click handler for all tappable views, dispatched by view ID.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.tvCountryCode:
                    Intent intentSearch = new Intent(this, typeof(SearchActivity));
                    intentSearch.PutExtra("Type", "Country");
                    // Request code 55 is matched in OnActivityResult, which reads the chosen
                    // country code from "extra1".
                    StartActivityForResult(intentSearch, 55);
                    break;
                case Resource.Id.btnLogin:
                    switch (target)
                    {
                        // Sign-in. The loader is shown first, and every rejection path below hides
                        // it again and disables the button.
                        case 0:
                            loader.ShowLoader();
                            // With a "+98" dial code, the number is accepted in three shapes, all
                            // normalized to an 11-digit local form. "+989121234567" (13 chars)
                            // becomes "0" + "9121234567". "+9809121234567" (14 chars) drops "+98".
                            // "09121234567" (11 chars) is kept as is.
                            if (selectedCountry?.dial_code == "+98")
                            {
                                if (etEmail.Text.StartsWith("+989") && etEmail.Text.Length == 13)
                                {
                                    PhonenumberFinalVal = "0" + etEmail.Text.Substring(3);
                                }
                                else if (etEmail.Text.StartsWith("+9809") && etEmail.Text.Length == 14)
                                {
                                    PhonenumberFinalVal = etEmail.Text.Substring(3);
                                }
                                else if (etEmail.Text.StartsWith("09") && etEmail.Text.Length == 11)
                                {
                                    PhonenumberFinalVal = etEmail.Text;
                                }
                                else
                                {
                                    loader.HideLoaderOrError();
                                    btnLogin.Enabled = false;
                                    // This break leaves the inner target switch, so no request
                                    // thread is started for a rejected number.
                                    break;
                                }
                            }
                            else if (selectedCountry != null && etEmail.Text.StartsWith(selectedCountry.dial_code) && etEmail.Text != "+111111111111")
                            {
                                // For other countries the plus is replaced by "00". For example,
                                // "+441234567890" becomes "00441234567890". Replace acts on every
                                // "+" in the text.
                                PhonenumberFinalVal = etEmail.Text.Replace("+", "00");
                            }
                            else if (etEmail.Text == "11111111111" || etEmail.Text == "+111111111111")
                            {
                                // Both forms of this literal number map to "11111111111", and the
                                // check runs before the generic reject. The branch above excludes
                                // the plus form even if selectedCountry has a matching prefix.
                                PhonenumberFinalVal = "11111111111";
                            }
                            else
                            {
                                loader.HideLoaderOrError();
                                btnLogin.Enabled = false;
                                break;
                            }
                            // The request is sent off the UI thread. Its reply arrives only
                            // through ServerSignInResponseEvent, and that event is subscribed only
                            // while the activity is resumed.
                            System.Threading.Thread thread = new System.Threading.Thread(() =>
                            {
                                APIClient.Instance.SignInRequest(PhonenumberFinalVal, etPassword.Text.Trim());
                            });
                            thread.Start();
                            break;
                        case 1:
                            // Number check for mode 1. Input shorter than 11 chars after trimming
                            // shows ERR_WrongEmail without showing the loader. Otherwise the same
                            // normalization as sign-in applies, but selectedCountry is read
                            // without a null check.
                            if (etEmail.Text.Trim().Length >= 11)
                            {
                                loader.ShowLoader();
                                if (selectedCountry.dial_code == "+98")
                                {
                                    if (etEmail.Text.StartsWith("+989") && etEmail.Text.Length == 13)
                                    {
                                        PhonenumberFinalVal = "0" + etEmail.Text.Substring(3);
                                    }
                                    else if (etEmail.Text.StartsWith("+9809") && etEmail.Text.Length == 14)
                                    {
                                        PhonenumberFinalVal = etEmail.Text.Substring(3);
                                    }
                                    else if (etEmail.Text.StartsWith("09") && etEmail.Text.Length == 11)
                                    {
                                        PhonenumberFinalVal = etEmail.Text;
                                    }
                                    else
                                    {
                                        loader.HideLoaderOrError();
                                        btnLogin.Enabled = false;
                                        break;
                                    }
                                }
                                else if (etEmail.Text.StartsWith(selectedCountry.dial_code) && etEmail.Text != "+111111111111")
                                {
                                    PhonenumberFinalVal = etEmail.Text.Replace("+", "00");
                                }
                                else if (etEmail.Text == "11111111111" || etEmail.Text == "+111111111111")
                                {
                                    PhonenumberFinalVal = "11111111111";
                                }
                                else
                                {
                                    loader.HideLoaderOrError();
                                    btnLogin.Enabled = false;
                                    break;
                                }
                                // The reply comes back through ServerCheckUserExistEvent to
                                // ForgetPassword_ServerCheckUserExistEvent.
                                System.Threading.Thread thread2 = new System.Threading.Thread(() =>
                                {
                                    APIClient.Instance.CheckUserExistRequest(PhonenumberFinalVal);
                                });
                                thread2.Start();
                            }
                            else
                            {
                                tvError.Visibility = ViewStates.Visible;
                                tvError.SetText(Resource.String.ERR_WrongEmail);
                            }
                            break;
                        case 2:
                            // Sign-up follows the same length check and normalization as mode 1,
                            // differing only in the request it sends.
                            if (etEmail.Text.Trim().Length >= 11)
                            {
                                loader.ShowLoader();
                                if (selectedCountry.dial_code == "+98")
                                {
                                    if (etEmail.Text.StartsWith("+989") && etEmail.Text.Length == 13)
                                    {
                                        PhonenumberFinalVal = "0" + etEmail.Text.Substring(3);
                                    }
                                    else if (etEmail.Text.StartsWith("+9809") && etEmail.Text.Length == 14)
                                    {
                                        PhonenumberFinalVal = etEmail.Text.Substring(3);
                                    }
                                    else if (etEmail.Text.StartsWith("09") && etEmail.Text.Length == 11)
                                    {
                                        PhonenumberFinalVal = etEmail.Text;
                                    }
                                    else
                                    {
                                        loader.HideLoaderOrError();
                                        btnLogin.Enabled = false;
                                        break;
                                    }
                                }
                                else if (etEmail.Text.StartsWith(selectedCountry.dial_code) && etEmail.Text != "+111111111111")
                                {
                                    PhonenumberFinalVal = etEmail.Text.Replace("+", "00");
                                }
                                else if (etEmail.Text == "11111111111" || etEmail.Text == "+111111111111")
                                {
                                    PhonenumberFinalVal = "11111111111";
                                }
                                else
                                {
                                    loader.HideLoaderOrError();
                                    btnLogin.Enabled = false;
                                    break;
                                }
                                // Only the normalized number is sent. The reply is handled by
                                // SignUp_ServerSignUpResponseEvent.
                                System.Threading.Thread thread3 = new System.Threading.Thread(() =>
                                {
                                    APIClient.Instance.SignUpRequest(PhonenumberFinalVal);
                                });
                                thread3.Start();
                            }
                            else
                            {
                                tvError.Visibility = ViewStates.Visible;
                                tvError.SetText(Resource.String.ERR_WrongEmail);
                            }
                            break;
                    }

                    break;
                case Resource.Id.tvForgetPass:
                    // Opens a new LoginActivity in mode 1 on top of this one, rather than
                    // switching the current screen's mode.
                    Intent intentPass = new Intent(this, typeof(LoginActivity));
                    intentPass.PutExtra("Login", 1);
                    StartActivity(intentPass);
                    break;
                case Resource.Id.tvUserAgreement:
                    Intent intent = new Intent(this, typeof(PrivacyPolicyActivity));
                    intent.PutExtra("WebView", "privacyPolicy");
                    StartActivity(intent);
                    break;
                case Resource.Id.ivEye:
                    // The check relies on the Java object's string form containing its class name.
                    // Any transformation that is not the password one is treated as unmasked.
                    if (etPassword.TransformationMethod.ToString().Contains("PasswordTransformationMethod"))
                    {
                        ivEye.SetImageResource(Resource.Drawable.icon_password_show);
                        etPassword.TransformationMethod = new SingleLineTransformationMethod();
                    }
                    else
                    {
                        ivEye.SetImageResource(Resource.Drawable.icon_password_hide);
                        etPassword.TransformationMethod = new PasswordTransformationMethod();
                    }
                    // Moves the cursor to the end, because replacing the transformation would
                    // otherwise leave it at the start.
                    etPassword.SetSelection(etPassword.Text.Length);
                    break;
                case Resource.Id.ivRemovePassword:
                    tvError.Visibility = ViewStates.Invisible;
                    etPassword.Text = "";
                    break;
                case Resource.Id.ivRemoveEmail:
                    tvError.Visibility = ViewStates.Invisible;
                    etEmail.Text = "";
                    // The cached normalized number is cleared along with the field, so no stale
                    // value survives into a later request.
                    PhonenumberFinalVal = "";
                    break;
            }
        }

        /// <summary>
        /// Recomputes the button state when the agreement box changes. With the password row
        /// hidden, checked plus at least 11 chars of number is enough. Otherwise the password must
        /// also be at least 6 chars after trimming. For example, "09121234567" with "abc123"
        /// enables it.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            if (rlPassword.Visibility == ViewStates.Gone)
            {
                if (isChecked && etEmail.Text.Trim().Length >= 11)
                {
                    btnLogin.Enabled = true;
                }
                else
                {
                    btnLogin.Enabled = false;
                }
            }
            else
            {
                // Both emptiness checks run on the trimmed password, so the effective rule is the
                // length of 6 or more.
                if (isChecked && !string.IsNullOrEmpty(etPassword.Text.Trim()) && !string.IsNullOrWhiteSpace(etPassword.Text.Trim()) && etEmail.Text.Trim().Length >= 11 && etPassword.Text.Trim().Length >= 6)
                {
                    btnLogin.Enabled = true;
                }
                else
                {
                    btnLogin.Enabled = false;
                }
            }
        }
        /// <summary>
        /// Runs after edits to either field. It updates the button state and the clear and eye
        /// icons, and hides tvError on any change.
        /// </summary>
        public void AfterTextChanged(IEditable s)
        {
            if (rlPassword.Visibility == ViewStates.Gone)
            {
                // In modes 1 and 2 the agreement is hidden, so only the trimmed length of 11 or
                // more counts. The other arm requires the checkbox too, matching OnCheckedChanged.
                if (tvUserAgreement.Visibility == ViewStates.Gone)
                {
                    if (etEmail.Text.Trim().Length >= 11)
                    {
                        btnLogin.Enabled = true;
                    }
                    else
                    {
                        btnLogin.Enabled = false;
                    }
                }
                else
                {
                    if (cbAgree.Checked && etEmail.Text.Trim().Length >= 11)
                    {
                        btnLogin.Enabled = true;
                    }
                    else
                    {
                        btnLogin.Enabled = false;
                    }
                }

                if (!string.IsNullOrEmpty(etEmail.Text.Trim()) && !string.IsNullOrWhiteSpace(etEmail.Text.Trim()))
                {
                    ivRemoveEmail.Visibility = ViewStates.Visible;
                }
                else
                {
                    ivRemoveEmail.Visibility = ViewStates.Invisible;
                }
                // Moves the number cursor to the end on every edit, including edits made in the
                // password field and programmatic fills of the dial code.
                etEmail.SetSelection(etEmail.Text.Length);
            }
            else
            {
                if (cbAgree.Checked && !string.IsNullOrEmpty(etPassword.Text.Trim()) && !string.IsNullOrWhiteSpace(etPassword.Text.Trim()) && etEmail.Text.Trim().Length >= 11 && etPassword.Text.Trim().Length >= 6)
                {
                    btnLogin.Enabled = true;
                }
                else
                {
                    btnLogin.Enabled = false;
                }

                if (!string.IsNullOrEmpty(etEmail.Text.Trim()) && !string.IsNullOrWhiteSpace(etEmail.Text.Trim()))
                {
                    ivRemoveEmail.Visibility = ViewStates.Visible;
                }
                else
                {
                    ivRemoveEmail.Visibility = ViewStates.Invisible;
                }
                etEmail.SetSelection(etEmail.Text.Length);
                // The eye and clear-password icons appear only while the password has non-blank
                // content.
                if (!string.IsNullOrEmpty(etPassword.Text.Trim()) && !string.IsNullOrWhiteSpace(etPassword.Text.Trim()))
                {
                    ivRemovePassword.Visibility = ViewStates.Visible;
                    ivEye.Visibility = ViewStates.Visible;
                }
                else
                {
                    ivRemovePassword.Visibility = ViewStates.Invisible;
                    ivEye.Visibility = ViewStates.Invisible;
                }
            }

            // Any edit clears a shown error, so a message stays visible only until the next
            // change.
            if (tvError.Visibility == ViewStates.Visible)
            {
                tvError.Visibility = ViewStates.Invisible;
            }
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after) { }
        public void OnTextChanged(ICharSequence s, int start, int before, int count) { }
        /// <summary>
        /// Pressing Delete in the password field while an error is showing wipes the whole password
        /// instead of one character. The error is hidden at the same time.
        /// </summary>
        public bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (tvError.Visibility == ViewStates.Visible && keyCode == Keycode.Del)
            {
                etPassword.Text = "";
                tvError.Visibility = ViewStates.Invisible;
            }
            // Returning false lets the key event continue to the EditText, so normal key handling
            // still happens.
            return false;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // target is read in OnCreate, which runs before OnStart, so the handler matching the
            // mode is subscribed here. Sign-in subscribes in OnResume and unsubscribes in OnPause,
            // the other modes unsubscribe in OnStop; each must stay paired with its subscription or
            // replies are handled twice.
            switch (target)
            {
                case 1:
                    APIClient.Instance.ServerCheckUserExistEvent += ForgetPassword_ServerCheckUserExistEvent;
                    break;
                case 2:
                    APIClient.Instance.ServerSignUpResponseEvent += SignUp_ServerSignUpResponseEvent;
                    break;
            }
        }

        /// <summary>
        /// Sign-in replies are handled only while resumed. A reply that arrives while another
        /// activity covers this one is not handled here.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            switch (target)
            {
                case 0:
                    APIClient.Instance.ServerSignInResponseEvent += SignIn_ServerSignInResponseEvent;
                    break;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            switch (target)
            {
                case 0:
                    APIClient.Instance.ServerSignInResponseEvent -= SignIn_ServerSignInResponseEvent;
                    break;
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            switch (target)
            {
                case 1:
                    APIClient.Instance.ServerCheckUserExistEvent -= ForgetPassword_ServerCheckUserExistEvent;
                    break;
                case 2:
                    APIClient.Instance.ServerSignUpResponseEvent -= SignUp_ServerSignUpResponseEvent;
                    break;
            }
        }
        /// <summary>
        /// Clearing the static flag lets the next LoginActivity run the database renames again.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            updateDbDone = false;
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Request 25 is the user-exists dialog started from the sign-up handler. OK opens a
            // fresh LoginActivity in mode 0, and this instance stays on the stack.
            if (requestCode == 25 && resultCode == Result.Ok)
            {
                Intent intent = new Intent(this, typeof(LoginActivity));
                intent.PutExtra("Login", 0);
                StartActivity(intent);
            }
            // Request 55 is the country search. The returned code in "extra1" is looked up again
            // in the country list, and the field is reset to the new dial code.
            if (resultCode == Result.Ok && requestCode == 55 && data != null)
            {
                var valueGot = data.Extras.GetString("extra1");
                // SingleOrDefault yields null when no country has the returned code and throws
                // when several share it.
                var country = LocationFinder.CountryList().Where(x => x.code == valueGot).SingleOrDefault();
                etEmail.Text = country.dial_code;
                tvCountryCode.Text = country.flag;
                selectedCountry = country;
            }
        }

        /// <summary>
        /// The toolbar's back icon simply finishes this screen.
        /// </summary>
        public void leftIconClicked()
        {
            this.Finish();
        }

        /// <summary>
        /// The toolbar's right-hand icons have no action on this screen.
        /// </summary>
        public void rightIconClicked()
        {
        }

        public void rightIcon2Clicked()
        {
        }
    }


}
