// Stand-in of the ECU: the device side of the app's Bluetooth protocol (frames and types as described at the top of
// src/TalreRo/BTComHandlerTask.cs, checked with TalreRo.ECUComCRC32) over loopback TCP. It computes values over time for
// the requested channels, keeps the switch states the app sends, holds CEL codes and warnings set by Command, clears
// the CEL codes on the app's reset and takes the GPS speed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TalreRo;

namespace MDash.Ecu
{
    public class EcuServer
    {
        #region State
        public double FirmwareVersion { get; set; } = 1.154;
        public int Port { get; private set; }
        public double GpsSpeed { get; private set; }
        public int[] SwitchStates { get { lock (sync) return (int[])switchStates.Clone(); } }
        public List<int> CelCodes { get { lock (sync) return new List<int>(celCodes); } }
        public List<int> RequestedChannels { get { lock (sync) return new List<int>(requested); } }
        public int ClientCount { get { lock (sync) return clients.Count; } }
        public Action<string> Output { get; set; } = text => Console.WriteLine("ECU: " + text);

        static readonly string[] FunctionNames = { "Map select", "Launch control", "Anti lag", "Pit limiter", "Fan", "Fuel pump", "Water spray", "Idle up", "Shift cut", "Traction control" };
        static readonly string[] ExtraNames = { "Horn", "Lights", "Wiper", "Start" };
        static readonly string[] StateNames = { "Map 1", "Map 2", "Map 3", "On", "On", "On", "On", "On", "On", "On", "On", "TC 1", "TC 2", "TC 3", "TC 4", "TC 5" };
        static readonly (string name, string unit, byte calc)[] ChannelNames = { ("Oil temp", "C", 1), ("Fuel pressure", "kPa", 2), ("EGT", "C", 1), ("Boost target", "kPa", 2), ("Aux input", "V", 0), ("Flex fuel", "%", 0), ("Oil pressure", "kPa", 2), ("Intake temp 2", "C", 1) };

        readonly object sync = new object();
        readonly DateTime started = DateTime.Now;
        int[] switchStates = new int[14];
        List<int> celCodes = new List<int>();
        List<ushort> warnings = new List<ushort>();
        List<byte> warningChannels = new List<byte>();
        List<int> requested = new List<int>();
        int celVersion, warnVersion, switchVersion;

        // What one connected app has: the versions of CEL codes, warnings and switch states sent to it, its request list.
        class Link
        {
            public int Cel = -1, Warn = -1, Switch = -1;
            public List<int> Requested = new List<int>();
        }
        List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;
        RealtimeDataHandler table;
        bool tableLoaded;
        #endregion

        public EcuServer()
        {
            switchStates[9] = 1;
        }

        #region Server
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "EcuAccept" }.Start();
        }

        public void Stop()
        {
            listener?.Stop();
            lock (sync)
            {
                foreach (var c in clients)
                    c.Close();
                clients.Clear();
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (sync)
                        clients.Add(client);
                    Output("app connected");
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "EcuClient" }.Start();
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var link = new Link();
            try
            {
                while (true)
                {
                    byte[] head = ReadExactly(stream, 3);
                    int length = BitConverter.ToUInt16(head, 1);
                    byte[] rest = ReadExactly(stream, length + 2);
                    byte[] frame = head.Concat(rest).ToArray();
                    if (BitConverter.ToUInt16(frame, length + 3) != ECUComCRC32.Get_CRC_Lower16(frame, length + 3))
                    {
                        Output("frame with bad CRC dropped");
                        continue;
                    }
                    Handle(stream, (char)head[0], rest.Take(length).ToArray(), link);
                }
            }
            catch (Exception)
            {
            }
            lock (sync)
                clients.Remove(client);
            client.Close();
            Output("app disconnected");
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            stream.ReadExactly(buffer, 0, count);
            return buffer;
        }

        static void Send(Stream stream, char type, byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 5];
            frame[0] = (byte)type;
            BitConverter.GetBytes((ushort)payload.Length).CopyTo(frame, 1);
            payload.CopyTo(frame, 3);
            BitConverter.GetBytes(ECUComCRC32.Get_CRC_Lower16(frame, payload.Length + 3)).CopyTo(frame, payload.Length + 3);
            stream.Write(frame, 0, frame.Length);
        }
        #endregion

        #region Protocol
        void Handle(Stream stream, char type, byte[] data, Link link)
        {
            lock (sync)
            {
                switch (type)
                {
                    case 'V':
                        Send(stream, 'V', BitConverter.GetBytes((ushort)Math.Round(FirmwareVersion * 1000)));
                        break;
                    case 'R':
                        requested = link.Requested = Enumerable.Range(0, data.Length / 2).Select(i => (int)BitConverter.ToUInt16(data, i * 2)).ToList();
                        Output("requested " + requested.Count + " channels: " + string.Join(",", requested));
                        break;
                    case 'N':
                        foreach (int ch in CustomChannels())
                            Send(stream, 'L', ChannelNamePackage(ch));
                        Send(stream, 'M', Encoding.ASCII.GetBytes(string.Join("\0", FunctionNames.Concat(ExtraNames).Concat(StateNames))));
                        SendSwitchStates(stream, link);
                        break;
                    case 'S':
                        for (int i = 0; i < Math.Min(data.Length, switchStates.Length); i++)
                        {
                            if (switchStates[i] != data[i])
                                Output("switch " + i + ": " + switchStates[i] + " -> " + data[i]);
                            switchStates[i] = data[i];
                        }
                        switchVersion++;
                        SendSwitchStates(stream, link);
                        break;
                    case 'X':
                        celCodes.Clear();
                        celVersion++;
                        Output("CEL codes reset");
                        SendCelCodes(stream, link);
                        break;
                    case 'G':
                        double speed = BitConverter.ToUInt16(data, 0) / 10.0;
                        if (speed != GpsSpeed)
                            Output("GPS speed " + speed.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " km/h");
                        GpsSpeed = speed;
                        break;
                    case 'D':
                        if (link.Cel != celVersion)
                            SendCelCodes(stream, link);
                        if (link.Warn != warnVersion)
                        {
                            Send(stream, 'W', warnings.SelectMany(w => BitConverter.GetBytes(w)).Concat(warningChannels).ToArray());
                            link.Warn = warnVersion;
                        }
                        if (link.Switch != switchVersion)
                            SendSwitchStates(stream, link);
                        double t = (DateTime.Now - started).TotalSeconds;
                        Send(stream, 'D', link.Requested.SelectMany(index => BitConverter.GetBytes(RawValue(index, t))).ToArray());
                        break;
                }
            }
        }

        void SendCelCodes(Stream stream, Link link)
        {
            Send(stream, 'C', celCodes.SelectMany(c => BitConverter.GetBytes((ushort)c)).ToArray());
            link.Cel = celVersion;
        }

        void SendSwitchStates(Stream stream, Link link)
        {
            Send(stream, 'S', switchStates.Select(s => (byte)s).ToArray());
            link.Switch = switchVersion;
        }

        // [channel][name 25][unit 11][value calculation type], ASCII padded with NUL
        static byte[] ChannelNamePackage(int ch)
        {
            var entry = ChannelNames[(ch - 1) % ChannelNames.Length];
            string name = ch > ChannelNames.Length ? entry.name + " " + ch : entry.name;
            byte[] package = new byte[38];
            package[0] = (byte)ch;
            Encoding.ASCII.GetBytes(name, 0, Math.Min(name.Length, 25), package, 1);
            Encoding.ASCII.GetBytes(entry.unit, 0, entry.unit.Length, package, 26);
            package[37] = entry.calc;
            return package;
        }
        #endregion

        #region Values
        // The app's channel table gives scale and range; without it plain raw numbers are sent.
        RealtimeDataItem Item(int index)
        {
            if (!tableLoaded)
            {
                tableLoaded = true;
                try
                {
                    table = new RealtimeDataHandler();
                }
                catch (Exception)
                {
                    table = null;
                }
            }
            try
            {
                return table?[index];
            }
            catch (Exception)
            {
                return null;
            }
        }

        IEnumerable<int> CustomChannels()
        {
            var channels = Enumerable.Range(0, 2048).Select(Item).Where(item => item != null && item.CustomNameIndex > 0)
                .Select(item => item.CustomNameIndex).Distinct().OrderBy(ch => ch).ToList();
            return channels.Count > 0 ? channels : Enumerable.Range(1, 8);
        }

        short RawValue(int index, double t)
        {
            var item = Item(index);
            double scale = item == null || item.Scale == 0 ? 1 : item.Scale;
            double value;
            if (index == 61)
            {
                // RPM: 2.5 s idle, then three pulls through the gears, every 10 s
                double c = t % 10;
                value = c < 2.5 ? 850 + 40 * Math.Sin(t * 9) : 3000 + 4000 * ((c - 2.5) % 2.5) / 2.5;
            }
            else if (index == 73)
                value = switchStates[0] + 1;
            else if (index == 503)
                value = switchStates[9];
            else
            {
                double min = item?._MinValue ?? 0, max = item?._MaxValue ?? 1000 * scale;
                if (max <= min)
                    max = min + 100;
                value = min + (max - min) * (0.5 + 0.35 * Math.Sin(2 * Math.PI * t / (3 + index % 7) + index * 0.7));
            }
            return (short)Math.Clamp(Math.Round(value / scale), short.MinValue, short.MaxValue);
        }
        #endregion

        #region Commands
        // One console command: cel CODE..., warn [RTINDEX high|low [LEVEL] [CHANNEL]], switch INDEX STATE, version X, status.
        public string Command(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            try
            {
                lock (sync)
                {
                    var numbers = words.Skip(1).Where(w => int.TryParse(w, out _)).Select(int.Parse).ToList();
                    switch (words[0].ToLowerInvariant())
                    {
                        case "cel":
                            celCodes = numbers.Take(32).ToList();
                            celVersion++;
                            return "CEL codes: " + string.Join(" ", celCodes);
                        case "warn":
                            if (words.Length == 1)
                            {
                                warnings.Clear();
                                warningChannels.Clear();
                            }
                            else if (warnings.Count < 16)
                            {
                                bool high = words.Length > 2 && words[2].StartsWith("h", StringComparison.OrdinalIgnoreCase);
                                bool level2 = numbers.Count > 1 && numbers[1] == 2;
                                warnings.Add((ushort)((numbers[0] & 0x7FF) | (high ? 0x8000 : 0) | (level2 ? 0x4000 : 0)));
                                warningChannels.Add((byte)(numbers.Count > 2 ? numbers[2] : 0));
                            }
                            warnVersion++;
                            return "warnings: " + warnings.Count;
                        case "switch":
                            switchStates[numbers[0]] = numbers[1];
                            switchVersion++;
                            return "switch " + numbers[0] + " = " + numbers[1];
                        case "version":
                            FirmwareVersion = double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
                            return "firmware " + words[1] + " (sent on the next connect)";
                        case "status":
                            return "apps " + clients.Count + ", firmware " + FirmwareVersion.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                + ", requested [" + string.Join(",", requested) + "], switches [" + string.Join(",", switchStates)
                                + "], CEL [" + string.Join(",", celCodes) + "], warnings " + warnings.Count + ", GPS " + GpsSpeed + " km/h";
                    }
                }
            }
            catch (Exception ex)
            {
                return "error: " + ex.Message;
            }
            return "commands: cel CODE..., warn [RTINDEX high|low [LEVEL] [CHANNEL]], switch INDEX STATE, version X, status, quit";
        }
        #endregion
    }
}
