/*
 * A list row for one switch channel of a device that lets the user choose whether the channel is
 * disabled, linked or driven by a scene, and sends each choice to the device. The constructor
 * inflates item_switch_scene into the row, binds the child views, fills in the name and font,
 * wires the listeners and then checks the radio button that matches the starting channel type.
 * Checking a button restyles the three buttons, opens or closes the settings panel with a height
 * animation, and sends the new type on a background thread. Progress is reported through the
 * loader of the hosting DeviceSceneSettingActivity. The on and off icons in the panel open
 * ScenarioActionPickerActivity for this channel.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;
using System;
using System.Threading;

namespace JalsaNor.Objects
{
    public class CustomSwitchScene : LinearLayout, RadioGroup.IOnCheckedChangeListener, View.IOnClickListener
    {
        /// <summary>
        /// Host activity. updateChannelStatus casts it to DeviceSceneSettingActivity, so this row
        /// only works inside that screen.
        /// </summary>
        public Activity mActivity;

        private View view;

        private TextView tvName;

        private ImageView ivSceneOff, ivSceneOn;

        private RadioGroup rg;

        private RadioButton rbDisable, rbLink, rbScene;

        private LinearLayout llSceneSetting;

        /// <summary>
        /// ChannelNO is sent to the device and passed to the picker. initialHeight holds the
        /// panel's measured height at the start of the last collapse.
        /// </summary>
        private int ChannelNO, initialHeight;

        private AnimationClass animation;

        private string switchName, deviceUID;

        private T_Device device;

        /// <summary>
        /// Current channel type. It is updated on each radio change before updateChannelStatus
        /// reads it on the background thread.
        /// </summary>
        private DeviceScenarioModel.ScenarioTypeOfChannel channelType;

        public CustomSwitchScene(Activity activity, int ChannelNO, DeviceScenarioModel.ScenarioTypeOfChannel ChannelType, string switchName, string deviceUID) : base(activity)
        {
            mActivity = activity;
            this.ChannelNO = ChannelNO;
            this.deviceUID = deviceUID;
            this.channelType = ChannelType;
            // Looked up once here. updateChannelStatus takes the UID it sends to the device from
            // this record, not from deviceUID.
            this.device = DB_Device.DeviceInfo(deviceUID);
            // InitView must run before FindView, because FindView searches the view that InitView
            // inflates.
            InitView();
            FindView();
            // switchName is assigned before Init because Init copies it into tvName.
            this.switchName = switchName;
            Init();
            // Listener runs before the switch below, so checking a button there also raises
            // OnCheckedChanged. That call applies the panel state and calls updateChannelStatus
            // for the starting type.
            Listener();

            // A type outside these three leaves no button checked and the panel as inflated.
            switch (ChannelType)
            {
                case DeviceScenarioModel.ScenarioTypeOfChannel.Disable:
                    rbDisable.Checked = true;
                    animation.ChangeRadioButtonBottomDrawable(rbDisable, true);
                    break;
                case DeviceScenarioModel.ScenarioTypeOfChannel.Link:
                    rbLink.Checked = true;
                    animation.ChangeRadioButtonBottomDrawable(rbLink, true);
                    break;
                case DeviceScenarioModel.ScenarioTypeOfChannel.Scene:
                    rbScene.Checked = true;
                    animation.ChangeRadioButtonBottomDrawable(rbScene, true);
                    break;
            }
        }

        private void Init()
        {
            tvName.Text = switchName;
            var uTypeFace = new TypefaceUtil(mActivity);
            uTypeFace.setFontTest(true, view);
        }

        private void Listener()
        {
            rg.SetOnCheckedChangeListener(this);
            ivSceneOff.SetOnClickListener(this);
            ivSceneOn.SetOnClickListener(this);
        }

        private void FindView()
        {
            tvName = view.FindViewById<TextView>(Resource.Id.tvName);
            ivSceneOff = view.FindViewById<ImageView>(Resource.Id.ivSceneOff);
            ivSceneOn = view.FindViewById<ImageView>(Resource.Id.ivSceneOn);
            rg = view.FindViewById<RadioGroup>(Resource.Id.rg);
            rbDisable = view.FindViewById<RadioButton>(Resource.Id.rbDisable);
            rbLink = view.FindViewById<RadioButton>(Resource.Id.rbLink);
            rbScene = view.FindViewById<RadioButton>(Resource.Id.rbScene);
            llSceneSetting = view.FindViewById<LinearLayout>(Resource.Id.llSceneSetting);
        }

        private void InitView()
        {
            // Inflating with this row as root attaches the layout as a child of the row, and view
            // is that root.
            view = mActivity.LayoutInflater.Inflate(Resource.Layout.item_switch_scene, this);
            animation = new AnimationClass();
        }

        private void OpenItem(bool open)
        {
            if (open)
            {
                llSceneSetting.Visibility = ViewStates.Visible;
                expand(llSceneSetting);
            }
            else
            {
                llSceneSetting.Visibility = ViewStates.Gone;
                collapse(llSceneSetting);
            }
        }

        public void expand(View v)
        {
            // Measures the panel at the parent's current width with unbounded height, which gives
            // the height its content needs. The parent must already be laid out for its Width to
            // mean anything.
            int matchParentMeasureSpec = View.MeasureSpec.MakeMeasureSpec(((View)v.Parent).Width, MeasureSpecMode.Exactly);
            int wrapContentMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            v.Measure(matchParentMeasureSpec, wrapContentMeasureSpec);
            var targetHeight = v.MeasuredHeight;
            // Starts from a height of 1 pixel so the panel grows from almost nothing to
            // targetHeight over 200 ms.
            v.LayoutParameters.Height = 1;
            v.Visibility = ViewStates.Visible;
            var a = new AnimationClass(v, true, targetHeight);
            a.Duration = 200;
            v.StartAnimation(a);
        }

        public void collapse(View v)
        {
            // Stores the current measured height so the collapse animation starts from the panel's
            // present size.
            initialHeight = v.MeasuredHeight;
            var animation = new AnimationClass(v, false, initialHeight);
            animation.Duration = 200;
            v.StartAnimation(animation);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            view = null;
        }

        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            // When the group is cleared, checkedId is -1, FindViewById finds nothing, and the
            // method does nothing.
            RadioButton radioChecked = (RadioButton)group.FindViewById(checkedId);
            if (radioChecked != null)
            {
                switch (radioChecked.Id)
                {
                    case Resource.Id.rbDisable:
                        if (rbDisable.Checked)
                        {
                            animation.ChangeRadioButtonBottomDrawable(rbDisable, true);
                            animation.ChangeRadioButtonBottomDrawable(rbLink, false);
                            animation.ChangeRadioButtonBottomDrawable(rbScene, false);

                            // Disable closes the panel only if it is open, so selecting it again
                            // does not re-run the collapse.
                            if (llSceneSetting.Visibility == ViewStates.Visible)
                            {
                                OpenItem(false);
                            }
                            channelType = DeviceScenarioModel.ScenarioTypeOfChannel.Disable;
                            updateChannelStatus();
                        }
                        break;
                    case Resource.Id.rbLink:
                        if (rbLink.Checked)
                        {
                            animation.ChangeRadioButtonBottomDrawable(rbLink, true);
                            animation.ChangeRadioButtonBottomDrawable(rbDisable, false);
                            animation.ChangeRadioButtonBottomDrawable(rbScene, false);

                            if (llSceneSetting.Visibility == ViewStates.Gone)
                            {
                                OpenItem(true);
                            }

                            // In Link mode both the on and the off picker icons are available.
                            ivSceneOn.Visibility = ViewStates.Visible;

                            channelType = DeviceScenarioModel.ScenarioTypeOfChannel.Link;
                            updateChannelStatus();
                        }
                        break;
                    case Resource.Id.rbScene:
                        if (rbScene.Checked)
                        {
                            animation.ChangeRadioButtonBottomDrawable(rbScene, true);
                            animation.ChangeRadioButtonBottomDrawable(rbDisable, false);
                            animation.ChangeRadioButtonBottomDrawable(rbLink, false);

                            if (llSceneSetting.Visibility == ViewStates.Gone)
                            {
                                OpenItem(true);
                            }
                            // In Scene mode the on icon is hidden but keeps its space, so only the
                            // off picker can be reached.
                            ivSceneOn.Visibility = ViewStates.Invisible;
                            channelType = DeviceScenarioModel.ScenarioTypeOfChannel.Scene;
                            updateChannelStatus();
                        }
                        break;
                }
            }
        }

        private void updateChannelStatus()
        {
            // The device call runs off the UI thread, and every loader change is posted back with
            // RunOnUiThread.
            new Thread(new ThreadStart(() =>
            {
                try
                {
                    DeviceScenarioModel model = new DeviceScenarioModel();
                    model.deviceID = device.F_DeviceUID;
                    model.Channel = ChannelNO;
                    model.ModeOfSetting = DeviceScenarioModel.ScenarioModeOfSetting.ModeSet;
                    model.TypeOfSetting = DeviceScenarioModel.ScenarioTypeOfSetting.TypeSet;
                    // channelType is read when the thread runs, so it carries the latest selection
                    // at that moment.
                    model.TypeOfChannel = channelType;
                    mActivity.RunOnUiThread(() =>
                    {
                        ((DeviceSceneSettingActivity)mActivity).loader.ShowLoader();
                    });

                    int result = MelsaLix.UAPClient.Instance.ReadModifyDeviceSceneFeatures(model);
                    // Only a result of 1 counts as success. Any other value shows the
                    // device-not-responding error.
                    if (result != 1)
                    {
                        mActivity.RunOnUiThread(() =>
                        {
                            ((DeviceSceneSettingActivity)mActivity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                        });
                    }
                    else
                    {
                        mActivity.RunOnUiThread(() =>
                        {
                            ((DeviceSceneSettingActivity)mActivity).loader.HideLoaderOrError();
                        });
                    }

                }
                catch (Exception)
                {
                    // Any exception thrown on this thread, such as from a null device record, also
                    // ends in the device-not-responding error instead of ending the thread
                    // unhandled.
                    mActivity.RunOnUiThread(() =>
                    {
                        ((DeviceSceneSettingActivity)mActivity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                }

            })).Start();

        }

        public void OnClick(View v)
        {
            int id = v.Id;
            // The off icon sends IconOn false and SceneType 0, and the on icon sends IconOn true
            // and SceneType 1. Both also pass the switch name, device UID and channel, so the
            // picker knows which channel to edit.
            switch (id)
            {
                case Resource.Id.ivSceneOff:
                    Intent iOff = new Intent(mActivity, typeof(ScenarioActionPickerActivity));
                    iOff.PutExtra("SwitchName", switchName);
                    iOff.PutExtra("IconOn", false);
                    iOff.PutExtra("DeviceUID", deviceUID);
                    iOff.PutExtra("ChannelNO", ChannelNO);
                    iOff.PutExtra("SceneType", 0);
                    mActivity.StartActivity(iOff);
                    break;
                case Resource.Id.ivSceneOn:
                    Intent iOn = new Intent(mActivity, typeof(ScenarioActionPickerActivity));
                    iOn.PutExtra("SwitchName", switchName);
                    iOn.PutExtra("IconOn", true);
                    iOn.PutExtra("DeviceUID", deviceUID);
                    iOn.PutExtra("ChannelNO", ChannelNO);
                    iOn.PutExtra("SceneType", 1);
                    mActivity.StartActivity(iOn);
                    break;
            }
        }
    }
}
