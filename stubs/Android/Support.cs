// Part of the Android stand-in: the support libraries — fragments and their activity, pager, tabs, recycler view, constraint layout, card and scroll views.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AView = Android.Views.View;

namespace Android.Support.V4.App
{
    /// <summary>A fragment: the fragment manager of its activity creates its view (OnCreateView) and moves it through the activity's lifecycle.</summary>
    public class Fragment : Java.Lang.Object
    {
        internal int State;

        public Fragment() { }

        public FragmentActivity Activity { get; internal set; }
        public virtual Context Context => Activity;
        public FragmentManager FragmentManager { get; internal set; }
        public AView View { get; internal set; }
        public Bundle Arguments { get; set; }
        public bool IsAdded => Activity != null;
        public bool IsResumed => State == 3;

        public virtual Resources Resources => (Activity ?? throw new InvalidOperationException("Fragment " + GetType().Name + " not attached to Activity")).Resources;

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual AView OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(AView view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

        public void RequestPermissions(string[] permissions, int requestCode) => HostDriver.Current.RequestPermissions(permissions, (code, granted) => OnRequestPermissionsResult(code, permissions, granted), requestCode);

        /// <summary>
        /// Throws NullReferenceException here when the fragment is not added. The support library
        /// throws IllegalStateException, saying the fragment is not attached to an activity.
        /// </summary>
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        /// <summary>The result comes back to this fragment through its activity's OnActivityResult (base), as on Android.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityFromFragment(this, intent, requestCode);
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager manager;

        public FragmentActivity() { }

        public virtual FragmentManager SupportFragmentManager => manager ?? (manager = new FragmentManager(this));

        internal int Phase = -1;

        internal override void Dispatch(Lifecycle phase)
        {
            Phase = (int)phase;
            manager?.MoveAll();
        }

        internal void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            int index = SupportFragmentManager.Fragments.IndexOf(fragment) + 1;
            // Request codes wider than 16 bits are silently masked here, while the support library
            // throws IllegalArgumentException for them. A negative code passes unchanged with no
            // fragment index, so no fragment gets its result.
            StartActivityForResult(intent, requestCode < 0 ? requestCode : (index << 16) | (requestCode & 0xffff));
        }

        /// <summary>Hands results meant for a fragment (request code with its index in the high bits) to that fragment.</summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            int index = (requestCode >> 16) - 1;
            var fragments = SupportFragmentManager.Fragments;
            if (index >= 0 && index < fragments.Count) fragments[index].OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
        }
    }

    /// <summary>The fragments of one activity, kept in the state of the activity (created, started, resumed).</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity host) => Host = host;

        internal FragmentActivity Host { get; }

        /// <summary>A copy of the added fragments, as the support library's getFragments() gives: changing it changes nothing.</summary>
        public virtual IList<Fragment> Fragments => fragments.ToList();

        /// <summary>Attaches a fragment, creates its view into the container, and brings it to the activity's state.</summary>
        internal void Add(Fragment fragment, ViewGroup container)
        {
            fragment.Activity = Host;
            fragment.FragmentManager = this;
            if (!fragments.Contains(fragment)) fragments.Add(fragment);
            fragment.OnAttach(Host);
            // OnCreate gets a copy of Arguments as its savedInstanceState here. On Android it gets
            // null on first creation, and the arguments are read only through Arguments.
            fragment.OnCreate(fragment.Arguments == null ? null : new Bundle(fragment.Arguments));
            fragment.State = 1;
            fragment.View = fragment.OnCreateView(LayoutInflater.From(Host), container, null);
            if (fragment.View != null)
            {
                container?.AddView(fragment.View);
                fragment.OnViewCreated(fragment.View, null);
            }
            fragment.OnActivityCreated(null);
            Move(fragment, Target);
        }

        internal void Remove(Fragment fragment)
        {
            Move(fragment, 1);
            if (fragment.View != null)
            {
                (fragment.View.ParentGroup)?.RemoveView(fragment.View);
                fragment.OnDestroyView();
            }
            fragment.OnDestroy();
            fragment.OnDetach();
            fragment.State = 0;
            fragment.View = null;
            // Activity and FragmentManager stay set after removal here, so IsAdded stays true and
            // Activity stays non-null. Android clears the host on detach, giving false and null.
            fragments.Remove(fragment);
        }

        int Target
        {
            get
            {
                switch ((Android.App.Activity.Lifecycle)Host.Phase)
                {
                    case Android.App.Activity.Lifecycle.Start:
                    case Android.App.Activity.Lifecycle.Pause:
                        return 2;
                    case Android.App.Activity.Lifecycle.Resume:
                        return 3;
                    default:
                        return 1;
                }
            }
        }

        internal void MoveAll()
        {
            if (Host.Phase == (int)Android.App.Activity.Lifecycle.Destroy)
            {
                foreach (var f in fragments.ToArray()) Remove(f);
                return;
            }
            foreach (var f in fragments.ToArray()) Move(f, Target);
        }

        static void Move(Fragment f, int target)
        {
            while (f.State < target)
            {
                f.State++;
                if (f.State == 2) f.OnStart();
                if (f.State == 3) f.OnResume();
            }
            while (f.State > target && f.State > 1)
            {
                if (f.State == 3) f.OnPause();
                if (f.State == 2) f.OnStop();
                f.State--;
            }
        }
    }

    /// <summary>Pages that are fragments: each page is the fragment GetItem gives, added to the pager by the fragment manager.</summary>
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager manager;

        protected FragmentPagerAdapter(FragmentManager fm) => manager = fm;

        public abstract Fragment GetItem(int position);

        /// <summary>
        /// GetItem is called on every instantiation here. Android's FragmentPagerAdapter first
        /// looks for the page's fragment already held by the manager, and calls GetItem only when
        /// none is found.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            manager.Add(fragment, container);
            return fragment;
        }

        /// <summary>
        /// The fragment is fully removed and destroyed here. Android's FragmentPagerAdapter only
        /// detaches it, keeping it in the manager for reuse.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => manager.Remove((Fragment)@object);

        public override bool IsViewFromObject(AView view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    /// <summary>
    /// Behaves exactly as FragmentPagerAdapter here: no fragment state is saved and restored,
    /// unlike the support library's class.
    /// </summary>
    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public AppCompatActivity() { }
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal event Action Changed;

        public abstract int Count { get; }

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("Required method instantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new NotSupportedException("Required method destroyItem was not overridden");

        public abstract bool IsViewFromObject(AView view, Java.Lang.Object @object);

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

        public void NotifyDataSetChanged() => HostDriver.Current.UiLoop.Run(() => Changed?.Invoke());
    }

    /// <summary>A pager: every page of its adapter is made at once; CurrentItem is the one on screen.</summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        readonly List<(Java.Lang.Object Item, int Position)> items = new List<(Java.Lang.Object, int)>();
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        int current;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Stored but not read here, since every page is made. Android keeps only this many pages
        /// on each side of the current one.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.Changed -= DataSetChanged;
                    foreach (var (item, position) in items.ToArray()) adapter.DestroyItem(this, position, item);
                    items.Clear();
                    RemoveAllViews();
                }
                adapter = value;
                current = 0;
                if (adapter != null)
                {
                    adapter.Changed += DataSetChanged;
                    DataSetChanged();
                }
                AdapterChanged?.Invoke();
            }
        }

        internal event Action AdapterChanged;

        public int CurrentItem
        {
            get => current;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            int count = adapter?.Count ?? 0;
            item = Math.Max(0, Math.Min(count - 1, item));
            if (count == 0 || item == current) return;
            current = item;
            // Only OnPageSelected is raised here, at once, and smoothScroll is ignored. Android
            // also reports OnPageScrolled and OnPageScrollStateChanged while the page moves.
            foreach (var l in listeners.ToArray()) l.OnPageSelected(item);
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => listeners.Remove(listener);

        /// <summary>Pages whose position is now PositionNone are destroyed; missing positions are made.</summary>
        void DataSetChanged()
        {
            var kept = new List<(Java.Lang.Object, int)>();
            foreach (var (item, position) in items)
            {
                int now = adapter.GetItemPosition(item);
                if (now == PagerAdapter.PositionNone || position >= adapter.Count) adapter.DestroyItem(this, position, item);
                else kept.Add((item, now == PagerAdapter.PositionUnchanged ? position : now));
            }
            items.Clear();
            items.AddRange(kept);
            for (int i = 0; i < adapter.Count; i++)
            {
                if (!items.Any(p => p.Position == i)) items.Add((adapter.InstantiateItem(this, i), i));
            }
            items.Sort((a, b) => a.Position.CompareTo(b.Position));
            var pages = items.Select(p => PageView(p.Item)).Where(v => v != null).ToList();
            Children.Sort((a, b) => pages.IndexOf(a).CompareTo(pages.IndexOf(b)));
            current = Math.Max(0, Math.Min(current, adapter.Count - 1));
        }

        AView PageView(Java.Lang.Object item) => item as AView ?? Children.FirstOrDefault(c => adapter.IsViewFromObject(c, item));

        /// <summary>The view of the page on screen.</summary>
        internal AView CurrentPage => items.Where(p => p.Position == current).Select(p => PageView(p.Item)).FirstOrDefault();

        internal override string Describe() => "page " + current + " of " + (adapter?.Count ?? 0);

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}

namespace Android.Support.V4.Widget
{
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }

        /// <summary>
        /// Does nothing here, whereas Android starts a fling scroll with that velocity.
        /// </summary>
        public virtual void Fling(int velocityY) { }

        /// <summary>
        /// Jumps at once and takes the values unclamped. Android animates the scroll and keeps it
        /// within the content.
        /// </summary>
        public void SmoothScrollTo(int x, int y)
        {
            ScrollX = x;
            ScrollY = y;
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        public int SpanCount { get; set; }
    }

    /// <summary>A list: the adapter's ItemCount rows are made (OnCreateViewHolder) and bound (OnBindViewHolder) as its children; Notify* binds again.</summary>
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;

        Adapter adapter;
        LayoutManager layoutManager;
        readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public int ScrolledTo { get; private set; }
        internal Android.Support.V7.Widget.Helper.ItemTouchHelper TouchHelper;

        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter a)
        {
            adapter?.Views.Remove(this);
            adapter = a;
            holders.Clear();
            RemoveAllViews();
            if (adapter != null)
            {
                adapter.Views.Add(this);
                adapter.OnAttachedToRecyclerView(this);
                DataSetChanged();
            }
        }

        public LayoutManager GetLayoutManager() => layoutManager;

        internal ViewHolder HolderAt(int position) => position >= 0 && position < holders.Count ? holders[position] : null;

        /// <summary>
        /// Rows are made and bound here whether or not a layout manager is set. Android lays out no
        /// rows without one.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) => layoutManager = layout;

        /// <summary>
        /// Only records the position, whereas Android scrolls the list there.
        /// </summary>
        public void ScrollToPosition(int position) => ScrolledTo = position;

        ViewHolder Create(int position)
        {
            int type = adapter.GetItemViewType(position);
            var holder = adapter.OnCreateViewHolder(this, type) ?? throw new InvalidOperationException("OnCreateViewHolder returned null");
            holder.ItemViewType = type;
            return holder;
        }

        void Bind(ViewHolder holder, int position)
        {
            holder.Owner = this;
            holder.BoundPosition = position;
            adapter.OnBindViewHolder(holder, position);
        }

        void Relist()
        {
            foreach (var child in Children.ToArray())
            {
                if (!holders.Any(h => h.ItemView == child)) RemoveView(child);
            }
            for (int i = 0; i < holders.Count; i++)
            {
                var view = holders[i].ItemView;
                if (view.ParentGroup == this)
                {
                    Children.Remove(view);
                    Children.Insert(i, view);
                }
                else AddView(view, i, view.LayoutParameters ?? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
            }
        }

        /// <summary>Every row bound again; holders of the same view type are reused by position.</summary>
        internal void DataSetChanged()
        {
            int count = adapter.ItemCount;
            for (int i = 0; i < count; i++)
            {
                if (i >= holders.Count) holders.Add(Create(i));
                else if (holders[i].ItemViewType != adapter.GetItemViewType(i))
                {
                    holders[i].Owner = null;
                    holders[i] = Create(i);
                }
                Bind(holders[i], i);
            }
            foreach (var gone in holders.Skip(count).ToList())
            {
                gone.Owner = null;
                holders.Remove(gone);
            }
            Relist();
        }

        /// <summary>The rows in that range bound again; when the adapter's count has changed meanwhile, the next layout
        /// shows every row, as a RecyclerView's layout pass reads the count anew.</summary>
        internal void ItemRangeChanged(int start, int count)
        {
            if (adapter.ItemCount != holders.Count)
            {
                DataSetChanged();
                return;
            }
            for (int i = start; i < start + count && i < holders.Count && i < adapter.ItemCount; i++) Bind(holders[i], i);
        }

        internal void ItemMoved(int from, int to)
        {
            if (from < 0 || from >= holders.Count || to < 0 || to >= holders.Count) return;
            var moved = holders[from];
            holders.RemoveAt(from);
            holders.Insert(to, moved);
            for (int i = 0; i < holders.Count; i++) holders[i].BoundPosition = i;
            Relist();
        }

        internal override string Describe() => adapter == null ? "no adapter" : holders.Count + " rows";

        public abstract class LayoutManager : Java.Lang.Object { }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            protected Adapter() { }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;

            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }

            void Each(Action<RecyclerView> action) => HostDriver.Current.UiLoop.Run(() =>
            {
                foreach (var view in Views.ToArray()) action(view);
            });

            public void NotifyDataSetChanged() => Each(v => v.DataSetChanged());
            public void NotifyItemChanged(int position) => Each(v => v.ItemRangeChanged(position, 1));
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(v => v.ItemRangeChanged(positionStart, itemCount));
            public void NotifyItemMoved(int fromPosition, int toPosition) => Each(v => v.ItemMoved(fromPosition, toPosition));
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal RecyclerView Owner;
            internal int BoundPosition = NoPosition;

            protected ViewHolder(AView itemView) => ItemView = itemView ?? throw new ArgumentException("itemView may not be null");

            public AView ItemView { get; }
            public int ItemViewType { get; internal set; }
            public int AdapterPosition => Owner != null ? BoundPosition : NoPosition;
            public int LayoutPosition => BoundPosition;
        }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        public const int Start = 16;
        public const int End = 32;

        RecyclerView attached;

        public ItemTouchHelper(Callback callback) => TouchCallback = callback;

        public Callback TouchCallback { get; }

        /// <summary>Takes drags on that list (the host's drag); null, or another list, lets go of the list it had.</summary>
        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            if (attached != null && attached.TouchHelper == this) attached.TouchHelper = null;
            attached = recyclerView;
            if (recyclerView != null) recyclerView.TouchHelper = this;
        }

        public abstract class Callback : Java.Lang.Object
        {
            protected Callback() { }

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            /// <summary>Idle, swipe and drag flags packed one byte each, as Android does.</summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (swipeFlags | dragFlags) | (swipeFlags << 8) | (dragFlags << 16);
        }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>Tabs: each tab is a clickable view in the layout; with a pager the tabs follow its pages and select them.</summary>
    public class TabLayout : FrameLayout
    {
        readonly List<Tab> tabs = new List<Tab>();
        readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();
        Android.Support.V4.View.ViewPager pager;
        Tab selected;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int TabCount => tabs.Count;
        public int SelectedTabPosition => selected?.Position ?? -1;
        public ColorStateList TabRippleColor { get; set; }

        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

        public Tab NewTab() => new Tab(this);

        public void AddTab(Tab tab)
        {
            tabs.Add(tab);
            AddView(tab.View);
            if (selected == null) SelectTab(tab);
        }

        public void RemoveAllTabs()
        {
            tabs.Clear();
            selected = null;
            RemoveAllViews();
        }

        public void AddOnTabSelectedListener(IOnTabSelectedListener listener) => listeners.Add(listener);

        public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
        {
            pager = viewPager;
            Populate();
            // Tabs are rebuilt only when the pager's adapter is replaced, not on that adapter's
            // NotifyDataSetChanged, which the support library's TabLayout also follows. A null
            // pager throws NullReferenceException here, where Android clears the link.
            viewPager.AdapterChanged += Populate;
            viewPager.AddOnPageChangeListener(new PageListener(this));
        }

        void Populate()
        {
            RemoveAllTabs();
            var adapter = pager?.Adapter;
            for (int i = 0; adapter != null && i < adapter.Count; i++) AddTab(NewTab().SetText(adapter.GetPageTitle(i)));
            if (pager != null && pager.CurrentItem < tabs.Count) SelectTab(tabs[pager.CurrentItem]);
        }

        internal void SelectTab(Tab tab)
        {
            if (tab == selected)
            {
                foreach (var l in listeners.ToArray()) l.OnTabReselected(tab);
                return;
            }
            var old = selected;
            selected = tab;
            if (pager != null && tab.Position < (pager.Adapter?.Count ?? 0)) pager.CurrentItem = tab.Position;
            if (old != null)
            {
                foreach (var l in listeners.ToArray()) l.OnTabUnselected(old);
            }
            foreach (var l in listeners.ToArray()) l.OnTabSelected(tab);
        }

        sealed class PageListener : Java.Lang.Object, Android.Support.V4.View.ViewPager.IOnPageChangeListener
        {
            readonly TabLayout tabs;

            public PageListener(TabLayout tabs) => this.tabs = tabs;

            public void OnPageScrollStateChanged(int state) { }
            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

            public void OnPageSelected(int position)
            {
                var tab = tabs.GetTabAt(position);
                if (tab != null && tab != tabs.selected) tabs.SelectTab(tab);
            }
        }

        public sealed class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;

            internal Tab(TabLayout parent)
            {
                this.parent = parent;
                View = new TabView(parent.Context, this);
            }

            internal readonly TabView View;
            public int Position => parent.tabs.IndexOf(this);
            public string Text { get; private set; }
            public AView CustomView { get; private set; }
            public bool IsSelected => parent.selected == this;

            public Tab SetText(string text)
            {
                Text = text;
                return this;
            }

            public Tab SetCustomView(AView view)
            {
                View.RemoveAllViews();
                CustomView = view;
                if (view != null)
                {
                    view.ParentGroup?.RemoveView(view);
                    View.AddView(view);
                }
                return this;
            }

            public void Select() => parent.SelectTab(this);
        }

        /// <summary>The view of one tab: a click selects the tab.</summary>
        internal sealed class TabView : LinearLayout
        {
            readonly Tab tab;

            public TabView(Context context, Tab tab) : base(context)
            {
                this.tab = tab;
                ExplicitlyClickable = true;
            }

            public override bool PerformClick()
            {
                tab.Select();
                base.PerformClick();
                return true;
            }

            internal override string Describe() => "tab " + tab.Position + (tab.Text != null ? " \"" + tab.Text + "\"" : "") + (tab.IsSelected ? " (selected)" : "");
        }

        public interface IOnTabSelectedListener
        {
            void OnTabReselected(Tab tab);
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
        }
    }
}

namespace Android.Support.Constraints
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        internal override ViewGroup.LayoutParams MakeLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            public float GuidePercent { get; set; } = -1f;
        }
    }

    public class Guideline : AView
    {
        public Guideline(Context context) : base(context) { }
        public Guideline(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetGuidelinePercent(float ratio)
        {
            // Nothing changes here when the layout params are not ConstraintLayout's. Android
            // casts them and throws ClassCastException, and otherwise also requests a new layout.
            if (LayoutParameters is ConstraintLayout.LayoutParams lp) lp.GuidePercent = ratio;
        }
    }
}

namespace Android.Support.Constraint
{
    internal static class NamespaceMarker { }
}
