/*
 * Lets the user pick an AC brand, TV brand or country from a list that narrows as they type, and
 * returns the choice to the calling activity. OnCreate reads the "Type" extra once and builds only
 * the matching adapter. OnTextChanged filters the same source by case-insensitive substring and
 * passes the subset to that adapter. Any other type value attaches no adapter, and typing then
 * does nothing. A selection comes back through SetCurrentBrand or SetExtraResult, which both set
 * Result.Ok and finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Text;
using JalsaNor.Adapter;
using JalsaNor.Handlers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix.Models.DbModel.IRDB;
using Android.Views;
using Android.Widget;

namespace JalsaNor.Controller
{
    [Activity(Label = "SearchActivity")]
    public class SearchActivity : Activity,ITextWatcher, CustomToolbar.IOnToolbarClick
    {
        EditText etSearch;
        RecyclerView rv;
        SpinnerAdapter<T_ACBrand> adapterac;
        SpinnerAdapter<T_TVBrand> adaptertv;
        SpinnerAdapter<CountryModel> adapterCountry;
        CustomToolbar toolbar;
        /// <summary>
        /// Set from the "Type" extra in OnCreate and compared against the same three literals in
        /// OnTextChanged, so both places must use identical strings.
        /// </summary>
        string type;
        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            // Each keystroke filters the full source list again rather than the last result, so
            // deleting characters widens the matches. For example, typing "sa" matches "Samsung"
            // because both sides are lowercased.
            if (type == "AC")
            {
                List<T_ACBrand> filterList = IRDBModel.AcBandsList()
                                   .Where(x => x.F_Name.ToLower().Contains(s.ToString().ToLower())).ToList();

                adapterac.UpdateList(filterList);
            }
            else if (type == "TV")
            {
                List<T_TVBrand> filterList = IRDBModel.TVBandsList()
                                   .Where(x => x.F_Name.ToLower().Contains(s.ToString().ToLower())).ToList();

                adaptertv.UpdateList(filterList);
            }
            else if (type == "Country")
            {
                List<CountryModel> filterList = LocationFinder.CountryList()
                                   .Where(x => x.listitem.ToLower().Contains(s.ToString().ToLower())).ToList();

                adapterCountry.UpdateList(filterList);
            }
        }

        /// <summary>
        /// Puts the chosen brand into "BrandName" and "BrandID" extras, sets Result.Ok and closes
        /// the activity so the caller receives them.
        /// </summary>
        public void SetCurrentBrand(string brandName, int brandID)
        {
            Intent intent = new Intent();
            intent.PutExtra("BrandName", brandName);
            intent.PutExtra("BrandID", brandID);
            SetResult(Result.Ok, intent);
            Finish();
            
        }
        /// <summary>
        /// Returns three untyped string extras under fixed keys, with the same set-Ok-then-finish
        /// sequence as SetCurrentBrand.
        /// </summary>
        public void SetExtraResult(string extra1,string extra2,string extra3)
        {
            Intent intent = new Intent();
            intent.PutExtra("extra1", extra1);
            intent.PutExtra("extra2", extra2);
            intent.PutExtra("extra3", extra3);
            SetResult(Result.Ok, intent);
            Finish();
        }
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityLayoutSearch);
            // FindView must run before Listener and before the adapter setup below, because both
            // dereference the views it looks up.
            FindView();
            Listener();
            type = Intent.GetStringExtra("Type");
            toolbar.SetInterfaceListener(this);

            if (type == "AC")
            {
                List<T_ACBrand> acbrands = IRDBModel.AcBandsList();
                // The display field named here, F_Name, is the same field OnTextChanged filters
                // on, so the filter matches what the user sees.
                this.adapterac = new SpinnerAdapter<T_ACBrand>(this, acbrands, "F_ID", "F_Name");
                LinearLayoutManager layoutManager = new LinearLayoutManager(this, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
                rv.SetLayoutManager(layoutManager);
                rv.SetAdapter(adapterac);
                
            }
            else if (type == "TV")
            {
                List<T_TVBrand> tvBrands = IRDBModel.TVBandsList();
                adaptertv = new SpinnerAdapter<T_TVBrand>(this, tvBrands, "F_ID", "F_Name");
                LinearLayoutManager layoutManager = new LinearLayoutManager(this, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
                rv.SetLayoutManager(layoutManager);
                rv.SetAdapter(adaptertv);
            }
            else if (type == "Country")
            {
                List<CountryModel> country = LocationFinder.CountryList();
                // Countries use "code" and "listitem" instead of the brand fields, and listitem is
                // the field the country filter searches.
                adapterCountry = new SpinnerAdapter<CountryModel>(this, country, "code", "listitem");
                LinearLayoutManager layoutManager = new LinearLayoutManager(this, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
                rv.SetLayoutManager(layoutManager);
                rv.SetAdapter(adapterCountry);
            }
        }

        private void Listener()
        {
            etSearch.AddTextChangedListener(this);
        }

        private void FindView()
        {
            etSearch = FindViewById<EditText>(Resource.Id.editText);
            rv = FindViewById<RecyclerView>(Resource.Id.recyclerview);
            toolbar = FindViewById<CustomToolbar>(Resource.Id.toolbar);
        }

        /// <summary>
        /// Closing from the back icon sets no result, so the caller gets the default cancelled
        /// outcome rather than Ok.
        /// </summary>
        public void leftIconClicked()
        {
            this.Finish();
        }

        /// <summary>
        /// The right icons exist to satisfy the toolbar interface and have no action on this
        /// screen.
        /// </summary>
        public void rightIconClicked()
        {
            
        }

        public void rightIcon2Clicked()
        {
            
        }
    }
}
