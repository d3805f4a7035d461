/*
 * Keeps small settings and cached objects as strings in private SharedPreferences. Private helpers
 * read and write single keys, and the public methods wrap them per key, using Newtonsoft.Json for
 * objects. Several methods act as both getter and setter: they read when the argument is null or
 * zero and save otherwise. Errors are caught throughout, so a failed read shows up as null or a
 * fallback value, and a failed write passes silently.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Newtonsoft.Json;
using JalsaNor.Models;
using MelsaLix.Models.DbModel;
using System.Collections.Generic;
using System.Linq;
using System;

namespace JalsaNor.Helpers
{
    /// <summary>
    /// Static wrapper over one private SharedPreferences file named "RalroNia"; every key below
    /// lives in that file, so DeleteAllLocalStorage wipes all of them at once.
    /// </summary>
    public class StorageHelper
    {
        /// <summary>
        /// Commit writes synchronously, but its bool result is dropped, so callers cannot tell
        /// whether the value was stored.
        /// </summary>
        private static void SaveToLocalStorage(string key, string value)
        {
            try
            {
                ISharedPreferences pref = Application.Context.GetSharedPreferences("RalroNia", FileCreationMode.Private);
                var editor = pref.Edit();
                editor.PutString(key, value);
                editor.Commit();
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Returns null both for a missing key and for any exception.
        /// </summary>
        private static string ReadFromLocalStorage(string key)
        {
            try
            {
                ISharedPreferences pref = Application.Context.GetSharedPreferences("RalroNia", FileCreationMode.Private);
                var res = pref.GetString(key, null);
                return res;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// The default covers only a missing key; an exception still returns null, not def.
        /// </summary>
        private static string ReadFromLocalStorage(string key, string def)
        {
            try
            {
                ISharedPreferences pref = Application.Context.GetSharedPreferences("RalroNia", FileCreationMode.Private);
                var res = pref.GetString(key, def);
                return res;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// The value is stored as "time@count" and is split on '@', with part 0 parsed as the time
        /// and part 1 as the count. A value without '@', or with a part that cannot be parsed,
        /// throws out of this method, since nothing here catches it.
        /// </summary>
        public static (DateTime verificationTime, int tryNumber)? GetVerificationCodeTry()
        {
            if (ReadFromLocalStorage("verificationCodeTry") != null)
                return (Convert.ToDateTime(ReadFromLocalStorage("verificationCodeTry").Split('@')[0]), Convert.ToInt32(ReadFromLocalStorage("verificationCodeTry").Split('@')[1]));
            else
                return null;
        }
        /// <summary>
        /// The timestamp is DateTime.UtcNow written in the current culture's format, which
        /// GetVerificationCodeTry parses back with the same culture. Each call replaces the
        /// previous time and count.
        /// </summary>
        public static void SetVerificationCodeTry(int count)
        {
            SaveToLocalStorage("verificationCodeTry", (DateTime.UtcNow.ToString() + "@" + count.ToString()));
        }

        /// <summary>
        /// Returns Commit's success flag, or false if getting or editing the preferences throws.
        /// </summary>
        public static bool DeleteAllLocalStorage()
        {
            try
            {
                ISharedPreferences pref = Application.Context.GetSharedPreferences("RalroNia", FileCreationMode.Private);
                var editor = pref.Edit();
                editor.Clear();
                if (editor.Commit())
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern for a single key: returns true only when Commit reports success.
        /// </summary>
        public static bool DeleteLocalStorage(string key)
        {
            try
            {
                ISharedPreferences pref = Application.Context.GetSharedPreferences("RalroNia", FileCreationMode.Private);
                var editor = pref.Edit();
                editor.Remove(key);
                if (editor.Commit())
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// With no argument, it returns the stored place if its F_ID still exists in
        /// DB_Place.GetAllPlaces(). Otherwise it picks the first place in that list and saves it as
        /// the new selection. With an argument, it saves and returns that place.
        /// </summary>
        public static T_Place SetSpinnerItemSelected(T_Place place = null)
        {
            T_Place spinner_SelectedItem = null;

            List<T_Place> place1 = DB_Place.GetAllPlaces();

            if (place == null)
            {
                try
                {
                    // A missing or unparsable stored value ends in the same first-place fallback,
                    // either through the null check below or through the catch.
                    T_Place temp = JsonConvert.DeserializeObject<T_Place>(ReadFromLocalStorage("SpinnerItemSelected"));

                    if (temp != null)
                    {
                        foreach (T_Place item in place1)
                        {
                            // The deserialized copy is returned, not the matching database
                            // instance, so fields changed in the database since it was saved are
                            // not reflected.
                            if (temp.F_ID == item.F_ID)
                                return temp;
                        }

                        // FirstOrDefault gives null when there are no places, and that null is
                        // then serialized and saved as the selection.
                        spinner_SelectedItem = place1.FirstOrDefault();

                        var jsonString = JsonConvert.SerializeObject(spinner_SelectedItem);
                        SaveToLocalStorage("SpinnerItemSelected", jsonString);
                    }

                    else
                    {
                        spinner_SelectedItem = place1.FirstOrDefault();

                        var jsonString = JsonConvert.SerializeObject(spinner_SelectedItem);
                        SaveToLocalStorage("SpinnerItemSelected", jsonString);
                    }
                    return spinner_SelectedItem;
                }
                catch (Exception e)
                {
                    spinner_SelectedItem = place1.FirstOrDefault();

                    var jsonString = JsonConvert.SerializeObject(spinner_SelectedItem);
                    SaveToLocalStorage("SpinnerItemSelected", jsonString);
                    return spinner_SelectedItem;
                }
            }

            else
            {
                try
                {
                    string jsonString = JsonConvert.SerializeObject(place);
                    SaveToLocalStorage("SpinnerItemSelected", jsonString);
                    return place;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Zero means read: the stored density is parsed, and 3 is returned if it is missing or not
        /// a number. Any other value is saved as current-culture text and returned unchanged, so
        /// GetScreenDensity(2.75f) returns 2.75 and later reads parse it back.
        /// </summary>
        public static float GetScreenDensity(float DeviceDensity = 0)
        {
            if (DeviceDensity == 0)
            {
                try
                {
                    return float.Parse(ReadFromLocalStorage("DeviceDensity"));
                }
                catch (Exception e)
                {
                    return 3;
                }
            }
            else
            {
                try
                {
                    SaveToLocalStorage("DeviceDensity", DeviceDensity.ToString());
                    return DeviceDensity;
                }
                catch (Exception e)
                {
                    return 3;
                }
            }
        }

        /// <summary>
        /// Null means read the ProfileInfo JSON; otherwise the model is serialized, saved and
        /// returned. A missing key gives null rather than an error.
        /// </summary>
        public static ProfileModel GetProfileInfo(ProfileModel model = null)
        {
            if (model == null)
            {
                try
                {
                    return JsonConvert.DeserializeObject<ProfileModel>(ReadFromLocalStorage("ProfileInfo"));
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            else
            {
                try
                {
                    string jsonString = JsonConvert.SerializeObject(model);
                    SaveToLocalStorage("ProfileInfo", jsonString);
                    return model;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Follows the same read-or-write pattern as GetProfileInfo, under the WeatherInfo key.
        /// </summary>
        public static WeatherModel WeatherInfo(WeatherModel weather = null)
        {
            if (weather == null)
            {
                try
                {
                    return JsonConvert.DeserializeObject<WeatherModel>(ReadFromLocalStorage("WeatherInfo"));
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            else
            {
                try
                {
                    string jsonString = JsonConvert.SerializeObject(weather);
                    SaveToLocalStorage("WeatherInfo", jsonString);
                    return weather;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        // #Locale
        private static String SELECTED_LANGUAGE = "Locale.Helper.Selected.Language";

        public static void SetLanguage(string language)
        {
            SaveToLocalStorage("language", language);
        }

        /// <summary>
        /// Returns defaultLang only when no language has been saved.
        /// </summary>
        public static string GetLanguage(string defaultLang)
        {
            return ReadFromLocalStorage("language", defaultLang);
        }

        /// <summary>
        /// Returns null when no language has been saved; DeviceModelChecker passes this result
        /// straight to its resource lookups.
        /// </summary>
        public static string GetLanguage()
        {
            return ReadFromLocalStorage("language");
        }
    }
}
