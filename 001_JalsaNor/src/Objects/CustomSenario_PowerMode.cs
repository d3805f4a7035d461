/*
 * One channel row of the scene editor. The user turns a device channel on or off and can set on
 * and off delays through a timer dialog. Every change builds a T_SceneCommands (channel in
 * F_Extra1, power 0 or 100 in F_Extra2, on and off delay seconds in F_Extra3 and F_Extra4, order
 * in F_Extra10) and passes it to the hosting activity, which must be a SenarioActivity, through
 * AddSceneItem. Checking a state also reports through IOnCheckBoxCheck. A saved command is loaded
 * by calling PartialInit after construction.
 */
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using MelsaLix;
using MelsaLix.Models.DbModel;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace JalsaNor.Objects
{
    //This is the Customized SenarioPowerModule, It can use is switch power pannel
    public class CustomSenario_PowerMode : LinearLayout, RadioGroup.IOnCheckedChangeListener, View.IOnClickListener
    {
        //This interface is used to control the senario page complete button.
        //When the senario page open, the complete button should be disable.
        //When one command be set, the complete button should be enable.
        //This callback will tell the senario page to enable the complete button when one command be set
        public interface IOnCheckBoxCheck
        {
            /// <summary>
            /// The shown code only ever passes true, and does so whenever a radio button becomes
            /// checked.
            /// </summary>
            void CheckBoxChecked(bool check);
        }

        Activity activity;
        TextView tvSwitch;
        RadioGroup radioGroup;
        RadioButton rbOn;
        RadioButton rbOff;
        ImageButton ibTimerOn, ibTimerOff;
        RelativeLayout rlTimer;

        /// <summary>
        /// Set by PartialInit. A non-zero F_SceneID on it is copied into every new item, so edits
        /// stay tied to the saved scene.
        /// </summary>
        public T_SceneCommands command;
        T_Device device;
        AnimationClass animation;

        /// <summary>
        /// Only the first constructor sets this; the XML constructors leave it null.
        /// </summary>
        CustomSenario_PowerMode.IOnCheckBoxCheck IonCheckBox;

        /// <summary>
        /// channel picks the device label (1 to 3), power is 0 or 100, and delays are whole
        /// seconds. Until a state is picked, power keeps the default 0.
        /// </summary>
        public int channel, power, delayOn, delayOff;
        //This is constructor of this module, the power and delay info in this setup is same to T_SceneCommmands
        public CustomSenario_PowerMode(Activity mActivity, T_Device mDevice, CustomSenario_PowerMode.IOnCheckBoxCheck checkboxCallback, int mChannel) : base(mActivity)
        {
            activity = mActivity;
            IonCheckBox = checkboxCallback;
            device = mDevice;
            // channel must be assigned before Init, because SetSwitchName reads it there.
            channel = mChannel;
            Init();
        }

        public CustomSenario_PowerMode(Activity mActivity, IAttributeSet attrs) : base(mActivity, attrs)
        {
            activity = mActivity;
            Init();
        }

        public CustomSenario_PowerMode(Activity mActivity, IAttributeSet attrs, int defStyleAttr) : base(mActivity, attrs, defStyleAttr)
        {
            activity = mActivity;
            Init();
        }
        //Here is the partical initlization, if this power module has a created sceneCommand, use this function to
        // initlize its info
        public void PartialInit(T_SceneCommands sceneCommand)
        {
            // Setting Checked below goes through the radio group listener registered in Init. So
            // OnCheckedChanged also runs: it calls the callback and AddItem with the loaded
            // channel and delays.
            command = sceneCommand;
            channel = command.F_Extra1;
            power = command.F_Extra2;
            delayOn = command.F_Extra3;
            delayOff = command.F_Extra4;
            // Only 0 means off. Any other value, for example 50, checks On, and the listener then
            // stores power as 100.
            if (command.F_Extra2 == 0)
            {
                rbOff.Checked = true;
                animation.ChangeRadioButtonDrawable(rbOff, true);
            }
            else
            {
                rbOn.Checked = true;
                animation.ChangeRadioButtonDrawable(rbOn, true);
            }
        }
        //Here is complete initlization
        private void Init()
        {
            View view = LayoutInflater.From(activity).Inflate(Resource.Layout.CustomSenario_PowerMode, this);
            animation = new AnimationClass();
            FindViewById(view);
            Listener();
            if (command != null)
            {
                channel = command.F_Extra1;
                power = command.F_Extra2;
                delayOn = command.F_Extra3;
                delayOff = command.F_Extra4;
                if (command.F_Extra2 == 0)
                {
                    rbOff.Checked = true;
                    animation.ChangeRadioButtonDrawable(rbOff, true);
                }
                else
                {
                    rbOn.Checked = true;
                    animation.ChangeRadioButtonDrawable(rbOn, true);
                }
                ((SenarioActivity)activity).AddSceneItem(command);
            }

            SetSwitchName();
            SetFont();
        }
        //Set the switch name with device setting
        private void SetSwitchName()
        {
            // Channels 1 to 3 read the matching device name fields. Any other channel leaves the
            // label blank.
            switch (channel)
            {
                case 1:
                    // If no custom name is stored, the default channel name is set as a hint, not
                    // as text.
                    if (!string.IsNullOrEmpty(device.F_Extra1) && device.F_Extra1 != null)
                        tvSwitch.Text = device.F_Extra1;
                    else
                        tvSwitch.Hint = Resources.GetString(Resource.String.firstChannel);
                    break;
                case 2:
                    if (!string.IsNullOrEmpty(device.F_Extra2) && device.F_Extra2 != null)
                        tvSwitch.Text = device.F_Extra2;
                    else
                        tvSwitch.Hint = Resources.GetString(Resource.String.secondChannel);
                    break;
                case 3:
                    if (!string.IsNullOrEmpty(device.F_Extra3) && device.F_Extra3 != null)
                        tvSwitch.Text = device.F_Extra3;
                    else
                        tvSwitch.Hint = Resources.GetString(Resource.String.thirdChannel);
                    break;
                default:
                    break;
            }
        }
        //Add listener
        private void Listener()
        {
            radioGroup.SetOnCheckedChangeListener(this);
            ibTimerOn.SetOnClickListener(this);
            ibTimerOff.SetOnClickListener(this);
        }
        //Set the fonts
        private void SetFont()
        {
            tvSwitch.Typeface = TypefaceUtil.GetTypeFace(tvSwitch.Text);
            rbOff.Typeface = TypefaceUtil.GetTypeFace(rbOff.Text);
            rbOn.Typeface = TypefaceUtil.GetTypeFace(rbOn.Text);
        }
        //Here is the findView
        private void FindViewById(View view)
        {
            tvSwitch = FindViewById<TextView>(Resource.Id.customSenarioPowerMode_tvName);
            radioGroup = FindViewById<RadioGroup>(Resource.Id.customSenarioPowerMode_rg);
            rbOff = FindViewById<RadioButton>(Resource.Id.customSenarioPowerMode_rbOff);
            rbOn = FindViewById<RadioButton>(Resource.Id.customSenarioPowerMode_rbOn);
            ibTimerOn = FindViewById<ImageButton>(Resource.Id.customSenarioPowerMode_ibTimerOn);
            ibTimerOff = FindViewById<ImageButton>(Resource.Id.customSenarioPowerMode_ibTimerOff);
            rlTimer = FindViewById<RelativeLayout>(Resource.Id.customSenarioPowerMode_rlTimer);
        }
        //Change can turn off when the Power_off or Power_on icon be selected, even the user did not set up any delay time
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            // After the group is cleared, checkedId is -1, so no view is found and nothing
            // happens.
            RadioButton rb = (RadioButton)group.FindViewById(checkedId);
            if (rb != null)
            {
                if (rb.Checked)
                {
                    IonCheckBox.CheckBoxChecked(true);
                }
                switch (rb.Id)
                {
                    case Resource.Id.customSenarioPowerMode_rbOff:
                        if (rbOff.Checked)
                        {
                            animation.ChangeRadioButtonDrawable(rbOff, true);
                            animation.ChangeRadioButtonDrawable(rbOn, false);
                            // Both states reveal the timer area. Off hides only the off-delay
                            // button, while On shows both delay buttons.
                            rlTimer.Visibility = ViewStates.Visible;
                            ibTimerOff.Visibility = ViewStates.Invisible;
                            power = 0;
                            // Each state change adds a new command built from the current delays.
                            AddItem(channel, power, delayOn, delayOff);
                        }
                        break;
                    case Resource.Id.customSenarioPowerMode_rbOn:
                        if (rbOn.Checked)
                        {
                            animation.ChangeRadioButtonDrawable(rbOn, true);
                            animation.ChangeRadioButtonDrawable(rbOff, false);
                            rlTimer.Visibility = ViewStates.Visible;
                            ibTimerOff.Visibility = ViewStates.Visible;
                            power = 100;
                            AddItem(channel, power, delayOn, delayOff);
                        }
                        break;
                    default:
                        break;
                }
            }

        }
        //This function will initlize a T_SenarioCommand
        private void AddItem(int channel, int power, int delayOn, int delayOff)
        {
            // A new command is built on every call. F_Extra10 is one more than the activity's
            // current list size, for example 2 items give 3.
            T_SceneCommands item = new T_SceneCommands
            {
                F_DeviceUID = device.F_DeviceUID,
                F_DeviceType = device.F_DeviceType,
                F_Extra1 = channel,
                F_Extra2 = power,
                F_Extra3 = delayOn,
                F_Extra4 = delayOff,
                F_Extra10 = ((SenarioActivity)activity).GetSceneItemList().Count + 1
            };
            // A scene id of 0 is not copied, so the item keeps its own default.
            if (command != null && command.F_SceneID != 0)
            {
                item.F_SceneID = command.F_SceneID;
            }
            ((SenarioActivity)activity).AddSceneItem(item);
        }
        //Here is the click listener, it used to open the timer dialog to let user set the delay time
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.customSenarioPowerMode_ibTimerOff:
                    OpenTimerOffDialog();
                    break;
                case Resource.Id.customSenarioPowerMode_ibTimerOn:
                    OpenTimerDialog();
                    break;
                default:
                    break;
            }
        }
        private void OpenTimerOffDialog()
        {
            Intent mIntent = new Intent(activity, typeof(DialogActivity));
            // The current delay is sent along so the dialog can start from it.
            mIntent.PutExtra("DelayTime", delayOff);
            DialogModel model = new DialogModel
            {
                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                F_ButtonType = NordaDor.ButtonType.Confirm_Cancel,
                centerDialogType = NordaDor.CenterDialogType.Timer,
                F_Content = Resources.GetString(Resource.String.timer),
                F_FloatingMode = true
            };
            // The model, carrying the result handler, is passed through DBContext's object keeper;
            // only the delay travels in the intent.
            model.TimerDialogResultEvent += Model_TimerOffDialogResultEvent;
            DBContext.SetObjectKeeper(model);
            activity.StartActivity(mIntent);
        }

        private void Model_TimerOffDialogResultEvent(object source, TimeEvent e)
        {
            // TotalSeconds is truncated, so 90.7 s becomes 90. The command is rebuilt with the
            // current power, which is 0 if no state was picked yet.
            delayOff = (int)e.GetInfo().TotalSeconds;
            AddItem(channel, power, delayOn, delayOff);
        }

        private void OpenTimerDialog()
        {
            Intent mIntent = new Intent(activity, typeof(DialogActivity));
            mIntent.PutExtra("DelayTime", delayOn);
            DialogModel model = new DialogModel
            {
                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                F_ButtonType = NordaDor.ButtonType.Confirm_Cancel,
                centerDialogType = NordaDor.CenterDialogType.Timer,
                F_Content = Resources.GetString(Resource.String.timer),
                F_FloatingMode = true
            };
            model.TimerDialogResultEvent += Model_TimerDialogResultEvent;
            DBContext.SetObjectKeeper(model);
            activity.StartActivity(mIntent);
        }

        private void Model_TimerDialogResultEvent(object source, TimeEvent e)
        {
            // This mirrors the off-delay handler but updates the on-delay, keeping the off-delay
            // and power as they are.
            delayOn = (int)e.GetInfo().TotalSeconds;
            AddItem(channel, power, delayOn, delayOff);
        }
    }
}
