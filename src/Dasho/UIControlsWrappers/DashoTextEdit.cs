/*
 * Wraps an Android EditText as a DashoUIControl, with text, size, enabled and input-type
 * pass-throughs, and forwards TextChanged through the wrapper's own event. The constructor sets
 * the settings font size and a Done keyboard action. Clear restores empty text, that font size,
 * multi-line text input and the padding recorded from the first instance.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Dasho.UIControlsWrappers
{
    class DashoTextEdit : DashoUIControl
    {
        public static bool DefaultValuesSet { get; set; }
        public static int PaddingLeft { get; set; }
        public static int PaddingRight { get; set; }
        public static int PaddingTop { get; set; }
        public static int PaddingBottom { get; set; }

        public EditText EditText { get; set; }

        public event Action<object, TextChangedEventArgs> TextChanged;

        public DashoTextEdit(Context context)
        {
            EditText = new EditText(context);
            Control = EditText;

            TextSize = DashoMainSettings.SettingsLabelFontSize;
            // Shows a Done action on the soft keyboard.
            EditText.ImeOptions = ImeAction.Done;
            EditText.TextChanged += EditText_TextChanged;

            // Static, so shared by all DashoTextEdit instances but separate from the other wrapper
            // classes.
            if (!DefaultValuesSet)
            {
                DefaultValuesSet = true;
                PaddingLeft = Control.PaddingLeft;
                PaddingRight = Control.PaddingRight;
                PaddingTop = Control.PaddingTop;
                PaddingBottom = Control.PaddingBottom;
            }
        }

        private void EditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanged?.Invoke(sender, e);
        }

        public InputTypes InputType
        {
            get { return EditText.InputType; }
            set { EditText.InputType = value; }
        }

        public string Text
        {
            get { return EditText.Text; }
            set { EditText.Text = value; }
        }

        public bool Enabled
        {
            get { return EditText.Enabled; }
            set { EditText.Enabled = value; }
        }

        public float TextSize
        {
            get { return EditText.TextSize; }
            set { EditText.TextSize = value; }
        }

        public override void Clear()
        {
            base.Clear();

            // Setting Text to empty raises TextChanged, so subscribers also see the reset.
            Text = "";
            TextSize = DashoMainSettings.SettingsLabelFontSize;
            // Clear does not change Enabled, so a disabled field stays disabled after reuse.
            InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
            SetPadding(PaddingLeft, PaddingTop, PaddingRight, PaddingBottom);
        }
    }
}
