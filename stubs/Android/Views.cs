// Part of the Android stand-in: Android.Views (View, ViewGroup, LayoutInflater, Window, events) and Android.Views.InputMethods.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateHidden = 2,
        AdjustResize = 16,
        AdjustPan = 32,
        AdjustNothing = 48
    }

    public enum LayoutDirection
    {
        Ltr = 0,
        Rtl = 1,
        Inherit = 2,
        Locale = 3
    }

    public enum TextDirection
    {
        Inherit = 0,
        FirstStrong = 1,
        AnyRtl = 2,
        Ltr = 3,
        Rtl = 4,
        Locale = 5
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = int.MinValue
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public enum Keycode
    {
        Del = 67
    }

    public enum ScrollbarStyles
    {
        InsideOverlay = 0,
        InsideInset = 0x01000000,
        OutsideOverlay = 0x02000000,
        OutsideInset = 0x03000000
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(int action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public int Action { get; }
        public Keycode KeyCode { get; }
    }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            this.x = x;
            this.y = y;
        }

        public MotionEventActions Action { get; }
        public int PointerCount => 1;
        public float GetX() => x;
        public float GetY() => y;
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    /// <summary>A view: keeps its id, visibility, enabled/selected state, tag, background and listeners; PerformClick calls its click listener.</summary>
    public class View : Java.Lang.Object
    {
        readonly Context context;
        IOnClickListener clickListener;
        ViewTreeObserver treeObserver;
        int measuredWidth, measuredHeight;

        public View(Context context) => this.context = context;

        public View(Context context, IAttributeSet attrs) : this(context) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }

        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        internal ViewGroup ParentGroup;
        internal string IdName;
        internal bool IsAttached;
        internal string BackgroundName;
        internal Color? BackgroundColorValue;
        internal IOnTouchListener TouchListener;
        internal IOnKeyListener KeyListener;
        internal bool ExplicitlyClickable;

        public virtual Context Context => context;
        public virtual Resources Resources => Context.Resources;
        public virtual int Id { get; set; } = -1;
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Selected { get; set; }
        public virtual Java.Lang.Object Tag { get; set; }
        public float Alpha { get; set; } = 1f;
        public virtual IViewParent Parent => ParentGroup;
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public virtual LayoutDirection LayoutDirection { get; set; }
        public virtual TextDirection TextDirection { get; set; }
        public bool Clickable { get => ExplicitlyClickable || clickListener != null; set => ExplicitlyClickable = value; }
        public bool HasOnClickListeners => clickListener != null;
        public bool IsFocused { get; private set; }
        public bool IsShown => Visibility == ViewStates.Visible && (ParentGroup == null || ParentGroup.IsShown);
        public Android.Views.Animations.Animation Animation { get; internal set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int MeasuredWidth => measuredWidth;
        public int MeasuredHeight => measuredHeight;
        public int Width => measuredWidth > 0 ? measuredWidth : Math.Max(0, LayoutParameters?.Width ?? 0);
        public int Height => measuredHeight > 0 ? measuredHeight : Math.Max(0, LayoutParameters?.Height ?? 0);
        public IBinder WindowToken => IsAttached ? WindowTokenBinder.Instance : null;
        public ViewTreeObserver ViewTreeObserver => treeObserver ?? (treeObserver = new ViewTreeObserver());

        Drawable background;

        public virtual Drawable Background
        {
            get => background;
            set => background = value;
        }

        public virtual void SetBackgroundColor(Color color)
        {
            BackgroundColorValue = color;
            BackgroundName = null;
        }

        public virtual void SetBackgroundResource(int resid)
        {
            BackgroundName = resid == 0 ? null : Resources.NameOf("Drawable", resid) ?? Resources.NameOf("Color", resid) ?? Resources.NameOf("Mipmap", resid);
            BackgroundColorValue = null;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        /// <summary>Click as an event: it takes the view's one click-listener slot, as in Xamarin.</summary>
        public event EventHandler Click
        {
            add
            {
                if (!(clickListener is ClickEventListener events)) clickListener = events = new ClickEventListener();
                events.Handlers += value;
            }
            remove
            {
                if (clickListener is ClickEventListener events) events.Handlers -= value;
            }
        }

        public void SetOnClickListener(IOnClickListener l) => clickListener = l;
        public void SetOnKeyListener(IOnKeyListener l) => KeyListener = l;
        public void SetOnTouchListener(IOnTouchListener l) => TouchListener = l;

        /// <summary>Calls the click listener; true when there was one.</summary>
        public virtual bool PerformClick()
        {
            if (clickListener == null) return false;
            clickListener.OnClick(this);
            return true;
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public bool RequestFocus()
        {
            ViewGroup root = this as ViewGroup ?? ParentGroup;
            while (root?.ParentGroup != null) root = root.ParentGroup;
            root?.FindFocus()?.ClearFocus();
            IsFocused = true;
            return true;
        }

        public void ClearFocus() => IsFocused = false;

        public virtual View FindFocus() => IsFocused ? this : null;

        public T FindViewById<T>(int id) where T : View
        {
            View view = FindViewTraversal(id);
            if (view == null || view is T) return (T)view;
            throw new InvalidCastException("Unable to convert instance of type '" + view.GetType().FullName + "' to type '" + typeof(T).FullName + "'.");
        }

        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id && id != -1 ? this : null;

        public void Invalidate() { }
        public void RequestLayout() { }

        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
            animation.StartOn(this);
        }

        public void ClearAnimation()
        {
            Animation?.Cancel();
            Animation = null;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(GetDefaultSize(LayoutParameters?.Width ?? 0, widthMeasureSpec), GetDefaultSize(LayoutParameters?.Height ?? 0, heightMeasureSpec));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;
        }

        public static int GetDefaultSize(int size, int measureSpec) => MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? Math.Max(0, size) : MeasureSpec.GetSize(measureSpec);

        protected virtual void OnDraw(Canvas canvas) { }

        protected virtual void OnAttachedToWindow() { }

        protected virtual void OnDetachedFromWindow() { }

        protected virtual void OnFinishInflate() { }

        internal void PerformFinishInflate() => OnFinishInflate();

        internal virtual void DispatchAttached(bool attached)
        {
            if (IsAttached == attached) return;
            IsAttached = attached;
            if (attached)
            {
                OnAttachedToWindow();
                treeObserver?.LayoutDone();
            }
            else OnDetachedFromWindow();
        }

        /// <summary>The state the host's screen shows for this view (text, checked, progress …).</summary>
        internal virtual string Describe() => null;

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnKeyListener
        {
            bool OnKey(View v, Keycode keyCode, KeyEvent e);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xc0000000));
        }

        sealed class ClickEventListener : Java.Lang.Object, IOnClickListener
        {
            public EventHandler Handlers;

            public void OnClick(View v) => Handlers?.Invoke(v, EventArgs.Empty);
        }

        sealed class WindowTokenBinder : Java.Lang.Object, IBinder
        {
            public static readonly WindowTokenBinder Instance = new WindowTokenBinder();
        }
    }

    /// <summary>A view holding child views in order.</summary>
    public class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => Children.Count;

        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        public virtual void AddView(View child) => AddView(child, -1);

        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.ParentGroup != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.LayoutParameters = @params;
            child.ParentGroup = this;
            Children.Insert(index < 0 || index > Children.Count ? Children.Count : index, child);
            if (IsAttached) child.DispatchAttached(true);
        }

        public virtual void RemoveView(View view)
        {
            if (Children.Remove(view))
            {
                view.ParentGroup = null;
                view.DispatchAttached(false);
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in Children.ToArray()) RemoveView(child);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        internal virtual LayoutParams MakeLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id && id != -1) return this;
            foreach (var child in Children.ToArray())
            {
                var found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }

        public override View FindFocus()
        {
            if (IsFocused) return this;
            foreach (var child in Children)
            {
                var focused = child.FindFocus();
                if (focused != null) return focused;
            }
            return null;
        }

        internal override void DispatchAttached(bool attached)
        {
            base.DispatchAttached(attached);
            foreach (var child in Children.ToArray()) child.DispatchAttached(attached);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    /// <summary>Global-layout listeners are called once the view is attached (its first layout).</summary>
    public class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            listeners.Add(listener);
            HostDriver.Current.UiLoop.Post(() =>
            {
                if (listeners.Contains(listener)) listener.OnGlobalLayout();
            }, 0, this);
        }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => listeners.Remove(listener);

        internal void LayoutDone()
        {
            foreach (var l in listeners.ToArray()) l.OnGlobalLayout();
        }

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }
    }

    /// <summary>Builds views from the layout files of the part that its context belongs to.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        LayoutInflater(Context context) => Context = context;

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static LayoutInflater FromContext(Context context) => From(context);

        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(Context, resource, root, attachToRoot);
    }

    /// <summary>An activity's window: a decor view holding the content frame that SetContentView fills.</summary>
    public class Window : Java.Lang.Object
    {
        internal readonly FrameLayout Decor;
        internal readonly FrameLayout Content;

        internal Window(Context context)
        {
            Decor = new FrameLayout(context);
            Content = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            Decor.AddView(Content, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public View DecorView => Decor;
        public GravityFlags Gravity { get; private set; }
        public SoftInput SoftInputMode { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

        internal void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        internal T FindViewById<T>(int id) where T : View => Decor.FindViewById<T>(id);

        internal void Attach() => Decor.DispatchAttached(true);

        internal void Detach() => Decor.DispatchAttached(false);
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}
