/*
 * Lets the user build the list of IR commands that one scene command sends to one device, then
 * returns that list to the caller. OnCreate reads the device ID, the last list index and a JSON
 * scene command from the intent, and takes any saved commands from its F_Extra11 field. The user
 * picks a command in the TV or DIY tab fragment and adds it with the button, up to the cap of 20.
 * The RecyclerView adapter shares the same list. The toolbar's left icon writes the list back into
 * the scene command, sets it as the activity result and closes.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using JalsaNor.Adapter;
using JalsaNor.Fragments;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static JalsaNor.Adapter.IRCommadsAdapter;

namespace JalsaNor.Controller.Scene
{
	[Activity(Label = "AddIRCommandsActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize)]
	public class AddIRCommandsActivity : FragmentActivity, CustomToolbar.IOnToolbarClick, View.IOnClickListener, IAllIRCommandDeleted
	{
		CustomToolbar customToolbar;
		Button btnAddCommand;
		ViewPager viewPager;
		TabLayout tabLayout;
		RecyclerView rvCommands;

		RoomAdapter adapter;
		IRCommadsAdapter cmdadapter;

		List<IRCommandModel> irCommands = new List<IRCommandModel>();
		TypefaceUtil typeface;

		int deviceID, sceneCommandListLastIndex;

		T_Device device;
		T_SceneCommands sceneCommands;

		CustomNoItem noItem;

		AddCommandFragment TVFragment;
		AddCommandFragment DIYFragment;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.scene_add_commands);

			// A missing extra gives device ID 0, and DB_Device.DeviceInfo is still queried with
			// it.
			deviceID = Intent.GetIntExtra("deviceID", 0);
			device = DB_Device.DeviceInfo(deviceID);
			sceneCommandListLastIndex = Intent.GetIntExtra("sceneCommandListLastIndex", 0);
			var sceneCommand = Intent.GetStringExtra("sceneCommand");
			// The literal text "null", which JsonConvert produces for a null object, marks a new
			// scene command rather than an edit of an existing one.
			if (sceneCommand != "null")
			{
				sceneCommands = JsonConvert.DeserializeObject<T_SceneCommands>(sceneCommand);
				if (sceneCommands != null && sceneCommands.F_Extra11 != null)
				{
					// If F_Extra11 is null the list stays empty, so the placeholder remains
					// visible.
					irCommands = JsonConvert.DeserializeObject<List<IRCommandModel>>(sceneCommands.F_Extra11);
				}
			}
			else
			{
				// A new command takes its device UID and type from the looked-up device.
				sceneCommands = new T_SceneCommands()
				{
					F_DeviceUID = device.F_DeviceUID,
					F_DeviceType = device.F_DeviceType,
					F_Extra1 = 1
				};
			}

			FindView();
			// The right icon is hidden because rightIconClicked does nothing.
			customToolbar.ChangeVisibilityIconText(customToolbar.ivRight, ViewStates.Invisible);
			noItem.ChangeIcon(Resource.Drawable.ic_no_scene_commands);
			Listener();
			Init();
		}

		private void Listener()
		{
			btnAddCommand.SetOnClickListener(this);
		}

		private void Init()
		{
			customToolbar.SetInterfaceListener(this);

			adapter = new RoomAdapter(SupportFragmentManager, this);

			IRFunctionTypeModel model = new IRFunctionTypeModel(this);
			// Tab order matters: TV is index 0 and DIY index 1, which OnClick maps back to these
			// fragments through SelectedTabPosition.
			TVFragment = new AddCommandFragment(this, model.GetAllTVFunctionType(), IRDeviceModel.SubDeviceType.TV);
			DIYFragment = new AddCommandFragment(this, model.GetAllDIYFunctionType(device), IRDeviceModel.SubDeviceType.Other);

			adapter.AddFragmnet(TVFragment, "TV");
			adapter.AddFragmnet(DIYFragment, "DIY");
			viewPager.Adapter = adapter;
			viewPager.Adapter.NotifyDataSetChanged();

			tabLayout.SetupWithViewPager(viewPager);
			// Custom tab views can only be set after SetupWithViewPager has created the tabs.
			for (int i = 0; i < tabLayout.TabCount; i++)
			{
				var tab = tabLayout.GetTabAt(i);
				tab.SetCustomView(adapter.getTabView(i, 18));
			}

			typeface = new TypefaceUtil(this);
			typeface.setFontTest(false, null);

			// The adapter is given this activity as the callback it uses to show the placeholder
			// again once every command is deleted.
			cmdadapter = new IRCommadsAdapter(this, irCommands, device, this);
			LinearLayoutManager layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);

			rvCommands.SetLayoutManager(layoutManager);
			rvCommands.SetAdapter(cmdadapter);

			if (irCommands.Count != 0)
			{
				noItem.Visibility = ViewStates.Gone;
			}
		}

		private void FindView()
		{
			customToolbar = FindViewById<CustomToolbar>(Resource.Id.customtoolbar);
			btnAddCommand = FindViewById<Button>(Resource.Id.btnAddWifiDevice);
			viewPager = FindViewById<ViewPager>(Resource.Id.container);
			tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
			rvCommands = FindViewById<RecyclerView>(Resource.Id.rvCommands);
			noItem = FindViewById<CustomNoItem>(Resource.Id.viewNoItem);
		}

		public void leftIconClicked()
		{
			// Leaving through the toolbar always returns Result.Ok with the current list, even
			// when nothing changed.
			AddItem();
			Finish();
		}

		public void rightIconClicked()
		{
		}

		public void OnClick(View v)
		{
			switch (v.Id)
			{
				case Resource.Id.btnAddWifiDevice:
					// With 20 or more commands, nothing is added and a one-button dialog is shown
					// instead.
					if (irCommands.Count < 20)
					{
						IRCommandModel cmdNew;
						if (tabLayout.SelectedTabPosition == 0)
						{
							cmdNew = TVFragment.GetData();
							irCommands.Add(cmdNew);
						}
						else if (tabLayout.SelectedTabPosition == 1)
						{
							cmdNew = DIYFragment.GetData();
							irCommands.Add(cmdNew);
						}
						// Any tab position other than 0 or 1 adds nothing, but the list is still
						// refreshed.
						cmdadapter.UpdateList(irCommands);
						rvCommands.ScrollToPosition(irCommands.Count - 1);
						noItem.Visibility = ViewStates.Gone;
					}
					else
					{
						Intent i = new Intent(this, typeof(DialogActivity));
						DialogModel model = new DialogModel
						{
							F_DialogPosition = NordaDor.DialogPosition.centerDialog,
							F_ButtonType = NordaDor.ButtonType.Ok,
							F_Content = Resources.GetString(Resource.String.scene_ircommands_out_off_14),
						};
						// The dialog's model reaches DialogActivity through
						// DBContext.SetObjectKeeper rather than through intent extras.
						DBContext.SetObjectKeeper(model);
						StartActivity(i);
					}
					break;
			}
		}

		void AddItem()
		{
			// The stored index is one past the index the caller passed in. For example, a last
			// index of 4 is saved as F_Extra10 = 5.
			sceneCommandListLastIndex++;
			sceneCommands.F_Extra10 = sceneCommandListLastIndex;
			sceneCommands.F_Extra11 = JsonConvert.SerializeObject(irCommands);
			Intent intent = new Intent();
			// The caller must read the keys "totalCommands" and "SceneCommand". Note that the
			// capital S differs from the incoming "sceneCommand" key.
			intent.PutExtra("totalCommands", irCommands.Count);
			intent.PutExtra("SceneCommand", JsonConvert.SerializeObject(sceneCommands));
			SetResult(Result.Ok, intent);
		}

		public void AllIRCommandDeleted()
		{
			noItem.Visibility = ViewStates.Visible;
		}

        public void rightIcon2Clicked()
        {
           
        }
    }
}
