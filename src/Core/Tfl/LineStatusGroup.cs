/*
 * Groups line statuses into tube, national rail, bus or unknown.
 */
namespace BusArrivals.Core.Tfl
{
    public enum LineStatusGroup
    {
        Tube = 0,
        NationalRail = 1,
        Bus = 2,
        Unknown = 3,
    }
}
