/*
 * Holds the series array that a LiveCharts chart binds to.
 */
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;

namespace TalreRo.ViewModels
{
    public class ChartViewModel
    {
        public ISeries[] Series { get; set; }
    }
}
