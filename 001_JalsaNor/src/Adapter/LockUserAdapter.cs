/*
 * Lists lock users as rows of name and ID, marks admin entries, and offers a delete action per
 * row. OnBindViewHolder gives each holder the activity and the user model, then SetStyle styles
 * the row from the user's ID. The delete icon hands a yes/no DialogModel to
 * DBContext.SetObjectKeeper and starts DialogActivity for a result tagged DeleteLockUser. Nothing
 * here removes the user; the outcome returns to the hosting activity with F_ItemID holding the
 * user ID.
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


namespace JalsaNor.Adapter
{
    public class LockUserAdapter : RecyclerView.Adapter
    {
        List<AccessControlLockUsersModel> LockUserList;
        Activity activity;
        
        public LockUserAdapter(Activity mActivity, List<AccessControlLockUsersModel> list)
        {
            activity = mActivity;
            LockUserList = list;
        }

        public override int ItemCount
        {
            get
            {
                return LockUserList.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as LockUserAdapter.ViewHolder;
            // The click handler reads activity and lockModel when tapped, so both must be set here
            // before any tap on this row.
            viewHolder.activity = activity;
            viewHolder.lockModel = LockUserList[position];
            // Shown as name, then the ID in spaced parentheses: a user with ID 12 reads "Name ( 12
            // ) ".
            viewHolder.textView.Text = LockUserList[position].Name + " ( " + LockUserList[position].ID.ToString() + " ) ";            
            viewHolder.textView.Typeface = TypefaceUtil.GetTypeFace(viewHolder.textView.Text);
            viewHolder.adminMode.Typeface = TypefaceUtil.GetTypeFace(viewHolder.adminMode.Text);
            viewHolder.SetStyle();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.lock_user_item_layout, parent, false);
            LockUserAdapter.ViewHolder myViewHolder = new LockUserAdapter.ViewHolder(view, parent.Context);

            return myViewHolder;

        }

       
        public class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView textView;
            public TextView adminMode;
            public LinearLayout llIcon;
            public bool first = false;
            public AccessControlLockUsersModel lockModel;
            public Activity activity;

            public ViewHolder(View itemView, Context context) : base(itemView)
            {
                textView = itemView.FindViewById<TextView>(Resource.Id.tvLockUserDisplay);
                adminMode = itemView.FindViewById<TextView>(Resource.Id.tvLockUserAdminMode);
                llIcon = itemView.FindViewById<LinearLayout>(Resource.Id.llLockMenuIcon);
                // Attached once per holder; on a tap it uses whichever user model was bound most
                // recently.
                llIcon.Click += (sender, e) =>
                {
                    Intent intent = new Intent(activity, typeof(DialogActivity));
                    var data = new DialogModel();
                    data.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                    data.F_ButtonType = NordaDor.ButtonType.Yes_No;
                    // Message is part 1, the user name and part 2, joined with single spaces.
                    data.F_Content = activity.Resources.GetString(Resource.String.LblUserDelMsgBoxPart1) + " " + lockModel.Name + " " + activity.Resources.GetString(Resource.String.LblUserDelMsgBoxPart2);
                    data.F_ItemID = lockModel.ID.ToString();
                    data.F_FloatingMode = true;
                    DBContext.SetObjectKeeper(data);
                    // Started through the activity, so the dialog's result comes back to that
                    // activity under this request code.
                    activity.StartActivityForResult(intent, (int)ActivityResultEnum.DeleteLockUser);
                };                
            }

            public void SetStyle()
            {
                try
                {
                    // A holder that has not been bound yet has no model and is left unstyled.
                    if(lockModel != null)
                    {
                        // IDs below 10 count as admin. ID 9 gets the admin label and a grey name;
                        // ID 10 gets an empty label and a black name.
                        if (lockModel.ID < 10)
                        {
                            adminMode.Text = activity.Resources.GetString(Resource.String.AdminMode);
                            adminMode.SetTextColor(activity.Resources.GetColor(Resource.Color.SubGreen));
                            textView.SetTextColor(activity.Resources.GetColor(Resource.Color.FImageGray));
                        }
                        else
                        {
                            // Both branches set the label and both colours, so a recycled row
                            // drops the previous user's styling.
                            adminMode.Text = "";
                            adminMode.SetTextColor(activity.Resources.GetColor(Resource.Color.SubGreen));
                            textView.SetTextColor(Color.Black);
                        }
                    }

                }
                catch (Exception e)
                {

                }
            }
        }
    }
}
