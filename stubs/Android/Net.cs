// Part of the Android stand-in: Android.Net (uri, connectivity, Wi-Fi of this machine), Android.Locations, Android.Media, Android.Bluetooth.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;

        public virtual string Path => System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? System.Uri.UnescapeDataString(u.AbsolutePath) : text;

        /// <summary>The file behind a file: uri, or behind a FileProvider content: uri (content://authority/files/&lt;path&gt;).</summary>
        internal string LocalPath
        {
            get
            {
                string path = Path;
                if (Scheme == "content" && path.StartsWith("/files/", StringComparison.Ordinal)) return path.Substring(6);
                return path;
            }
        }

        public override string ToString() => text;
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public ConnectivityType Type { get; internal set; }
        /// <summary>
        /// Always true whenever a network is reported, whereas Android can report a network that is
        /// present but not connected.
        /// </summary>
        public bool IsConnected => true;
    }

    /// <summary>The active network: setting ANDROID_NETWORK (wifi, mobile or none), wifi when unset.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                string network = Environment.GetEnvironmentVariable("ANDROID_NETWORK") ?? "wifi";
                return network == "none" ? null : new NetworkInfo { Type = network == "mobile" ? ConnectivityType.Mobile : ConnectivityType.Wifi };
            }
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiInfo : Java.Lang.Object
    {
        /// <summary>In double quotes, as Android gives it.</summary>
        public string SSID { get; internal set; }
        public string BSSID { get; internal set; }
        public bool HiddenSSID => false;

        /// <summary>This machine's IPv4 address as an int, first byte lowest.</summary>
        public int IpAddress { get; internal set; }
    }

    /// <summary>The Wi-Fi this machine is on: SSID from setting ANDROID_WIFI_SSID (HomeWiFi), BSSID from ANDROID_WIFI_BSSID, IP from
    /// ANDROID_WIFI_IP (default the primary interface's; when set, the phone's UDP sockets bind it).</summary>
    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo => new WifiInfo
        {
            SSID = "\"" + (Environment.GetEnvironmentVariable("ANDROID_WIFI_SSID") ?? "HomeWiFi") + "\"",
            BSSID = Environment.GetEnvironmentVariable("ANDROID_WIFI_BSSID") ?? "02:00:00:00:00:00",
            IpAddress = BitConverter.ToInt32(PrimaryAddress().GetAddressBytes(), 0)
        };

        internal static IPAddress PrimaryAddress()
        {
            if (Environment.GetEnvironmentVariable("ANDROID_WIFI_IP") is string ip) return IPAddress.Parse(ip);
            try
            {
                var address = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return address ?? IPAddress.Loopback;
            }
            catch (Exception)
            {
                return IPAddress.Loopback;
            }
        }

        public MulticastLock CreateMulticastLock(string tag) => new MulticastLock();

        public class MulticastLock : Java.Lang.Object
        {
            int count;
            bool counted = true;

            public bool IsHeld => count > 0;
            public void Acquire() => count = counted ? count + 1 : 1;
            /// <summary>
            /// Releasing a reference-counted lock that is not held just leaves the count at 0,
            /// whereas Android throws on an under-release. Holding the lock does not change which
            /// multicast packets the sockets receive.
            /// </summary>
            public void Release() => count = counted ? Math.Max(0, count - 1) : 0;
            public void SetReferenceCounted(bool refCounted) => counted = refCounted;
        }
    }
}

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public class Location : Java.Lang.Object
    {
        public double Latitude { get; internal set; }
        public double Longitude { get; internal set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Android.OS.Bundle extras);
    }

    /// <summary>The last fix: setting ANDROID_LOCATION as "latitude,longitude"; none when unset.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        /// <summary>
        /// The provider argument is ignored, so every provider gives the same fix. On Android each
        /// provider keeps its own last location.
        /// </summary>
        public Location GetLastKnownLocation(string provider)
        {
            string[] parts = (Environment.GetEnvironmentVariable("ANDROID_LOCATION") ?? "").Split(',');
            if (parts.Length != 2) return null;
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            return new Location { Latitude = double.Parse(parts[0], culture), Longitude = double.Parse(parts[1], culture) };
        }
    }
}

namespace Android.Media
{
    public enum Orientation
    {
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8
    }

    /// <summary>The image's EXIF tags; the stand-in reads none, so every tag has its default.</summary>
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        public ExifInterface(string path) { }

        public int GetAttributeInt(string tag, int defaultValue) => defaultValue;
    }
}

namespace Android.Bluetooth
{
    internal static class NamespaceMarker { }
}
