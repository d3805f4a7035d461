/*
 * Builds one scene-editor row for a single channel of a switch or socket device, where the user
 * picks On or Off and sets on and off delay timers. FindView must bind the widgets before Init,
 * Listener or PartialInit use them. The fields channel, power, delayOn and delayOff hold the row's
 * state. The radio group and both timer dialogs update that state, and AddItem turns it into a
 * T_SceneCommands for the hosting SenarioActivity. Each timer dialog runs in DialogActivity and
 * reports back through an event on a DialogModel handed over with DBContext.SetObjectKeeper.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.DbModel;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;

namespace JalsaNor.Objects.Scene
{
    public class SwitchSocket_PowerMode : BaseDeviceScene_PowerMode, RadioGroup.IOnCheckedChangeListener, View.IOnClickListener
    {
        private TextView tvSwitch;
        private RadioGroup radioGroup;
        private RadioButton rbOn, rbOff;
        private ImageButton ibTimerOn, ibTimerOff;
        private RelativeLayout rlTimer;

        /// <summary>
        /// Stored in F_Extra2. OnCheckedChanged sets it to 0 for Off and 100 for On, and
        /// PartialInit treats any non-zero value as On.
        /// </summary>
        public int power;
        /// <summary>
        /// Delays are whole seconds taken from the timer dialog's TimeSpan. delayOn is stored in
        /// F_Extra3 and delayOff in F_Extra4.
        /// </summary>
        public int delayOn;
        public int delayOff;

        public SwitchSocket_PowerMode(Activity mActivity, T_Device mDevice, int mChannel, IOnCheckBoxCheck listener) : base(mActivity, mDevice, mChannel, listener)
        {
        }

        public override void Init()
        {
            base.Init();
            // Writes to tvSwitch, so FindView must already have run.
            SetSwitchName();
            HandleRadioButtonDrawable();
        }

        private void HandleRadioButtonDrawable()
        {
            // Persian or Arabic switches the row to right-to-left. layoutDirection is later reused
            // by every radio drawable swap in OnCheckedChanged.
            if (StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
                layoutDirection = LayoutDirection.Rtl;
            else
                layoutDirection = LayoutDirection.Ltr;

            HandlingRtlLtrRadioButton(layoutDirection, rbOn);
            HandlingRtlLtrRadioButton(layoutDirection, rbOff);
        }

        public override void HandlingRtlLtrRadioButton(LayoutDirection direction, RadioButton rb)
        {
            base.HandlingRtlLtrRadioButton(direction, rb);
        }

        private void SetSwitchName()
        {
            // The channel decides which device extra holds the user's label and which default hint
            // to show. For example, channel 3 with an empty F_Extra3 shows the socket_5a_label
            // hint. A channel outside 1 to 4 leaves the text and hint unchanged.
            switch (channel)
            {
                case 1:
                    {
                        if (!string.IsNullOrEmpty(device.F_Extra1) && device.F_Extra1 != null)
                        {
                            tvSwitch.Text = device.F_Extra1;
                        }
                        else
                        {
                            tvSwitch.Hint = Resources.GetString(Resource.String.switch_label1);
                        }
                        break;
                    }
                case 2:
                    {
                        if (!string.IsNullOrEmpty(device.F_Extra2) && device.F_Extra2 != null)
                        {
                            tvSwitch.Text = device.F_Extra2;
                        }
                        else
                        {
                            tvSwitch.Hint = Resources.GetString(Resource.String.socket_label);
                        }
                        break;
                    }
                case 3:
                    {
                        if (!string.IsNullOrEmpty(device.F_Extra3) && device.F_Extra3 != null)
                        {
                            tvSwitch.Text = device.F_Extra3;
                        }
                        else
                        {
                            tvSwitch.Hint = Resources.GetString(Resource.String.socket_5a_label);
                        }
                        break;
                    }
                case 4:
                    {
                        if (!string.IsNullOrEmpty(device.F_Extra4) && device.F_Extra4 != null)
                        {
                            tvSwitch.Text = device.F_Extra4;
                        }
                        else
                        {
                            tvSwitch.Hint = Resources.GetString(Resource.String.socket_16a_label);
                        }
                        break;
                    }
            }
        }

        public override void FindView(View view)
        {
            tvSwitch = FindViewById<TextView>(Resource.Id.tvSwitchSocket);
            radioGroup = FindViewById<RadioGroup>(Resource.Id.rgSwitchSocket);
            rbOff = FindViewById<RadioButton>(Resource.Id.rbSwitchSocketOff);
            rbOn = FindViewById<RadioButton>(Resource.Id.rbSwitchSocketOn);
            ibTimerOn = FindViewById<ImageButton>(Resource.Id.ibSwitchOnTimer);
            ibTimerOff = FindViewById<ImageButton>(Resource.Id.ibSwitchOffTimer);
            rlTimer = FindViewById<RelativeLayout>(Resource.Id.rlSwitchTimer);
        }

        public override void Listener()
        {
            radioGroup.SetOnCheckedChangeListener(this);
            ibTimerOn.SetOnClickListener(this);
            ibTimerOff.SetOnClickListener(this);
        }

        public override void PartialInit(T_SceneCommands sceneCommand)
        {
            command = sceneCommand;

            // Reads F_Extra1 to F_Extra4 as channel, power, delayOn and delayOff, the same layout
            // that AddItem writes.
            channel = command.F_Extra1;
            power = command.F_Extra2;
            delayOn = command.F_Extra3;
            delayOff = command.F_Extra4;

            // Power 100 checks On and 0 checks Off. If the group listener is already registered,
            // this fires OnCheckedChanged, which re-adds the command. Restoring Off that way also
            // resets delayOff to 0.
            if (command.F_Extra2 == 0)
                rbOff.Checked = true;
            else
                rbOn.Checked = true;
        }

        public override void SetFont(View view)
        {
            tvSwitch.Typeface = TypefaceUtil.GetTypeFace(tvSwitch.Text);
            rbOff.Typeface = TypefaceUtil.GetTypeFace(rbOff.Text);
            rbOn.Typeface = TypefaceUtil.GetTypeFace(rbOn.Text);
        }

        public override int SetLayoutResource()
        {
            return (Resource.Layout.NSmart_SwitchSocket_PowerMode);
        }

        public void OnClick(View v)
        {
            // Routes the two timer buttons to their dialogs. Any other view id is ignored.
            int id = v.Id;
            if (id == Resource.Id.ibSwitchOffTimer)
            {
                OpenTimerOffDialog();
            }
            else if (id == Resource.Id.ibSwitchOnTimer)
            {
                OpenTimerDialog();
            }
        }

        private void OpenTimerOffDialog()
        {
            Intent intent = new Intent(activity, typeof(DialogActivity));
            // Passes the current off delay in seconds so the dialog can start from it.
            intent.PutExtra("DelayTime", delayOff);
            DialogModel clickDialog = new DialogModel()
            {
                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                F_ButtonType = NordaDor.ButtonType.Confirm_Cancel,
                centerDialogType = NordaDor.CenterDialogType.Timer,
                F_Content = Resources.GetString(Resource.String.ok_change_login),
                F_FloatingMode = true
            };

            // The handler must be attached before the model is stored. DialogActivity gets the
            // model through DBContext's keeper, because a delegate cannot travel in intent extras.
            clickDialog.TimerDialogResultEvent += Model_TimerOffDialogResultEvent;
            DBContext.SetObjectKeeper(clickDialog);
            activity.StartActivity(intent);
        }

        private void Model_TimerOffDialogResultEvent(object source, TimeEvent e)
        {
            // The cast to int truncates the dialog's time, so 90.7 seconds becomes 90.
            delayOff = (int)e.GetInfo().TotalSeconds;
            // Re-adds a full command with the new off delay and the unchanged channel, power and
            // on delay.
            AddItem(channel, power, delayOn, delayOff);
        }

        private void OpenTimerDialog()
        {
            Intent intent = new Intent(activity, typeof(DialogActivity));
            // Passes the current on delay in seconds.
            intent.PutExtra("DelayTime", delayOn);
            DialogModel clickDialog = new DialogModel()
            {
                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                F_ButtonType = NordaDor.ButtonType.Confirm_Cancel,
                centerDialogType = NordaDor.CenterDialogType.Timer,
                F_Content = Resources.GetString(Resource.String.ok_change_login),
                F_FloatingMode = true
            };

            clickDialog.TimerDialogResultEvent += Model_TimerDialogResultEvent;
            DBContext.SetObjectKeeper(clickDialog);
            activity.StartActivity(intent);
        }

        private void Model_TimerDialogResultEvent(object source, TimeEvent e)
        {
            // The on delay is truncated to whole seconds the same way.
            delayOn = (int)e.GetInfo().TotalSeconds;
            AddItem(channel, power, delayOn, delayOff);
        }

        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            // find which radio button is selected
            RadioButton rb = (RadioButton)group.FindViewById(checkedId);
            // FindViewById can return null, for example when the group is cleared and checkedId is
            // -1. In that case nothing happens.
            if (rb != null)
            {
                if (rb.Checked)
                {
                    // Tells the owner to mark this device row as selected in the scene.
                    listener.CheckBoxChecked(true);
                }
                switch (rb.Id)
                {
                    case Resource.Id.rbSwitchSocketOff:
                        if (rbOff.Checked)
                        {
                            animation.ChangeRadioButtonDrawable(rbOff, true, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbOn, false, layoutDirection);
                            // Off keeps the timer area visible but hides only the off-timer
                            // button. Invisible keeps its space so the layout does not shift.
                            rlTimer.Visibility = ViewStates.Visible;
                            ibTimerOff.Visibility = ViewStates.Invisible;

                            power = 0;
                            // Clears any off delay so the stored Off command carries none. The on
                            // delay is kept.
                            delayOff = 0;
                            AddItem(channel, power, delayOn, delayOff);
                        }
                        break;
                    case Resource.Id.rbSwitchSocketOn:
                        if (rbOn.Checked)
                        {
                            animation.ChangeRadioButtonDrawable(rbOn, true, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbOff, false, layoutDirection);
                            rlTimer.Visibility = ViewStates.Visible;
                            // On shows the off-timer button again and leaves both delays as they
                            // were.
                            ibTimerOff.Visibility = ViewStates.Visible;

                            power = 100;
                            AddItem(channel, power, delayOn, delayOff);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new command from the given values, and requires the host activity to be a
        /// SenarioActivity. F_Extra10 is the next sequence number: with 3 items already in the
        /// scene list it becomes 4.
        /// </summary>
        private void AddItem(int channel, int power, int delayOn, int delayOff)
        {
            var _command = new T_SceneCommands()
            {
                F_DeviceUID = device.F_DeviceUID,
                F_DeviceType = device.F_DeviceType,
                F_Extra1 = channel,
                F_Extra2 = power,
                F_Extra3 = delayOn,
                F_Extra4 = delayOff,
                F_Extra10 = ((SenarioActivity)activity).GetSceneItemList().Count + 1,
            };
            // Reuses the scene ID of a restored command so an edit stays in that scene. A new row,
            // or an ID of 0, leaves the ID unset.
            if (command != null && command.F_SceneID != 0)
            {
                _command.F_SceneID = command.F_SceneID;
            }
            ((SenarioActivity)activity).AddSceneItem(_command);
        }
    }
}
