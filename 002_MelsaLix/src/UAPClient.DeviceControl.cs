/*
 * Builds device-control requests for curtain motors, thermostats, an infrared controller, RGB
 * lighting, indicator-panel scenes and installer data points as hex strings, then sends them. Each
 * method creates a Packet and fills _AdditionalCommand with a header of two-hex-digit fields
 * (usually read/modify type, mode and page). It then appends a mode-specific payload, sets a
 * four-hex-digit _OperationCode for the device family, and returns the int from SendCommand or one
 * of its longer-wait variants. Flag fields are built in a BitArray made from a zeroed byte, so any
 * bit not set stays clear, and ConvertToByte turns that array into one byte. Several methods
 * return 0 without sending for combinations they do not handle, while ReadModifyIR sends whatever
 * it has built.
 */
using System;
using System.Collections;
using System.Linq;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using static MelsaLix.UAPDataTools;

namespace MelsaLix
{
    public sealed partial class UAPClient
    {

        #region 窗簾馬達

        /// <summary>
        /// Read sends only the three-byte header, and Modify appends a payload chosen by
        /// CommandMode. Any typeOfSetting other than Read or Modify falls through to return 0 with
        /// no packet sent.
        /// </summary>
        public int ReadModifyCurtainMotorItems(CurtainMotorModel model)
        {
            if (model.typeOfSetting == CurtainMotorModel.TypeOfSetting.Read)
            {
                using (Packet packet = new Packet())
                {
                    int typeSetting = (int)model.typeOfSetting;
                    int commandMode = (int)model.CommandMode;
                    // Each field is an int written as two lowercase hex digits, so type, mode and
                    // page take one byte each; a page of 3 becomes 03.
                    packet._AdditionalCommand = typeSetting.ToString("x2") + commandMode.ToString("x2") + model.page.ToString("x2");
                    packet._OperationCode = "4004";

                    return SendCommand(packet, model.deviceID, true);
                }
            }
            else if (model.typeOfSetting == CurtainMotorModel.TypeOfSetting.Modify)
            {
                using (Packet packet = new Packet())
                {
                    int typeSetting = (int)model.typeOfSetting;
                    int commandMode = (int)model.CommandMode;

                    packet._AdditionalCommand = typeSetting.ToString("x2") + commandMode.ToString("x2") + model.page.ToString("x2");


                    // A CommandMode that is neither status nor setting sends just the three-byte
                    // header.
                    if (model.CommandMode == CurtainMotorModel.CommandModeType.status)
                    {
                        // The array comes from a zero byte, so every bit starts clear and the
                        // explicit false assignments below only restate that.
                        var byteBit = new BitArray(new byte[1]);

                        if (model.DirectionMode == CurtainMotorModel.Direction.Forward)
                        {
                            // In forward direction Open leaves bits 0 to 2 clear, Stop sets bit 0,
                            // Close sets bit 1 and NA sets all three; a MotorMode outside these
                            // cases keeps all bits clear and is sent like Open.
                            switch (model.MotorMode)
                            {
                                case CurtainMotorModel.MotorStatus.Open:
                                    byteBit[0] = byteBit[1] = byteBit[2] = false;
                                    break;
                                case CurtainMotorModel.MotorStatus.Stop:
                                    byteBit[0] = true;
                                    byteBit[1] = byteBit[2] = false;
                                    break;
                                case CurtainMotorModel.MotorStatus.Close:
                                    byteBit[1] = true;
                                    byteBit[0] = byteBit[2] = false;
                                    break;
                                case CurtainMotorModel.MotorStatus.NA:
                                    byteBit[0] = byteBit[1] = byteBit[2] = true;
                                    break;
                            }

                            packet._AdditionalCommand += ConvertToByte(byteBit).ToString("x2");

                            // In forward direction the percentage is sent inverted (100 - value),
                            // so 30 becomes 70; 255 is passed through unchanged. The caller's
                            // model keeps its value, so sending it again sends the same.
                            // "x2" gives two hex digits only for values up to 255; anything larger
                            // widens the field and shifts every later byte in the packet.
                            packet._AdditionalCommand += (model.Percentage != 255 ? 100 - model.Percentage : model.Percentage).ToString("x2");
                        }
                        else if (model.DirectionMode == CurtainMotorModel.Direction.Reverse)
                        {
                            // Reverse direction swaps Open and Close relative to the forward
                            // table: Close is now the all-clear pattern and Open sets bit 1, while
                            // Stop and NA keep their bits. An unmatched MotorMode here is sent
                            // like Close.
                            switch (model.MotorMode)
                            {
                                case CurtainMotorModel.MotorStatus.Close:
                                    byteBit[0] = byteBit[1] = byteBit[2] = false;
                                    break;
                                case CurtainMotorModel.MotorStatus.Stop:
                                    byteBit[0] = true;
                                    byteBit[1] = byteBit[2] = false;
                                    break;
                                case CurtainMotorModel.MotorStatus.Open:
                                    byteBit[1] = true;
                                    byteBit[0] = byteBit[2] = false;
                                    break;
                                case CurtainMotorModel.MotorStatus.NA:
                                    byteBit[0] = byteBit[1] = byteBit[2] = true;
                                    break;
                            }

                            packet._AdditionalCommand += ConvertToByte(byteBit).ToString("x2");
                            // Unlike forward, the percentage goes out as given, so 30 is sent as
                            // 1e.
                            packet._AdditionalCommand += model.Percentage.ToString("x2");
                        }
                    }
                    else if (model.CommandMode == CurtainMotorModel.CommandModeType.setting)
                    {
                        // Setting mode sends one flag byte: bit 0 is clear for Forward and set for
                        // Reverse, and bit 3 mirrors PullStart. A direction outside the two cases
                        // leaves bit 0 clear.
                        var byteBit = new BitArray(new byte[1]);

                        if (model.DirectionMode == CurtainMotorModel.Direction.Forward)
                        {
                            byteBit[0] = false;
                        }
                        else if (model.DirectionMode == CurtainMotorModel.Direction.Reverse)
                        {
                            byteBit[0] = true;
                        }

                        byteBit[3] = model.PullStart;

                        packet._AdditionalCommand += ConvertToByte(byteBit).ToString("x2");
                    }




                    // Read and Modify share operation code 4004; the first header byte tells them
                    // apart.
                    packet._OperationCode = "4004";

                    return SendCommand(packet, model.deviceID, true);
                }
            }


            return 0;
        }
        #endregion

        #region 溫控器

        /// <summary>
        /// The header is device byte 00, selector 00, then the page. ReadThermostatSetting differs
        /// only in a selector of 01. All four thermostat methods use operation code 4006.
        /// </summary>
        public int ReadThermostatStatus(string deviceID, int page)
        {
            using (Packet packet = new Packet())
            {

                int device = 0;

                int settingQ = 0;

                packet._AdditionalCommand = device.ToString("x2") +
                    settingQ.ToString("x2") + page.ToString("x2");


                packet._OperationCode = "4006";

                return SendCommand(packet, deviceID, true);
            }
        }

        /// <summary>
        /// Same request as ReadThermostatStatus with the selector byte set to 01, the same selector
        /// ModifyThermostatSetting puts in its 0101 header.
        /// </summary>
        public int ReadThermostatSetting(string deviceID, int page)
        {
            using (Packet packet = new Packet())
            {

                int device = 0;

                int settingQ = 1;

                packet._AdditionalCommand = device.ToString("x2") +
                    settingQ.ToString("x2") + page.ToString("x2");

                packet._OperationCode = "4006";

                return SendCommand(packet, deviceID, true);
            }
        }


        /// <summary>
        /// Writes the status block in a fixed order: header 01 00 and page, the power/mode/unit
        /// byte, the fan byte with a zero pad byte, the setpoint, two zero bytes, and the
        /// frost-protection byte with a zero pad. Moving any field shifts every later byte.
        /// </summary>
        public int ModifyThermostatStatus(ThermostatStatusModel model)
        {
            using (Packet packet = new Packet())

            {
                packet._AdditionalCommand = "0100" + model.Page.ToString("x2");

                #region Bit0

                BitArray device = new BitArray(new byte[1]);

                if (model.DevicePower == ThermostatStatusModel.Power.ON) device[0] = true; else device[0] = false;

                // Cool is the all-clear pattern in bits 1 to 4, Heat sets bit 1 and Dry sets bit
                // 2. Any other mode keeps those bits clear, so it is sent as Cool.
                if (model.DeviceMode == ThermostatStatusModel.Mode.Cool)
                {
                    device[1] = device[2] = device[3] = device[4] = false;
                }
                else if (model.DeviceMode == ThermostatStatusModel.Mode.Heat)
                {
                    device[1] = true;
                    device[2] = device[3] = device[4] = false;
                }
                else if (model.DeviceMode == ThermostatStatusModel.Mode.Dry)
                {
                    device[2] = true;
                    device[1] = device[3] = device[4] = false;
                }

                // Bit 5 is clear for Celcius and set for every other unit value.
                if (model.DeviceTempUnit == ThermostatStatusModel.Unit.Celcius)
                {

                    device[5] = device[6] = device[7] = false;
                }
                else
                {
                    device[5] = true;
                    device[6] = device[7] = false;
                }

                packet._AdditionalCommand += ConvertToByte(device).ToString("x2");
                #endregion

                #region Bit1

                device = new BitArray(new byte[1]);

                // Fan speed is a two-bit code in bits 0 and 1: LOW has both clear, MED sets bit 0,
                // HIGH sets bit 1 and AUTO sets both. An unmatched value leaves both clear, the
                // same as LOW.
                if (model.DevieFan == ThermostatStatusModel.FAN.LOW)
                {
                    device[0] = device[1] = device[2] = device[3] = false;
                }
                else if (model.DevieFan == ThermostatStatusModel.FAN.MED)
                {
                    device[0] = true;
                    device[1] = device[2] = device[3] = false;
                }
                else if (model.DevieFan == ThermostatStatusModel.FAN.HIGH)
                {
                    device[1] = true;
                    device[0] = device[2] = device[3] = false;
                }
                else if (model.DevieFan == ThermostatStatusModel.FAN.AUTO)
                {
                    device[0] = device[1] = true;
                    device[2] = device[3] = false;
                }

                packet._AdditionalCommand += ConvertToByte(device).ToString("x2") + "00";

                #endregion

                // Formats four hex digits and swaps the halves so the low byte goes first. For
                // example, 250 formats as 00fa and is sent as fa00.
                packet._AdditionalCommand += model.SetPointTemp.ToString("x4").Substring(2, 2) + model.SetPointTemp.ToString("x4").Substring(0, 2);

                packet._AdditionalCommand += "0000";
                #region Bit5

                device = new BitArray(new byte[1]);

                // Only a value of exactly 1 sets bit 0; 0, 2 or any other value leaves it clear.
                if (model.FrostProtection == 1) device[0] = true; else device[0] = false;

                packet._AdditionalCommand += ConvertToByte(device).ToString("x2") + "00";

                #endregion

                packet._OperationCode = "4006";

                return SendCommand(packet, model.deviceID, true);
            }
        }

        /// <summary>
        /// Writes the settings block: header 01 01 and page, the flag byte, four two-byte values
        /// (LimitUp, LimitDown, TempCalibration, Threshold) each with the low byte first, then the
        /// frost/function byte with a zero pad.
        /// </summary>
        public int ModifyThermostatSetting(ThermostatSettingModel model)
        {
            using (Packet packet = new Packet())
            {
                packet._AdditionalCommand = "0101" + model.Page.ToString("x2");

                #region Bit0

                BitArray device = new BitArray(new byte[1]);

                // Bit 0 is set only when ResetFactory is exactly 1. Bit 1 is set for Lock and
                // clear for any other ChildMode.
                if (model.ResetFactory == 1) device[0] = true; else device[0] = false;

                if (model.ChildMode == ThermostatSettingModel.ChildLock.Lock) device[1] = true; else device[1] = false;

                // Power-on behaviour uses bits 2 and 3: AlwaysOff leaves both clear, AlwaysOn sets
                // bit 2 and PreviousStatus sets bit 3. Any other value stays clear like AlwaysOff.
                if (model.PowerMode == ThermostatSettingModel.PowerState.AlwaysOff)
                {
                    device[2] = device[3] = device[4] = false;
                }
                else if (model.PowerMode == ThermostatSettingModel.PowerState.AlwaysOn)
                {
                    device[2] = true;
                    device[3] = device[4] = false;
                }
                else if (model.PowerMode == ThermostatSettingModel.PowerState.PreviousStatus)
                {
                    device[3] = true;
                    device[2] = device[4] = false;
                }

                // ModifyThermostatStatus sets bit 5 for any non-Celsius unit, but this method sets
                // it only for Farenhite and leaves it clear for any other value.
                if (model.DeviceTempUnit == ThermostatSettingModel.Unit.Celcius)
                {
                    device[5] = device[6] = device[7] = false;
                }
                else if (model.DeviceTempUnit == ThermostatSettingModel.Unit.Farenhite)
                {
                    device[5] = true;
                    device[6] = device[7] = false;
                }

                packet._AdditionalCommand += ConvertToByte(device).ToString("x2");


                #endregion


                // Same low-byte-first swap as the setpoint: a LimitUp of 300 formats as 012c and
                // is sent as 2c01.
                packet._AdditionalCommand += model.LimitUp.ToString("x4").Substring(2, 2) + model.LimitUp.ToString("x4").Substring(0, 2);


                packet._AdditionalCommand += model.LimitDown.ToString("x4").Substring(2, 2) + model.LimitDown.ToString("x4").Substring(0, 2);


                // TempCalibration is a short, so a negative one formats as its own four hex
                // digits (-2 gives fffe).
                packet._AdditionalCommand += model.TempCalibration.ToString("x4").Substring(2, 2) + model.TempCalibration.ToString("x4").Substring(0, 2);


                packet._AdditionalCommand += model.Threshold.ToString("x4").Substring(2, 2) + model.Threshold.ToString("x4").Substring(0, 2);

                #region Bit7

                device = new BitArray(new byte[1]);

                if (model.FrostProtection == 1) device[0] = true; else device[0] = false;

                // Bit 1 selects the function mode: clear for HVAC and set for FH. Other values
                // leave it clear.
                if (model.DeviceFunctionMode == ThermostatSettingModel.FunctionMode.HVAC)
                {
                    device[1] = device[2] = device[3] = false;
                }
                else if (model.DeviceFunctionMode == ThermostatSettingModel.FunctionMode.FH)
                {
                    device[1] = true;
                    device[2] = device[3] = false;
                }

                packet._AdditionalCommand += ConvertToByte(device).ToString("x2") + "00";
                #endregion

                packet._OperationCode = "4006";

                return SendCommand(packet, model.deviceID, true);


            }
        }


        #endregion

        #region 通用紅外控制器(升級版)

        /// <summary>
        /// Uses operation code 4008 with a type, mode and page header. Each handled Modify mode
        /// returns its own send. Modify with SendRaw or an unlisted mode, Read with any mode but
        /// Parameter, and any other typeOfSetting all reach the final send with whatever has been
        /// appended so far.
        /// </summary>
        public int ReadModifyIR(IRDeviceModel model)
        {
            using (Packet packet = new Packet())
            {
                packet._OperationCode = "4008";
                packet._AdditionalCommand = ((int)model.typeOfSetting).ToString("x2");
                packet._AdditionalCommand += ((int)model.modeOfSetting).ToString("x2") + model.page.ToString("x2");


                if (model.typeOfSetting == IRDeviceModel.TypeOfSetting.Modify)
                {
                    // PacketLenght is written back to the model as the byte count of the hex
                    // string, which is half its character length: a commandCode of a1b2c3 gives 3.
                    // When commandCode is null the model's existing value is kept, and appending
                    // the null code adds nothing.
                    if (model.commandCode != null) model.PacketLenght = model.commandCode.Length / 2;

                    switch (model.modeOfSetting)
                    {
                        case IRDeviceModel.ModeOfSetting.Test:

                            // Both test types append the same two-byte length followed by the
                            // code. A testModeType outside them adds nothing but the packet is
                            // still sent.
                            if (model.testModeType == IRDeviceModel.TestModeType.AC)
                            {
                                packet._AdditionalCommand += model.PacketLenght.ToString("x4");
                                packet._AdditionalCommand += model.commandCode;

                            }
                            else if (model.testModeType == IRDeviceModel.TestModeType.Other)
                            {
                                packet._AdditionalCommand += model.PacketLenght.ToString("x4");
                                packet._AdditionalCommand += model.commandCode;

                            }

                            // Test mode sends through SendCommandWithMoreWait with 60 as its last
                            // argument instead of the plain SendCommand.
                            return SendCommandWithMoreWait(packet, model.deviceID, true, 60);

                        case IRDeviceModel.ModeOfSetting.Parameter:

                            // Parameter mode adds parameter-type and sub-device-type bytes.
                            // Command then adds the two-byte length, high byte first unlike the
                            // thermostat values, and the code. Label adds the two-byte
                            // DbCodeIndex.
                            packet._AdditionalCommand += ((int)model.parameterModeType).ToString("x2");
                            packet._AdditionalCommand += ((int)model.subDeviceType).ToString("x2");
                            if (model.parameterModeType == IRDeviceModel.ParameterModeType.Command)
                                packet._AdditionalCommand += model.PacketLenght.ToString("x4") + model.commandCode;
                            else if (model.parameterModeType == IRDeviceModel.ParameterModeType.Label)
                                packet._AdditionalCommand += model.DbCodeIndex.ToString("x4");

                            return SendCommand(packet, model.deviceID, true);

                        case IRDeviceModel.ModeOfSetting.Emitter:
                            packet._AdditionalCommand += model.commandCode;

                            // Emitter appends the code with no length prefix and sends through
                            // SendCommandWithMoreWaitFirstLocal with 30.
                            return SendCommandWithMoreWaitFirstLocal(packet, model.deviceID, true, 30);
                        case IRDeviceModel.ModeOfSetting.DIY:
                            packet._AdditionalCommand += ((int)model.dIYModeType).ToString("x2");

                            switch (model.dIYModeType)
                            {
                                case IRDeviceModel.DIYModeType.Command:
                                    // Command adds the DIY command id as one byte and DIYLearnTime
                                    // as two bytes, high byte first.
                                    packet._AdditionalCommand += model.DIYCommandID.ToString("x2");
                                    packet._AdditionalCommand += model.DIYLearnTime.ToString("x4");
                                    break;
                                case IRDeviceModel.DIYModeType.Label:

                                    // An empty name is replaced by the id in decimal, so id 12
                                    // becomes the label 12. The replacement is stored back on the
                                    // model.
                                    if (model.DIYCommandName.Length == 0) model.DIYCommandName = model.DIYCommandID.ToString();

                                    string str = model.DIYCommandName;
                                    Byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(str);
                                    string hexResult = ByteArrayToString(byteArray);

                                    packet._AdditionalCommand += model.DIYCommandID.ToString("x2");
                                    // The length field counts UTF-8 bytes, not characters: a
                                    // three-character CJK label is 9 bytes, sent as 0009, followed
                                    // by those bytes as hex from ByteArrayToString.
                                    packet._AdditionalCommand += byteArray.Count().ToString("x4");
                                    packet._AdditionalCommand += hexResult;
                                    break;
                                // Format sends only the header and the DIY mode byte.
                                case IRDeviceModel.DIYModeType.Format:
                                    break;
                            }

                            return SendCommand(packet, model.deviceID, true);

                        case IRDeviceModel.ModeOfSetting.SendRaw:

                            break;
                    }

                }
                else if (model.typeOfSetting == IRDeviceModel.TypeOfSetting.Read)
                {
                    // Read Parameter returns from its own send. The other read modes break to the
                    // final send, and DIY adds its mode byte there, plus the command id for Label.
                    switch (model.modeOfSetting)
                    {
                        case IRDeviceModel.ModeOfSetting.Parameter:

                            packet._AdditionalCommand += ((int)model.parameterModeType).ToString("x2");
                            packet._AdditionalCommand += ((int)model.subDeviceType).ToString("x2");

                            return SendCommand(packet, model.deviceID, true);

                        case IRDeviceModel.ModeOfSetting.Emitter:

                            break;
                        case IRDeviceModel.ModeOfSetting.DIY:

                            packet._AdditionalCommand += ((int)model.dIYModeType).ToString("x2");

                            switch (model.dIYModeType)
                            {
                                case IRDeviceModel.DIYModeType.Command:
                                    break;
                                case IRDeviceModel.DIYModeType.Label:
                                    packet._AdditionalCommand += model.DIYCommandID.ToString("x2");
                                    break;
                                case IRDeviceModel.DIYModeType.Format:
                                    break;
                            }

                            break;
                        case IRDeviceModel.ModeOfSetting.SendRaw:
                            break;
                    }
                }

                return SendCommand(packet, model.deviceID, true);
            }


        }

        #endregion

        #region 雙變色RGB

        /// <summary>
        /// Uses operation code 4010 with a type, mode and page header. Read adds nothing except the
        /// mood number for FunctionSetting, and Modify appends the payload of the selected mode.
        /// Any type or mode not listed returns 0 without sending.
        /// </summary>
        public int ReadModifyRGBOutputControl(RGBModel model)
        {
            using (Packet packet = new Packet())
            {
                packet._OperationCode = "4010";
                packet._AdditionalCommand = ((int)model.typeOfSetting).ToString("x2");
                packet._AdditionalCommand += ((int)model.modeOfSetting).ToString("x2") + model.page.ToString("x2");

                if (model.typeOfSetting == RGBModel.TypeOfSetting.Read)
                {
                    switch (model.modeOfSetting)
                    {
                        case RGBModel.ModeOfSetting.CurrentStatus:
                            return SendCommand(packet, model.deviceID, true);
                        case RGBModel.ModeOfSetting.FunctionState:
                            return SendCommand(packet, model.deviceID, true);
                        case RGBModel.ModeOfSetting.FunctionSetting:
                            packet._AdditionalCommand += model.FunctionSettingMoodNumber.ToString("x2");
                            return SendCommand(packet, model.deviceID, true);
                        case RGBModel.ModeOfSetting.DeviceModeStatus:
                            return SendCommand(packet, model.deviceID, true);
                    }
                }
                else if (model.typeOfSetting == RGBModel.TypeOfSetting.Modify)
                {
                    switch (model.modeOfSetting)
                    {
                        case RGBModel.ModeOfSetting.CurrentStatus:

                            // The CurrentStatus payload has seven one-byte fields (change mode,
                            // interval, red, green, blue, cold light, warm light) followed by two
                            // two-byte timers written high byte first, eleven bytes in all.
                            packet._AdditionalCommand += ((int)model.CurrentStatusColorChangeModeType).ToString("x2");
                            packet._AdditionalCommand += model.CurrentStatusChangeModeInterval.ToString("x2");
                            packet._AdditionalCommand += model.CurrentStatusRed.ToString("x2");
                            packet._AdditionalCommand += model.CurrentStatusGreen.ToString("x2");
                            packet._AdditionalCommand += model.CurrentStatusBlue.ToString("X2");
                            packet._AdditionalCommand += model.CurrentStatusColdLight.ToString("x2");
                            packet._AdditionalCommand += model.CurrentStatusWarmLight.ToString("x2");
                            packet._AdditionalCommand += model.CurrentStatusOnTimer.ToString("x4");
                            packet._AdditionalCommand += model.CurrentStatusOffTimer.ToString("x4");
                            return SendCommand(packet, model.deviceID, true);

                        case RGBModel.ModeOfSetting.FunctionState:
                            packet._AdditionalCommand += model.FunctionStateMoodNumber.ToString("x2");
                            return SendCommand(packet, model.deviceID, true);
                        case RGBModel.ModeOfSetting.FunctionSetting:
                            packet._AdditionalCommand += model.FunctionSettingMoodNumber.ToString("x2");
                            // The colour-count byte is taken from _FunctionSettingTotalColor, not
                            // counted from FunctionSettingColorList.
                            packet._AdditionalCommand += model._FunctionSettingTotalColor.ToString("x2");
                            packet._AdditionalCommand += ((int)model.FunctionSettingModeType).ToString("x2");
                            packet._AdditionalCommand += model._FunctionSettingInterval.ToString("x2");

                            string TotalColor = "";
                            // Each colour tuple becomes five one-byte fields, or ten hex digits.
                            // Three colours add 30 digits, and an empty list adds none.
                            foreach (var o in model.FunctionSettingColorList)
                            {
                                TotalColor += o.Item1.ToString("x2") + o.Item2.ToString("x2") + o.Item3.ToString("x2") + o.Item4.ToString("x2") + o.Item5.ToString("x2");
                            }
                            packet._AdditionalCommand += TotalColor;

                            return SendCommand(packet, model.deviceID, true);

                        case RGBModel.ModeOfSetting.DeviceModeStatus:
                            // One flag byte: bit 0 is the RGB status, bit 1 cold light and bit 2
                            // warm light, copied from the model's booleans. All other bits stay
                            // clear.
                            var set1 = new BitArray(new byte[1]);
                            set1[0] = model.DeviceModeRGBStatus;
                            set1[1] = model.DeviceModeColdLightStatus;
                            set1[2] = model.DeviceModeWarmLightStatus;

                            packet._AdditionalCommand += ConvertToByte(set1).ToString("x2");
                            return SendCommand(packet, model.deviceID, true);
                    }
                }

                return 0;
            }


        }

        #endregion

        #region 設備指示燈盤面

        /// <summary>
        /// Uses operation code 400c with a header of type and mode only, without a page byte.
        /// Modify handles Remove, ChannelType and SceneCommand, and Read handles ChannelType,
        /// ChannelSceneTotal, TotalChannel and SceneCommand. Read Remove and every other
        /// combination return 0 without sending.
        /// </summary>
        public int ReadModifyDeviceSceneFeatures(DeviceScenarioModel model)
        {
            using (Packet packet = new Packet())
            {
                packet._OperationCode = "400c";
                packet._AdditionalCommand = ((int)model.TypeOfSetting).ToString("x2");
                packet._AdditionalCommand += ((int)model.ModeOfSetting).ToString("x2");


                if (model.TypeOfSetting == DeviceScenarioModel.ScenarioTypeOfSetting.Modify)
                {
                    switch (model.ModeOfSetting)
                    {

                        case DeviceScenarioModel.ScenarioModeOfSetting.Remove:
                            // Remove sends the channel and state bytes.
                            packet._AdditionalCommand += model.Channel.ToString("x2") + ((int)model.State).ToString("x2");

                            return SendCommand(packet, model.deviceID, true);


                        case DeviceScenarioModel.ScenarioModeOfSetting.ChannelType:

                            packet._AdditionalCommand += model.Channel.ToString("x2") + ((int)model.TypeOfChannel).ToString("x2");
                            return SendCommand(packet, model.deviceID, true);

                        case DeviceScenarioModel.ScenarioModeOfSetting.SceneCommand:

                            packet._AdditionalCommand += model.Channel.ToString("x2") + model.CurrentSceneNumber.ToString("x2") + ((int)model.State).ToString("x2");
                            // The scene's command follows the channel, scene number and state.
                            // DestinationDeviceID and UAPCode are appended exactly as stored,
                            // without formatting or padding, then come the payload length as one
                            // byte and the payload.
                            packet._AdditionalCommand += model.ItemStructure.DestinationDeviceID + model.ItemStructure.UAPCode + model.ItemStructure.PacketLenght.ToString("x2") + model.ItemStructure.Payload;
                            return SendCommand(packet, model.deviceID, true);
                    }
                }

                else if (model.TypeOfSetting == DeviceScenarioModel.ScenarioTypeOfSetting.Read)
                {
                    switch (model.ModeOfSetting)
                    {
                        case DeviceScenarioModel.ScenarioModeOfSetting.Remove:
                            break;

                        case DeviceScenarioModel.ScenarioModeOfSetting.ChannelType:

                            packet._AdditionalCommand += model.Channel.ToString("x2");

                            return SendCommand(packet, model.deviceID, true);

                        case DeviceScenarioModel.ScenarioModeOfSetting.ChannelSceneTotal:
                            packet._AdditionalCommand += model.Channel.ToString("x2") + ((int)model.State).ToString("x2");
                            return SendCommand(packet, model.deviceID, true);

                        case DeviceScenarioModel.ScenarioModeOfSetting.TotalChannel:
                            // TotalChannel sends only the two-byte header.
                            return SendCommand(packet, model.deviceID, true);

                        case DeviceScenarioModel.ScenarioModeOfSetting.SceneCommand:
                            // Reads one scene entry using the same channel, scene number and state
                            // selector that the Modify branch writes before its command data.
                            packet._AdditionalCommand += model.Channel.ToString("x2") + model.CurrentSceneNumber.ToString("x2") + ((int)model.State).ToString("x2");
                            return SendCommand(packet, model.deviceID, true);
                    }
                }

                return 0;
            }
        }

        #endregion

        #region 安裝調試盤面用

        /// <summary>
        /// Operation code bffa with an empty additional command, so the request carries no payload.
        /// </summary>
        public int ReadDataPointOperationStatus(string deviceID)
        {
            using (Packet packet = new Packet())
            {
                packet._AdditionalCommand = "";
                packet._OperationCode = "bffa";
                return SendCommand(packet, deviceID, true);
            }
        }
        /// <summary>
        /// Sends the actuator type and value as one byte each under code 7ffe; a value of 200 is
        /// sent as c8.
        /// </summary>
        public int ModifyDataPointOperation(string deviceID, int ActuatorType, int value)
        {
            using (Packet packet = new Packet())
            {
                packet._AdditionalCommand = ActuatorType.ToString("x2") + value.ToString("x2");
                packet._OperationCode = "7ffe";
                return SendCommand(packet, deviceID, true);
            }
        }
        #endregion
    }
}
