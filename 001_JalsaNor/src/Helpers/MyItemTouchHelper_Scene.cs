/*
 * Drag-and-drop reordering for the scene list: as a dragged row crosses another, swap exchanges
 * the two T_Scene entries in the fragment's senarioList and the SenarioAdapter is told of the
 * move, so list order and screen order change together.
 */
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using JalsaNor.Adapter;
using JalsaNor.Fragments;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Helpers
{
    public class MyItemTouchHelper_Scene : ItemTouchHelper.Callback
    {
        SenarioAdapter adapter;
        /// <summary>
        /// The fragment owns senarioList; the swaps here change that list in place.
        /// </summary>
        SmartFragment smartFragment;
        public MyItemTouchHelper_Scene(SenarioAdapter madapter, SmartFragment fragment)
        {
            this.smartFragment = fragment;
            this.adapter = madapter;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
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
            // false keeps ItemTouchHelper from calling OnMoved, since the list and adapter are
            // already updated.
            return false;
        }
        public void swap(int indexA, int indexB)
        {
            // A target position of -1 or past the end leaves the list unchanged; indexA is taken
            // as valid.
            if (indexB > -1 && indexB < smartFragment.senarioList.Count)
            {
                T_Scene tempModel = smartFragment.senarioList[indexA];
                smartFragment.senarioList[indexA] = smartFragment.senarioList[indexB];
                smartFragment.senarioList[indexB] = tempModel;
            }
        }
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {

        }
    }
}
