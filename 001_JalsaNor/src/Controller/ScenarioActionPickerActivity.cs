/*
 * Lets the user choose scene commands for one channel of a device and sends them to the device
 * through UAPClient. OnCreate reads the device, channel and scene type from the launching intent
 * and subscribes to UAPClient's scene-management event; OnDestroy unsubscribes. Three flows share
 * one progress ring and one check/cross result icon. The first writes the commands of a stored
 * scene item by item on a worker thread. The second reads every scene item back from the device
 * through events and hands the built commands to SenarioActivity, and the third writes back
 * whatever that activity returns. Worker threads and the event handler share fields such as
 * errorsending, sceneList and totalsceneitems.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using JalsaNor.Adapter;
using JalsaNor.Controller.Base;
using JalsaNor.Helpers;
using JalsaNor.Interface;
using JalsaNor.Objects;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.PropertyModel;

namespace JalsaNor.Controller
{
    /// <summary>
    /// SingleTask launch mode keeps one instance in its task. Listing Orientation and ScreenSize in
    /// ConfigurationChanges means rotation does not recreate the activity, so the fields below
    /// survive it.
    /// </summary>
    [Activity(Label = "ScenarioActionPickerActivity", Theme = "@style/FloatingModalTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTask, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ScenarioActionPickerActivity : BaseActivity, View.IOnClickListener, IOnListItemSelected
    {
        ImageView ivIcon, ivMessage;
        TextView tvName;
        LinearLayout llButtons;
        Button btnUseSceneExist, btnCheckDeviceScene, btnDeleteDeviceScene, btnBackOrChooseScene;
        RecyclerView rvScenes;
        RelativeLayout rlScene;
        /// <summary>
        /// firstSceneLoading makes the scene list adapter get built only once. SceneSelected turns
        /// btnBackOrChooseScene from a back button into a send button.
        /// </summary>
        bool firstSceneLoading, SceneSelected;
        DeviceScene_SceneAdapter adapter;
        CircularRoundProgress progress;
        /// <summary>
        /// selectedSceneID comes from ItemSelected. channelNO comes from the intent and goes into
        /// every model sent to the device.
        /// </summary>
        int selectedSceneID, channelNO;
        T_Device device;
        /// <summary>
        /// Cast straight from the integer SceneType extra and copied into the State of every model
        /// this activity sends.
        /// </summary>
        DeviceScenarioModel.ScenarioTypeOfState sceneType;
        /// <summary>
        /// Set by a worker thread when a write fails, and by the event handler when a
        /// CurrentSceneSetting read reports Failed. It is reset to false before each write run.
        /// </summary>
        bool errorsending;


        /// <summary>
        /// Scene items received from the device during a read, keyed by their scene number. It is
        /// concurrent because event callbacks fill it while other threads read its count.
        /// </summary>
        private ConcurrentDictionary<int, DeviceScenarioModel.SceneItemStructure> sceneList
            = new ConcurrentDictionary<int, DeviceScenarioModel.SceneItemStructure>();

        /// <summary>
        /// Makes sure only one ReadAll event per read starts the item-by-item read in
        /// ReadAllSceneCommands. ReadSceneInfo resets it.
        /// </summary>
        bool sceneCommandInProgress;

        /// <summary>
        /// Number of scene ids the device reported in its ReadAll reply. When sceneList reaches
        /// this count, the read is complete.
        /// </summary>
        int totalsceneitems;

        /// <summary>
        /// Commands returned by SenarioActivity, to be written to the device by EditSceneItems. It
        /// is cleared before a new read starts.
        /// </summary>
        public List<T_SceneCommands> EditSceneCommandList = null;
        


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Layout_ScenarioActionPicker);

            // Extras given by the launching activity. A missing ChannelNO or SceneType falls back
            // to 0.
            string deviceName = Intent.GetStringExtra("SwitchName");
            bool iconOn = Intent.GetBooleanExtra("IconOn", false);
            string deviceUID = Intent.GetStringExtra("DeviceUID");
            channelNO = Intent.GetIntExtra("ChannelNO", 0);


            int scenetype = Intent.GetIntExtra("SceneType", 0);
            sceneType = (DeviceScenarioModel.ScenarioTypeOfState)scenetype;

            // The device record is looked up once. Its F_DeviceUID tags outgoing models and
            // filters incoming events.
            device = DB_Device.DeviceInfo(deviceUID);


            // Views must be found before Listener attaches click handlers and before the name and
            // icon below are set.
            FindView();

            Listener();

            
            // From here on, scene replies from UAPClient reach Instance_DeviceSceneManagementEvent
            // until OnDestroy calls DismissEvent.
            SetEvent();



            tvName.Text = deviceName;
            ivIcon.SetImageResource(iconOn ? Resource.Mipmap.ioson : Resource.Mipmap.iosoff);

            TypefaceUtil _type = new TypefaceUtil(this);
            _type.setFontTest(false, null);

        }

        void SetEvent()
        {
            // Each SetEvent needs a matching DismissEvent. Otherwise the singleton client keeps a
            // reference to this activity after it is destroyed.
            UAPClient.Instance.DeviceSceneManagementEvent += Instance_DeviceSceneManagementEvent;
        }

        void DismissEvent()
        {
            UAPClient.Instance.DeviceSceneManagementEvent -= Instance_DeviceSceneManagementEvent;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnBackOrChooseScene:
                    
                    // Once ItemSelected has run, the button sends the chosen scene. Before that,
                    // it closes the scene list and shows the main buttons again.
                    if (SceneSelected)
                    {
                            errorsending = false;
                            // Device calls block and are paced with sleeps, so they run on a
                            // worker thread. Every view change goes back through RunOnUiThread.
                            new Thread(new ThreadStart(delegate {


                                // The stored commands of the picked scene. Each one may expand
                                // into several device items below.
                                var sceneCommandList = DB_SceneCommands.GetSceneCommandsBySceneID(selectedSceneID);

                                DeviceScenarioModel setCurrentDeviceSceneModel = new DeviceScenarioModel();
                                setCurrentDeviceSceneModel.deviceID = device.F_DeviceUID;
                                setCurrentDeviceSceneModel.TypeOfSetting = DeviceScenarioModel.ScenarioTypeOfSetting.CurrentSceneSetting;
                                setCurrentDeviceSceneModel.ModeOfSetting = DeviceScenarioModel.ScenarioModeOfSetting.Write;
                                setCurrentDeviceSceneModel.Channel = channelNO;
                                setCurrentDeviceSceneModel.State = sceneType;
                                // First a CurrentSceneSetting Write with no item is sent for the
                                // channel and state. A return of 1 counts as success here. Any
                                // other value shows the cross icon and sends nothing more.
                                var setcurrentscene = UAPClient.Instance.ReadModifyDeviceSceneFeatures(setCurrentDeviceSceneModel);

                                if (setcurrentscene == 1)
                                {
                                    Thread.Sleep(500);
                                    
                                    int currentsceneNumber = 0;
                                    int i = 0;



                                    // The same model is reused for every item. From here on it
                                    // carries Read mode, with CurrentSceneNumber and ItemStructure
                                    // set per item.
                                    setCurrentDeviceSceneModel.ModeOfSetting = DeviceScenarioModel.ScenarioModeOfSetting.Read;



                                    foreach (var item in sceneCommandList)
                                    {
                                        // Progress is taken before command i is sent. With 3
                                        // commands the ring shows 0, 33 and 66, and the check icon
                                        // replaces it after the last one.
                                        var percent = (int)(((float)i * 100) / sceneCommandList.Count);
                                        List<DeviceScenarioModel.SceneItemStructure> itemList = UAPClient.Instance.GetSceneItemForDevice(item);
                                        foreach (var item2 in itemList)
                                        {
                                            // Item numbers run from 0 and only go up after a
                                            // successful send, so they stay consecutive across all
                                            // commands of the scene.
                                            setCurrentDeviceSceneModel.CurrentSceneNumber = currentsceneNumber;
                                            setCurrentDeviceSceneModel.ItemStructure = item2;
                                            var setvalue = UAPClient.Instance.ReadModifyDeviceSceneFeatures(setCurrentDeviceSceneModel);

                                            if (setvalue == 1)
                                            {
                                                currentsceneNumber++;

                                                RunOnUiThread(() => {

                                                    llButtons.Visibility = ViewStates.Gone;
                                                    rlScene.Visibility = ViewStates.Gone;
                                                    progress.Visibility = ViewStates.Visible;
                                                    progress.setProgress(percent);
                                                });


                                            }
                                            else
                                            {
                                                errorsending = true;
                                                // This break leaves only the inner loop. The
                                                // errorsending check after i++ then stops the outer
                                                // loop.
                                                break;
                                            }

                                            // Consecutive item sends to the device are spaced half
                                            // a second apart.
                                            Thread.Sleep(500);
                                        }
                                        i++;
                                        if (errorsending)
                                            break;

                                        // The check icon shows only when the loop has passed
                                        // through every command without an error.
                                        if (i == sceneCommandList.Count)
                                        {

                                            RunOnUiThread(() => {
                                                progress.Visibility = ViewStates.Gone;
                                                ivMessage.Visibility = ViewStates.Visible;
                                                SetCheckSymbol(ivMessage, true);
                                            });

                                        }
                                    }
                                }
                                else
                                {
                                    RunOnUiThread(() => {
                                        progress.Visibility = ViewStates.Gone;
                                        ivMessage.Visibility = ViewStates.Visible;
                                        SetCheckSymbol(ivMessage, false);
                                    });
                                }


                                // Also covers a failure reported by the event handler during the
                                // run, since that handler sets the same flag.
                                if (errorsending)
                                {

                                    RunOnUiThread(() => {
                                        progress.Visibility = ViewStates.Gone;
                                        ivMessage.Visibility = ViewStates.Visible;
                                        SetCheckSymbol(ivMessage, false);
                                    });

                                }

                            })).Start();

                    }
                    else
                    {
                        rlScene.Visibility = ViewStates.Gone;
                        llButtons.Visibility = ViewStates.Visible;
                    }

                    break;
                case Resource.Id.btnCheckDeviceScene:

                    // Clears results of any earlier read or edit, so the item count check in the
                    // event handler starts from empty.
                    sceneList.Clear();
                    if (EditSceneCommandList != null)
                        EditSceneCommandList.Clear();
                    // Only sends the request. The results come back through
                    // Instance_DeviceSceneManagementEvent.
                    ReadSceneInfo();

                    break;
                case Resource.Id.btnDeleteDeviceScene:
                    new Thread(new ThreadStart(delegate ()
                    {


                        // Sends the same CurrentSceneSetting Write that starts a scene write, with
                        // no items after it. The outcome shows as the check or cross icon.
                        DeviceScenarioModel _deviceSceneStruct = new DeviceScenarioModel();
                        _deviceSceneStruct.deviceID = device.F_DeviceUID;
                        _deviceSceneStruct.TypeOfSetting = DeviceScenarioModel.ScenarioTypeOfSetting.CurrentSceneSetting;
                        _deviceSceneStruct.ModeOfSetting = DeviceScenarioModel.ScenarioModeOfSetting.Write;
                        _deviceSceneStruct.Channel = channelNO;
                        _deviceSceneStruct.State = sceneType;

                        var resultread =UAPClient.Instance.ReadModifyDeviceSceneFeatures(_deviceSceneStruct);

                        if (resultread == 1)
                        {
                            RunOnUiThread(() => {

                                progress.Visibility = ViewStates.Gone;
                                llButtons.Visibility = ViewStates.Gone;
                                ivMessage.Visibility = ViewStates.Visible;
                                SetCheckSymbol(ivMessage, true);
                            });
                        }
                        else
                            RunOnUiThread(() => {

                                progress.Visibility = ViewStates.Gone;
                                llButtons.Visibility = ViewStates.Gone;
                                ivMessage.Visibility = ViewStates.Visible;
                                SetCheckSymbol(ivMessage, false);
                            });

       })).Start();

                    break;
                case Resource.Id.btnUseSceneExist:
                    // The scenes of the place returned by StorageHelper are loaded into the list
                    // once. Later taps only show the list panel again.
                    if (!firstSceneLoading)
                    {
                        var scenes = DB_Scene.GetScenesByPlace(StorageHelper.SetSpinnerItemSelected(null).F_ID);
                        // The activity is passed as the IOnListItemSelected listener, so a tap on
                        // a scene calls ItemSelected.
                        adapter = new DeviceScene_SceneAdapter(this, scenes, this);
                        LinearLayoutManager llm = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
                        rvScenes.SetLayoutManager(llm);
                        rvScenes.SetAdapter(adapter);
                        firstSceneLoading = true;
                    }
                    rlScene.Visibility = ViewStates.Visible;
                    llButtons.Visibility = ViewStates.Gone;
                    break;
            }
        }

        

        /// <summary>
        /// Asks the device for all scenes on this channel and state in ReadAll mode. The reply
        /// arrives as a ReadAll event, which starts ReadAllSceneCommands.
        /// </summary>
        public void ReadSceneInfo()
        {


            DeviceScenarioModel _deviceSceneStruct = new DeviceScenarioModel();
            _deviceSceneStruct.deviceID = device.F_DeviceUID;
            _deviceSceneStruct.TypeOfSetting = DeviceScenarioModel.ScenarioTypeOfSetting.DeviceSceneSetting;
            _deviceSceneStruct.ModeOfSetting = DeviceScenarioModel.ScenarioModeOfSetting.ReadAll;
            _deviceSceneStruct.Channel = channelNO;
            _deviceSceneStruct.State = sceneType;

            // Resets the read guard and expected count before the request goes out, so the coming
            // ReadAll event can start a new item read.
            sceneCommandInProgress = false;
            totalsceneitems = 0;

            new Thread(new ThreadStart(delegate {

                var resultread = UAPClient.Instance.ReadModifyDeviceSceneFeatures(_deviceSceneStruct);
           
            })).Start();

        }

        private void Instance_DeviceSceneManagementEvent(object source, SceneManagementPropertyEvent e)
        {

            // Events for other devices are ignored. Only events matching this activity's device
            // UID are handled.
            if (e.GetInfo().deviceID == device.F_DeviceUID)
            {
                if (e.GetInfo().TypeOfSetting == DeviceScenarioModel.ScenarioTypeOfSetting.CurrentSceneSetting)
                {
                    // A failed CurrentSceneSetting read marks the running write as failed. The
                    // worker thread picks this up through errorsending.
                    if (e.GetInfo().ModeOfSetting == DeviceScenarioModel.ScenarioModeOfSetting.Read)
                        if (e.GetInfo().ModifyOperationResult == DeviceScenarioModel.OperationResult.Failed)
                            errorsending = true;
                }

                if (e.GetInfo().TypeOfSetting == DeviceScenarioModel.ScenarioTypeOfSetting.DeviceSceneSetting)

                {
                    if (e.GetInfo().ModeOfSetting == DeviceScenarioModel.ScenarioModeOfSetting.ReadAll)
                    {

                        // A ReadAll reply always clears the collected items. Only the first reply
                        // after ReadSceneInfo starts reading them, because of the guard.
                        sceneList.Clear();
                       
                        var info = e.GetInfo();

                        if (!sceneCommandInProgress)
                        {
                            sceneCommandInProgress = true;
                            ReadAllSceneCommands(info);
                        }
                    }

                    if (e.GetInfo().ModeOfSetting == DeviceScenarioModel.ScenarioModeOfSetting.Read)
                    {
                        if (e.GetInfo().ItemStructure != null)
                        {
                            // Items are keyed by scene number. If a number arrives twice, the
                            // update delegate returns the existing value, so the first item
                            // received is kept.
                            sceneList.AddOrUpdate(e.GetInfo().CurrentSceneNumber, e.GetInfo().ItemStructure,
                           (key, itemvalue) =>
                           {
                               return itemvalue;
                           });

                            System.Console.WriteLine("Receieved Scene " + e.GetInfo().CurrentSceneNumber.ToString());

                        }
                        else
                        {
                            System.Console.WriteLine("Receieved Scene null " + e.GetInfo().CurrentSceneNumber.ToString());


                        }

                        // For example, if the device reported 4 scene ids, commands are built only
                        // once the fourth distinct item has been stored. Null items never add to
                        // the count.
                        if (sceneList.Count == totalsceneitems)
                        {
                            System.Console.WriteLine("Analyze Scene Commands");

                            List<DeviceScenarioModel.SceneItemStructure> itemsList = new List<DeviceScenarioModel.SceneItemStructure>();

                            foreach (var item in sceneList)
                            {
                                itemsList.Add(item.Value);
                            }


                            // Turns the raw device items into scene commands. These are passed to
                            // SenarioActivity as JSON under deviceSceneCommand.
                            var deviceseneCommandList = UAPClient.Instance.SceneCommandCreator(itemsList);


                            Intent intent = new Intent(this, typeof(SenarioActivity));
                            intent.PutExtra("deviceSceneCommand", JsonConvert.SerializeObject(deviceseneCommandList));
                            // Request code 200 brings the edited result back through
                            // OnActivityResult.
                            StartActivityForResult(intent, 200);

                            RunOnUiThread(() =>
                            {
                                progress.Visibility = ViewStates.Gone;
                                llButtons.Visibility = ViewStates.Visible;
                                

                                    });
                        }

                        // This runs on every Read event. With 4 expected items and 3 stored, the
                        // ring shows 75. The zero check avoids a division by zero before the count
                        // is known.
                        RunOnUiThread(() =>
                        {
                           if(totalsceneitems !=0)
                            {
                                int percent = (int)(((float)sceneList.Count * 100) / totalsceneitems);
                                progress.setProgress(percent);
                            }
                        

                        });

                    }
                }
            }

        }


        /// <summary>
        /// Asks the device for each scene item, one id at a time, using the ids from the ReadAll
        /// reply. The replies come back as Read events and fill sceneList. With no ids, it opens
        /// SenarioActivity at once with commands built from an empty list.
        /// </summary>
        void ReadAllSceneCommands(DeviceScenarioModel model)
        {

            sceneCommandInProgress = true;

            DeviceScenarioModel readitemmodel = new DeviceScenarioModel();
            readitemmodel.deviceID = device.F_DeviceUID;
            readitemmodel.TypeOfSetting =  DeviceScenarioModel.ScenarioTypeOfSetting.DeviceSceneSetting;
            readitemmodel.Channel = channelNO;
            readitemmodel.State = sceneType;
            // The whole id list rides along in every request. CurrentSceneNumber picks the item
            // being asked for.
            readitemmodel.SceneIds = model.SceneIds;
            readitemmodel.ModeOfSetting = DeviceScenarioModel.ScenarioModeOfSetting.Read;



            if (model.SceneIds != null && model.SceneIds.Count > 0)
            {



                new Thread(new ThreadStart(delegate {

                    
                    if (model.SceneIds != null)
                    {

                        RunOnUiThread(() => {
                            llButtons.Visibility = ViewStates.Gone;
                            progress.Visibility = ViewStates.Visible;
                            progress.setProgress(0);
                        });

                        // Set before the first request, so the event handler knows how many items
                        // to wait for.
                        totalsceneitems = model.SceneIds.Count;

                        foreach (var item in model.SceneIds)
                        {
                            readitemmodel.CurrentSceneNumber = item;

                            System.Console.WriteLine("Scene Commaand " + item.ToString());


                            var resultread = UAPClient.Instance.ReadModifyDeviceSceneFeatures(readitemmodel);
                            // A send that does not return 1 stops the remaining requests and shows
                            // the cross icon. Items already received stay in sceneList.
                            if (resultread != 1)
                            {
                                RunOnUiThread(() => {

                                    progress.Visibility = ViewStates.Gone;
                                    ivMessage.Visibility = ViewStates.Visible;
                                    SetCheckSymbol(ivMessage, false);
                                });
                                return;
                            }
                            else
                            {

                                // Each item request is spaced half a second from the next.
                                Thread.Sleep(500);

                            }

                        }

                    }

                })).Start();



            }
            else
            {
                List<DeviceScenarioModel.SceneItemStructure> itemsList = new List<DeviceScenarioModel.SceneItemStructure>();

                var result = UAPClient.Instance.SceneCommandCreator(itemsList);


                Intent intent = new Intent(this, typeof(SenarioActivity));
                intent.PutExtra("deviceSceneCommand", JsonConvert.SerializeObject(result));
                // Uses request code 48 instead of 200. OnActivityResult accepts both codes.
                StartActivityForResult(intent, 48);


                RunOnUiThread(() => {

                    progress.Visibility = ViewStates.Gone;
                    llButtons.Visibility = ViewStates.Visible;
                });

            }
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Both request codes lead to SenarioActivity. Only an Ok result with data carries an
            // EditDeviceScene JSON list to write back.
            if (requestCode == 200 || requestCode == 48)
            {
                if ((int)resultCode == (int)Result.Ok && data != null)
                {
                    var json = data.GetStringExtra("EditDeviceScene");
                    EditSceneCommandList = JsonConvert.DeserializeObject<List<T_SceneCommands>>(json);


                    EditSceneItems();
                }
            }
        }


        /// <summary>
        /// Writes the commands returned by SenarioActivity to the device. It uses the same sequence
        /// as sending a stored scene: a CurrentSceneSetting Write, then each expanded item with a
        /// rising scene number and a half-second pause. An empty list closes the activity instead.
        /// </summary>
        public void EditSceneItems()
        {
            // Resets the ring and hides the buttons, scene list and old result icon before any
            // thread starts. This runs on the UI thread inside OnActivityResult.
            progress.setProgress(0);

            errorsending = false;
            rlScene.Visibility = ViewStates.Gone;
            llButtons.Visibility = ViewStates.Gone;
            ivMessage.Visibility = ViewStates.Gone;
            progress.Visibility = ViewStates.Visible;

            if (EditSceneCommandList.Count > 0)
            {
                new Thread(new ThreadStart(delegate ()
                {

                    // The list is read once at thread start. Clearing the field afterwards does
                    // not swap out the list being looped over.
                    var sceneCommandList = EditSceneCommandList;

                    DeviceScenarioModel setCurrentDeviceSceneModel = new DeviceScenarioModel();
                    setCurrentDeviceSceneModel.deviceID = device.F_DeviceUID;
                    setCurrentDeviceSceneModel.TypeOfSetting = DeviceScenarioModel.ScenarioTypeOfSetting.CurrentSceneSetting;
                    setCurrentDeviceSceneModel.ModeOfSetting = DeviceScenarioModel.ScenarioModeOfSetting.Write;
                    setCurrentDeviceSceneModel.Channel = channelNO;
                    setCurrentDeviceSceneModel.State = sceneType;
                    var setcurrentscene = UAPClient.Instance.ReadModifyDeviceSceneFeatures(setCurrentDeviceSceneModel);

                    if (setcurrentscene == 1)
                    {
                        Thread.Sleep(500);

                        int currentsceneNumber = 0;
                        int i = 0;



                        setCurrentDeviceSceneModel.ModeOfSetting = DeviceScenarioModel.ScenarioModeOfSetting.Read;



                        foreach (var item in sceneCommandList)
                        {
                            // Same progress rule as the stored scene write: command i of Count
                            // shows i*100/Count before it is sent.
                            var percent = (int)(((float)i * 100) / sceneCommandList.Count);
                            List<DeviceScenarioModel.SceneItemStructure> itemList = UAPClient.Instance.GetSceneItemForDevice(item);
                            foreach (var item2 in itemList)
                            {
                                setCurrentDeviceSceneModel.CurrentSceneNumber = currentsceneNumber;
                                setCurrentDeviceSceneModel.ItemStructure = item2;
                                var setvalue = UAPClient.Instance.ReadModifyDeviceSceneFeatures(setCurrentDeviceSceneModel);

                                if (setvalue == 1)
                                {
                                    currentsceneNumber++;

                                    RunOnUiThread(() => {

                                        progress.setProgress(percent);
                                    });


                                }
                                else
                                {
                                    errorsending = true;
                                    // Leaves the item loop. The outer loop stops after i++ because
                                    // errorsending is set.
                                    break;
                                }

                                Thread.Sleep(500);
                            }
                            i++;
                            if (errorsending)
                                break;

                            // The check icon appears only after every command has been sent
                            // without failure.
                            if (i == sceneCommandList.Count)
                            {

                                RunOnUiThread(() => {
                                    progress.Visibility = ViewStates.Gone;
                                    ivMessage.Visibility = ViewStates.Visible;
                                    SetCheckSymbol(ivMessage, true);
                                });

                            }
                        }
                    }
                    else
                    {
                        RunOnUiThread(() => {
                            progress.Visibility = ViewStates.Gone;
                            ivMessage.Visibility = ViewStates.Visible;
                            SetCheckSymbol(ivMessage, false);
                        });
                    }


                    // Catches failures set by the loop or reported by the event handler while the
                    // thread ran.
                    if (errorsending)
                    {

                        RunOnUiThread(() => {
                            progress.Visibility = ViewStates.Gone;
                            ivMessage.Visibility = ViewStates.Visible;
                            SetCheckSymbol(ivMessage, false);
                        });

                    }

                })).Start();
            }
            else
                this.Finish();
        }

        /// <summary>
        /// All four buttons route to OnClick, which switches on the view id.
        /// </summary>
        void Listener()
        {
            btnBackOrChooseScene.SetOnClickListener(this);
            btnCheckDeviceScene.SetOnClickListener(this);
            btnDeleteDeviceScene.SetOnClickListener(this);
            btnUseSceneExist.SetOnClickListener(this);
        }

        void FindView()
        {
            ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);
            ivMessage = FindViewById<ImageView>(Resource.Id.ivMessage);
            tvName = FindViewById<TextView>(Resource.Id.tvName);
            llButtons = FindViewById<LinearLayout>(Resource.Id.llButtons);
            btnUseSceneExist = FindViewById<Button>(Resource.Id.btnUseSceneExist);
            btnCheckDeviceScene = FindViewById<Button>(Resource.Id.btnCheckDeviceScene);
            btnDeleteDeviceScene = FindViewById<Button>(Resource.Id.btnDeleteDeviceScene);
            btnBackOrChooseScene = FindViewById<Button>(Resource.Id.btnBackOrChooseScene);
            rvScenes = FindViewById<RecyclerView>(Resource.Id.rvScenes);
            rlScene = FindViewById<RelativeLayout>(Resource.Id.rlScene);
            progress = FindViewById<CircularRoundProgress>(Resource.Id.progress);
        }

        /// <summary>
        /// Called by the adapter when a scene is tapped. It remembers the scene, marks it in the
        /// adapter, and relabels the back button with the choose string, so the next tap sends that
        /// scene.
        /// </summary>
        public void ItemSelected(int id)
        {
            selectedSceneID = id;
            SceneSelected = true;
            adapter.SelectedItem(id);
            btnBackOrChooseScene.Text = this.Resources.GetString(Resource.String.choose);
        }

        protected override void OnDestroy()
        {
            // Unsubscribing here stops the client from calling back into a destroyed activity.
            base.OnDestroy();
           DismissEvent();
        }
        /// <summary>
        /// true plays avd_cross_to_check and false plays avd_check_to_cross. A new drawable is
        /// fetched each time so the animation starts from its first frame.
        /// </summary>
        void SetCheckSymbol(ImageView iv, bool check)
        {
            if (check)
            {
                var checkToCross = (AnimatedVectorDrawable)GetDrawable(Resource.Drawable.avd_cross_to_check);
                iv.SetImageDrawable(checkToCross);
                checkToCross.Start();
            }
            else
            {
                var avd_check_to_cross_animation = (AnimatedVectorDrawable)GetDrawable(Resource.Drawable.avd_check_to_cross);
                iv.SetImageDrawable(avd_check_to_cross_animation);
                avd_check_to_cross_animation.Start();
            }
        }
    }
}
