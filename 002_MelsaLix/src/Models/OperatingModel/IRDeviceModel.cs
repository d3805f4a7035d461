/*
 * Carries the settings of one IR device request and builds the hex strings that are sent to the
 * device. The nested enums give the request kinds and the device key orders; an enum's ordinal
 * becomes a byte in the command or an index into a code table. The static CommandMaker methods and
 * IRCommand each build a command from a template or from parameters, writing every number as
 * lowercase hex digits.
 */
using System;
using System.Collections.Generic;

namespace MelsaLix.Models.OperatingModel
{
    public class IRDeviceModel
    {
        public string deviceID { get; set; }
        public TypeOfSetting typeOfSetting { get; set; }
        public ModeOfSetting modeOfSetting { get; set; }
        public int page { get; set; }
        public int PacketLenght { get; set; }
        public TestModeType testModeType { get; set; }
        public string commandCode { get; set; }
        public ParameterModeType parameterModeType { get; set; }
        public DIYModeType dIYModeType { get; set; }
        public SubDeviceType subDeviceType { get; set; }
        public int delay { get; set; }
        public int repeat { get; set; }
        public int decodeType { get; set; }
        public int DbCodeIndex { get; set; }
        public int DIYLearnTime { get; set; }
        public int DIYCommandID { get; set; }
        public string DIYCommandName { get; set; }

         public enum TypeOfSetting
        {
            Read,
            Modify,
            // The IR screens' names for the values above.
            read = Read,
            IR = Read,
            Write = Modify,
            modify = Modify,
            COMMAND = Modify,
            ExtraIrSetting = Modify
        }
        public enum ModeOfSetting{
            Test,
            Parameter,
            Emitter,
            DIY,
            SendRaw,
            // The IR screens' names for the values above.
            test = Test,
            NormalTestMode = Test,
            ac = Parameter,
            OutputParameter = Parameter,
            READ = Parameter,
            CONTROL = Emitter,
            HexaCommit = Emitter,
            CommitCommand = DIY,
            learning = DIY,
            diy = DIY
        }
        public enum TestModeType
        {
            Other,
            AC,
            // The IR screens' names: a TV key sent as a code, an AC test.
            KeyAsCode = Other,
            test = AC
        }
        public enum ParameterModeType
        {
            Command,
            Label,
            // The IR screens' names: the code itself, or the saved code's index (Label carries DbCodeIndex).
            code = Command,
            CommandCode = Command,
            brand = Label,
            DBCodeIndex = Label,
            SETTING = Label
        }
        public enum DIYModeType
        {
            Command,
            Label,
            Format,
            // The IR screens' names: learn a key, a key's name, reset all keys.
            learned = Command,
            Read = Label,
            diyNameConfirm = Label,
            SendAll = Format
        }

        /// <summary>
        /// The values are written as a type byte: DIY 0, AC 1, TV 3, TVBox 4, IPTV 5, DVD 6,
        /// Projector 7. No member has the value 2.
        /// </summary>
        public enum SubDeviceType
        {
            DIY,
            AC,
            TV=3,
            TVBox,
            IPTV,
            DVD,
            Projector,
            // The IR screens' name for the learned (DIY) keys.
            Other = DIY
        }

        /// <summary>
        /// The ordinal is the key index. IRCommand writes it as a byte, and CommandMakerForTVTest
        /// uses it to pick a 4-character code, so reordering these members changes which key is
        /// sent.
        /// </summary>
        public enum TVFunctions
        {
            TV_VOLDOWN,
            TV_CHUP,
            TV_MENU,
            TV_CHDOWN,
            TV_VOLUP,
            TV_ONOFF,
            TV_MUTE,
            TV_CHNUM1,
            TV_CHNUM2,
            TV_CHNUM3,
            TV_CHNUM4,
            TV_CHNUM5,
            TV_CHNUM6,
            TV_CHNUM7,
            TV_CHNUM8,
            TV_CHNUM9,
            TV_CHCOMBO,
            TV_CHNUM10,
            TV_INPUT,
            TV_RETURN,
            TV_OK,
            TV_ARROWUP,
            TV_ARROWLEFT,
            TV_ARROWRIGHT,
            TV_ARROWDOWN
        }

        public enum IPTVFunctions
        {
            IPTV_ONOFF,
            IPTV_CHNUM1,
            IPTV_CHNUM2,
            IPTV_CHNUM3,
            IPTV_CHNUM4,
            IPTV_CHNUM5,
            IPTV_CHNUM6,
            IPTV_CHNUM7,
            IPTV_CHNUM8,
            IPTV_CHNUM9,
            IPTV_INFORMATION,
            IPTV_CHNUM10,
            IPTV_RETURN,
            IPTV_ARROWUP,
            IPTV_ARROWLEFT,
            IPTV_OK,
            IPTV_ARROWRIGHT,
            IPTV_ARROWDOWN,
            IPTV_MUTE,
            IPTV_VOLUP,
            IPTV_VOLDOWN,
            IPTV_CHUP,
            IPTV_CHDOWN,
            IPTV_CHCOMBO
        }

        public enum ProjectorFunctions
        {
            PJT_OFF,
            PJT_ON,
            PJT_TV,
            PJT_MOVIES,
            PJT_RADIO,
            PJT_FOCUSUP,
            PJT_FOCUSDOWN,
            PJT_PICUP,
            PJT_PICDOWN,
            PJT_CHCOMBO,
            PJT_OK,
            PJT_ARROWUP,
            PJT_ARROWLEFT,
            PJT_ARROWRIGHT,
            PJT_ARROWDOWN,
            PJT_RETURN,
            PJT_VOLUP,
            PJT_VOLDOWN,
            PJT_MUTE,
            PJT_AUTO,
            PJT_PAUSE,
            PJT_LIGHT
        }

        public enum DVDFunctions
        {
            DVD_ARROWLEFT,
            DVD_ARROWUP,
            DVD_OK,
            DVD_ARROWDOWN,
            DVD_ARROWRIGHT,
            DVD_ONOFF,
            DVD_MUTE,
            DVD_PREVIOUS,
            DVD_PLAY,
            DVD_NEXT,
            DVD_SKIPPREVIOUS,
            DVD_STOP,
            DVD_SKIPNEXT,
            DVD_PAL,
            DVD_PAUSE,
            DVD_TITLE,
            DVD_EJECT,
            DVD_CHCOMBO,
            DVD_RETURN,
        }

        /// <summary>
        /// Edits an AC command template, a hex string at least 20 characters long, since a shorter
        /// one makes Substring throw. The method replaces bytes at character offsets 6
        /// (temperature), 8 (fan), 14 (power) and 18 (mode), and copies the rest unchanged.
        /// </summary>
        public static string CommandMakerForACTest(string commandCode,Models.PropertyModel.ThermostatStatusModel model)
        {
            string result = commandCode.Substring(0, 6);
            // SetPointTemp is divided by 10, so 240 becomes 24 and is written as "18". The value
            // must stay within 0–255 to keep two digits.
            result += (model.SetPointTemp / 10).ToString("x2");
            switch (model.DevieFan)
            {
                case PropertyModel.ThermostatStatusModel.FAN.LOW:
                    result += "01";
                    break;
                case PropertyModel.ThermostatStatusModel.FAN.MED:
                    result += "03";
                    break;
                case PropertyModel.ThermostatStatusModel.FAN.HIGH:
                    result += "05";
                    break;
                case PropertyModel.ThermostatStatusModel.FAN.AUTO:
                    result += "00";
                    break;
                default:
                    break;
            }
            result += commandCode.Substring(10, 4);
            // The DevicePower enum value is written as one byte, for example 1 as "01".
            result += ((int)model.DevicePower).ToString("x2");
            result += commandCode.Substring(16, 2);
            switch (model.DeviceMode)
            {
                case PropertyModel.ThermostatStatusModel.Mode.Cool:
                    result += "01"; 
                    break;
                case PropertyModel.ThermostatStatusModel.Mode.Heat:
                    result += "02";
                    break;
                case PropertyModel.ThermostatStatusModel.Mode.Dry:
                    result += "04";
                    break;
                // Modes other than Cool, Heat and Dry keep the template's mode byte, so the tail
                // from offset 20 stays in place.
                default:
                    result += commandCode.Substring(18, 2);
                    break;
            }
            result += commandCode.Substring(20);
            return result;
        }

        /// <summary>
        /// AC parameter commands are sent exactly as given.
        /// </summary>
        public static string CommandMakerForACParameter(string commandCode)
        {
            return commandCode;
        }

        /// <summary>
        /// Prefixes the decode type as one byte; for example, decodetype 10 with code "abcd" gives
        /// "0aabcd".
        /// </summary>
        public static string CommandMakerForTVParameter(string commandCode, int decodetype)
        {
            //model with parameter in page 3 and 4 page
            string result = decodetype.ToString("x2") + commandCode;
            return result;
        }

        /// <summary>
        /// Builds the header: the delay in 4 hex digits, then repeat and type in 2 each. For
        /// example, delay 500, repeat 1, TV and TV_MUTE give "01f4" + "01" + "03" + "06". Only TV
        /// and DIY append a key byte. Key is unboxed, so a value of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public static string IRCommand(int delay,int repeat, SubDeviceType type , object Key)
        {
            string result = delay.ToString("x4") + repeat.ToString("x2") + ((int)type).ToString("x2");

            switch (type)
            {
                case SubDeviceType.TV:
                   var tvkey = (TVFunctions)Key;
                    result +=  ((int)tvkey).ToString("x2");
                    break;
                case SubDeviceType.TVBox:
                    break;
                case SubDeviceType.IPTV:
                    break;
                case SubDeviceType.DVD:
                    break;
                case SubDeviceType.Projector:
                    break;
                case SubDeviceType.DIY:
                    result += ((int)Key).ToString("x2");
                    break;
                default:
                    
                    break;
            }
            return result;
        }

        /// <summary>
        /// Treats everything before the last 8 characters as a table of 4-character key codes and
        /// picks the one at the function's ordinal. The result is "00", the decode type byte, that
        /// code, then the last 8 characters. For example, with 16 characters, TV_CHUP (1) takes
        /// characters 4–7. TV_MENU (2) is out of range, so "0000" is used. A fullcommand shorter
        /// than 8 characters throws before the try.
        /// </summary>
        public static string CommandMakerForTVTest(string fullcommand,int decodetype, TVFunctions funtion)
        {
            string result = "00" + decodetype.ToString("x2");
            string end= fullcommand.Substring(fullcommand.Length -8);
            //model parameter test model in page 3 and 4 page
            List<string> list = new List<string>();
            for (int i =0; i< fullcommand.Length- 8; i +=4)
            {
                list.Add(fullcommand.Substring(i, 4));
            }
            try
            {
                string cmd = list[(int)funtion];
                result = result + cmd + end;
            }
            catch (Exception ex)
            {
                result = result + "0000" + end;
            }
            return result;
        }
    }
}
