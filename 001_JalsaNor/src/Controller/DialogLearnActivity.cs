/*
 * Shows a floating yes/no dialog built from a DialogModel taken from DBContext's object keeper.
 * Yes finishes with Result.Ok and No with Result.Canceled, so the caller's OnActivityResult sees
 * the choice. When no model can be found, no layout is set and no listeners are attached.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Models;
using MelsaLix.Models.DbModel;
using System.Collections.Generic;

namespace JalsaNor.Controller
{
    [Activity(Label = "DialogLearnActivity", Theme = "@style/FloatingModalTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class DialogLearnActivity : BaseActivity, Android.Views.View.IOnClickListener
    {
        DialogModel dialog;
        LinearLayout llContent;
        TextView tvAgree;
        TextView tvDisagree;
        ImageView iv;
        TextView tv;
        public void FindView()
        {
            llContent = FindViewById<LinearLayout>(Resource.Id.ll_content);
            tvAgree = FindViewById<TextView>(Resource.Id.tv_Agree);
            tvDisagree = FindViewById<TextView>(Resource.Id.tv_Disagree);
            iv = FindViewById<ImageView>(Resource.Id.iv_bg);
            tv = FindViewById<TextView>(Resource.Id.tv);
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            dialog = MelsaLix.Models.DbModel.DBContext.GetObjectKeeper<DialogModel>();
            // Fallback used when the keeper holds a list rather than a single model. The last
            // element that casts to DialogModel is used and then removed from the list. If no
            // element casts, nothing is removed. A null list would throw.
            if (dialog == null)
            {
                List<object> objectLst = MelsaLix.Models.DbModel.DBContext.GetObjectKeeper<List<object>>();
                int thisIndex = -1;
                for (int i = 0; i < objectLst.Count; i++)
                {
                    try
                    {
                        // A cast that fails throws and is skipped. A null element also casts, so
                        // it counts as a match and leaves dialog null.
                        dialog = (DialogModel)objectLst[i];
                        thisIndex = i;
                    }
                    catch (System.Exception) { }
                }
                if (thisIndex >= 0)
                    objectLst.RemoveAt(thisIndex);
                // The list is written back to the keeper even when nothing was removed.
                MelsaLix.Models.DbModel.DBContext.SetObjectKeeper(objectLst);
            }
            if (dialog != null)
            {
                SetContentView(Resource.Layout.DailogLearn);
                FindView();
                Listener();
                // Touching outside closes the dialog only when F_FloatingMode is true. Closing
                // that way sets no result, so the caller receives Android's default Canceled.
                this.SetFinishOnTouchOutside(dialog.F_FloatingMode);
                tv.Text = dialog.F_Content;
                // Button labels come from resources; only the message text comes from the model.
                tvAgree.Text = this.Resources.GetString(Resource.String.msg_yes);
                tvDisagree.Text = this.Resources.GetString(Resource.String.msg_No);
                Helpers.TypefaceUtil tf = new Helpers.TypefaceUtil(this);
                tf.setFontTest(false);
            }
        }

        private void Listener()
        {
            tvAgree.SetOnClickListener(this);
            tvDisagree.SetOnClickListener(this);
        }

        /// <summary>
        /// Each button sets its result before Finish, so the result is delivered as the activity
        /// ends. Clicks on other views fall through without effect.
        /// </summary>
        public void OnClick(Android.Views.View v)
        {
            switch (v.Id)
            {
                case Resource.Id.tv_Agree:
                    SetResult(Result.Ok);
                    this.Finish();
                    break;
                case Resource.Id.tv_Disagree:
                    SetResult(Result.Canceled);
                    this.Finish();
                    break;
            }
        }
    }
}
