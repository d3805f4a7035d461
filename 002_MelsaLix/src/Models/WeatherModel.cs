/*
 * Holds weather data in two shapes: WeatherModel as flat strings, and OpenWeatherModel whose
 * nested types mirror the JSON of an OpenWeatherMap current-weather reply. Weather's static method
 * fetches that reply over HTTP and deserializes it with Newtonsoft.Json, and its other helper
 * turns an icon code into a drawable name.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace MelsaLix.Models
{
    /// <summary>
    /// Every field is a string, so temperatures and speeds need parsing before any arithmetic.
    /// </summary>
    public class WeatherModel
    {
        public string City { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public string TimeZone { get; set; }

        public string Current_Observation_Wind_Chill { get; set; }
        public string Current_Observation_Wind_Direction { get; set; }
        public string Current_Observation_Wind_Speed { get; set; }

        public string Current_Observation_Atmosphere_Humidity { get; set; }
        public string Current_Observation_Atmosphere_Visibility { get; set; }
        public string Current_Observation_Atmosphere_Pressure { get; set; }
        public string Current_Observation_Atmosphere_Rising { get; set; }

        public string Current_Observation_Astronomy_Sunrise { get; set; }
        public string Current_Observation_Astronomy_Sunset { get; set; }

        public string Current_Observation_Condition_Text { get; set; }
        public string Current_Observation_Condition_Code { get; set; }
        public string Current_Observation_Condition_Temprature { get; set; }
        public string Current_Observation_Condition_MAXTemprature { get; set; }
        public string Current_Observation_Condition_MINTemprature { get; set; }
    }

    /// <summary>
    /// Doubles here, while the fetch method takes latitude and longitude as strings.
    /// </summary>
    public class Coord
    {
        public double lon { get; set; }
        public double lat { get; set; }
    }

    /// <summary>
    /// One entry of OpenWeatherModel.weather; its icon feeds GetOpenWeatherDrawable.
    /// </summary>
    public class Weather
    {
        public int id { get; set; }
        public string main { get; set; }
        public string description { get; set; }
        public string icon { get; set; }

        /// <summary>
        /// Current weather at a place, in metric units, from the OpenWeatherMap API; null when
        /// the request or the reply fails. Blocks, so call it off the UI thread.
        /// </summary>
        public static OpenWeatherModel GetWeatherMethodByOpenWeatherMap(string lat, string lon)
        {
            try
            {
                // The environment variable RALRONIA_WEATHER_URL, when set, replaces the default
                // endpoint. Both coordinates are escaped, so lat "35.7" and lon "51.4" append
                // ?lat=35.7&lon=51.4&units=metric to the base.
                string url = (Environment.GetEnvironmentVariable("RALRONIA_WEATHER_URL") ?? "https://api.openweathermap.org/data/2.5/weather") + "?lat=" + Uri.EscapeDataString(lat) + "&lon=" + Uri.EscapeDataString(lon) + "&units=metric";
                // A new client per call, disposed when the using block exits after the reply is
                // read.
                using (HttpClient client = new HttpClient())
                {
                    // Result blocks until the body arrives; a failing status or network error
                    // surfaces as an AggregateException, which the catch below turns into null.
                    return JsonConvert.DeserializeObject<OpenWeatherModel>(client.GetStringAsync(url).Result);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Drawable name for an OpenWeatherMap icon code: "01d" gives "weather_01d".
        /// </summary>
        public static string GetOpenWeatherDrawable(string icon)
        {
            return "weather_" + icon;
        }
    }

    public class Main
    {
        public string temp { get; set; }
        public string pressure { get; set; }
        public string humidity { get; set; }
        public string temp_min { get; set; }
        public string temp_max { get; set; }
    }

    public class Wind
    {
        public string speed { get; set; }
        public string deg { get; set; }
    }

    public class Clouds
    {
        public string all { get; set; }
    }

    public class Sys
    {
        public string type { get; set; }
        public string id { get; set; }
        public string message { get; set; }
        public string country { get; set; }
        public string sunrise { get; set; }
        public string sunset { get; set; }
    }

    public class OpenWeatherModel
    {
        public Coord coord { get; set; }
        public List<Weather> weather { get; set; }
        /// <summary>
        /// Verbatim identifier, since base is a C# keyword; it lets the property match the JSON key
        /// base.
        /// </summary>
        public string @base { get; set; }
        public Main main { get; set; }
        public string visibility { get; set; }
        public Wind wind { get; set; }
        public Clouds clouds { get; set; }
        public string dt { get; set; }
        public Sys sys { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public string cod { get; set; }
    }
}
