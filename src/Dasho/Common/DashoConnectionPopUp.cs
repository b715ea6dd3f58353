/*
 * Pop-up of the ECU connection: shows the state of the Bluetooth link and lists the paired devices;
 * picking one makes the Bluetooth task connect to it (and remembers it as the old GUI's settings
 * do), "Demo mode" drops the link. CheckConnection opens it when an ECU is chosen but not reached.
 */
using System;
using Android.Bluetooth;
using Android.Content;
using Android.Views;
using Android.Widget;
using TalreRo;

namespace Dasho.Common
{
    class DashoConnectionPopUp : PopUp
    {
        /// <summary>
        /// Built by createConnectionPopup; until then LoadContent returns at once, so nothing is
        /// filled in before SetView has run.
        /// </summary>
        LinearLayout layout;

        public DashoConnectionPopUp(Context context, bool closeIfRotate = false) : base(context, closeIfRotate)
        {

        }

        public void CheckConnection()
        {
            // Demo mode, CONNECTING and CONNECTED all leave the pop-up closed; it opens only when
            // a link is wanted and the task reports DISCONNECTED.
            if (!BTComHandlerTask.OfflineMode && BTComHandlerTask.conStatus == BTComHandlerTask.ConnectionStatus.DISCONNECTED)
            {
                LoadContent();
                Open();
            }
        }

        public void LoadContent()
        {
            if (layout == null)
                return;

            // Each load rebuilds the whole list in this order: the status line, the Bluetooth
            // state or the paired devices, then the Demo mode, Refresh and OK buttons.
            layout.RemoveAllViews();

            addItemTextToLayout(statusText());

            var adapter = BTComHandlerTask.btAdapter;
            if (adapter == null)
            {
                addItemTextToLayout("This device has no Bluetooth");
            }
            else if (!adapter.IsEnabled)
            {
                addItemTextToLayout("Bluetooth is off");
            }
            else
            {
                addItemTextToLayout("Paired devices:");
                foreach (BluetoothDevice device in adapter.BondedDevices)
                {
                    // A local on each pass, so each button's lambda connects to its own device.
                    var connectTo = device;
                    addButton(device.Name + " (" + device.Address + ")", () => selectDevice(connectTo));
                }
            }

            addButton("Demo mode", () => selectDevice(null));
            // Refresh rebuilds from the adapter, so devices paired, or Bluetooth switched on,
            // since the last load appear.
            addButton("Refresh", LoadContent);

            Button ok = new Button(context);
            ok.Text = "OK";
            ok.Click += (object sender, EventArgs e) =>
            {
                Close();
            };
            layout.AddView(ok);
        }

        string statusText()
        {
            if (BTComHandlerTask.OfflineMode)
                return "Demo mode: no ECU connected";
            // In every state the name shown is that of the chosen device, or '?' when none is
            // chosen.
            string name = BTComHandlerTask.deviceToConnect != null ? BTComHandlerTask.deviceToConnect.Name : "?";
            switch (BTComHandlerTask.conStatus)
            {
                case BTComHandlerTask.ConnectionStatus.CONNECTED:
                    return "Connected to " + name;
                case BTComHandlerTask.ConnectionStatus.CONNECTING:
                    return "Connecting to " + name + "...";
                default:
                    return "Not connected to " + name;
            }
        }

        /// <summary>
        /// Null means demo mode. The choice is stored under the keys that the old GUI reads at
        /// start.
        /// </summary>
        void selectDevice(BluetoothDevice device)
        {
            // Only the task's fields are set here; connecting or dropping the link is left to the
            // Bluetooth task that reads them.
            BTComHandlerTask.deviceToConnect = device;
            BTComHandlerTask.OfflineMode = device == null;

            var edit = context.GetSharedPreferences("GUILayout", FileCreationMode.Private).Edit();
            // In demo mode device is null, so a null LastMAC is stored.
            edit.PutString("LastMAC", device?.Address);
            // Commit writes before returning, so the choice is stored before the list is rebuilt.
            edit.Commit();

            // Rebuilt so that the status line shows the new choice.
            LoadContent();
        }

        ScrollView createConnectionPopup()
        {
            layout = new LinearLayout(context);
            layout.Orientation = Android.Widget.Orientation.Vertical;
            layout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            ScrollView scroll = new ScrollView(context);
            // The scroll view wraps its list, so a short list gives a short pop-up.
            scroll.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            scroll.VerticalScrollBarEnabled = true;
            scroll.AddView(layout);

            // Runs after layout exists, since LoadContent does nothing while layout is null.
            LoadContent();

            return scroll;
        }

        public void SetView(LinearLayout view, string title)
        {
            title = "ECU connection";
            // Each call builds a new scroll view and a new list, and layout then points to the new
            // list.
            base.SetView(createConnectionPopup(), title);
        }

        private void addButton(string text, Action onClick)
        {
            Button button = new Button(context);
            button.Text = text;
            button.Click += (object sender, EventArgs e) => onClick();
            layout.AddView(button);
        }

        private TextView addItemTextToLayout(string text)
        {
            TextView textView = new TextView(context);
            textView.Text = text;
            layout.AddView(textView);

            return textView;
        }
    }
}
