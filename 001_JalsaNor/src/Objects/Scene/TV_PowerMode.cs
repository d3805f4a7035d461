/*
 * Builds the scene-editor row for an IR-controlled TV. It shows how many IR commands are stored
 * and opens AddIRCommandsActivity to edit them. The commands live as a JSON list in the scene
 * command's F_Extra11. PartialInit counts that list and marks the row selected. OnClick finds the
 * newest matching command in the hosting SenarioActivity and passes it along as JSON. It starts
 * the editor with request code 44, so the result returns to that activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JalsaNor.Helpers;
using MelsaLix.Models;
using MelsaLix.Models.DbModel;
using Newtonsoft.Json;
using JalsaNor.Controller;
using JalsaNor.Controller.Scene;
using JalsaNor.Objects.Base;

namespace JalsaNor.Objects.Scene
{
    public class TV_PowerMode : BaseDeviceScene_PowerMode, View.IOnClickListener
    {
        private ImageView ivAdd;
        private TextView tvSceneCount;
        private TypefaceUtil typeface;

        public CustomDevice_Senario customDevice { get; set; }

        public TV_PowerMode(CustomDevice_Senario customDevice_Senario, Activity mActivity, T_Device mDevice,
            IOnCheckBoxCheck listener)
            : base(mActivity, mDevice, 1, listener)
        {
            customDevice = customDevice_Senario;
        }

        public override void FindView(View view)
        {
            ivAdd = view.FindViewById<ImageView>(Resource.Id.ivTVAdd);
            tvSceneCount = view.FindViewById<TextView>(Resource.Id.tvSceneCount);
        }

        public override void Init()
        {
            base.Init();
            
            // Shows a count of 0 until PartialInit supplies a saved command.
            UpdateTotalCount(0);
        }

        public override void Listener()
        {
            ivAdd.SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            int id = v.Id;
            if (id == Resource.Id.ivTVAdd)
            {
                Intent intent = new Intent(activity, typeof(AddIRCommandsActivity));
                intent.PutExtra("deviceID", device.F_ID);
                // The last-index extra is only added when the scene list is not empty.
                if (((SenarioActivity)activity).GetSceneItemList().Count != 0)
                {
                    intent.PutExtra("sceneCommandListLastIndex", ((SenarioActivity)activity).GetSceneItemList().Count);
                }
                // Picks the item with the highest F_Extra10, the most recently added one, among
                // this device's channel-1 items. If there is none, command becomes null and is
                // serialized as the JSON text null.
                command = ((SenarioActivity)activity).sceneItems.OrderByDescending(x => x.F_Extra10).Where(x => x.F_Extra1 == 1 && x.F_DeviceUID == device.F_DeviceUID).FirstOrDefault();
                intent.PutExtra("sceneCommand", JsonConvert.SerializeObject(command));

                activity.StartActivityForResult(intent, 44);
            }
        }


        public void UpdateTotalCount(int count)
        {
            tvSceneCount.Text = Resources.GetString(Resource.String.scene_count) + " " + count.ToString();
        }

        public override void PartialInit(T_SceneCommands sceneCommand)
        {
            command = sceneCommand;
            // A missing F_Extra11 counts as zero commands instead of failing to deserialize.
            List<IRCommandModel> list = sceneCommand.F_Extra11 == null ? new List<IRCommandModel>() : JsonConvert.DeserializeObject<List<IRCommandModel>>(sceneCommand.F_Extra11);

            UpdateTotalCount(list.Count);

            // Only a command that actually holds IR data marks the row as selected.
            if (command != null && command.F_Extra11 != null)
                listener.CheckBoxChecked(true);
        }

        public override void SetFont(View view)
        {
            typeface = new TypefaceUtil(activity);
            typeface.setFontTest(true, view);
        }

        public override int SetLayoutResource()
        {
            return (Resource.Layout.NSmart_TV_PowerMode);
        }

    }
}
