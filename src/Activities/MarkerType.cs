/*
 * Two marker kinds: a stop point, or a matched stop.
 */
namespace BusArrivals.Activities
{
    public enum MarkerType
    {
        StopPoint = 0,
        MatchedStop = 1,
    }
}
