// Part of the Android stand-in: Android.Text (watchers, filters, spans, input types) and Android.Text.Method / Android.Text.Style.
using System;
using System.Collections.Generic;
using Android.Views;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        TextVariationEmailAddress = 0x20,
        TextVariationPassword = 0x80,
        NumberVariationPassword = 0x10
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
        InclusiveExclusive = 17,
        InclusiveInclusive = 18
    }

    public interface ISpanned : ICharSequence { }

    public interface IEditable : ICharSequence { }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public interface IInputFilter
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(ICharSequence text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    /// <summary>Plain text as a char sequence (the text of a view given to watchers and filters).</summary>
    public class SpannedString : Java.Lang.Object, ISpanned
    {
        protected readonly string Text;

        public SpannedString(string text) => Text = text ?? "";

        public char CharAt(int index) => Text[index];
        public int Length() => Text.Length;
        public override string ToString() => Text;
        public IEnumerator<char> GetEnumerator() => Text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal sealed class Editable : SpannedString, IEditable
    {
        public Editable(string text) : base(text) { }
    }

    public class SpannableString : SpannedString
    {
        internal readonly List<(Java.Lang.Object What, int Start, int End)> Spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(string text) : base(text) { }

        /// <summary>
        /// Flags are dropped and the range goes unchecked here; Android keeps the flags for
        /// getSpanFlags and throws on a span outside the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end));
    }

    /// <summary>Keeps at most the given number of characters.</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        readonly int max;

        public InputFilterLengthFilter(int max) => this.max = max;

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // Unlike Android's LengthFilter, this does not step back when the cut splits a
            // surrogate pair.
            int keep = max - (dest.Length() - (dend - dstart));
            if (keep >= end - start) return null;
            return new Java.Lang.String(keep <= 0 ? "" : source.ToString().Substring(start, keep));
        }
    }

    public class TextPaint : Android.Graphics.Paint
    {
        public int LinkColor { get; set; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }

    public interface ITransformationMethod { }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod { }

    public class SingleLineTransformationMethod : Java.Lang.Object, ITransformationMethod { }
}

namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(View widget);

        /// <summary>
        /// Empty here; Android's ClickableSpan sets the paint's color to LinkColor and underlines
        /// the text.
        /// </summary>
        public virtual void UpdateDrawState(TextPaint ds) { }
    }
}
