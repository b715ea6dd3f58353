/*
 * Wraps an Android Spinner as a DashoUIControl, passing through its adapter, prompt, selection and
 * selected item, and re-raises ItemSelected through the wrapper's own event. The first instance's
 * padding is stored in static fields. Clear restores only that padding and leaves the adapter and
 * selection as they are.
 */
using System;
using Android.Content;
using Android.Widget;

namespace Dasho.UIControlsWrappers
{
    class DashoSpinner : DashoUIControl
    {
        public static bool DefaultValuesSet { get; set; }
        public static int PaddingLeft { get; set; }
        public static int PaddingRight { get; set; }
        public static int PaddingTop { get; set; }
        public static int PaddingBottom { get; set; }

        public Spinner Spinner { get; set; }

        public event Action<object, AdapterView.ItemSelectedEventArgs> ItemSelected;

        public DashoSpinner(Context context)
        {
            Spinner = new Spinner(context);
            Control = Spinner;

            // Attached once here and never detached by Clear, so ItemSelected subscribers keep
            // receiving events after a reset.
            Spinner.ItemSelected += Spinner_ItemSelected;

            if (!DefaultValuesSet)
            {
                DefaultValuesSet = true;
                PaddingLeft = Control.PaddingLeft;
                PaddingRight = Control.PaddingRight;
                PaddingTop = Control.PaddingTop;
                PaddingBottom = Control.PaddingBottom;
            }
        }

        public Android.Widget.ISpinnerAdapter Adapter
        {
            get { return Spinner.Adapter; }
            set { Spinner.Adapter = value; }
        }

        public string Prompt
        {
            get { return Spinner.Prompt; }
            set { Spinner.Prompt = value; }
        }

        public void SetSelection(int val)
        {
            Spinner.SetSelection(val);
        }

        public Java.Lang.Object SelectedItem
        {
            // Null when nothing is selected, such as with no adapter or an empty one.
            get { return Spinner.SelectedItem; }
        }

        private void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            ItemSelected?.Invoke(sender, e);
        }

        public override void Clear()
        {
            base.Clear();

            SetPadding(PaddingLeft, PaddingTop, PaddingRight, PaddingBottom);
        }
    }
}
