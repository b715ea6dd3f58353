/*
 * Holds clock settings as settable properties with no behavior: the scale, redline and unit values
 * of GUIItemClock, plus an item index, a shade flag, and grid position and size.
 */
namespace TalreRo
{
    public class GUIItemClockA
    {
        public double RedLineStart { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double MarkerScale { get; set; }
        public int StepCount { get; set; }
        public int SmallStepCount { get; set; }
        public GUIItemClock.RedlineEnum RedLineType { get; set; }
        public bool Shade { get; set; }
        public int ItemIndex { get; set; }
        public string CustomUnit { get; set; }

        public GridPos GridPos { get; set; }
        public GridSize GridSize { get; set; }
    }
}
