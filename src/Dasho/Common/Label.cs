/*
 * A FrameLayout label made of a RoundedImageView background with an auto-resizing TextView stacked
 * above it. Geometry, font and shadow sizes are Length objects whose OnChange handlers push new
 * pixel values into layout params, position, the text view and the background, so setting a Length
 * is how the view updates. InitPercentOf ties those Lengths to a DashoBase item's W and H so
 * percentage values follow the item's size, and Clean undoes those ties. AddLabelProps exposes the
 * same properties by name to a property editor type.
 */
using System;
using System.Text;

using SkiaSharp;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views.Animations;
using Android.Content.PM;
using Android.Views.InputMethods;
using Environment = System.Environment;
using Dasho;
using Dasho.DashoItemTypes;
using Dasho.DashoPropEditors;

namespace Dasho.Common
{
    class Label : FrameLayout
    {
        /// <summary>
        /// The value is stored even before the text view exists so initTextView can apply it; the
        /// default is a single line.
        /// </summary>
        public int MaxLinesCount
        {
            get
            {
                return maxLinesCount;
            }
            set
            {
                maxLinesCount = value;
                if(TextView!=null)
                    TextView.SetMaxLines(maxLinesCount);
            }
        }
        public bool Visible { 
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                // Gone rather than Invisible, so a hidden label also gives up its space in the
                // parent's layout.
                Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
            } 
        }
        public Length W { get; set; }
        public Length H { get; set; }
        public Length X { get; set; }
        public Length Y { get; set; }
        /// <summary>
        /// Maps straight onto the view's Rotation, in degrees around the view's pivot.
        /// </summary>
        public float Angle { get {
                return Rotation;
            } set
            {
                Rotation = value;
            } 
        }
        public Length MaxFontSize { get; set; }
        public Length TextShadowDx { get; set; }
        public Length TextShadowDy { get; set; }
        public Length TextShadowRadius { get; set; }
        public Length BorderWidth { get; set; }
        public Length RoundHorizontal { get; set; }
        public Length RoundVertical { get; set; }
        public Color TextColor
        {
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
                if(TextView!=null)
                    TextView.SetTextColor(textColor);
            }
        }
        public Color TextShadowColor
        {
            get
            {
                return textShadowColor;
            }
            set
            {
                textShadowColor = value;
                // Android has no separate shadow color setter, so the whole shadow layer is
                // reapplied with the current radius and offsets, converted to pixels through the
                // Length float conversion.
                if(TextView!=null)
                TextView.SetShadowLayer((float)TextShadowRadius, (float)TextShadowDx, (float)TextShadowDy, textShadowColor);
            }
        }

        private bool visible=true;
        int maxLinesCount = 1;
        Color textColor = Color.White;
        Color textShadowColor = Color.White;
        /// <summary>
        /// Created in initTextView; setters and Length handlers check it for null because some of
        /// them run during initialize before it exists.
        /// </summary>
        public AutoResizeTextView TextView { get; set; }
        public RoundedImageView Background { get; set; }
        /// <summary>
        /// All three standard Android view constructors share the same initialize sequence.
        /// </summary>
        public Label(Context Context):base(Context) {
            initialize();
        }

        public Label(Context Context, IAttributeSet attrs):base(Context, attrs)
        {
            initialize();
        }
        public Label(Context Context, IAttributeSet attrs, int defStyle) : base(Context, attrs, defStyle)
        {
            initialize();
        }
        /// <summary>
        /// Each string is parsed by Length.Set, e.g. '120p', '16d' or '50%w'. A suffix such as '%w'
        /// is only recognised once InitPercentOf has registered the 'w' key; before that '50%w'
        /// fails to parse and the call leaves that Length unchanged.
        /// </summary>
        public void SetSizePosition(string width, string height, string x, string y)
        {
            W.Set(width);
            H.Set(height);
            X.Set(x);
            Y.Set(y);
        }
        /// <summary>
        /// Registers the item's W and H as percentage references for each Length property here.
        /// Horizontal values add width first and vertical ones height first, so a plain '%' with no
        /// symbol falls back to the matching axis through Length's FirstOrDefault lookups. Once
        /// tied, a change to the item's size recomputes each percentage Length and fires its
        /// OnChange.
        /// </summary>
        public void InitPercentOf(DashoBase dashoItem)
        {
            W.AddPercentOfWH(dashoItem.W, dashoItem.H);
            H.AddPercentOfHW(dashoItem.H, dashoItem.W);
            X.AddPercentOfWH(dashoItem.W, dashoItem.H);
            Y.AddPercentOfHW(dashoItem.H, dashoItem.W);

            MaxFontSize.AddPercentOfWH(dashoItem.W, dashoItem.H);
            TextShadowDx.AddPercentOfWH(dashoItem.W, dashoItem.H);
            TextShadowDy.AddPercentOfHW(dashoItem.H, dashoItem.W);
            TextShadowRadius.AddPercentOfWH(dashoItem.W, dashoItem.H);
            BorderWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);
            RoundHorizontal.AddPercentOfWH(dashoItem.W, dashoItem.H);
            RoundVertical.AddPercentOfHW(dashoItem.H, dashoItem.W);
        }
        /// <summary>
        /// Unbinds each Length and removes it from the Percents lists of its references, so the
        /// item's W and H stop driving this label.
        /// </summary>
        public void Clean()
        {
            W?.Clean();
            H?.Clean();
            X?.Clean();
            Y?.Clean();

            MaxFontSize?.Clean();
            TextShadowDx?.Clean();
            TextShadowDy?.Clean();
            TextShadowRadius?.Clean();
            BorderWidth?.Clean();
            RoundHorizontal?.Clean();
            RoundVertical?.Clean();
        }

        /// <summary>
        /// Order matters: the background is added before the text view so it sits beneath the text
        /// in the FrameLayout, and the text Lengths exist before initTextView reads them.
        /// </summary>
        void initialize()
        {
            initSizePositionProps();
            initBorderAndRounding();
            initTextProps();
            initTextView();
        }
        void initSizePositionProps()
        {
            W = new Length(Context, "0p");
            W.OnChange+=delegate(Length n) {
                // Before the label has layout params the new width is dropped, not deferred; it
                // only takes effect on a later change.
                if (LayoutParameters == null)
                    return;  
                LayoutParameters.Width = (int) n.Get(Length.PIXEL_UNIT);
                // Reassigning the same params object makes Android request a new layout; mutating
                // Width alone would not be picked up.
                LayoutParameters = LayoutParameters;
            };

            H = new Length(Context, "0p");
            H.OnChange += delegate (Length n) {  
                if (LayoutParameters == null)
                    return;
                LayoutParameters.Height =  (int)n.Get(Length.PIXEL_UNIT);
                LayoutParameters = LayoutParameters;
            };

            X = new Length(Context, "0p");
            X.OnChange += delegate (Length n) {
                // SetX places the view at that horizontal pixel position in the parent by
                // adjusting its translation, outside the layout pass.
                SetX((float)n.Get(Length.PIXEL_UNIT));
            };

            Y= new Length(Context, "0p");
            Y.OnChange += delegate (Length n) {
                SetY((float)n.Get(Length.PIXEL_UNIT));
            };
        }

        void initTextProps()
        {
            MaxFontSize = new Length(Context, "0p");
            // Reapplies the font size on each change; TextView.SetTextSize(float) interprets the
            // number in scaled pixels.
            MaxFontSize.OnChange += delegate (Length n) {
                if (TextView != null)
                    TextView.SetTextSize((float)n);
            };
            // The number keeps the 'p' unit from the initial value, so this is 400 pixels; the
            // handler above skips because the text view isn't created yet, and initTextView
            // applies it.
            MaxFontSize.Set(400);

            TextShadowRadius = new Length(Context, "0p");
            TextShadowDx = new Length(Context, "0p");
            TextShadowDy = new Length(Context, "0p");

            // Each shadow handler reapplies the full shadow layer, taking the changed value from
            // the argument and the other two from their properties.
            TextShadowRadius.OnChange += delegate (Length n) {
                if (TextView != null)
                    TextView.SetShadowLayer((float)n, (float)TextShadowDx, (float)TextShadowDy, TextShadowColor);
            };
            TextShadowDx.OnChange += delegate (Length n) {
                if (TextView != null)
                    TextView.SetShadowLayer((float)TextShadowRadius, (float)n, (float)TextShadowDy, TextShadowColor);
            };
            TextShadowDy.OnChange += delegate (Length n) {
                if (TextView != null)
                    TextView.SetShadowLayer((float)TextShadowRadius, (float)TextShadowDx, (float)n, TextShadowColor);
            };
        }
        void initTextView()
        {
            TextView = new AutoResizeTextView(Context);
            TextView.SetTextColor(textColor);
            TextView.SetTextSize((float)MaxFontSize);
            TextView.Gravity = GravityFlags.Center;
            TextView.SetShadowLayer((float)TextShadowRadius, (float)TextShadowDx, (float)TextShadowDy, TextShadowColor);
            TextView.SetMaxLines(MaxLinesCount);

            // Matching the parent with centred gravity makes the text fill the label and centre
            // inside it, above the background.
            var lp = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            lp.Gravity = GravityFlags.Center;
            TextView.LayoutParameters = lp;

            AddView(TextView);
        }
      
        void initBorderAndRounding()
        {
            Background = new RoundedImageView(Context);
            // Only the background's inner ImageView joins the layout; border and rounding are set
            // on the RoundedImageView object.
            AddView(Background.ImageView);

            BorderWidth = new Length(Context, "0p");
            BorderWidth.OnChange += delegate (Length length) {
                // The int conversion truncates the pixel value, e.g. 2.8 px becomes a 2 px border.
                Background.BorderWidth = (int)length;
            };

            RoundHorizontal = new Length(Context, "0p");
            RoundHorizontal.OnChange += delegate (Length length) {
                Background.RoundHorizontal = (int)length;
            };

            RoundVertical = new Length(Context, "0p");
            RoundVertical.OnChange += delegate (Length length) {
                Background.RoundVertical = (int)length;
            };
        }

        /// <summary>
        /// Registers each label property with the editor type under groupName, all flagged
        /// Advanced. Properties are referenced by name strings, so renaming any of them must keep
        /// the strings in step; background color, image URL and border color target the Background
        /// object rather than the label.
        /// </summary>
        public void AddLabelProps(string groupName, int index, DashoTypeBase type)
        {
            var label = this;
            type.AddProp(groupName, new DashoProp(typeof(BoolEditor), Context, label, "Visible", Context.Resources.GetString(Resource.String.VISIBILITY)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "W", Context.Resources.GetString(Resource.String.WIDTH)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "H", Context.Resources.GetString(Resource.String.HEIGHT)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "X", Context.Resources.GetString(Resource.String.X)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "Y", Context.Resources.GetString(Resource.String.Y)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(NumberEditor), Context, label, "Angle", Context.Resources.GetString(Resource.String.ANGLE)) { Advanced = true });

            type.AddProp(groupName, new DashoProp(typeof(ColorEditor), Context, label.Background, "BackgroundColor", Context.Resources.GetString(Resource.String.BACKGROUND_COLOR)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(ImageSelectorEditor), Context, label.Background, "Url", Context.Resources.GetString(Resource.String.BACKGROUND)) { Advanced = true });

            type.AddProp(groupName, new DashoProp(typeof(ColorEditor), Context, label.Background, "BorderColor", Context.Resources.GetString(Resource.String.BORDER)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "BorderWidth", Context.Resources.GetString(Resource.String.BORDER_THING)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "RoundHorizontal", Context.Resources.GetString(Resource.String.ROUND_HORIZONTAL_RADIUS)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "RoundVertical", Context.Resources.GetString(Resource.String.ROUND_VERTICAL_RADIUS)) { Advanced = true });

            // The two text colors pass white as an extra argument, matching the field defaults.
            type.AddProp(groupName, new DashoProp(typeof(ColorEditor), Context, label, "TextColor", Context.Resources.GetString(Resource.String.TEXT_COLOR), Color.White) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(ColorEditor), Context, label, "TextShadowColor", Context.Resources.GetString(Resource.String.TEXT_SHADOW_COLOR), Color.White) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "MaxFontSize", Context.Resources.GetString(Resource.String.MAX_FONT_SIZE)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "TextShadowDx", Context.Resources.GetString(Resource.String.TEXT_SHADOW_DX)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "TextShadowDy", Context.Resources.GetString(Resource.String.TEXT_SHADOW_DY)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(LengthEditor), Context, label, "TextShadowRadius", Context.Resources.GetString(Resource.String.TEXT_SHADOW_RADIUS)) { Advanced = true });
            type.AddProp(groupName, new DashoProp(typeof(NumberEditor), Context, label, "MaxLinesCount", Context.Resources.GetString(Resource.String.MAX_LINES_COUNT)) { Advanced = true });
        }
    }
}
