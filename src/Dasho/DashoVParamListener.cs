/*
 * Holds one subscription to a live engine value or switch state; the polling thread compares each
 * new reading with LastValue and calls Invoke when it changes. Set IsSwitch before Index, because
 * the Index setter uses it to decide whether to look up ItemDetails.
 */
using System;
using Android.Content;
using Android.OS;
using Java.Lang;
using Android.Widget;
using Android.Graphics;
using Android.Views;
using SkiaSharp;
using static Xamarin.Essentials.Permissions;
using Xamarin.Forms;
using static Android.Provider.Telephony;


namespace Dasho {
    public class DashoVParamListener {

        private int index = -1;
        public int Index {
            get {
                return index;
            } set {
                index = value;
                indexUpdated(index);
            }
        }
        public bool IsSwitch { get; set; } = false;

        public TalreRo.RealtimeDataItem ItemDetails { get; set; }

        public event Action<double> OnValueChange;

        public double LastValue { get; set; } = -1;

        public void Invoke(double newVal) {
            // Called from the polling thread; handlers always run on the activity's UI thread, so
            // they may update views directly.
            TalreRo.Activity1.act.RunOnUiThread(() => OnValueChange?.Invoke(newVal));
        }

        /// <summary>
        /// Switches have no realtime data item, so ItemDetails is loaded only for engine values.
        /// </summary>
        private void indexUpdated(int index) {
            if(!IsSwitch) {
                ItemDetails = TalreRo.Activity1.act.rtDataHandler[index];
            }
        }
    }
}
