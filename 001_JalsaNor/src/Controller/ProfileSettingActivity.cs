using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Controller
{
    /// <summary>
    /// Edits the user's name, birth date and city; opened from the personal center. Save sends the
    /// profile with SetProfileInfo and, once the server accepts it, keeps it as the stored profile
    /// and closes. The birth date is picked in the Persian calendar when the app is in Persian and
    /// in the Gregorian one otherwise, the calendar that the Me tab stores it in.
    /// </summary>
    [Activity(Label = "ProfileSettingActivity", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation)]
    public class ProfileSettingActivity : BaseActivity, CustomToolbar.IOnToolbarClick
    {
        private LinearLayout llToolbar, llLoader;
        private CustomToolbar toolbar;
        private CustomLoader loader;
        private EditText etFirstName, etLastName;
        private PersianDatePicker persianDatePicker;
        private GregorianDatePicker gregorianDatePicker;
        private Spinner spCity;
        private List<T_GeoInfo> cities;
        private ProfileModel profile;
        private string mobile, language;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_profile_setting);
            mobile = HomeActivity.mobile;
            language = StorageHelper.GetLanguage();
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.back_save, Resource.String.personalCenter);
            loader = new CustomLoader(this);
            FindView();
            Init();
            APIClient.Instance.ServerSetProfileEvent += Instance_ServerSetProfileEvent;

            TypefaceUtil typefaceUtil = new TypefaceUtil(this);
            typefaceUtil.setFontTest(false, null);
        }

        private void FindView()
        {
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            llLoader.AddView(loader);
            etFirstName = FindViewById<EditText>(Resource.Id.etFirstName);
            etLastName = FindViewById<EditText>(Resource.Id.etLastName);
            persianDatePicker = FindViewById<PersianDatePicker>(Resource.Id.persianDatePicker);
            gregorianDatePicker = FindViewById<GregorianDatePicker>(Resource.Id.gregorianDatePicker);
            spCity = FindViewById<Spinner>(Resource.Id.spCity);
        }

        /// <summary>
        /// Shows the stored profile. The stored birth date is read in the calendar it was stored in
        /// (the language's at the last fetch or save: Persian yyyy/MM/dd…, Gregorian MM/dd/yyyy), which
        /// may not be the language's now. With no stored birth date the picker starts at today; with no
        /// stored city the first one is selected.
        /// </summary>
        private void Init()
        {
            profile = StorageHelper.GetProfileInfo() ?? new ProfileModel();
            etFirstName.Text = profile.F_FirstName;
            etLastName.Text = profile.F_LastName;
            DateTime birth = profile.F_BirthDate == null ? DateTime.Today
                : profile.F_BirthDate[4] == '/' ? PersianDateConverter.ToEnglishDate1(profile.F_BirthDate)
                : DateTime.ParseExact(profile.F_BirthDate, "MM/dd/yyyy", null);

            if (language == "fa")
            {
                gregorianDatePicker.Visibility = ViewStates.Gone;
                var calendar = new System.Globalization.PersianCalendar();
                persianDatePicker.fillwithspesialDate(calendar.GetYear(birth), calendar.GetMonth(birth), calendar.GetDayOfMonth(birth));
            }
            else
            {
                persianDatePicker.Visibility = ViewStates.Gone;
                gregorianDatePicker.fillwithspesialDate(birth.Year, birth.Month, birth.Day);
            }

            cities = DB_GeoInfo.GetAllCities();
            spCity.Adapter = new ArrayAdapter<T_GeoInfo>(this, Android.Resource.Layout.SimpleExpandableListItem1, cities);
            spCity.SetSelection(cities.FindIndex(c => c.F_ID == profile.F_cityID));
        }

        /// <summary>
        /// On success the profile is stored as the Me tab stores a server reply (the birth date in
        /// the language's calendar) and the screen closes; otherwise the loader shows the error.
        /// </summary>
        private void Instance_ServerSetProfileEvent(object source, ServerResponseEvent e)
        {
            if (e.GetInfo().ResponseCode == ServerMessageModel.ServerResponseCode.Ok)
            {
                StorageHelper.GetProfileInfo(profile);
                RunOnUiThread(() =>
                {
                    loader.HideLoaderOrError();
                    Finish();
                });
            }
            else
            {
                RunOnUiThread(() =>
                {
                    loader.ShowError(NordaDor.ErrorType.ServerError);
                });
            }
        }

        public void leftIconClicked()
        {
            Finish();
        }

        /// <summary>
        /// Save: the e-mail travels unchanged, as the server would otherwise clear it, and so does
        /// the city when there are no cities to choose from.
        /// </summary>
        public void rightIconClicked()
        {
            DateTime birth = language == "fa"
                ? PersianDateConverter.ToEnglishDate(persianDatePicker.getDisplayPersianDate().getPersianShortDate())
                : gregorianDatePicker.GetDisplayDate();
            profile.F_FirstName = etFirstName.Text;
            profile.F_LastName = etLastName.Text;
            profile.F_BirthDate = language == "fa" ? PersianDateConverter.ToPersianDate(birth) : birth.ToString("MM/dd/yyyy");
            if (spCity.SelectedItemPosition >= 0)
                profile.F_cityID = cities[spCity.SelectedItemPosition].F_ID;

            loader.ShowLoader();
            APIClient.Instance.SetProfileInfo(mobile, new CUModel
            {
                F_Name = profile.F_FirstName,
                F_LastName = profile.F_LastName,
                F_Email = profile.F_Email,
                F_CityID = profile.F_cityID,
                BirthDate = birth
            });
        }

        public void rightIcon2Clicked()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            APIClient.Instance.ServerSetProfileEvent -= Instance_ServerSetProfileEvent;
        }
    }
}
