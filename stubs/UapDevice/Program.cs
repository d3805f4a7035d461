// The device stand-in: the console program. dotnet run --project stubs/UapDevice -- [options]; then commands on stdin.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UapDevice
{
    static class Program
    {
        const string Usage = @"usage: UapDevice [--config devices.json] [--lan 127.0.0.2] [--hotspot 127.0.0.3] [--phone 127.0.0.1] [--relay tcp://127.0.0.1:5557]
                 [--wifi SSID=password[@bssid]]… [--device kind[,uid=…][,channels=n][,wifi=SSID|,pairing=ap][,firmware=1.0][,signal=4]]…
kinds: {0}
then one command a line: list | reset <n|uid> [ap] | off <n|uid> | on <n|uid> | add <device> | event <n|uid> <what> | quit";

        static int Main(string[] args)
        {
            var setup = new Setup { Relay = Environment.GetEnvironmentVariable("RALRONIA_RELAY") };
            if (args.Contains("--help"))
            {
                Console.WriteLine(Usage, string.Join(" ", Device.KindNames));
                return 0;
            }
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException("missing value after " + args[i]);
                    switch (args[i++])
                    {
                        case "--config":
                            var file = new Setup { Lan = null, Hotspot = null };
                            JsonConvert.PopulateObject(File.ReadAllText(value), file);
                            setup.Lan = file.Lan ?? setup.Lan;
                            setup.Hotspot = file.Hotspot ?? setup.Hotspot;
                            setup.Relay = file.Relay ?? setup.Relay;
                            setup.Phone = file.Phone ?? setup.Phone;
                            setup.Networks.AddRange(file.Networks);
                            setup.Devices.AddRange(file.Devices);
                            break;
                        case "--lan": setup.Lan = value; break;
                        case "--hotspot": setup.Hotspot = value; break;
                        case "--phone": setup.Phone = value; break;
                        case "--relay": setup.Relay = value; break;
                        case "--wifi":
                            string[] wifi = value.Split('=', 2);
                            string[] secret = (wifi.Length > 1 ? wifi[1] : "").Split('@', 2);
                            setup.Networks.Add(new Network { Ssid = wifi[0], Password = secret[0], Bssid = secret.Length > 1 ? secret[1] : new Network().Bssid });
                            break;
                        case "--device": setup.Devices.Add(Spec(value)); break;
                        default: throw new ArgumentException("unknown option " + args[i - 1]);
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage, string.Join(" ", Device.KindNames));
                return 2;
            }
            using (var devices = Devices.Start(setup))
            {
                Console.WriteLine("Devices on " + setup.Lan + ":" + Devices.UapPort + ", hotspot " + setup.Hotspot + ", relay " + (setup.Relay ?? "none")
                    + ", Wi-Fi " + string.Join(", ", setup.Networks.Select(n => n.Ssid)));
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                        continue;
                    try
                    {
                        var device = words.Length > 1 ? devices[words[1]] : null;
                        switch (words[0])
                        {
                            case "quit": return 0;
                            case "list":
                                for (int i = 0; i < devices.All.Count; i++)
                                    Console.WriteLine(i + ": " + devices.All[i]);
                                break;
                            case "reset": devices.Reset(device ?? throw new ArgumentException("no device " + words.ElementAtOrDefault(1)), words.ElementAtOrDefault(2) == "ap"); break;
                            case "off": devices.Power(device ?? throw new ArgumentException("no device " + words.ElementAtOrDefault(1)), false); break;
                            case "on": devices.Power(device ?? throw new ArgumentException("no device " + words.ElementAtOrDefault(1)), true); break;
                            case "add": devices.Add(Spec(words.ElementAtOrDefault(1) ?? "switch1")); break;
                            default: if (!devices.Command(words)) Console.WriteLine("unknown command " + words[0]); break;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + e.Message);
                    }
                }
            }
            return 0;
        }

        /// <summary>kind[,uid=…][,channels=n][,wifi=SSID][,pairing=ap][,firmware=1.0][,signal=4]</summary>
        static DeviceSpec Spec(string text)
        {
            string[] parts = text.Split(',');
            var spec = new DeviceSpec { Type = parts[0] };
            foreach (var part in parts.Skip(1).Select(p => p.Split('=', 2)))
            {
                string value = part.Length > 1 ? part[1] : "";
                switch (part[0])
                {
                    case "uid": spec.Uid = value; break;
                    case "channels": spec.Channels = int.Parse(value); break;
                    case "wifi": spec.Wifi = value; break;
                    case "pairing": spec.Pairing = value; break;
                    case "firmware": spec.Firmware = value; break;
                    case "signal": spec.Signal = int.Parse(value); break;
                    default: throw new ArgumentException("unknown device field " + part[0]);
                }
            }
            return spec;
        }
    }
}
