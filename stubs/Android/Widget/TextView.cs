// Stand-in of Android.Widget.TextView, EditText, Button, CompoundButton, CheckBox, RadioButton and
// ImageView (Mono.Android): their state and events, a measure from the text (word-wrapped) or the
// image, and drawing of the text, the check box and the image.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public partial class TextView : View
    {
        string text = "";
        float textSizePx = 14 * DeviceHost.Density;
        Color textColor = Color.White;
        int maxLines = int.MaxValue;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>Setting the text notifies the text watchers (TextChanged, AfterTextChanged), as the platform does.</summary>
        public virtual string Text
        {
            get => text;
            set
            {
                int before = text.Length;
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before, text.Length));
                // Watchers get a new copy of the text, so a change made to that copy leaves the
                // view's text as it was; on Android an EditText hands over its own Editable, and
                // changes to it show in the view.
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(text)));
            }
        }

        /// <summary>
        /// The buffer type is ignored here, while Android uses it to choose whether the text is
        /// kept as plain, spannable or editable.
        /// </summary>
        public void SetText(string text, BufferType type) => Text = text;

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public Typeface Typeface { get; private set; }
        public InputTypes InputType { get; set; }
        public ImeAction ImeOptions { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

        /// <summary>In pixels; set in scaled pixels (sp), as the platform's TextSize.</summary>
        public float TextSize
        {
            get => textSizePx;
            set => SetTextSize(ComplexUnitType.Sp, value);
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            // Every unit but Px is only multiplied by the density. So pt, in and mm come out as dp
            // would, and sp ignores the user's font scale. Android converts each unit by its own
            // factor, and sp by the scaled density.
            textSizePx = unit == ComplexUnitType.Px ? size : size * DeviceHost.Density;
        }

        public void SetTextColor(Color color) => textColor = color;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetMaxLines(int maxLines) => this.maxLines = Math.Max(1, maxLines);

        // Font padding, selection and the text shadow change nothing that the device shows.
        public void SetIncludeFontPadding(bool includePad) { }
        public void SetTextIsSelectable(bool selectable) { }
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }

        #region Measure and draw
        /// <summary>Room taken left of the text (a check box).</summary>
        internal virtual int LeadingWidth => 0;
        float LineHeight => textSizePx * 1.2f;
        string Shown => text.Length > 0 ? text : Hint ?? "";

        internal Paint TextPaint()
        {
            var p = new Paint { AntiAlias = true, TextSize = textSizePx, Color = text.Length > 0 ? textColor : Color.Gray };
            p.SetTypeface(Typeface);
            return p;
        }

        List<string> Lines(float width)
        {
            var lines = new List<string>();
            var paint = TextPaint();
            foreach (var paragraph in Shown.Split('\n'))
            {
                var line = new StringBuilder();
                foreach (var word in paragraph.Split(' '))
                {
                    string tryLine = line.Length == 0 ? word : line + " " + word;
                    // A single word wider than the width stays whole on its own line and overflows
                    // it, while Android's layout breaks such a word across lines.
                    if (width > 0 && line.Length > 0 && paint.MeasureText(tryLine) > width)
                    {
                        lines.Add(line.ToString());
                        line.Clear().Append(word);
                    }
                    else line.Clear().Append(tryLine);
                }
                lines.Add(line.ToString());
            }
            if (lines.Count > maxLines) lines.RemoveRange(maxLines, lines.Count - maxLines);
            return lines;
        }

        internal override int ContentWidth()
        {
            var paint = TextPaint();
            float w = 0;
            foreach (var line in Lines(0)) w = Math.Max(w, paint.MeasureText(line));
            return (int)Math.Ceiling(w) + LeadingWidth;
        }

        internal override int ContentHeight(int widthMeasureSpec)
        {
            float width = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? 0
                : MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight - LeadingWidth;
            return (int)Math.Ceiling(Lines(Math.Max(1, width)).Count * LineHeight);
        }

        protected override void OnDraw(Canvas canvas)
        {
            int left = PaddingLeft + LeadingWidth, right = Width - PaddingRight;
            var lines = Lines(right - left);
            var paint = TextPaint();
            int blockHeight = (int)(lines.Count * LineHeight);
            float y = ViewGroup.Place(Gravity, false, PaddingTop, Height - PaddingBottom, blockHeight);
            foreach (var line in lines)
            {
                float x = ViewGroup.Place(Gravity, true, left, right, (int)paint.MeasureText(line));
                canvas.DrawText(line, x, y + textSizePx * 0.95f, paint);
                y += LineHeight;
            }
        }

        internal override void DumpDetails(StringBuilder sb)
        {
            if (text.Length > 0) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            else if (!string.IsNullOrEmpty(Hint)) sb.Append(" hint=\"").Append(Hint).Append('"');
        }
        #endregion
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { Init(); }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Init(); }

        void Init()
        {
            Clickable = Focusable = FocusableInTouchMode = true;
            Gravity = GravityFlags.CenterVertical | GravityFlags.Start;
            SetPadding(8, 8, 8, 8);
            TextSize = 18;
        }

        /// <summary>Moves the cursor, which the device does not show.</summary>
        public void SetSelection(int index) { }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            canvas.DrawRect(PaddingLeft, Height - 4, Width - PaddingRight, Height - 2, new Paint { Color = IsFocused ? Color.White : Color.Gray });
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context) { Init(); }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Init(); }

        void Init()
        {
            Clickable = Focusable = true;
            Gravity = GravityFlags.Center;
            SetPadding(24, 12, 24, 12);
        }

        internal override int ContentHeight(int widthMeasureSpec) => Math.Max(base.ContentHeight(widthMeasureSpec), (int)(24 * DeviceHost.Density));

        protected override void OnDraw(Canvas canvas)
        {
            if (Background == null && !(this is CompoundButton))
                canvas.DrawRoundRect(new RectF(2, 2, Width - 2, Height - 2), 6, 6, new Paint { AntiAlias = true, Color = Color.Argb(255, 0x55, 0x55, 0x55) });
            base.OnDraw(canvas);
        }
    }

    public abstract partial class CompoundButton : Button
    {
        bool isChecked, broadcasting;

        protected CompoundButton(Context context) : base(context) { Init(); }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }

        void Init()
        {
            Gravity = GravityFlags.CenterVertical | GravityFlags.Start;
            SetPadding(4, 4, 4, 4);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(CompoundButton buttonView, bool isChecked) { ButtonView = buttonView; IsChecked = isChecked; }
            public CompoundButton ButtonView { get; }
            public bool IsChecked { get; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                // As Android: a change made by a listener is not broadcast again.
                if (broadcasting) return;
                broadcasting = true;
                try { CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, value)); }
                finally { broadcasting = false; }
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        float Box => TextSize * 1.1f;
        internal override int LeadingWidth => (int)(Box + 12);

        protected override void OnDraw(Canvas canvas)
        {
            float top = (Height - Box) / 2, left = PaddingLeft + 2;
            var paint = new Paint { AntiAlias = true, Color = Color.White, StrokeWidth = 2 };
            paint.SetStyle(Paint.Style.Stroke);
            var box = new RectF(left, top, left + Box, top + Box);
            if (this is RadioButton) canvas.DrawOval(box, paint);
            else canvas.DrawRect(box, paint);
            if (Checked)
            {
                paint.SetStyle(Paint.Style.Fill);
                box.Inset(Box / 4, Box / 4);
                if (this is RadioButton) canvas.DrawOval(box, paint);
                else canvas.DrawRect(box, paint);
            }
            base.OnDraw(canvas);
        }

        internal override void DumpDetails(StringBuilder sb)
        {
            sb.Append(Checked ? " [x]" : " [ ]");
            base.DumpDetails(sb);
        }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A radio button is only checked by a click; a RadioGroup unchecks the others.</summary>
        public override void Toggle()
        {
            if (!Checked) Checked = true;
        }

        public override bool Checked
        {
            get => base.Checked;
            set
            {
                base.Checked = value;
                if (value && Parent is RadioGroup group) group.OnChildChecked(this);
            }
        }
    }

    public partial class ImageView : View
    {
        Bitmap bitmap;
        int resource;
        ColorFilter colorFilter;

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public void SetImageResource(int resId) { Clear(); resource = resId; }
        public void SetColorFilter(Color color) => colorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);

        void Clear()
        {
            bitmap = null; resource = 0;
        }

        Bitmap Image
        {
            get
            {
                if (resource != 0 && bitmap == null)
                {
                    try { bitmap = BitmapFactory.DecodeResource(Resources, resource); }
                    catch (Exception) { resource = 0; }
                }
                return bitmap;
            }
        }

        internal override int ContentWidth() => Image?.Width ?? 0;
        internal override int ContentHeight(int widthMeasureSpec) => Image?.Height ?? 0;

        // Scaled to fit inside the padding, keeping its aspect ratio, centred (FitCenter).
        protected override void OnDraw(Canvas canvas)
        {
            int w = ContentWidth(), h = ContentHeight(0);
            int aw = Width - PaddingLeft - PaddingRight, ah = Height - PaddingTop - PaddingBottom;
            if (w <= 0 || h <= 0 || aw <= 0 || ah <= 0) return;
            float scale = Math.Min(aw / (float)w, ah / (float)h);
            int dw = (int)(w * scale), dh = (int)(h * scale);
            int x = PaddingLeft + (aw - dw) / 2, y = PaddingTop + (ah - dh) / 2;
            if (Image is Bitmap bm)
            {
                var paint = new Paint { AntiAlias = true };
                paint.SetColorFilter(colorFilter);
                canvas.DrawBitmap(bm, null, new Rect(x, y, x + dw, y + dh), paint);
            }
        }
    }
}
