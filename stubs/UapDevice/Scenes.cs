// The device stand-in: a device's own scenes (ReadModifyDeviceSceneFeatures, opcode 400c): per button the channel type
// (none, link, scene) and per button and action (off, on) the list of scene items it sends when the button is pressed, each
// item the destination device, the UAP code and the payload of one command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static MelsaLix.UAPDataTools;

namespace UapDevice
{
    public sealed partial class Devices
    {
        /// <summary>Items a button's action holds, and the longest item (destination, code, length and payload) in bytes.</summary>
        const int SceneCapacity = 32, SceneItemLength = 48;

        sealed class SceneState
        {
            /// <summary>Per button (0-based): 0 none, 1 link, 2 scene.</summary>
            public byte[] Types;
            /// <summary>(button, action) → item number → item as hex (destination, code, length, payload).</summary>
            public readonly Dictionary<(int Button, int Action), SortedDictionary<int, string>> Items = new Dictionary<(int, int), SortedDictionary<int, string>>();

            public SortedDictionary<int, string> Of(int button, int action) =>
                Items.TryGetValue((button, action), out var list) ? list : Items[(button, action)] = new SortedDictionary<int, string>();
        }

        readonly Dictionary<Device, SceneState> sceneStates = new Dictionary<Device, SceneState>();

        sealed class Received
        {
            public byte[] Datagram;
            public DateTime At;
            public Path Path;
            /// <summary>Its copy by the other path has come.</summary>
            public bool Copied;
            public readonly TaskCompletionSource<List<byte[]>> Answers = new TaskCompletionSource<List<byte[]>>();
        }

        /// <summary>Per device, the requests to it in the last 2 s and their answers.</summary>
        readonly Dictionary<Device, List<Received>> sceneRequests = new Dictionary<Device, List<Received>>();

        List<Received> SceneRequests(Device d)
        {
            if (!sceneRequests.TryGetValue(d, out var list))
                sceneRequests[d] = list = new List<Received>();
            list.RemoveAll(r => r.At < DateTime.UtcNow.AddSeconds(-2));
            return list;
        }

        /// <summary>The app sends a request by UDP and by the relay. A request's copy (the same datagram by the other path
        /// within 2 s) changes nothing more and gets the same answers, the same sequence numbers, so the app takes them once
        /// (a scene list read back opens the app's scenario screen once; a command's late copy doesn't undo the next command); the copy may come first, while the request
        /// is being answered.</summary>
        IEnumerable<byte[]> SceneAnswers(Device d, Wire.Message message, byte[] datagram, Path path, Action<byte[]> reply)
        {
            Received first;
            lock (gate)
            {
                first = SceneRequests(d).FirstOrDefault(r => !r.Copied && r.Path != path && r.Datagram.AsSpan().SequenceEqual(datagram));
                if (first != null)
                    first.Copied = true;
                else
                    SceneRequests(d).Add(first = new Received { Datagram = datagram, At = DateTime.UtcNow, Path = path });
            }
            if (first.Datagram != datagram)
                return first.Answers.Task.Wait(2000) ? first.Answers.Task.Result : new List<byte[]>();
            List<byte[]> answers = null;
            try
            {
                answers = Answer(d, message, path, reply).ToList();
            }
            finally
            {
                first.Answers.TrySetResult(answers ?? new List<byte[]>());
            }
            return answers;
        }

        /// <summary>The kinds whose buttons can hold scenes; any other answers f5 (not supported).</summary>
        static bool HasSceneButtons(Device d) => d.Kind.StartsWith("switch") || d.Kind == "socket" || d.Kind == "dimmer" || d.Kind == "relay" || d.Kind == "curtainswitch";

        /// <summary>Answers a scene request: read (00) a button's type or all (ff), an action's list, the totals, one item;
        /// modify (01) clear an action's list, set a button's type, write one item.</summary>
        string DeviceScenes(Device d, string p)
        {
            if (!HasSceneButtons(d))
                return "f5";
            lock (gate)
            {
                if (!sceneStates.TryGetValue(d, out var s))
                    sceneStates[d] = s = new SceneState { Types = new byte[d.Channels.Length] };
                return p.StartsWith("01") ? ModifyScenes(d, s, p) : ReadScenes(s, p);
            }
        }

        static string ReadScenes(SceneState s, string p)
        {
            string head = p.Substring(0, 4);
            switch (head)
            {
                case "0001":
                    int asked = Hex(p, 4);
                    if (asked == 0xff)
                        return head + "ff" + ByteArrayToString(s.Types);
                    return asked < s.Types.Length ? head + X2(asked) + X2(s.Types[asked]) : null;
                case "0002":
                    var ids = s.Of(Hex(p, 4), Hex(p, 6)).Keys;
                    return p.Substring(0, 8) + X2(SceneCapacity) + X2(SceneItemLength) + X2(ids.Count) + string.Concat(ids.Select(X2));
                case "0003":
                    return head + X2(s.Types.Length) + X2(SceneCapacity) + X2(SceneItemLength);
                case "0004":
                    return s.Of(Hex(p, 4), Hex(p, 8)).TryGetValue(Hex(p, 6), out string item) ? p.Substring(0, 10) + item : null;
            }
            return null;
        }

        string ModifyScenes(Device d, SceneState s, string p)
        {
            int button = Hex(p, 4);
            if (button >= s.Types.Length)
                return SceneAnswer(p, "f5");
            switch (p.Substring(0, 4))
            {
                case "0100":
                    int action = Hex(p, 6);
                    s.Of(button, action).Clear();
                    Say(d, "button " + (button + 1) + " " + (action == 1 ? "on" : "off") + " scene cleared");
                    return SceneAnswer(p, "f8");
                case "0101":
                    if (Hex(p, 6) > 2)
                        return SceneAnswer(p, "f5");
                    s.Types[button] = (byte)Hex(p, 6);
                    Say(d, "button " + (button + 1) + " " + new[] { "none", "linked", "scene" }[s.Types[button]]);
                    return SceneAnswer(p, "f8");
                case "0104":
                    int number = Hex(p, 6);
                    action = Hex(p, 8);
                    string written = p.Substring(10);
                    var list = s.Of(button, action);
                    // an item is the destination (8 bytes), the code (2), its length (1) and that many bytes of payload
                    if (written.Length < 22 || written.Length != 22 + 2 * Hex(written, 20) || written.Length / 2 > SceneItemLength
                        || (list.Count >= SceneCapacity && !list.ContainsKey(number)))
                        return SceneAnswer(p, "f5");
                    list[number] = written;
                    Say(d, "button " + (button + 1) + " " + (action == 1 ? "on" : "off") + " scene item " + number + ": "
                        + written.Substring(0, 16).ToUpperInvariant() + " " + written.Substring(16, 4) + " " + written.Substring(22));
                    return SceneAnswer(p, "f8");
            }
            return null;
        }

        /// <summary>Someone presses a button (1-based) on the device: a plain or linked button switches its output, and a
        /// linked one then sends the items of its action (on or off as the output now is), a scene button those of its off
        /// action, each to the device it names as that device would take it. Returns the outputs' levels (bff5).</summary>
        string Press(Device d, int button)
        {
            if (button < 1 || button > d.Channels.Length)
                throw new ArgumentException("a " + d.Kind + " has buttons 1 to " + d.Channels.Length);
            if (!sceneStates.TryGetValue(d, out var s))
                sceneStates[d] = s = new SceneState { Types = new byte[d.Channels.Length] };
            int type = s.Types[button - 1], action = 0;
            if (type != 2)
            {
                d.Channels[button - 1] = d.Channels[button - 1] > 0 ? 0 : 100;
                action = d.Channels[button - 1] > 0 ? 1 : 0;
            }
            if (type != 0)
            {
                foreach (string item in s.Of(button - 1, action).Values)
                {
                    var target = devices.FirstOrDefault(o => o.Uid.Equals(item.Substring(0, 16), StringComparison.OrdinalIgnoreCase) && Online(o));
                    var message = new Wire.Message { Envelope = new MelsaLix.Models.UAPModel { src = d.Address, dst = Wire.Address(item.Substring(0, 16)) }, OpCode = item.Substring(16, 4), Payload = item.Substring(22) };
                    if (target != null)
                        Answer(target, message, Path.Lan, _ => { }).ToList();
                }
            }
            return X2(d.Channels.Length) + string.Concat(d.Channels.Select(X2));
        }

        /// <summary>A modify's answer: what it names (type, mode, button, and for an item its number and action) and the result.</summary>
        static string SceneAnswer(string p, string result) => p.Substring(0, p.StartsWith("0104") ? 10 : 8) + result;
    }
}
