/*
 * Shows device categories as a selectable list and reports the chosen category's ID to a callback.
 * Tapping a row moves the highlight to that row, redraws the old and new rows, then calls the
 * listener with the row's F_ID. OnBindViewHolder colours each row by comparing its position with
 * the stored selection.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JalsaNor.Helpers;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Adapter

    {
    public class CategoryAdapter : RecyclerView.Adapter
    {
        Context mContext;
        List<T_DeviceCategory> list = new List<T_DeviceCategory>();
        /// <summary>
        /// Position of the highlighted row. As an int field it starts at 0, so the first category
        /// shows as selected before any tap.
        /// </summary>
        int row_index;
        public interface OnCategoryClicked
        {
            void CategoryClicked(int categoryID);
        }
        /// <summary>
        /// Receives the F_ID of each tapped category. It is called on every tap, including a tap on
        /// the row that is already selected.
        /// </summary>
        OnCategoryClicked CategoryClickListener;
        public CategoryAdapter(Context context, List<T_DeviceCategory> categoryModels, OnCategoryClicked categoryClickedListener)
        {
            this.list = categoryModels;
            this.mContext = context;
            this.CategoryClickListener = categoryClickedListener;
        }

        public override int ItemCount => list.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            CustomViewHolder viewHolder = holder as CustomViewHolder;

            // The label comes from a resource lookup keyed by F_LocalName and the stored language.
            // The typeface is then chosen from that resolved text.
            viewHolder.textView.Text = ResourceManager.getTextViewStringFromResources(list[position].F_LocalName, mContext,StorageHelper.GetLanguage());

            viewHolder.textView.Typeface = TypefaceUtil.GetTypeFace(viewHolder.textView.Text);
                       

            if (row_index == position)
            {

                viewHolder.textView.SetTextColor(Color.ParseColor("#FF5722"));
                viewHolder.linearLayout.Selected = true;

            }
            else
            {
                viewHolder.linearLayout.Selected = false;
                viewHolder.textView.SetTextColor(Color.ParseColor("#000000"));
            }

        }

        /// <summary>
        /// Both the old and new positions are notified, so the old row loses its colour and the new
        /// one gains it. Moving from index 0 to index 2 rebinds rows 0 and 2.
        /// </summary>
        private void SelectIndex(int index,int categoryID)
        {
            NotifyItemChanged(row_index);
            row_index = index;
            NotifyItemChanged(row_index);
            CategoryClickListener.CategoryClicked(categoryID);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.temperature_model, parent, false);
            CustomViewHolder viewHolder = new CustomViewHolder(view, mContext);

            // One handler per holder; the ID and the highlight both follow AdapterPosition.
            viewHolder.linearLayout.Click += (s, e) =>
            {
                int pos = viewHolder.AdapterPosition;
                if (pos != RecyclerView.NoPosition)
                    SelectIndex(pos, list[pos].F_ID);
            };

            return viewHolder;
        }
    }

    public class CustomViewHolder : RecyclerView.ViewHolder
    {
        public TextView textView;
        public LinearLayout linearLayout;

        public CustomViewHolder(View itemView, Context context) : base(itemView)
        {
            textView = itemView.FindViewById<TextView>(Resource.Id.tv_tempModel);
            linearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.ll_tempParent);
         
        }
    }
}
