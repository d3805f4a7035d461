/*
 * Lists the scheduled users of a lock with each user's name and time window, and offers delete and
 * edit per row. OnBindViewHolder gives each holder its model, the whole list and the activity, and
 * formats the window by the app language. The delete icon starts DialogActivity for a result
 * tagged DeleteScheduleUser, with the schedule's PassowrdId as F_ItemID. A row tap opens
 * LockSettingScheduleAddEditActivity with the device UID, and with the model and full list as JSON
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MelsaLix.Models;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.DbModel;
using JalsaNor.Controller;
using JalsaNor.Models;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using Android.Graphics;
using Newtonsoft.Json;

namespace JalsaNor.Adapter
{
    public class ScheduleUsersAdapter : RecyclerView.Adapter
    {
        List<AccessControlScheduleUsersModel> ScheduleList;
        Activity activity;
        
        public ScheduleUsersAdapter(Activity mActivity, List<AccessControlScheduleUsersModel> list)
        {
            activity = mActivity;
            ScheduleList = list;
        }

        public override int ItemCount
        {
            get
            {
                return ScheduleList.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as ScheduleUsersAdapter.ViewHolder;
            viewHolder.textView.Text = ScheduleList[position].Name;
            viewHolder.scheduleModel = ScheduleList[position];
            // Every holder gets a reference to the same list, which a row tap sends whole to the
            // edit screen.
            viewHolder.scheduleList = ScheduleList;
            viewHolder.activity = activity;
            viewHolder.textView.Typeface = TypefaceUtil.GetTypeFace(viewHolder.textView.Text);

            // fa uses PersianDateConverter; en and ar use the same yyyy-MM-dd HH:mm pattern and
            // differ only in typeface. Any other language code sets neither the time text nor its
            // typeface here.
            if(StorageHelper.GetLanguage() == "fa")
            {
                // The typeface is picked from a fixed sample string rather than from the time text
                // itself.
                viewHolder.scheduleTime.Typeface = TypefaceUtil.GetTypeFace("فارسی");
                // Start and end are converted to local time first, then joined as "start ~ end".
                viewHolder.scheduleTime.Text = PersianDateConverter.ToPersianDate(ScheduleList[position].scheduleModel.StartTime.ToLocalTime()) + " ~ " + PersianDateConverter.ToPersianDate(ScheduleList[position].scheduleModel.EndTime.ToLocalTime());                
            }
            else if(StorageHelper.GetLanguage() == "en")
            {
                viewHolder.scheduleTime.Typeface = TypefaceUtil.GetTypeFace("English");
                viewHolder.scheduleTime.Text = ScheduleList[position].scheduleModel.StartTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm") + " ~ " + ScheduleList[position].scheduleModel.EndTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
            }
            else if(StorageHelper.GetLanguage() == "ar")
            {
                // ar reuses the same typeface as fa while keeping the en date pattern.
                viewHolder.scheduleTime.Typeface = TypefaceUtil.GetTypeFace("فارسی");
                viewHolder.scheduleTime.Text = ScheduleList[position].scheduleModel.StartTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm") + " ~ " + ScheduleList[position].scheduleModel.EndTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
            }
           
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.schedule_users_item_layout, parent, false);
            ScheduleUsersAdapter.ViewHolder myViewHolder = new ScheduleUsersAdapter.ViewHolder(view, parent.Context);

            return myViewHolder;

        }

       
        public class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView textView;
            public TextView scheduleTime;
            public RelativeLayout parentLayout;
            public LinearLayout llIcon;
            public Activity activity;
            public bool first = false;
            public AccessControlScheduleUsersModel scheduleModel;
            public List<AccessControlScheduleUsersModel> scheduleList;

            public ViewHolder(View itemView, Context context) : base(itemView)
            {
                textView = itemView.FindViewById<TextView>(Resource.Id.tvScheduleUserDisplay);
                scheduleTime = itemView.FindViewById<TextView>(Resource.Id.tvScheduleTimeSetting);
                parentLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.rlScheduleItem);
                llIcon = itemView.FindViewById<LinearLayout>(Resource.Id.llScheduleMenuIcon);
                // Attached once per holder; activity and scheduleModel are read at tap time, so
                // they reflect the latest bind.
                llIcon.Click += (sender, e) =>
                {
                    Intent intent = new Intent(activity, typeof(DialogActivity));
                    var data = new DialogModel();
                    data.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                    data.F_ButtonType = NordaDor.ButtonType.Yes_No;
                    // The confirmation text reuses the lock-user delete message parts around the
                    // schedule user's name.
                    data.F_Content = activity.Resources.GetString(Resource.String.LblUserDelMsgBoxPart1) + " " + scheduleModel.Name + " " + activity.Resources.GetString(Resource.String.LblUserDelMsgBoxPart2);
                    // The item ID is the inner scheduleModel's PassowrdId, not the user's name.
                    data.F_ItemID = scheduleModel.scheduleModel.PassowrdId.ToString();
                    data.F_FloatingMode = true;
                    DBContext.SetObjectKeeper(data);
                    activity.StartActivityForResult(intent, (int)ActivityResultEnum.DeleteScheduleUser);
                };

                parentLayout.Click += (sender, e) =>
                {
                    Intent intent = null;
                    intent = new Intent(activity, typeof(LockSettingScheduleAddEditActivity));
                    // The host activity must be a LockSettingScheduleUserListActivity to supply
                    // deviceUID; any other host makes this cast throw.
                    intent.PutExtra("DeviceUID", ((LockSettingScheduleUserListActivity)activity).deviceUID);
                    // Model and list are serialized with JsonConvert, so they travel as string
                    // extras.
                    intent.PutExtra("ScheduleModel", JsonConvert.SerializeObject(scheduleModel));
                    intent.PutExtra("ScheduleList", JsonConvert.SerializeObject(scheduleList));
                    activity.StartActivity(intent);
                };
            }
        }
    }
}
