using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MelsaLix;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using UapDevice;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// The parsers the control screens rest on, fed as a device feeds them (a datagram to the phone's UDP port): each reply
    /// becomes its model and event, a malformed one raises nothing.
    /// </summary>
    public class ControlReplyTests : IDisposable
    {
        static readonly string Device = Wire.Serial("DE00000000CC");
        static int seq = 100;

        readonly UAPClient client = UAPClient.Instance;
        readonly BlockingCollection<object> heard = new BlockingCollection<object>();
        readonly UdpClient socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

        public ControlReplyTests()
        {
            client.DeviceHVACStatusEvent += Status;
            client.DeviceHVACSettingEvent += Setting;
            client.DeviceCurtainMotorEvent += Curtain;
            client.DeviceUniversalStatusEvent += Universal;
            client.DeviceAccessControlEvent += Access;
            client.DeviceRGBStatusEvent += Light;
            client.DeviceTouchPanelEvent += Panel;
            client.DeviceIRStatusEvent += InfraRed;
            // the phone's port is open once a status is heard
            for (int i = 0; i < 20 && heard.Count == 0; i++)
            {
                Say("bff7", "0100");
                System.Threading.Thread.Sleep(100);
            }
            while (heard.TryTake(out _, 200)) { }
        }

        public void Dispose()
        {
            client.DeviceHVACStatusEvent -= Status;
            client.DeviceHVACSettingEvent -= Setting;
            client.DeviceCurtainMotorEvent -= Curtain;
            client.DeviceUniversalStatusEvent -= Universal;
            client.DeviceAccessControlEvent -= Access;
            client.DeviceRGBStatusEvent -= Light;
            client.DeviceTouchPanelEvent -= Panel;
            client.DeviceIRStatusEvent -= InfraRed;
            socket.Dispose();
        }

        void Hear(string deviceID, object model)
        {
            if (deviceID == Device.ToLowerInvariant())
                heard.Add(model);
        }

        void Status(object s, HVACStatusOperatingEvent e) => Hear(e.GetInfo().deviceID, e.GetInfo());
        void Setting(object s, HVACSettingOperatingEvent e) => Hear(e.GetInfo().deviceID, e.GetInfo());
        void Curtain(object s, CurtainMotorOperatingModeEvent e) => Hear(e.GetInfo().deviceID, e.GetInfo());
        void Universal(object s, UniversalStatusEvent e) => Hear(e.GetInfo().deviceID, e.GetInfo());
        void Access(object s, AccessControlEvent e) => Hear(e.GetInfo().deviceID, e.GetInfo());
        void Light(object s, RGBOperatingEvent e) => Hear(e.GetInfo().deviceID, e.GetInfo());
        void Panel(object s, TouchPanelEvent e) => Hear(e.GetInfo().deviceID, e.GetInfo());
        void InfraRed(object s, IROperatingEvent e) => Hear(e.GetInfo().deviceID, e.GetInfo());

        /// <summary>The device says this to the phone.</summary>
        void Say(string opCode, string payload)
        {
            byte[] datagram = Wire.Write(Wire.Address(Device), UAPClient.uapsource, System.Threading.Interlocked.Increment(ref seq), opCode, payload);
            socket.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("ANDROID_WIFI_IP") ?? "127.0.0.1"), 9091));
        }

        /// <summary>The device says this to the phone; the next model raised.</summary>
        T Reply<T>(string opCode, string payload)
        {
            Say(opCode, payload);
            Assert.True(heard.TryTake(out object model, TimeSpan.FromSeconds(5)), "nothing raised for " + opCode + " " + payload);
            return Assert.IsType<T>(model);
        }

        [Fact]
        public void StatusRepliesAreDecodedIntoTheirModels()
        {
            // thermostat status: on, cool, Celsius; fan low; set point 22 and room 27, low byte first
            var status = Reply<ThermostatStatusModel>("4007", "000000" + "01" + "00" + "00" + "1600" + "1b00" + "00" + "00");
            Assert.Equal((ThermostatStatusModel.StatusMode.Read, ThermostatStatusModel.Power.ON, ThermostatStatusModel.Mode.Cool, ThermostatStatusModel.FAN.LOW, 22, 27),
                (status.ModeOfSetting, status.DevicePower, status.DeviceMode, status.DevieFan, status.SetPointTemp, status.RoomTemp));
            // thermostat settings: its last power state kept; 30 and 16 the limits, -10 calibration, floor heating
            var setting = Reply<ThermostatSettingModel>("4007", "000100" + "08" + "1e00" + "1000" + "f6ff" + "0100" + "02" + "00");
            Assert.Equal((ThermostatSettingModel.PowerState.PreviousStatus, 30, 16, (short)-10, ThermostatSettingModel.FunctionMode.FH),
                (setting.PowerMode, setting.LimitUp, setting.LimitDown, setting.TempCalibration, setting.DeviceFunctionMode));
            // curtain status: stopped (001), mounted reversed (bit 3), pull-start (bit 6), at 70; and a command's ack
            var curtain = Reply<CurtainMotorModel>("4005", "000000" + "49" + "46");
            Assert.Equal((CurtainMotorModel.MotorStatus.Stop, CurtainMotorModel.Direction.Reverse, true, 70), (curtain.MotorMode, curtain.DirectionMode, curtain.PullStart, curtain.Percentage));
            Assert.Equal(CurtainMotorModel.TypeOfSetting.Success, Reply<CurtainMotorModel>("4005", "01f8").typeOfSetting);
            // a sensor's single status, and a lock's item with its four-byte value
            var door = Reply<UniversalOperatingStatusModel>("bff7", "0101");
            Assert.Equal((1, 1, (int?)null), (door.StatusNumber, door.StatusValue, door.totalStatusCount));
            var battery = Reply<UniversalOperatingStatusModel>("bff7", "0a00000050");
            Assert.Equal((UniversalOperatingStatusModel.AccessControlType.BatteryLevel, 80), (battery.AccessControlItemType, battery.AccessControlValue));
            // a visitor asks the app to open the lock within 30 s
            var ask = Reply<AccessControlModel>("4013", "0001" + "0000001e");
            Assert.Equal((AccessControlModel.TypeOfSetting.Read, AccessControlModel.ModeOfSetting.Unlock, 30), (ask.typeOfSetting, ask.modeOfSetting, ask.SecondsLeft));
            // the light's current status: one colour, mood 0, red 255 and warm 10
            var light = Reply<RGBModel>("4011", "000000f8" + "01" + "00" + "00" + "00" + "ff0000000a");
            Assert.Equal((RGBModel.ModeOfSetting.CurrentStatus, 255, 0, 10), (light.modeOfSetting, light.CurrentStatusRed, light.CurrentStatusMood, light.CurrentStatusWarmLight));
        }

        [Fact]
        public void TheTouchPanelsListsAndRefusalsAreTold()
        {
            var scenes = Reply<TouchpanelModel>("4101", "000100" + "0001" + "0002");
            Assert.Equal(new[] { 1, 2 }, scenes.sceneItemList.Select(s => s.sceneID));
            var name = Reply<TouchpanelModel>("4101", "000201" + "0001" + Wire.Ascii("Away"));
            Assert.Equal((1, "Away"), (name.singleSecurityItem.securityID, name.singleSecurityItem.securityName));
            Assert.True(Reply<TouchpanelModel>("4101", "010203f5f5").PassCodeError);
            Assert.True(Reply<TouchpanelModel>("4101", "010203f5").ItemNotExist);
            Assert.True(Reply<TouchpanelModel>("4101", "010103f5").ItemNotExist);
            var schedule = Reply<TouchpanelModel>("4101", "010303f5");
            Assert.Equal((TouchpanelModel.ModeOfSetting.Schedule, true), (schedule.modeOfSetting, schedule.ItemNotExist));
        }

        [Fact]
        public void TheIRBlastersRepliesTellItsCodeIndexKeyNamesAndLearnedKeys()
        {
            // the TV remote's saved code index, on page 0x0a (pages are hex like every other field)
            var index = Reply<IRDeviceModel>("4009", "00010a" + "01" + "03" + "0004");
            Assert.Equal((10, IRDeviceModel.ModeOfSetting.Parameter, IRDeviceModel.ParameterModeType.Label, IRDeviceModel.SubDeviceType.TV, 4),
                (index.page, index.modeOfSetting, index.parameterModeType, index.subDeviceType, index.DbCodeIndex));
            // DIY key 3 is named, key 4 is not
            var name = Reply<IRDeviceModel>("4009", "000300" + "01" + "03" + "0003" + Wire.Ascii("Fan"));
            Assert.Equal((IRDeviceModel.DIYModeType.Label, 3, "Fan"), (name.dIYModeType, name.DIYCommandID, name.DIYCommandName));
            Assert.Equal("NO NAME", Reply<IRDeviceModel>("4009", "000300" + "01" + "04" + "f5").DIYCommandName);
            // a learn request's ack is too short to be a learned key; the key learned later is told
            Say("4009", "010300" + "00" + "03");
            var learned = Reply<IRDeviceModel>("4009", "010300" + "00" + "03" + "0003" + "a50301");
            Assert.Equal((IRDeviceModel.TypeOfSetting.Modify, IRDeviceModel.ModeOfSetting.DIY, IRDeviceModel.DIYModeType.Command, 3, 3),
                (learned.typeOfSetting, learned.modeOfSetting, learned.dIYModeType, learned.DIYCommandID, learned.PacketLenght));
        }

        [Fact]
        public void MalformedRepliesRaiseNothing()
        {
            // a thermostat status cut short, a status list longer than its values, a light's status without its marker,
            // a scene list with half an id: none is told; the good reply after them is the first heard
            Say("4007", "0000000100");
            Say("bff7", "ff0301");
            Say("4011", "00000000ff");
            Say("4101", "000100" + "000100");
            var list = Reply<UniversalOperatingStatusModel>("bff7", "ff020a0b");
            Assert.Equal(new[] { 10, 11 }, list.totalStatus);
        }

        [Fact]
        public void OneTimePasscodesAreEightDigitsLedByAnyDigit()
        {
            var codes = Enumerable.Range(0, 200).Select(_ => AccessControlModel.GenerateOTP(Device)).ToList();
            Assert.All(codes, c => Assert.Matches("^[0-9]{8}$", c));
            Assert.Equal("0123456789", string.Concat(codes.Select(c => c[0]).Distinct().OrderBy(c => c)));
        }
    }
}
