/*
 * Maps a parsed production code to the app's own device description. CheckDeviceModel switches on
 * the hardware category and reads the numeric hardware type under that category's enum. It then
 * matches the model string exactly and fills a DeviceModel with a category, a type, a localized
 * default name and an image name. Default names come from ResourceManager in the language
 * currently stored by StorageHelper, so the result depends on that saved setting. A combination
 * not listed falls through every branch and comes back as a DeviceModel whose ints are 0 and whose
 * strings are null.
 */
using Android.Content;
using JalsaNor.Helpers;
using MelsaLix.Models.PropertyModel;

namespace JalsaNor.Handlers
{
    /// <summary>
    /// Holds no state; the constructor does nothing, and all the work is in the static
    /// CheckDeviceModel.
    /// </summary>
    public class DeviceModelChecker
    {
        public DeviceModelChecker()
        {

        }

        /// <summary>
        /// این متد با توجه به ساختار مدل کد تولید محصولات
        /// بررسی میکند
        /// که دیوایس شاخته شده در فهرست دیوایس ها وجود دارد یا خر
        /// </summary>
        public static DeviceModel CheckDeviceModel(ProductionCodeModel model, Context context)
        {
            // Starts at the defaults (0, 0, null, null); every matching branch below sets all four
            // properties, so a half-filled result is never returned.
            DeviceModel deviceModel = new DeviceModel();

            // Categories other than El, SHA, KA and TP have no case here and leave the defaults in
            // place.
            switch (model.DeviceHardwareCategory)
            {
                case ProductionCodeModel.HardwareCategory.El:
                    // DeviceHardwareType is cast per category, so the same stored number is read
                    // as a different enum in each case.
                    var hardwareTypeEl = ((ProductionCodeModel.HardwareTypeElectrician)model.DeviceHardwareType);
                    // Model strings are compared with ==, which is ordinal and case-sensitive, so
                    // "003d" would not match "003D". Every Sw match, including the HVAC and
                    // curtain switch models, is filed under the Light category.
                    if (hardwareTypeEl == ProductionCodeModel.HardwareTypeElectrician.Sw)
                    {
                        // Example: category El, type Sw and model "0035" fail this test and match
                        // the next one. That gives Light, WifiSwitch2G, the "twogangswitch"
                        // resource text and the image name "WifiSwitch2G".
                        if (model.DeviceModel == "0032")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiSwitch1G;
                            // StorageHelper.GetLanguage() returns null when no language has been
                            // saved, and that null is passed on to the resource lookup as is.
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("onegangswitch", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "WifiSwitch1G";
                        }
                        else if (model.DeviceModel == "0035")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiSwitch2G;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("twogangswitch", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "WifiSwitch2G";
                        }

                        else if (model.DeviceModel == "0039")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiSwitch3G;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("threegangswitch", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "WifiSwitch3G";
                        }
                        else if (model.DeviceModel == "0041")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiSwitch4G;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("fourgangswitch", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "WifiSwitch4G";
                        }

                        else if (model.DeviceModel == "0023")
                        {
                            // Under Sw, "0023" gives the socket type; the Pl block below gives the
                            // same result for the same model string.
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiSocket;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("socket", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiSocket";
                        }
                        else if (model.DeviceModel == "003D")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiDimmer;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("dimmer", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiDimmer";
                        }
                        else if (model.DeviceModel == "003H")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.wifiHVAC;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("hvac", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiHVAC";
                        }
                        else if (model.DeviceModel == "003L")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiCurtainSwitch;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("curtainswitch", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiCurtainSwitch";
                        }
                    }

                    // These type checks are separate ifs rather than else-ifs, but hardwareTypeEl
                    // holds a single value, so at most one of the blocks runs.
                    if (hardwareTypeEl == ProductionCodeModel.HardwareTypeElectrician.Sn)
                    {
                        if (model.DeviceModel == "0401")
                        {
                            // Every Sn match is filed under the Sensor category, including the
                            // "045D" lock.
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Sensor;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.wifiDoorSensor;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("doorsensor", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiDoorSensor";
                        }
                        else if (model.DeviceModel == "0402")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Sensor;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.wifiMotionSensor;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("motionsensor", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiMotionSensor";
                        }
                        else if (model.DeviceModel == "040W")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Sensor;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.wifiFloodSensor;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("waterleaksensor", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiFloodSensor";
                        }
                        else if (model.DeviceModel == "045D")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Sensor;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.wifiDoorLock;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("smartlock", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifidoorlock";
                        }
                    }

                    if (hardwareTypeEl == ProductionCodeModel.HardwareTypeElectrician.Pl)
                    {
                        // Pl is tested after Sw and Sn, but because hardwareTypeEl can equal only
                        // one of them, the Sw socket branch and this one never both run.
                        if (model.DeviceModel == "0023")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiSocket;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("socket", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiSocket";
                        }
                    }

                    // IE, OM and Rc each recognise a single model string; any other model under
                    // these types leaves the defaults.
                    if (hardwareTypeEl == ProductionCodeModel.HardwareTypeElectrician.IE)
                    {
                        if (model.DeviceModel == "1200")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiIRTransceiver;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("irtransiver", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiIREmitterReciever";
                        }
                    }

                    if (hardwareTypeEl == ProductionCodeModel.HardwareTypeElectrician.OM)
                    {
                        if (model.DeviceModel == "1001")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiGeneralDevice;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("onechrelay", context, StorageHelper.GetLanguage());
                            // The OM relay is given the same image name as the IR transceiver
                            // above, so both resolve to the same picture name.
                            deviceModel.deviceImage = "wifiIREmitterReciever";
                        }
                    }

                    if (hardwareTypeEl == ProductionCodeModel.HardwareTypeElectrician.Rc)
                    {
                        if (model.DeviceModel == "1300")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.wifiRGBCW;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("rgbcwcontroller", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiRGBCW";
                        }
                    }
                    // Ends the El case; C# does not allow falling through from one case into the
                    // next.
                    break;

                case ProductionCodeModel.HardwareCategory.SHA:
                    // The same numeric field is now read as a small home appliance type.
                    var hardwareTypeSmallHomeAppliance = (ProductionCodeModel.HardwareTypeSmallHomeAppliance)model.DeviceHardwareType;
                    if (hardwareTypeSmallHomeAppliance == ProductionCodeModel.HardwareTypeSmallHomeAppliance.Cu)
                    {
                        // Only the curtain model "1C00" under type Cu is known here, and it is
                        // filed as HomeAppliance.
                        if (model.DeviceModel == "1C00")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.HomeAppliance;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.wifiCurtain;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("curtain", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiCurtain";
                        }
                    }
                    break;

                case ProductionCodeModel.HardwareCategory.KA:
                    // Kitchen appliances: only oven type Ov with model "K001" is recognised.
                    var hardwareTypeKitchenAppliances = (ProductionCodeModel.HardwareTypeKitchenAppliances)model.DeviceHardwareType;
                    if (hardwareTypeKitchenAppliances == ProductionCodeModel.HardwareTypeKitchenAppliances.Ov)
                    {
                        if (model.DeviceModel == "K001")
                        {
                            deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.KitchenAppliances;
                            deviceModel.deviceType = (int)JalsaNor.DeviceTypes.WifiElectricOven;
                            deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("electricaloven", context, StorageHelper.GetLanguage());
                            deviceModel.deviceImage = "wifiElectricOven";
                        }
                    }
                    break;
                // TP does not look at DeviceHardwareType at all; the model string alone decides,
                // and only "P010" matches.
                case ProductionCodeModel.HardwareCategory.TP:
                    if (model.DeviceModel == "P010")
                    {
                        deviceModel.deviceCategory = (int)JalsaNor.DeviceCategories.Light;
                        deviceModel.deviceType = (int)JalsaNor.DeviceTypes.touchPanel;
                        deviceModel.defaultName = Helpers.ResourceManager.getTextViewStringFromResources("touchpanel", context, StorageHelper.GetLanguage());
                        deviceModel.deviceImage = "tc5000touchpanel";
                    }
                    break;
            }

            // The result is always a new instance, never null, even when nothing matched.
            return deviceModel;
        }
    }
    /// <summary>
    /// Plain result carrier filled by CheckDeviceModel; deviceType and deviceCategory hold the int
    /// values of JalsaNor.DeviceTypes and JalsaNor.DeviceCategories.
    /// </summary>
    public class DeviceModel
    {
        public int deviceType { get; set; }
        public int deviceCategory { get; set; }
        /// <summary>
        /// An image name held as text, such as "WifiSwitch1G", not a resource id.
        /// </summary>
        public string deviceImage { get; set; }
        /// <summary>
        /// Localized at lookup time, so it reflects the language that was stored when
        /// CheckDeviceModel ran.
        /// </summary>
        public string defaultName { get; set; }

        public DeviceModel()
        {

        }
    }
}
