/*
 * A tappable on/off switch bound to one of nine switch functions. A rounded track is drawn on the
 * back view, and a circle on the front view slides along it according to switchPos, from 0 (left)
 * to 1 (right). Taps change switchPos and write the new state into SwitchHandler.switchStates for
 * the selected function. A switch-mode listener reports values back, moving the circle and
 * updating the value text. Function 0 has three states (0, 0.5, 1); the others toggle between off
 * and on and can return to off after a delay.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Dasho.Common;
using Dasho.DashoPropEditors;
using TalreRo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;

namespace Dasho.DashoItemTypes
{
  class DashoSwitch : ClickableDashoType
  {
    public const int TYPE_INDEX = 3;

    public DashoVParamListener Listener { get; set; } = new DashoVParamListener();
    /// <summary>
    /// The setter also recolors both text views if they already exist, so a color saved before
    /// initBeforeAddingProps still applies when they are created.
    /// </summary>
    public Color TextColor
    {
      get
      {
        return textColor;
      }
      set
      {
        textColor = value;
        if (nameTextView != null)
          nameTextView.SetTextColor(textColor);
        if (valueTextView != null)
          valueTextView.SetTextColor(textColor);
      }
    }

    /// <summary>
    /// These five lengths are only created in initBeforeAddingProps, and cleanbindings calls Clean
    /// on each of them.
    /// </summary>
    public Length NameHeight
    { get; set; }

    public Length ValueHeight
    { get; set; }

    public Length SwitchLineHeight
    { get; set; }
    public Length SwitchLineWidth
    { get; set; }
    public Length SwitchCircleRad
    { get; set; }

    /// <summary>
    /// Setting the function also points the listener at that switch and refreshes the name and
    /// value texts.
    /// </summary>
    public int Function
    {
      get
      {
        return function;
      }
      set
      {
        this.function = value;
        updateFunction(function);
      }
    }
    /// <summary>
    /// Delay in milliseconds before a non-zero function turns itself off again; 0 or less disables
    /// it.
    /// </summary>
    public double ReturnToOffAfterMillSecs { get; set; }

    /// <summary>
    /// Reads and writes go straight to the paint, so a color change shows on the next draw.
    /// </summary>
    public Color CircleColor
    {
      get
      {
        return circlePaint.Color;
      }
      set
      {
        circlePaint.Color = value;
      }
    }

    public Color SliderColor
    {
      get
      {
        return sliderPaint.Color;
      }
      set
      {
        sliderPaint.Color = value;
      }
    }

    Paint sliderPaint = new Paint();
    Paint circlePaint = new Paint();
    Color textColor = Color.White;
    RectF slider;
    /// <summary>
    /// Circle position along the track: 0 is off, 1 is on, and 0.5 is the middle state used only by
    /// function 0.
    /// </summary>
    double switchPos = 0;
    int function;
    AutoResizeTextView nameTextView;
    AutoResizeTextView valueTextView;
    Timer returnToOffTimer;
    public DashoSwitch(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {
      Listener.OnValueChange += onBTSwitchECUValueChanged;
      DashoActivity.act.thread.AddListener(Listener);
      // Index 0 matches the default value of function until a Function is assigned.
      Listener.IsSwitch = true;
      Listener.Index = 0;
      circlePaint.AntiAlias = true;
      circlePaint.Color = Color.Red;
      sliderPaint.AntiAlias = true;
      sliderPaint.Color = Color.Gray;
    }

    public override void Clean(bool deleteItem)
    {
      base.Clean(deleteItem);
      Listener.OnValueChange -= onBTSwitchECUValueChanged;
      DashoActivity.act.thread.RemoveListener(Listener);
    }

    protected override void removeAddedViews()
    {
      base.removeAddedViews();
      DashoItem.BackView.RemoveView(nameTextView);
      DashoItem.FrontView.RemoveView(valueTextView);
    }

    protected override void cleanbindings(bool deleteItem)
    {
      base.cleanbindings(deleteItem);
      NameHeight.Clean();
      ValueHeight.Clean();
      SwitchLineHeight.Clean();
      SwitchLineWidth.Clean();
      SwitchCircleRad.Clean();
    }

    protected override void initBeforeAddingProps(DashoBase dashoItem)
    {
      base.initBeforeAddingProps(dashoItem);
      nameTextView = new AutoResizeTextView(Context);
      nameTextView.SetTextColor(textColor);
      // Both text views start from size 400.
      nameTextView.SetTextSize(400);
      nameTextView.Gravity = GravityFlags.Center;
      valueTextView = new AutoResizeTextView(Context);
      valueTextView.SetTextColor(textColor);
      valueTextView.SetTextSize(400);
      valueTextView.Gravity = GravityFlags.Center;

      FrameLayout.LayoutParams textName = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.WrapContent);
      textName.Gravity = GravityFlags.Top;
      // The name sits at the top of the back view and the value at the bottom of the front view,
      // so value updates only touch the front layer.
      nameTextView.LayoutParameters = textName;
      DashoItem.BackView.AddView(nameTextView);

      FrameLayout.LayoutParams textValue = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.WrapContent);
      textValue.Gravity = GravityFlags.Bottom;
      valueTextView.LayoutParameters = textValue;
      DashoItem.FrontView.AddView(valueTextView);

      NameHeight = new Length(Context, "30%");
      NameHeight.OnChange += (Length length) =>
      {
        nameTextView.LayoutParameters.Height = length;
        // Reassigning LayoutParameters makes Android lay the view out again with the new height;
        // changing the field alone would not.
        nameTextView.LayoutParameters = nameTextView.LayoutParameters;
      };
      ValueHeight = new Length(Context, "30%");
      ValueHeight.OnChange += (Length length) =>
      {
        valueTextView.LayoutParameters.Height = length;
        valueTextView.LayoutParameters = valueTextView.LayoutParameters;
      };
      SwitchLineHeight = new Length(Context,"20%");
      SwitchLineWidth = new Length(Context, "70%");
      SwitchCircleRad = new Length(Context, "12%");
      // The three height-like lengths are tied to H first, while the track width and circle radius
      // below are tied to W first.
      NameHeight.AddPercentOfHW(dashoItem.H, dashoItem.W);
      ValueHeight.AddPercentOfHW(dashoItem.H, dashoItem.W);
      SwitchLineHeight.AddPercentOfHW(dashoItem.H, dashoItem.W);
      SwitchLineWidth.AddPercentOfWH(dashoItem.W, dashoItem.H);
      SwitchCircleRad.AddPercentOfWH(dashoItem.W, dashoItem.H);
    }

    protected override void addCustomProps()
    {
      base.addCustomProps();

      var functionProp = AddProp("", new DashoProp(typeof(SingleChoiceEditor), Context, this, nameof(Function),
          Context.Resources.GetString(Resource.String.SwitchToggleFunction)) { Advanced = false });
      // Choice position equals the switch index 0 to 8, and that position is stored into Function.
      List<string> switchFunctions = new List<string>();
      switchFunctions.Add(BTComHandlerTask.SwitchHandler.getSwitchName(0, false));
      switchFunctions.Add(BTComHandlerTask.SwitchHandler.getSwitchName(1, false));
      switchFunctions.Add(BTComHandlerTask.SwitchHandler.getSwitchName(2, false));
      switchFunctions.Add(BTComHandlerTask.SwitchHandler.getSwitchName(3, false));
      switchFunctions.Add(BTComHandlerTask.SwitchHandler.getSwitchName(4, false));
      switchFunctions.Add(BTComHandlerTask.SwitchHandler.getSwitchName(5, false));
      switchFunctions.Add(BTComHandlerTask.SwitchHandler.getSwitchName(6, false));
      switchFunctions.Add(BTComHandlerTask.SwitchHandler.getSwitchName(7, false));
      switchFunctions.Add(BTComHandlerTask.SwitchHandler.getSwitchName(8, false));
      functionProp.Choices = switchFunctions.Cast<object>().ToList<Object>();

      AddProp("", new DashoProp(typeof(ColorEditor), Context, this, nameof(CircleColor),
          Context.Resources.GetString(Resource.String.SwitchCircleColor)) { Advanced = false });

      AddProp("", new DashoProp(typeof(ColorEditor), Context, this, nameof(SliderColor),
          Context.Resources.GetString(Resource.String.SwitchBackColor)) { Advanced = false });

      AddProp("", new DashoProp(typeof(NumberEditor), Context, this, nameof(ReturnToOffAfterMillSecs),
          Context.Resources.GetString(Resource.String.ReturnToOffAfterMillSecs)) { Advanced = false });
    }

    void updateFunction(int function)
    {
      Listener.Index = function;
      if (nameTextView != null)
        nameTextView.Text = BTComHandlerTask.SwitchHandler.getSwitchName(this.Function, false);
      if (valueTextView != null)
        valueTextView.Text= BTComHandlerTask.SwitchHandler.GetStringVal(function);
    }

    public override void DrawBack(Canvas canvas, DrawArea drawArea)
    {
      base.DrawBack(canvas, drawArea);
      // Centers the track in the back view; e.g. a 200x100 view with width 140 and height 20 gives
      // the rect (30, 40, 170, 60).
      slider = new RectF((DashoItem.BackView.Width / 2) - ((int)SwitchLineWidth / 2), (DashoItem.BackView.Height / 2) - ((int)SwitchLineHeight / 2),
        (DashoItem.BackView.Width / 2) + ((int)SwitchLineWidth / 2), (DashoItem.BackView.Height / 2) + ((int)SwitchLineHeight / 2));
      // A corner radius of half the height gives the track fully round ends.
      canvas.DrawRoundRect(slider, (int)SwitchLineHeight / 2, (int)SwitchLineHeight / 2, sliderPaint);
    }

    public override void DrawFront(Canvas canvas, DrawArea drawArea)
    {
      base.DrawFront(canvas, drawArea);
      // x = left end of track + R + pos*(LW - 2R), so the circle touches the left end at 0 and the
      // right end at 1; with view width 200, LW 140 and R 24 this gives 54, 100 and 146 for 0, 0.5
      // and 1.
      canvas.DrawCircle((float)((DashoItem.FrontView.Width / 2) - ((int)SwitchLineWidth / 2) + ((int)SwitchCircleRad) + ((double)SwitchLineWidth * switchPos) - ((double)SwitchCircleRad * switchPos * 2)), DashoItem.FrontView.Height / 2, (float)SwitchCircleRad, circlePaint);
    }

    protected void onBTSwitchECUValueChanged(double newVal)
    {
      // Function 0 reports 0, 1 or 2, halved to the 0, 0.5, 1 positions; other functions report
      // the position directly.
      if (function == 0)
        this.switchPos = newVal / 2;
      else
        switchPos = newVal;
      DashoItem.FrontView.Invalidate();

      if (valueTextView != null)
      {
        valueTextView.Text = BTComHandlerTask.SwitchHandler.GetStringVal(this.function, newVal);
      }
    }

    protected override void handleClick()
    {
      // Function 0 cycles 0 to 0.5 to 1 and back to 0, and stores switchPos*2, i.e. state 0, 1 or
      // 2.
      if (function == 0)
      {
        if (switchPos == 0)
          switchPos = 0.5;
        else if (switchPos == 0.5)
          switchPos = 1;
        else
          switchPos = 0;
        applySwitchState((int)(switchPos * 2));
      }
      else
      {
        // The other functions toggle between 0 and 1, and only turning on can start the return
        // timer.
        if (switchPos == 0)
        {
          if(ReturnToOffAfterMillSecs > 0)
          {
            // A previous timer is stopped and disposed first, so only the latest tap's delay turns
            // the switch off.
            if (returnToOffTimer != null)
            {
              returnToOffTimer.Stop();
              returnToOffTimer.Dispose();
            }
            returnToOffTimer = new Timer();
            returnToOffTimer.Interval = ReturnToOffAfterMillSecs;
            returnToOffTimer.Start();
            returnToOffTimer.Enabled = true;
            // System.Timers.Timer raises Elapsed on a pool thread, so the reset and redraw are
            // posted to the UI thread.
            returnToOffTimer.Elapsed += (sender, e) =>
            {
              returnToOffTimer.Stop();
              Activity1.act.RunOnUiThread(() => {
                switchPos = 0;
                applySwitchState((int)(switchPos));
              });
              returnToOffTimer.Dispose();
            };
            returnToOffTimer.Start();
          }         
          switchPos = 1;
        }
        else
          switchPos = 0;
        applySwitchState((int)(switchPos));
      }
    }

    void applySwitchState (int newState)
    {
      // Writes the state into the handler's shared array at this function's index.
      BTComHandlerTask.SwitchHandler.switchStates[function] = newState;
      this.DashoItem.FrontView.Invalidate();
    }
  }
}
