/*
 * Switches the app's language: SetLanguage saves the code through StorageHelper, then pushes a
 * Locale built from it into the default Locale and the context's resources, and GetLanguage reads
 * the saved code back.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.Lang.Reflect;
using Java.Util;

namespace JalsaNor.Helpers
{
    public class LocaleHelper
    {
        public static Context updateResourcesLegacy(Context context, string language)
        {
            Locale locale = new Locale(language);
            // Sets the process-wide default Locale, so later Locale-dependent formatting follows
            // the new language as well.
            Locale.Default = locale;

            Resources resources = context.Resources;

            Configuration configuration = resources.Configuration;
            configuration.SetLocale(locale);

            // From Android N a configuration context is also created and returned; on older
            // versions the caller gets its own context back, updated only through
            // UpdateConfiguration below.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.N)
            {
                context = context.ApplicationContext.CreateConfigurationContext(configuration);
                context = context.CreateConfigurationContext(configuration);
            }

            resources.UpdateConfiguration(configuration, resources.DisplayMetrics);

            return context;
        }

        public static void SetLanguage(Context context, string language)
        {
            StorageHelper.SetLanguage(language);

            LocaleHelper.updateResourcesLegacy(context, language);

        }


        public static string GetLanguage()
        {
            return StorageHelper.GetLanguage("en");
        }
    }
}
