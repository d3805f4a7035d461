/*
 * Builds the home screen. It has a tab strip and a view pager with one RoomFragmnet page per room
 * of the currently selected place, plus a weather panel and a drop-down menu that opens room or
 * home management. OnCreateView wires up the views and reads the selected place from
 * StorageHelper. It then calls FillViewPager, which rebuilds the adapter, the tabs and the shared
 * device list from the database. Once location permission is known, weather is fetched on a
 * background Java thread and pushed into the CustomWeather view on the UI thread. Selecting a tab
 * publishes that page's room ID to SmartJoin.Instance and scrolls back to the top.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Helper;
using MelsaLix.Models;
using MelsaLix.Models.DbModel;
using JalsaNor.Adapter;
using JalsaNor.Controller;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using WeatherModel = JalsaNor.Models.WeatherModel;
using JalsaNor.Objects;

namespace JalsaNor.Fragments
{
    public class HomeFragment : Android.Support.V4.App.Fragment, TabLayout.IOnTabSelectedListener, View.IOnClickListener, DropDownMenuAdapter.ItemClicked
    {
        private Activity activity = null;
        private TabLayout tab = null;
        private ViewPager viewPager;
        private ImageView ivMenu;
        private CustomNestedScrollView scrollView;
        public DropDownMenu menuObj;
        private float screenDensity;
        /// <summary>
        /// Static, so the selected place is shared by every HomeFragment instance; it is reassigned
        /// from StorageHelper each time the view is created.
        /// </summary>
        private static T_Place currentPlace;
        private RoomAdapter adapter;
        private CustomWeather weather;
        private RelativeLayout rlWeather;
        /// <summary>
        /// Created by FillViewPager, not here, and reused at the end of OnCreateView to apply fonts
        /// to the whole inflated view.
        /// </summary>
        private TypefaceUtil typeface;


        public HomeFragment(Activity mActivity)
        {
            activity = mActivity;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            screenDensity = Resources.DisplayMetrics.Density;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.homeFragment, container, false);
            // Must exist before FindView, which adds it into the weather container.
            weather = new CustomWeather(activity);
            FindView(view);

            tab.TabRippleColor = null;
            currentPlace = StorageHelper.SetSpinnerItemSelected();
            tab.AddOnTabSelectedListener(this);
            Listener();
            CreateMenuWindowPopup();
            // FillViewPager also creates typeface, so it has to run before the setFontTest call at
            // the end of this method.
            FillViewPager(currentPlace.F_ID);
                // Runtime permissions exist from API 23. Below that, neither a request nor
                // SetLocationInfo happens here, so this fragment does not fill the weather panel.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    // Only asks when neither fine nor coarse location is granted, since either one
                    // is enough to go straight to the weather lookup. Request code 30 is matched
                    // in OnRequestPermissionsResult.
                    if (activity.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Permission.Granted
                            && activity.CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
                    {
                        RequestPermissions(new String[] { Android.Manifest.Permission.AccessFineLocation }, 30);
                    }
                    else
                    {
                        SetLocationInfo(true);
                    }

                }
            typeface.setFontTest(true, view);
            return view;
        }

        /// <summary>
        /// Does nothing when permission is false. Otherwise, on a background thread it takes
        /// coordinates from the device location if available, else from the stored WeatherModel,
        /// and queries OpenWeatherMap. When neither source gives coordinates, it calls
        /// LocationFinder.LocationInfo and leaves weatherInfo null, so the panel stays unchanged.
        /// </summary>
        private void SetLocationInfo(bool permission)
        {
            if (permission)
            {
                new Java.Lang.Thread(new Java.Lang.Runnable(() =>
                {
                    LocationFinder locationFinder = new LocationFinder(activity);
                    OpenWeatherModel weatherInfo = null;
                    if (locationFinder.GetLocation() != null)
                        weatherInfo = Weather.GetWeatherMethodByOpenWeatherMap(locationFinder.GetLocation().Latitude.ToString(), locationFinder.GetLocation().Longitude.ToString());
                    else
                    {
                        WeatherModel model = StorageHelper.WeatherInfo();
                        if (model != null)
                            weatherInfo = Weather.GetWeatherMethodByOpenWeatherMap(model.F_Lat, model.F_Lon);
                        else
                            LocationFinder.LocationInfo();
                    }

                    // Views may only be touched on the main thread, hence RunOnUiThread.
                    if (weatherInfo != null)
                        activity.RunOnUiThread(() =>
                        {
                            try
                            {

                                // Values are truncated toward zero, not rounded: 21.8 shows as 21
                                // and -3.7 as -3. Wind speed is multiplied by 3.6 (metres per
                                // second to kilometres per hour), so 5 becomes 18. The same icon
                                // code selects two drawables, the second with a "b" prefix. Any
                                // exception here is swallowed and the panel keeps its earlier
                                // content.
                                weather.SetWeatureValue(permission,
                                    ((int)Convert.ToDouble(weatherInfo.main.temp)).ToString(),
                                    ((int)Convert.ToDouble(weatherInfo.main.temp_max)).ToString(),
                                    ((int)Convert.ToDouble(weatherInfo.main.temp_min)).ToString(),
                                    ((int)(Convert.ToDouble(weatherInfo.wind.speed) * 3.6)).ToString(),
                                    ((int)Convert.ToDouble(weatherInfo.main.humidity)).ToString()
                                    , ResourceManager.SmartDrawable(
                                    Weather.GetOpenWeatherDrawable(weatherInfo.weather[0].icon)),
                                    ResourceManager.SmartDrawable("b" + Weather.GetOpenWeatherDrawable(weatherInfo.weather[0].icon)));

                            }
                            catch (Exception e)
                            {

                            }
                        });
                }))
                    .Start();
            }
        }

        private void CreateMenuWindowPopup()
        {
            menuObj = new DropDownMenu(activity);
            // Sizes are dp scaled to pixels. At density 2 the popup is 250 px tall and 400 px
            // wide, and the background box is drawn at that same size.
            menuObj.Height = (int)(125 * screenDensity);
            menuObj.Width = (int)(200 * screenDensity);
            menuObj.OutsideTouchable = true;
            menuObj.Focusable = true;
            menuObj.SetBackgroundDrawable(new CustomMenuBox(menuObj.Width, menuObj.Height));
            menuObj.Elevation = 20;
            // Menu item taps come back through rvIItemClicked.
            menuObj.SetItemListener(this);
        }

        private void Listener()
        {
            ivMenu.SetOnClickListener(this);
        }

        /// <summary>
        /// Rebuilds every page for the given place. placeID must have a value, because casting a
        /// null int? throws. The static device list and the old fragments are cleared first, so
        /// views from the previous place do not linger.
        /// </summary>
        public void FillViewPager(int? placeID = null)
        {
            RoomFragmnet.DevicesInFragments.Clear();
            viewPager.RemoveAllViews();
            // A synthetic room with ID 0, titled from the home_t string, is placed first and
            // receives every device of the place; each real room gets only its own devices.
            T_Room homeRoom = new T_Room();
            homeRoom.F_ID = 0;
            homeRoom.F_Name = Resources.GetString(Resource.String.home_t);
            homeRoom.F_PlaceID = (int)placeID;
            FragmentManager.Fragments.Clear();
            adapter = new RoomAdapter(FragmentManager, activity);
            List<T_Room> t_Room = DB_Room.GetRoomByPlace((int)placeID);
            t_Room.Insert(0, homeRoom);
            if (t_Room != null)
            {
                foreach (T_Room item in t_Room)
                {
                    if (item.F_ID == 0)
                    {
                        RoomFragmnet roomFragmnet = new RoomFragmnet(activity,DB_Device.GetDevicesByPlace((int)placeID), item.F_ID);
                        adapter.AddFragmnet(roomFragmnet, item.F_Name);
                    }
                    else
                    {
                        RoomFragmnet roomFragmnet = new RoomFragmnet(activity, DB_Device.GetDevicesByRoom(item.F_ID), item.F_ID);
                        // Room names are looked up as resource keys in the stored language after
                        // lowercasing and removing spaces, so "Living Room" becomes "livingroom".
                        // A blank result falls back to the raw name.
                        string text = Helpers.ResourceManager.getTextViewStringFromResources(item.F_Name.ToLower().Replace(" ", string.Empty), activity, StorageHelper.GetLanguage());
                        if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
                        {
                            adapter.AddFragmnet(roomFragmnet, item.F_Name);
                        }
                        else
                        {
                            adapter.AddFragmnet(roomFragmnet, text);
                        }
                    }
                }
            }
            viewPager.Adapter = adapter;
            viewPager.Adapter.NotifyDataSetChanged();
            // Keeps every page alive rather than only its neighbours, so each page's device views
            // stay built while the user swipes.
            viewPager.OffscreenPageLimit = adapter.Count;
            tab.SetupWithViewPager(viewPager);
            // SetupWithViewPager creates one tab per page. Each tab is then given the adapter's
            // custom tab view, with 14 as the second argument.
            for (int i = 0; i < tab.TabCount; i++)
            {
                TabLayout.Tab tab1 = tab.GetTabAt(i);
                tab1.SetCustomView(adapter.getTabView(i, 14));
            }
            typeface = new TypefaceUtil(activity);
            typeface.setFontTest(false);
        }

        private void FindView(View view)
        {

            tab = view.FindViewById<TabLayout>(Resource.Id.tabLayout);
            viewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);
            scrollView = view.FindViewById<CustomNestedScrollView>(Resource.Id.scrollView);
            ivMenu = view.FindViewById<ImageView>(Resource.Id.imageViewBtnMenu);
            rlWeather = view.FindViewById<RelativeLayout>(Resource.Id.rlWeather);
            rlWeather.AddView(weather);
        }

        public void OnTabReselected(TabLayout.Tab tab)
        {
        }

        /// <summary>
        /// Publishes the selected page's room ID (0 for the home page) to SmartJoin.Instance; a
        /// failed cast or lookup is ignored. Any fling is then stopped and the scroll view returns
        /// to the top, so the new page starts at its first device.
        /// </summary>
        public void OnTabSelected(TabLayout.Tab tab)
        {
            try
            {
                SmartJoin.Instance.RoomID = ((RoomFragmnet)adapter.GetItem(tab.Position)).RoomID;
            }
            catch (Exception)
            {

            }
            scrollView.Fling(0);
            scrollView.SmoothScrollTo(0, 0);
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.imageViewBtnMenu:
                    // Opens the menu below the button, shifted 5 dp right and 10 px up, aligned to
                    // the right.
                    menuObj.ShowAsDropDown(v, (int)(5 * screenDensity), -10, GravityFlags.Right);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Position 0 opens room management for the place currently selected in storage, and
        /// position 1 opens home management. Any other position only closes the menu.
        /// </summary>
        public void rvIItemClicked(int position)
        {
            menuObj.Dismiss();
            switch (position)
            {
                case 0:
                    Intent i = new Intent(activity, typeof(RoomManagementController));
                    i.PutExtra("CurrentPlaceID", StorageHelper.SetSpinnerItemSelected().F_ID);
                    StartActivity(i);
                    break;
                case 1:
                    Intent intent = new Intent(activity, typeof(HomeManagementController));
                    StartActivity(intent);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Handles request code 30 from OnCreateView. A denial calls SetLocationInfo(false), which
        /// fetches nothing.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == 30)
            {
                // Check if user allows or denies to use required permission
                if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
                {
                    SetLocationInfo(true);
                }
                else
                {
                    SetLocationInfo(false);
                }
            }
        }
    }
}
