// Stand-in for the phone's Bluetooth plugin (the current activity) and the robot it talks to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Simulates a phone's Bluetooth link to a robot, paced by a frame counter. Each Tick advances the
/// counter and runs the actions Later queued for that tick. It then settles a pending connect after
/// ConnectTicks, or fails it at ConnectTimeout, and sends queued replies as onDataReceived packets
/// of 20 bytes, or 255 after enableLongMessage. transmitData splits incoming bytes into command,
/// length and body frames; Handle applies each to the robot's state or queues an answer, which is
/// dropped while unlinked. The upload listener's thread also schedules through Later, so the queue
/// is locked.
/// </summary>
public class RoboPhone
{
    // What the plugin hands back as a Java byte array holder.
    public class JavaBytes
    {
        public byte[] array;
    }

    public const string RobotId = "C0:DE:00:00:00:01";
    public const string OtherId = "A1:B2:C3:D4:E5:F6";
    public const string OtherName = "Headphones";
    const int ConnectTicks = 10, ConnectTimeout = 120, RebootTicks = 60, ScanEvery = 60;

    enum Update { Idle, WaitingNetwork, Downloading, Pending, AwaitUpload }

    AndroidJavaProxy callback;
    int tick, counter, nextScan, pendingSince, updateGen;
    bool scanning, longMessage, connected, online, pendingReported;
    string pendingId;
    readonly List<KeyValuePair<int, Action>> outbox = new List<KeyValuePair<int, Action>>();
    readonly List<byte> notify = new List<byte>();
    readonly List<byte> rx = new List<byte>();
    HttpListener listener;
    string uploadUrl;

    // Every frame the robot decoded (command bytes) and every packet size it sent, for tests.
    public readonly List<byte> Received = new List<byte>();
    public readonly List<int> Packets = new List<int>();

    // The phone's Wi-Fi name.
    public string PhoneWiFi;

    // The robot's state.
    string name, firmware, available, wifiSsid, wifiPassword, netSsid, netPassword, fileName;
    byte[] config, sounds, irs;
    byte capacity, mode, loudness, userSounds, wifiStatus;
    uint downloadSize, fileLength;
    long uploaded;
    Update update;
    List<byte> fileData;
    Dictionary<int, int> sensors;
    SortedDictionary<int, string> motors, servos, leds, screens;
    SortedDictionary<string, string> told;
    List<string> steps, files;

    public RoboPhone()
    {
        Reset();
    }

    // A fresh default robot (link down, robot switched on); the callback and the listener stay.
    public void Reset()
    {
        lock (outbox)
        {
            outbox.Clear();
        }
        notify.Clear();
        rx.Clear();
        Received.Clear();
        Packets.Clear();
        scanning = longMessage = connected = false;
        online = true;
        pendingId = null;
        PhoneWiFi = "HomeNet";
        name = "Robo";
        firmware = available = "2.2.0";
        config = new byte[] { 0x53, 0xEB, 0x03, 0, 0, 0, 0, 0 };
        capacity = 80;
        mode = 1;
        loudness = 50;
        sounds = new byte[] { 0x0F };
        userSounds = 0;
        irs = new byte[] { 0x01 };
        wifiStatus = 1;
        wifiSsid = wifiPassword = string.Empty;
        netSsid = "HomeNet";
        netPassword = "secret";
        downloadSize = 1048576;
        uploaded = 0;
        update = Update.Idle;
        fileName = null;
        sensors = new Dictionary<int, int>();
        motors = new SortedDictionary<int, string>();
        servos = new SortedDictionary<int, string>();
        leds = new SortedDictionary<int, string>();
        screens = new SortedDictionary<int, string>();
        told = new SortedDictionary<string, string>();
        steps = new List<string>();
        files = new List<string>();
    }

    public string StartUploadListener()
    {
        if (listener != null)
            return uploadUrl;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        uploadUrl = "http://127.0.0.1:" + port;
        listener = new HttpListener();
        listener.Prefixes.Add(uploadUrl + "/");
        listener.Start();
        new Thread(Listen) { IsBackground = true }.Start();
        return uploadUrl;
    }

    // The robot's own Wi-Fi upload endpoint: while the robot is on and waits for an upload, a whole
    // PUT body installs the available firmware; anything else is refused, so the app tries again.
    void Listen()
    {
        while (true)
        {
            var context = listener.GetContext();
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            bool whole = context.Request.HttpMethod == "PUT" && body.Length > 0 && body.Length == context.Request.ContentLength64;
            bool accepted = whole && online && update == Update.AwaitUpload;
            if (accepted)
            {
                update = Update.Idle;
                uploaded = body.Length;
            }
            context.Response.StatusCode = accepted ? 200 : whole ? 503 : 400;
            context.Response.Close();
            if (accepted)
                Later(1, Install);
        }
    }

    void Later(int ticks, Action action)
    {
        lock (outbox)
        {
            outbox.Add(new KeyValuePair<int, Action>(tick + ticks, action));
        }
    }

    void Call(string method, params object[] args)
    {
        if (callback != null)
            callback.Invoke(method, args);
    }

    // Once per frame, after the engine's frame: delivers what is due, then the robot's notifications.
    public void Tick()
    {
        List<Action> due;
        lock (outbox)
        {
            tick++;
            due = outbox.Where(e => e.Key <= tick).Select(e => e.Value).ToList();
            outbox.RemoveAll(e => e.Key <= tick);
        }
        foreach (var action in due)
            action();

        if (pendingId != null)
        {
            if (!pendingReported)
            {
                pendingReported = true;
                Call("onConnectionStateChanged", 1);
            }
            else if (pendingId == RobotId && online && tick >= pendingSince + ConnectTicks)
            {
                pendingId = null;
                connected = true;
                rx.Clear();
                Call("onConnectionStateChanged", 2);
                Call("onServicesDiscovered");
                Call("onCharacteristicsDiscovered");
            }
            else if (tick >= pendingSince + ConnectTimeout)
            {
                pendingId = null;
                Call("onConnectionStateChanged", 0);
            }
        }

        if (scanning && tick >= nextScan)
        {
            nextScan = tick + ScanEvery;
            if (online && !connected)
                Call("onDeviceDiscovered", RobotId, "RW_" + name);
            Call("onDeviceDiscovered", OtherId, OtherName);
        }

        // Notifications go out in packets of the link's size: long frames split, short ones share.
        int size = longMessage ? 255 : 20;
        while (notify.Count > 0)
        {
            var packet = notify.Take(size).ToArray();
            notify.RemoveRange(0, packet.Length);
            Packets.Add(packet.Length);
            Call("onDataReceived", new JavaBytes { array = packet });
        }
    }

    void Answer(byte command, params byte[] body)
    {
        if (!connected)
            return;
        notify.Add(command);
        notify.Add((byte)body.Length);
        notify.AddRange(body);
    }

    #region The activity's methods that RoboPlugin calls

    public void setCallback(AndroidJavaProxy proxy)
    {
        callback = proxy;
    }

    public void startScan()
    {
        scanning = true;
        nextScan = tick + 1;
    }

    public void stopScan()
    {
        scanning = false;
    }

    public void connectDevice(string identifier)
    {
        if (connected && identifier == RobotId)
            return;
        pendingId = identifier;
        pendingSince = tick;
        pendingReported = false;
    }

    public void disconnectDevice()
    {
        connected = false;
        pendingId = null;
        notify.Clear();
    }

    public int transmitData(byte[] data, int length)
    {
        int c = ++counter;
        if (!connected)
            return c;
        rx.AddRange(data.Take(length));
        while (rx.Count >= 2 && rx.Count >= 2 + rx[1])
        {
            byte command = rx[0];
            byte[] body = rx.Skip(2).Take(rx[1]).ToArray();
            rx.RemoveRange(0, 2 + body.Length);
            Received.Add(command);
            Handle(command, body);
        }
        Later(1, () => Call("onDataTransmitted", c));
        return c;
    }

    public string getWiFiSSID()
    {
        return PhoneWiFi;
    }

    public void openWiFiSettings()
    {
        Debug.Log("Phone: Wi-Fi settings opened");
    }

    public void connectToWiFi(string ssid)
    {
        PhoneWiFi = ssid;
    }

    public void enableLongMessage()
    {
        longMessage = true;
    }

    // 8-bit samples from the -1..1 floats.
    public JavaBytes compressAudio(float[] input)
    {
        return new JavaBytes { array = input.Select(f => (byte)(sbyte)Math.Round(Math.Clamp(f, -1f, 1f) * 127f)).ToArray() };
    }

    #endregion

    #region The robot

    static string Ascii(byte[] body, int start, int length)
    {
        return Encoding.ASCII.GetString(body, start, length);
    }

    static string Hex(IEnumerable<byte> bytes)
    {
        return string.Join(" ", bytes.Select(b => b.ToString("X2")));
    }

    static bool NewBoard(string version)
    {
        int major;
        return int.TryParse(version.Split('.')[0], out major) && major >= 2;
    }

    void Handle(byte command, byte[] body)
    {
        switch (command)
        {
            case 0x01: Answer(0x01, config); break;
            case 0x03: FirmwareUpdate(body[0] == 1, body[1] == 1); break;
            case 0x04: told["usb"] = body[0] == 1 ? "mounted" : "unmounted"; break;
            case 0x05: told["time"] = BitConverter.ToInt32(body, 0) + " zone " + (sbyte)body[4] / 2f + "h"; break;
            case 0x06: name = Ascii(body, 0, body.Length); break;
            case 0x07: Answer(0x07, Encoding.ASCII.GetBytes(firmware)); break;
            case 0x08: told["long test"] = body[0] + " min"; break;
            case 0x10: Answer(0x10, capacity, mode); break;
            case 0x12:
                if (body.Length > 1 && body[0] == 1)
                    loudness = body[1];
                Answer(0x12, loudness);
                break;
            case 0x20: told["application"] = body[0].ToString(); break;
            case 0x30: told["run"] = body[0].ToString(); break;
            case 0x31: told["state"] = body[0].ToString(); break;
            case 0x40: Answer(0x40, wifiStatus); break;
            case 0x41:
                wifiSsid = Ascii(body, 1, body[0]);
                wifiPassword = Ascii(body, 2 + body[0], body[1 + body[0]]);
                break;
            case 0x43: WiFiManager(body[0] == 1); break;
            case 0x45: wifiSsid = Ascii(body, 1, body[0]); break;
            case 0x46: wifiPassword = Ascii(body, 1, body[0]); break;
            case 0x47:
                fileLength = BitConverter.ToUInt32(body, 0);
                fileName = Ascii(body, 4, body.Length - 4);
                fileData = new List<byte>();
                break;
            case 0x48:
                if (fileName == null)
                    break;
                fileData.AddRange(body);
                if (fileData.Count >= fileLength)
                {
                    files.Add(fileName + " " + fileData.Count + " bytes");
                    fileName = null;
                }
                break;
            case 0x50: motors[body[0]] = ((sbyte)body[1]).ToString(); break;
            case 0x51: servos[body[0]] = ((sbyte)body[1]).ToString(); break;
            case 0x52: screens[body[8]] = Hex(body.Take(8)); break;
            case 0x53: leds[body[0]] = "mode " + body[1] + " colour " + Hex(body.Skip(2)); break;
            case 0x60: Answer(0x60, sounds); break;
            case 0x61: told["played sound"] = body[0].ToString(); break;
            case 0x62:
                // The sounds list numbers from 1; RoboInterface clears its user sounds bit by the number itself.
                SetBit(sounds, body[0] - 1, false);
                userSounds &= (byte)~(1 << body[0]);
                break;
            case 0x64: Answer(0x64, userSounds); break;
            case 0x65: told["played user sound"] = body[0].ToString(); break;
            case 0x70: Answer(0x70, irs); break;
            case 0x71: told["played ir"] = body[0].ToString(); break;
            case 0x72: SetBit(irs, body[0] - 1, false); break;
            case 0x73: Later(30, RecordIr); break;
            case 0x49: Answer(0x49, body[0], (byte)Sensor(command, body[0]), (byte)(Sensor(command, body[0]) >> 8)); break;
            case 0x80: Answer(0x80, BitConverter.GetBytes((ushort)Sensor(command, body[0])).Concat(new[] { body[0] }).ToArray()); break;
            case 0x81:
            case 0x83:
            case 0x85: Answer(command, (byte)Sensor(command, body[0]), body[0]); break;
            case 0x84: Answer(0x84, BitConverter.GetBytes((uint)Sensor(command, body[0])).Concat(new[] { body[0] }).ToArray()); break;
            default:
                if (command >= 0xA0 && command <= 0xBA)
                    steps.Add(command.ToString("X2") + ": " + Hex(body));
                break;
        }
    }

    int Sensor(byte command, int index)
    {
        int value;
        return sensors.TryGetValue(command << 8 | index, out value) ? value : 0;
    }

    static void SetBit(byte[] mask, int bit, bool on)
    {
        if (bit < 0 || bit >= mask.Length * 8)
            return;
        if (on)
            mask[bit / 8] |= (byte)(1 << bit % 8);
        else
            mask[bit / 8] &= (byte)~(1 << bit % 8);
    }

    void RecordIr()
    {
        for (int i = 0; i < irs.Length * 8; i++)
        {
            if ((irs[i / 8] & 1 << i % 8) == 0)
            {
                SetBit(irs, i, true);
                break;
            }
        }
        Answer(0x73);
        Answer(0x70, irs);
    }

    void WiFiManager(bool connect)
    {
        wifiStatus = (byte)(connect ? 2 : 1);
        Answer(0x40, wifiStatus);
        if (!connect)
            return;
        Later(30, () =>
        {
            if (wifiStatus != 2)
                return;
            wifiStatus = (byte)(netSsid != null && wifiSsid == netSsid && wifiPassword == netPassword ? 3 : 4);
            Answer(0x40, wifiStatus);
            if (wifiStatus == 3 && update == Update.WaitingNetwork)
                Download();
        });
    }

    // Status: 0 no update, 1 connecting, 2 downloading, 3 pending install, 5 bad power source.
    void FirmwareUpdate(bool start, bool local)
    {
        if (start && !local && update == Update.Downloading)
            return;
        updateGen++;
        if (!start)
            update = Update.Idle;
        else if (local)
        {
            if ((mode == 2 || mode == 3) && capacity >= 30)
                Later(1, Install);
            else
                Answer(0x03, 5);
        }
        else if (firmware == available)
            Answer(0x03, 0);
        else if (update == Update.Pending)
            Answer(0x03, 3);
        else if (NewBoard(firmware))
            update = Update.AwaitUpload;
        else if (wifiStatus != 3)
        {
            update = Update.WaitingNetwork;
            Answer(0x43);
        }
        else
            Download();
    }

    void Download()
    {
        int gen = ++updateGen;
        update = Update.Downloading;
        Answer(0x03, 1);
        Later(20, () => { if (gen == updateGen) Answer(0x03, 2); });
        for (uint i = 1; i <= 5; i++)
        {
            uint part = i;
            Later(20 + 10 * (int)i, () => { if (gen == updateGen) Answer(0x09, BitConverter.GetBytes(downloadSize).Concat(BitConverter.GetBytes(downloadSize * part / 5)).ToArray()); });
        }
        Later(80, () =>
        {
            if (gen != updateGen)
                return;
            update = Update.Pending;
            Answer(0x03, 3);
        });
    }

    // The robot restarts: the link drops, and it comes back with the available firmware.
    void Install()
    {
        updateGen++;
        update = Update.Idle;
        online = false;
        if (connected)
        {
            connected = false;
            notify.Clear();
            Call("onConnectionStateChanged", 0);
        }
        Later(RebootTicks, () =>
        {
            firmware = available;
            online = true;
        });
    }

    #endregion

    static int N(string s)
    {
        return s.StartsWith("0x") ? Convert.ToInt32(s.Substring(2), 16) : int.Parse(s, CultureInfo.InvariantCulture);
    }

    static byte[] Bytes(string[] values)
    {
        return values.Select(v => (byte)N(v)).ToArray();
    }

    /*
     * Keys for the example's `robot <key> <values...>` line (numbers decimal or 0x hex):
     *   name <text>                     the robot's name (advertised as "RW_" + name)
     *   config <byte> <byte> ...        configuration bytes (kept; sent when asked)
     *   plug <byte> <bit>               a block plugged in: sets the bit, sends the configuration
     *   unplug <byte> <bit>             a block pulled out: clears the bit, sends the configuration
     *   firmware <version>              installed firmware, e.g. 1.4.0 or 2.1.0
     *   available <version>             firmware version an update installs
     *   battery <capacity> [mode]       battery % and mode (1 battery, 2/3 charger); sent if linked
     *   loudness <n>
     *   light|sound|motion|distance|button|magic <index> <value>   sensor reading (magic = magic motor)
     *   sounds <byte> ...               sounds mask      usersounds <byte>      irs <byte> ...  IR mask
     *   network <ssid> [password]       the Wi-Fi network the robot can join
     *   phonewifi [ssid]                the phone's Wi-Fi name (none: not on Wi-Fi)
     *   drop                            the link is lost (the robot stays on, so it can be found again)
     *   power on|off                    the robot is switched on or off (off: no longer found by scans)
     *   send temperature <value> | send lowbattery | send time | send wifi <text> | send update <status>   the robot tells the app
     */
    public void Set(string key, string[] values)
    {
        string text = string.Join(" ", values);
        switch (key)
        {
            case "name": name = text; break;
            case "config": config = Bytes(values); break;
            case "plug":
            case "unplug":
                SetBit(config, N(values[0]) * 8 + N(values[1]), key == "plug");
                Answer(0x01, config);
                break;
            case "power": online = text == "on"; break;
            case "firmware": firmware = text; break;
            case "available": available = text; break;
            case "battery":
                capacity = (byte)N(values[0]);
                if (values.Length > 1)
                    mode = (byte)N(values[1]);
                Answer(0x10, capacity, mode);
                break;
            case "loudness": loudness = (byte)N(values[0]); break;
            case "light": sensors[0x80 << 8 | N(values[0])] = N(values[1]); break;
            case "sound": sensors[0x81 << 8 | N(values[0])] = N(values[1]); break;
            case "motion": sensors[0x83 << 8 | N(values[0])] = N(values[1]); break;
            case "distance": sensors[0x84 << 8 | N(values[0])] = N(values[1]); break;
            case "button": sensors[0x85 << 8 | N(values[0])] = N(values[1]); break;
            case "magic": sensors[0x49 << 8 | N(values[0])] = N(values[1]); break;
            case "sounds": sounds = Bytes(values); break;
            case "usersounds": userSounds = (byte)N(values[0]); break;
            case "irs": irs = Bytes(values); break;
            case "network":
                netSsid = values[0];
                netPassword = values.Length > 1 ? values[1] : string.Empty;
                break;
            case "phonewifi": PhoneWiFi = values.Length > 0 ? text : null; break;
            case "drop":
                if (connected)
                {
                    connected = false;
                    notify.Clear();
                    Later(1, () => Call("onConnectionStateChanged", 0));
                }
                break;
            case "send":
                switch (values[0])
                {
                    case "temperature": Answer(0x82, (byte)N(values[1])); break;
                    case "lowbattery": Answer(0x11); break;
                    case "time": Answer(0x05); break;
                    case "wifi": Answer(0x44, Encoding.ASCII.GetBytes(string.Join(" ", values.Skip(1)))); break;
                    case "update": Answer(0x03, (byte)N(values[1])); break;
                    default: throw new ArgumentException("unknown robot send: " + values[0]);
                }
                break;
            default:
                throw new ArgumentException("unknown robot key: " + key);
        }
    }

    // What the robot was told: link, motors, servos, LEDs, screen rows, commands, program steps, files,
    // the firmware upload it accepted.
    public string Outputs()
    {
        var s = new StringBuilder();
        s.AppendLine("robot " + name + ", firmware " + firmware + ", battery " + capacity + "% mode " + mode + ", loudness " + loudness
            + ", link " + (connected ? "connected" : "disconnected") + ", wifi status " + wifiStatus);
        foreach (var m in motors)
            s.AppendLine("motor " + m.Key + ": " + m.Value);
        foreach (var m in servos)
            s.AppendLine("servo " + m.Key + ": " + m.Value);
        foreach (var m in leds)
            s.AppendLine("led " + m.Key + ": " + m.Value);
        foreach (var m in screens)
            s.AppendLine("screen " + m.Key + ": " + m.Value);
        foreach (var t in told)
            s.AppendLine(t.Key + ": " + t.Value);
        foreach (var t in steps)
            s.AppendLine("step " + t);
        foreach (var f in files)
            s.AppendLine("file " + f);
        if (uploaded > 0)
            s.AppendLine("upload: " + uploaded + " bytes");
        return s.ToString();
    }
}
