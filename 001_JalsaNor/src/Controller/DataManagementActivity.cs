/*
 * Runs database backup to the cloud and restore from the cloud, each behind a confirmation dialog,
 * and reports the outcome. A click on either row stores a DialogModel in DBContext's object keeper
 * and opens DialogActivity for a result. An Ok result starts BackupDBtoCloud or RestoreDBFromCloud
 * on a new thread and opens a progress dialog that has no buttons. The cloud work reports back
 * only through DBContext's DbBackUpRestoreCloudEvent, whose handler turns the info text into
 * EventPooler progress, fail or success events, plus a final dialog for fail and success. The
 * handler is subscribed in OnCreate and removed in OnDestroy.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;
using Refractored.Controls;
using System;
using System.Linq;
using System.Threading;
using Xamarin.Essentials;
using Thread = System.Threading.Thread;

namespace JalsaNor.Controller
{
    [Activity(Label = "DataManagementActivity")]
    public class DataManagementActivity : BaseActivity, View.IOnClickListener, CustomToolbar.IOnToolbarClick
    {
        private RelativeLayout rlRestoreDB;
        private RelativeLayout rlBackupDb;
        private LinearLayout llToolbar;
        private LinearLayout llLoader;
        private CustomToolbar toolbar;
        /// <summary>
        /// Cleared when the progress dialog's result comes back with the DeviceInfo_progressbar
        /// request code.
        /// </summary>
        private bool dialogShow;
        /// <summary>
        /// Set on the UI thread once a restore reports success, just before the success dialog is
        /// started.
        /// </summary>
        private bool restoreFinished;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_datamanagement);

            // The toolbar is built before FindView, which adds it to the ll_toolbar container.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, Resource.String.dataManagement);
            FindView();

            // DBContext.Instance outlives this activity, and the subscribed delegate keeps a
            // reference to it until OnDestroy removes it. Without that removal, a finished
            // activity would keep receiving cloud events and try to start dialogs.
            DBContext.Instance.DbBackUpRestoreCloudEvent += Instance_DbBackUpRestoreCloudEvent; ;

            Listener();

            TypefaceUtil tf = new TypefaceUtil(this);
            tf.setFontTest(false);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Mirrors the subscription in OnCreate. Removing a handler that is not subscribed does
            // nothing.
            DBContext.Instance.DbBackUpRestoreCloudEvent -= Instance_DbBackUpRestoreCloudEvent;
        }

        private void FindView()
        {
            rlBackupDb = FindViewById<RelativeLayout>(Resource.Id.rlBackupDB);
            rlRestoreDB = FindViewById<RelativeLayout>(Resource.Id.rlRestoreDB);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_toolbar);
            llToolbar.AddView(toolbar);
        }
        private void Listener()
        {
            rlRestoreDB.SetOnClickListener(this);
            rlBackupDb.SetOnClickListener(this);
        }
        public void Init()
        {
        }
        /// <summary>
        /// Both rows follow the same pattern and differ only in message text and request code.
        /// Nothing touches the database until the dialog's result reaches OnActivityResult.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.rlBackupDB:
                    {
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType =NordaDor.ButtonType.Ok_Later,
                            F_Content = this.Resources.GetString(Resource.String.msg_confirmdbbackup),
                            F_FloatingMode = true
                        };
                        // The model goes through DBContext's shared object keeper rather than
                        // Intent extras, so it has to be stored before the dialog activity starts.
                        // Storing another model before the dialog reads it would replace this one.
                        DBContext.SetObjectKeeper(dialog);
                        // This request code comes back as requestCode in OnActivityResult, where
                        // it is cast to NordaDor.RequestCode to pick the branch.
                        StartActivityForResult(intent, 50);
                        HomeActivity.searchFlag = false;
                        break;
                    }
                case Resource.Id.rlRestoreDB:
                    {
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok_Later,
                            F_Content = this.Resources.GetString(Resource.String.msg_confirmdbrestrore),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialog);
                        StartActivityForResult(intent, 51);
                        HomeActivity.searchFlag = false;
                        break;
                    }

            }

        }
        /// <summary>
        /// Dispatches on the returned request code. The two confirmation results start the cloud
        /// work, the progress dialog's result clears dialogShow, and codes that match no case are
        /// ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            NordaDor.RequestCode intReqCode = (NordaDor.RequestCode)requestCode;
            switch (intReqCode)
            {
                case NordaDor.RequestCode.DbBackUpRequest:
                    // Any result other than Ok, including the dialog being dismissed, leaves the
                    // database untouched.
                    if (resultCode != Result.Ok)
                    {
                        break;
                    }
                    // The cloud call runs on a separate thread so the UI thread stays free to show
                    // the progress dialog. Its outcome comes back only through
                    // DbBackUpRestoreCloudEvent, not from this thread.
                    var BackupThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                    {
                        DBContext.Instance.BackupDBtoCloud(UAPClient.UAPCodeString);
                    }));
                    // The thread is started before the progress dialog is launched, so its events
                    // can arrive while that dialog is still opening.
                    BackupThread.Start();
                    {
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        // This model asks for no buttons and non-floating mode. While it is open,
                        // the handler below raises UpdateProgress, FailProgress and
                        // SuccessProgress through EventPooler.
                        DialogModel dialog = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            centerDialogType = NordaDor.CenterDialogType.ProgressBar,
                            F_ButtonType = NordaDor.ButtonType.NOButton,
                            F_Content = this.Resources.GetString(Resource.String.uploadingtoclous),
                            F_FloatingMode = false
                        };
                        DBContext.SetObjectKeeper(dialog);
                        // Launched for a result so that its closing comes back through
                        // OnActivityResult.
                        StartActivityForResult(intent, 29);
                       
                    }
                    break;
                case NordaDor.RequestCode.DbRestoreRequest:
                    if (resultCode != Result.Ok)
                    {
                        break;
                    }
                    var RestoreThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                    {
                        DBContext.Instance.RestoreDBFromCloud(UAPClient.UAPCodeString);

                    }));
                    RestoreThread.Start();
                    {
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            centerDialogType = NordaDor.CenterDialogType.ProgressBar,
                            F_ButtonType = NordaDor.ButtonType.NOButton,
                            F_Content = this.Resources.GetString(Resource.String.uploadingtoclous),
                            F_FloatingMode = false
                        };
                        DBContext.SetObjectKeeper(dialog);
                        StartActivityForResult(intent, 29);
                       
                    }
                    break;
                case NordaDor.RequestCode.DeviceInfo_progressbar:
                    {
                        dialogShow = false;
                        break;
                    }

            }

        }

        /// <summary>
        /// Classifies the event only by substrings of its lower-cased info text. The "backup" test
        /// comes first, so a text containing both "backup" and "restore" is handled as a backup.
        /// Inside each branch the percent test runs before the fail and success tests, so a
        /// progress text that also contains "fail" or "success" still counts as progress. A text
        /// matching none of the tests is ignored. The handler runs on whichever thread raises the
        /// event, which is why dialogs are posted with RunOnUiThread.
        /// </summary>
        private void Instance_DbBackUpRestoreCloudEvent(object source, DatabaseCloudEvent e)
        {
            if (e.GetInfo().ToLower().Contains("backup"))
            {
                if (e.GetInfo().ToLower().Contains("uploadpercent"))
                {
                    // EventIdentifier is a property of the shared EventPooler instance, so it is
                    // set immediately before InvokeEvent to pair it with this payload.
                    PoolerEventInfo objInfo = new PoolerEventInfo();
                    EventPooler.Instance.EventIdentifier = "UpdateProgress";
                    // The percentage is the third '@'-separated field, so
                    // "backup@uploadpercent@42" gives 42. Fewer than three fields throws on the
                    // index, and a non-numeric field, or one outside -32768 to 32767, throws in
                    // Convert.ToInt16.
                    objInfo.Value = Convert.ToInt16(e.GetInfo().Split('@')[2]);
                    EventPooler.Instance.InvokeEvent(objInfo);
                    return;
                }
                else if (e.GetInfo().ToLower().Contains("cancel") || e.GetInfo().ToLower().Contains("fail"))
                {
                    // FailProgress carries no value and is raised on the event's thread; the
                    // failure dialog follows on the UI thread.
                    PoolerEventInfo objInfo = new PoolerEventInfo();
                    EventPooler.Instance.EventIdentifier = "FailProgress";
                    EventPooler.Instance.InvokeEvent(objInfo);
                    this.RunOnUiThread(() =>
                    {
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = this.Resources.GetString(Resource.String.msg_backupfail),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialog);
                        // Started without a result, so closing this dialog does not pass through
                        // OnActivityResult.
                        this.StartActivity(intent);
                    });
                }
                else if (e.GetInfo().ToLower().Contains("success"))
                {
                    PoolerEventInfo objInfo = new PoolerEventInfo();
                    EventPooler.Instance.EventIdentifier = "SuccessProgress";
                    EventPooler.Instance.InvokeEvent(objInfo);

                    this.RunOnUiThread(() =>
                    {
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = this.Resources.GetString(Resource.String.msg_dbbackedup),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialog);
                        this.StartActivity(intent);
                    });
                }
            }
            else if (e.GetInfo().ToLower().Contains("restore"))
            {
                if (e.GetInfo().ToLower().Contains("downloadpercent"))
                {
                    // Unlike backup progress, restore progress is raised on the UI thread. Both
                    // read the percentage from the third '@' field.
                    this.RunOnUiThread(() =>
                    {
                        PoolerEventInfo objInfo = new PoolerEventInfo();
                        EventPooler.Instance.EventIdentifier = "UpdateProgress";
                        objInfo.Value = Convert.ToInt16(e.GetInfo().Split('@')[2]);
                        EventPooler.Instance.InvokeEvent(objInfo);
                    });
                    // Returns right after posting, so the parse inside the lambda runs later on
                    // the UI thread and any exception from it is not raised here.
                    return;
                }
                else if (e.GetInfo().ToLower().Contains("cancel") || e.GetInfo().ToLower().Contains("fail"))
                {
                    PoolerEventInfo objInfo = new PoolerEventInfo();
                    EventPooler.Instance.EventIdentifier = "FailProgress";
                    EventPooler.Instance.InvokeEvent(objInfo);
                    this.RunOnUiThread(() =>
                    {
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = this.Resources.GetString(Resource.String.msg_restorefail),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialog);
                        this.StartActivity(intent);
                    });
                }
                else if (e.GetInfo().ToLower().Contains("success"))
                {
                    PoolerEventInfo objInfo = new PoolerEventInfo();
                    EventPooler.Instance.EventIdentifier = "SuccessProgress";
                    EventPooler.Instance.InvokeEvent(objInfo);
                    this.RunOnUiThread(() =>
                    {

                        Intent intent = new Intent(this, typeof(DialogActivity));
                        DialogModel dialog = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = this.Resources.GetString(Resource.String.msg_dbrestored),
                            F_FloatingMode = true
                        };
                        DBContext.SetObjectKeeper(dialog);
                        restoreFinished = true;
                        this.StartActivity(intent);
                    });
                }
            }
        }

        #region CustomToolar
        /// <summary>
        /// The back icon closes the screen. A running backup or restore thread is not stopped by
        /// this and keeps reporting until OnDestroy unsubscribes the handler.
        /// </summary>
        void CustomToolbar.IOnToolbarClick.leftIconClicked()
        {
            this.Finish();
        }
        void CustomToolbar.IOnToolbarClick.rightIconClicked()
        {

        }

        void CustomToolbar.IOnToolbarClick.rightIcon2Clicked()
        {

        }
        #endregion
    }
}
