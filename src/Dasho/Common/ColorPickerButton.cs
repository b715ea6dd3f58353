/*
 * A clickable color swatch: a frame holding a rounded image that shows the chosen color, with a
 * text label on top. A click opens a color picker dialog seeded with the current color. The
 * dialog's ColorSelected event feeds back into SetColor, which repaints the swatch and rewrites
 * the label.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Dasho.UIControlsWrappers;

namespace Dasho.Common
{
    public class ColorPickerButton : DashoUIControl
    {
        public FrameLayout FrameLayout { set; get; }
        string text = "Select Color";

        public string Text
        {
            set
            {
                text = value;
                if (textView != null)
                    textView.Text = value;
            }
            get
            {
                return text;
            }
        }

        ColorPickerDialog colorP;

        TextView textView;
        RoundedImageView backgroundColor;

        /// <summary>
        /// Reading returns the swatch's background color; writing goes through SetColor, so the
        /// border and label update too.
        /// </summary>
        public Color SelectedColor { get => backgroundColor.BackgroundColor; set => SetColor((int)value); }

        int padding = 10;
        public int Padding
        {
            set
            {
                padding = value;
                // Padding is stored in dp and converted to pixels only when applied to the label.
                var p = convertDpToPixel(padding);
                textView.SetPadding(p, p, p, p);
            }
            get
            {
                return padding;
            }
        }

        public ColorPickerButton(Context context) : base()
        {
            FrameLayout = new FrameLayout(context);

            Control = FrameLayout;

            backgroundColor = new RoundedImageView(context);
            FrameLayout.AddView(backgroundColor.ImageView);

            textView = new TextView(context);
            textView.Text = Text;

            colorP = new ColorPickerDialog(context, (int)Color.Black, (int)Color.White);
            colorP.ColorSelected += SetColor;

            Control.Click += ColorPickerButton_Click;

            textView.Gravity = GravityFlags.Center;
            var p = convertDpToPixel(Padding);
            textView.SetPadding(p, p, p, p);

            FrameLayout.AddView(textView);
        }

        private void ColorPickerButton_Click(object sender, EventArgs e)
        {
            // Seeds the dialog with the current color so it opens at the present choice.
            colorP.SelectedColor = (int)backgroundColor.BackgroundColor;
            colorP.Show();
        }

        public void SetColor(int selectedColor)
        {
            Color c = new Color(selectedColor);
            backgroundColor.BackgroundColor = c;
            // The border and label use the RGB inverse of the chosen color so they contrast with
            // it; for example R=200, G=50, B=0 gives 55, 205, 255.
            backgroundColor.BorderColor = Color.Argb(255, 255 - c.R, 255 - c.G, 255 - c.B);
            backgroundColor.Invalidate();

            textView.SetTextColor(Color.Argb(255, 255 - c.R, 255 - c.G, 255 - c.B));
            // Shows the hex form with its first two digits removed, so 0xFFFF0000 becomes
            // "ffff0000" and then "ff0000"; a value of 0 shows as Transparent. The base text field
            // is left without the suffix, so repeated calls do not stack suffixes.
            textView.Text = text + "(#" + (selectedColor == 0 ? "Transparent" : Java.Lang.Integer.ToHexString(selectedColor).Substring(2)) + ")";
        }
    }
}
