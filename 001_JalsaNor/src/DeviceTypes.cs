namespace JalsaNor
{
    /// <summary>
    /// F_DeviceCategory that DeviceModelChecker gives a new device; 2 is the sensors, whose
    /// settings screen shows notifications.
    /// </summary>
    public enum DeviceCategories
    {
        Light = 1,
        Sensor = 2,
        HomeAppliance = 3,
        KitchenAppliances = 4
    }

    /// <summary>
    /// F_DeviceType that DeviceModelChecker gives a new device: the NordaDor.DeviceType numbers.
    /// </summary>
    public enum DeviceTypes
    {
        WifiSwitch1G = 1,
        WifiSwitch2G = 2,
        WifiSwitch3G = 3,
        WifiSocket = 4,
        wifiMotionSensor = 5,
        wifiDoorSensor = 6,
        wifiFloodSensor = 7,
        WifiDimmer = 8,
        wifiCurtain = 9,
        wifiHVAC = 10,
        WifiCurtainSwitch = 11,
        WifiIRTransceiver = 12,
        WifiGeneralDevice = 13,
        WifiElectricOven = 14,
        WifiSwitch4G = 15,
        wifiRGBCW = 16,
        wifiDoorLock = 17,
        touchPanel = 18
    }
}
