/*
 * Serves room pages to a ViewPager with a title per page. Fragments and titles sit in two lists
 * filled together, so index i of one matches index i of the other. RemoveAllFragment followed by
 * AddFragmnet calls rebuilds the set. Because GetItemPosition reports PositionNone, the pager
 * drops and recreates its pages on the next change notification. getTabView builds a custom tab
 * view from the same titles.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace JalsaNor.Adapter
{
    class RoomAdapter : FragmentStatePagerAdapter
    {
        private List<Android.Support.V4.App.Fragment> mFragmentList = new List<Android.Support.V4.App.Fragment>();
        private List<string> mFragmentTitleList = new List<string>();

        private Context context;

        public RoomAdapter(FragmentManager fm, Context context) : base(fm)
        {
            this.context = context;
        }

        public override int Count
        {
            get
            {
                return mFragmentList.Count;
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return mFragmentList[position];
        }

        public void AddFragmnet(Android.Support.V4.App.Fragment fragment, string title)
        {
            // Both lists grow together; adding to only one would misalign page titles with
            // fragments.
            this.mFragmentList.Add(fragment);
            this.mFragmentTitleList.Add(title);
        }
        public void RemoveAllFragment()
        {
            this.mFragmentList.Clear();
            this.mFragmentTitleList.Clear();
        }

        public override int GetItemPosition(Java.Lang.Object @object)
        {
            // PositionNone marks every page as changed, so a notify after a rebuild discards the
            // old pages.
            return PositionNone;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {

            return new Java.Lang.String(mFragmentTitleList[position]);
        }

        public View getTabView(int position, int textSize)
        {
            // Inflated with no root, so the view is not attached to any parent here.
            View v = LayoutInflater.FromContext(context).Inflate(Resource.Layout.custom_fragment_home_page_tab_name, null);
            TextView tv = v.FindViewById<TextView>(Resource.Id.tab_name);
            tv.Text = mFragmentTitleList[position];
            tv.TextSize = textSize;


            return v;
        }
    }
}
