/*
 * Shows every place from DB_Place.GetAllPlaces as a CustomHome row and offers an entry that opens
 * AddHomeController. The calling origin, read from the intent in Init, decides whether that entry
 * is shown and which flag each row is built with. OnResume clears and rebuilds the list, so a home
 * added on the next screen appears when the user comes back.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Objects;
using static JalsaNor.Objects.CustomToolbar;
using MelsaLix;
using MelsaLix.Models;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json;
using System.Collections.Generic;
using static JalsaNor.Helpers.NordaDor;

namespace JalsaNor.Controller
{
    [Activity(Label = "HomeManagementController",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class HomeManagementController : BaseActivity, View.IOnClickListener, IOnToolbarClick
    {
        LinearLayout llHomeList, llToolbar;
        TextView tvAddHome;
        CustomToolbar toolbar;
        string origin;


       
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Home_Management);
            // The toolbar is built with a zero title resource, and only its left icon is handled
            // here, which closes the screen.
            toolbar = new CustomToolbar(this, this, toolbarType.back, 0);        
            
            // FindView must run before Init and Listener, because both use tvAddHome.
            FindView();

            Init();
            Listener();
            tvAddHome.Typeface = TypefaceUtil.GetTypeFace(tvAddHome.Text);
        }

        private void Init()
        {
            
            // Null when the extra is absent; that falls to the default case and leaves the
            // add-home entry visible.
            origin = Intent.GetStringExtra("HomeManagementCallingOrigin");
            switch (origin)
            {
                case "EditDeviceDetail":
                    tvAddHome.Visibility = ViewStates.Gone;
                    break;

                default:                    
                    break;
            }
                                            
        }
        private void FindView()
        {
            tvAddHome = FindViewById<TextView>(Resource.Id.tv_add_home);
            llHomeList = FindViewById<LinearLayout>(Resource.Id.ll_home_list);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.ll_home_management_toolbar);
            llToolbar.AddView(toolbar);
        }

        private void CreateHomeList()
        {                        
            List<T_Place> homes = DB_Place.GetAllPlaces();            
            foreach (T_Place home in homes)
            {
                // Only the "EditDeviceDetail" origin builds rows with the flag set to true; any
                // other origin, including none, passes false.
                if (origin == "EditDeviceDetail")
                {
                    CustomHome customHome = new CustomHome(this, home, true);
                    llHomeList.AddView(customHome);
                }
                else
                {
                    CustomHome customHome = new CustomHome(this, home, false);
                    llHomeList.AddView(customHome);
                }
                
                
            }
            
        }
        

        private void Listener()
        {
            tvAddHome.SetOnClickListener(this);
        }



        public void OnClick(View v)
        {

            switch (v.Id)
            {

                case Resource.Id.tv_add_home:
                    var intent = new Intent(this, typeof(AddHomeController));
                    StartActivity(intent);
                    break;
            }
        }
                
        protected override void OnResume()
        {
            base.OnResume();
            // Removing the old rows first prevents duplicates, since OnResume also runs on every
            // return from AddHomeController.
            llHomeList.RemoveAllViews();
            CreateHomeList();
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {
        }

        public void rightIcon2Clicked()
        {
        }

        
    }
}
