/*
 * Handles Bluetooth broadcasts for finding and pairing the unit. Discovered devices named with
 * "FenleLin" are raised through OnNewDevice, and pairing requests are answered with the shared
 * BTComHandlerTask.PIN. Bond changes report success through OnDevicePaired or failure through
 * OnDevicePairedFailed, and the end of discovery raises OnSearchEnd. The events are static, so
 * subscribers hear from every receiver instance.
 */
using System;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Service.Autofill;
using Android.Util;
using CsvHelper;

namespace TalreRo
{
    [BroadcastReceiver(Enabled = true)]
    public class DeviceDiscoveredReceiver : BroadcastReceiver
    {
        Activity1 mainActivity;

        public DeviceDiscoveredReceiver(Activity1 activity)
        {
            mainActivity = activity;
        }
        
        /// <summary>
        /// Android creates manifest-declared receivers through a parameterless constructor, so this
        /// one leaves mainActivity unset.
        /// </summary>
        public DeviceDiscoveredReceiver()
        {

        }

        public static event EventHandler<BluetoothDevice> OnNewDevice;
        public static event EventHandler<string> OnDevicePaired;
        public static event EventHandler<BluetoothDevice> OnDevicePairedFailed;
        public static event EventHandler OnSearchEnd;

        /// <summary>
        /// Address whose bonding should raise OnDevicePaired. It is cleared once that happens, so a
        /// later bond of the same device is not reported again.
        /// </summary>
        public static string AdressToConnect;

        public override void OnReceive(Context context, Intent intent)
        {
            var action = intent.Action;

            if (BluetoothDevice.ActionFound.Equals(action))
            {
                try
                {
                    BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    // Unnamed devices are skipped, and the match is a case-sensitive substring:
                    // "FenleLin-01" passes and "fenlelin" does not.
                    if (device?.Name != null && device.Name.Contains("FenleLin"))
                    {
                        Activity1.act.AddLog($"Found device: {device.Name}, Address: {device.Address}, Type: {device.Type}");
                        OnNewDevice?.Invoke(this, device);
                    }
                }
                catch (Exception ex)
                {
                    Activity1.act.AddLog($"DeviceDiscoveredReceiver ActionPairingRequest: {ex.ToString()}");
                }
            }
            else if (BluetoothDevice.ActionPairingRequest.Equals(action))
            {
                try
                {
                    var pin = BTComHandlerTask.PIN;
                    // An empty or null PIN aborts the broadcast and ends handling here.
                    if (String.IsNullOrEmpty(pin))
                    {
                        InvokeAbortBroadcast();
                        return;
                    }

                    BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    if (device?.Name != null && device.Name.Contains("FenleLin"))
                    {
                        // The PIN is sent as its ASCII bytes, so "1234" becomes 0x31 0x32 0x33
                        // 0x34.
                        device.SetPin(System.Text.Encoding.ASCII.GetBytes(pin));
                        Activity1.act.AddLog($"Paring to {device.Name} with {pin}");
                        // Clearing the PIN makes it single-use, so a second pairing request finds
                        // it empty and is aborted above.
                        BTComHandlerTask.PIN = string.Empty;
                        InvokeAbortBroadcast();
                    }
                    else if (pin == null) // no pin to fill
                    {
                        BTComHandlerTask.OfflineMode = true;
                        Activity1.act.AddLog($"Paring to OfflineMode");

                        InvokeAbortBroadcast();
                    }
                }
                catch (Exception ex)
                {
                    Activity1.act.AddLog($"DeviceDiscoveredReceiver ActionPairingRequest: {ex.ToString()}");
                }
            }
            else if (intent.Action == BluetoothDevice.ActionBondStateChanged)
            {
                try
                {
                    var device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice);
                    // A missing extra yields -1, which matches neither Bonded nor None, so nothing
                    // happens; the in-between Bonding state is ignored too.
                    var bondState = (Bond)intent.GetIntExtra(BluetoothDevice.ExtraBondState, -1);

                    if (bondState == Bond.Bonded)
                    {
                        Activity1.act.AddLog($"Successfully paired with {device.Name}");
                        // Only the requested address raises OnDevicePaired, and other devices that
                        // finish bonding are just logged.
                        if (AdressToConnect == device.Address)
                        {
                            OnDevicePaired?.Invoke(this, device.Address);
                            AdressToConnect = "";
                        }

                        InvokeAbortBroadcast();
                    }
                    else if (bondState == Bond.None)
                    {
                        // Raised both for a failed attempt and for a removed bond, since both end
                        // in Bond.None.
                        OnDevicePairedFailed?.Invoke(this, device);
                        Activity1.act.AddLog($"Pairing failed or bond removed for {device.Name}");
                        InvokeAbortBroadcast();
                    }
                }
                catch (Exception ex)
                {
                    Activity1.act.AddLog($"DeviceDiscoveredReceiver ActionBondStateChanged: {ex.ToString()}");
                }
            }
            else if (BluetoothAdapter.ActionDiscoveryFinished.Equals(intent.Action))
            {
                // Discovery has finished
                if (OnSearchEnd != null)
                {
                    OnSearchEnd(this, EventArgs.Empty);
                }
            }

        }
    }
}
