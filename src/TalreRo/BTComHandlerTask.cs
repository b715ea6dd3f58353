/*
 * Background link to the ECU, run like an AsyncTask: Execute starts the loop on its own thread and
 * Cancel(true) ends it. The loop connects to deviceToConnect over Bluetooth (RFCOMM, serial port
 * profile) or, with OfflineMode, runs the demo, which feeds values computed over time through the
 * same decoders. A new deviceToConnect or OfflineMode is picked up while running.
 *
 * Pairing: the task registers DeviceDiscoveredReceiver for the app's life. When the chosen ECU is not
 * paired, the task looks for it (discovery). Once the receiver reports it (OnNewDevice), the task sets
 * PIN and bonds it, and the receiver answers the pairing request with that PIN once. The link is tried
 * again after each attempt, as for a lost link.
 *
 * Frame (both ways): [type:1][length:2 LE][payload][crc:2 LE]; crc = ECUComCRC32.Get_CRC_Lower16 over
 * type, length and payload. Frames with a bad crc are dropped.
 * App to ECU:
 *   'V' -                        firmware version request
 *   'R' UInt16 LE per RT index   request list (RealtimeDataHandler.GetDataRequestSetupBytes)
 *   'D' -                        data poll; the ECU answers with its pending 'C', 'W', 'S' frames, then 'D'
 *   'N' -                        names request; answered with 'L' per custom channel, 'M', 'S'
 *   'S' 14 bytes                 switch states 0..9 and extra buttons 0..3; the ECU answers with 'S'
 *   'X' -                        CEL reset; the ECU answers with 'C'
 *   'G' UInt16 LE                GPS speed in 0.1 km/h
 * ECU to app:
 *   'V' UInt16 LE                firmware version * 1000 (1154 = 1.154)
 *   'D' Int16 LE per RT index    values in request order (RealtimeDataHandler.LoadValuesFromDataPackage)
 *   'L' 37..39 bytes             channel name (RealtimeDataHandler.LoadNameFromDataPackage)
 *   'C' UInt16 LE per code       CEL codes (CELHandler.LoadValuesFromDataPackage2)
 *   'W' n * UInt16 LE, n bytes   warnings, then their user warning channels (WarningHandler)
 *   'M' NUL separated ASCII      switch and state names (SwitchHandler.LoadNamesFromDataPackage)
 *   'S' 14 bytes                 switch states (SwitchHandler.LoadStatesFromDataPackage)
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Bluetooth;
using Android.Content;
using Android.OS;

namespace TalreRo
{
    public class BTComHandlerTask
    {
        #region Statics
        public enum ConnectionStatus
        {
            DISCONNECTED,
            CONNECTING,
            CONNECTED
        }

        public static ConnectionStatus conStatus = ConnectionStatus.DISCONNECTED;
        public static SwitchHandler SwitchHandler;
        public static Handler handler;
        public static BluetoothAdapter btAdapter = BluetoothAdapter.DefaultAdapter;
        public static BluetoothDevice deviceToConnect;
        // Demo mode until a device is chosen (the "Demo mode" choice is checked by default in the settings).
        public static bool OfflineMode = true;
        public static bool sendGPSspeed = false;
        public static bool resetCELCommand = false;
        public static bool RequestNames = false;
        public static string PIN = string.Empty;
        public static event EventHandler OnEcuConnect;

        static readonly Java.Util.UUID SerialPortUUID = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
        static BTComHandlerTask running;
        // PIN of the ECU's Bluetooth module.
        const string PairingPin = "1234";
        static DeviceDiscoveredReceiver discoveredReceiver;
        #endregion

        #region Fields
        const int CycleMs = 40;
        const int ReplyTimeoutMs = 3000;
        const int MaxPayload = 1024;

        Activity1 act;
        Thread thread;
        volatile bool cancelled;
        BluetoothSocket socket;
        Stream input, output;
        byte[] rxBuffer = new byte[2 * MaxPayload];
        int rxCount;
        Guid sessionId;
        string lastError;
        #endregion

        public BTComHandlerTask(Activity1 activity)
        {
            act = activity;
        }

        #region Task control
        public void Execute(params int[] args)
        {
            if (thread != null)
                return;
            running = this;
            RegisterDiscoveredReceiver();
            thread = new Thread(Run) { IsBackground = true, Name = "BTComHandlerTask" };
            thread.Start();
        }

        public bool Cancel(bool mayInterruptIfRunning)
        {
            cancelled = true;
            CloseSocket();
            return thread != null;
        }

        bool Stopped(BluetoothDevice device)
        {
            return cancelled || OfflineMode != (device == null) || (device != null && device != deviceToConnect);
        }

        void Run()
        {
            while (!cancelled)
            {
                BluetoothDevice device = deviceToConnect;
                bool offline = OfflineMode;
                try
                {
                    if (offline)
                        RunDemo();
                    else if (device != null)
                        RunLink(device);
                }
                catch (Exception ex)
                {
                    if (!cancelled && ex.Message != lastError)
                        act.AddLog("ECU link: " + ex.Message);
                    lastError = ex.Message;
                }
                CloseSocket();
                LinkLost();
                // Retry after 2 s unless the target changed.
                for (int i = 0; i < 25 && !cancelled && device == deviceToConnect && offline == OfflineMode; i++)
                    Thread.Sleep(CycleMs * 2);
            }
        }
        #endregion

        #region Link
        void RunLink(BluetoothDevice device)
        {
            PairFirst(device);
            SetStatus(ConnectionStatus.CONNECTING);
            try
            {
                socket = device.CreateRfcommSocketToServiceRecord(SerialPortUUID);
                socket.Connect();
            }
            catch (Exception)
            {
                CloseSocket();
                socket = device.CreateInsecureRfcommSocketToServiceRecord(SerialPortUUID);
                socket.Connect();
            }
            input = socket.InputStream;
            output = socket.OutputStream;
            rxCount = 0;
            sessionId = Guid.NewGuid();
            lastError = null;
            act.AddLog("Connected to " + device.Name);
            SetStatus(ConnectionStatus.CONNECTED);

            Send('V');
            ReadUntil('V');
            Send('R', act.rtDataHandler.GetDataRequestSetupBytes());

            for (int cycle = 0; !Stopped(device); cycle++)
            {
                var start = DateTime.Now;
                if (cycle % 5 == 0 && act.rtDataHandler.CheckDataRequestListForChanges())
                    Send('R', act.rtDataHandler.GetDataRequestSetupBytes());
                if (RequestNames)
                {
                    RequestNames = false;
                    Send('N');
                }
                if (resetCELCommand)
                {
                    resetCELCommand = false;
                    Send('X');
                }
                if (sendGPSspeed)
                {
                    sendGPSspeed = false;
                    Send('G', BitConverter.GetBytes((ushort)Math.Clamp(Math.Round(Activity1.Speed * 36), 0, ushort.MaxValue)));
                }
                var states = SwitchHandler?.GetChangedStatesDataPackage();
                if (states != null)
                    Send('S', states);

                Send('D');
                ReadUntil('D');
                act.NewRtData();
                Pause(start);
            }
        }

        void Send(char type, byte[] payload = null)
        {
            payload = payload ?? new byte[0];
            byte[] frame = new byte[payload.Length + 5];
            frame[0] = (byte)type;
            BitConverter.GetBytes((ushort)payload.Length).CopyTo(frame, 1);
            payload.CopyTo(frame, 3);
            BitConverter.GetBytes(ECUComCRC32.Get_CRC_Lower16(frame, payload.Length + 3)).CopyTo(frame, payload.Length + 3);
            output.Write(frame, 0, frame.Length);
            output.Flush();
        }

        // Handles incoming frames until one of the given type has come.
        void ReadUntil(char type)
        {
            while (true)
            {
                if (rxCount >= 5)
                {
                    int length = BitConverter.ToUInt16(rxBuffer, 1);
                    if (length > MaxPayload)
                        throw new IOException("bad frame from ECU");
                    if (rxCount >= length + 5)
                    {
                        char frameType = (char)rxBuffer[0];
                        byte[] payload = rxBuffer.Skip(3).Take(length).ToArray();
                        bool crcOk = BitConverter.ToUInt16(rxBuffer, length + 3) == ECUComCRC32.Get_CRC_Lower16(rxBuffer, length + 3);
                        rxCount -= length + 5;
                        Array.Copy(rxBuffer, length + 5, rxBuffer, 0, rxCount);
                        if (!crcOk)
                        {
                            Console.WriteLine("ECU frame with bad CRC dropped: " + frameType);
                            continue;
                        }
                        HandleFrame(frameType, payload);
                        if (frameType == type)
                            return;
                        continue;
                    }
                }
                var read = input.ReadAsync(rxBuffer, rxCount, rxBuffer.Length - rxCount);
                if (!read.Wait(ReplyTimeoutMs))
                    throw new IOException("no answer from the ECU");
                if (read.Result <= 0)
                    throw new IOException("connection closed");
                rxCount += read.Result;
            }
        }

        void CloseSocket()
        {
            try
            {
                socket?.Close();
            }
            catch (Exception)
            {
            }
            socket = null;
        }
        #endregion

        #region Packets
        void HandleFrame(char type, byte[] data)
        {
            if (running != this)
                return;
            try
            {
                switch (type)
                {
                    case 'V':
                        act.EcuFWVersion = BitConverter.ToUInt16(data, 0) / 1000.0;
                        act.HaveECUVersion = true;
                        act.AddLog("ECU firmware: " + act.EcuFWVersion.ToString("0.000").Replace(',', '.'));
                        RequestNames = true;
                        RaiseOnEcuConnect();
                        break;
                    case 'D':
                        act.rtDataHandler.LoadValuesFromDataPackage(data, sessionId);
                        break;
                    case 'L':
                        act.rtDataHandler.LoadNameFromDataPackage(data);
                        break;
                    case 'C':
                        act.mainView?.celHandler?.LoadValuesFromDataPackage2(data);
                        Dasho.DashoActivity.act?.CelHandler.LoadValuesFromDataPackage2(data);
                        break;
                    case 'W':
                        int count = data.Length / 3;
                        act.warningsHandler?.LoadValuesFromDataPackage2(data.Skip(count * 2).ToArray());
                        act.warningsHandler?.LoadValuesFromDataPackage(data.Take(count * 2).ToArray());
                        break;
                    case 'M':
                        SwitchHandler?.LoadNamesFromDataPackage(data);
                        break;
                    case 'S':
                        SwitchHandler?.LoadStatesFromDataPackage(data);
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ECU frame " + type + " not handled: " + ex.Message);
            }
        }

        void SetStatus(ConnectionStatus status)
        {
            if (running == this)
                conStatus = status;
        }

        void LinkLost()
        {
            if (running != this)
                return;
            conStatus = ConnectionStatus.DISCONNECTED;
            SwitchHandler?.Disconnected();
            if (act.HaveECUVersion)
            {
                act.HaveECUVersion = false;
                act.EcuFWVersion = 0;
                act.AddLog("ECU disconnected");
                RaiseOnEcuConnect();
            }
        }

        void RaiseOnEcuConnect()
        {
            System.Action raise = () => OnEcuConnect?.Invoke(this, EventArgs.Empty);
            if (handler != null)
                handler.Post(raise);
            else
                act.RunOnUiThread(raise);
        }
        #endregion

        #region Demo
        // Demo mode: the link is played here, values change over time.
        void RunDemo()
        {
            act.AddLog("Demo mode");
            sessionId = Guid.NewGuid();
            SetStatus(ConnectionStatus.CONNECTED);
            var start = DateTime.Now;
            for (int cycle = 0; !Stopped(null); cycle++)
            {
                var cycleStart = DateTime.Now;
                if (cycle == 0 || RequestNames)
                {
                    RequestNames = false;
                    HandleFrame('S', SwitchHandler?.GetStatesDataPackage());
                }
                var states = SwitchHandler?.GetChangedStatesDataPackage();
                if (states != null)
                    HandleFrame('S', states);
                if (resetCELCommand)
                {
                    resetCELCommand = false;
                    HandleFrame('C', new byte[0]);
                }
                sendGPSspeed = false;
                if (cycle % 5 == 0)
                    act.rtDataHandler.CheckDataRequestListForChanges();

                double t = (DateTime.Now - start).TotalSeconds;
                var active = act.rtDataHandler.GetActive();
                HandleFrame('D', active.SelectMany(index => BitConverter.GetBytes(DemoValue(index, t))).ToArray());
                act.NewRtData();
                Pause(cycleStart);
            }
        }

        short DemoValue(int index, double t)
        {
            var item = act.rtDataHandler[index];
            if (item == null)
                return 0;
            double value;
            if (index == 61)
            {
                // RPM: idle, then pulls through the gears, every 14 s
                double phase = t % 14;
                value = phase < 2 ? 900 + 50 * Math.Sin(t * 7) : phase < 5 ? 900 + 6300 * (phase - 2) / 3 : 4300 + 2900 * ((phase - 5) % 3) / 3;
            }
            else if (index == 73)
                value = (SwitchHandler?.switchStates[0] ?? 0) + 1;
            else if (index == 503)
                value = SwitchHandler?.switchStates[9] ?? 0;
            else
            {
                double min = item._MinValue, max = item._MaxValue;
                if (max <= min)
                {
                    min = 0;
                    max = 100;
                }
                value = min + (max - min) * (0.45 + 0.3 * Math.Sin(2 * Math.PI * t / (4 + index % 9) + index));
            }
            double scale = item.Scale == 0 ? 1 : item.Scale;
            return (short)Math.Clamp(Math.Round(value / scale), short.MinValue, short.MaxValue);
        }

        static void Pause(DateTime start)
        {
            int left = CycleMs - (int)(DateTime.Now - start).TotalMilliseconds;
            if (left > 0)
                Thread.Sleep(left);
        }
        #endregion

        #region Pairing
        void RegisterDiscoveredReceiver()
        {
            if (discoveredReceiver != null)
                return;
            discoveredReceiver = new DeviceDiscoveredReceiver(act);
            var filter = new IntentFilter(BluetoothDevice.ActionFound);
            filter.AddAction(BluetoothDevice.ActionPairingRequest);
            filter.AddAction(BluetoothDevice.ActionBondStateChanged);
            filter.AddAction(BluetoothAdapter.ActionDiscoveryFinished);
            act.ApplicationContext.RegisterReceiver(discoveredReceiver, filter);
            DeviceDiscoveredReceiver.OnNewDevice += NewDevice;
        }

        // Throws while the device is not paired, so that the task tries again later.
        static void PairFirst(BluetoothDevice device)
        {
            if (device.BondState == Bond.Bonded)
                return;
            if (device.BondState == Bond.None && !btAdapter.IsDiscovering)
            {
                DeviceDiscoveredReceiver.AdressToConnect = device.Address;
                btAdapter.StartDiscovery();
            }
            throw new IOException((device.Name ?? device.Address) + " is not paired, pairing");
        }

        static void NewDevice(object sender, BluetoothDevice device)
        {
            if (device.Address != DeviceDiscoveredReceiver.AdressToConnect || device.BondState != Bond.None)
                return;
            btAdapter.CancelDiscovery();
            PIN = PairingPin;
            device.CreateBond();
        }
        #endregion
    }
}
