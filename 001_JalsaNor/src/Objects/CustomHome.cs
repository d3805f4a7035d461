/*
 * Shows one place as a white, tappable block with its localized name. A tap does one of two
 * things. When the flag is set, it opens room management to pick a device location, keyed by the
 * place id. Otherwise it opens home settings with the whole place passed as JSON. Init inflates
 * the layout and fills in the name before the click handler is attached.
 */
using System.Collections.Generic;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using MelsaLix;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.App;

namespace JalsaNor.Objects
{
    //This is the custom home layout
    public class CustomHome:RelativeLayout
    {
        /// <summary>
        /// The activity is used to inflate the layout, resolve resources and start the next screen.
        /// </summary>
        Activity mActivity;
        float density;
        T_Place home;
        /// <summary>
        /// Chosen once at construction, this picks which screen a tap opens.
        /// </summary>
        bool flag;
        //Here is the constructor of home, display the home layout with inflated
        public CustomHome(Activity activity, T_Place mHome, bool mFlag) : base(activity)
        {
            mActivity = activity;
            home = mHome;
            flag = mFlag;
            density = mActivity.Resources.DisplayMetrics.Density;
            SetBackgroundColor(Color.White);
            Init();
            Click += (s, e) =>
            {
                if (flag==true)
                {
                    Intent intent = new Intent(mActivity, typeof(RoomManagementController));
                    List<object> list = new List<object>();
                    // A device already held in DBContext's object keeper is stored back, together
                    // with the activity, as a two-item list. This happens only when such a device
                    // exists.
                    T_Device device = DBContext.GetObjectKeeper<T_Device>();
                    if (device != null)
                    {
                        list.Add(device);
                        list.Add(mActivity);
                        DBContext.SetObjectKeeper(list);
                    }
                    
                    // The next screen receives only the place id and a view mode, not the place
                    // object.
                    intent.PutExtra("CurrentPlaceID",home.F_ID);
                    intent.PutExtra("ChangeView", "SpecifyDeviceLocation");
                    mActivity.StartActivity(intent);
                }
                else
                {
                    Intent intent = new Intent(mActivity, typeof(HomeSettingController));
                    // The whole place is serialized, so the settings screen gets a copy of its
                    // fields.
                    intent.PutExtra("CurrentHome", JsonConvert.SerializeObject(home));
                    mActivity.StartActivity(intent);
                }
                
            };
        }
        //This is the initalization of home layout
        private void Init()
        {
            //Inflate the home layout
            View view = mActivity.LayoutInflater.Inflate(Resource.Layout.CustomHomeControl, this);
            TextView tvHomeName = view.FindViewById<TextView>(Resource.Id.tvHomeName);
            //Set the home name with the text from string resource and set the fonts
            string text = ResourceManager.getTextViewStringFromResources(home.F_Name, mActivity, StorageHelper.GetLanguage());
            // When the resource lookup gives nothing usable, the stored place name is shown as is.
            if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
                tvHomeName.Text = home.F_Name;
            else
                tvHomeName.Text = text;
            // The typeface is picked from the text actually shown, so it follows whichever name
            // won.
            tvHomeName.Typeface = TypefaceUtil.GetTypeFace(tvHomeName.Text);
        }

    }
}
