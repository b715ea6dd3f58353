/*
 * Turns an item into an analog clock. The back layer holds a full-circle bar, 13 tick points and a
 * label set numbered 1 to 12. The front layer holds three pointers for seconds, minutes and hours,
 * computed from the local time on each front redraw. A parameter listener registered with the
 * activity's thread triggers those redraws, and cleanbindings cleans every gauge part and
 * unregisters the listener.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Dasho.Common;
using Dasho.DashoItemTypes.Gauge;
using System;
using System.Collections.Generic;
using System.Text;

namespace Dasho.DashoItemTypes
{
  internal class AnalogClock : DashoItemTypeBase
  {
    /// <summary>
    /// Filled in initBeforeAddingProps with exactly three pointers: index 0 seconds, 1 minutes, 2
    /// hours, matching the angles computed in DrawFront.
    /// </summary>
    private List<GaugePointer> clockPointersList = new List<GaugePointer>();
    private GaugeBar clockBar;
    private GaugePoints clockPoints;
    private GaugeLabels clockLabels;
    public DashoVParamListener Listener { get; set; } = new DashoVParamListener();

    public const int TYPE_INDEX = 9;

    public AnalogClock(Context context, DashoBase dashoItem, DashoTypeBase oldType) : base(context, dashoItem, oldType)
    {
      // The value passed to the handler is ignored; any change reported by the listener just
      // forces a front redraw, which re-reads the clock.
      Listener.OnValueChange += onSecondsChange;
      DashoActivity.act.thread.AddListener(Listener);
      Listener.Index = 10003;
    }

    private void onSecondsChange(double newVal)
    {
      DashoItem.RedrawFront();
    }

    public override void AfterSettingsSave()
    {
      // Labels are rebuilt before the base save handling so changed label settings take effect.
      clockLabels.CreateLabels();
      base.AfterSettingsSave();
    }

    protected override void cleanbindings(bool deleteItem)
    {
      base.cleanbindings(deleteItem);
      clockBar.Clean();
      foreach (var item in clockPointersList)
      {
        item.Clean();
      }
      clockPoints.Clean();
      clockLabels.Clean();
      Listener.OnValueChange -= onSecondsChange;
      // Unregistering here is the counterpart of the constructor's AddListener; without it the
      // thread would keep calling a removed item.
      DashoActivity.act.thread.RemoveListener(Listener);
    }

    protected override void initBeforeAddingProps(DashoBase dashoItem)
    {
      base.initBeforeAddingProps(dashoItem);

      clockPoints = new GaugePoints(Context);
      clockPoints.InitGaugePoints(dashoItem);
      // Ticks cover the whole circle (360) starting at 300, with 4 sub points between each main
      // point.
      clockPoints.StartAngle = 300;
      clockPoints.CircularRange = 360;
      clockPoints.PointsCount = 13;
      clockPoints.SubPointsCount = 4;

      clockBar = new GaugeBar(Context);
      clockBar.InitGaugeBar(dashoItem);
      clockBar.StartAngle = 0;
      clockBar.CircularRange = 360;
      clockBar.Radius.Set("0%w");
      clockBar.Width.Set("6%w");

      // Each pointer takes values from 0 to 360 over a 360 range starting at 270, so DrawFront can
      // pass angles in degrees.
      for (int i = 0; i < 3; i++)
      {
        GaugePointer clockPointer = new GaugePointer(Context);
        clockPointersList.Add(clockPointer);
        clockPointer.InitGaugePointer(dashoItem);
        clockPointer.MinValue = 0;
        clockPointer.MaxValue = 360;
        clockPointer.StartAngle = 270;
        clockPointer.CircularRange = 360;
        clockPointer.PointerRad.Set("0p");
        clockPointer.ArcPointerWidth.Set("0p");
        clockPointer.ArcPointerRad.Set("0p");
        clockPointer.PointerLength.Set("35%w");
        clockPointer.CircularShadowRange = 0f;
      }
      // The seconds pointer keeps the shared 35%w length but gets a narrow 1%w base.
      clockPointersList[0].PointerCloseWidth.Set("1%w");

      // The minutes pointer is wider at the base and shorter than the seconds pointer.
      clockPointersList[1].PointerCloseWidth.Set("2%w");
      clockPointersList[1].PointerLength.Set("27%w");

      // The hours pointer is the shortest; its base width is left at the pointer's own setting.
      clockPointersList[2].PointerLength.Set("25%w");

      clockLabels = new GaugeLabels(Context, DashoItem.BackView);
      clockLabels.InitGaugeLabels(dashoItem);
      clockLabels.StartAngle = 300;
      // 330 degrees over 12 labels gives 11 gaps of 30 degrees, from 1 at 300 to 12 at 630, which
      // is 270, the pointers' start angle.
      clockLabels.CircularRange = 330;
      clockLabels.MinValue = 1;
      clockLabels.LabelsCount = 12;
      clockLabels.MaxValue = 12;
      clockLabels.CreateLabels();
    }

    protected override void removeAddedViews()
    {
      base.removeAddedViews();
    }

    public override void DrawBack(Canvas canvas, DrawArea drawArea)
    {
      base.DrawBack(canvas, drawArea);
      clockBar.Draw(canvas);
      clockPoints.Draw(canvas);
    }

    public override void DrawFront(Canvas canvas, DrawArea drawArea)
    {
      base.DrawFront(canvas, drawArea);
      // Guards against drawing before initBeforeAddingProps has created all three pointers.
      if (clockPointersList.Count > 2)
      {
        // Angles in degrees: 6 per second, 6 per minute plus 1 per 10 seconds (integer division),
        // 30 per hour plus 1 per 2 minutes; at 3:45:30 this gives 180, 273 and 112.
        clockPointersList[0].Draw(canvas, DateTime.Now.Second * 6);
        clockPointersList[1].Draw(canvas, DateTime.Now.Minute * 6 + (DateTime.Now.Second / 10));
        clockPointersList[2].Draw(canvas, (DateTime.Now.Hour % 12) * 30 + (DateTime.Now.Minute / 2));
      }
      // The bar is drawn again after the pointers so it lies over their bases in the front layer.
      clockBar.Draw(canvas);
    }

    protected override void addCustomProps()
    {
      base.addCustomProps();

      int i = 1;

      foreach (var item in clockPointersList)
      {
        item.AddPointerProps(Context.Resources.GetString(Resource.String.Clockpointerindex) + " " + i, i, this);
        i++;
      }
      // After the loop i is 4, so the bar, points and labels all receive the same index 4.
      clockBar.AddBarProps(Context.Resources.GetString(Resource.String.ClockBar), i, this);
      clockPoints.AddPointsProps(Context.Resources.GetString(Resource.String.ClockPoints), i, this);
      clockLabels.AddLabelProps(Context.Resources.GetString(Resource.String.ClockLabels), i, this);
    }
  }
}
