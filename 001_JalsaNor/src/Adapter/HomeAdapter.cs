/*
 * Feeds a fragment pager its pages in the order AddFragment is called. Count and GetItem read the
 * same list, so a page's position is its insertion index.
 */
using System.Collections.Generic;
using Android.Support.V4.App;

namespace JalsaNor.Adapter
{
    class HomeAdapter : FragmentPagerAdapter
    {
        private List<Android.Support.V4.App.Fragment> mFragmentList = new List<Android.Support.V4.App.Fragment>();
        private List<string> mFragmentTitleList = new List<string>();
        public HomeAdapter(FragmentManager fm) : base(fm)
        {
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

        /// <summary>
        /// Pages can only be appended; nothing here removes or reorders them.
        /// </summary>
        public void AddFragment(Android.Support.V4.App.Fragment fragment)
        {
            this.mFragmentList.Add(fragment);
        }
    }
}
