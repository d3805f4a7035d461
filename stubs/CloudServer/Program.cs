// The cloud stand-in: the console program. dotnet run --project stubs/CloudServer [--urls http://127.0.0.1:5080] [--relay tcp://127.0.0.1:5557]
using System;

namespace CloudServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--urls");
            string url = i >= 0 && i + 1 < args.Length ? args[i + 1] : Server.DefaultUrl;
            int r = Array.IndexOf(args, "--relay");
            using var server = Server.Start(url, r >= 0 && r + 1 < args.Length ? args[r + 1] : Relay.DefaultAddress);
            Console.WriteLine("Cloud stand-in listening on " + server.Url + ", relay on " + server.Relay.Address + " (Ctrl+C stops it)");
            server.WaitForShutdown();
        }
    }
}
