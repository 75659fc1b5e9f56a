/*
 * Five transport modes, from Bus to Unknown, with fixed numeric values.
 */
namespace BusArrivals.ViewModel
{
    public enum TransportMode
    {
        Bus = 0,
        Tube = 1,
        Overground = 2,
        NationalRail = 3,
        Unknown = 4,
    }
}
