/*
 * Screen for building or editing a scene, which is a list of device commands for the current
 * place. It runs in one of two modes. Database mode loads commands by scene ID and saves them back
 * as a scene record. Device-scene mode takes commands as JSON and returns the edited list to its
 * caller. After the first layout pass it builds the category strip and, half a second later, runs
 * Init to mark categories and open the first one. Commands gather in sceneItems and are reduced to
 * one per device and F_Extra1 by GetFinalCommandList when saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using MelsaLix;
using MelsaLix.Models.DbModel;
using JalsaNor.Adapter.Base;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Interface;
using JalsaNor.Models;
using JalsaNor.Objects;
using JalsaNor.Constants;

namespace JalsaNor.Controller
{
    /// <summary>
    /// ConfigurationChanges = Orientation makes Android deliver orientation changes to the running
    /// activity instead of recreating it, so sceneItems and the built views survive.
    /// </summary>
    [Activity(Label = "SenarioActivity", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation)]
    public class SenarioActivity : BaseActivity, CustomToolbar.IOnToolbarClick, IOnListItemSelected, ViewTreeObserver.IOnGlobalLayoutListener
    {
        LinearLayout llDeviceList, llToolbar, llLoader;
        /// <summary>
        /// Scene ID from the "ID" extra; 0 means a new scene in database mode.
        /// </summary>
        int senarioID;
        /// <summary>
        /// Devices of the currently opened category, refilled on each ItemSelected call.
        /// </summary>
        List<T_Device> deviceList;
        CustomToolbar toolbar;
        /// <summary>
        /// Working command list, shared with the device rows through AddSceneItem, GetSceneItemList
        /// and ClearSceneItems. It may hold several commands for the same device until
        /// GetFinalCommandList reduces them.
        /// </summary>
        public List<T_SceneCommands> sceneItems = new List<T_SceneCommands>();
        Button btnDelete;
        CustomLoader loader;
        public CustomBaseAdapter<SenarioModel> adapter { get; set; }
        RecyclerView rvDeviceType;
        public List<SenarioModel> sceneCategory { get; set; }
        /// <summary>
        /// Set by the first command Init handles, so only that command opens a category.
        /// </summary>
        bool findselectedCategory;
        CustomNoItem noItem;
        /// <summary>
        /// Holds only the most recently created device row; each row is also owned by llDeviceList.
        /// </summary>
        CustomDevice_Senario device_scene;
        /// <summary>
        /// JSON list of commands passed in by the caller; null or empty selects database mode
        /// everywhere it is checked.
        /// </summary>
        string DeviceSceneCommand;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            SetContentView(Resource.Layout.Scene);

            // With no "ID" extra this defaults to 0, which Init and the save path treat as a new
            // scene.
            senarioID = Intent.GetIntExtra("ID", 0);
            DeviceSceneCommand = Intent.GetStringExtra("deviceSceneCommand");

            // Toolbar and loader are created before FindView, because FindView adds them to their
            // containers.
            toolbar = new CustomToolbar(this, this, NordaDor.toolbarType.cancel_save, 0);
            loader = new CustomLoader(this);
            FindView();
            // Registers for global layout so the category strip can be sized from the measured
            // RecyclerView.
            Listener();
        }

        void Listener()
        {
            var vto = rvDeviceType.ViewTreeObserver;
            vto.AddOnGlobalLayoutListener(this);
        }

        /// <summary>
        /// Builds the horizontal category strip; the adapter gets the measured width and height so
        /// items can be sized to the strip. ChangeCategorySelect and ItemSelected both use the
        /// adapter, so this must run before Init.
        /// </summary>
        private void CreateDeviceTypeList(int width,int height)
        {
            sceneCategory = SenarioModel.GetAll();

            adapter = new CustomBaseAdapter<SenarioModel>(this, sceneCategory, width,height, this, "F_Image");

            LinearLayoutManager linearLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            rvDeviceType.SetLayoutManager(linearLayoutManager);

            rvDeviceType.SetAdapter(adapter);
        }

        /// <summary>
        /// Fills sceneItems from the chosen source, marks every category that has at least one
        /// command, and opens the category of the command with the lowest F_DeviceType. A command
        /// that matches none of the branches still sets findselectedCategory, so no category is
        /// opened on its behalf.
        /// </summary>
        private void Init()
        {
            if (string.IsNullOrEmpty(DeviceSceneCommand))
            {

                // An existing scene: its stored commands are loaded and the delete button is
                // wired. A new scene (ID 0) just opens Switch.
                if (senarioID != 0)
                {
                    // Items are appended, not replacing the list; the second query below reads the
                    // same rows again in device type order.
                    foreach (var item in DB_SceneCommands.GetSceneCommandsBySceneID(senarioID))
                    {
                        sceneItems.Add(item);
                    }

                    // Sorting by F_DeviceType makes the first handled command, the one that opens
                    // a category, the lowest device type. The same four rules appear in
                    // ItemSelected and CheckItemExistInCategory and must stay in step with them.
                    foreach (var scene in DB_SceneCommands.GetSceneCommandsBySceneID(senarioID).OrderBy(x => x.F_DeviceType)) //change for all device Switch, Dimmer, Fan, RGB, Mood, Curtain, AC, TV
                    {
                        if (scene.F_DeviceType < 5 || scene.F_DeviceType == (int)DeviceType.kDeviceTypeUvFan || scene.F_DeviceType == (int)DeviceType.kDeviceTypeRGBStrip || scene.F_DeviceType == (int)DeviceType.kDeviceTypeLock || scene.F_DeviceType == 16) //Switch
                        {
                            ChangeCategorySelect(NordaDor.SceneCategory.Switch, true);
                        }
                        else if (scene.F_DeviceType == (int)DeviceType.kDeviceTypeDCCurtain || scene.F_DeviceType == (int)DeviceType.kDeviceTypeTwoWayCurtain) //Curtain
                        {
                            ChangeCategorySelect(NordaDor.SceneCategory.Curtain, true);
                        }
                        else if (scene.F_DeviceType == 10 || (scene.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && scene.F_Extra1 == 0)) //AC
                        {
                            ChangeCategorySelect(NordaDor.SceneCategory.Ac, true);
                        }
                        else if (scene.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && scene.F_Extra1 == 1) //TV
                        {
                            ChangeCategorySelect(NordaDor.SceneCategory.IR, true);
                        }

                       // Only the first command reaches here with the flag clear; later commands
                       // only mark their category as selected.
                       if(!findselectedCategory)
                       {
                            findselectedCategory = true;
                            if (scene.F_DeviceType < 5 || scene.F_DeviceType == (int)DeviceType.kDeviceTypeUvFan || scene.F_DeviceType == (int)DeviceType.kDeviceTypeRGBStrip || scene.F_DeviceType == (int)DeviceType.kDeviceTypeLock || scene.F_DeviceType == 16) //Switch
                            {
                                ItemSelected((int)NordaDor.SceneCategory.Switch);
                            }
                            else if (scene.F_DeviceType == (int)DeviceType.kDeviceTypeDCCurtain || scene.F_DeviceType == (int)DeviceType.kDeviceTypeTwoWayCurtain) //Curtain
                            {
                                ItemSelected((int)NordaDor.SceneCategory.Curtain);
                            }
                            else if (scene.F_DeviceType == 10 || (scene.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && scene.F_Extra1 == 0)) //AC
                            {
                                ItemSelected((int)NordaDor.SceneCategory.Ac);
                            }
                            else if (scene.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && scene.F_Extra1 == 1) //TV
                            {
                                ItemSelected((int)NordaDor.SceneCategory.IR);
                            }
                        }
                    }
                    // Shown only for a stored scene. If that scene has no commands, no category is
                    // opened, though delete is still offered.
                    btnDelete.Visibility = ViewStates.Visible;
                    btnDelete.Click += BtnDelete_Click;
                }
                else
                {
                    ItemSelected((int)NordaDor.SceneCategory.Switch);
                }

            }
            else
            {
                // In device-scene mode the passed list replaces sceneItems entirely instead of
                // appending to it.
                sceneItems = JsonConvert.DeserializeObject<List<T_SceneCommands>>(DeviceSceneCommand);

                // An empty passed list has nothing to mark, so Switch is opened as the starting
                // category.
                if (sceneItems.Count == 0)
                {
                    ItemSelected((int)NordaDor.SceneCategory.Switch);
                }
                else
                {
                    // Same marking and first-category rules as the database branch, applied to the
                    // passed list.
                    foreach (var scene in sceneItems.OrderBy(x => x.F_DeviceType))
                    {
                        if (scene.F_DeviceType < 5 || scene.F_DeviceType == (int)DeviceType.kDeviceTypeUvFan || scene.F_DeviceType == (int)DeviceType.kDeviceTypeRGBStrip || scene.F_DeviceType == (int)DeviceType.kDeviceTypeLock || scene.F_DeviceType == 16) //Switch
                        {
                            ChangeCategorySelect(NordaDor.SceneCategory.Switch, true);
                        }
                        else if (scene.F_DeviceType == (int)DeviceType.kDeviceTypeDCCurtain || scene.F_DeviceType == (int)DeviceType.kDeviceTypeTwoWayCurtain) //Curtain
                        {
                            ChangeCategorySelect(NordaDor.SceneCategory.Curtain, true);
                        }
                        else if (scene.F_DeviceType == 10 || (scene.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && scene.F_Extra1 == 0)) //AC
                        {
                            ChangeCategorySelect(NordaDor.SceneCategory.Ac, true);
                        }
                        else if (scene.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && scene.F_Extra1 == 1) //TV
                        {
                            ChangeCategorySelect(NordaDor.SceneCategory.IR, true);
                        }

                        if (!findselectedCategory)
                        {
                            findselectedCategory = true;
                            if (scene.F_DeviceType < 5 || scene.F_DeviceType == (int)DeviceType.kDeviceTypeUvFan || scene.F_DeviceType == (int)DeviceType.kDeviceTypeRGBStrip || scene.F_DeviceType == (int)DeviceType.kDeviceTypeLock || scene.F_DeviceType == 16) //Switch
                            {
                                ItemSelected((int)NordaDor.SceneCategory.Switch);
                            }
                            else if (scene.F_DeviceType == (int)DeviceType.kDeviceTypeDCCurtain || scene.F_DeviceType == (int)DeviceType.kDeviceTypeTwoWayCurtain) //Curtain
                            {
                                ItemSelected((int)NordaDor.SceneCategory.Curtain);
                            }
                            else if (scene.F_DeviceType == 10 || (scene.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && scene.F_Extra1 == 0)) //AC
                            {
                                ItemSelected((int)NordaDor.SceneCategory.Ac);
                            }
                            else if (scene.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && scene.F_Extra1 == 1) //TV
                            {
                                ItemSelected((int)NordaDor.SceneCategory.IR);
                            }
                        }
                    }
                }

                // Device scenes are not stored in the database by this screen, so deletion is
                // hidden.
                btnDelete.Visibility = ViewStates.Gone;
            }
            
        }

        /// <summary>
        /// Passes the select flag and category ID to SenarioModel.ChangeValue over the adapter's
        /// list, then refreshes the adapter so the strip redraws.
        /// </summary>
        public void ChangeCategorySelect(NordaDor.SceneCategory categoryID, bool select)
        {
            SenarioModel.ChangeValue(select, sceneCategory, (int)categoryID);
            adapter.RefreshAdapter();
        }

        /// <summary>
        /// Clears a category's selected mark when sceneItems no longer holds any command that falls
        /// into it. It uses the same per-category rules as Init; a category that still has commands
        /// is left as it is.
        /// </summary>
        public void CheckItemExistInCategory(NordaDor.SceneCategory categoryyID)
        {
            switch (categoryyID)
            {
                case NordaDor.SceneCategory.Switch:
                    // Switch rule: device type below 5, or UV fan, RGB strip, lock, or 16.
                    if(sceneItems.Where(x=>x.F_DeviceType< 5 || x.F_DeviceType == (int)DeviceType.kDeviceTypeUvFan || x.F_DeviceType == (int)DeviceType.kDeviceTypeRGBStrip || x.F_DeviceType == (int)DeviceType.kDeviceTypeLock || x.F_DeviceType == 16).ToList().Count == 0)
                    {
                        ChangeCategorySelect(categoryyID, false);
                    }
                    break;
                case NordaDor.SceneCategory.Curtain:
                    if (sceneItems.Where(x => x.F_DeviceType == (int)DeviceType.kDeviceTypeDCCurtain || x.F_DeviceType == (int)DeviceType.kDeviceTypeTwoWayCurtain).ToList().Count == 0)
                    {
                        ChangeCategorySelect(categoryyID, false);
                    }
                    break;
                case NordaDor.SceneCategory.Ac:
                    // AC rule: device type 10, or an IR blaster command whose F_Extra1 is 0. IR
                    // blaster commands with F_Extra1 1 count as IR instead.
                    if (sceneItems.Where(x => x.F_DeviceType == 10 || (x.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && x.F_Extra1 == 0)).ToList().Count == 0)
                    {
                        ChangeCategorySelect(categoryyID, false);
                    }
                    break;
                case NordaDor.SceneCategory.IR:
                    if (sceneItems.Where(x => x.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster && x.F_Extra1 == 1).ToList().Count == 0)
                    {
                        ChangeCategorySelect(categoryyID, false);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Binds the layout's views and places the toolbar and loader created in OnCreate into
        /// their containers.
        /// </summary>
        private void FindView()
        {
            llDeviceList = FindViewById<LinearLayout>(Resource.Id.llDeviceList);
            rvDeviceType = FindViewById<RecyclerView>(Resource.Id.rvDeviceType);
            llToolbar = FindViewById<LinearLayout>(Resource.Id.llToolbar);
            llToolbar.AddView(toolbar);
            btnDelete = FindViewById<Button>(Resource.Id.btnDelete);
            llLoader = FindViewById<LinearLayout>(Resource.Id.llLoader);
            llLoader.AddView(loader);
            noItem = FindViewById<CustomNoItem>(Resource.Id.noItem);
        }

        /// <summary>
        /// Asks for confirmation through a bottom dialog. The dialog model is handed over through
        /// DBContext.SetObjectKeeper before the dialog starts, and the answer returns in
        /// OnActivityResult under bottom_delete.
        /// </summary>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(DialogActivity));
            var model = new DialogModel
            {
                F_DialogPosition = NordaDor.DialogPosition.bottomDialog,
                F_BottomDialogType = NordaDor.BottomDialogType.Delete,
                F_ButtonType = NordaDor.ButtonType.Delete_Cancel,
                F_Content = this.Resources.GetString(Resource.String.delete_swtscene)
            };
            DBContext.SetObjectKeeper(model);
            StartActivityForResult(intent, (int)DialogEnum.bottom_delete);
            OverridePendingTransition(Resource.Drawable.slide_up_fragment, Resource.Drawable.slide_down_fragment);

        }

        /// <summary>
        /// Handles results from the dialogs this screen starts. -1 is Android's RESULT_OK and 0 is
        /// RESULT_CANCELED, and each request code matches the call that started the dialog.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The name dialog confirmed: a T_Scene is built for the current place and saved, and
            // the commands follow in Instance_DbContextEvent.
            if (requestCode == (int)DialogEnum.switch_scene && (int)resultCode == -1) // adding for switch scene
            {
                if (data != null)
                {
                    string sceneName = data.GetStringExtra("SenarioName");
                    var sceneInfo = new T_Scene
                    {
                        F_SceneName = sceneName,
                        F_PlaceID = StorageHelper.SetSpinnerItemSelected(null).F_ID
                    };
                    // Only database mode with a known ID updates an existing scene. In every other
                    // case a new index is computed.
                    if (string.IsNullOrEmpty(DeviceSceneCommand))
                    {

                        if (senarioID != 0)
                        {
                            // Setting F_ID lets AddOrUpdate target the existing scene; its F_Index
                            // is left at the default here.
                            sceneInfo.F_ID = senarioID;
                        }
                        else if (DB_Scene.GetScenesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).Count != 0)
                        {
                            // New scenes go after the highest index in the place; indexes 0, 1 and
                            // 4 give 5. With no scenes in the place, F_Index keeps its default.
                            sceneInfo.F_Index = DB_Scene.GetScenesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).OrderByDescending(x => x.F_Index).FirstOrDefault().F_Index + 1;
                        }
                    }
                    else
                    {
                        // A device scene saved to the app always becomes a new scene, even when an
                        // ID was passed.
                        if (DB_Scene.GetScenesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).Count != 0)
                        {
                            sceneInfo.F_Index = DB_Scene.GetScenesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).OrderByDescending(x => x.F_Index).FirstOrDefault().F_Index + 1;
                        }
                    }

                    // An empty command list is not saved; a warning dialog is shown and the screen
                    // stays open.
                    if (sceneItems.Count > 0)
                    {
                        // Subscribes before AddOrUpdate so the table change raised by this save
                        // reaches the handler, which supplies the stored scene's ID.
                        DBContext.Instance.DbContextEvent += Instance_DbContextEvent;
                        DB_Scene.AddOrUpdate(sceneInfo);
                    }
                    else
                    {
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        var model = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            centerDialogType = NordaDor.CenterDialogType.Warning,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = this.Resources.GetString(Resource.String.warning_saveSwtScene),
                        };
                        DBContext.SetObjectKeeper(model);
                        this.StartActivity(intent);
                    }
                }

            }
            else if (requestCode == (int)DialogEnum.bottom_delete && (int)resultCode == -1)
            {
                // Delete confirmed: commands go first and the scene record only if that succeeds.
                // On success the screen closes.
                try
                {
                    loader.ShowLoader();

                    if (DB_SceneCommands.DeleteCommandsForScene(senarioID))
                    {
                        DB_Scene.DeleteScene(senarioID);
                        loader.HideLoaderOrError();
                        Finish();
                    }
                    else
                    {
                        // If deleting the commands fails, the scene is kept and an error dialog is
                        // shown.
                        Intent intent = new Intent(this, typeof(DialogActivity));
                        var model = new DialogModel
                        {
                            F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                            F_ButtonType = NordaDor.ButtonType.Ok,
                            F_Content = this.Resources.GetString(Resource.String.delete_error),
                            F_FloatingMode=true
                        };
                        DBContext.SetObjectKeeper(model);
                        this.StartActivity(intent);
                    }
                }
                catch (Exception)
                {
                }


            }
            else if (requestCode == (int)DialogEnum.switchDialogAddSceneDevice && (int)resultCode == -1)
            {
                // Result of the IR device dialog. totalCommands says whether the returned command
                // should be kept or its device's TV commands removed.
                int totalCommands = data.GetIntExtra("totalCommands", 0);
                var sceneCommmandJson = data.GetStringExtra("SceneCommand");
                T_SceneCommands sceneCommand = JsonConvert.DeserializeObject<T_SceneCommands>(sceneCommmandJson);

                if (totalCommands > 0)
                {
                    AddSceneItem(sceneCommand);
                    ItemSelected((int)NordaDor.SceneCategory.IR);
                }
                else
                {
                    // Removes only commands for this device whose F_Extra1 equals
                    // DialogBottomIRScene.TV, so other commands of the same device stay. IR is
                    // reopened afterwards in both branches to rebuild its rows.
                    ClearSceneItems(sceneCommand.F_DeviceUID, (int)NordaDor.DialogBottomIRScene.TV);
                    ItemSelected((int)NordaDor.SceneCategory.IR);
                }
            }
            else if (requestCode == (int)DialogEnum.deviceScene && (int)resultCode == -1)
            {
                // "Edit" chosen for a device scene: the reduced list goes back to the caller as
                // JSON under "EditDeviceScene", and this screen closes.
                var list = JsonConvert.SerializeObject(GetFinalCommandList());
                Intent intent = new Intent();
                intent.PutExtra("EditDeviceScene", list);
                SetResult(Result.Ok, intent);
                Finish();
            }
            else if (requestCode == (int)DialogEnum.deviceScene && resultCode == 0)
            {
                // The device-scene dialog returned canceled, and this branch turns it into a save
                // to the app. It asks for a name and continues through the switch_scene path
                // above.
                Intent intent = new Intent(this, typeof(DialogActivity));
                var model = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    centerDialogType = NordaDor.CenterDialogType.EdittextMode,
                    F_Content = this.Resources.GetString(Resource.String.savesceneasswitch),
                    F_ButtonType = NordaDor.ButtonType.Confirm_Cancel,
                    F_FloatingMode = true,
                    F_EditTextTitle = this.Resources.GetString(Resource.String.enterscenename)

                };
                DBContext.SetObjectKeeper(model);
                StartActivityForResult(intent, (int)DialogEnum.switch_scene);
            }
        }

        /// <summary>
        /// Keeps one command per device UID and F_Extra1 pair: the one with the highest F_Extra10.
        /// Groups come out in order of first appearance. Because OrderByDescending is stable, a tie
        /// keeps the command added earliest. For example, two commands for one device with F_Extra1
        /// 0 and F_Extra10 of 1 and 3 leave only the one with 3.
        /// </summary>
        public List<T_SceneCommands> GetFinalCommandList()
        {
            var distinctItems = sceneItems.GroupBy(x => new { x.F_DeviceUID, x.F_Extra1 })
                                  .Select(a => a.AsEnumerable())
                                  .Select(b => b.OrderByDescending(f => f.F_Extra10)).ToList();

            List<T_SceneCommands> finalCommandsList = new List<T_SceneCommands>();
            foreach (var distinctCommand in distinctItems)
            {
                finalCommandsList.Add(distinctCommand.FirstOrDefault());
            }

            return finalCommandsList;
        }

        /// <summary>
        /// Runs once after the scene save. It unsubscribes first, then, for a T_Scene change,
        /// replaces the stored commands of the saved scene with the reduced list. The list is
        /// cleared and the screen closes whatever the change type was.
        /// </summary>
        private void Instance_DbContextEvent(object source, TableChangeEvent e)
        {
            DBContext.Instance.DbContextEvent -= Instance_DbContextEvent;
            var finalCommandsList = GetFinalCommandList();
            if (e.GetInfo().ValutType == typeof(T_Scene))
            {
                var sceneInfo = (T_Scene)e.GetInfo().Value;

                // New commands are written only if clearing the old ones succeeds. Otherwise
                // nothing is written, but the screen still closes.
                if (DB_SceneCommands.DeleteCommandsForScene(sceneInfo.F_ID))
                {
                    foreach (var scenecommand in finalCommandsList)
                    {
                        scenecommand.F_SceneID = sceneInfo.F_ID;
                        // F_Extra10 is reset to 0 before storing; it only serves to rank commands
                        // inside GetFinalCommandList.
                        scenecommand.F_Extra10 = 0;
                        DB_SceneCommands.AddOrUpdate(scenecommand);
                    }
                }
            }
            sceneItems.Clear();
            Finish();
        }

        /// <summary>
        /// Cancel: discards the working list and closes without saving or returning a result.
        /// </summary>
        public void leftIconClicked()
        {
            sceneItems.Clear();
            Finish();
        }

        /// <summary>
        /// Save. In database mode it asks for a scene name, prefilled with the stored name when
        /// editing. In device-scene mode it asks whether to edit the device scene or save it to the
        /// app, and both answers return to OnActivityResult.
        /// </summary>
        public void rightIconClicked()
        {
            if (string.IsNullOrEmpty(DeviceSceneCommand))
            {
                Intent intent = new Intent(this, typeof(DialogActivity));
                var model = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    centerDialogType = NordaDor.CenterDialogType.EdittextMode,
                    F_Content = this.Resources.GetString(Resource.String.savesceneasswitch),
                    F_ButtonType = NordaDor.ButtonType.Confirm_Cancel,
                    F_FloatingMode = true,
                    F_EditTextTitle = this.Resources.GetString(Resource.String.enterscenename)

                };

                if (senarioID != 0)
                { 
                    model.F_EditTextVal =DB_Scene.SceneInfo(senarioID).F_SceneName;
                }

                DBContext.SetObjectKeeper(model);
                StartActivityForResult(intent, (int)DialogEnum.switch_scene);
            }
            else
            {
                Intent intent = new Intent(this, typeof(DialogActivity));
                var model = new DialogModel
                {
                    F_DialogPosition = NordaDor.DialogPosition.centerDialog,
                    centerDialogType = NordaDor.CenterDialogType.Warning,
                    F_Content = this.Resources.GetString(Resource.String.editdevicescene),
                    F_ButtonType = NordaDor.ButtonType.Edit_SaveToApp,
                    F_FloatingMode =false,
                };
                DBContext.SetObjectKeeper(model);
                StartActivityForResult(intent, (int)DialogEnum.deviceScene);
            }
        }

        /// <summary>
        /// Appends without removing earlier commands for the same device; GetFinalCommandList
        /// decides which one is kept.
        /// </summary>
        public void AddSceneItem(T_SceneCommands commands)
        {
            sceneItems.Add(commands);
        }

        /// <summary>
        /// Returns the field itself, so callers that change the list change this screen's working
        /// commands.
        /// </summary>
        public List<T_SceneCommands> GetSceneItemList()
        {
            return sceneItems;
        }

        /// <summary>
        /// Removes every command for the device, whatever its F_Extra1.
        /// </summary>
        public void ClearSceneItems(string deviceUID)
        {
            sceneItems.RemoveAll(x => x.F_DeviceUID == deviceUID);

        }

        /// <summary>
        /// Removes only the device's commands with the given F_Extra1, so commands of the same
        /// device with other values are kept.
        /// </summary>
        public void ClearSceneItems(string deviceUID,int F_Extra1IR)
        {
            sceneItems.RemoveAll(x => x.F_DeviceUID == deviceUID && x.F_Extra1 == F_Extra1IR);

        }

        /// <summary>
        /// Opens a category: it reloads the current place's devices that fall into it, replaces the
        /// rows in llDeviceList, and shows the empty state with a category icon when none match.
        /// The adapter is then told which category is selected, even for an ID no case handles,
        /// which leaves the rows unchanged.
        /// </summary>
        public void ItemSelected(int id)
        {
            switch (id)
            {
                case (int)NordaDor.SceneCategory.Switch:
                    // The device filter repeats the Switch rule used for commands in Init.
                    deviceList = DB_Device.GetDevicesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).Where(x => x.F_DeviceType < 5 || x.F_DeviceType == (int)DeviceType.kDeviceTypeUvFan || x.F_DeviceType == (int)DeviceType.kDeviceTypeRGBStrip || x.F_DeviceType == (int)DeviceType.kDeviceTypeLock || x.F_DeviceType == 16).ToList();
                    llDeviceList.RemoveAllViews();
                    loader.ShowLoader();
                    if (deviceList.Count == 0)
                    {
                        noItem.ChangeIcon(Resource.Drawable.ic_switch_big);
                        noItem.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        noItem.Visibility = ViewStates.Gone;
                        foreach (var device in deviceList)
                        {
                            device_scene = new CustomDevice_Senario(this, device);
                            llDeviceList.AddView(device_scene);
                        }
                    }
                    loader.HideLoaderOrError();
                    break;
                case (int)NordaDor.SceneCategory.Curtain:
                    deviceList = DB_Device.GetDevicesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).Where(x => x.F_DeviceType == (int)DeviceType.kDeviceTypeDCCurtain || x.F_DeviceType == (int)DeviceType.kDeviceTypeTwoWayCurtain).ToList();
                    loader.ShowLoader();
                    llDeviceList.RemoveAllViews();
                    if (deviceList.Count == 0)
                    {
                        noItem.Visibility = ViewStates.Visible;
                        noItem.ChangeIcon(Resource.Drawable.ic_curtain_gray);
                    }
                    else
                    {
                        noItem.Visibility = ViewStates.Gone;
                        foreach (var device in deviceList)
                        {
                            device_scene = new CustomDevice_Senario(this, device);
                            llDeviceList.AddView(device_scene);
                        }
                    }
                    loader.HideLoaderOrError();

                    break;
                case (int)NordaDor.SceneCategory.Ac:
                    // The AC list includes every IR blaster, whatever its commands' F_Extra1, plus
                    // devices of type 10; rows are built in AC mode.
                    deviceList = DB_Device.GetDevicesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).Where(x => x.F_DeviceType == 10 || x.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster).ToList();
                    loader.ShowLoader();
                    llDeviceList.RemoveAllViews();
                    if (deviceList.Count == 0)
                    {
                        noItem.Visibility = ViewStates.Visible;
                        noItem.ChangeIcon(Resource.Drawable.ic_ac);
                    }
                    else
                    {
                        noItem.Visibility = ViewStates.Gone;
                        foreach (var device in deviceList)
                        {
                            device_scene = new CustomDevice_Senario(this, device, NordaDor.IRCategory.AC);
                            llDeviceList.AddView(device_scene);
                        }
                    }
                    loader.HideLoaderOrError();
                    break;
                case (int)NordaDor.SceneCategory.IR:
                    // IR lists only IR blasters, with rows built in TV mode, so an IR blaster
                    // shows up under both AC and IR.
                    deviceList = DB_Device.GetDevicesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID).Where(x =>x.F_DeviceType == (int)DeviceType.kDeviceTypeIRBlaster).ToList();
                    loader.ShowLoader();
                    llDeviceList.RemoveAllViews();
                    if (deviceList.Count == 0)
                    {
                        noItem.Visibility = ViewStates.Visible;
                        noItem.ChangeIcon(Resource.Drawable.ic_tv);
                    }
                    else
                    {
                        noItem.Visibility = ViewStates.Gone;
                        foreach (var device in deviceList)
                        {
                            device_scene = new CustomDevice_Senario(this, device, NordaDor.IRCategory.TV);
                            llDeviceList.AddView(device_scene);
                        }
                    }
                    loader.HideLoaderOrError();
                    break;
            }
            adapter.ItemSelected(id);
        }

        /// <summary>
        /// Runs once the RecyclerView has a measured size; the listener is removed first so later
        /// layouts do not rebuild the strip.
        /// </summary>
        public void OnGlobalLayout()
        {
            rvDeviceType.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            int width = rvDeviceType.MeasuredWidth;
            int height = rvDeviceType.MeasuredHeight;
            CreateDeviceTypeList(width, height);
            // Init waits 500 ms on a background thread and then runs on the UI thread, since it
            // changes views. By then the adapter from CreateDeviceTypeList exists.
            new Thread(new ThreadStart(delegate
            {
                Thread.Sleep(500);
                RunOnUiThread(() =>
                {
                    Init();
                    // After Init has added the device rows, the font setup runs with the values
                    // shown.
                    TypefaceUtil typefaceUtil = new TypefaceUtil(this);
                    typefaceUtil.setFontTest(false, null);
                });
            })).Start();
        }

        public void rightIcon2Clicked()
        {

        }
    }
}
