/*
 * A LinearLayout row that shows one device on the scenario screen, with a header (image, name,
 * location) and an expandable panel, llOpen, holding power-mode editors chosen by device type and,
 * for IR devices, by irType. Init inflates the layout once, fills the header, then builds the
 * editors, seeding each from SenarioActivity.sceneItems with the entry of highest F_Extra10.
 * CheckBoxChecked marks the device as part of the scene and asks the activity to select a
 * category. Unchecking clears the panel and the activity's scene items for the device, collapses
 * the panel and asks the activity to recheck that category. Tapping the header toggles the panel
 * and rebuilds it when empty; the host activity must be a SenarioActivity, since it is cast to one
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Objects.Base;
using JalsaNor.Objects.Scene;
using MelsaLix.Models.DbModel;
using Exception = System.Exception;
using Object = Java.Lang.Object;

namespace JalsaNor.Objects
{
    public class CustomDevice_Senario : LinearLayout, View.IOnClickListener, BaseDeviceScene_PowerMode.IOnCheckBoxCheck
    {
        #region Variable

        private Activity activity;
        private View view;
        public T_Device device;
        private ImageView ivdeviceImage;
        private TextView tvDevicename;
        private TextView tvDeviceLocation;
        private CardView cardView;
        /// <summary>
        /// Holds the power-mode views; ClearItems empties it and the next header tap refills it
        /// through Init.
        /// </summary>
        public LinearLayout llOpen;
        public LinearLayout llParent;
        private CheckBox checkBox;
        private View vLine;
        /// <summary>
        /// Start height for the collapse animation, taken from llOpen's measured height when
        /// collapse runs.
        /// </summary>
        private int initialHeight;
        /// <summary>
        /// True until the delayed first auto-open in Init has run on the UI thread.
        /// </summary>
        private bool firstTime;
        /// <summary>
        /// Set only by the IR constructor; the other constructor leaves it at the enum's default
        /// value.
        /// </summary>
        private NordaDor.IRCategory irType;
        /// <summary>
        /// Decides which ClearSceneItems overload ClearItems uses; it is set by the constructor
        /// used, not by F_DeviceType.
        /// </summary>
        private bool isIR;
        /// <summary>
        /// For multi-channel sockets each CreatePowerMode call overwrites this, so it ends up
        /// referencing the last channel's view, while every channel's view stays in llOpen.
        /// </summary>
        public BaseDeviceScene_PowerMode powerMode { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for non-IR devices: no irType is set, and isIR is false.
        /// </summary>
        public CustomDevice_Senario(Activity mActivity, T_Device mDevice) : base(mActivity)
        {
            activity = mActivity;
            device = mDevice;
            firstTime = true;
            isIR = false;
            // Init must run before Listener, because Listener uses llParent and checkBox, which
            // are only resolved inside Init through FindView.
            Init();
            Listener();
        }

        /// <summary>
        /// Constructor for IR devices; irType later chooses the editor built in Init, the category
        /// reported to the activity and the scene type cleared.
        /// </summary>
        public CustomDevice_Senario(Activity mActivity, T_Device mDevice, NordaDor.IRCategory irType  ) : base(mActivity)
        {
            activity = mActivity;
            device = mDevice;
            firstTime = true;
            this.irType = irType;
            isIR = true;
            Init();
            Listener();
        }
        #endregion

        #region Listener

        private void Listener()
        {
            llParent.SetOnClickListener(this);
            checkBox.CheckedChange += CheckBox_CheckedChange;
        }

        /// <summary>
        /// Acts only when the box becomes unchecked; checking is handled through CheckBoxChecked.
        /// </summary>
        private void CheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (!checkBox.Checked)
            {
                checkBox.Visibility = ViewStates.Gone;

                //Clear JUnderline
                AnimationDrawable rocketAnimation = (AnimationDrawable) checkBox.GetCompoundDrawables()[2];
                rocketAnimation.Stop();

                //Remove Items
                ClearItems(device.F_DeviceUID);

                // Collapses after ClearItems has already removed the editors, so the animation
                // starts from llOpen's current measured height.
                OpenItem(false);

                // Type numbers below 5, plus Dimmer, RGBCW, MagicSocket and FourSocket, count as
                // the Switch category. Each branch reports exactly one category, and an IR device
                // whose irType is not AC, DIY or TV reports none. This mapping matches the one in
                // CheckBoxChecked.
                if (device.F_DeviceType < 5 ||
                    device.F_DeviceType == (int) NordaDor.DeviceType.Dimmer ||
                    device.F_DeviceType == (int) NordaDor.DeviceType.RGBCW ||
                    device.F_DeviceType == (int) NordaDor.DeviceType.MagicSocket ||
                    device.F_DeviceType == (int) NordaDor.DeviceType.FourSocket
                    )
                {
                    ((SenarioActivity) activity).CheckItemExistInCategory(NordaDor.SceneCategory.Switch);
                    return;
                }
                else if (device.F_DeviceType == (int) NordaDor.DeviceType.Curtain ||
                         device.F_DeviceType == (int) NordaDor.DeviceType.Blind)
                {
                    ((SenarioActivity) activity).CheckItemExistInCategory(NordaDor.SceneCategory.Curtain);
                    return;
                }
                else if (device.F_DeviceType == (int) NordaDor.DeviceType.AC ||
                         (device.F_DeviceType == (int)NordaDor.DeviceType.IR && irType == NordaDor.IRCategory.AC))
                {
                    ((SenarioActivity) activity).CheckItemExistInCategory(NordaDor.SceneCategory.Ac);
                    return;
                }
                else if (device.F_DeviceType == (int)NordaDor.DeviceType.IR && (irType == NordaDor.IRCategory.DIY || irType == NordaDor.IRCategory.TV))
                {
                    ((SenarioActivity)activity).CheckItemExistInCategory(NordaDor.SceneCategory.IR);
                }
            }
        }

        /// <summary>
        /// Only llParent is registered with this listener, so only the header tap reaches here.
        /// </summary>
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.llParent:
                    if (llOpen.Visibility == ViewStates.Visible)
                    {
                        OpenItem(false);
                    }
                    else 
                    {
                        // The panel is empty after an uncheck has run ClearItems, so Init rebuilds
                        // the editors; view is already set, so no second inflate happens.
                        if (llOpen.ChildCount == 0)
                        {
                            Init();
                        }
                        OpenItem(true);
                    }
                    break;
            }
        }
        #endregion

        #region function
        /// <summary>
        /// Inflates with attachToRoot true on the first call only, so later calls reuse the same
        /// layout; FindView then resolves ids against this view and finds the first match.
        /// </summary>
        private void Init()
        {
            // Init also runs on header taps, so the inflate and view lookup happen only on the
            // first call; inflating again would add a second copy of the layout.
            if (view == null)
            {
                view = LayoutInflater.From(activity).Inflate(Resource.Layout.item_device_scene_senario, this, true);
                FindView(view);
            }

            // A value of 1 loads a drawable by its resource name; any other value decodes
            // F_ImageBlob as a bitmap.
            if (device.F_ImageFromResource == 1)//Get image from resource
            {
                ivdeviceImage.SetBackgroundResource(Handlers.GetResourceIDByName.GetResource(device.F_ImageResourceID));
            }
            else
            {
                ivdeviceImage.SetImageBitmap(
                    BitmapFactory.DecodeByteArray(device.F_ImageBlob, 0, device.F_ImageBlob.Length));
            }

            tvDevicename.Text = device.F_DeviceName;

            // The location is the current spinner item's name, localized when a resource string
            // exists, or the raw name when the lookup gives an empty or blank string.
            var locationString = ResourceManager.getTextViewStringFromResources
            (StorageHelper.SetSpinnerItemSelected().F_Name, activity,
                LocaleHelper.GetLanguage());

            if (string.IsNullOrEmpty(locationString) || string.IsNullOrWhiteSpace(locationString))
            {
                tvDeviceLocation.Text = StorageHelper.SetSpinnerItemSelected().F_Name;
            }
            else
            {
                tvDeviceLocation.Text = locationString;
            }

            // A room ID of 0 means no room, so no suffix is added; otherwise the room name,
            // localized the same way, is appended, e.g. location "Home" and room "Kitchen" give
            // "Home - Kitchen".
            if (device.F_RoomID != 0)
            {
                var getRoom = DB_Room.RoomInfo(device.F_RoomID);

                var roomString = ResourceManager.getTextViewStringFromResources(getRoom.F_Name, activity,
                    LocaleHelper.GetLanguage());
                if (string.IsNullOrEmpty(roomString) || string.IsNullOrWhiteSpace(roomString))
                {
                    tvDeviceLocation.Text += " - " + getRoom.F_Name;
                }
                else
                {
                    tvDeviceLocation.Text += " - " + roomString;
                }
            }


            // Each socket type gets one editor per channel: Double 2, Tri 3, Four 4. Among IR
            // devices only the AC and TV categories get an editor, so DIY IR devices and unlisted
            // types leave llOpen empty.
            switch (device.F_DeviceType)
            {
                case (int)NordaDor.DeviceType.SwitchSocket:
                case (int)NordaDor.DeviceType.ToggleSocket:
                case (int)NordaDor.DeviceType.MagicSocket:
                    CreatePowerMode(1);
                    break;

                case (int)NordaDor.DeviceType.DoubleSocket:
                    CreatePowerMode(1);
                    CreatePowerMode(2);
                    break;

                case (int)NordaDor.DeviceType.TriSocket:
                    CreatePowerMode(1);
                    CreatePowerMode(2);
                    CreatePowerMode(3);
                    break;

                case (int)NordaDor.DeviceType.FourSocket:
                    CreatePowerMode(1);
                    CreatePowerMode(2);
                    CreatePowerMode(3);
                    CreatePowerMode(4);
                    break;

                case (int)NordaDor.DeviceType.Dimmer:
                    CreateDimmerPowerMode();
                    break;

                case (int)NordaDor.DeviceType.Curtain:
                case (int)NordaDor.DeviceType.Blind:
                    CreateCurtainPowerMode();
                    break;

                case (int)NordaDor.DeviceType.AC:
                    CreateACPowerMode();
                    break;

                case (int)NordaDor.DeviceType.RGBCW:
                    CreateRGBCWPowerMode();
                    break;

                case (int)NordaDor.DeviceType.IR:
                    switch (irType)
                    {
                        case NordaDor.IRCategory.AC:
                            CreateACPowerMode();
                            break;

                        case NordaDor.IRCategory.TV:
                            CreateTVPowerMode();
                            break;
                    }
                    break;
            }




            // The panel opens automatically only when the checkbox is visible. The first open
            // waits 500 ms on a worker thread and is posted back with RunOnUiThread, because views
            // may only be changed on the UI thread. firstTime is cleared only after that open has
            // run, so later Init calls open at once.
            if (checkBox.Visibility == ViewStates.Visible)
            {
                if (firstTime)
                {
                    new Thread(new ThreadStart(() =>
                    {
                        Thread.Sleep(500);
                        activity.RunOnUiThread(() =>
                        {
                            OpenItem(true);
                            firstTime = false;
                        });

                    })).Start();
                }
                else
                {
                    OpenItem(true);
                }
            }


            // Runs last so the typeface is chosen from the final name and the full location text,
            // including the room suffix.
            SetFontOnTextView();
        }

        /// <summary>
        /// The TV editor uses only this device's commands with F_Extra1 equal to 1, whereas AC and
        /// RGBCW use 0.
        /// </summary>
        private void CreateTVPowerMode()
        {
            List<T_SceneCommands> powerModeItems =
                ((SenarioActivity)activity).sceneItems.Where(
                    x => x.F_DeviceUID == device.F_DeviceUID && x.F_Extra1 == 1)
                    .ToList();

            // This row is passed twice: once as a constructor argument and once as the
            // IOnCheckBoxCheck callback.
            powerMode = new TV_PowerMode(this,activity, device, this);
            llOpen.AddView(powerMode);
            // With no stored command the editor keeps its own defaults; otherwise the command with
            // the highest F_Extra10 seeds it, e.g. values 3 and 7 seed it with the 7 entry.
            if (powerModeItems.Count != 0)
            {
                powerMode.PartialInit(
                    powerModeItems.OrderByDescending(x => x.F_Extra10).ToList().FirstOrDefault());
            }
        }
        

        private void CreateACPowerMode()
        {
            List<T_SceneCommands> powerModeItems =
                ((SenarioActivity) activity).sceneItems.Where(
                        x => x.F_DeviceUID == device.F_DeviceUID && x.F_Extra1 == 0)
                    .ToList();

            powerMode = new AC_PowerMode(activity, device, this);
            llOpen.AddView(powerMode);
            if (powerModeItems.Count != 0)
            {
                powerMode.PartialInit(
                    powerModeItems.OrderByDescending(x => x.F_Extra10).ToList().FirstOrDefault());
            }
        }

        private void CreateRGBCWPowerMode()
        {
            List<T_SceneCommands> powerModeItems =
                ((SenarioActivity)activity).sceneItems.Where(
                    x => x.F_DeviceUID == device.F_DeviceUID && x.F_Extra1 == 0)
                    .ToList();

            powerMode = new RGBCW_PowerMode(activity, device, this);
            llOpen.AddView(powerMode);
            if (powerModeItems.Count != 0)
            {
                powerMode.PartialInit(
                    powerModeItems.OrderByDescending(x => x.F_Extra10).ToList().FirstOrDefault());
            }
        }

        /// <summary>
        /// Builds the editor for one socket channel and seeds it from this device's stored commands
        /// for that channel, where the channel number is stored in F_Extra1.
        /// </summary>
        private void CreatePowerMode(int channel)
        {
            List<T_SceneCommands> powerModeItems =
                ((SenarioActivity) activity).sceneItems.Where(
                    x => x.F_DeviceUID == device.F_DeviceUID).ToList();

            powerMode = new SwitchSocket_PowerMode(activity, device, channel, this);
            llOpen.AddView(powerMode);

            // Groups commands by device UID and F_Extra1, and sorts each group by descending
            // F_Extra10. Example: commands (F_Extra1 1, F_Extra10 4), (2, 5) and (2, 9) form
            // groups [4] and [9, 5]; for channel 2 the command with 9 is used. Since all items
            // share one UID, at most one group matches a channel.
            var settingList = powerModeItems.GroupBy(x => new {x.F_DeviceUID, x.F_Extra1})
                .Select(a => a.AsEnumerable())
                .Select(b => b.OrderByDescending(f => f.F_Extra10)).ToList();

            if (settingList.Count != 0)
            {
                foreach (var setting in settingList)
                {
                    if (setting.FirstOrDefault().F_Extra1 == channel)
                    {
                        powerMode.PartialInit(
                            setting.FirstOrDefault());

                    }
                }
            }


        }

        /// <summary>
        /// Dimmer and curtain editors take this device's commands with any F_Extra1 and always use
        /// channel 1.
        /// </summary>
        private void CreateDimmerPowerMode()
        {
            List<T_SceneCommands> powerModeItems =
                ((SenarioActivity) activity).sceneItems.Where(
                    x => x.F_DeviceUID == device.F_DeviceUID).ToList();
            powerMode = new Dimmer_PowerMode(activity, device, 1, this);
            llOpen.AddView(powerMode);
            if (powerModeItems.Count != 0)
            {
                powerMode.PartialInit(
                    powerModeItems.OrderByDescending(x => x.F_Extra10).ToList().FirstOrDefault());
            }
        }

        private void CreateCurtainPowerMode()
        {
            List<T_SceneCommands> powerModeItems =
                ((SenarioActivity) activity).sceneItems.Where(
                    x => x.F_DeviceUID == device.F_DeviceUID).ToList();
            powerMode = new Curtain_PowerMode(activity, device, 1, this);
            llOpen.AddView(powerMode);
            if (powerModeItems.Count != 0)
            {
                powerMode.PartialInit(
                    powerModeItems.OrderByDescending(x => x.F_Extra10).ToList().FirstOrDefault());
            }
        }

        private void SetFontOnTextView()
        {
            tvDevicename.Typeface =
                JalsaNor.Helpers.TypefaceUtil.GetTypeFace(tvDevicename.Text);

            tvDeviceLocation.Typeface =
                JalsaNor.Helpers.TypefaceUtil.GetTypeFace(tvDeviceLocation.Text);
        }

        /// <summary>
        /// The first four lookups go through the view parameter and the last four through this row.
        /// Both search the same tree, because Inflate with attachToRoot true returns the root,
        /// which here is this row.
        /// </summary>
        private void FindView(View view)
        {
            ivdeviceImage = view.FindViewById<ImageView>(Resource.Id.ivdeviceImage);
            tvDeviceLocation = view.FindViewById<TextView>(Resource.Id.tvDeviceLocation);
            tvDevicename = view.FindViewById<TextView>(Resource.Id.tvDevicename);
            cardView = view.FindViewById<CardView>(Resource.Id.cardView);
            llOpen = FindViewById<LinearLayout>(Resource.Id.llOpen);
            llParent = FindViewById<LinearLayout>(Resource.Id.llParent);
            checkBox = FindViewById<CheckBox>(Resource.Id.checkBox);
            vLine = FindViewById<View>(Resource.Id.vLine);
        }

        /// <summary>
        /// vLine is visible only while the panel is open.
        /// </summary>
        private void OpenItem(bool open)
        {
            if (open)
            {
                vLine.Visibility = ViewStates.Visible;
                expand(llOpen);
            }
            else
            {
                vLine.Visibility = ViewStates.Gone;
                collapse(llOpen);
            }
        }

        /// <summary>
        /// Called through the power-mode callback. Setting Checked to true raises CheckedChange,
        /// but that handler ignores the checked state. Setting it to false runs the uncheck path
        /// only if the box was checked, because Android notifies only on a real change.
        /// </summary>
        public void CheckBoxChecked(bool check)
        {
            //Open and Select Category
            if (check)
            {
                checkBox.Visibility = ViewStates.Visible;
                //Start JUnderline
                AnimationDrawable rocketAnimation = (AnimationDrawable)checkBox.GetCompoundDrawables()[2];
                rocketAnimation.Start();
                checkBox.Checked = true;

                // Reports the category for the same device-type mapping as CheckBox_CheckedChange,
                // but selects the category instead of rechecking it.
                if (device.F_DeviceType < 5 ||
                    device.F_DeviceType == (int) NordaDor.DeviceType.Dimmer ||
                    device.F_DeviceType == (int) NordaDor.DeviceType.RGBCW ||
                    device.F_DeviceType == (int) NordaDor.DeviceType.MagicSocket ||
                    device.F_DeviceType == (int) NordaDor.DeviceType.FourSocket
                    )
                {
                    ((SenarioActivity) activity).ChangeCategorySelect(NordaDor.SceneCategory.Switch, true);
                    return;
                }
                else if (device.F_DeviceType == (int) NordaDor.DeviceType.Curtain ||
                         device.F_DeviceType == (int) NordaDor.DeviceType.Blind)
                {
                    ((SenarioActivity) activity).ChangeCategorySelect(NordaDor.SceneCategory.Curtain, true);
                    return;
                }
                else if (device.F_DeviceType == (int) NordaDor.DeviceType.AC ||
                         (device.F_DeviceType == (int)NordaDor.DeviceType.IR && irType == NordaDor.IRCategory.AC))
                {
                    ((SenarioActivity) activity).ChangeCategorySelect(NordaDor.SceneCategory.Ac, true);
                    return;
                }
                else if (device.F_DeviceType == (int)NordaDor.DeviceType.IR && (irType == NordaDor.IRCategory.TV || irType == NordaDor.IRCategory.DIY))
                {
                    ((SenarioActivity)activity).ChangeCategorySelect(NordaDor.SceneCategory.IR, true);
                    return;
                }
            }
            else
            {
                checkBox.Checked = false;
            }
        }

        /// <summary>
        /// Removes every editor view, then asks the activity to drop this device's scene commands.
        /// IR AC devices clear the AC scene type, and DIY or TV devices clear the Senario type.
        /// Other IR categories clear nothing in the activity, and non-IR devices use the overload
        /// without a type.
        /// </summary>
        private void ClearItems(string deviceUID)
        {
            llOpen.RemoveAllViews();
            if (isIR)
            {
                if (irType == NordaDor.IRCategory.AC)
                {
                    ((SenarioActivity)activity).ClearSceneItems(deviceUID, NordaDor.IrSceneType.AC);
                }
                else if(irType == NordaDor.IRCategory.DIY || irType == NordaDor.IRCategory.TV)
                {
                    ((SenarioActivity)activity).ClearSceneItems(deviceUID,NordaDor.IrSceneType.Senario);
                }
            }
            else
            {
                ((SenarioActivity)activity).ClearSceneItems(deviceUID);
            }
        }

        #endregion

        #region animation

        public void expand(View v)
        {
            // Measures with the parent's exact width and an unspecified height, so MeasuredHeight
            // becomes the full height the content needs when the panel is open.
            int matchParentMeasureSpec = View.MeasureSpec.MakeMeasureSpec(((View)v.Parent).Width, MeasureSpecMode.Exactly);
            int wrapContentMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            v.Measure(matchParentMeasureSpec, wrapContentMeasureSpec);
            int targetHeight = v.MeasuredHeight;

            // Older versions of android (pre API 21) cancel animations for views with a height of 0.
            v.LayoutParameters.Height = 1;
            // Made visible before the animation starts, so the growing height can be seen.
            v.Visibility = ViewStates.Visible;
            // AnimationClass receives the view, true for expanding and the measured target height;
            // it runs for 200 ms.
            AnimationClass a = new AnimationClass(v, true, targetHeight);
            a.Duration = 200;
            v.StartAnimation(a);
        }

        public void collapse(View v)
        {
            // The current measured height is stored as the start height and passed to
            // AnimationClass with false for collapsing; it also runs for 200 ms.
            initialHeight = v.MeasuredHeight;

            AnimationClass a = new AnimationClass(v, false, initialHeight);
            a.Duration = 200;
            v.StartAnimation(a);
        }
        #endregion
    }
}
