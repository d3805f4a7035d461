/*
 * Popup menu built as a PopupWindow whose content is a vertical RecyclerView of DropDownMenuModel
 * items bound by DropDownMenuAdapter.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JalsaNor;
using JalsaNor.Adapter;
using JalsaNor.Models;
using System.Collections.Generic;


namespace JalsaNor.Objects
{
    public class DropDownMenu : PopupWindow
    {
        private Context context;
        public List<DropDownMenuModel> models = new List<DropDownMenuModel>();
        private RecyclerView rvMenu;
        private DropDownMenuAdapter adapter;
        public DropDownMenu(Context context) : base(context)
        {
            this.context = context;

            setupView();
        }

        private void setupView()
        {
            View view = LayoutInflater.From(context).Inflate(Resource.Layout.dropdown_popup, null);

            rvMenu = view.FindViewById<RecyclerView>(Resource.Id.rvMenu);

            rvMenu.SetLayoutManager(new LinearLayoutManager(context, LinearLayoutManager.Vertical, false));

            // The items come from DropDownMenuModel.getLsit. This replaces the empty list assigned
            // at declaration.
            models = DropDownMenuModel.getLsit(context);

            adapter = new DropDownMenuAdapter(context, models);

            rvMenu.SetAdapter(adapter);

            ContentView = view;
        }

        /// <summary>
        /// Usable any time after construction, because the adapter is created in the constructor.
        /// The callback is handed to the adapter, which decides when it fires.
        /// </summary>
        public void SetItemListener(DropDownMenuAdapter.ItemClicked itemClicked)
        {
            adapter.seItemSelectedListener(itemClicked);
        }
    }
}
