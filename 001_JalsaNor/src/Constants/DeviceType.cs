using JalsaNor.Helpers;

namespace JalsaNor.Constants
{
    /// <summary>
    /// Device kinds as the scene screen compares them with F_DeviceType and the pairing grid with
    /// SmartJoin.SelectedType; each is the NordaDor.DeviceType number of the device it names. The
    /// three that join types below 5 and 16 in the scene's Switch category are the other types
    /// that CustomDevice_Senario counts there (relay, dimmer, 4-gang switch).
    /// </summary>
    public enum DeviceType
    {
        kDeviceTypeUvFan = NordaDor.DeviceType.OneCHRelay,
        kDeviceTypeRGBStrip = NordaDor.DeviceType.Dimmer,
        kDeviceTypeLock = NordaDor.DeviceType.Switch4,
        kDeviceTypeDCCurtain = NordaDor.DeviceType.Curtain,
        kDeviceTypeTwoWayCurtain = NordaDor.DeviceType.CurtainSwitch,
        kDeviceTypeIRBlaster = NordaDor.DeviceType.IREmitterReceiver,
        AC_NFC = NordaDor.DeviceType.AC
    }
}
