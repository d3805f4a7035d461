/*
 * Edits the scene entry for one RGB plus cold/warm-white device, as a settings panel with three
 * modes: mood, custom colour and off. The radio groups, seek bars, mood wheel and timer buttons
 * all write into one shared RGBModel. The panel saves that model as JSON into a new
 * T_SceneCommands through AddItem and hands it to the hosting SenarioActivity. PartialInit runs
 * the other way: it rebuilds the controls from a saved command while the listenerTakeAction gate
 * is off, so restoring the controls does not save anything. DisplayItems decides which control
 * groups are shown or enabled for the chosen mode.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using WheelPicker;

namespace JalsaNor.Objects.Scene
{
    /// <summary>
    /// Acts as its own listener for radio-group, seek-bar, click and wheel-picker events, so every
    /// user edit is routed through the handlers below into rgbmodel.
    /// </summary>
    public class RGBCW_PowerMode : BaseDeviceScene_PowerMode ,RadioGroup.IOnCheckedChangeListener,SeekBar.IOnSeekBarChangeListener,View.IOnClickListener,WheelPicker.WheelPicker.OnItemSelectedListener
    {
        


        /// <summary>
        /// Gate for OnCheckedChanged and OnProgressChanged. PartialInit clears it while it sets
        /// controls in code and sets it again at the end. OnStopTrackingTouch, onItemSelected and
        /// the timer results do not check it.
        /// </summary>
        public bool listenerTakeAction = true;
        private bool listenCheck = true;
        public int delayOn, delayOff;


        RadioGroup rgPower,rgTransitionMode;
        RadioButton rbMood, rbCustomColor, rbOff,rbGradient,rbDirect;

        TypefaceUtil typeface;

        TextView tvColdLightVal, tvWarmLightVal;
        LinearLayout llParent,llColorPlate,llTransitionMode,llTransitionTime,llColdLight,llWarmLight,llColorPicker,llActionDelay,llMoodPicker;
        /// <summary>
        /// Working copy of the device settings. Init creates it, PartialInit replaces it with the
        /// deserialized saved copy, and AddItem serializes it whole on every change.
        /// </summary>
        RGBModel rgbmodel;

        WheelPicker.WheelPicker wpMoods;

        SeekBar seekbarColdLight,seekbarWarmLight,seekbarTransitionTime,seekbarRed,seekbarGreen,seekbarBlue;
        /// <summary>
        /// Parent container kept so DisplayItems can expand its llOpen section whenever the visible
        /// controls change.
        /// </summary>
        CustomDevice_Senario CbaseParent;
        ImageButton ibTimerOn, ibTimerOff;

        /// <summary>
        /// Keeps the parent container in its own typed field for the expand calls in DisplayItems.
        /// </summary>
        public RGBCW_PowerMode(Activity mActivity, T_Device mDevice, CustomDevice_Senario baseParent) : base(mActivity, mDevice, 0, baseParent)
        {
            CbaseParent = baseParent;

        }

        public override void Init()
        {
            base.Init();
            // A fresh model is built here, so a panel with no saved command starts from the
            // model's defaults until the user makes a choice.
            rgbmodel = new RGBModel();
            rgbmodel.typeOfSetting = RGBModel.TypeOfSetting.Mode;
            // Farsi and Arabic switch the radio buttons to right-to-left drawables; every other
            // language uses left-to-right.
            if (StorageHelper.GetLanguage() == "fa" ||StorageHelper.GetLanguage() == "ar")
                layoutDirection = LayoutDirection.Rtl;
            else
                layoutDirection = LayoutDirection.Ltr;
            HandlingRtlLtrRadioButton(layoutDirection, rbMood);
            HandlingRtlLtrRadioButton(layoutDirection, rbCustomColor);
            HandlingRtlLtrRadioButton(layoutDirection, rbOff);
            HandlingRtlLtrRadioButton(layoutDirection, rbGradient);
            HandlingRtlLtrRadioButton(layoutDirection, rbDirect);
            // The saved mood is the index into this list (FunctionStateMoodNumber), so reordering
            // or inserting entries changes which mood an already stored command selects.
            List<string> data = new List<string>{ Resources.GetString(Resource.String.font_black),
                Resources.GetString(Resource.String.font_yekan),
                Resources.GetString(Resource.String.font_koodak),
                Resources.GetString(Resource.String.font_Mehr),
                Resources.GetString(Resource.String.color_blush),
                Resources.GetString(Resource.String.color_deepPink),
                Resources.GetString(Resource.String.color_mediumBlue),
                Resources.GetString(Resource.String.color_orange),
                Resources.GetString(Resource.String.color_orangeRed),
                Resources.GetString(Resource.String.color_yellowGreen)};
            wpMoods.setData(data);
            // The wheel's typeface is looked up by the text of the first list entry.
            wpMoods.setTypeface(TypefaceUtil.GetTypeFace(data[0]));

            // Colour channels and both white levels use 0–255, matching the Color constructor and
            // the percentage maths in OnProgressChanged. Transition time uses 0–100.
            seekbarTransitionTime.Max = 100;
            seekbarColdLight.Max = 255;
            seekbarWarmLight.Max = 255;
            seekbarRed.Max = 255;
            seekbarGreen.Max = 255;
            seekbarBlue.Max = 255;

            // Every input starts disabled and at zero, with a black preview, until a mode is
            // chosen or PartialInit restores one.
            rgTransitionMode.Enabled = false;

            seekbarBlue.Enabled = false;
            seekbarBlue.Progress = 0;

            seekbarColdLight.Enabled = false;
            seekbarColdLight.Progress = 0;

            seekbarGreen.Enabled = false;
            seekbarGreen.Progress = 0;

            seekbarRed.Enabled = false;
            seekbarRed.Progress = 0;

            seekbarTransitionTime.Enabled = false;
            seekbarTransitionTime.Progress = 0;

            seekbarWarmLight.Enabled = false;
            seekbarWarmLight.Progress = 0;

            ibTimerOff.Enabled = false;
            ibTimerOn.Enabled = false;

            llColorPlate.SetBackgroundColor(Color.Black);
            // Shown as a percentage of the 0–255 range; zero progress gives "0%".
            tvColdLightVal.Text = "0%";
            tvWarmLightVal.Text = "0%";
          
        }

        public override void FindView(View view)
        {
            rgPower = view.FindViewById<RadioGroup>(Resource.Id.cb_source_mode);
            rgTransitionMode = view.FindViewById<RadioGroup>(Resource.Id.rg_transitionMode);
            rbMood = view.FindViewById<RadioButton>(Resource.Id.rb_mood);
            rbCustomColor = view.FindViewById<RadioButton>(Resource.Id.rb_customColor);
            rbOff = view.FindViewById<RadioButton>(Resource.Id.rb_off);
            rbGradient = view.FindViewById<RadioButton>(Resource.Id.rb_gradient);
            rbDirect = view.FindViewById<RadioButton>(Resource.Id.rb_direct);
            llTransitionMode = view.FindViewById<LinearLayout>(Resource.Id.ll_transitionMode);
            llTransitionTime = view.FindViewById<LinearLayout>(Resource.Id.ll_transition);
            llColdLight = view.FindViewById<LinearLayout>(Resource.Id.ll_coldLight);
            llWarmLight = view.FindViewById<LinearLayout>(Resource.Id.ll_warmLight);
            llColorPicker = view.FindViewById<LinearLayout>(Resource.Id.ll_colorPicker);
            llActionDelay = view.FindViewById<LinearLayout>(Resource.Id.ll_actionDelay);
            llMoodPicker = view.FindViewById<LinearLayout>(Resource.Id.ll_moodPicker);
            llColorPlate = view.FindViewById<LinearLayout>(Resource.Id.ll_color_plate);
            wpMoods = view.FindViewById<WheelPicker.WheelPicker>(Resource.Id.wp_moods);
            seekbarTransitionTime = view.FindViewById<SeekBar>(Resource.Id.seekbar_transition_time);
            seekbarColdLight = view.FindViewById<SeekBar>(Resource.Id.seekbar_coldLight);
            seekbarWarmLight = view.FindViewById<SeekBar>(Resource.Id.seekbar_warmLight);
            seekbarRed = view.FindViewById<SeekBar>(Resource.Id.seekbar_red);
            seekbarGreen = view.FindViewById<SeekBar>(Resource.Id.seekbar_green);
            seekbarBlue = view.FindViewById<SeekBar>(Resource.Id.seekbar_blue);
            tvColdLightVal = view.FindViewById<TextView>(Resource.Id.tv_coldLightVal);
            tvWarmLightVal = view.FindViewById<TextView>(Resource.Id.tv_warmLightVal);
            // The timer buttons and ll_parent are looked up through the inherited FindViewById
            // rather than on the passed view.
            ibTimerOn = FindViewById<ImageButton>(Resource.Id.ib_timerOn);
            ibTimerOff = FindViewById<ImageButton>(Resource.Id.ib_timerOff);

            llParent = FindViewById<LinearLayout>(Resource.Id.ll_parent);
        }

        /// <summary>
        /// Registers this object for both radio groups, all six seek bars, both timer buttons and
        /// the mood wheel. It must run after FindView has filled these fields.
        /// </summary>
        public override void Listener()
        {
            rgPower.SetOnCheckedChangeListener(this);
            rgTransitionMode.SetOnCheckedChangeListener(this);

            seekbarTransitionTime.SetOnSeekBarChangeListener(this);
            seekbarColdLight.SetOnSeekBarChangeListener(this);
            seekbarWarmLight.SetOnSeekBarChangeListener(this);
            seekbarRed.SetOnSeekBarChangeListener(this);
            seekbarGreen.SetOnSeekBarChangeListener(this);
            seekbarBlue.SetOnSeekBarChangeListener(this);

            ibTimerOn.SetOnClickListener(this);
            ibTimerOff.SetOnClickListener(this);

            wpMoods.setOnItemSelectedListener(this);
        }

        /// <summary>
        /// Handles both radio groups. Mode buttons (mood, custom colour, off) rewrite the model's
        /// mode and the panel layout. Transition buttons (direct, gradient) change only the colour
        /// change type. Every branch ends by saving through AddItem.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            if (listenerTakeAction)
            {
                // A checkedId of -1 means the group was cleared, so nothing is saved.
                if (checkedId != -1)
                {
                    RadioButton rb = (RadioButton)group.FindViewById(checkedId);
                    int id = rb.Id;

                    switch (id)
                    {
                        case Resource.Id.rb_mood:
                            // Shows only the mood wheel and stores the wheel's current position as
                            // the mood, so switching to mood saves whatever mood is already
                            // showing.
                            DisplayItems(true, false);


                            animation.ChangeRadioButtonDrawable(rbOff, false,layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbCustomColor, false, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbMood, true, layoutDirection);
                            rgbmodel.modeOfSetting = RGBModel.ModeOfSetting.FunctionState;
                            rgbmodel.FunctionStateMoodNumber = wpMoods.getSelectedItemPosition();
                            AddItem();
                            break;
                        case Resource.Id.rb_customColor:
                            // Custom colour keeps the Brightness mode of setting and copies every
                            // current slider value and the checked transition type into the model
                            // before saving.
                            DisplayItems(false, false);

                            animation.ChangeRadioButtonDrawable(rbOff, false, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbCustomColor, true, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbMood, false, layoutDirection);
                            rgbmodel.modeOfSetting = RGBModel.ModeOfSetting.Brightness;
                            rgbmodel.CurrentStatusChangeModeInterval = seekbarTransitionTime.Progress;

                            if (rbDirect.Checked)
                                rgbmodel.CurrentStatusColorChangeModeType = RGBModel.ChangeModeType.Direct;
                            if (rbGradient.Checked)
                                rgbmodel.CurrentStatusColorChangeModeType = RGBModel.ChangeModeType.Gradient;

                            rgbmodel.CurrentStatusColdLight = seekbarColdLight.Progress;
                            rgbmodel.CurrentStatusWarmLight = seekbarWarmLight.Progress;
                            rgbmodel.CurrentStatusRed = seekbarRed.Progress;
                            rgbmodel.CurrentStatusGreen = seekbarGreen.Progress;
                            rgbmodel.CurrentStatusBlue = seekbarBlue.Progress;
                            AddItem();
                            // Setting the check here happens after AddItem. If gradient was not
                            // already checked, this fires OnCheckedChanged again for rb_gradient,
                            // which stores Gradient and saves a second time.
                            rbGradient.Checked = true;
                            animation.ChangeRadioButtonDrawable( rbGradient,true);
                            break;
                        case Resource.Id.rb_off:
                            // Off is stored as Brightness with every value zeroed and Direct
                            // transition. PartialInit later recognises exactly this all-zero shape
                            // as "off".
                            DisplayItems(false, true);

                            animation.ChangeRadioButtonDrawable(rbOff, true, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbCustomColor, false, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbMood, false, layoutDirection);
                            rgbmodel.modeOfSetting = RGBModel.ModeOfSetting.Brightness;
                            // Each chained assignment zeroes the slider and the model field
                            // together. Moving the slider also fires OnProgressChanged, which
                            // refreshes the preview and the labels.
                            rgbmodel.CurrentStatusChangeModeInterval = seekbarTransitionTime.Progress = 0;
                            rgbmodel.CurrentStatusColorChangeModeType = RGBModel.ChangeModeType.Direct;
                            // Checking direct fires the rb_direct case, which saves once before
                            // the explicit AddItem below.
                            rbDirect.Checked = true;
                            rgbmodel.CurrentStatusColdLight = seekbarColdLight.Progress = 0;
                            rgbmodel.CurrentStatusWarmLight = seekbarWarmLight.Progress = 0;
                            rgbmodel.CurrentStatusRed = seekbarRed.Progress = 0;
                            rgbmodel.CurrentStatusGreen = seekbarGreen.Progress = 0;
                            rgbmodel.CurrentStatusBlue = seekbarBlue.Progress = 0;
                            rgbmodel.CurrentStatusOffTimer = 0;
                            rgbmodel.CurrentStatusOnTimer = 0;
                            // All three channels are zero at this point, so the preview is drawn
                            // black.
                            llColorPlate.SetBackgroundColor(new Color(rgbmodel.CurrentStatusRed, rgbmodel.CurrentStatusGreen, rgbmodel.CurrentStatusBlue));
                            AddItem();
                            break;
                        case Resource.Id.rb_direct:
                            rgbmodel.CurrentStatusColorChangeModeType = RGBModel.ChangeModeType.Direct;

                            animation.ChangeRadioButtonDrawable(rbGradient, false, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbDirect, true, layoutDirection);

                            AddItem();
                            break;
                        case Resource.Id.rb_gradient:
                            rgbmodel.CurrentStatusColorChangeModeType = RGBModel.ChangeModeType.Gradient;
                            animation.ChangeRadioButtonDrawable(rbGradient, true, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbDirect, false, layoutDirection);

                            AddItem();
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// Live preview only: updates the colour plate or percentage labels while a slider moves,
        /// without touching rgbmodel. The model is written in OnStopTrackingTouch.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            if (listenerTakeAction)
            {
                switch (seekBar.Id)
                {
                    case Resource.Id.seekbar_transition_time:
                        break;
                    case Resource.Id.seekbar_red:
                        // The moving bar supplies its own channel and the other two bars are read
                        // directly. For example red 255, green 128, blue 0 gives an orange
                        // preview.
                        llColorPlate.SetBackgroundColor(new Color(seekBar.Progress, seekbarGreen.Progress, seekbarBlue.Progress));
                        break;

                    case Resource.Id.seekbar_green:
                        llColorPlate.SetBackgroundColor(new Color(seekbarRed.Progress, seekBar.Progress, seekbarBlue.Progress));
                        break;

                    case Resource.Id.seekbar_blue:
                        llColorPlate.SetBackgroundColor(new Color(seekbarRed.Progress, seekbarGreen.Progress, seekBar.Progress));
                        break;

                    case Resource.Id.seekbar_coldLight:
                        // Integer division truncates: progress 128 gives 12800 / 255 = 50, and 255
                        // gives exactly 100.
                        tvColdLightVal.Text = (seekBar.Progress * 100 / 255).ToString() + "%";
                        break;

                    case Resource.Id.seekbar_warmLight:
                        tvWarmLightVal.Text = (seekBar.Progress * 100 / 255).ToString() + "%";
                        break;
                }
            }
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
        }

        /// <summary>
        /// Copies the released slider's value into the matching model field and saves. It is not
        /// gated by listenerTakeAction, since only a user touch ends tracking.
        /// </summary>
        public void OnStopTrackingTouch(SeekBar seekBar)
        {
            switch (seekBar.Id)
            {
                case Resource.Id.seekbar_red:
                    rgbmodel.CurrentStatusRed = seekBar.Progress;
                    AddItem();
                    break;

                case Resource.Id.seekbar_green:
                    rgbmodel.CurrentStatusGreen = seekBar.Progress;
                    AddItem();
                    break;

                case Resource.Id.seekbar_blue:
                    rgbmodel.CurrentStatusBlue = seekBar.Progress;
                    AddItem();
                    break;

                case Resource.Id.seekbar_coldLight:
                    rgbmodel.CurrentStatusColdLight = seekBar.Progress;
                    AddItem();
                    break;

                case Resource.Id.seekbar_warmLight:
                    rgbmodel.CurrentStatusWarmLight = seekBar.Progress;
                    AddItem();
                    break;

                case Resource.Id.seekbar_transition_time:
                    rgbmodel.CurrentStatusChangeModeInterval = seekBar.Progress;
                    AddItem();
                    break;
            }
        }

        /// <summary>
        /// Restores the panel from a saved command. Only commands whose F_DeviceType is 16 are
        /// read. Their F_Extra11 JSON replaces rgbmodel, and the mode of setting chooses the
        /// layout.
        /// </summary>
        public override void PartialInit(T_SceneCommands sceneCommand)
        {
            // Cleared first so the Checked and Progress assignments below do not reach the
            // handlers and cause extra saves.
            listenerTakeAction = false;
            if (sceneCommand != null && sceneCommand.F_DeviceType == 16)
            {
                var rgbModel = sceneCommand.F_Extra11;
                rgbmodel = JsonConvert.DeserializeObject<RGBModel>(rgbModel);
                switch (rgbmodel.modeOfSetting)
                {
                    case RGBModel.ModeOfSetting.Brightness:
                        listener.CheckBoxChecked(true);
                        // A Brightness model with every colour, white, timer and interval value at
                        // zero and Direct transition is exactly what the rb_off branch saves, so
                        // it is shown as off. Any non-zero value, for example red 10, restores
                        // custom colour instead.
                        if (rgbmodel.CurrentStatusRed == 0 && rgbmodel.CurrentStatusBlue == 0
                            && rgbmodel.CurrentStatusGreen == 0
                            && rgbmodel.CurrentStatusColdLight == 0 && rgbmodel.CurrentStatusWarmLight == 0
                            && rgbmodel.CurrentStatusOffTimer == 0 && rgbmodel.CurrentStatusOnTimer == 0
                            && rgbmodel.CurrentStatusChangeModeInterval == 0
                            && rgbmodel.CurrentStatusColorChangeModeType == RGBModel.ChangeModeType.Direct)
                        {
                            DisplayItems(false, true);
                            rbOff.Checked = true;

                            seekbarTransitionTime.Progress = 0;
                            rbDirect.Checked = true;
                            seekbarColdLight.Progress = 0;
                            seekbarWarmLight.Progress = 0;
                            seekbarRed.Progress = 0;
                            seekbarBlue.Progress = 0;
                            seekbarGreen.Progress = 0;
                            llColorPlate.SetBackgroundColor(new Color(0, 0, 0));

                            animation.ChangeRadioButtonDrawable(rbOff, true, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbCustomColor, false, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbMood, false, layoutDirection);

                            animation.ChangeRadioButtonDrawable(rbDirect, true, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbGradient, false, layoutDirection);

                            tvColdLightVal.Text = (seekbarColdLight.Progress * 100 / 255).ToString() + "%";
                            tvWarmLightVal.Text = (seekbarWarmLight.Progress * 100 / 255).ToString() + "%";
                        }
                        else
                        {
                            // This call paints the preview black and enables the inputs. The real
                            // colour is applied further down, so it must stay after this call.
                            DisplayItems(false, false);
                            rbCustomColor.Checked = true;
                            seekbarTransitionTime.Progress = rgbmodel.CurrentStatusChangeModeInterval;
                            if (rgbmodel.CurrentStatusColorChangeModeType == RGBModel.ChangeModeType.Gradient)
                            {
                                rbGradient.Checked = true;

                            }
                            else
                            {
                                rbDirect.Checked = true;

                            }

                            seekbarColdLight.Progress = rgbmodel.CurrentStatusColdLight;
                            seekbarWarmLight.Progress = rgbmodel.CurrentStatusWarmLight;
                            seekbarRed.Progress = rgbmodel.CurrentStatusRed;
                            seekbarBlue.Progress = rgbmodel.CurrentStatusBlue;
                            seekbarGreen.Progress = rgbmodel.CurrentStatusGreen;
                            llColorPlate.SetBackgroundColor(new Color(rgbmodel.CurrentStatusRed, rgbmodel.CurrentStatusGreen, rgbmodel.CurrentStatusBlue));

                            animation.ChangeRadioButtonDrawable(rbOff, false, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbCustomColor, true, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbMood, false, layoutDirection);

                            // The transition drawables follow whichever button the saved change
                            // type checked above.
                            animation.ChangeRadioButtonDrawable(rbDirect, rbDirect.Checked, layoutDirection);
                            animation.ChangeRadioButtonDrawable(rbGradient, rbGradient.Checked, layoutDirection);

                            tvColdLightVal.Text = (seekbarColdLight.Progress * 100 / 255).ToString() + "%";
                            tvWarmLightVal.Text = (seekbarWarmLight.Progress * 100 / 255).ToString() + "%";

                        }

                        break;

                    // Mood mode. DisplayItems(true, true) hides and zeroes the colour inputs, and
                    // the saved mood index is applied to the wheel afterwards.
                    case RGBModel.ModeOfSetting.FunctionState:
                        listener.CheckBoxChecked(true);
                        rbMood.Checked = true;
                        DisplayItems(true, true);
                        // Waits 500 ms on a background thread, then scrolls the wheel on the UI
                        // thread, because wheel views may only be touched from that thread. By
                        // then listenerTakeAction has already been set back to true.
                        new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                        {
                            System.Threading.Thread.Sleep(500);
                            activity.RunOnUiThread(() =>
                            {
                                wpMoods.setSelectedItemPosition(rgbmodel.FunctionStateMoodNumber, true);
                            });
                        })).Start();

                        animation.ChangeRadioButtonDrawable(rbOff, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbCustomColor, false, layoutDirection);
                        animation.ChangeRadioButtonDrawable(rbMood, true, layoutDirection);

                        break;
                }
            }

            // Re-enabled on every path, including when the command is null or of another device
            // type.
            listenerTakeAction = true;
        }

        /// <summary>
        /// Applies the app's font helper to the whole inflated view.
        /// </summary>
        public override void SetFont(View view)
        {
            typeface = new TypefaceUtil(activity);
            typeface.setFontTest(true, view);
        }
        /// <summary>
        /// Layout inflated for this panel; FindView expects the ids it declares.
        /// </summary>
        public override int SetLayoutResource()
        {
            return Resource.Layout.layout_rgb_cw_powermode;
        }

        public override void HandlingRtlLtrRadioButton(LayoutDirection direction, RadioButton rb)
        {
            // Passes the layoutDirection field to the base rather than the direction argument.
            base.HandlingRtlLtrRadioButton(layoutDirection, rb);
        }

        /// <summary>
        /// Timer buttons open the matching delay dialog; other ids are ignored.
        /// </summary>
        public void OnClick(View v)
        {
            int id = v.Id;
            switch (id)
            {
                case Resource.Id.ib_timerOff:
                    OpenTimerOffDialog();
                    break;
                case Resource.Id.ib_timerOn:
                    OpenTimerDialog();
                    break;
            }
        }

        /// <summary>
        /// With mood set, only the mood picker is shown; otherwise every colour, white, transition
        /// and delay group is shown. With disable set, every input is disabled and zeroed; without
        /// it, they are enabled but keep their current values. Both paths end with a black preview,
        /// which callers overwrite afterwards if they need a real colour.
        /// </summary>
        public void DisplayItems(bool mood, bool disable)
        {
            if (mood)
            {
                llActionDelay.Visibility = ViewStates.Gone;
                llColdLight.Visibility = ViewStates.Gone;
                llColorPicker.Visibility = ViewStates.Gone;


                llMoodPicker.Visibility = ViewStates.Visible;
                llTransitionMode.Visibility = ViewStates.Gone;
                llTransitionTime.Visibility = ViewStates.Gone;

                llWarmLight.Visibility = ViewStates.Gone;
                // Called in both branches so the parent re-expands to fit the new set of visible
                // rows.
                CbaseParent.expand(CbaseParent.llOpen);
            }
            else
            {
                llActionDelay.Visibility = ViewStates.Visible;
                llColdLight.Visibility = ViewStates.Visible;
                llColorPicker.Visibility = ViewStates.Visible;

                llMoodPicker.Visibility = ViewStates.Gone;
                llTransitionMode.Visibility = ViewStates.Visible;
                llTransitionTime.Visibility = ViewStates.Visible;
                llWarmLight.Visibility = ViewStates.Visible;
                CbaseParent.expand(CbaseParent.llOpen);

            }

            if (disable)
            {

                rbDirect.Enabled = false;
                rbGradient.Enabled = false;

                seekbarBlue.Enabled = false;
                // Setting Progress here fires OnProgressChanged, which updates the preview and the
                // labels, unless listenerTakeAction is off.
                seekbarBlue.Progress = 0;

                seekbarColdLight.Enabled = false;
                seekbarColdLight.Progress = 0;

                seekbarGreen.Enabled = false;
                seekbarGreen.Progress = 0;

                seekbarRed.Enabled = false;
                seekbarRed.Progress = 0;

                seekbarTransitionTime.Enabled = false;
                seekbarTransitionTime.Progress = 0;

                seekbarWarmLight.Enabled = false;
                seekbarWarmLight.Progress = 0;

                ibTimerOff.Enabled = false;
                ibTimerOn.Enabled = false;

                llColorPlate.SetBackgroundColor(Color.Black);
            }
            else
            {
                rbDirect.Enabled = true;
                rbGradient.Enabled = true;
                rgTransitionMode.Enabled = true;


                seekbarBlue.Enabled = true;

                seekbarColdLight.Enabled = true;

                seekbarGreen.Enabled = true;

                seekbarRed.Enabled = true;

                seekbarTransitionTime.Enabled = true;

                seekbarWarmLight.Enabled = true;

                ibTimerOff.Enabled = true;
                ibTimerOn.Enabled = true;

                llColorPlate.SetBackgroundColor(Color.Black);

                rgTransitionMode.Enabled = true;
            }
        }

        /// <summary>
        /// Saves the current rgbmodel as a new scene command through the hosting activity. The
        /// activity must be a SenarioActivity, or the casts throw InvalidCastException.
        /// </summary>
        private void AddItem()
        {
            rgbmodel.typeOfSetting = RGBModel.TypeOfSetting.Mode;
            T_SceneCommands cmd = new T_SceneCommands();
            cmd.F_DeviceUID = device.F_DeviceUID;
            cmd.F_DeviceType = device.F_DeviceType;
            rgbmodel.deviceID = device.F_DeviceUID;
            cmd.F_Extra1 = 0;
            // Numbers the command one past the activity's current list length, so with 3 items
            // already listed this command gets 4.
            cmd.F_Extra10 = ((JalsaNor.Controller.SenarioActivity)activity).GetSceneItemList().Count + 1;
            // The whole model is stored as JSON in F_Extra11, the same field PartialInit reads
            // back.
            cmd.F_Extra11 = JsonConvert.SerializeObject(rgbmodel);

            // The scene id is copied only from an existing command with a non-zero id; otherwise
            // the new command keeps the default value.
            if (command != null)
                if (command.F_SceneID != 0)
                    cmd.F_SceneID = command.F_SceneID;

            ((SenarioActivity)activity).AddSceneItem(cmd);
            // Marks this device as included in the scene after every save.
            listener.CheckBoxChecked(true);
        }

        /// <summary>
        /// Stores the wheel position as the mood index and saves. It is not gated by
        /// listenerTakeAction.
        /// </summary>
        public void onItemSelected(WheelPicker.WheelPicker picker, Object data, int position)
        {
            rgbmodel.FunctionStateMoodNumber = position;
            AddItem();
        }

        /// <summary>
        /// Opens the shared dialog activity as a timer prompt, seeded with the current off delay in
        /// seconds. The DialogModel carrying the result event is handed over through
        /// DBContext.SetObjectKeeper rather than the intent.
        /// </summary>
        private void OpenTimerOffDialog()
        {
            Intent intent = new Intent(activity, typeof(DialogActivity));
            intent.PutExtra("DelayTime", rgbmodel.CurrentStatusOffTimer);
            DialogModel dm = new DialogModel
            {
                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                F_ButtonType = NordaDor.ButtonType.Confirm_Cancel,
                centerDialogType = NordaDor.CenterDialogType.Timer,
                F_Content = Resources.GetString(Resource.String.PleaseInsertTheNeedTime),
                F_FloatingMode = true
            };
            // The handler is attached before the model is stored and the activity is started, so
            // the dialog's result reaches Model_TimerOffDialogResultEvent.
            dm.TimerDialogResultEvent += Model_TimerOffDialogResultEvent;
            DBContext.SetObjectKeeper(dm);
            activity.StartActivity(intent);
        }

        /// <summary>
        /// Stores the chosen off delay as whole seconds, truncating any fraction (90.7 becomes 90),
        /// and saves.
        /// </summary>
        private void Model_TimerOffDialogResultEvent(object source, TimeEvent e)
        {
            rgbmodel.CurrentStatusOffTimer = (int)e.GetInfo().TotalSeconds;
            AddItem();

        }


        /// <summary>
        /// Same flow as OpenTimerOffDialog, but seeded with and writing back the on delay.
        /// </summary>
        private void OpenTimerDialog()
        {

            Intent intent = new Intent(activity, typeof(DialogActivity));
            intent.PutExtra("DelayTime", rgbmodel.CurrentStatusOnTimer);
            DialogModel dm = new DialogModel
            {
                F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                F_ButtonType = NordaDor.ButtonType.Confirm_Cancel,
                centerDialogType = NordaDor.CenterDialogType.Timer,
                F_Content = Resources.GetString(Resource.String.PleaseInsertTheNeedTime),
                F_FloatingMode = true
            };
            dm.TimerDialogResultEvent += Model_TimerDialogResultEvent;
            DBContext.SetObjectKeeper(dm);
            activity.StartActivity(intent);
        }

        /// <summary>
        /// Stores the chosen on delay as whole seconds, truncating any fraction, and saves.
        /// </summary>
        private void Model_TimerDialogResultEvent(object source, TimeEvent e)
        {
            rgbmodel.CurrentStatusOnTimer = (int)e.GetInfo().TotalSeconds;
            AddItem();

        }
    }
}
