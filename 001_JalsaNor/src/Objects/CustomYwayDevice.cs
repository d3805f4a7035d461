/*
 * Shows one device as a name label and an image, inflated from custom_yway_device and filled from
 * the T_Device passed to the constructor.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using JalsaNor.Helpers;
using MelsaLix.Models.DbModel;


namespace JalsaNor.Objects
{
	public class CustomYwayDevice : LinearLayout
	{
		Activity activity;
		private TextView tvName;
		private ImageView ivImage;

		T_Device device;

		public CustomYwayDevice(Activity activity, T_Device device) : base(activity)
		{
			this.activity = activity;
			this.device = device;
			InitLayout();
		}

		private void InitLayout()
		{
			View view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.custom_yway_device, this, true);
			FindView(view);

			Init();
		}
		/// <summary>
		/// Public, so the row can be refilled from the stored device. F_ImageFromResource equal to
		/// 1 selects a drawable resource looked up by name. Any other value decodes F_ImageBlob as
		/// bitmap bytes, and BitmapFactory returns null for undecodable bytes, which clears the
		/// image.
		/// </summary>
		public void Init()
		{
			tvName.Text = device.F_DeviceName;
			tvName.Typeface = TypefaceUtil.GetTypeFace(device.F_DeviceName);
			if (device.F_ImageFromResource == 1)
			{
				ivImage.SetImageResource(JalsaNor.Handlers.GetResourceIDByName.GetResource(device.F_ImageResourceID));
			}
			else
			{
				ivImage.SetImageBitmap(Android.Graphics.BitmapFactory.DecodeByteArray(device.F_ImageBlob, 0, device.F_ImageBlob.Length));
			}
        }

		private void FindView(View view)
		{
			tvName = view.FindViewById<TextView>(Resource.Id.tvName);
			ivImage = view.FindViewById<ImageView>(Resource.Id.ivImage);
		}
	}
}
