/*
 * Gives the device's last known location, and has two static helpers. GetLocation asks the GPS
 * provider first and falls back to the network provider. The ILocationListener callbacks are empty
 * and nothing registers for updates here, so only cached fixes are returned. LocationInfo fetches
 * an IP-based location as JSON on a background thread and passes country, city and coordinates to
 * StorageHelper.WeatherInfo. CountryList reads the bundled country dialling asset.
 */
using System.Threading;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.App;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JalsaNor.Helpers;
using System.Net;
using JalsaNor.Models;
using System;

namespace JalsaNor.Handlers
{
    public class LocationFinder : Java.Lang.Object, ILocationListener
    {
        private Android.Locations.LocationManager mLocationManager;

        public double latitude;
        public double longitude;

        /// <summary>
        /// The location manager is stored before the permission check. On Android 6.0 (M) and
        /// later, the constructor only returns early when neither fine nor coarse location
        /// permission is granted.
        /// </summary>
        public LocationFinder(Activity activtiy)
        {
            mLocationManager = (LocationManager)activtiy.GetSystemService(Activity.LocationService);

            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.M)
            {
                if (ContextCompat.CheckSelfPermission(activtiy, Android.Manifest.Permission.AccessFineLocation) != (int)Permission.Granted &&
                                     ContextCompat.CheckSelfPermission(activtiy, Android.Manifest.Permission.AccessCoarseLocation) != (int)Permission.Granted)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Each provider is queried twice, once to test for null and once to return. Any exception,
        /// such as the SecurityException thrown when location permission is missing, gives null,
        /// just as a missing fix does.
        /// </summary>
        public Android.Locations.Location GetLocation()
        {
            try
            {
                if (mLocationManager.GetLastKnownLocation("gps") != null)
                {
                    return mLocationManager.GetLastKnownLocation(LocationManager.GpsProvider);
                }
                else if (mLocationManager.GetLastKnownLocation("network") != null)
                {
                    return mLocationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// These listener callbacks do nothing, so a LocationFinder does not track location changes
        /// on its own.
        /// </summary>
        public void OnLocationChanged(Location location)
        { }

        public void OnProviderDisabled(string provider)
        { }

        public void OnProviderEnabled(string provider)
        { }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        { }

        /// <summary>
        /// Runs once, in the background, and does not wait for the result. The
        /// RALRONIA_IPLOCATION_URL environment variable replaces the built-in service address. Any
        /// network or parsing error is ignored, and in that case WeatherInfo is not called.
        /// </summary>
        public static void LocationInfo()
        {
            Thread Threadv4 = new Thread(() =>
            {
                try
                {
                    WebClient wc = new WebClient();

                    String s = wc.DownloadString(System.Environment.GetEnvironmentVariable("RALRONIA_IPLOCATION_URL") ?? "http://ip-api.com/json");
                    JObject joResponse = JObject.Parse(s);

                    // Coordinates are stored as strings through JToken casts. A missing key gives
                    // null for that field.
                    WeatherModel weatherModel = new WeatherModel
                    {
                        F_Country = (string)joResponse["country"],
                        F_City = (string)joResponse["city"],
                        F_Lat = (string)joResponse["lat"],
                        F_Lon = (string)joResponse["lon"],
                        F_CountryCode = (string)joResponse["countryCode"]
                    };

                    StorageHelper.WeatherInfo(weatherModel);
                }
                catch (Exception)
                {

                }

            });
            Threadv4.Start();
        }

        /// <summary>
        /// Reads country_dial_info.json from the app assets on the calling thread. The empty list
        /// is replaced by whatever the JSON holds.
        /// </summary>
        public static List<CountryModel> CountryList()
        {
            List<CountryModel> CountryList = new List<CountryModel>();

            using (StreamReader sr = new StreamReader(Android.App.Application.Context.Assets.Open("country_dial_info.json")))
            {
                string JSON = sr.ReadToEnd();
                CountryList = JsonConvert.DeserializeObject<List<CountryModel>>(JSON);
            }

            return CountryList;
        }
    }
}
