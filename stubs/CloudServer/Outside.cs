// The cloud stand-in: the outside web services the app asks, IP location (as ip-api.com's /json) and current weather (as OpenWeatherMap's /data/2.5/weather).
using System;
using System.Globalization;
using System.Net;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace CloudServer
{
    static class Outside
    {
        /// <summary>
        /// No map of the world's addresses is at hand, and a loopback server's callers are all on this
        /// machine, so every caller is placed at one fixed home: Tehran, Iran, the country whose dial
        /// code (+98) the sign-in screen's phone rules are written for.
        /// </summary>
        const string HomeCountry = "Iran", HomeCountryCode = "IR", HomeCity = "Tehran";
        const double HomeLat = 35.6892, HomeLon = 51.389;

        /// <summary>ip-api.com's answer shape; LocationFinder reads country, city, lat, lon and countryCode.</summary>
        public static string IpLocation(IPAddress caller)
        {
            return JsonConvert.SerializeObject(new
            {
                status = "success", country = HomeCountry, countryCode = HomeCountryCode, region = "23",
                regionName = HomeCity, city = HomeCity, zip = "", lat = HomeLat, lon = HomeLon,
                timezone = "Asia/Tehran", isp = "Loopback", org = "", @as = "",
                query = caller.IsIPv4MappedToIPv6 ? caller.MapToIPv4().ToString() : caller.ToString()
            });
        }

        /// <summary>
        /// OpenWeatherMap's current-weather shape (002 OpenWeatherModel), computed from the place and the
        /// clock alone, as no weather data is at hand: the sun's declination gives day length, sunrise and
        /// sunset; temperature follows latitude, season and the hour; humidity, wind and sky follow the
        /// coordinates. units: "metric" (°C, m/s), "imperial" (°F, mph), else kelvin and m/s, as OWM.
        /// </summary>
        public static IResult Weather(string latText, string lonText, string units)
        {
            const NumberStyles any = NumberStyles.Float;
            if (!double.TryParse(latText, any, CultureInfo.InvariantCulture, out double lat) || Math.Abs(lat) > 90
                || !double.TryParse(lonText, any, CultureInfo.InvariantCulture, out double lon) || Math.Abs(lon) > 180)
                return Results.Content("{\"cod\":\"400\",\"message\":\"wrong latitude or longitude\"}", "application/json", null, 400);
            DateTime now = DateTime.UtcNow;
            double rad = Math.PI / 180, doy = now.DayOfYear;
            double declination = 23.44 * Math.Sin(2 * Math.PI * (284 + doy) / 365);
            double halfDay = Math.Acos(Math.Clamp(-Math.Tan(lat * rad) * Math.Tan(declination * rad), -1, 1)) / rad / 15;
            double noon = 12 - lon / 15, fromNoon = ((now.TimeOfDay.TotalHours - noon) % 24 + 36) % 24 - 12;
            bool day = Math.Abs(fromNoon) < halfDay;
            double season = Math.Cos(2 * Math.PI * (doy - 200) / 365) * Math.Sign(lat);
            double mean = 30 - 0.45 * Math.Abs(lat) + 0.3 * Math.Abs(lat) * season;
            double temp = mean + 5 * Math.Cos(2 * Math.PI * (fromNoon - 3) / 24);
            int humidity = (int)Math.Round(45 + 35 * Math.Sin(3 * lat * rad + 2 * lon * rad));
            double wind = 1.5 + 4 * Math.Abs(Math.Sin(5 * (lat + lon) * rad));
            var (id, main, description, icon, clouds) = humidity >= 70 ? (500, "Rain", "light rain", "10", 75)
                : humidity >= 50 ? (803, "Clouds", "broken clouds", "04", 60) : (800, "Clear", "clear sky", "01", 0);
            Func<double, double> degrees = c => Math.Round(units == "metric" ? c : units == "imperial" ? c * 9 / 5 + 32 : c + 273.15, 2);
            long Unix(double hoursFromNow) => new DateTimeOffset(now.AddHours(hoursFromNow)).ToUnixTimeSeconds();
            bool home = Math.Abs(lat - HomeLat) < 0.5 && Math.Abs(lon - HomeLon) < 0.5;
            return Results.Content(JsonConvert.SerializeObject(new
            {
                coord = new { lon, lat },
                weather = new[] { new { id, main, description, icon = icon + (day ? "d" : "n") } },
                @base = "stations",
                main = new { temp = degrees(temp), pressure = 1013, humidity, temp_min = degrees(mean - 5), temp_max = degrees(mean + 5) },
                visibility = 10000,
                wind = new { speed = Math.Round(units == "imperial" ? wind * 2.237 : wind, 2), deg = (int)(((lat * 7 + lon * 3) % 360 + 360) % 360) },
                clouds = new { all = clouds },
                dt = new DateTimeOffset(now).ToUnixTimeSeconds(),
                sys = new { type = 1, id = 0, country = home ? HomeCountryCode : "", sunrise = Unix(-fromNoon - halfDay), sunset = Unix(-fromNoon + halfDay) },
                id = 0,
                name = home ? HomeCity : "",
                cod = 200
            }), "application/json");
        }
    }
}
