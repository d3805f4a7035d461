/*
 * Drag-and-drop reordering for the rooms list: ItemTouchHelper calls OnMove as a dragged row
 * crosses another, swap exchanges the two entries in the static RoomManagementController.rooms
 * list, and the adapter is then told of the move.
 */
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using JalsaNor.Adapter;
using JalsaNor.Controller;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Helpers
{
    public class MyItemTouchHelper : ItemTouchHelper.Callback
    {
        RoomsListAdapter adapter;
        public MyItemTouchHelper(RoomsListAdapter madapter)
        {
            this.adapter = madapter;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // Rows drag vertically; swiping is allowed only upward.
            int dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down;
            int swipeFlags = ItemTouchHelper.Up;
            return ItemTouchHelper.Callback.MakeMovementFlags(dragFlags, swipeFlags);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder dragged, RecyclerView.ViewHolder target)
        {
            int posDragged = dragged.AdapterPosition;
            int posTarget = target.AdapterPosition;
            swap(posDragged, posTarget);
            adapter.NotifyItemMoved(posDragged, posTarget);
            // The list and adapter are already updated, and false keeps ItemTouchHelper from
            // calling OnMoved.
            return false;
        }
        public void swap(int indexA, int indexB)
        {
            // indexA is taken as valid; a target of -1 or past the end leaves the list as it is. A
            // long drag arrives as a series of swaps, one per OnMove.
            if (indexB > -1 && indexB < RoomManagementController.rooms.Count)
            {
                T_Room tempModel = RoomManagementController.rooms[indexA];
                RoomManagementController.rooms[indexA] = RoomManagementController.rooms[indexB];
                RoomManagementController.rooms[indexB] = tempModel;
            }
        }
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // Rebinds the swiped row so it returns to its place; nothing is removed from the list.
            adapter.NotifyItemChanged(viewHolder.AdapterPosition);
        }
    }
}
