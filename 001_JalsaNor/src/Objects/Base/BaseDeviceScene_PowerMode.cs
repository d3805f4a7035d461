/*
 * Serves as the abstract LinearLayout base for a device scene view. The constructor stores the
 * activity, device, channel and listener, creates an AnimationClass and then calls Init and
 * SetFont. Init inflates the subclass's layout into this view, then calls FindView and Listener,
 * in that order, so handlers are wired to views that were already found. Subclasses report check
 * changes to the caller through IOnCheckBoxCheck.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MelsaLix.Models.DbModel;
using JalsaNor.Helpers;
using Object = Java.Lang.Object;

namespace JalsaNor.Objects.Base
{
    public abstract class BaseDeviceScene_PowerMode : LinearLayout
    {
        public Activity activity;

        public T_SceneCommands command;

        public T_Device device;

        public IOnCheckBoxCheck listener;

        /// <summary>
        /// Set only by Init; SetFont receives it from the constructor.
        /// </summary>
        private View view;

        public AnimationClass animation;

        public int channel;
        
        public LayoutDirection layoutDirection;
        

        public abstract void PartialInit(T_SceneCommands sceneCommand);

        public abstract int SetLayoutResource();

        public abstract void FindView(View view);

        public abstract void Listener();

        public abstract void SetFont(View view);


        public virtual void Init()
        {
            view = LayoutInflater.From(activity).Inflate(SetLayoutResource(), this);
            FindView(view);
            Listener();
        }

        /// <summary>
        /// SetCompoundDrawablesWithIntrinsicBounds takes left, top, right, bottom, with 0 meaning
        /// no drawable. RTL therefore puts moreIcon on the right and LTR puts it on the left.
        /// </summary>
        public virtual void HandlingRtlLtrRadioButton(LayoutDirection direction, RadioButton rb)
        {
            if (direction == LayoutDirection.Rtl)
                rb.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.moreIcon, 0);
            else
                rb.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.moreIcon, 0, 0, 0);
        }

        public BaseDeviceScene_PowerMode(Activity mActivity, T_Device mDevice, int channel, IOnCheckBoxCheck listener) :
            base(mActivity)
        {
            activity = mActivity;
            device = mDevice;
            this.listener = listener;
            this.channel = channel;
            animation = new AnimationClass(this.activity);
            // These calls reach subclass overrides before the subclass constructor body runs, so
            // the overrides must not rely on fields that the subclass sets in its own constructor.
            Init();
            // Gets the view inflated by Init; an override of Init that skips the base call leaves
            // it null.
            SetFont(view);
        }

        public interface IOnCheckBoxCheck
        {
            void CheckBoxChecked(bool check);
        }
    }
}
