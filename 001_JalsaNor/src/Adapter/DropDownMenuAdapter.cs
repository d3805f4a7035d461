/*
 * Fills a drop-down menu with a title, icon and divider for each entry and reports the tapped
 * row's position to an ItemClicked listener. The listener is supplied separately through
 * seItemSelectedListener. Each holder's click handler reads AdapterPosition at tap time, so it
 * reports the row's current position rather than the one it was bound at.
 */
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using JalsaNor.Models;
using Android.Graphics;
using MelsaLix.Models.APIModel;
using JalsaNor.Helpers;

namespace JalsaNor.Adapter
{
    public class DropDownMenuAdapter : RecyclerView.Adapter
    {

        List<DropDownMenuModel> list;
        Context context;

        public DropDownMenuAdapter(Context c, List<DropDownMenuModel> listModel)
        {
            context = c;
            list = listModel;
        }



        /// <summary>
        /// Implemented by the menu's owner. rvIItemClicked receives a zero-based position into the
        /// list given to the constructor.
        /// </summary>
        public interface ItemClicked
        {
            void rvIItemClicked(int position);
        }
        ItemClicked item;
        public override int ItemCount => list.Count;

       

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            MenuViewHolder viewHolder = holder as MenuViewHolder;


            viewHolder.tvTitle.Text = list[position].title;
            viewHolder.tvTitle.Typeface = TypefaceUtil.GetTypeFace(list[position].title);
            viewHolder.ivIcon.SetImageResource(list[position].iconRes);

            // The last entry hides its divider line; in a list of four items this is position 3.
            if(list.Count-1 == position)
            {
                viewHolder.line.Visibility = ViewStates.Gone;
            }

            
            // The listener must be set before the first tap, or item is null. The click handler
            // is attached once per holder in OnCreateViewHolder.
            
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.drop_down_menu_listview, parent, false);
            MenuViewHolder vh = new MenuViewHolder(view);
            vh.llparent.Click += (s, e) =>
            {
                // NoPosition is skipped, so a tap during a layout change or a removal does not
                // index a stale row.
                if (vh.AdapterPosition != RecyclerView.NoPosition)
                {
                    item.rvIItemClicked(vh.AdapterPosition);
                }
            };


            return vh;
        }

        public void seItemSelectedListener(ItemClicked itemListener)
        {
            item = itemListener;

        }

        /// <summary>
        /// All four views are looked up once per inflated row and reused on each bind.
        /// </summary>
        public class MenuViewHolder : RecyclerView.ViewHolder
        {      
            public TextView tvTitle;
            public ImageView ivIcon;
            public View line;
            public LinearLayout llparent;
            public MenuViewHolder(View itemView) : base(itemView)
            {
                tvTitle = itemView.FindViewById<TextView>(Resource.Id.tvTitle);
                ivIcon = itemView.FindViewById<ImageView>(Resource.Id.ivIcon);
                line = itemView.FindViewById<View>(Resource.Id.itemLine);
                llparent = itemView.FindViewById<LinearLayout>(Resource.Id.ll_parent);

                

            }

        }
        



    }
}
