/*
 * Generic RecyclerView adapter that shows square image cells for items of any type, reading their
 * data by reflection. Each item needs an int F_ID, a bool F_Selected and a string property whose
 * name is given as propImage. OnCreateViewHolder builds a BaseViewHolder that sizes its cell, and
 * OnBindViewHolder gives it the item, its image and two selection flags. A click reports the
 * item's F_ID to the listener, while ItemSelected maps an ID back to a row and marks that row's
 * image as selected.
 */
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Support.V7.Widget.RecyclerView;
using Android.Support.V7.Widget;
using System.Reflection;
using Android.App;
using JalsaNor.Interface;
using JalsaNor.Objects;
using JalsaNor.Helpers;

namespace JalsaNor.Adapter.Base
{
    public class CustomBaseAdapter<T> : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        /// <summary>
        /// The caller's list is stored by reference, so changes the caller makes to it show only
        /// after RefreshAdapter or another notify call.
        /// </summary>
        private List<T> list;
        private Activity activity;
        private IOnListItemSelected listener;
        private string propImage;
        private bool itemselected;
        /// <summary>
        /// Row whose image is marked selected; -1 means none, and only ItemSelected changes it.
        /// </summary>
        private int indexSelected = -1;

        public int width;
        public int height;

        public CustomBaseAdapter(Activity activity , List<T> list , int width , int height , IOnListItemSelected listener , string propImage)
        {
            this.activity = activity;
            this.list = list;
            this.width = width;
            this.height = height;
            this.listener = listener;
            this.propImage = propImage;
        }

        public override int ItemCount
        {
            get
            {
                return list.Count();
            }
        }

        /// <summary>
        /// Two independent selection states are applied: the item's own F_Selected flag drives the
        /// cell background, and indexSelected drives the image. Each is set in both branches
        /// because a recycled holder keeps its previous state.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            BaseViewHolder hold = holder as BaseViewHolder;

            hold.BindView(list[position]);

            if ((bool)GetPropertyValue(list[position], "F_Selected"))
            {
                hold.llParent.Selected = true;
            }
            else
            {
                hold.llParent.Selected = false;
            }

            hold.iv.SetImageDrawable(ResourceManager.SmartDrawable((string)GetPropertyValue(list[position], propImage)));

            if (indexSelected == position)
            {
                hold.iv.Selected = true;
            }
            else
            {
                hold.iv.Selected = false;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.device_model_item, parent, false);
            BaseViewHolder viewHolder = new BaseViewHolder(view, this);

            return viewHolder;
        }

        /// <summary>
        /// Throws if the property does not exist, since GetProperty then returns null; the casts at
        /// the callers also throw if the value is null or of another type.
        /// </summary>
        private object GetPropertyValue(object obj , string propertyname){
            return obj.GetType().GetProperty(propertyname).GetValue(obj);
        }

        public void RefreshAdapter()
        {
            NotifyDataSetChanged();
        }

        public class BaseViewHolder : RecyclerView.ViewHolder
        {
            T obj;

            CustomBaseAdapter<T> adapter;
            public ImageView iv;
            public LinearLayout llParent;
            Activity activity;

            public BaseViewHolder(View itemView, CustomBaseAdapter<T> adapter) : base(itemView)
            {
                activity = adapter.activity;
                this.adapter = adapter;

                FindView(ItemView);

                Init();

                itemView.Click += ItemView_Click;
            }

            private void ItemView_Click(object sender, EventArgs e)
            {

                // Uses the item given by the last BindView call, so the ID is that of the row
                // currently shown.
                Type type = obj.GetType();
                PropertyInfo prop = type.GetProperty("F_ID");
                int id = (int)prop.GetValue(obj);

                adapter.listener.ItemSelected(id);
            }

            private void Init()
            {
                ViewGroup.LayoutParams param = llParent.LayoutParameters;

                // Cells are square and one sixth of the adapter width, using integer division; a
                // width of 720 gives 120 by 120.
                param.Width = (adapter.width / 6);
                param.Height = param.Width;

                llParent.LayoutParameters = param;
            }

            private void FindView(View itemView)
            {
                iv = itemView.FindViewById<ImageView>(Resource.Id.iv);
                llParent = itemView.FindViewById<LinearLayout>(Resource.Id.llParent);
            }

            public void BindView(T obj)
            {
                this.obj = obj; 
            }
        }

        public void UnselectItem(int id)
        {
            
        }

        /// <summary>
        /// Linear scan for the first item whose F_ID equals id; for IDs 4, 7, 9 and id 7 it selects
        /// row 1, redraws all rows and returns 1. With no match it returns -1 and keeps the earlier
        /// selection.
        /// </summary>
        public int ItemSelected(int id)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if ((int)GetPropertyValue(list[i], "F_ID") == id)
                {
                    indexSelected = i;
                    NotifyDataSetChanged();
                    return i;
                }
            }

            return -1;
        }
    }
}
