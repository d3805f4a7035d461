/*
 * Shows an update screen that checks the server on open and, when a newer build exists, downloads
 * it while reporting each step as text. OnCreate chooses a layout by the static vertical flag,
 * subscribes to the shared UpdateHandler's reply and download events, starts the check on a new
 * thread and spins an icon. Replies then drive the download and its status messages until
 * OnDestroy removes both subscriptions.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using UpdateHandler.Models;
using System.Threading;
using Android.Content;
using Android.Views.Animations;

namespace UpdateHandler
{
    [Activity(Label = "UpdateMenu", Theme = "@style/CustomTheme")]
    public class UpdateActivity : Activity
    {
        TextView updateinfotv;
        /// <summary>
        /// Static and read in OnCreate, so it must be set before the activity starts.
        /// </summary>
        public static string hardwareVersion="0.0";
        public double totallenght=0;
        public static bool vertical = false;
        ImageView updateImage;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (!vertical)
                SetContentView(Resource.Layout.updatelayout);
            else
                SetContentView(Resource.Layout.updatelayoutv);

            UpdateHandler.Instance.ServerUpdateExistEvent += Instance_ServerUpdateExistEvent;
            UpdateHandler.Instance.ServerDownloadEvent += Instance_ServerDownloadEvent;
            
            // Views are found by resource name, so both layouts must define updateinfo_tv and
            // updateimage_iv, or the animation call below fails.
            this.updateinfotv = FindViewById<TextView>(Application.Resources.GetIdentifier("updateinfo_tv", "id", this.PackageName));
            this.updateImage = FindViewById<ImageView>(Application.Resources.GetIdentifier("updateimage_iv", "id", this.PackageName));  
            // Replies can arrive off the UI thread, which is why each handler posts its text
            // change through RunOnUiThread.
            new Thread(() => {
                UpdateHandler.Instance.CheckUpdateRequest(hardwareVersion);// Query the server
            }).Start();
            // One full turn about the icon's centre every 900 ms, repeated until the activity
            // ends.
            RotateAnimation rotate = new RotateAnimation(0, 360, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
            rotate.Duration = 900;
            rotate.RepeatCount = Animation.Infinite;
            updateImage.StartAnimation(rotate);
            updateinfotv.Text = "Checking Update ...";
        }

        private void Instance_ServerDownloadEvent(object source, DownloadProgressEvent e) // Server download progress, method of raising an event
        {

            switch (e.GetInfo().Info)
            {
                case DownloadInfoModel.DbDownloadProgressType.DownloadStarted:
                    RunOnUiThread(() => { updateinfotv.Text = "Download started"; });
                    break;
                case DownloadInfoModel.DbDownloadProgressType.DownloadProgress:
                    // Shows the handler's rounded percentage, e.g. "Downloading 50 %".
                    RunOnUiThread(() => { updateinfotv.Text = "Downloading " + e.GetInfo().progress.ToString() + " %"; });
                    break;
                case DownloadInfoModel.DbDownloadProgressType.DownloadError:
                    RunOnUiThread(() => { updateinfotv.Text = "Download error"; });
                    break;
                case DownloadInfoModel.DbDownloadProgressType.DownloadSuccessful:
                    RunOnUiThread(() => { updateinfotv.Text = "Download compeleted"; });
                    break;
                case DownloadInfoModel.DbDownloadProgressType.DownloadCancelled:
                    RunOnUiThread(() => { updateinfotv.Text = "Download cancelled"; });
                    break;
            }
        }

        private void Instance_ServerUpdateExistEvent(object source, ServerResponseEvent e) // Response received, method to raise an event
        {
            if (e.GetInfo().ResponseCode == ServerMessageModel.ServerResponseCode.ActionSuccess)// Response is successful
            {
                // Only this exact, case-sensitive text means up to date; any other successful
                // description is taken as the download address.
                if (e.GetInfo().Description == "No Update")// There is no update
                {
                    RunOnUiThread(() => { updateinfotv.Text = "Your application is up to date"; });
                }
                else // Update required
                {
                    RunOnUiThread(() => { updateinfotv.Text = "Start downloading"; });
                    new Thread(() => {
                        // Saved under the name "update" with no credentials, so UpdateHandler
                        // writes update.apk to external storage.
                        UpdateHandler.Instance.DownloadAPPFromServer(e.GetInfo().Description, "update", "", "");
                    }).Start();
                }
            }
            // UpdateHandler reports every thrown exception with this code, so any network or
            // decoding failure shows this message.
            if (e.GetInfo().ResponseCode == ServerMessageModel.ServerResponseCode.ActionTimeOut)// Response not received
            {
                RunOnUiThread(() => { updateinfotv.Text = "Cannot connect to the server check your connection"; });

            }
            if (e.GetInfo().ResponseCode == ServerMessageModel.ServerResponseCode.ActionError)// error in response
            {
                RunOnUiThread(() => { updateinfotv.Text = "Error connecting to the server"; });
            }

        }



        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Otherwise the singleton would keep calling into this destroyed activity and its
            // views.
            UpdateHandler.Instance.ServerUpdateExistEvent -= Instance_ServerUpdateExistEvent;// Delete events when the activity is disabled.
            UpdateHandler.Instance.ServerDownloadEvent -= Instance_ServerDownloadEvent;
        }
    }
}
