/*
 * Scene-editor row for a curtain: the user picks open, stop or close from a radio group or, in
 * percent mode, drags a seek bar, and each committed choice becomes a T_SceneCommands item
 * appended to the host SenarioActivity's list. The fields mode and modeValue hold the current
 * choice. AddItem writes them into F_Extra2 and F_Extra3, and PartialInit reads them back from the
 * same fields when a stored command is shown. The toggle on llPercent only swaps which input is
 * visible; radio checks and the end of a seek bar drag are what add items.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;
using System.Diagnostics;
using Activity = Android.App.Activity;
using MelsaLix;
using MelsaLix.Models.DbModel;
using Java.Lang;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using Android.Content.Res;
using JalsaNor.Objects.Base;
using static JalsaNor.Objects.Base.BaseDeviceScene_PowerMode;
using static Android.Widget.RadioGroup;
using static Android.Widget.SeekBar;

namespace JalsaNor.Objects.Scene
{
    public class Curtain_PowerMode : BaseDeviceScene_PowerMode, View.IOnClickListener, IOnCheckedChangeListener, IOnSeekBarChangeListener
    {
        /// <summary>
        /// Clickable box that toggles between the radio-group input and the percent input; Init
        /// hides it for plain curtain devices.
        /// </summary>
        LinearLayout llPercent;
        RadioGroup rg;
        RadioButton rbOpen, rbStop, rbClose;
        RelativeLayout rlPercentContainer;
        SeekBar seekBar;
        TextView tvSeekbarVal;

        ImageView ivCurtainState, ivPercent;

        TypefaceUtil typeface;
        /// <summary>
        /// Tint for ivPercent: orange while the view is selected and grey otherwise, so changing
        /// Selected is what recolours the percent icon.
        /// </summary>
        ColorStateList stateList;

        /// <summary>
        /// mode is a CurtainMode value; modeValue is either a CurtainOnOff value or the seek bar
        /// progress. Both go into F_Extra2 and F_Extra3 of new items.
        /// </summary>
        int mode, modeValue;

        public Curtain_PowerMode(Activity mActivity, T_Device mDevice, int mChannel, IOnCheckBoxCheck listener) : base(mActivity, mDevice, mChannel, listener)
        {
        }

        public override void Init()
        {
            // Base initialisation runs first, and the view fields used below must already be
            // assigned by then, or these accesses throw.
            base.Init();
            // A plain curtain type gets no percent input: the toggle stays in the layout but is
            // invisible, and the percent container takes no space.
            if(device.F_DeviceType == (int)NordaDor.DeviceType.Curtain)
            {
                llPercent.Visibility = ViewStates.Invisible;
                rlPercentContainer.Visibility = ViewStates.Gone;
            }

            stateList = new ColorStateList(new int[][]
            {
                    new int[] {Android.Resource.Attribute.StateSelected},
                    new int[] {-Android.Resource.Attribute.StateSelected}
            },
            new int[]
            {
                    Color.ParseColor("#ff5722"),
                    Color.ParseColor("#cccccc")
            });

            ivPercent.ImageTintList = stateList;

            // For Persian or Arabic the arrow goes in the right-hand drawable slot (third
            // argument); otherwise it goes in the left slot, matching text direction.
            if(StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
            {
                rbOpen.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_arrow_up, 0);
                rbStop.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_arrow_up, 0);
                rbClose.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_arrow_up, 0);
            }else
            {
                rbOpen.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_arrow_up, 0, 0, 0);
                rbStop.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_arrow_up, 0, 0, 0);
                rbClose.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_arrow_up, 0, 0, 0);
            }
        }

        public override void FindView(View view)
        {
            llPercent = view.FindViewById<LinearLayout>(Resource.Id.lXeditBox2);
            rg = view.FindViewById<RadioGroup>(Resource.Id.xedit_radio);
            rbOpen = view.FindViewById<RadioButton>(Resource.Id.xedit_open);
            rbStop = view.FindViewById<RadioButton>(Resource.Id.xedit_stop);
            rbClose = view.FindViewById<RadioButton>(Resource.Id.xedit_close);
            rlPercentContainer = view.FindViewById<RelativeLayout>(Resource.Id.rlPercentContainer);
            seekBar = view.FindViewById<SeekBar>(Resource.Id.curtaind_seekbar);
            tvSeekbarVal = view.FindViewById<TextView>(Resource.Id.curtaind_progress);
            ivCurtainState = view.FindViewById<ImageView>(Resource.Id.imageView_curtaind);
            ivPercent = view.FindViewById<ImageView>(Resource.Id.imgprecent);
        }

        public override void Listener()
        {
            llPercent.SetOnClickListener(this);
            rg.SetOnCheckedChangeListener(this);
            seekBar.SetOnSeekBarChangeListener(this);
        }

        public override void SetFont(View view)
        {
            typeface = new TypefaceUtil(activity);
            typeface.setFontTest(true, view);
        }

        /// <summary>
        /// Restores a stored command into the view: F_Extra2 picks the mode and F_Extra3 the value.
        /// The command is kept so that AddItem can reuse its scene ID.
        /// </summary>
        public override void PartialInit(T_SceneCommands sceneCommand)
        {
            command = sceneCommand;
            mode = command.F_Extra2;
            modeValue = command.F_Extra3;

            if(mode == (int)CurtainMode.OnOff)
            {
                rlPercentContainer.Visibility = ViewStates.Gone;
                rg.Visibility = ViewStates.Visible;
                // Checking a button here also fires OnCheckedChanged if the group listener is
                // already registered, and that handler adds a scene item.
                if(modeValue == (int)CurtainOnOff.Open)
                {
                    rbOpen.Checked = true;
                }else if(modeValue == (int)CurtainOnOff.Stop)
                {
                    rbStop.Checked = true;
                }else if(modeValue == (int)CurtainOnOff.Close)
                {
                    rbClose.Checked = true;
                }
            }else if(mode == (int)CurtainMode.Precent)
            {
                rlPercentContainer.Visibility = ViewStates.Visible;
                rg.Visibility = ViewStates.Gone;
                // Selecting the icon tints it orange through stateList, matching what the toggle
                // shows in percent mode.
                ivPercent.Selected = true;
                rlPercentContainer.PerformClick();
                // Setting progress runs OnProgressChanged when the value changes, which updates
                // the label and picture. No item is added here, because only OnStopTrackingTouch
                // does that for percent mode.
                seekBar.Progress = modeValue;
            }
        }

        public override int SetLayoutResource()
        {
            return Resource.Layout.content_edit_curtain;
        }

        /// <summary>
        /// Redraws the three buttons with only the chosen one active, leaves percent mode, and
        /// records OnOff with the matching CurtainOnOff value. It then adds a scene item and tells
        /// the listener.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            // -1 means the group was cleared, and nothing is recorded then.
            if(checkedId != -1)
            {
                RadioButton radiobtn = (RadioButton)group.FindViewById(checkedId);
                if(radiobtn != null)
                {
                    switch(radiobtn.Id)
                    {
                        case Resource.Id.xedit_open:
                            if(StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
                            {
                                animation.ChangeRadioButtonDrawable(rbOpen, true, LayoutDirection.Rtl);
                                animation.ChangeRadioButtonDrawable(rbStop, false, LayoutDirection.Rtl);
                                animation.ChangeRadioButtonDrawable(rbClose, false, LayoutDirection.Rtl);
                            }else
                            {
                                animation.ChangeRadioButtonDrawable(rbOpen, true, LayoutDirection.Ltr);
                                animation.ChangeRadioButtonDrawable(rbStop, false, LayoutDirection.Ltr);
                                animation.ChangeRadioButtonDrawable(rbClose, false, LayoutDirection.Ltr);
                            }
                            ivPercent.Selected = false;
                            // Resetting the bar to 0 fires OnProgressChanged, so the picture
                            // returns to the closed curtain and the label shows 0 %.
                            seekBar.Progress = 0;
                            mode = (int)CurtainMode.OnOff;
                            modeValue = (int)CurtainOnOff.Open;
                            break;
                        case Resource.Id.xedit_stop:
                            if(StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
                            {
                                animation.ChangeRadioButtonDrawable(rbOpen, false, LayoutDirection.Rtl);
                                animation.ChangeRadioButtonDrawable(rbStop, true, LayoutDirection.Rtl);
                                animation.ChangeRadioButtonDrawable(rbClose, false, LayoutDirection.Rtl);
                            }else
                            {
                                animation.ChangeRadioButtonDrawable(rbOpen, false, LayoutDirection.Ltr);
                                animation.ChangeRadioButtonDrawable(rbStop, true, LayoutDirection.Ltr);
                                animation.ChangeRadioButtonDrawable(rbClose, false, LayoutDirection.Ltr);
                            }
                            ivPercent.Selected = false;
                            seekBar.Progress = 0;
                            mode = (int)CurtainMode.OnOff;
                            modeValue = (int)CurtainOnOff.Stop;
                            break;
                        case Resource.Id.xedit_close:
                            if(StorageHelper.GetLanguage() == "fa" || StorageHelper.GetLanguage() == "ar")
                            {
                                animation.ChangeRadioButtonDrawable(rbOpen, false, LayoutDirection.Rtl);
                                animation.ChangeRadioButtonDrawable(rbStop, false, LayoutDirection.Rtl);
                                animation.ChangeRadioButtonDrawable(rbClose, true, LayoutDirection.Rtl);
                            }else
                            {
                                animation.ChangeRadioButtonDrawable(rbOpen, false, LayoutDirection.Ltr);
                                animation.ChangeRadioButtonDrawable(rbStop, false, LayoutDirection.Ltr);
                                animation.ChangeRadioButtonDrawable(rbClose, true, LayoutDirection.Ltr);
                            }
                            ivPercent.Selected = false;
                            seekBar.Progress = 0;
                            mode = (int)CurtainMode.OnOff;
                            modeValue = (int)CurtainOnOff.Close;
                            break;
                    }

                    // If the checked id matches none of the cases, the previous mode and modeValue
                    // are added again.
                    AddItem(mode, modeValue);
                    listener.CheckBoxChecked(true);
                }
            }
        }

        /// <summary>
        /// Builds a command from the device and the given mode and value, and passes it to the host
        /// activity. The activity must be a SenarioActivity, or the casts throw
        /// InvalidCastException.
        /// </summary>
        void AddItem(int mode, int modeVal)
        {
            T_SceneCommands t_SceneCommands = new T_SceneCommands();
            t_SceneCommands.F_DeviceUID = device.F_DeviceUID;
            t_SceneCommands.F_DeviceType = device.F_DeviceType;
            t_SceneCommands.F_Extra1 = System.Convert.ToInt32(device.F_Extra1);
            t_SceneCommands.F_Extra2 = mode;
            t_SceneCommands.F_Extra3 = modeVal;
            // F_Extra10 is the current list size plus one; for example, with 3 items already
            // listed it becomes 4.
            t_SceneCommands.F_Extra10 = ((SenarioActivity)activity).GetSceneItemList().Count + 1;
            // The scene ID is copied only when editing a stored command with a non-zero ID;
            // otherwise F_SceneID keeps its default.
            if(command != null && command.F_SceneID != 0)
            {
                t_SceneCommands.F_SceneID = command.F_SceneID;
            }
            ((SenarioActivity)activity).AddSceneItem(t_SceneCommands);
        }

        /// <summary>
        /// Only the percent toggle is handled. Flipping it swaps the visible input but changes
        /// neither mode nor modeValue and adds no item.
        /// </summary>
        public void OnClick(View v)
        {
            switch(v.Id)
            {
                case Resource.Id.lXeditBox2:
                    ivPercent.Selected = !ivPercent.Selected;
                    if(ivPercent.Selected)
                    {
                        rg.Visibility = ViewStates.Gone;
                        rlPercentContainer.Visibility = ViewStates.Visible;
                    }else
                    {
                        rg.Visibility = ViewStates.Visible;
                        rlPercentContainer.Visibility = ViewStates.Gone;
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps progress to one of five pictures in steps of 20: 0–20 closed, 21–40 curtains_1,
        /// 41–60 curtains_2, 61–80 curtains_3, above 80 curtains_4. For example, 55 fails the first
        /// two tests and stops at &lt;= 60.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            tvSeekbarVal.Text = progress.ToString() + " %";
            if(progress <= 20)
            {
                ivCurtainState.SetImageResource(Resource.Drawable.close_curtain);
            }else if(progress <= 40)
            {
                ivCurtainState.SetImageResource(Resource.Drawable.curtains_1);
            }else if(progress <= 60)
            {
                ivCurtainState.SetImageResource(Resource.Drawable.curtains_2);
            }else if(progress <= 80)
            {
                ivCurtainState.SetImageResource(Resource.Drawable.curtains_3);
            }else
            {
                ivCurtainState.SetImageResource(Resource.Drawable.curtains_4);
            }
            // The listener is told on every change, including progress set from code by
            // PartialInit or the radio handler.
            listener.CheckBoxChecked(true);
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
            
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
            // The final progress of the drag is committed once, as a percent-mode item;
            // intermediate values only update the display.
            mode = (int)CurtainMode.Precent;
            modeValue = seekBar.Progress;
            AddItem(mode, modeValue);

        }

        protected override void OnDetachedFromWindow()
        {
            // After detaching, the view references are dropped, so any callback that ran
            // afterwards would find them null.
            base.OnDetachedFromWindow();
            llPercent = null;rg = null;
            rbClose = rbOpen = rbStop = null;
            rlPercentContainer = null;
            seekBar = null;tvSeekbarVal = null;
            ivCurtainState = ivPercent = null;
            typeface = null;
            stateList = null;
        }
    }
}
