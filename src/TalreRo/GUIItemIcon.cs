/*
 * Draws a dashboard item that shows an icon in one of two tint colors, depending on whether a live
 * value meets a threshold condition, and builds an editor for its settings. SetStaticDrawing (or
 * saving the editor) computes the item rectangle and corner radius. The first Draw then resolves
 * the icons by name, builds the tint paints and scales the icon; it retries once icons finish
 * loading if a fallback icon was used. Each Draw tests rtDataHandler[ItemIndex].Value against
 * threshold, paints the optional background and border, and centers the scaled icon with the
 * matching paint. ShowEditor creates fresh controls filled from the current fields, and
 * SaveEditorValuesToObject reads them back, so it must follow ShowEditor.
 */
namespace TalreRo
{
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.OS;
    using global::Android.Text;
    using global::Android.Views;
    using global::Android.Widget;
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Internals;
    using IndexExtension = global::Xamarin.Forms.Internals.EnumerableExtensions;
    using TalreRo.Components;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Color = global::Android.Graphics.Color;
    using Point = global::Android.Graphics.Point;
    using CheckBox = global::Android.Widget.CheckBox;
    using static Android.Icu.Text.ListFormatter;
    using static GlobalVars;
    using Dasho.Common;
    using global::Android.Views.InputMethods;
    using Math = System.Math;

    [global::Android.Runtime.Preserve(AllMembers = true)]
    public class GUIItemIcon : GUIItemBase
    {
        #region Classvariables


        private float BorderRadius;
        /// <summary>
        /// A new list is built on each access, and its order is the order of ConditionSpinner
        /// positions, so SaveEditorValuesToObject maps a selected position straight back to an
        /// operator string.
        /// </summary>
        public List<string> Conditions { get
            {
                return new List<string>() { "=", "!=", ">", "<", ">=", "<=" };
            }  }
        /// <summary>
        /// ActivePaint uses this tint when CheckCondtion is true, and PassiveColor is used
        /// otherwise; a change takes effect only after Init or SaveEditorValuesToObject rebuilds
        /// the color filters.
        /// </summary>
        public Color ActiveColor = Color.Green;
        public Color PassiveColor = Color.Gray;
        
        /// <summary>
        /// Set when a named icon gave no bitmap and the first loaded icon was used instead; Draw
        /// calls Init again once IconLoader reports that icons are loaded, which clears it if the
        /// names now resolve.
        /// </summary>
        private bool LoadAgain = false;
        public Bitmap PassiveIcon { get; set; }
        public Bitmap ActiveIcon { get; set; }
        public string PassiveIconName { get; set; }
        public string ActiveIconName { get; set; }
        public Paint ActivePaint { get; set; }
        public Paint PassivePaint { get; set; }
        /// <summary>
        /// CheckCondtion compares the live value against this; it keeps its old value when the
        /// editor text does not parse as a double.
        /// </summary>
        public double threshold { get; set; }
        public bool HideBorder {  get; set; }
        public bool HideBackground { get; set; }

        public string Condition { get; set; }

        #region Private properties

        private Paint FillPaint = new Paint();
        private Paint BorderPaint = new Paint();

        /// <summary>
        /// Makes the first Draw call Init, which needs rect to have been set by InitRect
        /// beforehand.
        /// </summary>
        private bool firstDraw = true;

        /// <summary>
        /// The background and the border reuse this one path; it is rewound before each shape so
        /// earlier shapes are not drawn again.
        /// </summary>
        private Path path = new Path();
        public RectF rect { get; private set; }

        /// <summary>
        /// Square scaled copy of PassiveIcon made by InitBitmaps; it is the only bitmap Draw
        /// paints, in either state.
        /// </summary>
        private Bitmap resizedBitmap;

        private TalreRo.Components.Input thresholdValue;
        private CheckBox hideBackgroundCheckbox;
        private CheckBox hideBorderCheckbox;
        private Spinner IconSpinner;
        private Spinner ConditionSpinner;
        private ColorPickerButton passiveColorBtn;
        private ColorPickerButton activeColorBtn;
        #endregion
        #endregion

        #region Constructors and Initializers

        public GUIItemIcon()
            : base()
        {
            ActivePaint = new Paint();
            PassivePaint = new Paint();

            FillPaint.AntiAlias = true;
            FillPaint.Color = DashColorSettings.DashItemBackgroundColor;
            BorderPaint.AntiAlias = true;
            BorderPaint.Color = DashColorSettings.DashBorderColor;
            BorderPaint.StrokeWidth = 2f;
            BorderPaint.SetStyle(Paint.Style.Stroke);
        }
        

        /// <summary>
        /// Sizes the icon to the side of a square inscribed in a circle as wide as the item, minus
        /// 2 pixels: a width of 200 gives 200 / √2 = 141.42, truncated to 141, so a 139 × 139
        /// bitmap. Needs rect and PassiveIcon to be set.
        /// </summary>
        private void InitBitmaps()
        {
            var data = new RectF(rect);
            data.Inset(2.5f, 2.5f);

            float newWidth = (2f * (rect.Width() / 2f)) / (float)System.Math.Sqrt(2);
            // Calculate the scaling factor to fit the icon within the RectF
            float scalingFactor = Math.Max(rect.Width() / (float)PassiveIcon.Width, rect.Height() / (float)PassiveIcon.Height);

            // Calculate the size of the resized icon
            int iconWidth = PassiveIcon.Width;
            int iconHeight = PassiveIcon.Height;


            // The width-based size is used for both dimensions, so the result is square whatever
            // the icon's aspect ratio or the item's height.
            resizedBitmap = Bitmap.CreateScaledBitmap(
                PassiveIcon,
                (int)newWidth - 2,
                (int)newWidth - 2,
                true
            );
        }
        /// <summary>
        /// Looks up both icons by name and uses the first loaded icon when a lookup yields no
        /// bitmap. It then rebuilds both tint filters and rescales the bitmap.
        /// </summary>
        private void Init()
        {
            LoadAgain = false;
            if (!string.IsNullOrEmpty(PassiveIconName))
                this.PassiveIcon = IconLoader.Icons.FirstOrDefault(x => x.Item1 == PassiveIconName).Item2;

            if (this.PassiveIcon == null)
            {
                this.PassiveIcon = IconLoader.Icons.FirstOrDefault().Item2;
                LoadAgain = true;
            }
                

            if (!string.IsNullOrEmpty(ActiveIconName))
                this.ActiveIcon = IconLoader.Icons.FirstOrDefault(x => x.Item1 == ActiveIconName).Item2;

            if (this.ActiveIcon == null)
            {
                this.ActiveIcon = IconLoader.Icons.FirstOrDefault().Item2;
                LoadAgain = true;
            }
            // SrcIn keeps the icon's alpha and replaces its colors, so the icon shape is drawn in
            // the solid tint color.
            ActivePaint.SetColorFilter(new PorterDuffColorFilter(ActiveColor, PorterDuff.Mode.SrcIn));
            PassivePaint.SetColorFilter(new PorterDuffColorFilter(PassiveColor, PorterDuff.Mode.SrcIn));

            firstDraw = false;

            InitBitmaps();
        }

        /// <summary>
        /// Returns false for an empty or unrecognized condition; otherwise it compares the current
        /// value to threshold. For example, "&gt;=" with threshold 50 and value 50 gives true. "="
        /// and "!=" use exact double equality.
        /// </summary>
        private bool CheckCondtion()
        {
            if (string.IsNullOrEmpty(Condition))
                return false;

            switch (Condition)
            {
                case "=":
                    return this.rtDataHandler[ItemIndex].Value == this.threshold;
                case "!=":
                    return !(this.rtDataHandler[ItemIndex].Value == this.threshold);
                case "<":
                    return this.rtDataHandler[ItemIndex].Value < this.threshold;
                case ">":
                    return this.rtDataHandler[ItemIndex].Value > this.threshold;
                case ">=":
                    return this.rtDataHandler[ItemIndex].Value >= this.threshold;
                case "<=":
                    return this.rtDataHandler[ItemIndex].Value <= this.threshold;
                default:
                    return false;
            }
                
             
        }


        #region DrawFunctions
        public override void Draw(Canvas canvas)
        {
            // Init runs on the first draw, and again on later draws while a fallback icon is in
            // use once icons have loaded.
            if(firstDraw)
                Init();

            if (LoadAgain && IconLoader.IconsLoaded)
                Init();

            bool active = CheckCondtion();

            #region Draw Border And Background
            // Background
            var data = new RectF(rect);
            data.Inset(2.5f, 2.5f);
            // The background and the border are both drawn on the full rect as a rounded rectangle
            // with BorderRadius corners.
            if (!HideBackground)
            {
                path.Rewind();
                path.AddRoundRect(rect, BorderRadius, BorderRadius, Path.Direction.Ccw);
                path.Close();
                canvas.DrawPath(path, FillPaint);
            }

            // Border
            if (DrawBorder)
            {
                // The border is drawn only when the inherited DrawBorder flag is set and
                // HideBorder is false.
                if (!HideBorder)
                {
                    path.Rewind();
                    path.AddRoundRect(rect, BorderRadius, BorderRadius, Path.Direction.Ccw);
                    path.Close();
                    canvas.DrawPath(path, BorderPaint);
                }
            }
            #endregion Draw
            // Centers the bitmap in rect, with the bitmap halves computed by integer division:
            // Left 10, width 200 and a 139-pixel bitmap give 10 + 100 - 69 = 41.
            float x = rect.Left + rect.Width() / 2 - (resizedBitmap.Width / 2);
            float y = rect.Top + rect.Height() / 2 - (resizedBitmap.Height / 2);
            // The paint chosen by the condition supplies the tint; the bitmap itself is the same
            // in both states.
            canvas.DrawBitmap(resizedBitmap, x, y, active ? ActivePaint : PassivePaint);

            // Runs after the icon, so anything the base class draws lies on top of it.
            base.Draw(canvas);
        }
        #endregion Draw

        #region Editor


        public void ShowEditor(LinearLayout layout, MainView mainView)
        {
            // The controls must exist before they are placed in the grids below.
            Initiateinputs(mainView);

            var content = new LinearLayout(mainView.act)
            {
                Focusable = true,
                FocusableInTouchMode = true,
            };

            // The content width is the main layout width divided by 1.5, or by 1.1 in portrait:
            // 1200 pixels gives 800, or 1090 in portrait.
            int width = (int)(mainView.act.MainLayout.Width / 1.5f);
            if (Activity1.act.Orientation == Android.Content.Res.Orientation.Portrait)
                width = (int)(mainView.act.MainLayout.Width / 1.1f);
                content.LayoutParameters = new LinearLayout.LayoutParams(width, ViewGroup.LayoutParams.WrapContent);

            // Settings
            var grid = GUIGridController.CreateAndAddGrid(content, mainView, 5, 2);
            // A divider separates the settings grid from the appearance grid.
            content.AddView(GUIGridController.CreateVericalLine(mainView));
            var colorGrid = GUIGridController.CreateAndAddGrid(content, mainView, 5, 2);
            // Row 1 holds the title, and rows 2 to 4 put a label in column 1 and its control in
            // column 2.
            GUIGridController.AddToGrid(grid, GetTitleText(GlobalVars.Texts.SettingTitle), 1, 1);
            GUIGridController.AddToGrid(grid, new TextView(mainView.act) { Text = GlobalVars.Texts.ChooseSymbolText }, 2, 1);
            GUIGridController.AddToGrid(grid, this.IconSpinner, 2, 2, 1, 1);
            GUIGridController.AddToGrid(grid, new TextView(mainView.act) { Text = GlobalVars.Texts.ChooseConditionText }, 3, 1);
            GUIGridController.AddToGrid(grid, this.ConditionSpinner, 3, 2, 1,1);
            GUIGridController.AddToGrid(grid, new TextView(mainView.act) { Text = GlobalVars.Texts.ChooseThresholdText }, 4, 1);
            GUIGridController.AddToGrid(grid, this.thresholdValue.Layout, 4, 2, 1, 1);
            // Appearance

            GUIGridController.AddToGrid(colorGrid, GetTitleText(GlobalVars.Texts.ApperanceTitle), 1, 1);
            // The appearance grid uses the same label and control layout in rows 2 to 5.
            GUIGridController.AddToGrid(colorGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ChoosePassiveColorText }, 2, 1);
            GUIGridController.AddToGrid(colorGrid, this.passiveColorBtn.FrameLayout, 2, 2, 1,1);
            GUIGridController.AddToGrid(colorGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.ChooseActiveColorText }, 3, 1);
            GUIGridController.AddToGrid(colorGrid, this.activeColorBtn.FrameLayout, 3, 2, 1,1);
            GUIGridController.AddToGrid(colorGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.HidebackgroundText }, 4, 1);
            GUIGridController.AddToGrid(colorGrid, this.hideBackgroundCheckbox, 4, 2, 1,1);
            GUIGridController.AddToGrid(colorGrid, new TextView(mainView.act) { Text = GlobalVars.Texts.HideBorderText }, 5, 1);
            GUIGridController.AddToGrid(colorGrid, this.hideBorderCheckbox, 5, 2, 1, 1);

            layout.AddView(content);
        }



        /// <summary>
        /// Creates new controls on every call, replacing earlier ones, and fills them from the
        /// current fields, so the editor opens with the item's saved settings.
        /// </summary>
        private void Initiateinputs(MainView mainView)
        {

            thresholdValue = new TalreRo.Components.Input(mainView, true, 1, "");
            hideBackgroundCheckbox = new CheckBox(mainView.act);
            hideBorderCheckbox = new CheckBox(mainView.act);
            IconSpinner = new Spinner(mainView.act);
            passiveColorBtn = new ColorPickerButton(mainView.act);
            activeColorBtn = new ColorPickerButton(mainView.act);
            
            ConditionSpinner = new Spinner(mainView.act);

            SpinnerAdapter<string> iconAdapter = new SpinnerAdapter<string>(mainView.act, global::Android.Resource.Layout.SimpleSpinnerItem, IconLoader.Icons.Select(x => x.Item1).ToArray(), 14);
            IconSpinner.Adapter = iconAdapter;
            IconSpinner.SetBackgroundResource(Resource.Drawable.spinner_background);

#pragma warning disable CA1416 // Validate platform compatibility
            this.IconSpinner.Prompt = GlobalVars.Texts.ChooseSymbolTitle;
#pragma warning restore CA1416 // Validate platform compatibility

            SpinnerAdapter<string> conditionAdapter = new SpinnerAdapter<string>(mainView.act, global::Android.Resource.Layout.SimpleSpinnerItem, Conditions.ToArray(), 14);
            ConditionSpinner.Adapter = conditionAdapter;
            ConditionSpinner.SetBackgroundResource(Resource.Drawable.spinner_background);

#pragma warning disable CA1416 // Validate platform compatibility
            this.ConditionSpinner.Prompt = GlobalVars.Texts.ChooseConditionTitle;
#pragma warning restore CA1416 // Validate platform compatibility

            hideBackgroundCheckbox.Checked = false;
            hideBorderCheckbox.Checked = false;
            passiveColorBtn.Text = "";
            activeColorBtn.Text = "";
            
            // The icon spinner follows ActiveIconName, since SetIcon keeps both names equal; an
            // empty name selects the first icon.
            int index = string.IsNullOrEmpty(ActiveIconName) ? 0 : IndexExtension.IndexOf(IconLoader.Icons, x => x.Item1 == ActiveIconName);

            
            IconSpinner.SetSelection(index);

            // The position within Conditions; an empty Condition selects "=".
            index = string.IsNullOrEmpty(Condition) ? 0 : IndexExtension.IndexOf(Conditions, x => x == Condition);


            ConditionSpinner.SetSelection(index);
            passiveColorBtn.SelectedColor = PassiveColor;
            activeColorBtn.SelectedColor = ActiveColor;
            thresholdValue.Textvalue = threshold.ToString();

            hideBorderCheckbox.Checked = HideBorder;
            hideBackgroundCheckbox.Checked = HideBackground;
        }

        /// <summary>
        /// Updates the drawItem from the selected values in the editor.
        /// </summary>
        public void SaveEditorValuesToObject()
        {
            // Reads the controls created by the last ShowEditor call, so ShowEditor must have run
            // first.
            PassiveColor = this.passiveColorBtn.SelectedColor;
            ActiveColor = this.activeColorBtn.SelectedColor;
            HideBackground = this.hideBackgroundCheckbox.Checked;
            HideBorder = this.hideBorderCheckbox.Checked;
            if (double.TryParse(thresholdValue.Textvalue, out double value))
            {
                threshold = value;
            }
            // The spinner positions index Conditions and IconLoader.Icons in the same order used
            // to fill the spinners.
            Condition = Conditions.ElementAt(this.ConditionSpinner.SelectedItemPosition);
            var icon = IconLoader.Icons.ElementAt(this.IconSpinner.SelectedItemPosition);
            this.SetIcon(icon.Item1);
            // InitRect runs before InitBitmaps because the bitmap size comes from the rect width.
            InitRect();
            ActivePaint.SetColorFilter(new PorterDuffColorFilter(ActiveColor, PorterDuff.Mode.SrcIn));
            PassivePaint.SetColorFilter(new PorterDuffColorFilter(PassiveColor, PorterDuff.Mode.SrcIn));

            InitBitmaps();
        }

        #endregion Editor

        #region Static Drawing

        private void DrawBackgroundAndBorder(List<DrawableObject> StaticLayer)
        {
            
          
        }

        public override void SetStaticDrawing(List<DrawableObject> StaticLayer)
        {
            // Sets rect and the corner radius before the first Draw, which Init depends on.
            InitRect();
            base.SetStaticDrawing(StaticLayer);
            DrawBackgroundAndBorder(StaticLayer);
        }
        #endregion

        #region helper Functions
        private void InitRect()
        {
#pragma warning disable CA1416 // Validate platform compatibility
            this.rect = this.GetItemRect();
#pragma warning restore CA1416 // Validate platform compatibility
            // The corner radius is 10% of the item height: a height of 80 gives 8.
            this.BorderRadius = rect.Height() * 0.1f;
        }

        /// <summary>
        /// One icon serves both states, so the icon names and bitmaps are set to the same value and
        /// only the tint tells the states apart.
        /// </summary>
        internal void SetIcon(string iconName)
        {
            this.ActiveIcon = IconLoader.Icons.FirstOrDefault(x => x.Item1 == iconName).Item2;
            this.ActiveIconName = iconName;
            this.PassiveIconName = this.ActiveIconName;
            this.PassiveIcon = this.ActiveIcon;
        }

        public override void SetColors()
        {
            FillPaint.Color = DashColorSettings.DashItemBackgroundColor;
            BorderPaint.Color = DashColorSettings.DashBorderColor;
        }

        /// <summary>
        /// Alpha applies only to the background and border paints; the icon paints keep their own
        /// alpha.
        /// </summary>
        public override void ChangeAlpha(int alpha)
        {
            this.BorderPaint.Alpha = alpha;
            this.FillPaint.Alpha = alpha;
        }

        #endregion
        #endregion

    }
}
