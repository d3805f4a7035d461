/*
 * Shows a weather card with two overlapping panels, a weather readout and a welcome panel, and
 * switches between them. The constructor inflates custom_weather into this view and looks up the
 * child views once. SetWeatureValue must come after that. It either fills the readout from
 * ready-made strings and drawables, or shows only the welcome panel.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace JalsaNor.Objects
{
	public class CustomWeather : RelativeLayout
	{
		private TextView tvTemperature;

		private TextView tvMinTemperature;

		private TextView tvMaxTemperature;

		private TextView tvWindSpeed;

		private TextView tvHumidity;

		private FrameLayout flWeatherInfo;

		private RelativeLayout rlWelcome;

		private ImageView ivIcon;

		private ImageView ivBackground;

		Context context;

		public CustomWeather(Context mContext) : base(mContext)
		{
			context = mContext;
			LayoutInit();
		}


		private void LayoutInit()
		{
			// Inflating with this view as root attaches the layout to it and returns this view
			// itself. So the layout params below and the lookups in FindView act on CustomWeather
			// directly.
			View view = LayoutInflater.From(Context).Inflate(Resource.Layout.custom_weather, this);

			// Width fills the parent and height wraps the inflated content.
			LayoutParams layoutParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

			view.LayoutParameters = layoutParams;

			FindView(view);
		}

		private void FindView(View view)
		{
			tvHumidity = FindViewById<TextView>(Resource.Id.tvHumidity);

			tvMaxTemperature = FindViewById<TextView>(Resource.Id.tvMaxTemperature);

			tvMinTemperature = FindViewById<TextView>(Resource.Id.tvMinTemperature);

			tvTemperature = FindViewById<TextView>(Resource.Id.tvTemperature);

			tvWindSpeed = FindViewById<TextView>(Resource.Id.tvWindSpeed);

			ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);

			flWeatherInfo = FindViewById<FrameLayout>(Resource.Id.flWeatherInfo);

			rlWelcome = FindViewById<RelativeLayout>(Resource.Id.rlWelcome);

			ivBackground = FindViewById<ImageView>(Resource.Id.ivBackground);
		}

		/// <summary>
		/// When locationPermission is false, only visibility changes. The text and image views keep
		/// whatever an earlier call set, and every other argument is ignored.
		/// </summary>
		public void SetWeatureValue(bool locationPermission,string temperature, string maxTemprature, string minTemprature, string windSpeed, string humidity, Drawable iconRes, Drawable parentBackground)
		{
			if (locationPermission)
			{
				tvHumidity.Text = humidity;

				tvMaxTemperature.Text = maxTemprature;

				tvMinTemperature.Text = minTemprature;

				tvTemperature.Text = temperature;

				tvWindSpeed.Text = windSpeed;

				ivIcon.SetImageDrawable(iconRes);

				ivBackground.SetImageDrawable(parentBackground);

				// Invisible, unlike Gone, keeps the hidden panel's space in the layout, so the
				// card keeps its size when it switches panels.
				rlWelcome.Visibility = ViewStates.Invisible;

				flWeatherInfo.Visibility = ViewStates.Visible;
			}
			else
			{
				rlWelcome.Visibility = ViewStates.Visible;

				flWeatherInfo.Visibility = ViewStates.Invisible;
			}
		}
	}
}
