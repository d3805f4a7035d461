/*
 * A singleton that runs Wi-Fi provisioning for a device in one of two modes, chosen by
 * DeviceSmartJoinType. SmartConfig runs an EsptouchTask on a worker thread and reports its result
 * through SmartJoinProgressEvent. ApConfig raises ApJoinProgressEvent with "Join Progress Start",
 * sleeps 60 seconds, then raises "Join Progress Timeout" unless CancelJoin aborts the thread
 * first. Callers set the type and credential properties, then call StartPairing. StartPairing
 * picks the path from the type and YWay, and both StartJoin overloads cancel any earlier attempt
 * first. Events fire on worker threads, not on the UI thread.
 */
using System;
using System.Globalization;
using Android.Net.Wifi;
using Com.Zepfiro.Android.Esptouch;
using JalsaNor.Controller;
using MelsaLix;
using Application = Android.App.Application;

namespace JalsaNor.Handlers
{
    public sealed class SmartJoin
    {

        /// <summary>
        /// Set to true when StartPairing begins AP-mode device search.
        /// </summary>
        public static bool ApModeEnabled = false;

        private static readonly object padlock = new object();
        private static SmartJoin instance = null;

        public SmartJoinType DeviceSmartJoinType { get; set; }
        public string BSID { get; set; }
        public string SSID { get; set; }
        public string Password { get; set; }
        public bool IsHidden { get; set; }
        public int SelectedCategory { get; set; }
        public int SelectedType { get; set; }
        public int RoomID { get; set; }
        public bool YWay { get; set; }

        private EsptouchTask SmartJoinTask { get; set; }

        public event SmartJoinEvent SmartJoinProgressEvent;
        public event ApJoinEvent ApJoinProgressEvent;

        private System.Threading.Thread ApModeThread;

        /// <summary>
        /// Double-checked locking. The outer check avoids taking the lock once the instance exists,
        /// and the inner check stops two threads that both passed the outer check from creating two
        /// instances.
        /// </summary>
        public static SmartJoin Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new SmartJoin();
                        }
                    }
                }
                return instance;
            }
        }

        public SmartJoin()
        {
            // Sets the default culture for threads in the whole process, not only this object's
            // threads, so later formatting and parsing follow en-US.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
        }

        /// <summary>
        /// In SmartConfig the network comes from the current connection and wifiSSID is not used.
        /// The quotes Android puts around the SSID are removed, so "\"Home\"" becomes Home. The
        /// call returns false when the manager is null or the phone has no BSSID. In ApConfig,
        /// wifiSSID is kept as the target network.
        /// </summary>
        public bool StartJoin(WifiManager wifistats, string wifiSSID, string Wifipassword, DeviceActivity activity)
        {
            // Cancelling first means only the newest attempt's task or timer stays active.
            CancelJoin();

            switch (DeviceSmartJoinType)
            {
                case SmartJoinType.SmartConfig:
                    if (wifistats != null)
                    {
                        if (wifistats.ConnectionInfo.BSSID != null)
                        {
                            BSID = wifistats.ConnectionInfo.BSSID;
                            SSID = wifistats.ConnectionInfo.SSID.Replace("\"", "");
                            IsHidden = wifistats.ConnectionInfo.HiddenSSID;
                            Password = Wifipassword;

                            // ExecuteForResult blocks this worker thread until provisioning ends.
                            // The event is then raised on this thread, and a Java
                            // NullPointerException is reported through activity.LanguageError.
                            var Joinerv5 = new System.Threading.Thread(() =>
                            {
                                SmartJoinTask = new EsptouchTask(SSID, BSID, Password, IsHidden, Application.Context);
                                try
                                {
                                    var result = SmartJoinTask.ExecuteForResult();

                                    if (SmartJoinProgressEvent != null)
                                    {
                                        SmartJoinProgressEvent(this, new JoinEvent(result));
                                    }
                                }
                                catch (Java.Lang.NullPointerException)
                                {
                                    activity.LanguageError();
                                }
                            });
                            Joinerv5.Start();
                            return true;
                        }
                        return false;
                    }
                    return false;

                case SmartJoinType.ApConfig:
                    if (wifistats != null)
                    {
                        // AP mode starts only while the phone is connected to the device's own
                        // access point, whose SSID contains "RalroNia".
                        if (wifistats.ConnectionInfo.SSID.Contains("RalroNia"))
                        {
                            SSID = wifiSSID;
                            Password = Wifipassword;
                            // This thread only times the attempt. Nothing is checked during the
                            // 60000 ms sleep, and the timeout event always follows unless the
                            // thread is aborted.
                            ApModeThread = new System.Threading.Thread(() =>
                            {
                                ApJoinProgressEvent?.Invoke(this, new ApEvent("Join Progress Start"));
                                System.Threading.Thread.Sleep(60000);
                                ApJoinProgressEvent?.Invoke(this, new ApEvent("Join Progress Timeout"));
                            });
                            ApModeThread.Start();
                            return true;
                        }
                        return false;
                    }
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Uses the SSID, BSID, Password and IsHidden already stored in the properties, with no
        /// check of the current connection. The ApConfig branch here also skips the access-point
        /// name check.
        /// </summary>
        public bool StartJoin(DeviceActivity activity)
        {
            CancelJoin();

            switch (DeviceSmartJoinType)
            {
                case SmartJoinType.SmartConfig:
                    {
                        var Joinerv6 = new System.Threading.Thread(() =>
                        {
                            SmartJoinTask = new EsptouchTask(SSID, BSID, Password, IsHidden, Application.Context);
                            try
                            {
                                var result = SmartJoinTask.ExecuteForResult();
                                if (SmartJoinProgressEvent != null)
                                {
                                    SmartJoinProgressEvent(this, new JoinEvent(result));
                                }
                            }
                            catch (Java.Lang.NullPointerException)
                            {
                                activity.LanguageError();
                            }
                        });
                        Joinerv6.Start();
                        return true;
                    }

                case SmartJoinType.ApConfig:
                    ApModeThread = new System.Threading.Thread(() =>
                    {
                        ApJoinProgressEvent?.Invoke(this, new ApEvent("Join Progress Start"));
                        System.Threading.Thread.Sleep(60000);
                        ApJoinProgressEvent?.Invoke(this, new ApEvent("Join Progress Timeout"));
                    });
                    ApModeThread.Start();
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Never throws, because the outer catch absorbs everything. When no task has been created
        /// yet, for example, the null access is simply swallowed.
        /// </summary>
        public void CancelJoin()
        {
            try
            {
                switch (DeviceSmartJoinType)
                {
                    case SmartJoinType.SmartConfig:
                        SmartJoinTask.Interrupt();
                        SmartJoinTask.UnregisterFromRuntime();
                        break;

                    case SmartJoinType.ApConfig:
                        try
                        {
                            // The Cancelled event is raised before the abort and even when no AP
                            // thread has ever started; the inner catch absorbs the failed abort in
                            // that case.
                            ApJoinProgressEvent?.Invoke(this, new ApEvent("Join Progress Cancelled"));
                            ApModeThread.Abort();
                        }
                        catch (Exception)
                        {
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Three paths. SmartConfig without YWay reads the live connection through StartJoin with
        /// an empty SSID, which that branch ignores. SmartConfig with YWay uses the stored
        /// properties. ApConfig does not call StartJoin at all. Both sleeps block the calling
        /// thread for 100 ms.
        /// </summary>
        public bool StartPairing(DeviceActivity activity)
        {
            if (DeviceSmartJoinType == SmartJoinType.SmartConfig && !YWay)
            {
                WifiManager wifiManager = (WifiManager)Application.Context.GetSystemService(Application.WifiService);
                System.Threading.Thread.Sleep(100);
                return StartJoin(wifiManager, "", Password, activity);
            }
            else if (DeviceSmartJoinType == SmartJoinType.SmartConfig && YWay)
            {
                System.Threading.Thread.Sleep(100);
                return StartJoin(activity);
            }
            else if (DeviceSmartJoinType == SmartJoinType.ApConfig)
            {
                // The UAPClient search starts on its own thread, so this method returns true at
                // once, without waiting for the search.
                ApModeEnabled = true;

                var Joinerv7 = new System.Threading.Thread(() =>
                {
                    UAPClient.Instance.SearchForDeviceInApMode();
                });
                Joinerv7.Start();
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Carries the EsptouchTask result to SmartJoinProgressEvent handlers.
    /// </summary>
    public class JoinEvent : EventArgs
    {
        IEsptouchResult EventInfo;

        public JoinEvent(IEsptouchResult value)
        {
            EventInfo = value;
        }

        public IEsptouchResult GetInfo()
        {
            return EventInfo;
        }
    }

    /// <summary>
    /// Carries one of the AP-mode status texts: "Join Progress Start", "Join Progress Timeout" or
    /// "Join Progress Cancelled".
    /// </summary>
    public class ApEvent : EventArgs
    {
        string EventInfo;

        public ApEvent(string value)
        {
            EventInfo = value;
        }

        public string GetInfo()
        {
            return EventInfo;
        }
    }
}
