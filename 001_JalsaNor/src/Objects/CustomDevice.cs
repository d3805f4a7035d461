/*
 * Builds a tile for one device record. It inflates a layout into itself and fills the name, image,
 * mode icon and connection-status strip from the record's fields. On tap it opens the screen that
 * matches the device type, passing the device UID under the extra "DeviceUID". Which indicators
 * get set depends on the type, and callers can later update the status strip and mode icon through
 * the public setters.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using MelsaLix.Models.DbModel;
using JalsaNor.Helpers;

namespace JalsaNor.Objects
{
    public class CustomDevice : RelativeLayout
    {
        private Context mContext;

        private TextView tvName;
        private ImageView ivImage, ivMode, ivServerConnection;
        private View view;

        private T_Device device;

        private GradientDrawable shape;

        public CustomDevice(Context context, T_Device mDevice) : base(context)
        {
            mContext = context;
            // The record is stored before Init because both InitialValue and the click handler
            // read it.
            device = mDevice;
            Init();
        }

        private void Init()
        {
            LayoutInflater mInflater = LayoutInflater.From(mContext);
            // Inflating with this as root attaches the layout's children to this view, which is
            // why InitialValue can find them with FindViewById; it must run after this call.
            view = mInflater.Inflate(Resource.Layout.CustomDevice, this);

            InitialValue();
            Click += CustomDevice_Click;
        }

        private void CustomDevice_Click(object sender, EventArgs e)
        {
            // The handler removes itself first, so the tile reacts only to the first tap. A type
            // with no matching case, such as 0 or anything above 18, uses up that tap without
            // opening anything.
            Click -= CustomDevice_Click;
            switch (device.F_DeviceType)
            {
                case 1:
                case 2:
                case 3:
                case 15:
                    Intent SwitchDevice = new Intent(mContext, typeof(Controller.Device.SwitchDevice));
                    SwitchDevice.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(SwitchDevice);
                    break;
                case 4:
                case 13:
                    Intent SocketDevice = new Intent(mContext, typeof(Controller.Device.SocketDevice));
                    SocketDevice.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(SocketDevice);
                    break;
                case 5:
                case 6:
                case 7:
                    Intent Sensor = new Intent(mContext, typeof(Controller.Device.SensorDevice));
                    Sensor.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(Sensor);
                    break;
                case 8:
                    Intent Dimmer = new Intent(mContext, typeof(Controller.Device.DimmerDevice));
                    Dimmer.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(Dimmer);
                    break;
                case 9:
                    Intent Curtain = new Intent(mContext, typeof(Controller.Device.CurtainDevice));
                    Curtain.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(Curtain);
                    break;
                case 10:
                    Intent AC = new Intent(mContext, typeof(Controller.Device.ACDevice));
                    AC.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(AC);
                    break;
                case 11:
                    Intent SwitchCurtain = new Intent(mContext, typeof(Controller.Device.CurtainSwitchDevice));
                    SwitchCurtain.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(SwitchCurtain);
                    break;
                case 12:
                    Intent IRCategory = new Intent(mContext, typeof(Controller.IRCategoryActivity));
                    IRCategory.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(IRCategory);
                    break;
                case 14:
                    Intent Oven = new Intent(mContext, typeof(Controller.Device.OvenDevice));
                    Oven.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(Oven);
                    break;
                case 16:
                    Intent RGBCW = new Intent(mContext, typeof(Controller.Device.RGBCWDevice));
                    RGBCW.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(RGBCW);
                    break;
                case 17:
                    Intent SmartLock = new Intent(mContext, typeof(Controller.Device.SmartLockDevice));
                    SmartLock.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(SmartLock);
                    break;
                case 18:
                    Intent TouchPanels = new Intent(mContext, typeof(Controller.Device.TouchPanelDevice));
                    TouchPanels.PutExtra("DeviceUID", device.F_DeviceUID);
                    mContext.StartActivity(TouchPanels);
                    break;
            }
        }

        void InitialValue()
        {
            tvName = FindViewById<TextView>(Resource.Id.DeviceName);
            ivMode = FindViewById<ImageView>(Resource.Id.DeviceMode);
            ivServerConnection = FindViewById<ImageView>(Resource.Id.ivServerConnection);
            ivImage = FindViewById<ImageView>(Resource.Id.DeviceImage);

            tvName.Text = device.F_DeviceName;
            tvName.Typeface = TypefaceUtil.GetTypeFace(device.F_DeviceName);

            // The mode icon is set for types below 5, for 8 through 16 and for 18; types 5–7, 17
            // and values above 18 keep whatever the layout defines.
            if (device.F_DeviceType < 5 ||
                device.F_DeviceType >= 8 && device.F_DeviceType <= 16 || device.F_DeviceType == 18)
            {
                ivMode.SetImageDrawable(new CustomWifi(device.F_Extra12, ivMode.LayoutParameters.Width));
            }

            // A flag of 1 means the image is a resource looked up by name and set as the
            // background; any other value decodes F_ImageBlob as encoded image bytes into the
            // foreground.
            if (device.F_ImageFromResource == 1)
            {
                ivImage.SetBackgroundResource(Handlers.GetResourceIDByName.GetResource(device.F_ImageResourceID));
            }
            else
            {
                ivImage.SetImageBitmap(BitmapFactory.DecodeByteArray(device.F_ImageBlob, 0, device.F_ImageBlob.Length));
            }

            // Types 5–7 and 17 get their status strip background cleared; every other type is
            // colored from F_Extra20.
            if ((device.F_DeviceType >= 5 && device.F_DeviceType <= 7) || device.F_DeviceType == 17)
            {
                ivServerConnection.SetBackgroundResource(0);
            }
            else
            {
                SetServerConnection(device.F_Extra20);
            }
        }

        public void SetServerConnection(int state)
        {
            shape = new GradientDrawable();
            shape.SetShape(ShapeType.Rectangle);
            // Radii come as x/y pairs for top-left, top-right, bottom-right and bottom-left, so
            // only the two left corners are rounded, by 8 px.
            shape.SetCornerRadii(new float[] { 8, 8, 0, 0, 0, 0, 8, 8 });

            // A state outside 0–3 matches no case, so the new shape is assigned with no color set.
            switch (state)
            {
                case 0: // Default
                    shape.SetColor(Color.Argb(255, 85, 85, 85).ToArgb());
                    break;
                case 1: // No Connection
                    shape.SetColor(Color.Argb(255, 236, 84, 40).ToArgb());
                    break;
                case 2: // Offline
                    shape.SetColor(Color.Argb(255, 248, 204, 70).ToArgb());
                    break;
                case 3: // Online
                    shape.SetColor(Color.Argb(255, 101, 195, 102).ToArgb());
                    break;
            }

            ivServerConnection.Background = shape;
        }

        public void SetOfflineOrOnline(int state)
        {
            // -1 leaves the current icon unchanged; any other value goes to CustomWifi as is.
            if (state != -1)
            {
                ivMode.SetImageDrawable(new CustomWifi(state, ivMode.LayoutParameters.Width));
            }
        }

        public void SetOfflineOrOnline(bool state)
        {
            // true maps to 4 and false to 0, values the int overload would also pass through
            // unchanged.
            if (state)
            {
                ivMode.SetImageDrawable(new CustomWifi(4, ivMode.LayoutParameters.Width));
            }
            else
            {
                ivMode.SetImageDrawable(new CustomWifi(0, ivMode.LayoutParameters.Width));
            }
        }
    }
}
