/*
 * Binds lists to RecyclerView rows through three adapter and holder pairs: scenes that can be run
 * or reordered, a generic picker whose row text and tick mark are read from named properties by
 * reflection, and a timeline of log entries. Each adapter inflates a row layout in
 * OnCreateViewHolder and fills it in OnBindViewHolder. Each holder registers its click handlers
 * once, in its constructor, and at click time reads whatever item was last stored by its bind
 * method. The scene adapter's sortMode flag is shared with its holders; it swaps the row icon and
 * blocks every click action while set. Scene commands are sent to UAPClient on a new thread, and
 * the timeline adapter switches to door-lock messages once UpdateListForDoorLock has been called.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.APIModel;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.DbModel.IRDB;
using MelsaLix.Models.OperatingModel;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using JalsaNor.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace JalsaNor.Adapter
{
    /// <summary>
    /// Shows one row per scene. In sort mode the rows only show a sort icon, and none of their
    /// click actions run.
    /// </summary>
    public class SenarioAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Public so that the holders can start activities and read resources through it. Run
        /// clicks cast it to HomeActivity, so for those the adapter must be created with a
        /// HomeActivity.
        /// </summary>
        public Activity activity;
        /// <summary>
        /// The caller's list is kept by reference, so changes the caller makes later show up on the
        /// next bind.
        /// </summary>
        private List<T_Scene> list;

        //for sort
        public bool sortMode;

        //for fastrun
        public int currentCommandTotalCount;

        /// <summary>
        /// Sort mode starts off, so rows begin with the fast-run icon until SetSortMode(true) is
        /// called.
        /// </summary>
        public SenarioAdapter(Activity mActivity, List<T_Scene> senarioList)
        {
            activity = mActivity;
            list = senarioList;
        }

        /// <summary>
        /// The count comes from the list currently held, so it changes when UpdateList swaps in a
        /// new one.
        /// </summary>
        public override int ItemCount
        {
            get { return list.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Every holder comes from OnCreateViewHolder below, so this cast always yields a
            // SenarioDeviceHolder.
            var vh = holder as SenarioDeviceHolder;

            //for bind lists of senarios
            vh.bind(list[position]);

            // A scene with no name shows a hint; the previous scene's Text of a recycled holder is
            // cleared, as it would hide the hint.
            if (list[position].F_SceneName == null)
            {
                vh.tvName.Text = "";
                vh.tvName.Hint = activity.Resources.GetString(Resource.String.title);
            }
            else
            {
                // A named scene replaces any hint, because Text takes precedence over Hint when
                // both are set.
                vh.tvName.Text = list[position].F_SceneName;
            }

            // The typeface is picked from the final text, so it must be set after either branch
            // above.
            vh.tvName.Typeface = TypefaceUtil.GetTypeFace(vh.tvName.Text);

            //for fast run icon
            if (sortMode)
            {
                // The same ivSort view shows the sort icon or the fast-run icon, depending on the
                // shared flag.
                vh.ivSort.SetImageResource(Resource.Mipmap.ic_sort);
            }
            else
            {
                vh.ivSort.SetImageResource(Resource.Mipmap.ic_fast);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Passing false for attach lets the RecyclerView add the row itself, while the parent
            // still supplies layout parameters.
            View itemView = LayoutInflater.From(activity).Inflate(Resource.Layout.item_senario, parent, false);
            // The holder keeps the adapter so its click handlers can read sortMode and activity at
            // click time, not at creation.
            SenarioDeviceHolder vh = new SenarioDeviceHolder(itemView, this);
            return vh;
        }

        /// <summary>
        /// NotifyDataSetChanged rebinds every visible row, so all icons switch together and the
        /// holders see the new flag on their next click.
        /// </summary>
        public void SetSortMode(bool sort)
        {
            sortMode = sort;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Only the reference is swapped; no notification is raised here, so rows change only after
        /// a later Notify call such as the one in SetSortMode.
        /// </summary>
        public void UpdateList(List<T_Scene> scenes)
        {
            list = scenes;
        }
    }

    /// <summary>
    /// Wires a scene row's three click targets. The handlers read the scene field when they fire,
    /// so a recycled holder acts on the scene it was last bound to.
    /// </summary>
    public class SenarioDeviceHolder : RecyclerView.ViewHolder
    {
        public TextView tvName;
        public RelativeLayout llParent;
        public ImageView ivSort;
        public ImageView ivFast;
        /// <summary>
        /// Set by bind on every OnBindViewHolder and read by the click handlers below.
        /// </summary>
        public T_Scene scene;

        private SenarioAdapter adapter;

        public SenarioDeviceHolder(View itemView, SenarioAdapter mAdapter) : base(itemView)
        {
            adapter = mAdapter;
            tvName = itemView.FindViewById<TextView>(Resource.Id.tvNameSenario);
            llParent = itemView.FindViewById<RelativeLayout>(Resource.Id.llParent);
            ivSort = itemView.FindViewById<ImageView>(Resource.Id.ivSort);
            ivFast = itemView.FindViewById<ImageView>(Resource.Id.ivFast);


            // Each guard keeps a second handler off a view that already has one, so a single click
            // starts one action, not two.
            if (!ivSort.HasOnClickListeners)
            {
                ivSort.Click += (e, s) =>
                {
                    if (!adapter.sortMode)
                    {
                        // When not sorting, the sort icon opens the scene editor and passes the
                        // scene's F_ID under the key "ID".
                        var intent = new Intent(adapter.activity, typeof(SenarioActivity));
                        intent.PutExtra("ID", scene.F_ID);
                        adapter.activity.StartActivity(intent);
                    }
                };
            }

            if (!ivFast.HasOnClickListeners)
            {
                // The fast-run click loads the scene's commands from the database at click time,
                // so edits made since binding are included.
                ivFast.Click += (e, s) =>
                {
                    if (!adapter.sortMode)
                        RunCommandFast(DB_SceneCommands.GetSceneCommandsBySceneID(scene.F_ID));
                };
            }

            if (!llParent.HasOnClickListeners)
            {
                // A click on the row itself runs the commands the full way, which reports its
                // outcome in a dialog.
                llParent.Click += (e, s) =>
                {
                    if (!adapter.sortMode)
                        RunCommand(DB_SceneCommands.GetSceneCommandsBySceneID(scene.F_ID));
                };
            }
        }

        /// <summary>
        /// Only stores the scene; OnBindViewHolder sets the text and icon separately.
        /// </summary>
        public void bind(T_Scene t_Scene)
        {
            scene = t_Scene;
        }

        /// <summary>
        /// Turns the loader on before the thread starts. Inside the thread it runs the commands,
        /// builds a done or error message, opens a dialog with it and then turns the loader off.
        /// </summary>
        public void RunCommand(List<T_SceneCommands> commandlist)
        {
            var homeActivity = (HomeActivity)adapter.activity;
            homeActivity.Loader(true);
            var th = new Thread(() =>
            {
                var errList = new List<string>();

                #region  call improved api

                // Runs on the worker thread because the call returns only after the results are
                // available.
                var itemList = UAPClient.Instance.RunSceneCommands(commandlist);

                // Only commands whose CommandDone is false count as failures; their device IDs are
                // collected.
                foreach (var item in itemList)
                {
                    if (!item.CommandDone)
                    {
                        errList.Add(item.deviceID);
                    }
                }

                // Several failed commands on one device count once. For example, failures on
                // devices A, A and B leave two entries, though any entry at all already picks the
                // error message.
                errList = errList.Distinct().ToList();

                var msg = "";

                if (errList.Count > 0)
                    msg = adapter.activity.Resources.GetString(Resource.String.sceneErrMessage);
                else
                    msg = adapter.activity.Resources.GetString(Resource.String.sceneDoneMessage);

                // show dialog
                Intent intent = new Intent(adapter.activity, typeof(DialogActivity));
                // A centred, floating dialog with an Ok button that carries the chosen message.
                var model = new DialogModel()
                {
                    F_DialogPosition = JalsaNor.Helpers.NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = JalsaNor.Helpers.NordaDor.ButtonType.Ok,
                    F_Content = msg,
                    F_FloatingMode = true
                };

                // The model is not placed in the intent; it is handed over through
                // DBContext.SetObjectKeeper before the dialog activity is started.
                DBContext.SetObjectKeeper(model);
                adapter.activity.StartActivity(intent);

                #endregion

                // Reached after the dialog is launched. If RunSceneCommands throws, the thread
                // ends before this line.
                homeActivity.Loader(false);
            });

            th.Start();
        }

        /// <summary>
        /// Turns on the loader, then sends the commands through the fast client call on a new
        /// thread. This method itself does not turn the loader off.
        /// </summary>
        public void RunCommandFast(List<T_SceneCommands> commandlist)
        {
            var homeActivity = (HomeActivity)adapter.activity;
            homeActivity.Loader(true);
            var th = new Thread(() =>
            {
                // The total is recorded on the shared adapter before sending, so other code can
                // read how many commands this run holds.
                adapter.currentCommandTotalCount = commandlist.Count;

                UAPClient.Instance.RunSceneCommandsFast(commandlist);
            });

            th.Start();
        }
    }

    #region SpinnerAdapter

    /// <summary>
    /// Generic picker list. prop1 and prop2 name public properties of T, and their use depends on
    /// T: for places and brands, prop2 is the display name and prop1 is the ID; for other types
    /// (except CountryModel), prop1 is the label and prop2 a language code.
    /// </summary>
    public class SpinnerAdapter<T> : RecyclerView.Adapter
    {
        private Context context;
        private List<T> list;
        public Activity activity;
        /// <summary>
        /// Either name is read by reflection in OnBindViewHolder; a name that does not exist on T
        /// makes GetPropertyValue fail.
        /// </summary>
        public string prop1, prop2;

        public SpinnerAdapter(Activity activity, List<T> list, string prop1, string prop2)
        {
            this.list = list;
            this.activity = activity;
            this.prop1 = prop1;
            this.prop2 = prop2;
        }

        public override int ItemCount => list.Count;
        
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Every holder comes from OnCreateViewHolder, so the cast always yields a
            // SpinnerViewHolder<T>.
            var vh = holder as SpinnerViewHolder<T>;

            vh.BindView(list[position]);

            //Text of Item
            if (typeof(T) == typeof(T_Place) || typeof(T) == typeof(T_ACBrand) || typeof(T) == typeof(T_TVBrand))
            {
                // This branch runs when at least one name is set, but it reads prop2, so prop2
                // must name a property in this case.
                if (!string.IsNullOrEmpty(prop1) || !string.IsNullOrEmpty(prop2))
                {
                    var name = GetPropertyValue(list[position], prop2);
                    // The raw name is used as a key into the string resources for the stored
                    // language, so a name such as a place label can show translated.
                    var resourceName = ResourceManager.getTextViewStringFromResources((string)name, activity, StorageHelper.GetLanguage());

                    // If no translated string is found, the raw property value is shown as it is.
                    if (string.IsNullOrEmpty(resourceName) || string.IsNullOrWhiteSpace(resourceName))
                        vh.textView.Text = (string)GetPropertyValue(list[position], prop2);
                    else
                        vh.textView.Text = resourceName;
                }

                //set sign for selected place
                if (typeof(T) == typeof(T_Place))
                {
                    // The value this call returns is used as the currently selected place, and its
                    // F_ID is compared with the row's prop1 value.
                    var currentPlace = StorageHelper.SetSpinnerItemSelected(null);

                    // prop1 must name an int property here, because the boxed value is unboxed
                    // straight to int; any other type makes the cast throw.
                    if ((int)GetPropertyValue(list[position], prop1) == currentPlace.F_ID)
                        vh.tickImage.Visibility = ViewStates.Visible;
                    else
                        vh.tickImage.Visibility = ViewStates.Invisible;
                }
            }
            else if (typeof(T) == typeof(CountryModel))
            {
                // Country rows show only the prop2 text, with no tick handling.
                if (!string.IsNullOrEmpty(prop1) || !string.IsNullOrEmpty(prop2))
                    vh.textView.Text = (string)GetPropertyValue(list[position], prop2);
            }
            else
            {
                // For any other T, prop1 supplies the label, and prop2 is compared with the stored
                // language to place the tick.
                if (!string.IsNullOrEmpty(prop1) || !string.IsNullOrEmpty(prop2))
                    vh.textView.Text = (string)GetPropertyValue(list[position], prop1);

                var currentLang = StorageHelper.GetLanguage();

                // A string comparison: a row whose prop2 value equals the saved language code, for
                // example "en", gets the visible tick, and every other row hides it.
                if ((string)GetPropertyValue(list[position], prop2) == currentLang)
                    vh.tickImage.Visibility = ViewStates.Visible;
                else
                    vh.tickImage.Visibility = ViewStates.Invisible;
            }

            // The typeface follows the text that was just set, or the recycled text if no branch
            // above set one.
            vh.textView.Typeface = TypefaceUtil.GetTypeFace(vh.textView.Text);
        }

        /// <summary>
        /// Replaces the list and refreshes every row, so lists of any length can be swapped in.
        /// </summary>
        public void UpdateList(List<T> list)
        {
            this.list = list;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Looks up a public instance property by name on the runtime type of obj and returns its
        /// value boxed. An unknown name makes GetProperty return null, so the GetValue call then
        /// fails.
        /// </summary>
        private object GetPropertyValue(object obj, string propertyname)
        {
            return obj.GetType().GetProperty(propertyname).GetValue(obj);
        }

        

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_spinner, parent, false);
            // The holder receives the adapter so that its click handler can reach the activity.
            SpinnerViewHolder<T> vh = new SpinnerViewHolder<T>(itemView, list,this);
            return vh;
        }
    }

    /// <summary>
    /// Holds one picker row. A single click handler chooses its action by T and uses the item last
    /// given to BindView.
    /// </summary>
    public class SpinnerViewHolder<T> : RecyclerView.ViewHolder
    {
        public TextView textView;
        public ImageView tickImage;

        private List<T> placeList;
        private T obj;
        SpinnerAdapter<T> adapter;

        public SpinnerViewHolder(View itemView, List<T> places, SpinnerAdapter<T> adapter) : base(itemView)
        {
            this.adapter = adapter;

            textView = itemView.FindViewById<TextView>(Resource.Id.tvSpinner);
            tickImage = itemView.FindViewById<ImageView>(Resource.Id.tickImage);

            // The handler is attached once, when the holder is created; rebinding only changes
            // obj.
            itemView.Click += ItemView_Click;
        }

        private void ItemView_Click(object sender, EventArgs e)
        {
            // Choosing a place stores it as the selected place and closes the picker activity.
            if (typeof(T) == typeof(T_Place))
            {
                StorageHelper.SetSpinnerItemSelected((T_Place)(object)obj);
                adapter.activity.Finish();
            }
            else if (typeof(T) == typeof(T_ACBrand))
            {
                // The cast goes through object because a value of a generic T cannot be cast
                // straight to a concrete type.
                T_ACBrand item = (T_ACBrand)(object)obj;

                ((SearchActivity)adapter.activity).SetCurrentBrand(item.F_Name, item.F_ID);
            }
            else if (typeof(T) == typeof(T_TVBrand))
            {
                var item = (T_TVBrand)(object)obj;

                ((SearchActivity)adapter.activity).SetCurrentBrand(item.F_Name, item.F_ID);
            }
            else if (typeof(T) == typeof(CountryModel))
            {
                // Country picks pass code, name and dial code to the SearchActivity.
                var item = (CountryModel)(object)obj;

                ((SearchActivity)adapter.activity).SetExtraResult(item.code, item.name, item.dial_code);
            }
            else
            {
                // Any other T is treated as LanguageModel. Only "fa", "en" and "ar" change the
                // language; any other code just closes the picker.
                if (((LanguageModel)(object)obj).F_Lang == "fa")
                {
                    StorageHelper.SetLanguage("fa");
                    LocaleHelper.SetLanguage(adapter.activity, "fa");
                }
                else if (((LanguageModel)(object)obj).F_Lang == "en")
                {
                    LocaleHelper.SetLanguage(adapter.activity, "en");
                    StorageHelper.SetLanguage("en");
                }
                else if (((LanguageModel)(object)obj).F_Lang == "ar")
                {
                    LocaleHelper.SetLanguage(adapter.activity, "ar");
                    StorageHelper.SetLanguage("ar");
                }

                // The picker closes after any language row is clicked, whether or not the language
                // changed.
                adapter.activity.Finish();
            }
        }

        /// <summary>
        /// Stores the item for the click handler; the text and tick are set by the adapter.
        /// </summary>
        public void BindView(T obj)
        {
            this.obj = obj;
        }
    }

    #endregion

    /// <summary>
    /// Shows log entries as a vertical timeline. It runs in plain mode until UpdateListForDoorLock
    /// switches it to door-lock mode, and nothing shown resets that mode.
    /// </summary>
    public class TimeLineAdapter : RecyclerView.Adapter
    {
        Activity activity;
        /// <summary>
        /// Starts empty, so ItemCount is zero until one of the update methods is called.
        /// </summary>
        private List<SMDLModel> list = new List<SMDLModel>();

        //for fake door
        private bool DoorLock;
        /// <summary>
        /// Both user lists are set only by UpdateListForDoorLock. The door-lock branches that look
        /// up users rely on that call having happened first.
        /// </summary>
        private List<AccessControlScheduleUsersModel> scheduleUsers;
        private List<AccessControlLockUsersModel> lockUsers;

        /// <summary>
        /// No list is taken here; rows appear after UpdateList, UpdateListForDoorLock or ClearList.
        /// </summary>
        public TimeLineAdapter(Activity activity)
        {
            this.activity = activity;
        }

        public override int ItemCount => list.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as TimeLineViewHolder;

            // The first row hides the line above its circle and the last row hides the line below
            // it. Rows in between show both lines.
            if (position == 0)
            {
                vh.vtopLine.Visibility = ViewStates.Gone;
            }
            else if ((position == (list.Count - 1)))
            {
                vh.vbottomLine.Visibility = ViewStates.Gone;
            }
            else
            {
                vh.vbottomLine.Visibility = ViewStates.Visible;
                vh.vtopLine.Visibility = ViewStates.Visible;
            }

            //Text
            var msg = "";

            // In plain mode, log types without a case, and SensorState entries whose value is not
            // 1, show an empty status.
            if (!DoorLock)
            {
                switch (list[position].F_LogType)
                {
                    case SMDLModel.LogType.Clean:
                        msg = activity.Resources.GetString(Resource.String.body_clean);
                        break;
                    case SMDLModel.LogType.Flush:
                        msg = activity.Resources.GetString(Resource.String.body_flush);
                        break;
                    case SMDLModel.LogType.Low:
                        msg = activity.Resources.GetString(Resource.String.body_low);
                        break;
                    case SMDLModel.LogType.High:
                        msg = activity.Resources.GetString(Resource.String.body_high);
                        break;
                    case SMDLModel.LogType.Normal:
                        msg = activity.Resources.GetString(Resource.String.body_noramal);
                        break;
                    case SMDLModel.LogType.SensorState:
                        // UpdateList already drops SensorState entries unless their value is 1, so
                        // this check passes for every such entry it keeps.
                        if (list[position].F_Value == 1)
                            msg = activity.Resources.GetString(Resource.String.motion_detected);
                        break;
                    case SMDLModel.LogType.Lock:
                        msg = activity.Resources.GetString(Resource.String.statusLock);
                        break;
                }

                vh.tvStatus.Text = msg;
            }//////only for Fake Door
            else
            {
                switch (list[position].F_LogType)
                {
                    // In door-lock mode, each case sets its own text and colours. A log type
                    // without a case keeps the status text and colours the recycled row had.
                    case SMDLModel.LogType.Trigger_opened_by_botton:
                        msg = activity.Resources.GetString(Resource.String.openedByBotton);
                        vh.tvStatus.Text = msg;

                        vh.tvStatus.SetTextColor(Android.Graphics.Color.Black);
                        vh.tvDatetime.SetTextColor(Android.Graphics.Color.Black);
                        break;
                    case SMDLModel.LogType.Trigger_bypassing:
                        // F_Value is matched against lock user IDs. With no match, the text falls
                        // back to the userID label followed by the number; for example, value 7
                        // gives the userID text, "7", then the opendBy text. SingleOrDefault
                        // throws if two users share an ID.
                        var user = lockUsers.Where(x => x.ID == list[position].F_Value).SingleOrDefault();

                        if (user != null)
                        {
                            msg = user.Name + " " + activity.Resources.GetString(Resource.String.opendBy);
                        }
                        else
                        {
                            msg = activity.Resources.GetString(Resource.String.userID) + " " + list[position].F_Value.ToString() + " " + activity.Resources.GetString(Resource.String.opendBy);
                        }

                        vh.tvStatus.Text = msg;
                        vh.tvStatus.SetTextColor(Android.Graphics.Color.Black);
                        vh.tvDatetime.SetTextColor(Android.Graphics.Color.Black);
                        break;
                    case SMDLModel.LogType.Pass_Locked:
                        var user2 = lockUsers.Where(x => x.ID == list[position].F_Value).SingleOrDefault();

                        if (user2 != null)
                        {
                            msg = user2.Name + " " + activity.Resources.GetString(Resource.String.blockedBy);
                        }
                        else
                        {
                            msg = activity.Resources.GetString(Resource.String.userID) + " " + list[position].F_Value.ToString() + " " + activity.Resources.GetString(Resource.String.blockedBy);
                        }

                        vh.tvStatus.Text = msg;
                        vh.tvStatus.SetTextColor(Android.Graphics.Color.Black);
                        vh.tvDatetime.SetTextColor(Android.Graphics.Color.Black);
                        break;
                    case SMDLModel.LogType.Pass_Blocked:
                        msg = activity.Resources.GetString(Resource.String.entryBlocked);
                        vh.tvStatus.Text = msg;
                        vh.tvStatus.SetTextColor(Android.Graphics.Color.Black);
                        vh.tvDatetime.SetTextColor(Android.Graphics.Color.Black);
                        break;
                    case SMDLModel.LogType.Pass_Overridden:
                        var user3 = lockUsers.Where(x => x.ID == list[position].F_Value).SingleOrDefault();

                        if (user3 != null)
                        {
                            msg = user3.Name + " " + activity.Resources.GetString(Resource.String.overriddenBy);
                        }
                        else
                        {
                            msg = activity.Resources.GetString(Resource.String.userID) + " " + list[position].F_Value.ToString() + " " + activity.Resources.GetString(Resource.String.overriddenBy);
                        }

                        vh.tvStatus.Text = msg;

                        vh.tvStatus.SetTextColor(Android.Graphics.Color.Black);
                        vh.tvDatetime.SetTextColor(Android.Graphics.Color.Black);
                        break;
                    case SMDLModel.LogType.Pass_Opened:
                        // This case matches F_Value against the schedule's PassowrdId in
                        // scheduleUsers instead of the lock user IDs, and its fallback uses the
                        // scheduleID label.
                        var user4 = scheduleUsers.Where(x => x.scheduleModel.PassowrdId == list[position].F_Value)
                            .SingleOrDefault();

                        if (user4 != null)
                        {
                            msg = user4.Name + " " + activity.Resources.GetString(Resource.String.overriddenBy);
                        }
                        else
                        {
                            msg = activity.Resources.GetString(Resource.String.scheduleID) + " " + list[position].F_Value.ToString() + " " + activity.Resources.GetString(Resource.String.overriddenBy);
                        }

                        vh.tvStatus.Text = msg;
                        vh.tvStatus.SetTextColor(Android.Graphics.Color.Black);
                        vh.tvDatetime.SetTextColor(Android.Graphics.Color.Black);
                        break;
                    case SMDLModel.LogType.Trigger_dectivated:
                        msg = activity.Resources.GetString(Resource.String.TriggerDectivated);
                        vh.tvStatus.Text = msg;
                        // Deactivated triggers and Lock entries are drawn in orange-red; the other
                        // door-lock cases use black.
                        vh.tvStatus.SetTextColor(Android.Graphics.Color.OrangeRed);
                        vh.tvDatetime.SetTextColor(Android.Graphics.Color.OrangeRed);
                        break;

                    case SMDLModel.LogType.Door_opened_too_long:
                        msg = activity.Resources.GetString(Resource.String.Door_opened_too_long);
                        vh.tvStatus.Text = msg;
                        vh.tvStatus.SetTextColor(Android.Graphics.Color.Black);
                        vh.tvDatetime.SetTextColor(Android.Graphics.Color.Black);
                        break;
                    case SMDLModel.LogType.Lock:
                        msg = activity.Resources.GetString(Resource.String.statusLock);
                        vh.tvStatus.Text = msg;
                        vh.tvStatus.SetTextColor(Android.Graphics.Color.OrangeRed);
                        vh.tvDatetime.SetTextColor(Android.Graphics.Color.OrangeRed);
                        break;
                }
            }


            //dateTime
            if (StorageHelper.GetLanguage() == "fa")
                vh.tvDatetime.Text = PersianDateConverter.ToPersianDate(list[position].F_DateTime.Value.ToLocalTime());
            else
                vh.tvDatetime.Text = list[position].F_DateTime.Value.ToLocalTime().ToString();

            //typeFace
            vh.tvStatus.Typeface = TypefaceUtil.GetTypeFace(vh.tvStatus.Text);
            // Each typeface is picked from its own final text, so both are set after the texts
            // above.
            vh.tvDatetime.Typeface = TypefaceUtil.GetTypeFace(vh.tvDatetime.Text);

            //bind timeLine circle
            vh.ivCircle.SetImageDrawable(new JalsaNor.Objects.CircleDrawable(vh.ivCircleRadius, "#ff7752"));
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_timeline, parent, false);
            // The holder is given the activity it stores, though binding here reads resources
            // through the adapter's own field.
            TimeLineViewHolder vh = new TimeLineViewHolder(itemView, activity);
            return vh;
        }

        /// <summary>
        /// Keeps plain-mode entries, dropping any SensorState entry whose value is not 1. For
        /// example, SensorState 0, SensorState 1 and Clean become SensorState 1 and Clean.
        /// </summary>
        public void UpdateList(List<SMDLModel> list)
        {
            var newList = list.Where(m => (m.F_LogType == SMDLModel.LogType.SensorState && m.F_Value == 1)
            || m.F_LogType != SMDLModel.LogType.SensorState).ToList();
            
            this.list = newList;

            // The whole data set is notified, since the new list can be longer or shorter than
            // the old one.
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Stores the user lists and turns on door-lock mode before filtering, so the following
        /// rebind uses the door-lock messages.
        /// </summary>
        public void UpdateListForDoorLock(List<SMDLModel> list, List<AccessControlScheduleUsersModel> susers, List<AccessControlLockUsersModel> lusers)
        {
            scheduleUsers = susers;
            lockUsers = lusers;
            DoorLock = true;

            // Lock entries are kept only when their value is 0, and every other log type is kept.
            // For example, Lock 1, Lock 0 and Pass_Blocked become Lock 0 and Pass_Blocked.
            var newList = list.Where(m => ((m.F_LogType == SMDLModel.LogType.Lock && m.F_Value == 0) || m.F_LogType != SMDLModel.LogType.Lock)).ToList();

            this.list = newList;

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Sets the given list as it is, with no filtering, and leaves the mode and user lists
        /// unchanged.
        /// </summary>
        public void ClearList(List<SMDLModel> list)
        {
            this.list = list;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Holds the row views for one timeline entry, plus the radius used to draw its circle.
        /// </summary>
        public class TimeLineViewHolder : RecyclerView.ViewHolder
        {
            public View vtopLine;
            public View vbottomLine;
            public ImageView ivCircle;
            public TextView tvStatus;
            public TextView tvDatetime;
            /// <summary>
            /// Zero until FindView runs, then half of the circle view's layout height.
            /// </summary>
            public int ivCircleRadius = 0;
            public Activity activity;

            public TimeLineViewHolder(View itemView, Activity activity) : base(itemView)
            {
                this.activity = activity;
                FindView(itemView);
            }

            private void FindView(View itemView)
            {
                vtopLine = itemView.FindViewById<View>(Resource.Id.vtopLine);
                vbottomLine = itemView.FindViewById<View>(Resource.Id.vbottomLine);
                ivCircle = itemView.FindViewById<ImageView>(Resource.Id.ivCircle);
                tvStatus = itemView.FindViewById<TextView>(Resource.Id.tvStatus);
                tvDatetime = itemView.FindViewById<TextView>(Resource.Id.tvDatetime);
                // The radius is half the layout height, so a circle view 40 pixels tall gives a
                // radius of 20, filling the view's height.
                ivCircleRadius = ivCircle.LayoutParameters.Height / 2;
            }
        }
    }
}
