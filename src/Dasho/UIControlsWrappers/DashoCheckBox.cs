/*
 * Wraps an Android CheckBox as a DashoUIControl, exposing its text, text size and checked state,
 * and re-raises its CheckedChange event through the wrapper. The first instance's padding is kept
 * in static fields. Clear restores that padding, empty text and the settings font size.
 */
using System;
using Android.Content;
using Android.Widget;

namespace Dasho.UIControlsWrappers
{
    class DashoCheckBox : DashoUIControl
    {
        public CheckBox CheckBox { get; set; }

        public event Action<object, CompoundButton.CheckedChangeEventArgs> CheckedChange;

        public static bool DefaultValuesSet { get; set; }
        public static int PaddingLeft { get; set; }
        public static int PaddingRight { get; set; }
        public static int PaddingTop { get; set; }
        public static int PaddingBottom { get; set; }

        public DashoCheckBox(Context context)
        {
            CheckBox = new CheckBox(context);
            Control = CheckBox;

            TextSize = DashoMainSettings.SettingsLabelFontSize;

            // Forwarded through the wrapper's own event so callers can subscribe without touching
            // the inner CheckBox. With no subscriber, the change is ignored.
            CheckBox.CheckedChange += CheckBox_CheckedChange;

            if (!DefaultValuesSet)
            {
                DefaultValuesSet = true;
                PaddingLeft = Control.PaddingLeft;
                PaddingRight = Control.PaddingRight;
                PaddingTop = Control.PaddingTop;
                PaddingBottom = Control.PaddingBottom;
            }
        }

        private void CheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckedChange?.Invoke(sender, e);
        }

        public string Text
        {
            get { return CheckBox.Text; }
            set { CheckBox.Text = value; }
        }

        public float TextSize
        {
            get { return CheckBox.TextSize; }
            set { CheckBox.TextSize = value; }
        }

        public bool Checked
        {
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }

        public override void Clear()
        {
            base.Clear();

            // Clear does not reset Checked, so a reused box keeps its last state.
            Text = "";
            TextSize = DashoMainSettings.SettingsLabelFontSize;
            SetPadding(PaddingLeft, PaddingTop, PaddingRight, PaddingBottom);
        }
    }
}
