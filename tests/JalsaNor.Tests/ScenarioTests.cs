using System;
using System.Linq;
using Android.Host;
using Android.Views;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Helpers;
using MelsaLix;
using MelsaLix.Models.DbModel;
using UapDevice;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>One account whose cloud has a switch, a dimmer, a curtain and an AC, on the home Wi-Fi in the device stand-in.</summary>
    public sealed class ScenarioFixture : DevicesFixture
    {
        public ScenarioFixture() : base("switch2", "dimmer", "curtain", "hvac") { }
    }

    /// <summary>
    /// The scenario jobs (F1–F3, E3) as a user does them: the Smart tab lists the home's scenarios, the scenario screen
    /// builds one from per-device actions and saves it, a row runs it (normal or fast) on the devices, the sort toggle
    /// reorders the rows, the editor deletes one, and a switch's scene setting writes one into the switch's memory.
    /// </summary>
    [Collection("Cloud")]
    public class ScenarioTests : IClassFixture<ScenarioFixture>, IDisposable
    {
        readonly ScenarioFixture fixture;
        readonly HostDriver host;

        public ScenarioTests(ScenarioFixture fixture)
        {
            this.fixture = fixture;
            host = new HostDriver { Output = null };
        }

        public void Dispose()
        {
            // the curtain's last move has ended and its report reached the phone (which notes where each device speaks from)
            string curtain = fixture["curtain"].Uid + " curtain ";
            host.WaitUntil(() => fixture.Devices.Printed.LastOrDefault(l => l.StartsWith(curtain))?.StartsWith(curtain + "moving ") != true, 15000);
            host.Wait(500);
            host.Dispose();
            TestCloud.ResetPhone();
        }


        /// <summary>The phone signed in to the fixture's account with these scenarios stored (name and commands, in
        /// order); the home screen has synced the devices and shows the Smart tab.</summary>
        void SignIn(params (string Name, T_SceneCommands[] Commands)[] scenarios)
        {
            TestCloud.ResetPhone();
            Xamarin.Essentials.SecureStorage.SetAsync("MobileNumber", fixture.Phone).Wait();
            Xamarin.Essentials.SecureStorage.SetAsync("Password", "secret1").Wait();
            int place = StorageHelper.SetSpinnerItemSelected(null).F_ID;
            for (int i = 0; i < scenarios.Length; i++)
            {
                var scene = new T_Scene { F_SceneName = scenarios[i].Name, F_PlaceID = place, F_Index = i };
                DB_Scene.AddOrUpdate(scene);
                foreach (var command in scenarios[i].Commands)
                {
                    command.F_SceneID = scene.F_ID;
                    DB_SceneCommands.AddOrUpdate(command);
                }
            }
            host.StartMain();
            // the sync says how many devices it added
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity, 20000), host.Screen());
            host.Click("tvDisAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && DB_Device.GetAllDevices().Count == fixture.Devices.All.Count), host.Screen());
            host.Select("tablayout_homeactivity", 1);
        }

        string Uid(string kind) => fixture[kind].Uid.ToLowerInvariant();

        T_SceneCommands Switch(int channel, int power) => new T_SceneCommands { F_DeviceUID = Uid("switch2"), F_DeviceType = 2, F_Extra1 = channel, F_Extra2 = power };
        T_SceneCommands Dimmer(int level) => new T_SceneCommands { F_DeviceUID = Uid("dimmer"), F_DeviceType = 8, F_Extra1 = 1, F_Extra2 = level };
        /// <summary>The curtain's action: 0 open, 2 close.</summary>
        T_SceneCommands Curtain(int action) => new T_SceneCommands { F_DeviceUID = Uid("curtain"), F_DeviceType = 9, F_Extra3 = action };

        /// <summary>The AC's action: on, cool, the set point in tenths of a degree (as the scene's AC panel keeps it).</summary>
        T_SceneCommands AC(int setPoint) => new T_SceneCommands { F_DeviceUID = Uid("hvac"), F_DeviceType = 10, F_Extra11 = Newtonsoft.Json.JsonConvert.SerializeObject(
            new MelsaLix.Models.PropertyModel.ThermostatStatusModel { deviceID = Uid("hvac"), DevicePower = MelsaLix.Models.PropertyModel.ThermostatStatusModel.Power.ON, SetPointTemp = setPoint }) };

        (string, T_SceneCommands[]) Evening() => ("Evening", new[] { Switch(1, 100), Dimmer(40), Curtain(2) });
        (string, T_SceneCommands[]) Morning() => ("Morning", new[] { Switch(1, 0), Dimmer(0), Curtain(0) });

        /// <summary>What a stored command does: device, type, channel or mode, level or action, delays.</summary>
        static string What(T_SceneCommands c) => string.Join(" ", c.F_DeviceUID, c.F_DeviceType, c.F_Extra1, c.F_Extra2, c.F_Extra3, c.F_Extra4);

        static string[] What(System.Collections.Generic.IEnumerable<T_SceneCommands> commands) => commands.Select(What).OrderBy(w => w).ToArray();

        string[] Rows() => host.OnUi(() =>
        {
            var list = host.FindView<Android.Support.V7.Widget.RecyclerView>("rvSenario");
            return list == null || !list.IsShown ? new string[0] : Enumerable.Range(0, list.ChildCount).Select(i => ((TextView)list.GetChildAt(i).FindViewById(Resource.Id.tvNameSenario)).Text).ToArray();
        });

        string Text(string id) => host.OnUi(() => host.FindView<TextView>(id).Text);

        string String(int id) => host.OnUi(() => host.TopActivity.Resources.GetString(id));

        string All() => host.Screen() + "\n" + string.Join("\n", host.Printed) + "\n" + string.Join("\n", fixture.Devices.Printed);

        /// <summary>The scenario screen has opened and shown the devices of its first category.</summary>
        void EditorOpen() => Assert.True(host.WaitUntil(() => host.TopActivity is SenarioActivity && host.OnUi(() => host.FindView<LinearLayout>("llDeviceList").ChildCount > 0)), All());

        /// <summary>Row n of the editor's device list opens its actions.</summary>
        void OpenDevice(int n)
        {
            host.Item("llDeviceList", n, "llParent");
            Assert.True(host.WaitUntil(() => host.OnUi(() => host.FindView<LinearLayout>("llDeviceList").GetChildAt(n).FindViewById(Resource.Id.llOpen).IsShown)), All());
        }

        /// <summary>Save, then the name dialog: the name typed and confirmed.</summary>
        void SaveAs(string name)
        {
            host.Click("tvRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity), All());
            host.Type("etName", name);
            host.Click("tvAgree");
        }

        [Fact]
        public void F1_EveningIsMadeFromASwitchADimmerAndACurtainThenEdited()
        {
            SignIn();
            host.Click("ll_homeAddDevice");
            EditorOpen();
            // the Switch category lists the switch and the dimmer
            OpenDevice(0);
            host.Check("rbSwitchSocketOff");
            host.Check("rbSwitchSocketOn");
            OpenDevice(1);
            host.Seek("dimmerd_seekbar", 40);
            host.Item("rvDeviceType", 1);
            Assert.True(host.WaitUntil(() => Text("tvDevicename") == DB_Device.DeviceInfo(Uid("curtain")).F_DeviceName), All());
            OpenDevice(0);
            host.Check("xedit_close");
            SaveAs("Evening");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && Rows().SequenceEqual(new[] { "Evening" })), All());
            var evening = DB_Scene.GetAllScenes().Single();
            // the switch's channel 1 keeps its last choice (on)
            Assert.Equal(What(Evening().Item2), What(DB_SceneCommands.GetSceneCommandsBySceneID(evening.F_ID)));

            // edited: the editor shows the stored actions, the dimmer goes to 60 and the name stays
            host.Item("rvSenario", 0, "ivSort");
            EditorOpen();
            Assert.True(host.WaitUntil(() => host.OnUi(() => host.FindView<CheckBox>("checkBox").Checked && host.FindView<RadioButton>("rbSwitchSocketOn").Checked)), All());
            Assert.True(host.WaitUntil(() => host.OnUi(() => host.FindView<SeekBar>("dimmerd_seekbar").IsShown)), All());
            Assert.Equal(40, host.OnUi(() => host.FindView<SeekBar>("dimmerd_seekbar").Progress));
            host.Seek("dimmerd_seekbar", 60);
            host.Click("tvRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity), All());
            Assert.Equal("Evening", Text("etName"));
            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && Rows().SequenceEqual(new[] { "Evening" })), All());
            Assert.Equal(What(new[] { Switch(1, 100), Dimmer(60), Curtain(2) }), What(DB_SceneCommands.GetSceneCommandsBySceneID(evening.F_ID)));
            Assert.Single(DB_Scene.GetAllScenes());
        }

        [Fact]
        public void F1_SavingRefusesNoCommandAnEmptyNameAndANameAlreadyUsed()
        {
            SignIn(Evening());
            host.Click("ll_homeAddDevice");
            EditorOpen();
            // no command
            SaveAs("Night");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity && Text("tvContent") == String(Resource.String.warning_saveSwtScene)), All());
            host.Click("tvDisAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is SenarioActivity), All());

            OpenDevice(0);
            host.Check("rbSwitchSocketOn");
            // an empty name
            SaveAs("  ");
            Assert.True(host.TopActivity is DialogActivity, All());
            Assert.Equal("نام سناریو", host.OnUi(() => host.FindView<EditText>("etName").Hint));
            // a name already used in this home
            host.Type("etName", "Evening");
            host.Click("tvAgree");
            Assert.True(host.TopActivity is DialogActivity, All());
            Assert.Equal(("", "نام سناریو تکراری است"), host.OnUi(() => (host.FindView<EditText>("etName").Text, host.FindView<EditText>("etName").Hint)));
            Assert.Equal(new[] { "Evening" }, DB_Scene.GetAllScenes().Select(x => x.F_SceneName));

            host.Type("etName", "Night");
            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && Rows().SequenceEqual(new[] { "Evening", "Night" })), All());
        }

        /// <summary>The device's lines printed since the mark that start with this.</summary>
        bool Said(int mark, string text) => host.WaitUntil(() => fixture.Devices.Printed.Skip(mark).Any(l => l.StartsWith(text)));

        [Fact]
        public void F2_EveningRunsOnEveryDeviceAndMorningRunsFast()
        {
            SignIn(Morning(), ("Evening", Evening().Item2.Append(AC(230)).ToArray()));
            var light = fixture["switch2"];
            var dimmer = fixture["dimmer"];
            string curtain = fixture["curtain"].Uid + " curtain moving ";
            int mark = fixture.Devices.Printed.Count;
            host.Item("rvSenario", 0);
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity, 20000), All());
            Assert.Equal(String(Resource.String.sceneDoneMessage), Text("tvContent"));
            Assert.True(light.Channels[0] == 0 && dimmer.Channels[0] == 0 && host.WaitUntil(() => fixture.Devices.Printed.Skip(mark).Any(l => l.StartsWith(curtain) && l.EndsWith("→ 0"))), All());
            host.Click("tvDisAgree");

            mark = fixture.Devices.Printed.Count;
            host.Item("rvSenario", 1);
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity, 20000), All());
            Assert.Equal(String(Resource.String.sceneDoneMessage), Text("tvContent"));
            Assert.Equal((100, 0, 40), (light.Channels[0], light.Channels[1], dimmer.Channels[0]));
            Assert.True(Said(mark, fixture["hvac"].Uid + " thermostat on, cool 23°, fan low"), All());
            Assert.True(host.WaitUntil(() => fixture.Devices.Printed.Skip(mark).Any(l => l.StartsWith(curtain) && l.EndsWith("→ 100"))), All());
            host.Click("tvDisAgree");

            // fast: every command at once, the result after 3 s
            mark = fixture.Devices.Printed.Count;
            host.Item("rvSenario", 0, "ivFast");
            Assert.True(host.WaitUntil(() => light.Channels[0] == 0 && dimmer.Channels[0] == 0), All());
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity, 20000), All());
            Assert.Equal(String(Resource.String.senarioPlaceChangeDeviceError), Text("tvContent"));
            Assert.Contains(fixture.Devices.Printed.Skip(mark), l => l.StartsWith(curtain) && l.EndsWith("→ 0"));
            host.Click("tvDisAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity), All());

            // a second home screen over the first (as a tapped notification opens one) gets its own fast run's result
            var first = host.TopActivity;
            host.Start(typeof(HomeActivity));
            host.Select("tablayout_homeactivity", 1);
            host.Wait(3000); // its own start (sign-in, sync, online check) is over
            host.Item("rvSenario", 0, "ivFast");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity, 20000), All());
            host.Click("tvDisAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity home && home != first && host.OnUi(() => !home.FindViewById<RelativeLayout>(Resource.Id.llLoader).IsShown)), All());
        }

        [Fact]
        public void F3_TwoScenariosAreReorderedAndOneIsDeleted()
        {
            SignIn(Morning(), Evening(), ("Night", new[] { Switch(1, 0) }));
            Assert.Equal(new[] { "Morning", "Evening", "Night" }, Rows());
            host.Click("ll_home_Sort");
            host.Drag("rvSenario", 2, 0);
            host.Click("ll_home_Sort");
            Assert.Equal(new[] { "Night", "Morning", "Evening" }, Rows());
            Assert.Equal(new[] { "Night", "Morning", "Evening" }, DB_Scene.GetAllScenes().Select(x => x.F_SceneName));

            // Morning opened in the editor and deleted, with its commands
            int morning = DB_Scene.GetAllScenes().Single(x => x.F_SceneName == "Morning").F_ID;
            host.Item("rvSenario", 1, "ivSort");
            EditorOpen();
            host.Click("btnDelete");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity), All());
            Assert.Equal(String(Resource.String.delete_swtscene), Text("tvContent"));
            host.Click("btn_delete");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && Rows().SequenceEqual(new[] { "Night", "Evening" })), All());
            Assert.Null(DB_Scene.SceneInfo(morning));
            Assert.Empty(DB_SceneCommands.GetSceneCommandsBySceneID(morning));
        }

        [Fact]
        public void E3_ButtonOneOfTheSwitchIsLinkedToEveningAndReadBackFromTheSwitch()
        {
            SignIn(Evening());
            var light = fixture["switch2"];
            host.Select("tablayout_homeactivity", 0);
            var tiles = host.OnUi(() =>
            {
                var list = host.FindView<LinearLayout>("recyclerView");
                return Enumerable.Range(0, list.ChildCount).Select(i => Fragments.RoomFragmnet.DevicesInFragments.LastOrDefault(k => k.Value == list.GetChildAt(i)).Key?.ToLowerInvariant()).ToList();
            });
            host.Item("recyclerView", tiles.IndexOf(Uid("switch2")));
            Assert.True(host.WaitUntil(() => host.TopActivity is Controller.Device.SwitchDevice), All());
            host.Click("ivRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is EditDeviceInfoActivity), All());
            host.Click("rl_device_scene");
            // a row a button, as the switch says
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSceneSettingActivity && host.OnUi(() => host.FindView<LinearLayout>("ll_switchScene").ChildCount) == 2), All());
            int mark = fixture.Devices.Printed.Count;
            host.Select("rg", 1);
            Assert.True(Said(mark, light.Uid + " button 1 linked"), All());
            host.Click("ivSceneOn");
            Assert.True(host.WaitUntil(() => host.TopActivity is ScenarioActionPickerActivity), All());
            host.Click("btnUseSceneExist");
            host.Item("rvScenes", 0);
            host.Click("btnBackOrChooseScene");
            Assert.True(host.WaitUntil(() => host.OnUi(() => host.FindView<ImageView>("ivMessage").IsShown), 15000), All());
            Assert.Equal("drawable/avd_cross_to_check", host.OnUi(() => host.FindView<ImageView>("ivMessage").Drawable.ToString()));
            Assert.True(Said(mark, light.Uid + " button 1 on scene item 2: "), All());
            // the button pressed at the wall: its output goes on and the switch sends Evening's commands
            if (light.Channels[0] > 0)
                fixture.Devices.Event(light, "press=1");
            mark = fixture.Devices.Printed.Count;
            fixture.Devices.Event(light, "press=1");
            Assert.True(Said(mark, fixture["dimmer"].Uid + " channel 1 → 40") && Said(mark, fixture["curtain"].Uid + " curtain "), All());
            Assert.Equal(100, light.Channels[0]);

            // read back: the scenario screen opens with the commands the switch holds
            host.Back();
            host.Click("ivSceneOn");
            host.Click("btnCheckDeviceScene");
            Assert.True(host.WaitUntil(() => host.TopActivity is SenarioActivity, 15000), All());
            EditorOpen();
            Assert.Equal(What(Evening().Item2), What(host.OnUi(() => ((SenarioActivity)host.TopActivity).GetFinalCommandList())));
            Assert.True(host.OnUi(() => host.FindView<RadioButton>("rbSwitchSocketOn").Checked), All());
        }

        [Fact]
        public void E3_ACurtainMotorHasNoButtonScenes()
        {
            SignIn();
            host.Start(typeof(DeviceSceneSettingActivity), new[] { "DeviceUID=" + Uid("curtain") });
            Assert.True(host.WaitUntil(() => host.OnUi(() => host.FindView<View>("llError").IsShown && Text("tvError") == String(Resource.String.DeviceNotSupport))), All());
            Assert.Equal(0, host.OnUi(() => host.FindView<LinearLayout>("ll_switchScene").ChildCount));
        }
    }
}
