/*
 * On restart, creates and immediately destroys a throwaway WebView, then reapplies the stored
 * language to the activity's resources through LocaleHelper.
 */
using Android.App;
using MelsaLix;
using JalsaNor.Helpers;
using MelsaLix.Models.DbModel;
using Android.Webkit;

namespace JalsaNor.Controller.Base
{
    [Activity(Label = "BaseActivity")]
    public class BaseActivity : Activity
    {
        protected override void OnRestart()
        {
            base.OnRestart();
            //fix android webview bug
            new WebView(this).Destroy();

            LocaleHelper.updateResourcesLegacy(this, StorageHelper.GetLanguage());
        }
    }
}
