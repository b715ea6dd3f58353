/*
 * Pairing for the Bluetooth task. The task registers DeviceDiscoveredReceiver for the app's life.
 * When the chosen ECU is not paired, the task looks for it (discovery). Once the receiver reports
 * it (OnNewDevice), the task sets PIN and bonds it, and the receiver answers the pairing request
 * with that PIN once. The link is tried again after each attempt, as for a lost link.
 */
using System.IO;
using Android.Bluetooth;
using Android.Content;

namespace TalreRo
{
    public partial class BTComHandlerTask
    {
        // PIN of the ECU's Bluetooth module.
        const string PairingPin = "1234";
        static DeviceDiscoveredReceiver discoveredReceiver;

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
    }
}
