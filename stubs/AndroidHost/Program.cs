// Part of the Android stand-in: the console host — starts an activity and reads one command a line (see Android.Host.HostDriver).
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int code = Android.Host.HostDriver.RunConsole(args, Console.In, Console.Out);
            Console.Out.Flush();
            // The app may leave foreground threads running (sockets, timers): the phone's process ends here.
            Environment.Exit(code);
            return code;
        }
    }
}
