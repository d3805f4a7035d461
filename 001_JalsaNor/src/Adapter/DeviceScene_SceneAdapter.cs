/*
 * Lists scenes and highlights at most one of them. A tap on a row reads the bound scene's F_ID and
 * passes it to the IOnListItemSelected listener. The highlight itself moves only when SelectedItem
 * is called with a matching ID, which stores the position and rebinds every row.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Interface;
using JalsaNor.Models;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Adapter
{
    public class DeviceScene_SceneAdapter : RecyclerView.Adapter
    {
        Activity activity;
        private List<T_Scene> list;
        IOnListItemSelected listener;

        /// <summary>
        /// Position of the highlighted scene. -1 matches no position, so no row is highlighted
        /// until SelectedItem finds an ID.
        /// </summary>
        int index = -1;
        public DeviceScene_SceneAdapter(Activity activity, List<T_Scene> list, IOnListItemSelected listener)
        {
            this.list = list;
            this.activity = activity;
            this.listener = listener;
        }
        public override int ItemCount => list.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;

            // The holder keeps the scene it shows, so its click handler reads the ID of the
            // current item and not of whatever it showed before recycling.
            viewHolder.BindView(list[position]);
            viewHolder.tvSceneName.Text = list[position].F_SceneName;
            viewHolder.tvSceneName.Typeface = TypefaceUtil.GetTypeFace(viewHolder.tvSceneName.Text);
            if (index == position)
            {
                viewHolder.llParent.SetBackgroundColor(Color.ParseColor("#FF5722"));
            }
            else
            {
                viewHolder.llParent.SetBackgroundColor(Color.ParseColor("#ffffff"));
            }
           


        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.device_scene_scene_model, parent, false);
            ViewHolder viewHolder = new ViewHolder(view, parent.Context , listener);
            return viewHolder;
        }

        /// <summary>
        /// Scans from the start and stops at the first scene whose F_ID equals id. For IDs 5, 8, 9
        /// and id 8 it returns 1 and highlights row 1. An ID that is not found returns -1 and
        /// leaves the previous highlight as it is.
        /// </summary>
        public int SelectedItem(int id)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if(list[i].F_ID == id)
                {
                    index = i;
                    NotifyDataSetChanged();
                    return i;
                }
            }
            return -1;
        }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            T_Scene obj;
            public TextView tvSceneName;
            public LinearLayout llParent;
            public IOnListItemSelected listener;
            public ViewHolder(View itemView, Context context , IOnListItemSelected listener) : base(itemView)
            {
                tvSceneName = itemView.FindViewById<TextView>(Resource.Id.tv_sceneName);
                llParent = itemView.FindViewById<LinearLayout>(Resource.Id.ll_parent);
                itemView.Click += ItemView_Click;
                this.listener = listener;
            }

            /// <summary>
            /// The F_ID property is read by reflection on the bound object's runtime type and
            /// unboxed as Int32, so BindView must have run before the first tap.
            /// </summary>
            private void ItemView_Click(object sender, EventArgs e)
            {

                Type t = obj.GetType();

                PropertyInfo p_Id = t.GetProperty("F_ID");
                var IDValue = (Int32)p_Id.GetValue(obj);
               
                listener.ItemSelected(IDValue);
            }

            public void BindView(T_Scene obj)
            {
                this.obj = obj;

            }
        }

    }

}
