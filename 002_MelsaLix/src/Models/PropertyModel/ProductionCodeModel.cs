/*
 * Decodes a fixed-layout product code into vendor, model, category, hardware type, communication,
 * color, specific code and a readable model name. ProductCodeInformation uppercases the code,
 * slices it by position and maps each slice through the enums declared here, filling a new
 * ProductionCodeModel that it returns. DeviceHardwareType holds one of three enum types, chosen by
 * DeviceHardwareCategory, so readers check the category before casting. The short aliases in the
 * enums share values with the full names.
 */
using System;
using System.Collections.Generic;

namespace MelsaLix.Models.PropertyModel
{
    public class ProductionCodeModel
    {
        public ProductionCodeModel()
        {
        }

        public String DeviceVendorCode { get; set; }
        public String DeviceModel { get; set; }
        public HardwareCategory DeviceHardwareCategory { get; set; }
        /// <summary>
        /// Holds a boxed HardwareTypeElectrician, HardwareTypeSmallHomeAppliance or
        /// HardwareTypeKitchenAppliances value when the category is Electrican, SmallHomeAppliance
        /// or KitchenAppliances. It stays null for every other category.
        /// </summary>
        public Object DeviceHardwareType { get; set; } //must cast otherwise
        /// <summary>
        /// Although this is a list, the parser adds at most one entry. A pair it does not recognise
        /// leaves the list empty rather than holding None.
        /// </summary>
        public List<HardwareCommiuncation> DeviceHardwareCommiuncation { get; set; }
        public HardwareColor DeviceHardwareColor { get; set; }
        public string DeviceSpecificCode { get; set; }
        public string DeviceProductCode { get; set; }
        public string ModelName { get; set; }

        /// <summary>
        /// The parser maps the eighth character 0, 1, 3, 4, 9 and A to none, Electrican,
        /// SmallHomeAppliance, KitchenAppliances, TOUCHPANEL and OutdoorStation. It never sets CAT2
        /// or CAT5 to CAT8, so a 2 or a 5–8 there reads as none.
        /// </summary>
        public enum HardwareCategory
        {
            none = 0x00,
            Electrican = 0x01,
            CAT2 = 0x2, //CAT2 is for UAP module
            SmallHomeAppliance = 0x3,
            KitchenAppliances = 0x4,
            CAT5 = 0x05,  //CAT4 - CAT8 intent for Production code Usage
            CAT6 = 0x06,
            CAT7 = 0x07,
            CAT8 = 0x08,
            TOUCHPANEL = 0x09,
            OutdoorStation = 0x0A,
            // Short names the device-model checker uses.
            El = Electrican,
            SHA = SmallHomeAppliance,
            KA = KitchenAppliances,
            TP = TOUCHPANEL
        }

        /// <summary>
        /// The values match the ninth character under category 1; for example, '5' gives
        /// SecurityAndSensors, 0x05. Because the aliases share values, converting a value to text
        /// can yield either name.
        /// </summary>
        public enum HardwareTypeElectrician
        {
            none = 0x00,
            Frame = 0x01,
            Socket = 0x02,
            Switch = 0x03,
            Lighting = 0x04,
            SecurityAndSensors = 0x05,
            RailMount = 0x06,
            PanelAddition = 0x07,
            Module = 0x08,
            Other = 0x09,
            // Short names the device-model checker uses: switch, plug, RGB lighting controller,
            // sensor, output module, IR emitter.
            Sw = Switch,
            Pl = Socket,
            Rc = Lighting,
            Sn = SecurityAndSensors,
            OM = Module,
            IE = Other
        }

        /// <summary>
        /// The values match the ninth character under category 3, and Cu is an alias of General,
        /// 0x01.
        /// </summary>
        public enum HardwareTypeSmallHomeAppliance
        {
            none = 0x00,
            General = 0x01,
            Surroundings = 0x02,
            Bathroom = 0x03,
            Life = 0x04,
            // The curtain motor's short name.
            Cu = General
        }

        /// <summary>
        /// Under category 4, only '1' on the ninth character gives KitchenElectric; every other
        /// character gives none.
        /// </summary>
        public enum HardwareTypeKitchenAppliances
        {
            none = 0x00,
            KitchenElectric = 0x01,
            // The oven's short name.
            Ov = KitchenElectric
        }

        /// <summary>
        /// The values match the two hex characters at positions 9–10; for example, '0C' gives 0x0C,
        /// which is RS485WIFI.
        /// </summary>
        public enum HardwareCommiuncation
        {
            None = 0x00,
            RS232 = 0x01,
            RS485 = 0x02,
            LAN = 0x03,
            KNX = 0x04,
            RF = 0x05,
            ZIGBEE = 0x06,
            Bluetooth = 0x07,
            WiFi = 0x08,
            CAN = 0x09, //controller area network
            RS232RS485LAN = 0x0A,
            RS485LAN = 0x0B,
            RS485WIFI = 0x0C,
            WIFITTL = 0x0D,
        }

        /// <summary>
        /// The parser maps color by letter, not by number. B, S, G and W give Black, Silver, Gold
        /// and White, and '0' or any other character gives none.
        /// </summary>
        public enum HardwareColor
        {
            none = 0x00,
            Black = 0x01,
            Silver = 0x02,
            Gold = 0x03,
            White = 0x04,
        }

        /// <summary>
        /// The layout uses zero-based positions: 0–2 vendor, 3–6 model, 7 category, 8 type, 9–10
        /// communication, 11 color and 12–13 specific code. A code shorter than 14 characters makes
        /// Substring throw ArgumentOutOfRangeException, and a null code throws at ToUpper. For
        /// example, abc00321308w01 gives vendor ABC, model 0032, Electrican, Switch, WiFi, White,
        /// specific code 01 and the name 1 Gang Switch 1 Way.
        /// </summary>
        public static ProductionCodeModel ProductCodeInformation(String productCode)
        {
            // Uppercasing first lets lower-case input match the letter cases below: category A,
            // pairs 0A–0D, the colors B, S, G and W, and models such as 003L.
            productCode = productCode.ToUpper();
            ProductionCodeModel p = new ProductionCodeModel();
            // Stores the uppercased code, not the argument as it was passed.
            p.DeviceProductCode = productCode;

            p.DeviceVendorCode = productCode.Substring(0, 3);
            // The model is kept as four characters of text and compared below against the name
            // table, so models containing letters, such as K001, are valid.
            p.DeviceModel = productCode.Substring(3, 4);

            switch (productCode.Substring(7, 1))
            {
                case "0":
                    p.DeviceHardwareCategory = HardwareCategory.none;
                    break;
                case "1":
                    p.DeviceHardwareCategory = HardwareCategory.Electrican;
                    // Only categories 1, 3 and 4 read the type character. A character with no
                    // matching case gives that category's none.
                    switch (productCode.Substring(8, 1))
                    {
                        case "0":
                            p.DeviceHardwareType = HardwareTypeElectrician.none;
                            break;
                        case "1":
                            p.DeviceHardwareType = HardwareTypeElectrician.Frame;
                            break;
                        case "2":
                            p.DeviceHardwareType = HardwareTypeElectrician.Socket;
                            break;
                        case "3":
                            p.DeviceHardwareType = HardwareTypeElectrician.Switch;
                            break;
                        case "4":
                            p.DeviceHardwareType = HardwareTypeElectrician.Lighting;
                            break;
                        case "5":
                            p.DeviceHardwareType = HardwareTypeElectrician.SecurityAndSensors;
                            break;
                        case "6":
                            p.DeviceHardwareType = HardwareTypeElectrician.RailMount;
                            break;
                        case "7":
                            p.DeviceHardwareType = HardwareTypeElectrician.PanelAddition;
                            break;
                        case "8":
                            p.DeviceHardwareType = HardwareTypeElectrician.Module;
                            break;
                        case "9":
                            p.DeviceHardwareType = HardwareTypeElectrician.Other;
                            break;
                        default:
                            p.DeviceHardwareType = HardwareTypeElectrician.none;
                            break;
                    }
                    break;
                case "3":
                    p.DeviceHardwareCategory = HardwareCategory.SmallHomeAppliance;
                    switch (productCode.Substring(8, 1))
                    {
                        case "0":
                            p.DeviceHardwareType = HardwareTypeSmallHomeAppliance.none;
                            break;
                        case "1":
                            p.DeviceHardwareType = HardwareTypeSmallHomeAppliance.General;
                            break;
                        case "2":
                            p.DeviceHardwareType = HardwareTypeSmallHomeAppliance.Surroundings;
                            break;
                        case "3":
                            p.DeviceHardwareType = HardwareTypeSmallHomeAppliance.Bathroom;
                            break;
                        case "4":
                            p.DeviceHardwareType = HardwareTypeSmallHomeAppliance.Life;
                            break;
                        default:
                            p.DeviceHardwareType = HardwareTypeSmallHomeAppliance.none;
                            break;
                    }
                    break;
                case "4":
                    p.DeviceHardwareCategory = HardwareCategory.KitchenAppliances;
                    switch (productCode.Substring(8, 1))
                    {
                        case "0":
                            p.DeviceHardwareType = HardwareTypeKitchenAppliances.none;
                            break;
                        case "1":
                            p.DeviceHardwareType = HardwareTypeKitchenAppliances.KitchenElectric;
                            break;
                        default:
                            p.DeviceHardwareType = HardwareTypeKitchenAppliances.none;
                            break;
                    }
                    break;
                // The touch panel and outdoor station categories set no hardware type, so
                // DeviceHardwareType stays null for them.
                case "9":
                    p.DeviceHardwareCategory = HardwareCategory.TOUCHPANEL;
                    break;
                case "A":
                    p.DeviceHardwareCategory = HardwareCategory.OutdoorStation;
                    break;
                default:
                    p.DeviceHardwareCategory = HardwareCategory.none;
                    break;

            }

            //for UAP communication
            p.DeviceHardwareCommiuncation = new List<HardwareCommiuncation>();
            // Compares the two characters as text, with each branch slicing them again. An
            // unlisted pair such as 0E adds nothing.
            if (productCode.Substring(9, 2) == "00")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.None);
            else if (productCode.Substring(9, 2) == "01")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.RS232);
            else if (productCode.Substring(9, 2) == "02")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.RS485);
            else if (productCode.Substring(9, 2) == "03")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.LAN);
            else if (productCode.Substring(9, 2) == "04")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.KNX);
            else if (productCode.Substring(9, 2) == "05")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.RF);
            else if (productCode.Substring(9, 2) == "06")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.ZIGBEE);
            else if (productCode.Substring(9, 2) == "08")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.WiFi);
            else if (productCode.Substring(9, 2) == "07")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.Bluetooth);
            else if (productCode.Substring(9, 2) == "09")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.CAN);
            else if (productCode.Substring(9, 2) == "0A")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.RS232RS485LAN);
            else if (productCode.Substring(9, 2) == "0B")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.RS485LAN);
            else if (productCode.Substring(9, 2) == "0C")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.RS485WIFI);
            else if (productCode.Substring(9, 2) == "0D")
                p.DeviceHardwareCommiuncation.Add(HardwareCommiuncation.WIFITTL);


            switch (productCode.Substring(11, 1))
            {
                case "0":
                    p.DeviceHardwareColor = HardwareColor.none;
                    break;
                case "B":
                    p.DeviceHardwareColor = HardwareColor.Black;
                    break;
                case "S":
                    p.DeviceHardwareColor = HardwareColor.Silver;
                    break;
                case "G":
                    p.DeviceHardwareColor = HardwareColor.Gold;
                    break;
                case "W":
                    p.DeviceHardwareColor = HardwareColor.White;
                    break;
                default:
                    p.DeviceHardwareColor = HardwareColor.none;
                    break;

            }

            // The specific code is taken as it stands; nothing reads any character after position
            // 13.
            p.DeviceSpecificCode = productCode.Substring(12, 2);

            //clear code for model name 
            if (p.DeviceModel == "0001") p.ModelName = "Aluminum Frame 1F";
            // Every check runs, with no else between them. A model not listed here keeps ModelName
            // null, and a model listed twice takes the name from the last match.
            if (p.DeviceModel == "0002") p.ModelName = "Aluminum Frame 2F";
            if (p.DeviceModel == "0003") p.ModelName = "Aluminum Frame 3F";
            if (p.DeviceModel == "0004") p.ModelName = "Aluminum Frame 4F";
            if (p.DeviceModel == "0005") p.ModelName = "Glass Frame 1F";
            if (p.DeviceModel == "0006") p.ModelName = "Glass Frame 2F";
            if (p.DeviceModel == "0007") p.ModelName = "Glass Frame 3F";
            if (p.DeviceModel == "0008") p.ModelName = "Glass Frame 4F";
            if (p.DeviceModel == "0009") p.ModelName = "Glass Touch Panel 1G";
            if (p.DeviceModel == "000A") p.ModelName = "Glass Touch Panel 2G";
            if (p.DeviceModel == "000B") p.ModelName = "Glass Touch Panel 3G";
            if (p.DeviceModel == "000C") p.ModelName = "Glass Touch Panel Dimmer";
            if (p.DeviceModel == "000D") p.ModelName = "Glass Touch Panel Curtain";

            if (p.DeviceModel == "0010") p.ModelName = "1/2 blank";
            if (p.DeviceModel == "0011") p.ModelName = "1/2 Satellite Socket";
            if (p.DeviceModel == "0012") p.ModelName = "1/2 Cat6 Socket";
            if (p.DeviceModel == "0013") p.ModelName = "1/2 AV Socket";
            if (p.DeviceModel == "0014") p.ModelName = "1/2 HDMI Socket";
            if (p.DeviceModel == "0015") p.ModelName = "1/2 Stereo Socket";
            if (p.DeviceModel == "0016") p.ModelName = "1/2 USB Socket";
            if (p.DeviceModel == "0017") p.ModelName = "1/2 VGA Socket";
            if (p.DeviceModel == "0018") p.ModelName = "1/2 Tel Socket";
            if (p.DeviceModel == "0019") p.ModelName = "1/2 TV Socket";
            if (p.DeviceModel == "001A") p.ModelName = "1/2 Earphone Socket";
            if (p.DeviceModel == "0021") p.ModelName = "1/2 Power Socket";
            if (p.DeviceModel == "0022") p.ModelName = "Universal Socket";
            if (p.DeviceModel == "0023") p.ModelName = "European Socket";

            if (p.DeviceModel == "0031") p.ModelName = "1/2 Gang Switch";
            if (p.DeviceModel == "0032") p.ModelName = "1 Gang Switch 1 Way";
            if (p.DeviceModel == "0033") p.ModelName = "1 Gang Switch 2 Way";
            if (p.DeviceModel == "0035") p.ModelName = "2 Gang Switch ";
            if (p.DeviceModel == "0039") p.ModelName = "3 Gang Switch ";
            if (p.DeviceModel == "003B") p.ModelName = "Bell Switch ";
            if (p.DeviceModel == "003D") p.ModelName = "Dimmer Switch ";
            if (p.DeviceModel == "003L") p.ModelName = "Curtain Switch ";

            if (p.DeviceModel == "0401") p.ModelName = "Door Contact Sensor";
            if (p.DeviceModel == "0402") p.ModelName = "Pir Motion Sensor";
            if (p.DeviceModel == "040W") p.ModelName = "Water Leakage Sensor";
            if (p.DeviceModel == "04A0") p.ModelName = "Uap Module (NEXI1ES)";

            if (p.DeviceModel == "050F") p.ModelName = "Floor Light 1W";

            if (p.DeviceModel == "050F") p.ModelName = "Floor Light 1W";
            if (p.DeviceModel == "1003") p.ModelName = "Relay 3 Channel";
            if (p.DeviceModel == "1004") p.ModelName = "Relay 4 Channel";
            if (p.DeviceModel == "1006") p.ModelName = "Relay 6 Channel";
            if (p.DeviceModel == "1008") p.ModelName = "Relay 8 Channel";
            if (p.DeviceModel == "1012") p.ModelName = "Relay 12 Channel";

            if (p.DeviceModel == "1100") p.ModelName = "Gateway";
            if (p.DeviceModel == "1101") p.ModelName = "DMX Gateway";

            if (p.DeviceModel == "1200") p.ModelName = "IR Transiver";
            if (p.DeviceModel == "4000") p.ModelName = "Erde Combo";
            if (p.DeviceModel == "4010") p.ModelName = "Mound Combo";
            if (p.DeviceModel == "4020") p.ModelName = "Verdone Combo";

            if (p.DeviceModel == "O001") p.ModelName = "Android Outdoor";
            if (p.DeviceModel == "P010") p.ModelName = "Android Panel 10 inch";

            if (p.DeviceModel == "1C00") p.ModelName = "Curtain Motor";
            // 003L here, and 1200 two lines below, were matched earlier too, so they end as
            // Curtain Switch and IR Emitter and Reciever.
            if (p.DeviceModel == "003L") p.ModelName = "Curtain Switch";
            if (p.DeviceModel == "003H") p.ModelName = "HVAC 2Valve";
            if (p.DeviceModel == "1200") p.ModelName = "IR Emitter and Reciever";
            if (p.DeviceModel == "1001") p.ModelName = "One Channel Relay";
            if (p.DeviceModel == "K001") p.ModelName = "Electric Oven";
            if (p.DeviceModel == "0041") p.ModelName = "4 Gang Switch";
            if (p.DeviceModel == "1300") p.ModelName = "RGBCW Controller";
            if (p.DeviceModel == "045D") p.ModelName = "WiFi Door Lock";
            return p;
        }
    }
}
