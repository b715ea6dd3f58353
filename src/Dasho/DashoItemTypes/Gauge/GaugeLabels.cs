/*
 * Lays out a gauge's value labels along an arc or a straight row, plus one extra label that shows
 * the display multiplier. Length settings such as size, font, shadow, border and rounding reach
 * each label and the multiplier label through OnChange handlers. Colors, image, line count and
 * angle reach them through updateLabels, which their setters call. The constructor builds the
 * views, InitGaugeLabels binds lengths to the item's size and sets defaults, and only then may
 * CreateLabels build and place labels, since it reads the stored item. Clean detaches the views,
 * and AddLabelProps exposes the settings to the property editor.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Dasho.Common;
using Dasho.DashoPropEditors;
using System;
using System.Collections.Generic;
using System.Text;

namespace Dasho.DashoItemTypes.Gauge
{
  internal class GaugeLabels
  {
    /// <summary>
    /// CreateLabels compares this with the current label count and rebuilds all labels when they
    /// differ. With one label, the per-step float divisions by zero happen only after that label is
    /// placed, and the int translate step is guarded.
    /// </summary>
    public int LabelsCount { get; set; } = 10;
    /// <summary>
    /// The setter hides or shows only the container of value labels at once; the multiplier label
    /// sits in layout itself and follows Visible only when CreateLabels runs.
    /// </summary>
    public bool Visible
    {
      get { return visible; }
      set
      {
        visible = value;
        if (container != null)
          container.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
      }
    }
    public Length CenterX { get; set; }
    public Length CenterY { get; set; }
    public Length W { get; set; }
    public Length H { get; set; }
    /// <summary>
    /// Rotation given to each value label by updateLabels; the multiplier label keeps its own
    /// Angle, edited separately in AddLabelProps.
    /// </summary>
    public float Angle
    {
      get { return angle; }
      set
      {
        angle = value;
        updateLabels();
      }
    }
    public Length MaxFontSize { get; set; }
    public Length TextShadowDx { get; set; }
    public Length TextShadowDy { get; set; }
    public Length TextShadowRadius { get; set; }
    public Length BorderWidth { get; set; }
    public Length RoundHorizontal { get; set; }
    public Length RoundVertical { get; set; }
    /// <summary>
    /// .NET numeric format applied to each scaled value, so with "0.#" 145 shows as "145" and 14.55
    /// as "14.6".
    /// </summary>
    public string Format { get; set; } = "0.#";
    public float MinValue { get; set; }
    public float MaxValue { get; set; }
    public float StartAngle { get; set; }
    public float CircularRange { get; set; }
    /// <summary>
    /// Multiplies every displayed value; the multiplier label then shows the rounded inverse, e.g.
    /// 0.01 gives "x100".
    /// </summary>
    public float Scale { get; set; } = 1;
    /// <summary>
    /// Distance of labels from the center; in linear mode it is the offset across the row, e.g.
    /// -10%w moves the row up.
    /// </summary>
    public Length Radius { get; set; }
    /// <summary>
    /// Total spread of the row in linear mode; circular mode sets it to 0 and relies on
    /// CircularRange instead.
    /// </summary>
    public Length LinearRange { get; set; }
    public GaugeType GaugeType { get; set; }
    public Color TextColor
    {
      get { return textColor; }
      set
      {
        textColor = value;
        updateLabels();
      }
    }
    public Color TextShadowColor
    {
      get { return textShadowColor; }
      set
      {
        textShadowColor = value;
        updateLabels();
      }
    }
    public Color BackgroundColor
    {
      get { return backgroundColor; }
      set
      {
        backgroundColor = value;
        updateLabels();
      }
    }
    public Color BorderColor
    {
      get { return borderColor; }
      set
      {
        borderColor = value;
        updateLabels();
      }
    }
    public int MaxLinesCount
    {
      get { return maxLinesCount; }
      set
      {
        maxLinesCount = value;
        updateLabels();
      }
    }
    public string BackgroundImage
    {
      get { return backgroundImage; }
      set 
      {
        backgroundImage = value;
        updateLabels();
      }
    }

    private bool visible = true;
    private Color textColor = Color.White;
    private Color textShadowColor = Color.White;
    private Color backgroundColor = Color.Transparent;
    private Color borderColor = Color.Red;
    private int maxLinesCount = 1;
    private string backgroundImage = "";
    /// <summary>
    /// Value labels, all children of container so removeLabels can detach them in one call without
    /// touching the multiplier label.
    /// </summary>
    private List<Label> labels = new List<Label>();
    private float angle;
    private Label scale;
    private FrameLayout layout;
    private FrameLayout container;
    private Context context;
    private DashoBase dashoItem;

    /// <summary>
    /// Container is added to layout before the multiplier label, so the multiplier label is drawn
    /// above the value labels. CenterX, CenterY, Radius and LinearRange get no handlers because
    /// they only feed the positions computed in CreateLabels.
    /// </summary>
    public GaugeLabels(Context context, FrameLayout layout)
    {
      this.context = context;
      this.layout = layout;
      container = new FrameLayout(context);
      layout.AddView(container);
      W = new Length(context);
      W.OnChange += (Length n) => 
      {
        labels.ForEach(l => l.W.Set(n));
        // scale is still null while these handlers are attached, so the null-conditional keeps a
        // change fired before it is created from throwing.
        scale?.W.Set(n); 
      };
      H = new Length(context);
      H.OnChange += (Length n) =>
      {
        labels.ForEach(l => l.H.Set(n));
        scale?.H.Set(n);
      };
      CenterX = new Length(context);
      CenterY = new Length(context);
      Radius = new Length(context);
      LinearRange = new Length(context);
      MaxFontSize = new Length(context);
      MaxFontSize.OnChange += (Length n) =>
      {
        labels.ForEach(l => l.MaxFontSize.Set(n));
        scale?.MaxFontSize.Set(n);
      };
      TextShadowDx = new Length(context);
      TextShadowDx.OnChange += (Length n) =>
      {
        labels.ForEach(l => l.TextShadowDx.Set(n));
        scale?.TextShadowDx.Set(n);
      };
      TextShadowDy = new Length(context);
      TextShadowDy.OnChange += (Length n) =>
      {
        labels.ForEach(l => l.TextShadowDy.Set(n));
        scale?.TextShadowDy.Set(n);
      };
      TextShadowRadius = new Length(context);
      TextShadowRadius.OnChange += (Length n) =>
      {
        labels.ForEach(l => l.TextShadowRadius.Set(n));
        scale?.TextShadowRadius.Set(n);
      };
      BorderWidth = new Length(context);
      BorderWidth.OnChange += (Length n) =>
      {
        labels.ForEach(l => l.BorderWidth.Set(n));
        scale?.BorderWidth.Set(n);
      };
      RoundHorizontal = new Length(context);
      RoundHorizontal.OnChange += (Length n) =>
      {
        labels.ForEach(l => l.RoundHorizontal.Set(n));
        scale?.RoundHorizontal.Set(n);
      };
      RoundVertical = new Length(context);
      RoundVertical.OnChange += (Length n) =>
      {
        labels.ForEach(l => l.RoundVertical.Set(n));
        scale?.RoundVertical.Set(n);
      };
      // Created after all handlers exist; from here on, length edits reach it through the
      // handlers.
      scale = new Label(context);
      layout.AddView(scale);
    }
    /// <summary>
    /// Stores the item that CreateLabels later needs, and binds each Length to the item's width and
    /// height so "%w" and "%h" strings resolve; horizontal quantities use WH and vertical ones HW.
    /// GaugeType must be set before this call, since the defaults below branch on it and other
    /// types leave the angles and ranges unchanged.
    /// </summary>
    public void InitGaugeLabels(DashoBase dashoItem)
    {
      this.dashoItem = dashoItem;
      scale.InitPercentOf(dashoItem);
      W.AddPercentOfWH(dashoItem.W, dashoItem.H);
      H.AddPercentOfHW(dashoItem.H, dashoItem.W);
      CenterX.AddPercentOfWH(dashoItem.W, dashoItem.H);
      CenterY.AddPercentOfHW(dashoItem.H, dashoItem.W);
      MaxFontSize.AddPercentOfWH(dashoItem.W, dashoItem.H);
      TextShadowDx.AddPercentOfWH(dashoItem.W, dashoItem.H);
      TextShadowDy.AddPercentOfHW(dashoItem.H, dashoItem.W);
      TextShadowRadius.AddPercentOfWH(dashoItem.W, dashoItem.H);
      BorderWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);
      RoundHorizontal.AddPercentOfWH(dashoItem.W, dashoItem.H);
      RoundVertical.AddPercentOfHW(dashoItem.H, dashoItem.W);
      Radius.AddPercentOfWH(dashoItem.W, dashoItem.H);
      LinearRange.AddPercentOfWH(dashoItem.W, dashoItem.H);

      CenterX.Set("50%w");
      CenterY.Set("50%h");
      scale.X.Set("45%w");
      scale.Y.Set("78%h");

      // Goes through the property, so updateLabels runs and colors the multiplier label and any
      // labels that already exist.
      TextColor = Color.Red;
      W.Set("8%w");
      H.Set("8%h");
      scale.W.Set("8%w");
      scale.H.Set("8%h");
      MaxFontSize.Set("400p");

      LabelsCount = 10;
      // Circular defaults: 10 labels from 135° over 270° step 30° apart, i.e. 135, 165, … 405;
      // with screen y pointing down this runs clockwise from lower left over the top to lower
      // right.
      if (GaugeType == DashoItemTypes.Gauge.GaugeType.Circular)
      {
        StartAngle = 135;
        CircularRange = 270;
        LinearRange.Set("0%w");
        Radius.Set("30%w");
      }     
      else if(GaugeType == DashoItemTypes.Gauge.GaugeType.Linear)
      {
        StartAngle = 0;
        CircularRange = 0;
        LinearRange.Set("80%w");
        Radius.Set("-10%w");
      }
      // With the default 10 labels the value step is (190-100)/9 = 10, giving 100, 110, … 190.
      MinValue = 100;
      MaxValue = 190;
    }
    /// <summary>
    /// Returns early when hidden, keeping existing labels as they are. Otherwise it copies the
    /// lengths to the multiplier label, sets its text, and rebuilds the value labels if their count
    /// changed. It then walks every label, setting its text and its position, given as a percent of
    /// the item size.
    /// </summary>
    public void CreateLabels()
    {
      scale.Visible = Visible;
      if (!visible)
        return;
      scale.MaxFontSize.Set(MaxFontSize);
      scale.TextShadowDx.Set(TextShadowDx);
      scale.TextShadowDy.Set(TextShadowDy);
      scale.TextShadowRadius.Set(TextShadowRadius);
      scale.BorderWidth.Set(BorderWidth);
      scale.RoundHorizontal.Set(RoundHorizontal);
      scale.RoundVertical.Set(RoundVertical);
      if (Scale != 1)
      {
        // Math.Round of the inverse, e.g. Scale 0.3 gives 3.33 and shows "x3".
        scale.TextView.Text = "x" + Math.Round((1d / Scale)).ToString();
      }
      else
      {
        scale.TextView.Text = "";
      }

      // Only a count change forces rebuilding; otherwise the existing views are reused and only
      // their text and position change below.
      if (labels.Count != LabelsCount)
      {
        removeLabels();
        for (int i = 0; i < LabelsCount; i++)
        {
          Label label = new Label(context);
          label.InitPercentOf(dashoItem);
          labels.Add(label);
          container.AddView(label);
          label.W.Set(W);
          label.H.Set(H);
          label.MaxFontSize.Set(MaxFontSize);
          label.TextShadowDx.Set(TextShadowDx);
          label.TextShadowDy.Set(TextShadowDy);
          label.TextShadowRadius.Set(TextShadowRadius);
          label.BorderWidth.Set(BorderWidth);
          label.RoundHorizontal.Set(RoundHorizontal);
          label.RoundVertical.Set(RoundVertical);
        }
        // New labels got lengths in the loop, but colors, image, line count and angle come only
        // from this call.
        updateLabels();
      }

      // Linear mode adds 90°, so with StartAngle 0 the angle is 90°, cos is 0 and sin is 1. x then
      // reduces to centerX - W/2 - translate, and y to centerY + radius - H/2, which keeps the row
      // horizontal.
      var start = StartAngle;
      if (GaugeType == DashoItemTypes.Gauge.GaugeType.Linear)
      {
        start += 90;
      }
      // Translate starts at half the linear range and shrinks per label, so the row runs from
      // centerX - range/2 to about centerX + range/2.
      var translate = (int)LinearRange / 2;
      var angle = convertToRadians(start);
      var val = MinValue;
      var valRange = MaxValue - MinValue;
      foreach (var label in labels)
      {
        label.TextView.Text = ((val * Scale)).ToString(Format);
        // The absolute position is turned back into a percent of the item width, e.g. x 90 in a
        // width of 300 gives "30%w", so labels follow later resizes.
        label.X.Set((getX(angle, (float)Radius, translate, (float)CenterX) / (float)dashoItem.W * 100).ToString() + "%w");
        label.Y.Set((getY(angle, (float)Radius, translate, (float)CenterY) / (float)dashoItem.H * 100).ToString() + "%h");
        start += CircularRange / (LabelsCount - 1);
        // Integer step: a range of 240 with 10 labels steps 26 and ends at 120 - 9*26 = -114, not
        // -120.
        translate -= LabelsCount > 1 ? (int)LinearRange / (LabelsCount - 1) : 0;
        angle = convertToRadians(start);
        // Float step, so a range of 90 over 10 labels gives 10 exactly, while uneven ranges give
        // fractional values that Format rounds for display.
        val += valRange / (LabelsCount - 1);
      }
    }
    /// <summary>
    /// Degrees to radians, e.g. 180 becomes π.
    /// </summary>
    private double convertToRadians(double angle)
    {
      return (Math.PI / 180) * angle;
    }
    /// <summary>
    /// Subtracts half the label width so the label's center, not its corner, sits on the computed
    /// point; linear mode also shifts it along the row by translate.
    /// </summary>
    private float getX(double angle, float radius, float translate, float centerX)
    {
      if (GaugeType == DashoItemTypes.Gauge.GaugeType.Circular)
        return (float)(centerX + (radius * Math.Cos(angle)) - (int)W / 2);
      else 
        return (float)(centerX + (radius * Math.Cos(angle)) - (int)W / 2 - (translate * Math.Sin(angle)));
    }
    /// <summary>
    /// Vertical counterpart of getX, subtracting half the label height; in linear mode translate *
    /// cos(angle) is 0 at the default 90°.
    /// </summary>
    private float getY(double angle, float radius, float translate, float centerY)
    {
      if (GaugeType == DashoItemTypes.Gauge.GaugeType.Circular)
        return (float)(centerY + (radius * Math.Sin(angle)) - (int)H / 2);
      else 
        return (float)(centerY + (radius * Math.Sin(angle)) - (int)H / 2 + (translate * Math.Cos(angle)));
    }
    /// <summary>
    /// Clears the list as well as the views, so the count check in CreateLabels sees 0 and
    /// rebuilds.
    /// </summary>
    private void removeLabels()
    {
      foreach (var label in labels)
      {
        label.Clean();
      }
      container.RemoveAllViews();
      labels.Clear();
    }
    /// <summary>
    /// Releases every Length setting, then detaches the container, together with its value labels,
    /// and the multiplier label from layout.
    /// </summary>
    public void Clean()
    {
      W?.Clean();
      H?.Clean();
      MaxFontSize?.Clean();
      TextShadowDx?.Clean();
      TextShadowDy?.Clean();
      TextShadowRadius?.Clean();
      BorderWidth?.Clean();
      RoundHorizontal?.Clean();
      RoundVertical?.Clean();
      CenterX?.Clean();
      CenterY?.Clean();
      Radius?.Clean();
      LinearRange?.Clean();
      // scale need to bo last
      layout.RemoveView(container);
      layout.RemoveView(scale);
      scale.Clean();
    }
    /// <summary>
    /// Pushes the non-Length look to the multiplier label and every value label; only value labels
    /// take Angle. Runs on every setter call, so it reapplies all of these settings, not just the
    /// changed one.
    /// </summary>
    private void updateLabels()
    {
      if (scale != null)
      {
        scale.TextColor = textColor;
        scale.TextShadowColor = textShadowColor;
        scale.Background.BackgroundColor = backgroundColor;
        scale.Background.BorderColor = borderColor;
        scale.MaxLinesCount = maxLinesCount;
        scale.Background.Url = backgroundImage;
      }
      foreach (var label in labels)
      {
        label.TextColor = textColor;
        label.TextShadowColor = textShadowColor;
        label.Background.BackgroundColor = backgroundColor;
        label.Background.BorderColor = borderColor;
        label.MaxLinesCount = maxLinesCount;
        label.Background.Url = backgroundImage;
        label.Angle = Angle;
      }
    }
    /// <summary>
    /// Registers one editor per setting, each bound by property name to this object. The multiplier
    /// label's position, size and angle are bound to the scale label itself and grouped under
    /// groupName + " Scale". The range editor follows GaugeType at call time: circular gets the
    /// numeric CircularRange and linear the Length LinearRange, both under the same caption.
    /// </summary>
    public void AddLabelProps(string groupName, int index, DashoTypeBase type, CommonProps commonProps = null)
    {
      var isCircular = GaugeType == GaugeType.Circular;
      var isLinear = GaugeType == GaugeType.Linear;

      type.AddProp(groupName, new DashoProp(typeof(BoolEditor), context, this, "Visible", context.Resources.GetString(Resource.String.gauge_LABELS_VISIBLE)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "MinValue", context.Resources.GetString(Resource.String.gauge_LABELS_VALUE_MIN), null, commonProps?.MinVal) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "MaxValue", context.Resources.GetString(Resource.String.gauge_LABELS_VALUE_MAX), null, commonProps?.MaxVal) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "Scale", context.Resources.GetString(Resource.String.gauge_LABELS_SCALE), null, commonProps?.Scale) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "LabelsCount", context.Resources.GetString(Resource.String.gauge_LABELS_COUNT), null, commonProps?.Count) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "CenterX", context.Resources.GetString(Resource.String.gauge_CENTER_X), null, commonProps?.CenterX) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "CenterY", context.Resources.GetString(Resource.String.gauge_CENTER_Y), null, commonProps?.CenterY) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(StringEditor), context, this, "Format", context.Resources.GetString(Resource.String.gauge_LABELS_FORMAT)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "W", context.Resources.GetString(Resource.String.dashoBase_W)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "H", context.Resources.GetString(Resource.String.dashoBase_H)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, "BackgroundColor", context.Resources.GetString(Resource.String.dashoBase_FILL_COLOR)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(ImageSelectorEditor), context, this, "BackgroundImage", context.Resources.GetString(Resource.String.dashoBase_covImage)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, "BorderColor", context.Resources.GetString(Resource.String.dashoBase_BORDER_COLOR)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "BorderWidth", context.Resources.GetString(Resource.String.dashoBase_BORDER_WIDTH)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "RoundHorizontal", context.Resources.GetString(Resource.String.dashoBase_ROUND_H)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "RoundVertical", context.Resources.GetString(Resource.String.dashoBase_ROUND_V)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, "TextColor", context.Resources.GetString(Resource.String.dashoItemType_TEXT_COLOR), Color.White) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(ColorEditor), context, this, "TextShadowColor", context.Resources.GetString(Resource.String.gauge_TEXT_SHADOW_COLOR), Color.White) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "MaxFontSize", context.Resources.GetString(Resource.String.label_MAX_FONT_SIZE)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "TextShadowDx", context.Resources.GetString(Resource.String.dashoItemType_TEXT_SHADOW_DX)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "TextShadowDy", context.Resources.GetString(Resource.String.dashoItemType_TEXT_SHADOW_DY)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "TextShadowRadius", context.Resources.GetString(Resource.String.dashoItemType_TEXT_SHADOW_RADIUS)) { Advanced = true });

      type.AddProp(groupName + " Scale", new DashoProp(typeof(LengthEditor), context, scale, "X", context.Resources.GetString(Resource.String.gauge_LABELS_SCALE_X)) { Advanced = true });
      type.AddProp(groupName + " Scale", new DashoProp(typeof(LengthEditor), context, scale, "Y", context.Resources.GetString(Resource.String.gauge_LABELS_SCALE_Y)) { Advanced = true });
      type.AddProp(groupName + " Scale", new DashoProp(typeof(LengthEditor), context, scale, "W", context.Resources.GetString(Resource.String.gauge_LABELS_SCALE_W)) { Advanced = true });
      type.AddProp(groupName + " Scale", new DashoProp(typeof(LengthEditor), context, scale, "H", context.Resources.GetString(Resource.String.gauge_LABELS_SCALE_H)) { Advanced = true });


      type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "MaxLinesCount", context.Resources.GetString(Resource.String.label_MAX_LINES)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "Radius", context.Resources.GetString(Resource.String.dashoItemType_RADIUS)) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "StartAngle", context.Resources.GetString(Resource.String.dashoItemType_START_ANGLE), null, commonProps?.StartAngle) { Advanced = true });
      type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "Angle", context.Resources.GetString(Resource.String.rotation_ANGLE)) { Advanced = true });
      type.AddProp(groupName + " Scale", new DashoProp(typeof(NumberEditor), context, scale, "Angle", context.Resources.GetString(Resource.String.gauge_LABELS_SCALE_ANGLE)) { Advanced = true });

      // A type other than circular or linear gets no range editor at all.
      if(isCircular)
        type.AddProp(groupName, new DashoProp(typeof(NumberEditor), context, this, "CircularRange", context.Resources.GetString(Resource.String.gauge_RANGE), null, commonProps?.Range) { Advanced = true });
      if(isLinear)
        type.AddProp(groupName, new DashoProp(typeof(LengthEditor), context, this, "LinearRange", context.Resources.GetString(Resource.String.gauge_RANGE), null, commonProps?.Range) { Advanced = true });
    }
  }
}
