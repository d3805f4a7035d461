/*
 * Converts stored scene commands into hex-string device packets, and parses hex response payloads
 * back into device models. GetSceneItemForDevice switches on the row's numeric device type. It
 * builds a curtain, thermostat, IR or RGB model, deserializing the JSON held in F_Extra11 where
 * needed, and passes it to a private builder. Each builder appends fixed-width hex fields to
 * Payload in wire order, sets a UAPCode and the destination device ID, and sets PacketLenght to
 * Payload.Length / 2, which is the byte count. The Analyze methods do the reverse: they read fixed
 * hex offsets from a payload string and swallow parse exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using MelsaLix.Models;
using MelsaLix.Models.DbModel;
using MelsaLix.Models.OperatingModel;
using MelsaLix.Models.PropertyModel;
using static MelsaLix.Models.PropertyModel.DeviceScenarioModel;


namespace MelsaLix
{
   public sealed partial class UAPClient
    {
       
        /// <summary>
        /// Builds a UAPCode 4006 item of 12 bytes when each field has its expected width: "01",
        /// "00", page, flag byte, fan byte, "00", a little-endian set point, two zero bytes, a
        /// frost byte and "00". The offsets match those read by AnalyzeThermostatScene: flags at
        /// hex offset 6, fan at 8, set point at 12, frost at 20.
        /// </summary>
        private SceneItemStructure SceneItemOfThermostatStatus(ThermostatStatusModel model)
        {
            SceneItemStructure structure = new SceneItemStructure();

            // "x2" gives two digits only for pages 0 to 255. A larger value writes more digits and
            // shifts every later field away from the offsets the parser expects.
            structure.Payload = "0100" + model.Page.ToString("x2");

            // A BitArray over one zero byte holds 8 bits, all false. Any bit not assigned below is
            // therefore sent as 0.
            BitArray d1 = new BitArray(new byte[1]);
            if (model.DevicePower == ThermostatStatusModel.Power.ON)
                d1[0] = true;
            else
                d1[0] = false;

            // Bits 1 and 2 carry the mode. A mode other than Cool, Heat or Dry leaves them clear,
            // so it encodes the same as Cool and is read back as Cool by AnalyzeThermostatScene.
            if (model.DeviceMode == ThermostatStatusModel.Mode.Cool)
                d1[1] = d1[2] = d1[3] = d1[4] = false;
            else if (model.DeviceMode == ThermostatStatusModel.Mode.Heat)
            {
                d1[1] = true;
                d1[2] = d1[3] = d1[4] = false;
            }
            else if (model.DeviceMode == ThermostatStatusModel.Mode.Dry)
            {
                d1[2] = true;
                d1[1] = d1[3] = d1[4] = false;
            }


            // Only Celcius clears bit 5. Every other unit sets it, and the parser maps a set bit 5
            // to Farenhite.
            if (model.DeviceTempUnit == ThermostatStatusModel.Unit.Celcius)
                d1[5] = d1[6] = d1[7] = false;
            else
            {
                d1[5] = true;
                d1[6] = d1[7] = false;
            }

            structure.Payload += UAPDataTools.ConvertToByte(d1).ToString("x2");
            // Starts a fresh zeroed array for the fan byte, so no bits carry over from the flag
            // byte.
            d1 = new BitArray(new byte[1]);

            // The fan uses bits 0 and 1: LOW 00, MED bit 0, HIGH bit 1, AUTO both. These are the
            // four combinations the parser decodes at hex offset 8.
            if (model.DevieFan == ThermostatStatusModel.FAN.LOW)
                d1[0] = d1[1] = d1[2] = d1[3] = false;
            else if (model.DevieFan == ThermostatStatusModel.FAN.MED)
            {
                d1[0] = true;
                d1[1] = d1[2] = d1[3] = false;
            }
            else if (model.DevieFan == ThermostatStatusModel.FAN.HIGH)
            {
                d1[1] = true;
                d1[0] = d1[2] = d1[3] = false;

            }
            else if (model.DevieFan == ThermostatStatusModel.FAN.AUTO)
            {
                d1[0] = d1[1] = true;
                d1[2] = d1[3] = false;
            }
            // A zero padding byte follows the fan byte. It occupies hex offsets 10 to 11, which
            // the parser skips.
            structure.Payload += UAPDataTools.ConvertToByte(d1).ToString("x2")+"00";
            // Writes the set point low byte first. For example, 300 formats as "012c" and is
            // emitted as "2c01". AnalyzeThermostatScene swaps the bytes back. This assumes 0 to
            // 65535, since a longer hex string would make the substrings pick the wrong digits.
            structure.Payload += model.SetPointTemp.ToString("x4").Substring(2, 2) + model.SetPointTemp.ToString("x4").Substring(0, 2);

            // Two zero bytes fill the slot at hex offsets 16 to 19, which the parser reads as
            // RoomTemp.
            structure.Payload += "0000";

            d1 = new BitArray(new byte[1]);
            // Only the value 1 sets the frost bit. Any other value, including 2 or -1, is sent as
            // off.
            if (model.FrostProtection == 1)
                d1[0] = true;
            else
                d1[0] = false;
            structure.Payload += UAPDataTools.ConvertToByte(d1).ToString("x2") + "00";

            structure.DestinationDeviceID = model.deviceID;
            structure.UAPCode = "4006";
            // PacketLenght counts bytes, not hex characters, so a 24-character payload gives 12.
            structure.PacketLenght = structure.Payload.Length / 2;
            return structure;
        }

        /// <summary>
        /// Builds a UAPCode 4010 item. The first three bytes are type, mode and page. A body
        /// follows only for Modify. Read, or a Modify mode other than CurrentStatus or
        /// FunctionState, yields just the 3-byte header.
        /// </summary>
        private SceneItemStructure SceneItemOfRGBCW(RGBModel model)
        {
            SceneItemStructure scembeItem = new SceneItemStructure();
            scembeItem.Payload = ((int)model.typeOfSetting).ToString("x2");
            scembeItem.Payload += ((int)model.modeOfSetting).ToString("x2") + model.page.ToString("x2");
            if (model.typeOfSetting == RGBModel.TypeOfSetting.Modify)
            {
                switch (model.modeOfSetting)
                {
                    case RGBModel.ModeOfSetting.CurrentStatus:
                        // The CurrentStatus body is change-mode type, interval, red, green, blue,
                        // cold, warm, then the on and off timers as two big-endian bytes each.
                        // That makes 14 bytes in all. Blue uses upper-case hex, which the parser's
                        // base-16 conversion accepts equally. The offsets mirror
                        // AnalyzeRGBCWScene: 6 to 19 for single bytes, 20 and 24 for the timers.
                        scembeItem.Payload += ((int)model.CurrentStatusColorChangeModeType).ToString("x2") +
                            model.CurrentStatusChangeModeInterval.ToString("x2") + model.CurrentStatusRed.ToString("x2") + model.CurrentStatusGreen.ToString("x2") +
                            model.CurrentStatusBlue.ToString("X2") + model.CurrentStatusColdLight.ToString("x2") + model.CurrentStatusWarmLight.ToString("x2")
                            + model.CurrentStatusOnTimer.ToString("x4") + model.CurrentStatusOffTimer.ToString("x4");



                        break;
                    case RGBModel.ModeOfSetting.FunctionState:
                        // FunctionState adds a single mood-number byte, which the parser reads
                        // back at hex offset 6.
                        scembeItem.Payload += model.FunctionStateMoodNumber.ToString("x2");
                        break;
                }
            }

            scembeItem.DestinationDeviceID = model.deviceID;
            scembeItem.UAPCode = "4010";
            scembeItem.PacketLenght = scembeItem.Payload.Length / 2;
            return scembeItem;


        }
        /// <summary>
        /// Builds a UAPCode 4008 item with the same type, mode and page header as the RGB item.
        /// Branches that fully handle their case set the length and destination and return early.
        /// Cases that only break fall through to the shared tail at the end.
        /// </summary>
        private SceneItemStructure SceneItemOfIR(IRDeviceModel model)
        {
            SceneItemStructure scembeItem = new SceneItemStructure();
            scembeItem.UAPCode = "4008";
            
            scembeItem.Payload = ((int)model.typeOfSetting).ToString("x2");
            scembeItem.Payload += ((int)model.modeOfSetting).ToString("x2") + model.page.ToString("x2");


            if (model.typeOfSetting == IRDeviceModel.TypeOfSetting.Modify)
            {
                // This sets the IR model's own PacketLenght, not the structure's, to the byte
                // count of commandCode. A null commandCode leaves the model's existing value. Only
                // the Parameter/Command branch reads it.
                if (model.commandCode != null)
                    model.PacketLenght = model.commandCode.Length / 2;
                switch (model.modeOfSetting)
                {
                    case IRDeviceModel.ModeOfSetting.Parameter:
                        scembeItem.Payload += ((int)model.parameterModeType).ToString("x2");
                        scembeItem.Payload += ((int)model.subDeviceType).ToString("x2");
                        // Command adds a 2-byte big-endian length and then the raw command hex.
                        // Label adds the 2-byte DbCodeIndex. Any other parameter mode stops after
                        // the parameter-mode and sub-device bytes.
                        if (model.parameterModeType == IRDeviceModel.ParameterModeType.Command)
                            scembeItem.Payload += model.PacketLenght.ToString("x4") + model.commandCode;
                        else if (model.parameterModeType == IRDeviceModel.ParameterModeType.Label)
                            scembeItem.Payload += model.DbCodeIndex.ToString("x4");
                        scembeItem.PacketLenght = scembeItem.Payload.Length / 2;
                        scembeItem.DestinationDeviceID = model.deviceID;
                        return scembeItem;

                    case IRDeviceModel.ModeOfSetting.Emitter:
                        // Emitter appends the command hex verbatim after the header. A null
                        // commandCode concatenates as nothing, so the result is a 3-byte item.
                        scembeItem.Payload += model.commandCode;
                        scembeItem.PacketLenght = scembeItem.Payload.Length / 2;
                        scembeItem.DestinationDeviceID = model.deviceID;
                        return scembeItem;
                      

                    case IRDeviceModel.ModeOfSetting.DIY:
                        // A DIY item carries its sub-mode byte after the header. Command adds a
                        // one-byte ID and a 2-byte big-endian learn time.
                        scembeItem.Payload += ((int)model.dIYModeType).ToString("x2");
                        switch (model.dIYModeType)
                        {
                            case IRDeviceModel.DIYModeType.Command:
                                scembeItem.Payload += model.DIYCommandID.ToString("x2");
                                scembeItem.Payload += model.DIYLearnTime.ToString("x4");
                                break;
                            case IRDeviceModel.DIYModeType.Label:
                                // An empty name is replaced by the decimal text of the ID. This
                                // also changes the caller's model. For example, ID 7 becomes the
                                // name "7".
                                if (model.DIYCommandName.Length == 0)
                                    model.DIYCommandName = model.DIYCommandID.ToString();
                                string value = model.DIYCommandName;
                                byte[] data = Encoding.UTF8.GetBytes(value);
                                string hexString = UAPDataTools.ByteArrayToString(data);
                                scembeItem.Payload += model.DIYCommandID.ToString("x2");
                                // The length field counts UTF-8 bytes, not characters. Non-ASCII
                                // names therefore report more than their character count. The hex
                                // string that follows has exactly that many bytes.
                                scembeItem.Payload += data.Count().ToString("x4");
                                scembeItem.Payload += hexString;
                                break;
                            // Format sends only the DIY sub-mode byte, with nothing after it.
                            case IRDeviceModel.DIYModeType.Format:
                                break;
                        }
                        scembeItem.PacketLenght = scembeItem.Payload.Length / 2;
                        scembeItem.DestinationDeviceID = model.deviceID;
                        return scembeItem;

                    // A Modify SendRaw adds nothing and skips the Read block, so the shared tail
                    // returns the bare 3-byte header.
                    case IRDeviceModel.ModeOfSetting.SendRaw:
                        break;
                }

            }

            // Read requests carry less data. Parameter echoes only the two type bytes. DIY adds
            // its sub-mode byte, plus the ID for Label. Emitter and SendRaw send just the header.
            if (model.typeOfSetting == IRDeviceModel.TypeOfSetting.Read)
            {
                switch (model.modeOfSetting)
                {
                    case IRDeviceModel.ModeOfSetting.Parameter:
                        scembeItem.Payload += ((int)model.parameterModeType).ToString("x2");
                        scembeItem.Payload += ((int)model.subDeviceType).ToString("x2");
                        scembeItem.PacketLenght = scembeItem.Payload.Length / 2;
                        scembeItem.DestinationDeviceID = model.deviceID;
                        return scembeItem;

                    case IRDeviceModel.ModeOfSetting.Emitter:
                        break;
                    case IRDeviceModel.ModeOfSetting.DIY:
                        scembeItem.Payload += ((int)model.dIYModeType).ToString("x2");
                        switch (model.dIYModeType)
                        {
                            case IRDeviceModel.DIYModeType.Command:
                                break;
                            case IRDeviceModel.DIYModeType.Label:
                                scembeItem.Payload += model.DIYCommandID.ToString("x2");
                                break;
                            case IRDeviceModel.DIYModeType.Format:
                                break;
                        }
                        break;
                    case IRDeviceModel.ModeOfSetting.SendRaw:
                        break;
                }

            }
            // This is the shared tail for every case that broke out of the switches, and for
            // setting types other than Modify and Read. It gives them the same length and
            // destination handling as the early returns.
            scembeItem.PacketLenght = scembeItem.Payload.Length / 2;
            scembeItem.DestinationDeviceID = model.deviceID;
            return scembeItem;
        }

        /// <summary>
        /// Always returns a CurtainMotorModel. Its fields are set only when the payload starts with
        /// bytes "01" and "00". A short or non-hex string throws inside the try, the exception is
        /// discarded, and the model comes back unfilled or partly filled.
        /// </summary>
        private CurtainMotorModel AnalyzeCurtainMotorScene(string packet)
        {
            CurtainMotorModel currentstatus = new CurtainMotorModel();
            UAPDataTools.Packet packetinfo = new UAPDataTools.Packet();
            packetinfo._AdditionalCommand = packet;
            try
            {
                // Substring throws ArgumentOutOfRangeException on a string shorter than the offset
                // plus 2. The empty catch absorbs it.
                if (packetinfo._AdditionalCommand.Substring(0, 2) == "01")
                {

                    if (packetinfo._AdditionalCommand.Substring(2, 2) == "00") //RSP_CurrentStatus
                    {
                        currentstatus.typeOfSetting = CurtainMotorModel.TypeOfSetting.Modify;
                        currentstatus.CommandMode = CurtainMotorModel.CommandModeType.status;
                        currentstatus.page = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(4, 2), 16);
                        // A BitArray built from one byte puts its least significant bit at index
                        // 0. For example, "0A" sets bits 1 and 3, which decodes to Close and
                        // Reverse.
                        BitArray Value = new BitArray(new byte[] { Convert.ToByte(packetinfo._AdditionalCommand.Substring(6, 2), 16) });

                        int percentage = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(8, 2), 16);
                        currentstatus.Percentage = percentage;
                        // Bits 0 to 2 select the motor state: all set is NA, none set is Open,
                        // only bit 0 is Stop, only bit 1 is Close. Other combinations leave
                        // MotorMode at its default.
                        if (Value[0] == true && Value[1] == true && Value[2] == true)
                            currentstatus.MotorMode = CurtainMotorModel.MotorStatus.NA;
                        else if (Value[0] == false && Value[1] == false && Value[2] == false)
                            currentstatus.MotorMode = CurtainMotorModel.MotorStatus.Open;
                        else if (Value[0] == true && Value[1] == false && Value[2] == false)
                            currentstatus.MotorMode = CurtainMotorModel.MotorStatus.Stop;
                        else if (Value[0] == false && Value[1] == true && Value[2] == false)
                            currentstatus.MotorMode = CurtainMotorModel.MotorStatus.Close;

                        if (Value[3] == false)
                            currentstatus.DirectionMode = CurtainMotorModel.Direction.Forward;
                        else
                            currentstatus.DirectionMode = CurtainMotorModel.Direction.Reverse;

                        // Bit 6 is copied straight into PullStart. Bits 4, 5 and 7 are not read.
                        currentstatus.PullStart = Value[6];

                    }
                }
            }
            catch (Exception)
            {

            }
            // Reached on every path, including after an exception, so callers cannot tell a failed
            // parse from an empty status.
            return currentstatus;



        }


        /// <summary>
        /// Returns a populated model only when the second byte is "00". Any other value, or any
        /// exception, returns null, and exceptions are written to the console.
        /// </summary>
        private ThermostatStatusModel AnalyzeThermostatScene(string packet)
        {
            try
            {
                UAPDataTools.Packet packetinfo = new UAPDataTools.Packet();
                packetinfo._AdditionalCommand = packet;
                if (packetinfo._AdditionalCommand.Substring(2, 2) == "00")  //RSP_CurrentStatus
                {
                    ThermostatStatusModel currentstatus = new ThermostatStatusModel();
                    // The first byte "00" means Read. Every other value, not just "01", is treated
                    // as Modify.
                    if (packetinfo._AdditionalCommand.Substring(0, 2) == "00")
                       currentstatus.ModeOfSetting = ThermostatStatusModel.StatusMode.Read;
                    else
                       currentstatus.ModeOfSetting = ThermostatStatusModel.StatusMode.Modify;
                    currentstatus.Page = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(4, 2), 16);
                    BitArray d1 = new BitArray(new byte[] { Convert.ToByte(packetinfo._AdditionalCommand.Substring(6, 2), 16) });
                    if (d1[0] == true)
                        currentstatus.DevicePower = ThermostatStatusModel.Power.ON;
                    else
                        currentstatus.DevicePower = ThermostatStatusModel.Power.OFF;



                    // Mode is decoded from bits 1 and 2 only. Both set matches no branch and
                    // leaves DeviceMode at its default.
                    if (d1[1] == false && d1[2] == false)
                    {
                        currentstatus.DeviceMode = ThermostatStatusModel.Mode.Cool;
                    }
                    else if (d1[1] == true && d1[2] == false)
                    {
                        currentstatus.DeviceMode = ThermostatStatusModel.Mode.Heat;
                    }
                    else if (d1[1] == false && d1[2] == true)
                    {
                        currentstatus.DeviceMode = ThermostatStatusModel.Mode.Dry;
                    }
                    // Only bit 5 decides the unit, matching the bit the thermostat builder sets
                    // for non-Celsius units.
                    if (d1[5] == true)
                        currentstatus.DeviceTempUnit = ThermostatStatusModel.Unit.Farenhite;
                    else
                        currentstatus.DeviceTempUnit = ThermostatStatusModel.Unit.Celcius;

                    d1 = new BitArray(new byte[] { Convert.ToByte(packetinfo._AdditionalCommand.Substring(8, 2), 16) });

                    // The four independent checks cover every combination of bits 0 and 1, so
                    // DevieFan is always assigned.
                    if (d1[0] == false && d1[1] == false)
                        currentstatus.DevieFan = ThermostatStatusModel.FAN.LOW;

                    if (d1[0] == true && d1[1] == false)
                        currentstatus.DevieFan = ThermostatStatusModel.FAN.MED;
                    if (d1[0] == false && d1[1] == true)
                        currentstatus.DevieFan = ThermostatStatusModel.FAN.HIGH;

                    if (d1[0] == true && d1[1] == true)
                        currentstatus.DevieFan = ThermostatStatusModel.FAN.AUTO;


                    // The set point is stored low byte first, so the two bytes are swapped before
                    // parsing. For example, "2c01" becomes "012c", which is 300.
                    int SetTemp = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(14, 2) + packetinfo._AdditionalCommand.Substring(12, 2), 16);
                    currentstatus.SetPointTemp = SetTemp;
                    // Room temperature uses the same little-endian layout at hex offsets 16 to 19.
                    // SetTemp is reused as a temporary.
                    SetTemp = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(18, 2) + packetinfo._AdditionalCommand.Substring(16, 2), 16);
                    currentstatus.RoomTemp = SetTemp;

                    // The byte at hex offset 20 holds the frost flag in bit 0 and the valve bits
                    // in 1 to 4. The payload must therefore be at least 22 characters long.
                    d1 = new BitArray(new byte[] { Convert.ToByte(packetinfo._AdditionalCommand.Substring(20, 2), 16) });

                    if (d1[0] == true)
                        currentstatus.FrostProtection = 1;
                    else
                        currentstatus.FrostProtection = 0;
                    // Valve is the concatenated bool text of bits 1 to 4, for example
                    // "TrueFalseFalseFalse", not a number.
                    currentstatus.Valve = d1[1].ToString() + d1[2].ToString() + d1[3].ToString() + d1[4].ToString();
                    return currentstatus;
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine("Thermostat Excetopn " + exp.ToString());

            }
            return null;
        }



        /// <summary>
        /// Parses only Modify payloads, where the first byte is "01". The mode byte is cast to the
        /// enum without range checking. Modes other than CurrentStatus and FunctionState, and any
        /// exception, return null.
        /// </summary>
        private RGBModel AnalyzeRGBCWScene(string packet)
        {
            try
            {
                UAPDataTools.Packet packetinfo = new UAPDataTools.Packet();
                packetinfo._AdditionalCommand = packet;
                RGBModel currentstatus = new RGBModel();
                if (packetinfo._AdditionalCommand.Substring(0, 2) == "01")
                {
                    currentstatus.typeOfSetting = RGBModel.TypeOfSetting.Modify;
                    // Any byte value becomes a ModeOfSetting, even one with no named member. Such
                    // a value falls through the switch and returns null.
                    currentstatus.modeOfSetting = (RGBModel.ModeOfSetting)(Convert.ToInt32(packetinfo._AdditionalCommand.Substring(2, 2), 16));
                    currentstatus.page = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(4, 2), 16);
               
                    switch (currentstatus.modeOfSetting)
                    {
                        case RGBModel.ModeOfSetting.CurrentStatus:
                            currentstatus.CurrentStatusColorChangeModeType = (RGBModel.ChangeModeType)(Convert.ToInt32(packetinfo._AdditionalCommand.Substring(6, 2), 16));
                            currentstatus.CurrentStatusChangeModeInterval = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(8, 2), 16);
                            currentstatus.CurrentStatusRed = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(10, 2), 16);
                            currentstatus.CurrentStatusGreen = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(12, 2), 16);
                            currentstatus.CurrentStatusBlue  = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(14, 2), 16);
                            currentstatus.CurrentStatusColdLight = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(16, 2), 16);
                            currentstatus.CurrentStatusWarmLight = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(18, 2), 16);
                            // The timers are read as 4 hex digits in big-endian order, matching
                            // how the RGB builder writes them with "x4". CurrentStatus needs at
                            // least 28 characters.
                            currentstatus.CurrentStatusOnTimer = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(20, 4), 16);
                            currentstatus.CurrentStatusOffTimer = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(24, 4), 16);
                            return currentstatus;                           

                        case RGBModel.ModeOfSetting.FunctionState:
                            // FunctionState carries only the mood number, at hex offset 6.
                            currentstatus.FunctionStateMoodNumber = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(6, 2), 16);
                          return currentstatus;

                     
                    }
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(" Excetopn " + exp.ToString());

            }
            return null;
        }


        /// <summary>
        /// Only Modify payloads whose mode byte is "02" produce a result. All others, and any
        /// exception, return null.
        /// </summary>
        private IRCommandModel AnalyzeIRScene(string packet)
        {
            try
            {
                UAPDataTools.Packet packetinfo = new UAPDataTools.Packet();
                packetinfo._AdditionalCommand = packet;
                if (packetinfo._AdditionalCommand.Substring(0, 2) == "01")
                {
                    IRCommandModel CurtainData = new IRCommandModel();

                    IRDeviceModel currentstatus = new IRDeviceModel();
                    currentstatus.typeOfSetting = IRDeviceModel.TypeOfSetting.Modify;
                    if (packetinfo._AdditionalCommand.Substring(2, 2) == "02")
                    {
                        currentstatus.page = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(4, 2), 16);

                        currentstatus.modeOfSetting = IRDeviceModel.ModeOfSetting.Emitter;
                        // The delay is two big-endian bytes at hex offsets 6 to 9. Repeat, mode
                        // and function ID follow as single bytes at 10, 12 and 14.
                        CurtainData.F_Delay = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(6, 4), 16);
                        CurtainData.F_Repeat = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(10, 2), 16);
                        CurtainData.F_Mode = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(12, 2), 16);
                        CurtainData.F_FunctionID = Convert.ToInt32(packetinfo._AdditionalCommand.Substring(14, 2), 16);
                            return CurtainData;
                 
                    }
                }
            }
            catch (Exception)
            {

            }
            return null;




        }



        /// <summary>
        /// convert items from database to scene items
        /// </summary>
        public List<SceneItemStructure> GetSceneItemForDevice(T_SceneCommands sceneItem)
        {
            List<SceneItemStructure> scemeItemList = new List<SceneItemStructure>();
            // The numeric device-type codes decide which builder runs. An unlisted code returns
            // null rather than an empty list, so callers must check for null.
            switch (sceneItem.F_DeviceType)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 8:
                case 13:
                case 15:
                    // These device types share one builder, which receives the four F_Extra values
                    // and the device UID as they are.
                    scemeItemList.Add(SceneItemOfDigitalOutputCommand(sceneItem.F_Extra1, sceneItem.F_Extra2, sceneItem.F_Extra3, sceneItem.F_Extra4, sceneItem.F_DeviceUID));
                    return scemeItemList;

                case 9:
                case 11:
                    CurtainMotorModel curtainmotor = new CurtainMotorModel();
                    // F_Extra2 selects the curtain mode and F_Extra3 its value. F_Extra1 picks the
                    // direction: 1 is Reverse and 0 is Forward.
                    curtainmotor.curtainMode = (CurtainMotorModel.CurtainModeType)sceneItem.F_Extra2;
                    curtainmotor.curtainModeValue = sceneItem.F_Extra3;
                    curtainmotor.typeOfSetting = CurtainMotorModel.TypeOfSetting.Modify;
                    curtainmotor.CommandMode = CurtainMotorModel.CommandModeType.status;
                    curtainmotor.deviceID = sceneItem.F_DeviceUID;
                    if (sceneItem.F_Extra1 == 1 && curtainmotor.curtainMode == CurtainMotorModel.CurtainModeType.Action)
                    {
                        // For Action, Percentage is set to 255 and the motor state comes from
                        // F_Extra3 cast to MotorStatus.
                        curtainmotor.Percentage = 255;
                        curtainmotor.DirectionMode = CurtainMotorModel.Direction.Reverse;
                        curtainmotor.MotorMode = (CurtainMotorModel.MotorStatus)curtainmotor.curtainModeValue;
                    }
                    else if (sceneItem.F_Extra1 == 0 && curtainmotor.curtainMode == CurtainMotorModel.CurtainModeType.Action)
                    {
                        curtainmotor.Percentage = 255;
                        curtainmotor.DirectionMode = CurtainMotorModel.Direction.Forward;
                        curtainmotor.MotorMode = (CurtainMotorModel.MotorStatus)curtainmotor.curtainModeValue;
                    }

                    if (sceneItem.F_Extra1 == 0 && curtainmotor.curtainMode == CurtainMotorModel.CurtainModeType.PercentageAction)
                    {
                        curtainmotor.DirectionMode = CurtainMotorModel.Direction.Forward;
                        // For PercentageAction, F_Extra3 is the target percentage and MotorMode is
                        // NA. With any other F_Extra1 or mode, direction and percentage keep their
                        // model defaults.
                        curtainmotor.Percentage = curtainmotor.curtainModeValue;
                        curtainmotor.MotorMode = CurtainMotorModel.MotorStatus.NA;
                    }
                    else if (sceneItem.F_Extra1 == 1 && curtainmotor.curtainMode == CurtainMotorModel.CurtainModeType.PercentageAction)
                    {
                        curtainmotor.DirectionMode = CurtainMotorModel.Direction.Reverse;
                        curtainmotor.Percentage = curtainmotor.curtainModeValue;
                        curtainmotor.MotorMode = CurtainMotorModel.MotorStatus.NA;
                    }
                    scemeItemList.Add(SceneItemOfCurtainMotorItems(curtainmotor));
                    return scemeItemList;

                case 10:

                    // F_Extra11 holds the thermostat model as JSON, in the layout
                    // ThermostatStatusModel deserializes from.
                    ThermostatStatusModel thermostat = JsonConvert.DeserializeObject<ThermostatStatusModel>(sceneItem.F_Extra11);
                    scemeItemList.Add(SceneItemOfThermostatStatus(thermostat));
                    return scemeItemList;

                case 12:
                    // For this device type, F_Extra1 chooses the payload kind: 0 means F_Extra11
                    // is thermostat JSON, 1 means it is a list of IR commands.
                    if (sceneItem.F_Extra1 == 0)
                    {
                        ThermostatStatusModel irthermostat = JsonConvert.DeserializeObject<ThermostatStatusModel>(sceneItem.F_Extra11);
                        scemeItemList.Add(SceneItemOfThermostatStatus(irthermostat));
                        return scemeItemList;
                    }
                    else if (sceneItem.F_Extra1 == 1)
                    {
                        try
                        {
                            List<IRCommandModel> list = JsonConvert.DeserializeObject<List<IRCommandModel>>(sceneItem.F_Extra11);
                            if (list != null)
                            {
                                foreach (IRCommandModel command in list)
                                {
                                    // F_Mode 3 builds a TV command using the function ID cast to
                                    // TVFunctions. F_Mode 0 passes the raw ID for a DIY command.
                                    // Entries with any other mode are skipped without adding an
                                    // item.
                                    if (command.F_Mode == 3)
                                    {
                                        string commandcode = IRDeviceModel.IRCommand(command.F_Delay, command.F_Repeat, (IRDeviceModel.SubDeviceType)command.F_Mode, (IRDeviceModel.TVFunctions)command.F_FunctionID);

                                        // Each command becomes a Modify/Emitter item.
                                        // SceneItemOfIR then appends the generated command hex
                                        // after the header.
                                        IRDeviceModel ir = new IRDeviceModel()
                                        {
                                            deviceID = sceneItem.F_DeviceUID,
                                            typeOfSetting = IRDeviceModel.TypeOfSetting.Modify,
                                            modeOfSetting = IRDeviceModel.ModeOfSetting.Emitter,
                                            subDeviceType = IRDeviceModel.SubDeviceType.TV,
                                            commandCode = commandcode,
                                        };
                                        scemeItemList.Add(SceneItemOfIR(ir));


                                    }
                                    else if (command.F_Mode == 0)
                                    {
                                        string commandcode = IRDeviceModel.IRCommand(command.F_Delay, command.F_Repeat, (IRDeviceModel.SubDeviceType)command.F_Mode, command.F_FunctionID);
                                        IRDeviceModel ir = new IRDeviceModel()
                                        {
                                            deviceID = sceneItem.F_DeviceUID,
                                            typeOfSetting = IRDeviceModel.TypeOfSetting.Modify,
                                            modeOfSetting = IRDeviceModel.ModeOfSetting.Emitter,
                                            subDeviceType = IRDeviceModel.SubDeviceType.DIY,
                                            commandCode = commandcode,
                                        };
                                        scemeItemList.Add(SceneItemOfIR(ir));
                                    }

                                }
                                // A non-null list always returns here, and can return an empty
                                // list if no entry has mode 0 or 3.
                                return scemeItemList;
                            }


                        }
                        catch (Exception)
                        {

                        }

                    }
                    // Returns null when F_Extra1 is neither 0 nor 1, when the JSON deserializes to
                    // null, or when deserialization or building throws.
                    return null;

                case 16:
                    // F_Extra11 holds the RGB model as JSON. Its type, mode and page decide the
                    // layout built in SceneItemOfRGBCW.
                    RGBModel rgbModel = JsonConvert.DeserializeObject<RGBModel>(sceneItem.F_Extra11);
                    scemeItemList.Add(SceneItemOfRGBCW(rgbModel));
                    return scemeItemList;

                default:
                    return null;
            }
        }

    }
}
