/*
 * Plain settings holder for a gauge item: value range, major and minor step counts, marker scale,
 * redline start and type, custom unit, display flags and grid placement. The flags with internal
 * setters can only be changed by code in the same assembly.
 */
namespace TalreRo
{
    public class GUIItemGaugeA
    {
        public bool ShowGhostMin { get; internal set; }

        public bool ShowGhostMax { get; internal set; }

        public bool ShowSecondValue { get; internal set; }

        public int SecondItemIndex { get; internal set; }

        public bool ShowRevLimit { set; get; }

        public double RedLineStart { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public double MarkerScale { get; set; }

        public int StepCount { get; set; }

        public int SmallStepCount { get; set; }

        public string CustomUnit { get; set; }

        public GUIItemGauge.RedlineEnum RedLineType { get; set; }

        public bool Shade { get; internal set; }

        public int ItemIndex { get; set; }

        public GridPos GridPos { get; set; }

        public GridSize GridSize { get; set; }

        public bool ShowSubPointer { get; internal set; }
    }
}
