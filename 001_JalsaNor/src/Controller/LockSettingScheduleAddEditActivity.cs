using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.OperatingModel;
using Newtonsoft.Json;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Objects;
using static MelsaLix.ServerSmartDeviceExtraResponseEvent;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Adds or edits one door-lock schedule (extras "DeviceUID", "ScheduleModel" — the schedule as JSON, "null" when
    /// adding — and "ScheduleList", the schedules as the list shows them). Saving hands the list back the way
    /// LockSettingScheduleUserListActivity reads it: the whole list as the Schedule extra with its sync state "Pending",
    /// then the list goes to the lock and the state becomes "Synced" once the lock takes it. The list reloads both when it
    /// shows again.
    /// </summary>
    [Activity(Label = "LockSettingScheduleAddEditActivity", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class LockSettingScheduleAddEditActivity : BaseActivity, View.IOnClickListener, CustomToolbar.IOnToolbarClick
    {
        /// <summary>How start and end are typed, in the phone's local time.</summary>
        public const string TimeFormat = "yyyy-MM-dd HH:mm";

        LinearLayout llToolbar, llLoader;
        CustomToolbar toolbar;
        CustomLoader loader;
        EditText etName, etPassword, etStartTime, etEndTime;
        TextView tvError;
        Button btnSave;

        string mobile, deviceUID;
        AccessControlScheduleUsersModel schedule;
        List<AccessControlScheduleUsersModel> scheduleList;
        /// <summary>Signalled by each acknowledged save of an extra.</summary>
        readonly SemaphoreSlim saved = new SemaphoreSlim(0);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_lock_setting_schedule_add_edit);

            mobile = HomeActivity.mobile;
            deviceUID = Intent.GetStringExtra("DeviceUID");
            schedule = JsonConvert.DeserializeObject<AccessControlScheduleUsersModel>(Intent.GetStringExtra("ScheduleModel") ?? "null");
            scheduleList = JsonConvert.DeserializeObject<List<AccessControlScheduleUsersModel>>(Intent.GetStringExtra("ScheduleList") ?? "null")
                ?? new List<AccessControlScheduleUsersModel>();

            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back, Resource.String.schedule_add_edit);
            loader = new CustomLoader(this);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            etName = FindViewById<EditText>(Resource.Id.etName);
            etPassword = FindViewById<EditText>(Resource.Id.etPassword);
            etStartTime = FindViewById<EditText>(Resource.Id.etStartTime);
            etEndTime = FindViewById<EditText>(Resource.Id.etEndTime);
            tvError = FindViewById<TextView>(Resource.Id.tvError);
            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            llToolbar.AddView(toolbar);
            llLoader.AddView(loader);
            btnSave.SetOnClickListener(this);

            // A new schedule runs from now for a day; an edited one shows what it holds.
            DateTime start = schedule?.scheduleModel.StartTime.ToLocalTime() ?? DateTime.Now;
            DateTime end = schedule?.scheduleModel.EndTime.ToLocalTime() ?? start.AddDays(1);
            etName.Text = schedule?.Name ?? "";
            etPassword.Text = schedule?.scheduleModel.Password ?? "";
            etStartTime.Text = start.ToString(TimeFormat, CultureInfo.InvariantCulture);
            etEndTime.Text = end.ToString(TimeFormat, CultureInfo.InvariantCulture);

            TypefaceUtil typeface = new TypefaceUtil(this);
            typeface.setFontTest(false, null);
        }

        protected override void OnStart()
        {
            base.OnStart();
            APIClient.Instance.ServerDeviceExtraItemEvent += Instance_ServerDeviceExtraItemEvent;
        }

        protected override void OnStop()
        {
            base.OnStop();
            APIClient.Instance.ServerDeviceExtraItemEvent -= Instance_ServerDeviceExtraItemEvent;
        }

        private void Instance_ServerDeviceExtraItemEvent(object source, ServerSmartDeviceExtraResponseEvent e)
        {
            ServerMessageModel info = e.GetInfo();
            if (e.ActionType == ExtraActionType.Set && info.ResponseCode == ServerMessageModel.ServerResponseCode.Success)
                saved.Release();
        }

        public void OnClick(View v)
        {
            if (v.Id != Resource.Id.btnSave)
                return;
            // The name as the lock-user screen takes it (more than one character), an 8-digit passcode (the length the lock
            // is told) and an end after the start.
            bool timesRead = DateTime.TryParseExact(etStartTime.Text, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime start)
                & DateTime.TryParseExact(etEndTime.Text, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime end);
            string password = etPassword.Text.Trim();
            if (etName.Text.Trim().Length < 2 || password.Length != 8 || !password.All(char.IsDigit) || !timesRead || end <= start)
            {
                tvError.Visibility = ViewStates.Visible;
                tvError.Text = Resources.GetString(Resource.String.FillField);
                return;
            }
            tvError.Visibility = ViewStates.Invisible;

            var item = new AccessControlScheduleUsersModel
            {
                Name = etName.Text.Trim(),
                scheduleModel = new AccessControlScheduleModel
                {
                    PassowrdId = schedule?.scheduleModel.PassowrdId ?? scheduleList.Count,
                    Status = true,
                    StartTime = start.ToUniversalTime(),
                    EndTime = end.ToUniversalTime(),
                    Password = password
                }
            };
            // An edited schedule keeps its place; a new one comes last. Ids run from 0 with no gaps, as the lock numbers
            // them.
            int at = schedule == null ? -1 : scheduleList.FindIndex(x => x.scheduleModel.PassowrdId == schedule.scheduleModel.PassowrdId);
            if (at < 0)
                scheduleList.Add(item);
            else
                scheduleList[at] = item;
            for (int i = 0; i < scheduleList.Count; i++)
                scheduleList[i].scheduleModel.PassowrdId = i;

            loader.ShowLoader();
            new Thread(() =>
            {
                APIClient.Instance.DeviceExtra(mobile, deviceUID, true, (int)APIClient.MessageExtraType.Schedule, JsonConvert.SerializeObject(scheduleList));
                APIClient.Instance.DeviceExtra(mobile, deviceUID, true, (int)APIClient.MessageExtraType.ScheduleSynced, "Pending");
                bool stored = saved.Wait(10000) && saved.Wait(10000);

                AccessControlModel accessmodel = new AccessControlModel
                {
                    deviceID = deviceUID,
                    typeOfSetting = AccessControlModel.TypeOfSetting.DynamicPassword,
                    modeOfSetting = AccessControlModel.ModeOfSetting.Add,
                    IsSuccess = 1,
                    PasswordLenght = 8,
                    AccessList = scheduleList.Select(x => x.scheduleModel).ToList()
                };
                if (stored && UAPClient.Instance.ReadModifyAccessControl(accessmodel) == 1)
                {
                    APIClient.Instance.DeviceExtra(mobile, deviceUID, true, (int)APIClient.MessageExtraType.ScheduleSynced, "Synced");
                    saved.Wait(10000);
                }
                RunOnUiThread(() =>
                {
                    loader.HideLoaderOrError();
                    if (stored)
                        Finish();
                    else
                        loader.ShowError(NordaDor.ErrorType.ServerError);
                });
            }).Start();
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
