/*
 * Gauge shapes: circular or linear.
 */
namespace Dasho.DashoItemTypes.Gauge
{
    enum GaugeType
    {
        Circular,
        Linear
    }
}
