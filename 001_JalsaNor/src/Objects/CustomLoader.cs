using System.IO;
using JalsaNor.Helpers;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Felipecsl.GifImageViewLibrary;
using static Android.Widget.LinearLayout;

namespace JalsaNor.Objects
{
    //This is a custom Gif loading, it display a loading gif when generating the layout
    //And it display the error and errorbackground when a error occur while getting information
    public class CustomLoader : Android.Widget.LinearLayout
    {
        GifImageView gif; //loading Gif
        LinearLayout llError; //Error Block
        RelativeLayout llParent; //parentLayout
        ImageView ivError; //ErrorIcon
        TextView tvError; //Error text
        Activity activity; //Current Activity
        /// <summary>
        /// Static, so the gif bytes are read from assets once per process and every loader shares
        /// them.
        /// </summary>
        private static byte[] imageData; //Gif Data

        public CustomLoader(Activity mActivity) : base(mActivity)
        {
            activity = mActivity;
            //Initialize the imageData
            //To avoid that open same file twice
            if (imageData == null)
            {
                // Only the memory stream is disposed here; the asset stream is left open after its
                // bytes are copied.
                Stream input = Android.App.Application.Context.Assets.Open("RalroniaLoader.gif");
                using (var memoryStream = new MemoryStream())
                {
                    input.CopyTo(memoryStream);
                    imageData = memoryStream.ToArray();
                }
            }

            LayoutInit();
        }

        // Here is the layout init.
        //If the LayoutInit has be called, it means that we should show loading Gif
        private void LayoutInit()
        {
            View view = LayoutInflater.From(Context).Inflate(Resource.Layout.CustomLoader, this);
            // Full width, height fitted to the content.
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            view.LayoutParameters = layoutParams;
            FindView(view);
        }
        //Here is the findView and some basic setting
        private void FindView(View view)
        {
            gif = FindViewById<GifImageView>(Resource.Id.loadGif);
            llError = FindViewById<LinearLayout>(Resource.Id.llError);
            ivError = FindViewById<ImageView>(Resource.Id.errorImage);
            tvError = FindViewById<TextView>(Resource.Id.tvError);
            llParent = FindViewById<RelativeLayout>(Resource.Id.llLoader);
            // Hidden at first; nothing shows until ShowLoader or ShowError is called.
            llParent.Visibility = ViewStates.Gone;
            gif.SetBytes(imageData);
        }
        //ShowLoader means show the loading Gif
        public void ShowLoader()
        {
            // All visibility changes go through RunOnUiThread, so these methods may be called from
            // background threads.
            activity.RunOnUiThread(() =>
            {
                llParent.Visibility = ViewStates.Visible;
                llError.Visibility = ViewStates.Gone;
                gif.Visibility = ViewStates.Visible;
                gif.StartAnimation();
            });
        }
        // This function has a different parameter
        // It shows the loading Gif on a slightly translucent white background
        public void ShowLoader(int opacity)
        {
            activity.RunOnUiThread(() =>
            {
                // Alpha and background stay set after this call, so a later ShowLoader() without
                // arguments keeps them.
                llParent.Alpha = 0.9f;
                llParent.SetBackgroundColor(Color.White);
                llParent.Visibility = ViewStates.Visible;
                llError.Visibility = ViewStates.Gone;
                gif.Visibility = ViewStates.Visible;
                gif.StartAnimation();
            });

        }
        //Show error, it will display an errorpage, parameter is the error type
        public void ShowError(NordaDor.ErrorType error)
        {
            activity.RunOnUiThread(() =>
            {
                llParent.Alpha = 0.7f;
                llParent.SetBackgroundColor(Color.Black);
                llParent.Visibility = ViewStates.Visible;
                llError.Visibility = ViewStates.Visible;
                // Stopping the animation may throw when it is not running; the error is ignored so
                // that the error view still shows.
                try
                {
                    gif.StopAnimation();
                }
                catch (System.Exception)
                {
                }

                gif.Visibility = ViewStates.Gone;
                // Any error type without a case here keeps the icon and text from before.
                switch (error)
                {
                    case NordaDor.ErrorType.NoOwner:
                        ivError.SetBackgroundResource(Resource.Mipmap.noowner);
                        tvError.Text = Resources.GetString(Resource.String.OwnerNotFound);
                        break;
                    case NordaDor.ErrorType.DevicNotResponse:
                        ivError.SetBackgroundResource(Resource.Mipmap.error_icon);
                        tvError.Text = Resources.GetString(Resource.String.DeviceNotResponse);
                        break;
                    case NordaDor.ErrorType.DeviceNotSupport:
                        ivError.SetBackgroundResource(Resource.Mipmap.error_icon);
                        tvError.Text = Resources.GetString(Resource.String.DeviceNotSupport);
                        break;
                    case NordaDor.ErrorType.ServerError:
                        ivError.SetBackgroundResource(Resource.Mipmap.error_icon);
                        tvError.Text = Resources.GetString(Resource.String.ServerError);
                        break;
                }
                // Each ShowError call adds another handler, and after an error, tapping the
                // overlay closes the activity.
                llParent.Click += LlParent_Click;
                tvError.Typeface = TypefaceUtil.GetTypeFace(tvError.Text);
            });
        }

        private void LlParent_Click(object sender, System.EventArgs e)
        {
            activity.Finish();
        }
        //Hide the Loader or Error
        public void HideLoaderOrError()
        {
            activity.RunOnUiThread(() =>
            {
                try
                {
                    gif.StopAnimation();
                }
                catch (System.Exception)
                {
                }
                llParent.Visibility = ViewStates.Gone;
            });
        }
    }
}
