// Part of the Android stand-in: view animations and value animators; they run on the UI thread to their end value after their duration.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.Animation
{
    public interface ITimeInterpolator
    {
        float GetInterpolation(float input);
    }

    public class AnimatorUpdateEventArgs : EventArgs
    {
        public AnimatorUpdateEventArgs(ValueAnimator animation) => Animation = animation;

        public ValueAnimator Animation { get; }
    }

    public abstract class Animator : Java.Lang.Object
    {
        public virtual long StartDelay { get; set; }
        public virtual long Duration { get; set; } = 300;
        public bool IsRunning { get; protected set; }

        public virtual void Start() { }

        public virtual void Cancel() => IsRunning = false;
    }

    /// <summary>Delivers its first value when it starts and its last value when its duration has passed (repeats are not played).</summary>
    public class ValueAnimator : Animator
    {
        float[] values = new float[0];
        readonly List<IAnimatorUpdateListener> listeners = new List<IAnimatorUpdateListener>();
        int run;

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { values = values };

        public Java.Lang.Object AnimatedValue { get; private set; }
        public int RepeatCount { get; set; }
        /// <summary>
        /// The interpolator is kept but never consulted here, unlike Android, where it shapes the
        /// fraction behind every frame's value.
        /// </summary>
        public ITimeInterpolator Interpolator { get; private set; }

        public virtual ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void SetInterpolator(ITimeInterpolator interpolator) => Interpolator = interpolator;

        public void AddUpdateListener(IAnimatorUpdateListener listener) => listeners.Add(listener);

        public override void Start()
        {
            if (values.Length == 0) return;
            IsRunning = true;
            int current = ++run;
            var loop = HostDriver.Current.UiLoop;
            loop.Post(() => Deliver(current, values[0]), StartDelay, this);
            loop.Post(() =>
            {
                Deliver(current, values[values.Length - 1]);
                IsRunning = false;
            }, StartDelay + Duration, this);
        }

        public override void Cancel()
        {
            run++;
            base.Cancel();
        }

        void Deliver(int current, float value)
        {
            if (current != run) return;
            AnimatedValue = value;
            foreach (var l in listeners.ToArray()) l.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        public interface IAnimatorUpdateListener
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }
    }
}

namespace Android.Views.Animations
{
    public enum Dimension
    {
        Absolute = 0,
        RelativeToSelf = 1,
        RelativeToParent = 2
    }

    public enum RepeatMode
    {
        Restart = 1,
        Reverse = 2
    }

    public interface IInterpolator : Android.Animation.ITimeInterpolator { }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => input;
    }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => 1f - (1f - input) * (1f - input);
    }

    public class Transformation : Java.Lang.Object
    {
        public float Alpha { get; set; } = 1f;
    }

    /// <summary>
    /// A view animation: when started on a view it is shown as running; a finite one ends after its duration,
    /// after a last ApplyTransformation(1) (its end value). An infinite one runs until the view clears it.
    /// </summary>
    public abstract class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;

        int run;

        public virtual long Duration { get; set; }
        public virtual int RepeatCount { get; set; }
        public RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;
        public IInterpolator Interpolator { get; set; }
        public long StartOffset { get; set; }
        public bool FillAfter { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t) { }

        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) { }

        public void Cancel()
        {
            run++;
            HasEnded = true;
        }

        internal void StartOn(View view)
        {
            int current = ++run;
            HasStarted = true;
            HasEnded = false;
            Initialize(view.Width, view.Height, view.ParentGroup?.Width ?? 0, view.ParentGroup?.Height ?? 0);
            if (RepeatCount == Infinite) return;
            HostDriver.Current.UiLoop.Post(() =>
            {
                if (current != run) return;
                // Only this end step runs: there are no frames in between and no interpolator,
                // whereas Android calls ApplyTransformation on every frame with the interpolated
                // time.
                ApplyTransformation(1f, new Transformation());
                HasEnded = true;
                if (view.Animation == this) view.Animation = null;
            }, StartOffset + Duration * (RepeatCount + 1), this);
        }

        internal virtual string Describe() => GetType().Name + (RepeatCount == Infinite ? " (repeating)" : "");
    }

    public class RotateAnimation : Animation
    {
        /// <summary>
        /// The four pivot arguments are dropped here, while Android rotates the view about the
        /// point they give.
        /// </summary>
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue)
        {
            FromDegrees = fromDegrees;
            ToDegrees = toDegrees;
        }

        public float FromDegrees { get; }
        public float ToDegrees { get; }
    }

    /// <summary>An animation read from Resources/anim: it has the name of its file and the longest duration in it.</summary>
    sealed class ResourceAnimation : Animation
    {
        internal string Name;

        internal override string Describe() => "anim/" + Name;
    }

    public class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            var table = context.Resources.Find("Animation", id, out string name);
            string file = table.FindFile("anim", name) ?? throw new Android.Content.Res.Resources.NotFoundException("anim/" + name);
            var root = XDocument.Load(file).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            long duration = root.DescendantsAndSelf().Select(e => long.TryParse((string)e.Attribute(android + "duration"), NumberStyles.Integer, CultureInfo.InvariantCulture, out long d) ? d + (long.TryParse((string)e.Attribute(android + "startOffset"), out long o) ? o : 0) : 0).DefaultIfEmpty(0).Max();
            int.TryParse((string)root.Attribute(android + "repeatCount"), out int repeat);
            // Only the duration and the root's repeatCount are taken from the file here; Android
            // instead builds the animations the file describes (alpha, scale, sets) and plays them
            // on the view.
            return new ResourceAnimation { Name = name, Duration = duration, RepeatCount = repeat };
        }
    }
}
