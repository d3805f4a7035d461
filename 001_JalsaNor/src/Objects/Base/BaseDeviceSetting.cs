/*
 * Serves as the abstract LinearLayout base for a device's settings panel. The constructor stores
 * the activity and device and calls SetEvent so subclasses can subscribe to events; detaching from
 * the window calls DismissEvent to undo that. writeFlag and readFlag start at 1 and are left to
 * subclasses to track request results. CompatibleClick opens CompatibleSettingActivity with the
 * device's F_ID under the "DeviceID" extra.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using MelsaLix.Models.DbModel;
using JalsaNor.Controller;
using JalsaNor.Helpers;

namespace JalsaNor.Objects.Base
{
    public abstract class BaseDeviceSetting : LinearLayout
    {
        public Activity activity;
        public T_Device device;
        
        public LinearLayout llFunction, llOperator;
        public AnimationClass animation;

        public bool userIsOwner;

        public int writeFlag = 1;
        public int readFlag = 1;
        public TypefaceUtil typeface;
      
        
        public BaseDeviceSetting(Activity activity, T_Device device) : base(activity)
        {
            this.activity = activity;
            this.device = device;
            // Runs before animation is assigned and before any subclass constructor body, so
            // SetEvent overrides must not use those fields.
            SetEvent();
            animation = new AnimationClass();
        }


        public abstract void ModifySetting();
        public abstract void ReadSetting();
        public abstract void ModifyValue();
        public abstract void UserNoOwnerOrServerNoReponse();

        public abstract void EditButtonClicked();

        public abstract void SetEvent();

        public abstract void DismissEvent();

        /// <summary>
        /// Pairs with the SetEvent call in the constructor, so subscriptions end when the view
        /// leaves the window.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            DismissEvent();
        }

        public void CompatibleClick()
        {
            Intent intent = new Intent(activity, typeof(CompatibleSettingActivity));
            intent.PutExtra("DeviceID",device.F_ID);
            activity.StartActivity(intent);
        }
    }
}
