/*
 * Maps a device's image name to a drawable resource id. The match is exact and case-sensitive. Any
 * name not listed, including null, gets the generic wifiOtherSensor drawable.
 */
namespace JalsaNor.Handlers
{
    public class GetResourceIDByName
    {
        /// <summary>
        /// Matching is by C# string equality, so "wifiswitch1g" does not match "WifiSwitch1G" and
        /// falls through to the default.
        /// </summary>
        public static int GetResource(string name)
        {
            switch (name)
            {
                case "WifiSwitch1G":
                    return Resource.Drawable.WifiSwitch1G;
                case "WifiSwitch2G":
                    return Resource.Drawable.WifiSwitch2G;
                case "WifiSwitch3G":
                    return Resource.Drawable.WifiSwitch3G;
                case "WifiSwitch4G":
                    return Resource.Drawable.WifiSwitch4G;
                case "wifiSocket":
                    return Resource.Drawable.wifiSocket;
                case "wifiDoorSensor":
                    return Resource.Drawable.wifiDoorSensor;
                case "wifiMotionSensor":
                    return Resource.Drawable.wifiMotionSensor;
                case "wifiFloodSensor":
                    return Resource.Drawable.wifiFloodSensor;
                case "wifiDimmer":
                    return Resource.Drawable.wifiDimmer;
                case "wifiCurtain":
                    return Resource.Drawable.wifiCurtain;
                case "wifiHVAC":
                    return Resource.Drawable.wifiHVAC;
                case "wifiCurtainSwitch":
                    return Resource.Drawable.wifiCurtainSwitch;
                case "wifiIREmitterReciever":
                    return Resource.Drawable.wifiIREmitterReciever;
                case "wifiElectricOven":
                    return Resource.Drawable.wifiElectricOven;
                case "wifiRGBCW":
                    return Resource.Drawable.wifiRGBCW;
                case "wifidoorlock":
                    return Resource.Drawable.wifidoorlock;
                case "tc5000touchpanel":
                    return Resource.Drawable.tc5000touchpanel;
                // Unknown device names still return a valid drawable, so callers never get an id
                // of zero from this method.
                default:
                    return Resource.Drawable.wifiOtherSensor;
            }
        }
    }
}
