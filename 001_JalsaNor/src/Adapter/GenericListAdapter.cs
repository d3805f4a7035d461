/*
 * Binds a list of (label, id) pairs to tappable rows that each open one configured activity. The
 * adapter owns the pairs, the target activity type and an optional extra. OnCreateViewHolder
 * builds a GenericListViewHolder that keeps a back-reference to the adapter, and OnBindViewHolder
 * hands the holder its current pair. A row tap then starts the target activity with the pair's id
 * and, if set, the extra pair. Both the adapter's settings and the holder's pair are read at tap
 * time.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Java.Lang;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using JalsaNor.Helpers;
using MelsaLix.Models;
using JalsaNor.Controller;
using JalsaNor.Handlers;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Adapter
{
    public class GenericListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Item1 is the label key shown in the row; Item2 is the id passed on as the paramitem
        /// extra.
        /// </summary>
        List<(string, int)> GenericList;
        Activity activity;
        /// <summary>
        /// Chooses each row's image visibility and arrow drawable. It is read in OnBindViewHolder,
        /// so a change shows only on rows bound afterwards.
        /// </summary>
        public bool ShowImage = false;
        public System.Type activityType;
        /// <summary>
        /// Read as key,value at tap time: for example "mode,edit" adds the extra mode with value
        /// edit. When null, only paramitem is sent.
        /// </summary>
        public string extraParams;
        public GenericListAdapter(Activity mactivity, List<(string, int)> items, System.Type atype, string extraparams)
        {
            GenericList = items;
            activity = mactivity;
            activityType = atype;
            this.extraParams = extraparams;
        }

        public override int ItemCount
        {
            get
            {
                return GenericList.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as GenericListViewHolder;
            viewHolder.SetItem(GenericList[position]);

            // Both branches set visibility and arrow, so a recycled row never keeps the other
            // mode's look.
            if (ShowImage)
            {
                viewHolder.ivImage.Visibility = ViewStates.Visible;
                viewHolder.ivArrow.SetBackgroundResource(Resource.Drawable.ic_arrow_medium_blue);
            }
            else {
                viewHolder.ivImage.Visibility = ViewStates.Gone;
                viewHolder.ivArrow.SetBackgroundResource(Resource.Drawable.ic_arrow_blue_white);
            }

            // Dual Language
            string text = Helpers.ResourceManager.getTextViewStringFromResources(GenericList[position].Item1, activity, StorageHelper.GetLanguage());
            // IsNullOrWhiteSpace already covers the empty case, so any blank lookup result falls
            // back to the raw Item1 label.
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
                viewHolder.tvName.Text = GenericList[position].Item1;
            else
                viewHolder.tvName.Text = text;

            // Runs after Text is final, so the typeface is picked from the text actually shown
            // rather than the lookup key.
            viewHolder.tvName.Typeface = TypefaceUtil.GetTypeFace(viewHolder.tvName.Text);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(activity).Inflate(Resource.Layout.generic_list_item, parent, false);
            TypefaceUtil typefaceUtil = new TypefaceUtil(activity);
            // Font setup runs once per created row here, not on every bind; tvName's typeface is
            // set again per bind.
            typefaceUtil.setFontTest(true, view);
            GenericListViewHolder myViewHolder = new GenericListViewHolder(view, this, activity);

            return myViewHolder;
        }
    }

    public class GenericListViewHolder : RecyclerView.ViewHolder
    {
        public TextView tvName;
        public RelativeLayout rlItem;
        public ImageView ivImage;
        public ImageButton ivArrow;
        Activity activity;
        (string, int) item;
        GenericListAdapter adapter;
        public GenericListViewHolder(View itemView, RecyclerView.Adapter radapter, Activity mActivty) : base(itemView)
        {
            tvName = itemView.FindViewById<TextView>(Resource.Id.tvName);
            rlItem = itemView.FindViewById<RelativeLayout>(Resource.Id.genericRelativeLayoutItem);
            ivImage = itemView.FindViewById<ImageView>(Resource.Id.ivImage);
            ivArrow = itemView.FindViewById<ImageButton>(Resource.Id.ivArrowItem);
            adapter = (GenericListAdapter)radapter;
            activity = mActivty;
            // The handler is attached once per holder and reads item at tap time, so it sends the
            // pair from the latest SetItem call.
            rlItem.Click += (s, e) =>
            {
                Intent intent = new Intent(activity, adapter.activityType);
                // Item2 travels as a string, so an id of 42 arrives as "42".
                intent.PutExtra("paramitem", item.Item2.ToString());
                if (adapter.extraParams != null)
                {
                    intent.PutExtra(adapter.extraParams.Split(',')[0], adapter.extraParams.Split(',')[1]);
                }
                activity.StartActivity(intent);
            };
        }

        public void SetItem((string, int) itm)
        {
            item = itm;
        }
    }
}
