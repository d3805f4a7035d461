/*
 * Turns a tapped notification into an Intent for the screen that fits it. The device is looked up
 * by its uid first. The notification type and, for sensor alerts, the device's numeric type then
 * choose the activity. A non-null intent always gets the DeviceUID extra and the ClearTop flag.
 */
using Android.Content;
using Android.Runtime;
using MelsaLix.Models.DbModel;

namespace JalsaNor.Handlers
{
    public static class NotificationClicked
    {
        /// <summary>
        /// Only "Sharing" and "SensorAlert" produce an intent. Any other type, or a SensorAlert for
        /// a device type not listed below, gives null.
        /// </summary>
        public static Intent Notification(Context context, string uid, string type)
        {
            Intent intent = null;

            // The lookup runs for every notification type, including "Sharing", before the type is
            // checked.
            T_Device device = MelsaLix.Models.DbModel.DB_Device.DeviceInfo(uid);

            if (type == "Sharing")
            {
                intent = new Intent(Android.App.Application.Context, typeof(Controller.HomeActivity));
            }

            else if (type == "SensorAlert")
            {
                // Device type numbers choose the screen: 1–3 a switch, 4 a socket, 5–7 a sensor, 8
                // a dimmer, 9 a curtain, 10 an AC, 11 a curtain switch, 14 an oven, 17 a lock and
                // 18 a touch panel. Types 12, 13, 15, 16 and any other number leave the intent
                // null.
                switch (device.F_DeviceType)
                {
                    case 1:
                    case 2:
                    case 3:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.SwitchDevice));
                        break;

                    case 4:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.SocketDevice));
                        break;

                    case 8:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.DimmerDevice));
                        break;

                    case 10:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.ACDevice));
                        break;

                    case 9:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.CurtainDevice));
                        break;

                    case 11:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.CurtainSwitchDevice));
                        break;

                    case 5:
                    case 6:
                    case 7:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.SensorDevice));
                        break;

                    case 14:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.OvenDevice));
                        break;

                    case 17:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.SmartLockDevice));
                        break;

                    case 18:
                        intent = new Intent(Android.App.Application.Context, typeof(Controller.Device.TouchPanelDevice));
                        break;
                }
            }

            if (intent == null)
                return null;
            // The uid is attached for "Sharing" as well, even though that opens the home screen.
            intent.PutExtra("DeviceUID", uid);
            // With ClearTop, an instance of the target activity already in the task is brought
            // forward and the activities above it are closed.
            intent.AddFlags(ActivityFlags.ClearTop);
            return intent;
        }
    }
}
