/*
 * Scene-editor row for a dimmer: the seek bar sets a power level, and two timer buttons set on and
 * off delays in seconds. Each commit becomes a T_SceneCommands item appended to the host
 * SenarioActivity's list. The fields channel, power, delayOn and delayOff hold the current state.
 * AddItem writes them into F_Extra1 to F_Extra4, and PartialInit reads them back from the same
 * fields. The timer dialogs run in a separate DialogActivity and report back through events on a
 * DialogModel, and each result adds an item carrying all four current values.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Support.V4.Content;
using MelsaLix.Models.DbModel;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;
using MelsaLix;
using static JalsaNor.Objects.Base.BaseDeviceScene_PowerMode;
using static Android.Widget.SeekBar;

namespace JalsaNor.Objects.Scene
{
    public class Dimmer_PowerMode : BaseDeviceScene_PowerMode, View.IOnClickListener, IOnSeekBarChangeListener
    {
        /// <summary>
        /// Current state: the delays are whole seconds from the timer dialogs, and power follows
        /// the seek bar progress.
        /// </summary>
        public int power = 0, delayOn = 0, delayOff = 0;

        TextView tvSeekbarVal, tvMinDim;
        SeekBar seekBar;
        ImageView ivIcon;

        ImageButton ibTimerOn, ibTimerOff;
        RelativeLayout rlTimer;

        public Dimmer_PowerMode(Activity mActivity, T_Device mDevice, int mChannel , IOnCheckBoxCheck listener) : base(mActivity, mDevice, mChannel, listener)
        {
            
        }

        public override void Init()
        {
            base.Init();
            // Appends the device's minimum dimming level from F_Extra13 to the localized caption;
            // for example, 10 gives the caption followed by "10%".
            tvMinDim.Text = Resources.GetString(Resource.String.Voice_MinimumLevelOfDimmer) + device.F_Extra13.ToString() + "%";
        }

        public override void PartialInit(T_SceneCommands sceneCommand)
        {
            // The channel from F_Extra1 replaces the one given to the constructor.
            command = sceneCommand;
            channel = command.F_Extra1;
            power = command.F_Extra2;
            delayOn = command.F_Extra3;
            delayOff = command.F_Extra4;
            // Setting progress runs OnProgressChanged when the value changes. With power 0, that
            // handler clears the delayOff restored just above.
            seekBar.Progress = power;
            listener.CheckBoxChecked(true);
            rlTimer.Visibility = ViewStates.Visible;
        }

        public override void FindView(View view)
        {
            tvMinDim = view.FindViewById<TextView>(Resource.Id.tv_mindim);
            tvSeekbarVal = view.FindViewById<TextView>(Resource.Id.seekbar_progress);
            seekBar = view.FindViewById<SeekBar>(Resource.Id.dimmerd_seekbar);

            ivIcon = view.FindViewById<ImageView>(Resource.Id.imageView_dimmer);

            ibTimerOff = view.FindViewById<ImageButton>(Resource.Id.ibTimerOff);
            ibTimerOn = view.FindViewById<ImageButton>(Resource.Id.ibTimerOn);
            rlTimer = view.FindViewById<RelativeLayout>(Resource.Id.rlTimer);
        }

        public override void Listener()
        {
            ibTimerOff.SetOnClickListener(this);
            ibTimerOn.SetOnClickListener(this);
            seekBar.SetOnSeekBarChangeListener(this);
        }

        public void OnClick(View v)
        {
            switch(v.Id)
            {
                case Resource.Id.ibTimerOff:
                    OpenTimerOffDialog();
                    break;
                case Resource.Id.ibTimerOn:
                    OpenTimerOnDialog();
                    break;
            }
        }

        /// <summary>
        /// Opens the timer dialog for the on delay, preloaded with the current delay through the
        /// DelayTime extra. The DialogModel and its result handler are handed over through
        /// DBContext.SetObjectKeeper before the activity starts, not through the intent.
        /// </summary>
        void OpenTimerOnDialog()
        {
            Intent intent = new Intent(activity, typeof(DialogActivity));
            intent.PutExtra("DelayTime", delayOn);
            DialogModel dialogModel = new DialogModel();
            dialogModel.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
            dialogModel.F_ButtonType = NordaDor.ButtonType.Confirm_Cancel;
            dialogModel.centerDialogType = NordaDor.CenterDialogType.Timer;
            dialogModel.F_Content = Resources.GetString(Resource.String.PleaseSetDelay);
            dialogModel.F_FloatingMode = true;
            dialogModel.TimerDialogResultEvent += Model_TimerOnDialogResultEvent;
            DBContext.SetObjectKeeper(dialogModel);
            activity.StartActivity(intent);
        }

        void Model_TimerOnDialogResultEvent(object source, TimeEvent e)
        {
            // The int cast truncates TotalSeconds; for example, 90.7 becomes 90.
            delayOn = (int)e.GetInfo().TotalSeconds;
            // Each confirmed dialog adds another item carrying the current power and both delays.
            AddItem(channel, power, delayOn, delayOff);
        }

        void OpenTimerOffDialog()
        {
            Intent intent = new Intent(activity, typeof(DialogActivity));
            intent.PutExtra("DelayTime", delayOff);
            DialogModel dialogModel = new DialogModel();
            dialogModel.F_DialogPosition = NordaDor.DialogPosition.centerDialog;
            dialogModel.F_ButtonType = NordaDor.ButtonType.Confirm_Cancel;
            dialogModel.centerDialogType = NordaDor.CenterDialogType.Timer;
            dialogModel.F_Content = Resources.GetString(Resource.String.PleaseSetDelay);
            dialogModel.F_FloatingMode = true;
            dialogModel.TimerDialogResultEvent += Model_TimerOffDialogResultEvent;
            DBContext.SetObjectKeeper(dialogModel);
            activity.StartActivity(intent);
        }

        void Model_TimerOffDialogResultEvent(object source, TimeEvent e)
        {
            delayOff = (int)e.GetInfo().TotalSeconds;
            AddItem(channel, power, delayOn, delayOff);
        }

        /// <summary>
        /// The host must be a SenarioActivity, or the casts throw InvalidCastException.
        /// </summary>
        void AddItem(int channel, int power, int delayOn, int delayOff)
        {
            var item = new T_SceneCommands
            {
                F_DeviceUID = device.F_DeviceUID,
                F_DeviceType = device.F_DeviceType,
                F_Extra1 = channel,
                F_Extra2 = power,
                F_Extra3 = delayOn,
                F_Extra4 = delayOff,
                F_Extra10 = ((SenarioActivity)activity).GetSceneItemList().Count + 1
            };
            
            // The scene ID is copied only from a stored command with a non-zero ID; otherwise it
            // keeps its default.
            if (command != null && command.F_SceneID != 0) { item.F_SceneID = command.F_SceneID; }
             ((SenarioActivity)activity).AddSceneItem(item);
        }

        /// <summary>
        /// Runs for user drags and for progress set from code, so PartialInit also passes through
        /// here.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            power = progress;
            tvSeekbarVal.Text = progress.ToString() + " %";
            rlTimer.Visibility = ViewStates.Visible;
            // At power 0 the off delay is cleared and its button hidden, while the on timer stays
            // reachable.
            if(power == 0)
            {
                delayOff = 0;
                ibTimerOff.Visibility = ViewStates.Invisible;
                ivIcon.SetImageResource(Resource.Drawable.dimmer_off);
            }else
            {
                ibTimerOff.Visibility = ViewStates.Visible;
                // Icon bands are 1–30 low, 31–69 medium, and 70 and above high. For example, 70
                // fails both tests and shows dimmer_high.
                if (power <= 30)
                {
                    ivIcon.SetImageResource(Resource.Drawable.dimmer_low);
                }
                else if (power > 30 && power < 70 )
                {
                    ivIcon.SetImageResource(Resource.Drawable.dimmer_medium);
                }
                else
                {
                    ivIcon.SetImageResource(Resource.Drawable.dimmer_high);
                }
            }
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
            
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
            // Like the timer handlers, this passes the channel field, which may have been restored
            // in PartialInit.
            AddItem(channel, power, delayOn, delayOff);
            // The listener is told here once per drag, not on every progress change.
            listener.CheckBoxChecked(true);
        }

        public override void SetFont(View view)
        {
            // The typeface is chosen from the text present when SetFont runs; later text updates
            // do not change it.
            tvSeekbarVal.Typeface = TypefaceUtil.GetTypeFace(tvSeekbarVal.Text);
            tvMinDim.Typeface = TypefaceUtil.GetTypeFace(tvMinDim.Text);
        }

        public override int SetLayoutResource()
        {
            return Resource.Layout.content_edit_dimmer;
        }
    }
}
