/*
 * Lists the users a device is shared with and opens a yes/no confirmation dialog for a user when
 * that row's delete icon is tapped. The dialog settings are passed through
 * DBContext.SetObjectKeeper rather than through the intent. DialogActivity is started for a
 * result, so the answer returns to the hosting activity under request code 14.
 */
using System;
using System.Collections.Generic;


using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.APIModel;
using static JalsaNor.Helpers.NordaDor;

namespace JalsaNor.Adapter
{
    public class DeviceShareAdapter : RecyclerView.Adapter
    {
        List<SMDSModel> sharedList;
        Activity activity;
        public DeviceShareAdapter(Activity mActivity, List<SMDSModel> list)
        {
            this.activity = mActivity;
            sharedList = list;
        }
        public override int ItemCount => sharedList.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;
          


            // The row shows F_UserMobileInfo, and its typeface is picked from that text.
            viewHolder.textView.Text = sharedList[position].F_UserMobileInfo;
            viewHolder.textView.Typeface = TypefaceUtil.GetTypeFace(viewHolder.textView.Text);


            // The handler from an earlier bind is removed, so a recycled holder keeps only one.
            if (viewHolder.clickHandler != null)
                viewHolder.llIcon.Click -= viewHolder.clickHandler;
            // The handler captures position at bind time and reads sharedList at that index when
            // tapped. F_ItemID is set to the same mobile info that the row displays.
            viewHolder.clickHandler = (sender, e) =>
            {
                Intent intent = new Intent(activity, typeof(DialogActivity));
                DialogModel dialogModel = new DialogModel()
                {
                    F_DialogPosition = DialogPosition.centerDialog,
                    F_ButtonType = ButtonType.Yes_No,
                    F_Content = activity.Resources.GetString(Resource.String.DelScene_Tip) + sharedList[position].F_UserMobileInfo + activity.Resources.GetString(Resource.String.DeviceShared_Message),
                    F_ItemID = sharedList[position].F_UserMobileInfo,
                    F_FloatingMode = true

                };
                // The model is stored before the activity starts, because DialogActivity is
                // launched with a bare intent that carries no extras.
                DBContext.SetObjectKeeper(dialogModel);
                activity.StartActivityForResult(intent, 14);
            };
            viewHolder.llIcon.Click += viewHolder.clickHandler;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.device_shared_model, parent, false);
            ViewHolder viewHolder = new ViewHolder(view, parent.Context );

            return viewHolder;
        }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView textView;
            public LinearLayout llIcon;
            /// <summary>
            /// Kept on the holder so the next bind can unsubscribe it. A new lambda instance would
            /// not match the one already attached to Click.
            /// </summary>
            public EventHandler clickHandler;
            public ViewHolder(View itemView, Context context) : base(itemView)
            {
                textView = itemView.FindViewById<TextView>(Resource.Id.tv_shared_name);
                llIcon = itemView.FindViewById<LinearLayout>(Resource.Id.ll_delicon);
          
            }
        }
    }
}
