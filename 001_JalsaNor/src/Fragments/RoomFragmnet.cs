/*
 * Provides one page of the home pager. It lists the devices handed to its constructor as
 * CustomDevice views, or shows an empty-state panel with an add-device button when there are none.
 * Each created device view is also recorded in the static DevicesInFragments list, keyed by device
 * UID, which HomeFragment clears before rebuilding the pages.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using JalsaNor.Adapter;
using JalsaNor.Controller;
using JalsaNor.Fragments;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using SplashScreenTest;

namespace JalsaNor.Fragments
{
    public class RoomFragmnet : Android.Support.V4.App.Fragment, View.IOnClickListener
    {

        public LinearLayout listView;
        Activity context;
        public List<T_Device> mDeviceList;
        public int RoomID { get; set; }
        LinearLayout linearLayout;
        Button btnAddDevice;
        /// <summary>
        /// Shared by all pages. A device can appear twice: once on the home page (room ID 0, which
        /// gets every device of the place) and once on its own room page.
        /// </summary>
        public static List<KeyValuePair<string, CustomDevice>> DevicesInFragments = new List<KeyValuePair<string, CustomDevice>>();
        View rootView;

        public RoomFragmnet(Activity mcontext,List<T_Device> deviceList, int roomID)
        {
            context = mcontext;
            mDeviceList = deviceList;
            RoomID = roomID;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is built only once per fragment instance. Later calls reuse it, so the
            // device list is not re-read and no further entries are added to DevicesInFragments.
            if (rootView == null)
            {
                // Inflate the layout for this fragment
                rootView = inflater.Inflate(Resource.Layout.roomFragment, container, false);

                listView = rootView.FindViewById<LinearLayout>(Resource.Id.recyclerView);
                linearLayout = rootView.FindViewById<LinearLayout>(Resource.Id.room_empty_device);
                btnAddDevice = rootView.FindViewById<Button>(Resource.Id.btnAddDevice);
                btnAddDevice.SetOnClickListener(this);

                listView.RemoveAllViews();
                if (mDeviceList.Count == 0)
                {
                    linearLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    linearLayout.Visibility = ViewStates.Gone;
                }
                foreach (T_Device device in mDeviceList)
                {
                    CustomDevice customDevice = new CustomDevice(context, device);
                    DevicesInFragments.Add(new KeyValuePair<string, CustomDevice>(device.F_DeviceUID, customDevice));
                    listView.AddView(customDevice);
                }
                TypefaceUtil typef = new TypefaceUtil(context);
                typef.setFontTest(true, rootView);
            }
            else
            {
                // A view can have only one parent, so the cached view is detached from its old
                // container before being returned for reattachment.
                ViewGroup parent = (ViewGroup)rootView.Parent;
                if (parent != null)
                    parent.RemoveView(rootView);
            }
            return rootView;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnAddDevice:
                    // Both SmartJoin flags are reset to false before the add-device screen opens.
                    SmartJoin.Instance.YWay = false;
                    SmartJoin.Instance.IsHidden = false;
                    Intent i = new Intent(context, typeof(AddDeviceActivity));
                    context.StartActivity(i);
                    break;
                default:
                    break;
            }
        }
    }
}
