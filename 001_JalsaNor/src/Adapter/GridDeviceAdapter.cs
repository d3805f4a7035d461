/*
 * Shows device types as a grid of name-and-icon cells and routes a tapped cell into a pairing
 * flow. OnCreateViewHolder inflates each cell and attaches its tap handler, and OnBindViewHolder
 * fills in the localized name and icon. DeviceClicked decides where a tap leads from the type's
 * stored instructions, its id and the ywayFlag given at construction. Before starting
 * DeviceActivity it writes the chosen type id into the shared SmartJoin.Instance.SelectedType.
 */
using System.Collections.Generic;
using Android.App;
using Android.Bluetooth;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Util;
using JalsaNor.Constants;
using JalsaNor.Controller;
using JalsaNor.Handlers;
using MelsaLix.Models.DbModel;
using Refractored.Controls;
using MelsaLix.Models;
using Android.Support.V4.App;
using Android.Content;
using JalsaNor.Helpers;
using JalsaNor.Models;
using Android.Graphics.Drawables;

namespace JalsaNor.Adapter
{
    public class GridDeviceAdapter : RecyclerView.Adapter
    {
        List<MelsaLix.Models.DbModel.T_DeviceTypes> list = new List<MelsaLix.Models.DbModel.T_DeviceTypes>();
        public Android.Content.Context mContext;
        /// <summary>
        /// Set once in the constructor; it selects which pair of DeviceActivity extras a tap sends.
        /// </summary>
        bool ywayFlag;

        public GridDeviceAdapter(List<MelsaLix.Models.DbModel.T_DeviceTypes> devices, Android.Content.Context context, bool ywayFlag)
        {
            list = devices;
            mContext = context;
            this.ywayFlag = ywayFlag;
        }

        public override int ItemCount
        {
            get
            {
                return list.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            DeviceCustomViewHolder deviceHolder = holder as DeviceCustomViewHolder;

            // The lookup result is shown as returned, with no fallback to F_LocalName.
            deviceHolder.textView.Text = ResourceManager.getTextViewStringFromResources(list[position].F_LocalName, mContext, StorageHelper.GetLanguage());
            deviceHolder.textView.Typeface = TypefaceUtil.GetTypeFace(deviceHolder.textView.Text);

            deviceHolder.textView.Typeface = TypefaceUtil.GetTypeFace(deviceHolder.textView.Text);
            // F_ImageResourceID is mapped through GetResourceIDByName.GetResource to the drawable
            // that becomes the cell background.
            deviceHolder.imageView.SetBackgroundResource(Handlers.GetResourceIDByName.GetResource(list[position].F_ImageResourceID));
        }
        void DeviceClicked(int deviceTypeID)
        {
            // A type whose instruction body is null or empty ignores the tap entirely, with no
            // screen opened.
            var instructions = DB_DeviceType.DeviceTypeInfo(deviceTypeID).F_InstructionBody;
            if (!string.IsNullOrEmpty(instructions))
            {
                // The tapped type pairs by its QR code.
                if (deviceTypeID == (int)DeviceType.AC_NFC)
                {
                    Intent nfcIntent = new Intent(mContext, typeof(QrCodeScannerActivity));
                    mContext.StartActivity(nfcIntent);
                }
                else
                {
                    // Both branches open DeviceActivity. They differ only in the
                    // DeviceActivityCalled tag (GridDevice or ConfirmIndicatorBlinkButton) and the
                    // YwayFlag value.
                    if (ywayFlag)
                    {
                        Intent intent = new Intent(mContext, typeof(DeviceActivity));
                        intent.PutExtra("DeviceActivityCalled", "GridDevice");
                        intent.PutExtra("YwayFlag", true);
                        // The selected type is stored before StartActivity, so it is already set
                        // when the activity is launched.
                        SmartJoin.Instance.SelectedType = deviceTypeID;
                        mContext.StartActivity(intent);
                    }
                    else
                    {
                        Intent intent = new Intent(mContext, typeof(DeviceActivity));
                        intent.PutExtra("DeviceActivityCalled", "ConfirmIndicatorBlinkButton");
                        intent.PutExtra("YwayFlag", false);
                        SmartJoin.Instance.SelectedType = deviceTypeID;
                        mContext.StartActivity(intent);
                    }
                }
            }
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflates with the parent for layout params but without attaching, leaving attachment
            // to RecyclerView.
            View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.device_grid_item_layout, parent, false);
            DeviceCustomViewHolder myViewHolder = new DeviceCustomViewHolder(view, mContext);
            // One handler per cell; the tapped type follows the cell's current position.
            myViewHolder.linearLayout.Click += delegate { DeviceClicked(list[myViewHolder.AdapterPosition].F_ID); };

            return myViewHolder;
        }
    }

    public class DeviceCustomViewHolder : RecyclerView.ViewHolder
    {
        public TextView textView;
        public LinearLayout linearLayout;
        public ImageView imageView;
        public DeviceCustomViewHolder(View itemView, Android.Content.Context context) : base(itemView)
        {
            textView = itemView.FindViewById<TextView>(Resource.Id.tvDeviceName);
            linearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.lLayoutImage);
            imageView = itemView.FindViewById<ImageView>(Resource.Id.ivDevice);
        }
    }
}
