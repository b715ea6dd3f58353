/*
 * What a ghost pointer tracks: the highest value reached (it only moves up) or the lowest (it only
 * moves down). The order matches the GhostType choices listed in GaugePointer.
 */
namespace Dasho.DashoItemTypes.Gauge
{
    enum GhostTypes
    {
        IncreaseMin,
        DecreaseMax
    }
}
