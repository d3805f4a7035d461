// Part of the Android stand-in: the Java.* classes that the code calls (lang, reflect, io, text, util).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Java.Lang
{
    /// <summary>Root of every Java-side object. Holds a .NET value when made from string, int, bool, float.</summary>
    public class Object : IDisposable
    {
        internal object Value;

        public Object() { }

        /// <summary>
        /// The handle and ownership arguments are ignored, and Handle below is always IntPtr.Zero,
        /// so in this stub an object built from a handle wraps nothing. In Xamarin.Android it wraps
        /// that Java instance.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        internal Object(object value) => Value = value;

        public IntPtr Handle => IntPtr.Zero;

        public virtual void UnregisterFromRuntime() { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }

        public override string ToString() => Value != null ? Convert.ToString(Value, CultureInfo.InvariantCulture) : base.ToString();

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static implicit operator Object(float value) => new Object(value);
        public static implicit operator Object(double value) => new Object(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => Convert.ToInt32(value.Value, CultureInfo.InvariantCulture);
        public static explicit operator long(Object value) => Convert.ToInt64(value.Value, CultureInfo.InvariantCulture);
        public static explicit operator bool(Object value) => Convert.ToBoolean(value.Value, CultureInfo.InvariantCulture);
        public static explicit operator float(Object value) => Convert.ToSingle(value.Value, CultureInfo.InvariantCulture);
        public static explicit operator double(Object value) => Convert.ToDouble(value.Value, CultureInfo.InvariantCulture);
    }

    public interface ICharSequence : IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        public String(string value) : base(value ?? "") { }

        public char CharAt(int index) => ((string)Value)[index];
        public int Length() => ((string)Value).Length;
        public static string ValueOf(int value) => value.ToString(CultureInfo.InvariantCulture);
        public IEnumerator<char> GetEnumerator() => ((string)Value).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Integer : Object
    {
        public Integer(int value) : base(value) { }

        public static int ParseInt(string s)
        {
            if (!int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int v))
            {
                throw new NumberFormatException("For input string: \"" + s + "\"");
            }
            return v;
        }
    }

    public static class Math
    {
        public static double Floor(double d) => System.Math.Floor(d);
    }

    public class IllegalArgumentException : System.Exception
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class NumberFormatException : IllegalArgumentException
    {
        public NumberFormatException() { }
        public NumberFormatException(string message) : base(message) { }
    }

    public class NullPointerException : System.Exception
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;

        public Runnable(Action action) => this.action = action;

        public void Run() => action?.Invoke();
    }

    /// <summary>A Java thread: a background System.Threading thread.</summary>
    public class Thread : Object, IRunnable
    {
        readonly Action action;

        public Thread(Action action) => this.action = action;

        public Thread(IRunnable runnable) => action = runnable.Run;

        public virtual void Run() => action?.Invoke();

        /// <summary>
        /// Each call starts a new background .NET thread, so a second Start runs the action again,
        /// whereas Java throws IllegalThreadStateException. Being background threads, they do not
        /// keep the process alive, whereas a Java thread created from a non-daemon thread does.
        /// </summary>
        public void Start() => new System.Threading.Thread(Run) { IsBackground = true }.Start();

    }

    /// <summary>Class.forName on the Android classes: only fields can be looked up; setting them has no effect.</summary>
    public sealed class Class : Object
    {
        public string Name { get; }

        Class(string name) => Name = name;

        /// <summary>
        /// Any name is accepted and nothing is loaded, so no ClassNotFoundException is ever thrown
        /// as in Java. GetDeclaredField likewise never throws NoSuchFieldException.
        /// </summary>
        public static Class ForName(string name) => new Class(name);

        public Reflect.Field GetDeclaredField(string name) => new Reflect.Field(this, name);
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        internal Field(Java.Lang.Class owner, string name)
        {
            Owner = owner;
            Name = name;
        }

        public Java.Lang.Class Owner { get; }
        public string Name { get; }
        public bool Accessible { get; set; }

        public void Set(Java.Lang.Object obj, Java.Lang.Object value)
        {
            // The internals of the Android widget classes do not exist here: the field keeps nothing.
        }
    }
}

namespace Java.Lang.Annotation
{
    internal static class NamespaceMarker { }
}

namespace Java.Interop
{
    /// <summary>Exposes a method to Java (and so to a WebView's JavaScript) under the given name.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }

        public ExportAttribute(string name) => Name = name;

        public string Name { get; set; }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);

        public string AbsolutePath { get; }

        public bool Delete()
        {
            if (System.IO.File.Exists(AbsolutePath))
            {
                System.IO.File.Delete(AbsolutePath);
                return true;
            }
            return false;
        }

        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Text
{
    /// <summary>Bidirectional text: left-to-right unless the text's first strong character is right-to-left.</summary>
    public class Bidi : Java.Lang.Object
    {
        public const int DirectionDefaultLeftToRight = -2;
        public const int DirectionLeftToRight = 0;
        public const int DirectionRightToLeft = 1;

        public Bidi(string text, int flags)
        {
            bool? rtl = null;
            foreach (char c in text ?? "")
            {
                if (IsRtl(c)) { rtl = true; break; }
                if (char.IsLetter(c)) { rtl = false; break; }
            }
            // Only the first strong character decides the direction. Text such as "abc" followed
            // by Hebrew still counts as left-to-right here, whereas Java's isLeftToRight is false
            // once any right-to-left run is present.
            IsLeftToRight = !(rtl ?? flags == DirectionRightToLeft);
        }

        public bool IsLeftToRight { get; }

        static bool IsRtl(char c) => (c >= 0x0590 && c <= 0x08FF) || (c >= 0xFB1D && c <= 0xFDFF) || (c >= 0xFE70 && c <= 0xFEFF);
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        static Locale defaultLocale;

        /// <summary>
        /// The language is kept exactly as given. Java's Locale lower-cases it, so "EN" would not
        /// compare equal to "en" here as it would in Java.
        /// </summary>
        public Locale(string language) => Language = language ?? "";

        public string Language { get; }

        public static Locale Default
        {
            get => defaultLocale ?? (defaultLocale = new Locale(CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "iv" ? "en" : CultureInfo.CurrentCulture.TwoLetterISOLanguageName));
            set => defaultLocale = value;
        }

        public override string ToString() => Language;
    }

    public class TimeZone : Java.Lang.Object
    {
        internal TimeZoneInfo Info;

        TimeZone(TimeZoneInfo info) => Info = info;

        public string ID => Info.Id;

        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);

        /// <summary>Unknown ids give GMT, as in Java.</summary>
        public static TimeZone GetTimeZone(string id)
        {
            if (id == "GMT" || id == "UTC") return new TimeZone(TimeZoneInfo.Utc);
            try
            {
                return new TimeZone(TimeZoneInfo.FindSystemTimeZoneById(id));
            }
            catch (System.Exception)
            {
                return new TimeZone(TimeZoneInfo.Utc);
            }
        }
    }

    public abstract class Calendar : Java.Lang.Object
    {
        long millis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        TimeZone zone = TimeZone.Default;

        public virtual long TimeInMillis
        {
            get => millis;
            set => millis = value;
        }

        public virtual TimeZone TimeZone
        {
            get => zone;
            set => zone = value;
        }
    }

    public class GregorianCalendar : Calendar
    {
        public GregorianCalendar() { }
    }
}

namespace Java.Util.Jar
{
    public class Attributes : Java.Lang.Object { }
}

namespace Javax.Xml.Datatype
{
    internal static class NamespaceMarker { }
}

namespace Org.W3c.Dom
{
    internal static class NamespaceMarker { }
}
