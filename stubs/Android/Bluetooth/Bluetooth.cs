// Stand-in of Android.Bluetooth (Mono.Android): the phone's Bluetooth adapter knows the devices of
// the device setting MDASH_BT ("Name=MAC@127.0.0.1:PORT;..."; a leading "~" marks one in range but
// not paired). An RFCOMM socket to such a device is a TCP connection to its loopback address;
// discovery and pairing raise the broadcasts Android raises.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Android.Bluetooth
{
    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12,
    }

    public enum BluetoothDeviceType
    {
        Unknown = 0,
        Classic = 1,
        Le = 2,
        Dual = 3,
    }

    public sealed partial class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        static BluetoothAdapter adapter;
        readonly List<BluetoothDevice> devices = new List<BluetoothDevice>();
        volatile bool discovering;
        volatile bool cancelDiscovery;

        BluetoothAdapter(string setting)
        {
            foreach (var entry in (setting ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var m = Regex.Match(entry.Trim(), @"^(~?)([^=]*)=([0-9A-Fa-f:]{17})(?:@([^:]+):(\d+))?$");
                if (!m.Success)
                {
                    DeviceHost.Output("W/BluetoothAdapter: MDASH_BT entry not understood: " + entry);
                    continue;
                }
                devices.Add(new BluetoothDevice(m.Groups[3].Value.ToUpperInvariant(), m.Groups[2].Value)
                {
                    Host = m.Groups[4].Success ? m.Groups[4].Value : null,
                    Port = m.Groups[5].Success ? int.Parse(m.Groups[5].Value) : 0,
                    BondState = m.Groups[1].Value == "~" ? Bond.None : Bond.Bonded,
                });
            }
        }

        /// <summary>The phone's adapter, with the devices of MDASH_BT.</summary>
        public static BluetoothAdapter DefaultAdapter => adapter ??= new BluetoothAdapter(Environment.GetEnvironmentVariable("MDASH_BT"));

        /// <summary>
        /// This is always true here, so the adapter is never off, while Android reports the
        /// adapter's actual state.
        /// </summary>
        public bool IsEnabled => true;

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                lock (devices) return devices.Where(d => d.BondState == Bond.Bonded).ToList();
            }
        }

        /// <summary>The device with that address (one not in range when MDASH_BT names none).</summary>
        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null || !Regex.IsMatch(address, "^[0-9A-F]{2}(:[0-9A-F]{2}){5}$"))
            {
                throw new Java.Lang.IllegalArgumentException(address + " is not a valid Bluetooth address");
            }
            lock (devices)
            {
                var d = devices.Find(x => x.Address == address);
                if (d == null)
                {
                    devices.Add(d = new BluetoothDevice(address, null) { InRange = false, BondState = Bond.None });
                }
                return d;
            }
        }

        public bool IsDiscovering => discovering;

        /// <summary>DISCOVERY_STARTED, then FOUND for each device in range, then DISCOVERY_FINISHED.</summary>
        public bool StartDiscovery()
        {
            // No permission is checked here, unlike Android, which requires the app to hold
            // Bluetooth scan or location permission before discovery.
            if (!IsEnabled)
            {
                return false;
            }
            if (discovering)
            {
                return true;
            }
            discovering = true;
            cancelDiscovery = false;
            DeviceHost.SendBroadcast(new Intent(ActionDiscoveryStarted));
            BluetoothDevice[] found;
            lock (devices) found = devices.Where(d => d.InRange).ToArray();
            new Thread(() =>
            {
                foreach (var d in found)
                {
                    Thread.Sleep(300);
                    if (cancelDiscovery)
                    {
                        break;
                    }
                    // FOUND carries only the device and its name here. Android also adds the
                    // device class and RSSI extras.
                    DeviceHost.SendBroadcast(new Intent(BluetoothDevice.ActionFound)
                        .PutExtra(BluetoothDevice.ExtraDevice, d)
                        .PutExtra(BluetoothDevice.ExtraName, d.Name));
                }
                discovering = false;
                DeviceHost.SendBroadcast(new Intent(ActionDiscoveryFinished));
            })
            { IsBackground = true, Name = "BluetoothDiscovery" }.Start();
            return true;
        }

        public bool CancelDiscovery()
        {
            cancelDiscovery = true;
            return IsEnabled;
        }
    }

    public sealed partial class BluetoothDevice : Java.Lang.Object, IParcelable
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionPairingRequest = "android.bluetooth.device.action.PAIRING_REQUEST";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraName = "android.bluetooth.device.extra.NAME";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
        public const string ExtraPreviousBondState = "android.bluetooth.device.extra.PREVIOUS_BOND_STATE";
        public const string ExtraPairingVariant = "android.bluetooth.device.extra.PAIRING_VARIANT";
        public const int PairingVariantPin = 0;

        byte[] pin;

        internal BluetoothDevice(string address, string name)
        {
            Address = address;
            Name = name;
        }

        internal string Host;
        internal int Port;
        internal bool InRange = true;

        public string Address { get; }

        public string Name { get; }

        /// <summary>
        /// Every named device is Classic here. Android reports the type the remote device
        /// advertised, which can also be LE or dual.
        /// </summary>
        public BluetoothDeviceType Type => Name == null ? BluetoothDeviceType.Unknown : BluetoothDeviceType.Classic;

        public Bond BondState { get; internal set; }

        public bool SetPin(byte[] pin)
        {
            this.pin = pin;
            return BondState == Bond.Bonding;
        }

        /// <summary>Pairing: BOND_STATE_CHANGED (bonding), the ordered PAIRING_REQUEST (a receiver may
        /// answer it with SetPin), then BOND_STATE_CHANGED: bonded when it was answered with a PIN,
        /// else none (the request timed out).</summary>
        public bool CreateBond()
        {
            if (BondState != Bond.None || !InRange)
            {
                return false;
            }
            pin = null;
            SetBond(Bond.Bonding);
            DeviceHost.SendBroadcast(new Intent(ActionPairingRequest)
                .PutExtra(ExtraDevice, this)
                .PutExtra(ExtraPairingVariant, PairingVariantPin));
            DeviceHost.Post(() => SetBond(pin?.Length > 0 ? Bond.Bonded : Bond.None));
            return true;
        }

        void SetBond(Bond state)
        {
            var previous = BondState;
            BondState = state;
            DeviceHost.SendBroadcast(new Intent(ActionBondStateChanged)
                .PutExtra(ExtraDevice, this)
                .PutExtra(ExtraBondState, (int)state)
                .PutExtra(ExtraPreviousBondState, (int)previous));
        }

        /// <summary>
        /// The UUID is ignored here. Android uses it for a service-record (SDP) lookup to find the
        /// RFCOMM channel.
        /// </summary>
        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);

        public override string ToString() => Address;

        public override bool Equals(object obj) => obj is BluetoothDevice d && d.Address == Address;

        public override int GetHashCode() => Address.GetHashCode();
    }

    /// <summary>An RFCOMM socket: a TCP connection to the device's loopback address.</summary>
    public sealed partial class BluetoothSocket : Java.Lang.Object
    {
        TcpClient client;
        NetworkStream stream;
        volatile bool closed;

        internal BluetoothSocket(BluetoothDevice device)
        {
            RemoteDevice = device;
            InputStream = new SocketStream(this);
            // One stream serves both properties here, and it reads as well as writes. In Xamarin
            // the input stream only reads and the output stream only writes.
            OutputStream = InputStream;
        }

        public BluetoothDevice RemoteDevice { get; }

        public bool IsConnected => stream != null && !closed;

        public Stream InputStream { get; }

        public Stream OutputStream { get; }

        public void Connect()
        {
            if (closed)
            {
                throw new Java.IO.IOException("socket closed");
            }
            var d = RemoteDevice;
            if (d.Host == null || !d.InRange)
            {
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
            }
            try
            {
                client = new TcpClient { NoDelay = true };
                client.Connect(d.Host, d.Port);
                stream = client.GetStream();
            }
            catch (SocketException e)
            {
                client?.Dispose();
                client = null;
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1 (" + e.Message + ")");
            }
        }

        public void Close()
        {
            closed = true;
            client?.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

        NetworkStream Stream => !closed && stream != null ? stream : throw new Java.IO.IOException(closed ? "socket closed" : "socket not connected");

        /// <summary>The socket's stream as Xamarin gives it: an IOException once closed or before Connect.</summary>
        sealed class SocketStream : Stream
        {
            readonly BluetoothSocket socket;

            public SocketStream(BluetoothSocket socket) { this.socket = socket; }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            public override int Read(byte[] buffer, int offset, int count)
            {
                try
                {
                    return socket.Stream.Read(buffer, offset, count);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    throw new Java.IO.IOException(socket.closed ? "socket closed" : e.Message);
                }
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                try
                {
                    socket.Stream.Write(buffer, offset, count);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    throw new Java.IO.IOException(socket.closed ? "socket closed" : "Broken pipe");
                }
            }

            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}

namespace Android.Bluetooth.LE
{
    /// <summary>Imported only; no member is called.</summary>
    public sealed partial class BluetoothLeScanner : Java.Lang.Object
    {
    }
}
