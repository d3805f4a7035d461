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
        kDeviceTypeUvFan = (int)NordaDor.DeviceType.OneCHRelay,
        kDeviceTypeRGBStrip = (int)NordaDor.DeviceType.Dimmer,
        kDeviceTypeLock = (int)NordaDor.DeviceType.Switch4,
        kDeviceTypeDCCurtain = (int)NordaDor.DeviceType.Curtain,
        kDeviceTypeTwoWayCurtain = (int)NordaDor.DeviceType.CurtainSwitch,
        kDeviceTypeIRBlaster = (int)NordaDor.DeviceType.IREmitterReceiver,
        AC_NFC = (int)NordaDor.DeviceType.AC
    }
}
