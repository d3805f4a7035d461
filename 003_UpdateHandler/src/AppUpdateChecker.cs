/*
 * Reduces the server's update reply to a yes or no event for the UI. CheckUpdate derives two
 * version strings from the installed version name and asks the shared UpdateHandler to query the
 * server. This singleton subscribes once, at construction, to that handler's
 * ServerUpdateExistEvent and forwards each reply as OnUpdateResponse. Because the subscription
 * sits on the shared handler, replies to checks started elsewhere, such as UpdateActivity's, raise
 * OnUpdateResponse too.
 */
using Android.App;
using Newtonsoft.Json;
using System;
using UpdateHandler.Models;
using static System.Environment;

namespace UpdateHandler
{
    public sealed class AppUpdateChecker
    {
        private static readonly Object padlock = new Object();
        static AppUpdateChecker instance = null;

        private AppUpdateChecker()
        {
            Initilize();
        }

        public static AppUpdateChecker Instance
        {
            get
            {
                // Double-checked lazy creation: the inner null check keeps two racing threads from
                // building two instances, which would subscribe to the handler twice.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new AppUpdateChecker();
                        }
                    }
                }
                return instance;
            }
        }

        public event EventHandler<bool> OnUpdateResponse; // Event of result determination
        void Initilize()
        {
            UpdateHandler handler = UpdateHandler.Instance;
            handler.ServerUpdateExistEvent += Handler_ServerUpdateExistEvent;
        }

        private void Handler_ServerUpdateExistEvent(object source, ServerResponseEvent e) // Raised when the server answers an update request.
        {
            try
            {
                switch (e.GetInfo().ResponseCode) // Data processing
                {

                    case ServerMessageModel.ServerResponseCode.ActionSuccess: // Response is successful
                        // This is a case-insensitive substring test, so "No Update" and "no
                        // updates" both mean none; a null Description throws, and the catch
                        // reports false.
                        if (!e.GetInfo().Description.ToLower().Contains("no update")) // There is an update
                        {
                            OnUpdateResponse?.Invoke(this, true); // Alert the UI that an update is available to initiate a process
                        }
                        else
                        {
                            OnUpdateResponse?.Invoke(this, false); // No update, acknowledge the UI
                        }
                        break;

                    default:
                        OnUpdateResponse?.Invoke(this, false);
                        break;

                }   
            }
            catch (Exception)
            {
                OnUpdateResponse?.Invoke(this, false); // If any error stuck, silently inform UI
            }
        }

        public void CheckUpdate() // app update check function
        {

            try
            {
                string softwareversion = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionName; // Read software version from system
                // Only a three-part name such as "1.2.3" sends a request; any other count returns
                // silently and OnUpdateResponse is not raised.
                String[] splitedsoftwareVersionArray = softwareversion.Split('.');
                if (splitedsoftwareVersionArray.Length == 3)
                {
                    String softwareversionPackedString = (splitedsoftwareVersionArray[0]).ToString() + "." + (splitedsoftwareVersionArray[1]).ToString();
                    // From "1.2.3" this yields software "1.2" and hardware "3.0": the third part
                    // is sent as the hardware version.
                    String hardwareversionPackedString = (splitedsoftwareVersionArray[2]).ToString() + ".0";

                    UpdateHandler.Instance.CheckUpdateRequestCustomSoftware(softwareversionPackedString, hardwareversionPackedString);// Query the server
                }
            }
            catch (Exception)
            {

            }
            
        }
    }
}
