/*
 * Lets the user enter a new password twice and submits it for the mobile number passed in the
 * launching Intent. Text changes in either field re-check both fields. The submit button is
 * enabled only while both fields hold at least six trimmed characters, and each field's clear icon
 * is shown only while it is non-empty. After a successful response the user goes back to
 * PersonalCenterActivity or to LoginActivity, depending on the "Origin" extra. The response
 * handler is attached in OnStart and detached in OnStop, so it is only live while the screen is
 * visible.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.APIModel;
namespace JalsaNor.Controller {
    [Activity(Label = "PasswordActivity", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustNothing, ScreenOrientation = ScreenOrientation.Portrait)]
    public class PasswordActivity : BaseActivity,ITextWatcher, View.IOnClickListener, CustomToolbar.IOnToolbarClick {

        LinearLayout llToolbar, llRemovePassword,llRemoveRepass;
        EditText etPass, etRepass;
        TextView tvError;
        Button btnSetPass;
        /// <summary>
        /// mobile is the account the password is set for; origin selects where a successful change
        /// returns to.
        /// </summary>
        string mobile, origin;
        CustomToolbar toolbar;
        CloseKeyboard closeKeyboard;
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_password);
            closeKeyboard = new CloseKeyboard(this);
            closeKeyboard.setupUI(FindViewById<LinearLayout>(Resource.Id.content_container));
            mobile = Intent.GetStringExtra("MobileNumber");
            origin = Intent.GetStringExtra("Origin");
            // The toolbar must be created before FindView, which adds it to its container.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, 0);
            FindView();
            Listener();
            TypefaceUtil typefaceUtil = new TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);
        }

        /// <summary>
        /// Only a Valid response navigates away. Invalid sets the error text, and ERROR does
        /// nothing.
        /// </summary>
        private void Instance_ServerSetPasswordResponseEvent(object source, ServerResponseEvent e) {
            ServerMessageModel serverMessageModel = e.GetInfo();
            ServerMessageModel.ServerResponseCode serverResponseCode = serverMessageModel.ResponseCode;
            switch(serverResponseCode)
            {
                case ServerMessageModel.ServerResponseCode.Valid:
                    // Exact string match on the origin extra. Any other value, including a missing
                    // extra, takes the login branch.
                    if(origin=="PersonalCenterActivity")
                    {
                        Intent it = new Intent(this, typeof(PersonalCenterActivity));
                        // ClearTop returns to an existing PersonalCenterActivity in the back stack
                        // instead of stacking a new copy; the extra tells it which action
                        // finished.
                        it.AddFlags(ActivityFlags.ClearTop);
                        it.PutExtra("PersonalCenter", (int)NordaDor.PersonalCenter.ChangePassword);
                        StartActivity(it);
                        // The stored password is refreshed only on this path; the login path
                        // stores nothing. The task returned by SetAsync is not awaited.
                        Xamarin.Essentials.SecureStorage.SetAsync("Password", etPass.Text.Trim());
                    }
                    else
                    {
                        Intent it = new Intent(this, typeof(LoginActivity));
                        it.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                        it.PutExtra("Login", (int)NordaDor.Login.ChangePassword);
                        StartActivity(it);
                    }
                    break;
                case ServerMessageModel.ServerResponseCode.Invalid:
                    tvError.Text = Resources.GetString(Resource.String.set_password_error);
                    break;
                case ServerMessageModel.ServerResponseCode.ERROR:
                    break;
            }
        }

        void Listener() {
            llRemovePassword.SetOnClickListener(this);
            llRemoveRepass.SetOnClickListener(this);
            btnSetPass.SetOnClickListener(this);
            etPass.AddTextChangedListener(this);
            etRepass.AddTextChangedListener(this);
        }

        /// <summary>
        /// Ignores which field changed and re-reads both, so one method serves both watchers. For
        /// example, "abc123" and "abc12" keep the button disabled, because the second field has
        /// only 5 characters. A field holding only spaces counts as empty for both the length check
        /// and its clear icon.
        /// </summary>
        public void AfterTextChanged(IEditable s) {
            if(etPass.Text.Trim().Length>=6 && etRepass.Text.Trim().Length>=6)
            {
                btnSetPass.Enabled = true;
            }
            else
            {
                btnSetPass.Enabled = false;
            }
            // Any edit hides a previous mismatch message.
            if(tvError.Visibility==ViewStates.Visible)
            {
                tvError.Visibility = ViewStates.Invisible;
            }
            if(etPass.Text.Trim()!="")
            {
                llRemovePassword.Visibility = ViewStates.Visible;
            }
            else
            {
                llRemovePassword.Visibility = ViewStates.Invisible;
            }
            if (etRepass.Text.Trim() != "")
            {
                llRemoveRepass.Visibility = ViewStates.Visible;
            }
            else
            {
                llRemoveRepass.Visibility = ViewStates.Invisible;
            }

        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after) { }

        public void OnClick(View v) {
            switch (v.Id) {
                case Resource.Id.btn_setPassword: 
                    // Fields are compared after trimming, so "secret1 " and "secret1" match, and
                    // the trimmed text is what is sent.
                    if(etPass.Text.Trim().Equals(etRepass.Text.Trim()))
                    {
                        APIClient.Instance.SetPasswordRequest(mobile, etPass.Text.Trim());
                    }
                    else
                    {
                        tvError.Visibility = ViewStates.Visible;
                        tvError.SetText(Resource.String.password_error_match);
                    }
                    break;
                case Resource.Id.ll_remove_password://clear pass
                    // Setting the text fires AfterTextChanged, which hides this icon and disables
                    // the submit button.
                    etPass.Text = "";
                    break;
                case Resource.Id.ll_remove_repass://clear repass
                    etRepass.Text = "";
                    break;
            }
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count) { }

        void FindView() {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_toolbar_container);
            llToolbar.AddView(toolbar);
            etPass = FindViewById<EditText>(Resource.Id.et_password);
            etRepass = FindViewById<EditText>(Resource.Id.et_repassword);
            tvError = FindViewById<TextView>(Resource.Id.tv_error);
            btnSetPass = FindViewById<Button>(Resource.Id.btn_setPassword);
            llRemovePassword = FindViewById<LinearLayout>(Resource.Id.ll_remove_password);
            llRemoveRepass = FindViewById<LinearLayout>(Resource.Id.ll_remove_repass);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Attached here rather than in OnCreate, so a response that arrives after OnStop is
            // not handled.
            APIClient.Instance.ServerSetPasswordResponseEvent += Instance_ServerSetPasswordResponseEvent;
        }   

        protected override void OnStop()
        {
            base.OnStop();
            APIClient.Instance.ServerSetPasswordResponseEvent -= Instance_ServerSetPasswordResponseEvent;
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
