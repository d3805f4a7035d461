/*
 * Shows a modal dialog whose settings are a DialogModel taken from DBContext's object keeper,
 * either directly or pulled out of a stored object list. The model's position chooses between a
 * bottom sheet with up to four buttons and a centered dialog that can hold a message, a progress
 * ring, a name field, a time picker or a QR code. Each button reports back through SetResult and
 * Finish, except the time picker, which calls the model's triggerEvent. Progress dialogs run a
 * local timer and listen on EventPooler at once: the first "UpdateProgress" event stops the timer
 * so real values replace the simulated count. OnDestroy stops that timer and removes the listener.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Text.Style;
using System.Timers;
using System.Text;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using Newtonsoft.Json;
using JalsaNor.Handlers;
using MelsaLix.Models.DbModel;
using MelsaLix;
using Android.Content.Res;
using ZXing.Common;
using ZXing;
using Result = Android.App.Result;
using JalsaNor.Models;
using JalsaNor.Objects;

namespace JalsaNor.Controller
{
    [Activity(Label = "RollSettingActivity", ConfigurationChanges = ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTop, Theme = "@style/FloatingModalTheme")]
    public class DialogActivity : BaseActivity, View.IOnClickListener
    {
        /// <summary>
        /// Views of the bottom-sheet layout, bound by FindView; they stay null while the centered
        /// layout is shown.
        /// </summary>
        TextView tvHeaer, tvContent, tvDeleteError;
        LinearLayout llButtons;
        Button btnDelete, btnCancel, btnGallery, btnDefault;
        /// <summary>
        /// Views of the centered layout, bound by FindViewCenterDialog; tvHeader and tvHeaer use
        /// the same resource id in the two layouts.
        /// </summary>
        TextView tvprivacyLink, tvHeader, tvContentCenterDialog;
        TextView tvProgress, tvEdittextTitle, tvAgree, tvDisagree;
        LinearLayout llProgressBar, llParent, llEdittetxMode;
        EditText etName;
        ImageView ivQrCode;
        CircularRoundProgress progress;
        CustomTimePicker timePicker;
        /// <summary>
        /// Drives the simulated progress count. It is created only by StartTimer, so it stays null
        /// for dialog types that never start it.
        /// </summary>
        System.Timers.Timer time;
        /// <summary>
        /// Next percentage the simulated progress shows. It starts at 0 and is raised on the UI
        /// thread after each tick is drawn.
        /// </summary>
        int progressNo;
        Android.Support.Constraints.Guideline guideline;
        View viewLine;
        CloseKeyboard closeKeyboard;
        /// <summary>
        /// Settings for this dialog instance. OnCreate sets it, and the click handlers read it
        /// again later, for example the original name in name-entry mode.
        /// </summary>
        DialogModel dialog;
        /// <summary>
        /// Back is ignored unless the dialog is in floating mode, so a non-floating dialog can only
        /// close through its own buttons or by finishing itself.
        /// </summary>
        public override void OnBackPressed()
        {
            if (dialog.F_FloatingMode)
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Both model sources are read before any layout is inflated. If neither yields a
        /// DialogModel, no content view is set and the activity shows nothing.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            dialog = DBContext.GetObjectKeeper<DialogModel>();
            if (dialog == null)
            {
                // The stored list is written back without the consumed item, so the same model is
                // not shown again by a later dialog.
                var objects = DBContext.GetObjectKeeper<List<object>>();
                int itemNum = -1;
                // Each item is cast in turn and a failed cast is swallowed, so the last item that
                // casts to DialogModel wins and its index is kept. If none casts, itemNum stays -1
                // and nothing is removed.
                for (int i = 0; i < objects.Count; i++)
                {
                    try
                    {
                        dialog = (DialogModel)objects[i];
                        itemNum = i;
                    }
                    catch (Exception)
                    {
                    }
                }
                if (itemNum >= 0)
                {
                    objects.RemoveAt(itemNum);
                    DBContext.SetObjectKeeper(objects);
                }
            }
            if (dialog != null)
            {
                // Any position other than Bottom falls through to the centered layout. The
                // centered path also has CloseKeyboard handle the base layout and then applies the
                // one- or two-button guideline split.
                if (dialog.F_DialogPosition == NordaDor.DialogPosition.Bottom)
                {
                    SetContentView(Resource.Layout.ActivityBottomDialog);
                    Window.SetGravity(GravityFlags.Bottom);

                    FindView();
                    CreateBottomDialog(this, dialog.F_BottomDialogType, dialog.F_ButtonType, dialog.F_Header, dialog.F_Content, dialog.F_Link);
                }
                else
                {
                    SetContentView(Resource.Layout.CenterDialog);
                    closeKeyboard = new CloseKeyboard(this);
                    closeKeyboard.setupUI(FindViewById<LinearLayout>(Resource.Id.llDialogBase));
                    FindViewCenterDialog();
                    CreateCenterDialog(this, dialog.centerDialogType, dialog.F_ButtonType, dialog.F_Header, dialog.F_Content, dialog.F_Link, dialog.F_FloatingMode);
                    InitCenterDialog(dialog.F_ButtonType);
                }

            }
        }
        /// <summary>
        /// Order matters here: FindViewCenterDialog must already have run, because every view field
        /// used below is bound there. In floating mode a touch outside closes the dialog and no
        /// result is set; otherwise only the buttons can close it.
        /// </summary>
        public void CreateCenterDialog(Activity activity, NordaDor.CenterDialogType dialogType, NordaDor.ButtonType buttonType, string header, string content, string link, bool floatingMode)
        {
            if (!floatingMode)
            {
                this.SetFinishOnTouchOutside(false);
            }
            else
            {
                this.SetFinishOnTouchOutside(true);
            }
            // A null header, content or link hides its view. An empty string still shows the view
            // with no text.
            if (header != null)
            {
                tvHeader.Visibility = ViewStates.Visible;
                tvHeader.Text = header;
            }
            else
            {
                tvHeader.Visibility = ViewStates.Gone;
            }
            if (content != null)
            {
                tvContentCenterDialog.Visibility = ViewStates.Visible;
                tvContentCenterDialog.Text = content;
            }
            else
            {
                tvContentCenterDialog.Visibility = ViewStates.Gone;
            }
            if (link != null)
            {
                tvprivacyLink.Visibility = ViewStates.Visible;
                tvprivacyLink.Text = link;
            }
            else
            {
                tvprivacyLink.Visibility = ViewStates.Gone;
            }
            // Warning, ProgressBar, EdittextMode and Timer each set the visibility of all three
            // optional sections. FramewareUpdate only starts the timer, and QrGenerator only
            // reveals the image, so the other sections keep whatever visibility the layout
            // declares.
            switch (dialogType)
            {
                case NordaDor.CenterDialogType.Warning:
                    llProgressBar.Visibility = ViewStates.Gone;
                    timePicker.Visibility = ViewStates.Gone;
                    llEdittetxMode.Visibility = ViewStates.Gone;
                    break;
                case NordaDor.CenterDialogType.ProgressBar:
                    llProgressBar.Visibility = ViewStates.Visible;
                    timePicker.Visibility = ViewStates.Gone;
                    llEdittetxMode.Visibility = ViewStates.Gone;
                    StartTimer();
                    break;
                case NordaDor.CenterDialogType.EdittextMode:
                    llProgressBar.Visibility = ViewStates.Gone;
                    timePicker.Visibility = ViewStates.Gone;
                    llEdittetxMode.Visibility = ViewStates.Visible;
                    if (dialog.F_EditTextVal != null)
                    {
                        etName.Text = dialog.F_EditTextVal;
                    }
                    tvEdittextTitle.Text = dialog.F_EditTextTitle;
                    break;
                case NordaDor.CenterDialogType.Timer:
                    llProgressBar.Visibility = ViewStates.Gone;
                    timePicker.Visibility = ViewStates.Visible;
                    llEdittetxMode.Visibility = ViewStates.Gone;
                    // The starting delay comes from the launching Intent's "DelayTime" extra, not
                    // from the model, and is 0 when the extra is absent.
                    var delayTime = Intent.GetIntExtra("DelayTime", 0);
                    timePicker.SetTimeValue(delayTime);
                    break;
                case NordaDor.CenterDialogType.FramewareUpdate:
                    StartTimer();
                    break;
                case NordaDor.CenterDialogType.QrGenerator:
                    ivQrCode.Visibility = ViewStates.Visible;
                    GenerateQrCode();
                    break;
            }
            // Both single-button types write their label into tvDisagree. InitCenterDialog later
            // hides tvAgree for them, so the remaining button always cancels.
            switch (buttonType)
            {
                case NordaDor.ButtonType.OK_Cancel:
                    tvAgree.Text = activity.Resources.GetString(Resource.String.ok);
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.cancel);
                    break;
                case NordaDor.ButtonType.Yes_No:
                    tvAgree.Text = activity.Resources.GetString(Resource.String.yes);
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.no_menu);
                    break;
                case NordaDor.ButtonType.Agree_Disagree:
                    tvAgree.Text = activity.Resources.GetString(Resource.String.i_agree);
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.cancel);
                    break;
                case NordaDor.ButtonType.Ok_Later:
                    tvAgree.Text = activity.Resources.GetString(Resource.String.ok);
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.later);
                    break;
                case NordaDor.ButtonType.Ok:
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.ok);
                    break;
                case NordaDor.ButtonType.Cancel:
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.cancel);
                    break;
                case NordaDor.ButtonType.GotoConnect_Disagree:
                    tvAgree.Text = activity.Resources.GetString(Resource.String.msg_GotoSetting);
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.cancel);
                    break;
                case NordaDor.ButtonType.Continue_Back:
                    tvAgree.Text = activity.Resources.GetString(Resource.String.continueString);
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.back);
                    break;
                case NordaDor.ButtonType.Call_Cancel:
                    tvAgree.Text = activity.Resources.GetString(Resource.String.call);
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.back);
                    break;
                // NOButton hides both buttons and the divider and clears llParent's background.
                // Such a dialog closes only by back or outside touch in floating mode, or by a
                // progress finish.
                case NordaDor.ButtonType.NOButton:
                    tvAgree.Visibility = ViewStates.Gone;
                    tvDisagree.Visibility = ViewStates.Gone;
                    viewLine.Visibility = ViewStates.Gone;
                    llParent.SetBackgroundResource(0);
                    break;
                case NordaDor.ButtonType.Confirm_Cancel:
                    tvAgree.Text = activity.Resources.GetString(Resource.String.confirm);
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.cancel);
                    break;
                case NordaDor.ButtonType.Edit_SaveToApp:
                    tvAgree.Text = activity.Resources.GetString(Resource.String.edit);
                    tvDisagree.Text = activity.Resources.GetString(Resource.String.save_to_app);
                    break;
            }
            // The agree action depends on the dialog type captured here. Name-entry mode validates
            // before closing, Timer mode hands the picked value to the model, and every other type
            // simply returns Result.Ok.
            tvAgree.Click += (s, e) =>
            {
                switch (dialogType)
                {
                    case NordaDor.CenterDialogType.EdittextMode:
                        // Blank or whitespace-only input shows a field error and keeps the dialog
                        // open. Only a non-blank name goes on to the duplicate check.
                        if (etName.Text.Trim() != "")
                        {
                            bool isDuplicateName = false;
                            // Names are compared against all scenes of the place that
                            // StorageHelper.SetSpinnerItemSelected(null) returns. The comparison
                            // is exact and case-sensitive, and it uses the untrimmed text.
                            var scene = DB_Scene.GetScenesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID);
                            foreach (var item in scene)
                            {
                                // A match with the name being edited is allowed. For example, if
                                // F_EditTextVal is "Night" and the user keeps "Night", the scene
                                // that is already called "Night" is skipped. Typing the name of
                                // another scene clears the field and shows an error instead.
                                if (item.F_SceneName == etName.Text && dialog.F_EditTextVal != item.F_SceneName)
                                {
                                    isDuplicateName = true;
                                    break;
                                }
                            }
                            if (isDuplicateName)
                            {
                                etName.Text = "";
                                FieldErrorNotification.FeildError(etName, "نام سناریو تکراری است");
                            }
                            else
                            {
                                // The accepted name goes back to the caller under the extra key
                                // "SenarioName".
                                Intent intent = new Intent();
                                intent.PutExtra("SenarioName", etName.Text);
                                activity.SetResult(Result.Ok, intent);
                                activity.Finish();
                            }
                        }
                        else
                        {
                            FieldErrorNotification.FeildError(etName, "نام سناریو");
                        }
                        break;
                    case NordaDor.CenterDialogType.Timer:
                        // Timer mode sets no activity result. The chosen value reaches the caller
                        // only through the model's triggerEvent callback.
                        dialog.triggerEvent(timePicker.GetTimerValue());
                        activity.Finish();
                        break;
                    default:
                        activity.SetResult(Result.Ok);
                        activity.Finish();
                        break;
                }
            };
            // Cancel covers every dialog type, including the single-button Ok and Cancel types,
            // whose only visible button is this one.
            tvDisagree.Click += (s, e) =>
            {
                activity.SetResult(Result.Canceled);
                activity.Finish();
            };

            TypefaceUtil util;
            util = new TypefaceUtil(this);
            util.setFontTest(false, null);
        }
        /// <summary>
        /// Builds the QR image from the model's device. ProductCode, DeviceUID and a literal 0 are
        /// joined with ';', the string is encrypted, and the result is encoded as a 600x600 QR
        /// matrix.
        /// </summary>
        void GenerateQrCode()
        {
            try
            {
                BitMatrix bit = null;
                // dialog.device must be set for QrGenerator dialogs. A null here is caught by the
                // catch below, which only logs it and leaves the image empty.
                var ProductDetail = EncryptDecryptSetting.Encrypt(dialog.device.F_ProductCode + ";" + dialog.device.F_DeviceUID + ";0");
                bit = new MultiFormatWriter().encode(ProductDetail, BarcodeFormat.QR_CODE, 600, 600);
                int width = bit.Width;
                int height = bit.Height;
                // One ARGB int per module in row-major order, so cell (x, y) sits at index y *
                // width + x. For example, with width 600, cell (2, 1) is at index 602.
                int[] pixels = new int[width * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (bit[x, y])
                        {
                            // The ARGB constant is larger than int.MaxValue, so it goes through
                            // long. The unchecked narrowing keeps the bit pattern: 0xff000000
                            // becomes -16777216, which is opaque black. 0xffffffff becomes -1,
                            // which is opaque white.
                            pixels[y * width + x] = (int)Convert.ToInt64(0xff000000);
                        }
                        else
                        {
                            pixels[y * width + x] = (int)Convert.ToInt64(0xffffffff);
                        }
                    }
                }
                Bitmap bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
                bitmap.SetPixels(pixels, 0, width, 0, 0, width, height);
                ivQrCode.SetImageBitmap(bitmap);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception {0} ", e);
            }
        }
        /// <summary>
        /// Order matters here too: FindView must run first. The link text is shown in
        /// tvDeleteError, and button labels are set only for the two button types handled below, so
        /// any other type keeps the layout's labels.
        /// </summary>
        public void CreateBottomDialog(Activity activity, NordaDor.BottomDialogType bottomDialogType, NordaDor.ButtonType buttonType, string header, string content, string link)
        {

            if (header != null)
            {
                tvHeaer.Visibility = ViewStates.Visible;
                tvHeaer.Text = header;
            }
            else
            {
                tvHeaer.Visibility = ViewStates.Gone;
            }
            if (content != null)
            {
                tvContent.Visibility = ViewStates.Visible;
                tvContent.Text = content;
            }
            else
            {
                tvContent.Visibility = ViewStates.Gone;
            }
            if (link != null)
            {
                tvDeleteError.Visibility = ViewStates.Visible;
                tvDeleteError.Text = link;
            }
            else
            {
                tvDeleteError.Visibility = ViewStates.Gone;
            }
            switch (buttonType)
            {
                // In this photo-choice layout btnDelete serves as the camera button. Its click
                // still reports "Camera_Delete", so callers tell camera from delete by the dialog
                // they opened.
                case NordaDor.ButtonType.gallery_camera_defaut_Cancel:
                    btnGallery.Text = Resources.GetString(Resource.String.fromGallery);
                    btnDelete.Text = Resources.GetString(Resource.String.camera);
                    btnDefault.Text = Resources.GetString(Resource.String.use_default);
                    btnCancel.Text = Resources.GetString(Resource.String.cancel);
                    break;
                case NordaDor.ButtonType.Delete_Cancel:
                    btnGallery.Visibility = ViewStates.Gone;
                    btnDefault.Visibility = ViewStates.Gone;
                    btnDelete.Text = Resources.GetString(Resource.String.delete);
                    btnCancel.Text = Resources.GetString(Resource.String.cancel);
                    break;
            }
            // CommonMember and Administrator hide the whole button row, so those sheets have no
            // button that returns a result.
            switch (bottomDialogType)
            {
                case NordaDor.BottomDialogType.Delete:
                    tvHeaer.SetTextColor(Color.Black);
                    break;
                case NordaDor.BottomDialogType.ChoosePhoto:
                    tvHeaer.SetTextColor(Color.Black);
                    break;
                case NordaDor.BottomDialogType.CommonMember:
                    llButtons.Visibility = ViewStates.Gone;
                    break;
                case NordaDor.BottomDialogType.Administrator:
                    llButtons.Visibility = ViewStates.Gone;
                    break;
            }
            // One Intent is shared by all handlers. Only one click can happen before Finish, so
            // the single "Result" extra it carries is unambiguous.
            Intent intent = new Intent();
            btnGallery.Click += (s, e) =>
            {
                intent.PutExtra("Result", "Gallery");
                activity.SetResult(Result.Ok, intent);
                activity.Finish();
            };
            btnDelete.Click += (s, e) =>
            {
                intent.PutExtra("Result", "Camera_Delete");
                activity.SetResult(Result.Ok, intent);
                activity.Finish();
            };
            btnDefault.Click += (s, e) =>
            {
                intent.PutExtra("Result", "Default");
                activity.SetResult(Result.Ok, intent);
                activity.Finish();
            };
            btnCancel.Click += (s, e) =>
            {
                activity.SetResult(Result.Canceled);
                activity.Finish();
            };
            TypefaceUtil util;
            util = new TypefaceUtil(this);
            util.setFontTest(false, null);
        }
        #region Bottom-Dialog
        private void Listener()
        {
            btnCancel.SetOnClickListener(this);
            btnDelete.SetOnClickListener(this);
            btnGallery.SetOnClickListener(this);
            btnDefault.SetOnClickListener(this);
        }
        /// <summary>
        /// Binds the bottom-sheet views. It has to run after SetContentView(ActivityBottomDialog),
        /// or FindViewById finds none of these ids.
        /// </summary>
        private void FindView()
        {
            llButtons = FindViewById<LinearLayout>(Resource.Id.llButton);
            tvHeaer = FindViewById<TextView>(Resource.Id.tvHeader);
            tvContent = FindViewById<TextView>(Resource.Id.tvContent);
            btnDelete = FindViewById<Button>(Resource.Id.btn_delete);
            btnCancel = FindViewById<Button>(Resource.Id.btn_Cancel);
            tvDeleteError = FindViewById<TextView>(Resource.Id.tvDeleteError);
            btnGallery = FindViewById<Button>(Resource.Id.btnGallery);
            btnDefault = FindViewById<Button>(Resource.Id.btnDefault);
        }
        #endregion
        #region Center-Dialog
        private void FindViewCenterDialog()
        {
            tvprivacyLink = FindViewById<TextView>(Resource.Id.tvprivacyLink);
            tvAgree = FindViewById<TextView>(Resource.Id.tvAgree);
            tvDisagree = FindViewById<TextView>(Resource.Id.tvDisAgree);
            tvHeader = FindViewById<TextView>(Resource.Id.tvHeader);
            tvContentCenterDialog = FindViewById<TextView>(Resource.Id.tvContent);
            guideline = FindViewById<Android.Support.Constraints.Guideline>(Resource.Id.guideLine_cdAgDis);
            viewLine = FindViewById<View>(Resource.Id.line);
            llProgressBar = FindViewById<LinearLayout>(Resource.Id.llProgressBar);
            tvProgress = FindViewById<TextView>(Resource.Id.tvProgress);
            llParent = FindViewById<LinearLayout>(Resource.Id.llParent);
            progress = FindViewById<CircularRoundProgress>(Resource.Id.circular_prog);
            timePicker = FindViewById<CustomTimePicker>(Resource.Id.customTimePicker);
            llEdittetxMode = FindViewById<LinearLayout>(Resource.Id.llEdittetxMode);
            etName = FindViewById<EditText>(Resource.Id.etName);
            tvEdittextTitle = FindViewById<TextView>(Resource.Id.tvEdittextTitle);
            ivQrCode = FindViewById<ImageView>(Resource.Id.ivQrCode);
        }
        /// <summary>
        /// Moves the guideline that splits the button row. It goes to 100% for single-button types,
        /// where tvAgree and the divider are hidden, and to 50% for every other type. The cast
        /// assumes the guideline sits in a ConstraintLayout, and the params are assigned back so
        /// the layout takes the change.
        /// </summary>
        private void InitCenterDialog(NordaDor.ButtonType buttonType)
        {
            if (buttonType == NordaDor.ButtonType.Cancel || buttonType == NordaDor.ButtonType.Ok)
            {
                var constraint = (Android.Support.Constraints.ConstraintLayout.LayoutParams)guideline.LayoutParameters;
                constraint.GuidePercent = 1f;
                guideline.LayoutParameters = constraint;
                tvAgree.Visibility = ViewStates.Gone;
                viewLine.Visibility = ViewStates.Gone;
            }
            else
            {
                var constraint = (Android.Support.Constraints.ConstraintLayout.LayoutParams)guideline.LayoutParameters;
                constraint.GuidePercent = 0.5f;
                guideline.LayoutParameters = constraint;
            }
        }
        #endregion
        public async void OnClick(View v)
        {
            switch (v.Id)
            {

            }

        }
        #region startTimer
        /// <summary>
        /// Starts the simulated count at whatever progressNo holds. The count shows 0 at the first
        /// tick and steps by 1 every 600 ms until real progress events take over.
        /// </summary>
        void StartTimer()
        {
            // The handler is added each time a progress dialog starts and is removed when the
            // activity is destroyed.
            EventPooler.Instance.PoolMakerEvent += Instance_PoolMakerEvent;
            time = new System.Timers.Timer();
            time.Interval = 600;
            time.Elapsed += Time_Elapsed;
            time.Start();
        }

        /// <summary>
        /// Removing a handler that was never added is a no-op for C# events, so this runs safely
        /// for dialog types that never called StartTimer. The timer is stopped and disposed so no
        /// later ticks post to a destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            EventPooler.Instance.PoolMakerEvent -= Instance_PoolMakerEvent;
            if (time != null)
            {
                time.Stop();
                time.Dispose();
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Runs on whatever thread EventPooler raises on, so view updates are posted with
        /// RunOnUiThread. time is non-null here, because this handler is added only in StartTimer,
        /// after which the timer is created.
        /// </summary>
        private void Instance_PoolMakerEvent(object source, PoolerEvent e)
        {
            var info = e.GetInfo();
            if (info.Identifier == "UpdateProgress")
            {
                // The first real update stops the simulated count for good. From then on the ring
                // and label show only info.Value, and any exception while drawing is swallowed.
                time.Stop();
                RunOnUiThread(() =>
                {
                    try
                    {
                        progress.SetDuration(info.Value);
                        tvProgress.Text = info.Value.ToString() + "%";
                    }
                    catch (Exception)
                    {

                    }
                });
            }
            else if (info.Identifier == "FailProgress" || info.Identifier == "SuccessProgress")
            {
                // Failure and success both close the dialog without setting a result, so the
                // caller sees the default result.
                Finish();
            }
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread, so the check runs off the UI thread while the
        /// drawing and the increment run on it. Without an update event, 0% through 100% take 101
        /// ticks, about 60.6 s, and the dialog finishes itself at 100.
        /// </summary>
        private void Time_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (progressNo <= 100)
            {
                RunOnUiThread(() =>
                {
                    progress.setProgress(progressNo);
                    tvProgress.Text = progressNo.ToString() + "%";
                    switch (progressNo)
                    {
                        case 100:
                            Finish();
                            break;
                    }
                    progressNo = progressNo + 1;
                });
            }
            else
            {
                // Reached once progressNo has passed 100. This stops further ticks in case the
                // dialog is still open after its finish at 100.
                time.Stop();
            }
        }
        #endregion
    }
}
