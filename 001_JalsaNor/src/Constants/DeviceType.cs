using JalsaNor.Helpers;

namespace JalsaNor.Constants
{
    /// <summary>
    /// Device kinds as the scene screen compares them with F_DeviceType and the pairing grid with
    /// SmartJoin.SelectedType; each is the NordaDor.DeviceType number of the device it names.
    /// </summary>
    public enum DeviceType
    {
        kDeviceTypeUvFan = (int)NordaDor.DeviceType.OneCHRelay,
        kDeviceTypeRGBStrip = (int)NordaDor.DeviceType.RGBCW,
        kDeviceTypeLock = (int)NordaDor.DeviceType.WiFiDoorLock,
        kDeviceTypeDCCurtain = (int)NordaDor.DeviceType.Curtain,
        kDeviceTypeTwoWayCurtain = (int)NordaDor.DeviceType.CurtainSwitch,
        kDeviceTypeIRBlaster = (int)NordaDor.DeviceType.IREmitterReceiver,
        AC_NFC = (int)NordaDor.DeviceType.AC
    }
}
