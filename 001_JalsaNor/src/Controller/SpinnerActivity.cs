/*
 * Shows a floating list, pinned to the top of the screen, built from JSON passed in the launching
 * intent. The "AllPlaces" extra is deserialized into T_Place items and the "AllLanguage" extra
 * into LanguageModel items. Each list is bound to a vertical RecyclerView through a
 * SpinnerAdapter, so the intent alone decides which items appear.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using JalsaNor.Adapter;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Controller
{
    [Activity(Label = "SpinnerActivity", Theme = "@style/FloatingModalTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class SpinnerActivity :BaseActivity
    {
        private RecyclerView lvSpinnerItem;
        private List<T_Place> placeList;
        private List<LanguageModel> langList;
        protected override void OnCreate(Bundle savedInstanceState)
        {
          
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.simple_list_item);
                // Pins the floating window to the top of the screen instead of the theme's own
                // placement.
                this.Window.SetGravity(GravityFlags.Top);

                lvSpinnerItem = FindViewById<RecyclerView>(Resource.Id.lvSpinnerItem);
                // A missing extra returns null, so each block runs only when its list was sent. If
                // both extras are present, the language block runs second and its adapter replaces
                // the place adapter.
                if (Intent.GetStringExtra("AllPlaces") != null)
                {

                    string listInformation = Intent.GetStringExtra("AllPlaces");
                    placeList = JsonConvert.DeserializeObject<List<T_Place>>(listInformation);
                    // Adapter Declaration
                    SpinnerAdapter<T_Place> adapter = new SpinnerAdapter<T_Place>(this, placeList, "F_ID", "F_Name");

                    LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                    lvSpinnerItem.SetLayoutManager(layoutManager);

                    // Adapter
                    lvSpinnerItem.SetAdapter(adapter);

                }
                if (Intent.GetStringExtra("AllLanguage") != null)
                {
                   
                        string listInformation1 = Intent.GetStringExtra("AllLanguage");
                        langList = JsonConvert.DeserializeObject<List<LanguageModel>>(listInformation1);
                        // Adapter Declaration
                        SpinnerAdapter<LanguageModel> adapter = new SpinnerAdapter<LanguageModel>(this, langList, "F_Name", "F_Lang");

                        LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                        lvSpinnerItem.SetLayoutManager(layoutManager);

                        // Adapter
                        lvSpinnerItem.SetAdapter(adapter);
               
                }
            }
        }
}
