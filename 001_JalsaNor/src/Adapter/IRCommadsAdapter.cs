/*
 * Lists the IR commands of one device as numbered rows with repeat and delay, and lets the user
 * delete rows. The adapter holds the command list and the device, and uses an IRFunctionTypeModel
 * to turn each command's mode and function id into a name. Each holder records its row position at
 * bind time. Its delete button removes that entry from the adapter's list, refreshes every row,
 * and tells the listener once the list is empty.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Java.Lang;
using Java.Util;
using MelsaLix;
using MelsaLix.Models;
using JalsaNor.Controller;
using JalsaNor.Models;
using System;
using System.Collections.Generic;
using static Android.Widget.CompoundButton;
using static Android.Widget.ExpandableListView;

namespace JalsaNor.Adapter
{
    public class IRCommadsAdapter : RecyclerView.Adapter
    {
        Activity activity;
        /// <summary>
        /// Public and shrunk in place by deletes, so the list object passed in loses entries along
        /// with the rows.
        /// </summary>
        public List<IRCommandModel> list;
        IRFunctionTypeModel irType;
        MelsaLix.Models.DbModel.T_Device device;
        IAllIRCommandDeleted listener;

        public IRCommadsAdapter(Activity activity, List<IRCommandModel> list, MelsaLix.Models.DbModel.T_Device device, IAllIRCommandDeleted listener)
        {
            this.activity = activity;
            this.list = list;
            this.device = device;
            this.listener = listener;

            // Built once per adapter and reused for every bind to name the function type.
            irType = new IRFunctionTypeModel(activity);
        }

        public override int ItemCount
        {
            get { return list.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as IRCommandsViewHolder;
            viewHolder.BindView(list[position], position);
            // Numbering is 1-based: position 0 shows "1. " before the function name.
            viewHolder.tvFunctionType.Text = (position + 1) + ". " + irType.GetFunctionTypeName(list[position].F_Mode, list[position].F_FunctionID, device); 
            viewHolder.tvRepeat.Text = list[position].F_Repeat.ToString();
            // F_Delay is divided by 1000 as a float, so 1500 shows as 1.5.
            viewHolder.tvDelay.Text = (list[position].F_Delay / 1000f).ToString();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(activity).Inflate(Resource.Layout.ircommand_item_layout, parent, false);
            IRCommandsViewHolder myViewHolder = new IRCommandsViewHolder(view, this);
            return myViewHolder;
        }

        /// <summary>
        /// Swaps the reference and redraws all rows; later deletes act on newList.
        /// </summary>
        public void UpdateList(List<IRCommandModel> newList)
        {
            list = newList;
            this.NotifyDataSetChanged();
        }

        public class IRCommandsViewHolder : RecyclerView.ViewHolder
        {
            public TextView tvFunctionType;
            public TextView tvRepeat;
            public TextView tvDelay;
            public ImageView ivDelete;
            IRCommadsAdapter adapter;

            /// <summary>
            /// Row index from the last BindView; the delete handler removes the entry at this
            /// index.
            /// </summary>
            int position;

            public IRCommandsViewHolder(View itemView, IRCommadsAdapter adapter) : base(itemView)
            {
                this.adapter = adapter;
                FindView(itemView);
                ivDelete.Click += IvDelete_Click;

                Helpers.TypefaceUtil typefaceUtil = new Helpers.TypefaceUtil(adapter.activity);
                typefaceUtil.setFontTest(true, itemView);
            }

            private void IvDelete_Click(object sender, EventArgs e)
            {
                adapter.list.RemoveAt(position);
                // The full refresh rebinds every row, so stored positions and the 1-based numbers
                // below the removed row move down by one.
                adapter.NotifyDataSetChanged();
                // Fires only on the delete that leaves the list empty.
                if(adapter.list.Count== 0)
                {
                    adapter.listener.AllIRCommandDeleted();
                }
            }

            void FindView(View itemView)
            {
                tvFunctionType = itemView.FindViewById<TextView>(Resource.Id.tvFunctionType);
                tvDelay = itemView.FindViewById<TextView>(Resource.Id.tvDelay);
                tvRepeat = itemView.FindViewById<TextView>(Resource.Id.tvRepeat);
                ivDelete = itemView.FindViewById<ImageView>(Resource.Id.ivDelete);
            }

            /// <summary>
            /// Only the position is kept; the model argument is not stored.
            /// </summary>
            public void BindView(IRCommandModel model, int position)
            {
                this.position = position;
            }

            
        }

        public interface IAllIRCommandDeleted
        {
            void AllIRCommandDeleted();
        }
    }
}
