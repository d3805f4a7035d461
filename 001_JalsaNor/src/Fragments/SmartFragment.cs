/*
 * Lists the scenes of the place currently chosen in StorageHelper, ordered by their stored index,
 * and lets the list be reordered while sort mode is on. Leaving sort mode writes each scene's list
 * position back as its index. While started, the fragment also listens for fast-scene results from
 * UAPClient and reports them in a DialogActivity, after hiding the HomeActivity loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V4.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using JalsaNor.Helpers;
using MelsaLix.Models.DbModel;
using MelsaLix;
using JalsaNor.Adapter;
using JalsaNor.Controller;

namespace JalsaNor.Fragments
{
    public class SmartFragment : Fragment
    {
        /// <summary>
        /// Host activity; the fast-scene handler casts it to HomeActivity.
        /// </summary>
        Android.App.Activity activity;
        LinearLayout llNoSenario;
        RecyclerView rvSenario;

        public List<T_Scene> senarioList;
        MyItemTouchHelper_Scene myItemTouchHelper;
        Android.Support.V7.Widget.Helper.ItemTouchHelper itemTouchHelper;
        SenarioAdapter adapter;
        bool sortMode;

        public SmartFragment(Android.App.Activity mActivtiy)
        {
            activity = mActivtiy;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            senarioList = new List<T_Scene>();
        }

        /// <summary>
        /// Each instance handles the fast-scene event while its home screen is started, so a
        /// scene's result reaches the home screen it was run from, not an older one behind it.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            MelsaLix.UAPClient.Instance.DeviceFastSceneEvent += Instance_DeviceFastSceneEvent;
        }

        public override void OnStop()
        {
            base.OnStop();
            MelsaLix.UAPClient.Instance.DeviceFastSceneEvent -= Instance_DeviceFastSceneEvent;
        }

        /// <summary>
        /// Picks one message. The cloud-channel error is used if any result has CommandDone false,
        /// and senarioPlaceChangeDeviceError otherwise. The timeout message then replaces both when
        /// fewer results arrived than adapter.currentCommandTotalCount. For example, 3 expected
        /// commands with 2 results, both done, still gives the timeout text.
        /// </summary>
        private void Instance_DeviceFastSceneEvent(object source, MelsaLix.FastSceneEvent e)
        {
            List<string> failedDeviceIds = new List<string>();
            string dialogContent = "";

            foreach (var item in e.GetInfo())
            {
                if (!item.CommandDone)
                {
                    failedDeviceIds.Add(item.deviceID);
                }
            }
            // Duplicates are removed, but only whether the list is empty is used below.
            failedDeviceIds = failedDeviceIds.Distinct().ToList();

            if (failedDeviceIds.Count > 0)
            {
                dialogContent = activity.Resources.GetString(Resource.String.serverErrorCloudChannel);
            }
            else
            {
                dialogContent = activity.Resources.GetString(Resource.String.senarioPlaceChangeDeviceError);
            }

            if (e.GetInfo().Count < adapter.currentCommandTotalCount)
            {
                dialogContent = activity.Resources.GetString(Resource.String.senarioTimeOutExpire);
            }

            activity.RunOnUiThread(() =>
            {
                ((HomeActivity)activity).Loader(false);
                var intent = new Android.Content.Intent(activity, typeof(DialogActivity));
                Models.DialogModel model = new Models.DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    F_ButtonType = NordaDor.ButtonType.Ok,
                    F_Content = dialogContent,
                    F_FloatingMode = true
                };

                // The dialog model is stored with DBContext.SetObjectKeeper before the activity is
                // started; the intent itself carries no extras.
                DBContext.SetObjectKeeper(model);
                activity.StartActivity(intent);
            });
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.SmartFragment, container, false);

            FindView(view);
            FillSenarioList();

            TypefaceUtil typefaceUtil = new TypefaceUtil(activity);
            typefaceUtil.setFontTest(true, view);

            return view;
        }

        public void FillSenarioList()
        {
            // An empty result shows the placeholder and creates no adapter, so adapter keeps
            // whatever value it held before.
            senarioList = DB_Scene.GetScenesByPlace(StorageHelper.SetSpinnerItemSelected().F_ID).OrderBy(x => x.F_Index).ToList();

            if (senarioList.Count == 0)
            {
                rvSenario.Visibility = ViewStates.Gone;
                llNoSenario.Visibility = ViewStates.Visible;
            }
            else
            {
                llNoSenario.Visibility = ViewStates.Gone;
                rvSenario.Visibility = ViewStates.Visible;

                adapter = new SenarioAdapter(activity, senarioList);

                myItemTouchHelper = new MyItemTouchHelper_Scene(adapter, this);
                itemTouchHelper = new Android.Support.V7.Widget.Helper.ItemTouchHelper(myItemTouchHelper);
                // Created detached, so dragging stays off until SetSortMode(true) attaches it to
                // rvSenario.
                itemTouchHelper.AttachToRecyclerView(null);

                var mLayoutManager = new LinearLayoutManager(activity, LinearLayoutManager.Vertical, false);
                rvSenario.SetLayoutManager(mLayoutManager);
                rvSenario.SetAdapter(adapter);
            }
        }

        private void FindView(View view)
        {
            llNoSenario = view.FindViewById<LinearLayout>(Resource.Id.llNoSenario);
            rvSenario = view.FindViewById<RecyclerView>(Resource.Id.rvSenario);
        }

        /// <summary>
        /// Leaves the touch helper alone when the list was empty and no helper exists. Turning sort
        /// off saves the order through ChangingDone before detaching the helper.
        /// </summary>
        public void SetSortMode(bool sort)
        {
            sortMode = sort;
            if (adapter != null)
            {
                adapter.SetSortMode(sort);
            }

            if (itemTouchHelper != null)
            {
                if (sort)
                {
                    itemTouchHelper.AttachToRecyclerView(rvSenario);
                }
                else
                {
                    ChangingDone();
                    itemTouchHelper.AttachToRecyclerView(null);
                }

            }
        }
        /// <summary>
        /// Rewrites F_Index as 0 to n-1 in the current order of senarioList and saves each scene,
        /// so indexes 2, 5 and 9 become 0, 1 and 2. It then refreshes the adapter with the same
        /// list.
        /// </summary>
        public void ChangingDone()
        {
            if (senarioList != null)
            {
                for (int i = 0; i < senarioList.Count; i++)
                {
                    senarioList[i].F_Index = i;
                    DB_Scene.AddOrUpdate(senarioList[i]);
                }
                adapter.UpdateList(senarioList);
            }
        }


    }
}
