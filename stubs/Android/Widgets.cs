// Part of the Android stand-in: Android.Widget (text, buttons, checkable buttons, images, progress, layouts, pickers, spinner, popup, toast).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>A toast: Show prints it as one line.</summary>
    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text) => this.text = text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.Resources.GetString(resId));

        public virtual void Show() => HostDriver.Current.Print("[toast] " + text);
    }

    /// <summary>Text: setting it runs the input filters, then tells the text watchers before and after.</summary>
    public class TextView : View
    {
        string text = "";
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        IInputFilter[] filters = new IInputFilter[0];
        readonly Drawable[] compoundDrawables = new Drawable[4];
        TextPaint paint;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public virtual string Text
        {
            get => text;
            set => SetTextCore(value ?? "");
        }

        public virtual string Hint { get; set; }
        public virtual float TextSize { get; set; } = 14f;
        public virtual Typeface Typeface { get; set; }
        public Color TextColor { get; private set; } = Color.Black;
        public Color HintTextColor { get; private set; } = Color.Gray;
        public IMovementMethod MovementMethod { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }
        public InputTypes InputType { get; set; }
        public TextPaint Paint => paint ?? (paint = new TextPaint());

        void SetTextCore(string value) => Replace(0, text.Length, value, true);

        /// <summary>
        /// Replaces text[start..end] with the inserted text after the input filters (which see an empty destination when the whole
        /// text is set, the current text when the user types), telling the watchers before and after, as Android does.
        /// </summary>
        internal void Replace(int start, int end, string insert, bool setText)
        {
            string old = text;
            foreach (var filter in filters)
            {
                var replaced = setText ? filter.FilterFormatted(new Java.Lang.String(insert), 0, insert.Length, new SpannedString(""), 0, 0)
                    : filter.FilterFormatted(new Java.Lang.String(insert), 0, insert.Length, new SpannedString(old), start, end);
                if (replaced != null) insert = replaced.ToString();
            }
            var before = new Java.Lang.String(old);
            foreach (var w in watchers.ToArray()) w.BeforeTextChanged(before, start, end - start, insert.Length);
            text = old.Substring(0, start) + insert + old.Substring(end);
            var now = new Java.Lang.String(text);
            foreach (var w in watchers.ToArray()) w.OnTextChanged(now, start, end - start, insert.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(now, start, end - start, insert.Length));
            var editable = new Editable(text);
            foreach (var w in watchers.ToArray()) w.AfterTextChanged(editable);
            OnTextSet();
        }

        internal virtual void OnTextSet() { }

        public void SetText(int resid) => Text = Resources.GetString(resid);

        public void SetText(string text, BufferType type) => Text = text;

        public void Append(string more) => Text = text + more;

        public void Append(Java.Lang.ICharSequence more) => Append(more?.ToString());

        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);

        public void SetFilters(IInputFilter[] inputFilters) => filters = inputFilters ?? new IInputFilter[0];

        public void SetTextColor(Color color) => TextColor = color;

        public void SetHintTextColor(Color color) => HintTextColor = color;

        public virtual void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;

        public Drawable[] GetCompoundDrawables() => (Drawable[])compoundDrawables.Clone();

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            Drawable Load(int id) => id == 0 ? null : Resources.GetDrawable(id);
            SetCompoundDrawablesWithIntrinsicBounds(Load(left), Load(top), Load(right), Load(bottom));
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            compoundDrawables[0] = left;
            compoundDrawables[1] = top;
            compoundDrawables[2] = right;
            compoundDrawables[3] = bottom;
        }

        internal override string Describe()
        {
            string shown = TransformationMethod is PasswordTransformationMethod ? new string('•', text.Length) : text;
            string result = "\"" + shown.Replace("\n", "\\n") + "\"";
            if (text.Length == 0 && !string.IsNullOrEmpty(Hint)) result += " hint=\"" + Hint + "\"";
            return result;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SelectionStart { get; private set; }

        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length)
            {
                throw new IndexOutOfRangeException("setSelection " + index + " out of bounds of length " + Text.Length);
            }
            SelectionStart = index;
        }

        internal override void OnTextSet() => SelectionStart = Math.Min(SelectionStart, Text.Length);
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
    }

    /// <summary>A two-state button: a click toggles it; a change of Checked tells the listener and the CheckedChange event.</summary>
    public abstract class CompoundButton : Button
    {
        bool isChecked;
        IOnCheckedChangeListener listener;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                listener?.OnCheckedChanged(this, value);
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                OnCheckedSet();
            }
        }

        internal virtual void OnCheckedSet() { }

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        internal override string Describe() => (Checked ? "[x] " : "[ ] ") + base.Describe();

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;

            public bool IsChecked { get; }
        }

        public interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(CompoundButton buttonView, bool isChecked);
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    /// <summary>A radio button: a click only checks it; its RadioGroup unchecks the others.</summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public override void Toggle()
        {
            if (!Checked) Checked = true;
        }

        internal override void OnCheckedSet() => (ParentGroup as RadioGroup)?.ChildChecked(this);
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public const int Horizontal = 0;
        public const int Vertical = 1;

        public Orientation Orientation { get; set; }

        internal override ViewGroup.LayoutParams MakeLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public LayoutParams(int width, int height, float weight) : base(width, height) => Weight = weight;

            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class RadioGroup : LinearLayout
    {
        IOnCheckedChangeListener listener;
        bool changing;

        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;

        public void Check(int id)
        {
            var button = Children.OfType<RadioButton>().FirstOrDefault(b => b.Id == id);
            if (button != null) button.Checked = true;
        }

        public void ClearCheck()
        {
            changing = true;
            foreach (var b in Children.OfType<RadioButton>()) b.Checked = false;
            changing = false;
            SetChecked(-1);
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            base.AddView(child, index, @params);
            if (child is RadioButton b && b.Checked) ChildChecked(b);
        }

        internal void ChildChecked(RadioButton button)
        {
            if (changing || !button.Checked) return;
            changing = true;
            foreach (var other in Children.OfType<RadioButton>())
            {
                if (other != button) other.Checked = false;
            }
            changing = false;
            SetChecked(button.Id);
        }

        void SetChecked(int id)
        {
            if (CheckedRadioButtonId == id) return;
            CheckedRadioButtonId = id;
            listener?.OnCheckedChanged(this, id);
        }

        public new interface IOnCheckedChangeListener
        {
            void OnCheckedChanged(RadioGroup group, int checkedId);
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class ImageView : View
    {
        Drawable drawable;
        string imageName;

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public Drawable Drawable => drawable;
        public ColorStateList ImageTintList { get; set; }

        public virtual void SetImageResource(int resId)
        {
            imageName = resId == 0 ? null : Resources.NameOf("Drawable", resId) ?? Resources.NameOf("Mipmap", resId);
            drawable = imageName == null ? null : new ResourceImage(imageName);
        }

        public virtual void SetImageDrawable(Drawable d)
        {
            drawable = d;
            imageName = d?.ToString();
        }

        public void SetImageBitmap(Bitmap bm)
        {
            drawable = bm == null ? null : new BitmapDrawable(bm);
            imageName = bm == null ? null : "bitmap " + bm.Width + "x" + bm.Height;
        }

        internal override string Describe() => imageName == null ? null : "image=" + imageName;

        /// <summary>An image set by resource id: its file is read only when drawn, so it is just the name.</summary>
        sealed class ResourceImage : Drawable
        {
            readonly string name;

            public ResourceImage(string name) => this.name = name;

            public override int Opacity => (int)Format.Unknown;
            public override void Draw(Canvas canvas) { }
            public override void SetAlpha(int alpha) { }
            public override void SetColorFilter(ColorFilter colorFilter) { }
            public override string ToString() => name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class ProgressBar : View
    {
        int progress;
        int max = 100;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public virtual int Max
        {
            get => max;
            set
            {
                max = Math.Max(0, value);
                if (progress > max) progress = max;
            }
        }

        public virtual int Progress
        {
            get => progress;
            set => SetProgressCore(value, false);
        }

        internal virtual void SetProgressCore(int value, bool fromUser) => progress = Math.Max(0, Math.Min(max, value));

        public void IncrementProgressBy(int diff) => Progress = progress + diff;

        internal override string Describe() => "progress=" + progress + "/" + max;
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { }
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A seek bar: a change of progress tells the listener (fromUser true when the host's hand moves it).</summary>
    public class SeekBar : AbsSeekBar
    {
        IOnSeekBarChangeListener listener;

        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => listener = l;

        internal override void SetProgressCore(int value, bool fromUser)
        {
            int old = Progress;
            base.SetProgressCore(value, fromUser);
            if (Progress != old) listener?.OnProgressChanged(this, Progress, fromUser);
        }

        /// <summary>The user drags the thumb to a value: start tracking, change, stop tracking.</summary>
        internal void Drag(int value)
        {
            listener?.OnStartTrackingTouch(this);
            SetProgressCore(value, true);
            listener?.OnStopTrackingTouch(this);
        }

        public interface IOnSeekBarChangeListener
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
    }

    /// <summary>A number picker: Value stays within MinValue..MaxValue; only a user's change tells the listener.</summary>
    public class NumberPicker : LinearLayout
    {
        int min, max, value;
        string[] displayed;
        IFormatter formatter;
        IOnValueChangeListener listener;

        public NumberPicker(Context context) : base(context) { }
        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public NumberPicker(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public NumberPicker(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected NumberPicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int MinValue
        {
            get => min;
            set
            {
                min = value;
                max = Math.Max(max, min);
                this.value = Math.Max(this.value, min);
            }
        }

        public int MaxValue
        {
            get => max;
            set
            {
                max = value;
                min = Math.Min(min, max);
                this.value = Math.Min(this.value, max);
            }
        }

        public int Value
        {
            get => value;
            set => this.value = Math.Max(min, Math.Min(max, value));
        }

        public void SetDisplayedValues(string[] values) => displayed = values;

        public void SetFormatter(IFormatter f) => formatter = f;

        public void SetOnValueChangedListener(IOnValueChangeListener l) => listener = l;

        internal void Pick(int newValue)
        {
            int old = value;
            Value = newValue;
            if (value != old) listener?.OnValueChange(this, old, value);
        }

        internal string DisplayText(int v)
        {
            if (displayed != null && v - min >= 0 && v - min < displayed.Length) return displayed[v - min];
            return formatter != null ? formatter.Format(v) : v.ToString(CultureInfo.InvariantCulture);
        }

        internal override string Describe() => "value=" + value + " \"" + DisplayText(value) + "\" (" + min + ".." + max + ")";

        public interface IFormatter
        {
            string Format(int value);
        }

        public interface IOnValueChangeListener
        {
            void OnValueChange(NumberPicker picker, int oldVal, int newVal);
        }
    }

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public virtual long GetItemId(int position) => position;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>Rows from a layout holding a TextView (or the TextView itself), each showing an object's text.</summary>
    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly List<T> objects;

        public ArrayAdapter(Context context, int resource, T[] objects) : this(context, resource, (IList<T>)objects) { }

        public ArrayAdapter(Context context, int resource, IList<T> objects)
        {
            this.context = context;
            this.resource = resource;
            this.objects = new List<T>(objects ?? new T[0]);
        }

        public override int Count => objects.Count;

        public override Java.Lang.Object GetItem(int position) => objects[position] as Java.Lang.Object ?? new Java.Lang.String(Convert.ToString(objects[position], CultureInfo.InvariantCulture));

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false);
            var text = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (text != null) text.Text = Convert.ToString(objects[position], CultureInfo.InvariantCulture);
            return view;
        }

        public void SetDropDownViewResource(int resource) { }
    }

    /// <summary>A spinner: the adapter's rows are built as its children; the selected one is SelectedItemPosition.</summary>
    public class Spinner : ViewGroup
    {
        ISpinnerAdapter adapter;

        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int SelectedItemPosition { get; private set; } = -1;

        public ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.Changed -= Bind;
                adapter = value;
                if (adapter is BaseAdapter added) added.Changed += Bind;
                SelectedItemPosition = adapter != null && adapter.Count > 0 ? 0 : -1;
                Bind();
            }
        }

        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 ? adapter.GetItem(SelectedItemPosition) : null;

        public void SetSelection(int position)
        {
            if (adapter != null && position >= 0 && position < adapter.Count) SelectedItemPosition = position;
        }

        void Bind()
        {
            RemoveAllViews();
            for (int i = 0; adapter != null && i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
            if (SelectedItemPosition >= (adapter?.Count ?? 0)) SelectedItemPosition = (adapter?.Count ?? 0) - 1;
        }

        internal override string Describe() => "selected=" + SelectedItemPosition + (SelectedItem != null ? " \"" + SelectedItem + "\"" : "");
    }

    public class ExpandableListView : ViewGroup
    {
        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>A popup: while showing, the host's screen shows it above the activity and finds views in it first.</summary>
    public class PopupWindow : Java.Lang.Object
    {
        public PopupWindow(Context context) { }

        public View ContentView { get; set; }
        public bool Focusable { get; set; }
        public bool OutsideTouchable { get; set; }
        public float Elevation { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public bool IsShowing { get; private set; }
        public Drawable Background { get; private set; }

        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public void ShowAsDropDown(View anchor, int xoff, int yoff, GravityFlags gravity) => Show();

        void Show()
        {
            IsShowing = true;
            HostDriver.Current.ShowPopup(this);
        }

        public void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                HostDriver.Current.DismissPopup(this);
            }
        }
    }
}
