using System;
using System.Runtime.CompilerServices;
using Xunit;

namespace JalsaNor.Tests
{
    /// <summary>
    /// One cloud stand-in for the whole test run, on a free loopback port. It starts when this assembly
    /// loads, before any test touches APIClient.Instance (a singleton that reads RALRONIA_API_URL once).
    /// Tests that talk to it join the "Cloud" collection, so APIClient's shared request state is used by
    /// one test at a time.
    /// </summary>
    public static class TestCloud
    {
        public static CloudServer.Server Server { get; private set; }

        [ModuleInitializer]
        internal static void Start()
        {
            Server = CloudServer.Server.Start("http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("RALRONIA_API_URL", Server.Url + "/Api/io");
            Environment.SetEnvironmentVariable("RALRONIA_UPDATE_URL", Server.Url + "/Api/CheckAppUpdate");
            Environment.SetEnvironmentVariable("RALRONIA_IPLOCATION_URL", Server.Url + "/json");
            // The relay, the devices' LAN (127.0.0.2) and a pairing device's hotspot (127.0.0.3); the phone on 127.0.0.1.
            Environment.SetEnvironmentVariable("RALRONIA_RELAY", Server.Relay.Address);
            Environment.SetEnvironmentVariable("RALRONIA_UAP_BROADCAST", "127.0.0.2");
            Environment.SetEnvironmentVariable("RALRONIA_UAP_AP", "127.0.0.3");
            Environment.SetEnvironmentVariable("ANDROID_WIFI_BROADCAST", "127.0.0.2");
            Environment.SetEnvironmentVariable("ANDROID_WIFI_IP", "127.0.0.1");
        }
    }

    [CollectionDefinition("Cloud")]
    public class CloudCollection
    {
    }
}
