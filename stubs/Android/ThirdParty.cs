// Part of the Android stand-in: the Android-only third-party libraries (ESP-Touch, GIF image views, circle check box, wheel picker, range slider, FTDI D2xx).
using System;
using System.Collections;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Com.Zepfiro.Android.Esptouch
{
    public interface IEsptouchResult
    {
        bool IsSuc { get; }
        bool IsCancelled { get; }
        string Bssid { get; }
        Java.Net.InetAddress InetAddress { get; }
    }

    /// <summary>The outcome of one ESP-Touch run.</summary>
    public class EsptouchResult : Java.Lang.Object, IEsptouchResult
    {
        public EsptouchResult(bool isSuc, string bssid, Java.Net.InetAddress inetAddress, bool isCancelled = false)
        {
            IsSuc = isSuc;
            Bssid = bssid;
            InetAddress = inetAddress;
            IsCancelled = isCancelled;
        }

        public bool IsSuc { get; }
        public bool IsCancelled { get; }
        public string Bssid { get; }
        public Java.Net.InetAddress InetAddress { get; }
    }

    /// <summary>
    /// ESP-Touch (SmartConfig): hands the Wi-Fi name and password to a device that listens. ResultProvider, when set, answers
    /// for the devices; otherwise the name, access point and password go as one JSON datagram to port 7001 at the broadcast
    /// address of the phone's Wi-Fi (setting ANDROID_WIFI_BROADCAST; unset: nothing is sent and no device is found), every
    /// half second until a device answers as ESP-Touch devices do (a length byte, its MAC, its IP), up to 58 s or Interrupt.
    /// </summary>
    public class EsptouchTask : Java.Lang.Object
    {
        public EsptouchTask(string apSsid, string apBssid, string apPassword, bool isSsidHidden, Context context)
        {
            Ssid = apSsid;
            Bssid = apBssid;
            Password = apPassword;
            IsSsidHidden = isSsidHidden;
        }

        /// <summary>Given the task, returns what a device answered (blocking as long as the device takes); null means no device.</summary>
        public static Func<EsptouchTask, IEsptouchResult> ResultProvider { get; set; }

        public string Ssid { get; }
        public string Bssid { get; }
        public string Password { get; }
        public bool IsSsidHidden { get; }
        public bool IsCancelled { get; private set; }

        public IEsptouchResult ExecuteForResult()
        {
            var result = IsCancelled ? null : ResultProvider != null ? ResultProvider(this) : Broadcast();
            return result ?? new EsptouchResult(false, null, null, IsCancelled);
        }

        IEsptouchResult Broadcast()
        {
            string target = Environment.GetEnvironmentVariable("ANDROID_WIFI_BROADCAST");
            if (target == null) return null;
            var to = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(target), 7001);
            byte[] data = System.Text.Encoding.UTF8.GetBytes(System.Text.Json.JsonSerializer.Serialize(new { ssid = Ssid, bssid = Bssid, password = Password ?? "" }));
            int length = System.Text.Encoding.UTF8.GetByteCount(Ssid ?? "") + System.Text.Encoding.UTF8.GetByteCount(Password ?? "");
            using (var socket = new System.Net.Sockets.UdpClient { EnableBroadcast = true })
            {
                socket.Client.ReceiveTimeout = 500;
                for (var end = DateTime.UtcNow.AddSeconds(58); DateTime.UtcNow < end && !IsCancelled;)
                {
                    socket.Send(data, data.Length, to);
                    try
                    {
                        var from = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
                        byte[] answer = socket.Receive(ref from);
                        if (answer.Length == 11 && answer[0] == (byte)length)
                        {
                            string mac = string.Join(":", answer.Skip(1).Take(6).Select(b => b.ToString("x2")));
                            return new EsptouchResult(true, mac, new Java.Net.InetAddress(new System.Net.IPAddress(answer.Skip(7).ToArray())));
                        }
                    }
                    catch (System.Net.Sockets.SocketException) { }
                }
            }
            return null;
        }

        public void Interrupt() => IsCancelled = true;
    }
}

namespace Felipecsl.GifImageViewLibrary
{
    /// <summary>Shows the GIF given as bytes; it is animating between StartAnimation and StopAnimation.</summary>
    public class GifImageView : ImageView
    {
        public GifImageView(Context context) : base(context) { }
        public GifImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool IsAnimating { get; private set; }
        public byte[] Bytes { get; private set; }

        public void SetBytes(byte[] bytes) => Bytes = bytes;
        public void StartAnimation() => IsAnimating = true;
        public void StopAnimation() => IsAnimating = false;

        internal override string Describe() => "gif " + (Bytes?.Length ?? 0) + " bytes" + (IsAnimating ? " (animating)" : "");
    }
}

namespace Refractored
{
    public class GifImageView : ImageView
    {
        public GifImageView(Context context) : base(context) { }
        public GifImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Refractored.Controls
{
    public class CircleCheckBox : CheckBox
    {
        public CircleCheckBox(Context context) : base(context) { }
        public CircleCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace WheelPicker
{
    /// <summary>A wheel of items; a user's pick (the host's select) moves it and tells the listener.</summary>
    public class WheelPicker : global::Android.Views.View
    {
        IList data = new ArrayList();
        OnItemSelectedListener listener;
        int position;

        public WheelPicker(Context context) : base(context) { }
        public WheelPicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Typeface Typeface { get; private set; }

        public void setData(IList items)
        {
            data = items ?? new ArrayList();
            position = Math.Min(position, Math.Max(0, data.Count - 1));
        }

        public IList getData() => data;
        public void setOnItemSelectedListener(OnItemSelectedListener l) => listener = l;
        public void setTypeface(Typeface tf) => Typeface = tf;
        public int getCurrentItemPosition() => position;
        public int getSelectedItemPosition() => position;

        public void setSelectedItemPosition(int p, bool animated) => position = Math.Max(0, Math.Min(data.Count - 1, p));

        internal void Pick(int p)
        {
            setSelectedItemPosition(p, true);
            if (data.Count > 0) listener?.onItemSelected(this, data[position], position);
        }

        internal override string Describe() => "item " + position + (position < data.Count ? " \"" + data[position] + "\"" : "") + " of " + data.Count;

        public interface OnItemSelectedListener
        {
            void onItemSelected(WheelPicker picker, object data, int position);
        }
    }
}

namespace Xamarin.RangeSlider
{
    /// <summary>Two thumbs between AbsoluteMinValue and AbsoluteMaxValue.</summary>
    public class RangeSliderControl : global::Android.Views.View
    {
        float min, max = 100f;

        public RangeSliderControl(Context context) : base(context) { }
        public RangeSliderControl(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public float AbsoluteMinValue { get; set; }
        public float AbsoluteMaxValue { get; set; } = 100f;

        public event EventHandler LowerValueChanged;
        public event EventHandler UpperValueChanged;

        public float GetSelectedMinValue() => min;
        public float GetSelectedMaxValue() => max;

        public void SetSelectedMinValue(float value, bool notify)
        {
            min = Math.Max(AbsoluteMinValue, Math.Min(value, max));
            if (notify) LowerValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetSelectedMaxValue(float value, bool notify)
        {
            max = Math.Min(AbsoluteMaxValue, Math.Max(value, min));
            if (notify) UpperValueChanged?.Invoke(this, EventArgs.Empty);
        }

        internal override string Describe() => FormattableString.Invariant($"range {min}..{max}");
    }
}

namespace Com.Syncrase.Android.Wheelpicker
{
    internal static class NamespaceMarker { }
}

namespace D2xx
{
    internal static class NamespaceMarker { }
}
