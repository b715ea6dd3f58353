/*
 * Builds a new dialog on each Show: a preview strip in the colour at opening, the palette in rows
 * of four, a hex field, and Default, Cancel and OK buttons. Every choice goes through Pick, which
 * stores SelectedColor, closes the dialog and raises ColorSelected, while Cancel only closes it.
 * SelectedColor starts as initialColor and is what the preview and the hex field show, so a later
 * Show opens on the last pick.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Dasho.Common
{
    /// <summary>
    /// Lets the user pick a colour: tapping a colour of the palette picks it at once; a hex value
    /// (#RRGGBB or #AARRGGBB) is picked with OK; Default picks the default colour. ColorSelected
    /// gets the colour as an ARGB int.
    /// </summary>
    public class ColorPickerDialog
    {
        public event Action<int> ColorSelected;

        public int SelectedColor { get; set; }

        private Context context;
        private int defaultColor;

        private static readonly (string name, Color color)[] palette =
        {
            ("Black", Color.Black), ("White", Color.White), ("Gray", Color.Gray), ("Dark gray", Color.DarkGray),
            ("Red", Color.Red), ("Dark red", Color.DarkRed), ("Orange", Color.Argb(255, 255, 165, 0)), ("Yellow", Color.Yellow),
            ("Green", Color.Green), ("Dark green", Color.DarkGreen), ("Cyan", Color.Argb(255, 0, 255, 255)), ("Blue", Color.Blue),
            ("Dark blue", Color.DarkBlue), ("Purple", Color.Argb(255, 128, 0, 128)), ("Magenta", Color.Argb(255, 255, 0, 255)), ("Transparent", Color.Transparent),
        };

        public ColorPickerDialog(Context context, int initialColor, int defaultColor)
        {
            this.context = context;
            this.defaultColor = defaultColor;
            SelectedColor = initialColor;
        }

        public void Show()
        {
            Dialog dialog = new Dialog(context);
            LinearLayout layout = new LinearLayout(context) { Orientation = Orientation.Vertical };
            layout.SetPadding(20, 20, 20, 20);

            View preview = new View(context) { LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 60) };
            preview.SetBackgroundColor(new Color(SelectedColor));
            layout.AddView(preview);

            LinearLayout row = null;
            // A row starts at indices 0, 4, 8 and 12, so the 16 entries make four rows of four,
            // and index 0 opens the first row before row is used.
            for (int i = 0; i < palette.Length; i++)
            {
                if (i % 4 == 0)
                {
                    row = new LinearLayout(context) { Orientation = Orientation.Horizontal };
                    layout.AddView(row);
                }
                // A fresh local on each pass, so each button's lambda picks its own colour.
                int color = palette[i].color.ToArgb();
                row.AddView(CreateButton(palette[i].name, color, () => Pick(dialog, color)));
            }

            // The uint cast prints the ARGB int as eight hex digits even when it is negative, e.g.
            // opaque red, -65536, shows as #FFFF0000.
            EditText hex = new EditText(context) { Hint = "#AARRGGBB", Text = "#" + ((uint)SelectedColor).ToString("X8") };
            layout.AddView(hex);

            LinearLayout buttons = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            buttons.AddView(CreateButton("Default", defaultColor, () => Pick(dialog, defaultColor)));
            buttons.AddView(CreateButton("Cancel", null, dialog.Dismiss));
            buttons.AddView(CreateButton("OK", null, () =>
            {
                int? color = ParseHex(hex.Text);
                if (color.HasValue)
                {
                    Pick(dialog, color.Value);
                }
                else
                {
                    // Text that does not parse leaves the dialog open and puts the current colour
                    // back into the field.
                    hex.Text = "#" + ((uint)SelectedColor).ToString("X8");
                }
            }));
            layout.AddView(buttons);

            dialog.SetTitle("Select color");
            dialog.SetContentView(layout);
            dialog.Show();
        }

        private Button CreateButton(string text, int? color, Action click)
        {
            Button button = new Button(context)
            {
                Text = text,
                LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent, 1f),
            };
            if (color.HasValue)
            {
                Color c = new Color(color.Value);
                button.SetBackgroundColor(c);
                // The text colour contrasts with the button: the RGB channels are inverted, e.g.
                // red (255,0,0) gets cyan text, while a colour under half alpha, such as
                // Transparent, gets black.
                button.SetTextColor(c.A < 128 ? Color.Black : Color.Argb(255, 255 - c.R, 255 - c.G, 255 - c.B));
            }
            button.Click += (s, e) => click();
            return button;
        }

        private void Pick(Dialog dialog, int color)
        {
            // SelectedColor is set before the event fires, so handlers that read it see the new
            // colour.
            SelectedColor = color;
            dialog.Dismiss();
            ColorSelected?.Invoke(color);
        }

        private static int? ParseHex(string text)
        {
            string hex = (text ?? "").Trim().TrimStart('#');
            // Accepts six or eight hex digits after trimming spaces and any leading '#'
            // characters; anything else gives null.
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out uint value))
            {
                return null;
            }
            // Six digits get full alpha added, e.g. "00FF00" becomes 0xFF00FF00, which as an int
            // is -16711936.
            return (int)(hex.Length == 6 ? value | 0xFF000000 : value);
        }
    }
}
