/*
 * Looks resources up by name at run time: SmartDrawable finds a drawable, and
 * getTextViewStringFromResources finds a string in a chosen language through
 * getLocalizedResources.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Java.Util;
using System;
using System.Text;

namespace JalsaNor.Helpers
{
    public class ResourceManager
    {
        public static Drawable SmartDrawable(string imgName)
        {
            try
            {
                var resString = $"@drawable/{imgName}";
                int id = Application.Context.Resources.GetIdentifier(resString, null, Application.Context.PackageName);
                // GetIdentifier gives 0 for an unknown name, and GetDrawable(0) throws, so a
                // missing image returns null.
                return Application.Context.Resources.GetDrawable(id);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public static string getTextViewStringFromResources(string text, Context context, string locale)
        {
            string result = "";

            Resources resources = getLocalizedResources(context, locale);

            // An unknown name gives id 0, whose lookup throws NotFoundException and leaves the
            // result as "".
            int resId = resources.GetIdentifier(text, "string", context.PackageName);
            try
            {
                result = resources.GetString(resId);
            }
            catch (Resources.NotFoundException e)
            {
                return result;
            }

            return result;
        }
        public static Resources getLocalizedResources(Context context, string locale)
        {
            Locale tempLocale = new Locale(locale);
            Configuration conf = context.Resources.Configuration;
            // This sets the locale on the configuration object of the passed context's resources
            // before the localized context is created from it.
            conf.SetLocale(tempLocale);
            Context localizedContext = context.CreateConfigurationContext(conf);
            return localizedContext.Resources;
        }

    }
}
