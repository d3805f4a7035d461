/*
 * Builds the settings panel for one learned (DIY) IR button of a device, identified by keyNum; the
 * panel edits the button's name and opens a learning dialog. ReadSetting asks the device for the
 * stored name, and the reply arrives through UAPClient's IR status event; it fills the text field
 * only when its command ID matches keyNum. Save writes the name to the device on a worker thread.
 * On success it shows a confirmation dialog and copies the name into the device record's JSON list
 * in the local database. The constructor does not subscribe the event, so SetEvent must be called
 * before replies can arrive.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MelsaLix;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using JalsaNor.Controller;
using JalsaNor.Handlers;
using JalsaNor.Helpers;
using JalsaNor.Models;
using JalsaNor.Objects.Base;
using Newtonsoft.Json;
using static JalsaNor.Helpers.NordaDor;

namespace JalsaNor.Objects.DeviceSetting
{
    public class IRDiySetting : BaseIRSetting, View.IOnClickListener
    {
        private Activity activity;

        #region Fields

        #region control

        CustomEdittext etSwitch;
        Button btnSave;
        /// <summary>
        /// Command ID of the button being edited. It is sent as DIYCommandID on read and save, and
        /// compared with DIYCommandID in replies.
        /// </summary>
        private int keyNum;
        RelativeLayout rlLearn;

        T_Device device;
        #endregion

        /// <summary>
        /// Cleared whenever the learning dialog is opened; nothing in this class sets it true.
        /// </summary>
        public bool learningFlag;

        #endregion

        #region Constructer
        public IRDiySetting(Activity activity, T_Device device, int buttonVal) : base(activity)
        {
            this.activity = activity;
            // buttonVal must be set before LayoutInit so every later request carries the right
            // button.
            keyNum = buttonVal;
            this.device = device;
            LayoutInit();
        }
        #endregion

        #region Method

        #region Init

        /// <summary>
        /// Initilize layout and views
        /// </summary>
        void LayoutInit()
        {
            // Inflating with this view as root attaches the layout to the panel itself, so
            // FindView searches its children.
            var view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.setting_ir_diy, this);
            FindView(view);
            Listener();
        }


        #endregion

        #region Function

        #region Setting

        /// <summary>
        /// Add event handler for Response
        /// </summary>
        public override void SetEvent()
        {
            // The base subscriptions run first; DismissEvent removes them in the same order.
            base.SetEvent();
            UAPClient.Instance.DeviceIRStatusEvent += Instance_DeviceIRStatusEvent;
        }

        /// <summary>
        /// Device Response for IR properties
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void Instance_DeviceIRStatusEvent(object source, IROperatingEvent e)
        {
            // The loader is hidden for any name reply from this device. The field is filled only
            // when DIYCommandID equals keyNum, so a reply for another button leaves it unchanged.
            var eventInfo = e.GetInfo();
            if (eventInfo.deviceID == device.F_DeviceUID)
            {
                if (eventInfo.subDeviceType == IRDeviceModel.SubDeviceType.DIY)
                {
                    if (eventInfo.typeOfSetting == IRDeviceModel.TypeOfSetting.read)
                    {
                        if (eventInfo.modeOfSetting == IRDeviceModel.ModeOfSetting.learning)
                        {
                            if (eventInfo.dIYModeType == IRDeviceModel.DIYModeType.diyNameConfirm)
                            {
                                activity.RunOnUiThread(() =>
                                {
                                    ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                });
                                if (eventInfo.DIYCommandID == keyNum)
                                {
                                    activity.RunOnUiThread(() =>
                                    {
                                        etSwitch.SetEditTextVal(eventInfo.DIYCommandName);
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Remove event handler for Response
        /// </summary>
        public override void DismissEvent()
        {
            // Removes the handler from the UAPClient singleton, ending its reference to this
            // panel.
            base.DismissEvent();
            UAPClient.Instance.DeviceIRStatusEvent -= Instance_DeviceIRStatusEvent;
        }

        #endregion

        void Listener()
        {
            btnSave.SetOnClickListener(this);
            rlLearn.SetOnClickListener(this);
        }

        /// <summary>
        /// Find Views
        /// </summary>
        /// <param name="view"></param>
        private void FindView(View view)
        {
            etSwitch = view.FindViewById<CustomEdittext>(Resource.Id.etSwitch);
            btnSave = view.FindViewById<Button>(Resource.Id.btnSave);
            rlLearn = view.FindViewById<RelativeLayout>(Resource.Id.rl_learn);
        }

        #endregion

        #region Listener

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btnSave:

                    // The condition holds for any non-empty text, so spaces alone, such as "  ",
                    // are saved too. Only null or empty text reaches the field error.
                    if (!string.IsNullOrEmpty(etSwitch.GetEditTextVal()) ||
                        !string.IsNullOrWhiteSpace(etSwitch.GetEditTextVal()))
                    {
                        new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                        {
                            var model = new IRDeviceModel();
                            model.deviceID = device.F_DeviceUID;
                            model.typeOfSetting = IRDeviceModel.TypeOfSetting.modify;
                            model.modeOfSetting = IRDeviceModel.ModeOfSetting.learning;
                            model.dIYModeType = IRDeviceModel.DIYModeType.diyNameConfirm;
                            model.subDeviceType = IRDeviceModel.SubDeviceType.DIY;
                            model.DIYCommandID = keyNum;
                            model.DIYCommandName = etSwitch.GetEditTextVal();
                            // A return of 1 counts as saved on the device. Any other value shows
                            // the no-response error and skips the local update.
                            if (UAPClient.Instance.ReadModifyIR(model) == 1)
                            {
                                activity.RunOnUiThread(() =>
                                {
                                    ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                    var intent = new Intent(activity, typeof(DialogActivity));
                                    DialogModel dialogModel = new DialogModel
                                    {
                                        F_DialogPosition = DialogPosition.centerDialog,
                                        F_ButtonType = ButtonType.Ok,
                                        F_Content = Resources.GetString(Resource.String.SaveDone)
                                    };
                                    MelsaLix.Models.DbModel.DBContext.SetObjectKeeper(dialogModel);
                                    activity.StartActivity(intent);
                                });

                                try
                                {
                                    // F_Extra1 holds a JSON list of DIYNameModel and is updated
                                    // only when it has exactly 30 entries. If keyNum is not among
                                    // the Index values, json[-1] throws and the catch swallows it,
                                    // as it does parse errors.
                                    var json = JsonConvert.DeserializeObject<System.Collections.Generic.List<DIYNameModel>>(device.F_Extra1);

                                    if (json != null)
                                    {
                                        if (json.Count == 30)
                                        {
                                            var index = json.FindIndex(o => o.Index == keyNum);
                                            json[index].Name = etSwitch.GetEditTextVal();
                                            // The record is reloaded by F_ID before writing, so
                                            // its other columns come from the database. Only
                                            // F_Extra1 is replaced, using the list parsed from the
                                            // old in-memory value.
                                            device = DB_Device.DeviceInfo(device.F_ID);
                                            device.F_Extra1 = JsonConvert.SerializeObject(json);
                                            DB_Device.Update(device);
                                        }
                                    }
                                }
                                catch (Exception)
                                {

                                }

                            }
                            else
                            {
                                activity.RunOnUiThread(() =>
                                {
                                    ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                                    ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                                });
                            }
                        })).Start();
                    }
                    else
                    {
                        FieldErrorNotification.FeildError(etSwitch.GetEditText(), Resources.GetString(Resource.String.FillField));
                    }
                    break;
                case Resource.Id.rl_learn:
                    learningFlag = false;
                    var learnIntent = new Intent(activity, typeof(DialogLearnActivity));

                    DialogModel learnModel = new DialogModel
                    {
                        F_Content = Resources.GetString(Resource.String.StartLearning),
                        F_FloatingMode = true,
                    };
                    // Starting an activity is asynchronous, so the model stored on the next line
                    // is in place before DialogLearnActivity starts. The result returns to the
                    // host activity under request code 42.
                    activity.StartActivityForResult(learnIntent, 42);
                    MelsaLix.Models.DbModel.DBContext.SetObjectKeeper(learnModel);
                    break;

            }
        }
        public void ShowProgress()
        {
            // Removes the learn handler so the dialog cannot be reopened; nothing in this class
            // sets it again.
            rlLearn.SetOnClickListener(null);
        }
        /// <summary>
        /// Send read Setting command
        /// </summary>


        public override void ReadSetting()
        {
            // Reads the stored name for keyNum off the UI thread. A return of 0 shows the
            // no-response error; otherwise the name arrives through Instance_DeviceIRStatusEvent.
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                var irInfo = new IRDeviceModel
                {
                    deviceID = device.F_DeviceUID,
                    typeOfSetting = IRDeviceModel.TypeOfSetting.read,
                    modeOfSetting = IRDeviceModel.ModeOfSetting.learning,
                    dIYModeType = IRDeviceModel.DIYModeType.diyNameConfirm,
                    subDeviceType = IRDeviceModel.SubDeviceType.DIY,
                    DIYCommandID = keyNum
                };
                var model = UAPClient.Instance.ReadModifyIR(irInfo);
                if (model == 0)
                {
                    activity.RunOnUiThread(() =>
                    {
                        ((DeviceSettingIRActivtiy)activity).loader.HideLoaderOrError();
                        ((DeviceSettingIRActivtiy)activity).loader.ShowError(NordaDor.ErrorType.DevicNotResponse);
                    });
                }
            })).Start();
        }

        #endregion
    }
    #endregion
}
