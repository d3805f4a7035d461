/*
 * Lists rooms as rows that switch between a normal mode and a sort mode in which each row shows a
 * remove icon. The adapter holds the room list and two flags, both set by SortMode. Each
 * RoomListViewHolder reads the sort flag back through GetSortInfo to decide whether a row tap does
 * anything. Outside sort mode, a tap either opens the room editor or, when the hosting
 * RoomManagementController is picking a device position, passes it the room's ID. Removal goes
 * through a yes/no dialog whose result returns to the host activity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Java.Lang;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using JalsaNor.Controller;
using JalsaNor.Models;
using JalsaNor.Helpers;
using MelsaLix.Models.DbModel;
using MelsaLix;
using Android.Graphics;

namespace JalsaNor.Adapter
{
    public class RoomsListAdapter : RecyclerView.Adapter
    {
        List<T_Room> roomList;
        Activity activity;

        public bool SortClicked = false;

        /// <summary>
        /// When true and not in sort mode, rows show no arrow.
        /// </summary>
        bool DeviceRoomLocation = false;

        public RoomsListAdapter(Activity mactivity, List<T_Room> rooms)
        {
            roomList = rooms;
            activity = mactivity;
        }

        public override int ItemCount
        {
            get
            {
                return roomList.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as RoomListViewHolder;

            viewHolder.SetRoom(roomList[position]);
            // Sort mode shows the remove icon with the medium arrow. Otherwise the icon is hidden
            // and the arrow is cleared with resource 0 when DeviceRoomLocation is set, or shown
            // blue-white when it is not.
            if (SortClicked)
            {
                viewHolder.ivRemove.Visibility = ViewStates.Visible;
                viewHolder.ivArrow.SetBackgroundResource(Resource.Drawable.ic_arrow_medium_blue);
            }
            else
            {
                viewHolder.ivRemove.Visibility = ViewStates.Gone;
                if (DeviceRoomLocation)
                {
                    viewHolder.ivArrow.SetBackgroundResource(0);
                }
                else
                {
                    viewHolder.ivArrow.SetBackgroundResource(Resource.Drawable.ic_arrow_blue_white);
                }
                
            }

            // Dual Language
            string text = ResourceManager.getTextViewStringFromResources(roomList[position].F_Name, activity, StorageHelper.GetLanguage());
            // A blank translation falls back to F_Name, so the row shows the stored name whenever
            // the lookup finds nothing.
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
                viewHolder.tvName.Text = roomList[position].F_Name;
            else
                viewHolder.tvName.Text = text;

            viewHolder.tvName.Typeface = TypefaceUtil.GetTypeFace(viewHolder.tvName.Text);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(activity).Inflate(Resource.Layout.room_item_layout, parent, false);
            TypefaceUtil typefaceUtil = new TypefaceUtil(activity);
            typefaceUtil.setFontTest(true, view);

            RoomListViewHolder myViewHolder = new RoomListViewHolder(view, this, activity);

            return myViewHolder;
        }

        /// <summary>
        /// Both flags are set before NotifyDataSetChanged, so every rebound row sees the new mode.
        /// </summary>
        public void SortMode(bool hasMove, bool deviceLocation)
        {
            DeviceRoomLocation = deviceLocation;
            SortClicked = hasMove;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Only swaps the reference; rows show the new rooms once the caller notifies the adapter
        /// or rows rebind.
        /// </summary>
        public void UpdateRoomList(List<T_Room> roomModels)
        {
            roomList = roomModels;
        }

        public bool GetSortInfo() {
            return SortClicked;
        }
    }

    public class RoomListViewHolder : RecyclerView.ViewHolder
    {        
        public TextView tvName;
        public RelativeLayout rlItem;
        public ImageView ivRemove;
        public ImageButton ivArrow;
        Activity activity;
        MelsaLix.Models.DbModel.T_Room room;
        RoomsListAdapter adapter;
        public RoomListViewHolder(View itemView, RecyclerView.Adapter radapter, Activity mActivty) : base(itemView)
        {
            tvName = itemView.FindViewById<TextView>(Resource.Id.tvName);
            rlItem = itemView.FindViewById<RelativeLayout>(Resource.Id.roomRelativeLayoutItem);
            ivRemove = itemView.FindViewById<ImageView>(Resource.Id.ivRemove);
            ivArrow = itemView.FindViewById<ImageButton>(Resource.Id.ivArrowItem);
            adapter = (RoomsListAdapter)radapter;
            activity = mActivty;
            // The dialog carries the room ID as F_ItemID and returns to the activity under
            // RemoveRoom; nothing is deleted here.
            ivRemove.Click += (s, e) =>
            {
                Intent intent = new Intent(activity, typeof(DialogActivity));
                var data = new DialogModel();
                data.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
                data.F_ButtonType = NordaDor.ButtonType.Yes_No;
                data.F_Content = activity.Resources.GetString(Resource.String.BubbleDelRoomPart1) + " "  + room.F_Name + " "+activity.Resources.GetString(Resource.String.BubbleDelRoomPart2);
                data.F_ItemID = room.F_ID.ToString();
                data.F_FloatingMode = true;
                DBContext.SetObjectKeeper(data);
                activity.StartActivityForResult(intent, (int)ActivityResultEnum.RemoveRoom);
            };

            itemView.Click += (s, e) => {
                // In sort mode a row tap is ignored, leaving only the remove icon active.
                if(!adapter.GetSortInfo()) // for item edition
                {
                   // The host activity must be a RoomManagementController, or this cast throws on
                   // the tap.
                   RoomManagementController controller = (RoomManagementController)activity;
                    if (!controller.IsForDevicePosition())
                    {
                        Intent intent = new Intent(activity, typeof(AddRoomActivity));
                        intent.PutExtra("AddRoomControllerOrigin", "EditRoom");
                        // Sends the displayed text, which is the translated name when the lookup
                        // succeeded, not necessarily F_Name.
                        intent.PutExtra("Name", tvName.Text);
                        intent.PutExtra("ID", room.F_ID);
                        activity.StartActivity(intent);
                    }
                    else
                    {
                        controller.SetDevicePosition(room.F_ID);
                    }
                }
            };
        }

        /// <summary>
        /// Called on each bind, so the click handlers, attached once, act on the room currently
        /// shown.
        /// </summary>
        public void SetRoom(MelsaLix.Models.DbModel.T_Room item)
        {
            room = item;
        }
    }
}
