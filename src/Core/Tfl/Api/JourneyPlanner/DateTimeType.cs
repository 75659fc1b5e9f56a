/*
 * Says whether a journey time is an arrival or departure time.
 */
namespace BusArrivals.Core.Tfl.Api.JourneyPlanner
{
    public enum DateTimeType
    {
        Arriving = 0,
        Departing = 1,
    }
}
