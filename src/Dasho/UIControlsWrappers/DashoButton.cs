/*
 * Wraps an Android Button as a DashoUIControl, with text and text-size shortcuts and a Clear that
 * resets the button for reuse. The padding of the first button created is stored in static fields
 * shared by all DashoButtons, and Clear restores that padding on every button.
 */
using Android.Content;
using Android.Widget;

namespace Dasho.UIControlsWrappers
{
    public class DashoButton : DashoUIControl
    {
        public Button Button { get; set; }

        public static bool DefaultValuesSet { get; set; }
        public static int PaddingLeft { get; set; }
        public static int PaddingRight { get; set; }
        public static int PaddingTop { get; set; }
        public static int PaddingBottom { get; set; }

        public DashoButton(Context context)
        {
            Button = new Button(context);
            Control = Button;

            TextSize = DashoMainSettings.SettingsLabelFontSize;

            // Only the first instance records its padding; later instances reuse it.
            if (!DefaultValuesSet)
            {
                DefaultValuesSet = true;
                PaddingLeft = Control.PaddingLeft;
                PaddingRight = Control.PaddingRight;
                PaddingTop = Control.PaddingTop;
                PaddingBottom = Control.PaddingBottom;
            }
        }

        public string Text
        {
            get { return Button.Text; }
            set { Button.Text = value; }
        }

        /// <summary>
        /// The Android getter returns pixels while the setter takes sp units, so a value read here
        /// and written back can change the size.
        /// </summary>
        public float TextSize
        {
            get { return Button.TextSize; }
            set { Button.TextSize = value; }
        }

        public override void Clear()
        {
            base.Clear();

            Text = "";
            TextSize = DashoMainSettings.SettingsLabelFontSize;
            SetPadding(PaddingLeft, PaddingTop, PaddingRight, PaddingBottom);
        }
    }
}
