/*
 * Shows device categories in a vertical list and, in a three-column grid, the device types of the
 * selected category, both read from the local database. OnCreate builds the toolbar, finds the
 * views, then fills both lists. A category click queries the device types again and swaps in a
 * fresh grid adapter. A boolean read from the launching intent is passed unchanged to every grid
 * adapter. The toolbar's back icon closes the screen and its right icon opens the QR code scanner.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using JalsaNor.Adapter;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;
using MelsaLix.Models.DbModel;
using JalsaNor.Objects;
using Android.Widget;
using JalsaNor.Handlers;

namespace JalsaNor.Controller
{
    [Activity(Label = "AddDeviceActivity", ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddDeviceActivity : BaseActivity, CategoryAdapter.OnCategoryClicked, CustomToolbar.IOnToolbarClick
    {
        RecyclerView rvCategory, rvDevice;
        LinearLayout llToolbar;
        CustomToolbar toolbar;
        /// <summary>
        /// Read once in OnCreate from the "YwaYFlag" extra, false when absent, and handed to each
        /// GridDeviceAdapter built later.
        /// </summary>
        bool ywayFlag;
        /// <summary>
        /// Starts at 1, so the first grid shows category 1 before any click; this starting value is
        /// not written to SmartJoin.
        /// </summary>
        int clickedCategoryID = 1;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.AddDeviceActivity);

            ywayFlag = Intent.GetBooleanExtra("YwaYFlag", false);

            // Created before FindView, because FindView adds it to llToolbar.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_scanQrCode);

            FindView();
            CreateCategoryRecycler();
            FillingGridRecycler();
        }

        private void FillingGridRecycler()
        {
            var deviceList = DB_DeviceType.GetDevicesByCategory(clickedCategoryID);
            var adapter = new GridDeviceAdapter(deviceList, this,ywayFlag);
            var mLayoutManager = new GridLayoutManager(ApplicationContext, 3, GridLayoutManager.Vertical, false);
            rvDevice.SetLayoutManager(mLayoutManager);
            rvDevice.SetAdapter(adapter);
        }

        private void CreateCategoryRecycler()
        {
            var categoryList = DB_DeviceCategory.GetAllCategory();
            var adapter = new CategoryAdapter(this, categoryList, this);
            var mLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            rvCategory.SetLayoutManager(mLayoutManager);
            rvCategory.SetAdapter(adapter);
        }

        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);
            rvCategory = FindViewById<RecyclerView>(Resource.Id.rvCategory);
            rvDevice = FindViewById<RecyclerView>(Resource.Id.rvDevice);
        }

        /// <summary>
        /// Called by CategoryAdapter. Stores the id here and in SmartJoin.Instance, then rebuilds
        /// the grid with a new adapter and layout manager, the same way FillingGridRecycler does.
        /// </summary>
        public void CategoryClicked(int categoryID)
        {
            clickedCategoryID = categoryID;
            Handlers.SmartJoin.Instance.SelectedCategory = clickedCategoryID;
            var deviceList = DB_DeviceType.GetDevicesByCategory(clickedCategoryID);
            var adapter = new GridDeviceAdapter(deviceList, this,ywayFlag);
            var mLayoutManager = new GridLayoutManager(ApplicationContext, 3, GridLayoutManager.Vertical, false);
            rvDevice.SetLayoutManager(mLayoutManager);
            rvDevice.SetAdapter(adapter);
        }

        public void leftIconClicked()
        {
            Finish();
        }

        public void rightIconClicked()
        {
            var intent = new Android.Content.Intent(this, typeof(QrCodeScannerActivity));
            StartActivity(intent);
        }

        public void rightIcon2Clicked()
        {

        }
    }
}
