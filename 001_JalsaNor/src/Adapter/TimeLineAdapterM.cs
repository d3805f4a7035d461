/*
 * Adapter that renders a timeline of log entries, one row per SMDLMModel. It starts with an empty
 * list, so nothing is shown until UpdateList or ClearList supplies one. Binding draws the
 * connector lines according to the row's position, turns the log type into a localized status
 * label with its text color, and formats the entry's time for the current language. The view
 * holder looks up the row's views once and derives the marker circle's radius from the marker's
 * layout height.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JalsaNor.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Graphics.Drawables;
using Android.Graphics;
using MelsaLix.Models.APIModel;
using JalsaNor.Objects;

namespace JalsaNor.Adapter
{
    public class TimeLineAdapterM : RecyclerView.Adapter
    {
        private Activity activity;
        private List<SMDLMModel> list = new List<SMDLMModel>();


        public TimeLineAdapterM(Activity activity)
        {
            this.activity = activity;
        }

        public override int ItemCount
        {
            get
            {
                return list.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            TimeLineViewHolder hold = holder as TimeLineViewHolder;

            // Recycled holders keep their old visibility, so each branch sets both connector
            // lines. With three rows, row 0 hides its top line, row 2 hides its bottom line and
            // row 1 shows both; a single row takes the first branch and keeps its bottom line.
            if (position == 0)
            {
                hold.vtopLine.Visibility = ViewStates.Gone;
                hold.vbottomLine.Visibility = ViewStates.Visible;
            }
            else if (position == list.Count - 1)
            {
                hold.vbottomLine.Visibility = ViewStates.Gone;
                hold.vtopLine.Visibility = ViewStates.Visible;
            }
            else
            {
                hold.vbottomLine.Visibility = ViewStates.Visible;
                hold.vtopLine.Visibility = ViewStates.Visible;
            }


            // Any log type not listed below shows the raw F_Value text, and colors are reset to
            // black first so a recycled row that showed an alarm test does not stay orange red.
            string value = list[position].F_Value;
            hold.tvStatus.SetTextColor(Color.Black);
            hold.tvDatetime.SetTextColor(Color.Black);

            switch (list[position].F_LogType)
            {
                case SMDLMModel.LogType.TYPE_CONNECT:
                    value = activity.Resources.GetString(Resource.String.Connect);
                    hold.tvStatus.SetTextColor(Color.Black);
                    hold.tvDatetime.SetTextColor(Color.Black);
                    break;

                case SMDLMModel.LogType.TYPE_OPEN:
                    value = activity.Resources.GetString(Resource.String.Open);
                    hold.tvStatus.SetTextColor(Color.Black);
                    hold.tvDatetime.SetTextColor(Color.Black);
                    break;

                case SMDLMModel.LogType.TYPE_SET_ON:
                    value = activity.Resources.GetString(Resource.String.Set_on);
                    hold.tvStatus.SetTextColor(Color.Black);
                    hold.tvDatetime.SetTextColor(Color.Black);
                    break;

                case SMDLMModel.LogType.TYPE_SET_OFF:
                    value = activity.Resources.GetString(Resource.String.Set_off);
                    hold.tvStatus.SetTextColor(Color.Black);
                    hold.tvDatetime.SetTextColor(Color.Black);
                    break;

                case SMDLMModel.LogType.TYPE_CLOSE:
                    value = activity.Resources.GetString(Resource.String.Close);
                    hold.tvStatus.SetTextColor(Color.Black);
                    hold.tvDatetime.SetTextColor(Color.Black);
                    break;

                case SMDLMModel.LogType.TYPE_ALARM:
                    value = activity.Resources.GetString(Resource.String.Alarm);
                    hold.tvStatus.SetTextColor(Color.Black);
                    hold.tvDatetime.SetTextColor(Color.Black);
                    break;

                case SMDLMModel.LogType.TYPE_ALARM_CLOSE:
                    value = activity.Resources.GetString(Resource.String.alarm_close);
                    hold.tvStatus.SetTextColor(Color.Black);
                    hold.tvDatetime.SetTextColor(Color.Black);
                    break;

                case SMDLMModel.LogType.TYPE_ALARM_OPEN:
                    value = activity.Resources.GetString(Resource.String.alarm_open);
                    hold.tvStatus.SetTextColor(Color.Black);
                    hold.tvDatetime.SetTextColor(Color.Black);
                    break;

                // The only log type shown in orange red instead of black.
                case SMDLMModel.LogType.TYPE_ALARM_TEST:
                    value = activity.Resources.GetString(Resource.String.alarm_test);
                    hold.tvStatus.SetTextColor(Color.OrangeRed);
                    hold.tvDatetime.SetTextColor(Color.OrangeRed);
                    break;

                case SMDLMModel.LogType.TYPE_ALARM_CANCLE:
                    value = activity.Resources.GetString(Resource.String.Panic_cancle);
                    hold.tvStatus.SetTextColor(Color.Black);
                    hold.tvDatetime.SetTextColor(Color.Black);
                    break;
            }

            hold.tvStatus.Text = value;

            // F_DateTime must hold a value, since Value throws on an empty nullable; the time is
            // converted to local time before either formatting.
            if (StorageHelper.GetLanguage() == "fa")
            {
                hold.tvDatetime.Text = PersianDateConverter.ToPersianDate(list[position].F_DateTime.Value.ToLocalTime());
            }
            else
            {
                hold.tvDatetime.Text = list[position].F_DateTime.Value.ToLocalTime().ToString();
            }


            // Runs after both texts are set because the typeface is chosen from the final text.
            hold.tvStatus.Typeface = TypefaceUtil.GetTypeFace(hold.tvStatus.Text);
            hold.tvDatetime.Typeface = TypefaceUtil.GetTypeFace(hold.tvDatetime.Text);
            hold.ivCircle.SetImageDrawable(new CircleDrawable(hold.ivCircleRadius, "#ff7752"));
        }


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.time_line_itemln, parent, false);
            TimeLineViewHolder viewHolder = new TimeLineViewHolder(view, activity);

            return viewHolder;
        }

        /// <summary>
        /// Stores the caller's list by reference and reports a change for positions 0 through its
        /// count minus one, so the caller's later edits to that list reach the adapter directly.
        /// </summary>
        public void UpdateList(List<SMDLMModel> list)
        {
            List<SMDLMModel> newList = list;

            this.list = newList;

            NotifyItemRangeChanged(0, list.Count);
        }

        /// <summary>
        /// Swaps in the given list like UpdateList but asks the view to rebind every row instead of
        /// a range.
        /// </summary>
        public void ClearList(List<SMDLMModel> list)
        {
            List<SMDLMModel> newList = list;

            this.list = newList;

            NotifyDataSetChanged();
        }

        public class TimeLineViewHolder : RecyclerView.ViewHolder
        {
            public View vtopLine;
            public View vbottomLine;
            public ImageView ivCircle;
            public TextView tvStatus;
            public TextView tvDatetime;
            public int ivCircleRadius;
            public Activity activity;

            /// <summary>
            /// Keeps the activity and resolves all child views once, so binding only assigns
            /// values.
            /// </summary>
            public TimeLineViewHolder(View itemView, Activity activity) : base(itemView)
            {
                this.activity = activity;

                FindView(itemView);
            }

            private void FindView(View itemView)
            {
                vtopLine = itemView.FindViewById<View>(Resource.Id.vtopLine);
                vbottomLine = itemView.FindViewById<View>(Resource.Id.vbottomLine);
                ivCircle = itemView.FindViewById<ImageView>(Resource.Id.ivCircle);
                tvStatus = itemView.FindViewById<TextView>(Resource.Id.tvStatus);
                tvDatetime = itemView.FindViewById<TextView>(Resource.Id.tvDatetime);
                // Half of the marker's layout height; a height of 40 gives a radius of 20.
                ivCircleRadius = ivCircle.LayoutParameters.Height / 2;
            }
        }
    }
}
