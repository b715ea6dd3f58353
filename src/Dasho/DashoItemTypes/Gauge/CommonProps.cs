/*
 * Holds DashoProp references for shared gauge settings. GaugeBar.AddBarProps passes CenterX,
 * CenterY, StartAngle and Range as the extra argument of its matching props.
 */
namespace Dasho.DashoItemTypes.Gauge
{
    class CommonProps
    {
        public DashoProp CenterX { get;  set; }
        public DashoProp CenterY { get;  set; }
        public DashoProp Count { get; set; }
        public DashoProp SubCount { get; set; }
        public DashoProp Scale { get; set; }
        public DashoProp StartAngle { get; set; }
        public DashoProp Range { get; set; }
        public DashoProp MaxVal { get; set; }
        public DashoProp MinVal { get; set; }

        public CommonProps()
        {
        }
    }
}
