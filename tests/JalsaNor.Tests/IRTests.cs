using System;
using System.Linq;
using Android.Host;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using JalsaNor.Controller;
using JalsaNor.Controller.Device;
using JalsaNor.Models;
using MelsaLix.Models;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using UapDevice;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>One account whose cloud has an IR blaster (device type 12), on the home Wi-Fi in the device stand-in.</summary>
    public sealed class IRFixture : DevicesFixture
    {
        public IRFixture() : base("ir") { }

        public Device Blaster => Devices.All[0];
    }

    /// <summary>
    /// The IR jobs (D6–D8) as a user does them: the blaster's tile opens the remote's category screen, each remote its page;
    /// the settings screen picks a brand from the shipped code tables, steps to a code, tests and saves it; a DIY key is named,
    /// learned and sent. The device stand-in tells what it received and sent.
    /// </summary>
    [Collection("Cloud")]
    public class IRTests : IClassFixture<IRFixture>, IDisposable
    {
        readonly IRFixture fixture;
        readonly HostDriver host;

        public IRTests(IRFixture fixture)
        {
            this.fixture = fixture;
            host = new HostDriver { Output = null };
        }

        public void Dispose()
        {
            host.Dispose();
            TestCloud.ResetPhone();
        }


        /// <summary>Signed in: the home screen has synced the blaster and shows its tile; the tile opens the category screen.</summary>
        void OpenCategories()
        {
            TestCloud.ResetPhone();
            Xamarin.Essentials.SecureStorage.SetAsync("MobileNumber", fixture.Phone).Wait();
            Xamarin.Essentials.SecureStorage.SetAsync("Password", "secret1").Wait();
            host.StartMain();
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity, 20000), host.Screen());
            host.Click("tvDisAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity && host.OnUi(() => host.FindView<LinearLayout>("recyclerView")?.ChildCount) == 1), host.Screen());
            host.Item("recyclerView", 0);
            Assert.True(host.WaitUntil(() => host.TopActivity is IRCategoryActivity), All());
        }

        /// <summary>Taps a category row; the remote's page has loaded and been set up.</summary>
        void OpenRemote<T>(string row, string setUp)
        {
            host.Click(row);
            Assert.True(host.WaitUntil(() => host.TopActivity is T), All());
            Assert.True(Called(setUp), All());
        }

        string[] Scripts() => host.OnUi(() => host.TopActivity.FindViewById<WebView>(Resource.Id.webView)?.Scripts.ToArray() ?? new string[0]);

        bool Called(string script) => host.WaitUntil(() => Scripts().Any(s => s.Replace("\\u0022", "\"").Contains(script)), 10000);

        string Text(string id) => host.OnUi(() => host.FindView<TextView>(id)?.Text);

        string String(int id) => host.OnUi(() => host.TopActivity.Resources.GetString(id));

        /// <summary>The device stand-in said this of the blaster.</summary>
        bool Said(string line) => host.WaitUntil(() => fixture.Devices.Printed.Contains(fixture.Blaster.Uid + " " + line), 10000);

        string All() => host.Screen() + "\n" + string.Join("\n", Scripts()) + "\n" + string.Join("\n", fixture.Devices.Printed);

        /// <summary>The dialog over the screen shows this text; its button closes it.</summary>
        void Dialog(string text)
        {
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity && Text("tvContent") == text), All());
            host.Click("tvDisAgree");
        }

        /// <summary>The settings screen opened by the remote's toolbar, once the blaster has told what it keeps.</summary>
        void OpenSettings()
        {
            host.Click("ivRight");
            Assert.True(host.WaitUntil(() => host.OnUi(() => (host.TopActivity as DeviceSettingIRActivtiy)?.loader.FindViewById<View>(Resource.Id.llLoader).IsShown == false)), All());
        }

        /// <summary>Picks a brand on the brand search screen (its rows by name).</summary>
        void PickBrand(string button, string search, string brand)
        {
            host.Click(button);
            Assert.True(host.WaitUntil(() => host.TopActivity is SearchActivity), All());
            host.Type("editText", search);
            var rows = host.OnUi(() =>
            {
                var list = host.FindView<ViewGroup>("recyclerview");
                return Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i).FindViewById<TextView>(Resource.Id.tvSpinner).Text).ToList();
            });
            Assert.DoesNotContain(rows, r => !r.ToLower().Contains(search));
            host.Item("recyclerview", rows.IndexOf(brand));
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSettingIRActivtiy), All());
        }

        [Fact]
        public void D6_EachRemoteOpensFromTheCategoryScreen()
        {
            OpenCategories();
            // the AC remote: its state as the blaster keeps it
            OpenRemote<ACDevice>("rl_setting_category1", "IRUi({\"deviceID\":\"" + fixture.Blaster.Uid.ToLowerInvariant() + "\"");
            host.Back();
            OpenRemote<IRTV>("rl_setting_category2", "Init('6;5;4;0;19;18;1;3;20;21;24;22;23;2;7;8;9;10;11;12;13;14;15;17');");
            host.Back();
            OpenRemote<IRDiy>("rl_setting_category3", "Init('" + string.Concat(Enumerable.Repeat("NO NAME;", 30)) + "');");
            Assert.Null(host.OnUi(() => host.FindView<View>("llError")?.IsShown == true ? Text("tvError") : null));
        }

        [Fact]
        public void D8_ATVBrandsSecondCodeIsTestedSavedAndSentAndReadBack()
        {
            OpenCategories();
            OpenRemote<IRTV>("rl_setting_category2", "Init('");
            OpenSettings();
            Assert.Equal("", Text("tvBrandName"));
            PickBrand("btnSelectBrand", "s", "Samsung");
            var brand = IRDBModel.TVBandsList().Single(b => b.F_Name == "Samsung");
            var codes = IRDBModel.GetTVBrandCode(brand.F_ID);
            Assert.EndsWith("Samsung", Text("tvBrandName"));
            Assert.EndsWith("( 1 / " + codes.Count + " ) ", Text("btnNext"));
            host.Click("btnNext");
            Assert.EndsWith("( 2 / " + codes.Count + " ) ", Text("btnNext"));

            // the power key of the second code: its decode type, the key's frame and the code's trailer
            var second = IRDBModel.GetTVCode(codes[1].F_CodeID);
            host.Js("TVButtonClicked", ((int)IRDeviceModel.TVFunctions.TV_ONOFF).ToString());
            Assert.True(Said("tests the code " + IRDeviceModel.CommandMakerForTVTest(second.F_Code, second.F_DecodeType, IRDeviceModel.TVFunctions.TV_ONOFF)), All());
            host.Click("btnSave");
            Dialog(String(Resource.String.Config_Successful));
            Assert.True(Said("TV code number " + codes[1].F_ID), All());

            // the remote's power key sends that code's frame
            host.Back();
            Assert.True(host.WaitUntil(() => host.TopActivity is IRTV), All());
            host.Js("TVButtonClicked", "5");
            Assert.True(Said("sends TV key 5: " + second.F_Code.Substring(5 * 4, 4)), All());
            Assert.True(Called("RemoveFlash();"), All());

            // the settings read back what the blaster keeps
            OpenSettings();
            Assert.True(host.WaitUntil(() => Text("tvBrandName").EndsWith("Samsung") && Text("btnNext").EndsWith("( 2 / " + codes.Count + " ) ")), All());
        }

        [Fact]
        public void D8_AnIRACBrandsSecondCodeIsTestedAndSavedWithTheACsFirstState()
        {
            OpenCategories();
            OpenRemote<ACDevice>("rl_setting_category1", "IRUi(");
            OpenSettings();
            PickBrand("btnSelectbrand", "l", "LG");
            var brand = IRDBModel.AcBandsList().Single(b => b.F_Name == "LG");
            var codes = IRDBModel.GetACBrandCode(brand.F_ID);
            host.Click("btnNext");
            Assert.EndsWith("( 2 / " + codes.Count + " ) ", Text("btnNext"));

            // cool, on, fan auto, 24°: the second code with that state spliced in
            var second = IRDBModel.GetACCode(codes[1].F_CodeID);
            host.Js("IRACSettingBrandTest", "0", "1", "3", "240");
            var state = new ThermostatStatusModel { DeviceMode = ThermostatStatusModel.Mode.Cool, DevicePower = ThermostatStatusModel.Power.ON, DevieFan = ThermostatStatusModel.FAN.AUTO, SetPointTemp = 240 };
            Assert.True(Said("tests the code " + IRDeviceModel.CommandMakerForACTest(second.F_Code, state)), All());
            host.Click("btnSave");
            Dialog(String(Resource.String.SaveDone));
            Assert.True(Said("AC code number " + codes[1].F_ID), All());
            // the AC's first state (on, cool, 25°, fan low) goes out in the saved code
            state = new ThermostatStatusModel { DeviceMode = ThermostatStatusModel.Mode.Cool, DevicePower = ThermostatStatusModel.Power.ON, DevieFan = ThermostatStatusModel.FAN.LOW, SetPointTemp = 250 };
            Assert.True(Said("sends the AC code " + IRDeviceModel.CommandMakerForACTest(second.F_Code, state)), All());
        }

        [Fact]
        public void D7_ANamedDIYKeyIsLearnedAndSentAnEmptyNameIsRefusedAndTheNamesAreReadBack()
        {
            OpenCategories();
            OpenRemote<IRDiy>("rl_setting_category3", "Init('");
            host.Js("DIYEditButtonClicked", "3");
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSettingIRActivtiy && Text("editText") == "NO NAME"), All());
            // the blaster's answer comes by UDP and again by the relay, and each fills the field: the user types after both
            host.Wait(1500);

            host.Type("editText", "");
            host.Click("btnSave");
            Assert.True(host.OnUi(() => host.FindView<EditText>("editText")?.Hint) == String(Resource.String.FillField), All());
            host.Type("editText", "Fan");
            host.Click("btnSave");
            Dialog(String(Resource.String.SaveDone));
            Assert.True(Said("DIY key 3 is named Fan"), All());
            Assert.DoesNotContain(fixture.Devices.Printed, l => l.EndsWith("DIY key 3 is named "));

            // the user agrees to learn, and points the remote at the blaster
            host.Click("rl_learn");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogLearnActivity && Text("tv") == String(Resource.String.StartLearning)), All());
            host.Click("tv_Agree");
            Dialog(String(Resource.String.Dialog_DiyDone));
            string learned = fixture.Devices.Printed.Last(l => l.StartsWith(fixture.Blaster.Uid + " learned DIY key 3: ")).Split(": ")[1];

            host.Back();
            Assert.True(host.WaitUntil(() => host.TopActivity is IRDiy), All());
            Assert.True(Called("Init('NO NAME;NO NAME;NO NAME;Fan;NO NAME;"), All());
            host.Js("DIYButtonClicked", "3");
            Assert.True(Said("sends DIY key 3 (Fan): " + learned), All());
            Assert.True(Called("RemoveFlash();"), All());

            // a phone that doesn't know the keys' names reads them from the blaster (the toolbar's clock, then yes)
            OpenCategories();
            OpenRemote<IRDiy>("rl_setting_category3", "Init('" + string.Concat(Enumerable.Repeat("NO NAME;", 30)) + "');");
            host.Click("ivRight");
            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is IRDiy, 25000), All());
            Assert.True(Called("Init('NO NAME;NO NAME;NO NAME;Fan;NO NAME;"), All());

            // a name with an apostrophe reaches the page inside its quoted text
            host.Js("DIYEditButtonClicked", "4");
            Assert.True(host.WaitUntil(() => host.TopActivity is DeviceSettingIRActivtiy && Text("editText") == "NO NAME"), All());
            host.Wait(1500);
            host.Type("editText", "Mom's TV");
            host.Click("btnSave");
            Dialog(String(Resource.String.SaveDone));
            host.Back();
            Assert.True(host.WaitUntil(() => host.TopActivity is IRDiy), All());
            Assert.True(Called("Init('NO NAME;NO NAME;NO NAME;Fan;Mom\\'s TV;NO NAME;"), All());
        }

        [Fact]
        public void IRCodeTablesHoldEachBrandsCodesInOrder()
        {
            Assert.Equal(new[] { "Gree", "LG", "Samsung" }, IRDBModel.AcBandsList().Select(b => b.F_Name));
            Assert.Equal(new[] { "LG", "Samsung", "Sony" }, IRDBModel.TVBandsList().Select(b => b.F_Name));
            foreach (var brand in IRDBModel.AcBandsList())
            {
                Assert.Equal(brand.F_Name, IRDBModel.GetBrandInfo(brand.F_ID).F_Name);
                var codes = IRDBModel.GetACBrandCode(brand.F_ID);
                Assert.True(codes.Count >= 2);
                Assert.Equal(codes.OrderBy(c => c.F_ID), codes);
                // a saved index leads back to its brand, and its code is a frame the AC test splices
                Assert.All(codes, c => Assert.Equal(brand.F_ID, IRDBModel.GetBrandCodeInfo(c.F_ID).F_BrandID));
                Assert.All(codes, c => Assert.True(IRDBModel.GetACCode(c.F_CodeID).F_Code.Length >= 20));
            }
            foreach (var brand in IRDBModel.TVBandsList())
            {
                Assert.Equal(brand.F_Name, IRDBModel.GetTVBrandInfo(brand.F_ID).F_Name);
                var codes = IRDBModel.GetTVBrandCode(brand.F_ID);
                Assert.True(codes.Count >= 2);
                Assert.Equal(codes.OrderBy(c => c.F_ID), codes);
                Assert.All(codes, c => Assert.Equal(brand.F_ID, IRDBModel.GetTVBrandCodeInfo(c.F_ID).F_BrandID));
                // a frame for each TV function, then the trailer
                Assert.All(codes, c => Assert.Equal(Enum.GetValues<IRDeviceModel.TVFunctions>().Length * 4 + 8, IRDBModel.GetTVCode(c.F_CodeID).F_Code.Length));
            }
            var all = IRDBModel.AcBandsList().SelectMany(b => IRDBModel.GetACBrandCode(b.F_ID)).Select(c => IRDBModel.GetACCode(c.F_CodeID).F_Code).ToList();
            Assert.Equal(all.Count, all.Distinct().Count());
            // no code saved yet (index 0) and an unknown brand find nothing
            Assert.Null(IRDBModel.GetBrandCodeInfo(0));
            Assert.Null(IRDBModel.GetTVBrandCodeInfo(0));
            Assert.Empty(IRDBModel.GetTVBrandCode(999));
        }

        string[] Rows() => host.OnUi(() =>
        {
            var list = host.FindView<ViewGroup>("rvCommands");
            return Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i).FindViewById<TextView>(Resource.Id.tvFunctionType).Text + " x"
                + list.GetChildAt(i).FindViewById<TextView>(Resource.Id.tvRepeat).Text + " " + list.GetChildAt(i).FindViewById<TextView>(Resource.Id.tvDelay).Text + " s").ToArray();
        });

        /// <summary>On the scenario screen: the IR category, the blaster's row opened, its TV commands' list.</summary>
        void OpenIRCommands()
        {
            // it opens on its first category (or the scenario's), where the blaster isn't
            // it has shown its first category: its devices, or none (the blaster is in none but IR)
            Assert.True(host.WaitUntil(() => host.TopActivity is SenarioActivity && host.OnUi(() =>
                host.FindView<LinearLayout>("llDeviceList").ChildCount > 0 || host.FindView<ImageView>("v_CustomNoItem_iv").Drawable != null)), All());
            host.Item("rvDeviceType", 3);
            Assert.True(host.WaitUntil(() => host.OnUi(() => host.FindView<TextView>("tvDevicename") != null)), All());
            if (!host.OnUi(() => host.FindView<View>("ivTVAdd")?.IsShown == true))
                host.Item("llDeviceList", 0, "llParent");
            Assert.True(host.WaitUntil(() => host.OnUi(() => host.FindView<View>("ivTVAdd")?.IsShown == true)), All());
            host.Click("ivTVAdd");
            Assert.True(host.WaitUntil(() => host.TopActivity is Controller.Scene.AddIRCommandsActivity), All());
        }

        /// <summary>The list's toolbar back hands it to the scenario screen, whose row counts its commands.</summary>
        void HandBack(int count)
        {
            host.Click("ivLeft");
            Assert.True(host.WaitUntil(() => host.TopActivity is SenarioActivity && Text("tvSceneCount")?.EndsWith(" " + count) == true), All());
        }

        /// <summary>Saves the scenario under its name; the commands stored for it.</summary>
        IRCommandModel[] Save(string name)
        {
            host.Click("tvRight");
            Assert.True(host.WaitUntil(() => host.TopActivity is DialogActivity), All());
            host.Type("etName", name);
            host.Click("tvAgree");
            Assert.True(host.WaitUntil(() => host.TopActivity is HomeActivity), All());
            var stored = DB_SceneCommands.GetSceneCommandsBySceneID(DB_Scene.GetAllScenes().Single(s => s.F_SceneName == name).F_ID).Single();
            Assert.Equal((fixture.Blaster.Uid.ToLowerInvariant(), 12, 1), (stored.F_DeviceUID, stored.F_DeviceType, stored.F_Extra1));
            return Newtonsoft.Json.JsonConvert.DeserializeObject<IRCommandModel[]>(stored.F_Extra11);
        }

        [Fact]
        public void F1_AScenariosTVCommandsAreATVKeyAndADIYKeyAndOneIsDeletedLater()
        {
            OpenCategories();
            host.Back();
            host.Select("tablayout_homeactivity", 1);
            host.Click("ll_homeAddDevice");
            OpenIRCommands();
            // TV: power, twice, after 1.5 s; DIY: key 3, once, at once
            host.Select("Func_Type", 0);
            host.Select("Repeat", 1);
            host.Select("Delay", 3);
            host.Click("btnAddWifiDevice");
            host.Select("tabs", 1);
            host.Select("Func_Type", 3);
            host.Click("btnAddWifiDevice");
            // the DIY keys have no names on this phone yet
            string key = String(Resource.String.lbl_learning);
            Assert.Equal(new[] { "1. " + String(2131624101) + " x2 1.5 s", "2. " + key + " x1 0 s" }, Rows());
            HandBack(2);
            // as the scenario sends them: a TV key by its TV function, a DIY key by its number
            Assert.Equal(new[] { (1500, 2, (int)IRDeviceModel.TVFunctions.TV_ONOFF, (int)IRDeviceModel.SubDeviceType.TV), (0, 1, 3, (int)IRDeviceModel.SubDeviceType.DIY) },
                Save("TV night").Select(c => (c.F_Delay, c.F_Repeat, c.F_FunctionID, c.F_Mode)));

            // edited: the list is the scenario's, and loses its first command
            host.Item("rvSenario", 0, "ivSort");
            OpenIRCommands();
            Assert.True(host.WaitUntil(() => Rows().Length == 2), All());
            host.Item("rvCommands", 0, "ivDelete");
            Assert.Equal(new[] { "1. " + key + " x1 0 s" }, Rows());
            HandBack(1);
            Assert.Equal(new[] { 3 }, Save("TV night").Select(c => c.F_FunctionID));
        }
    }
}
